/*
 * A single heart beat on the ECG path. SetBlack turns it black: it sets the flag hitboxes check,
 * makes the collider taller, recolours the body, swaps the red and gray children and raises an
 * event. Update pins local z to 0. The particle methods spawn effects at its position, and gizmos
 * draw the perfect and acceptable capture radii from the heart data asset.
 */
using UnityEngine;
using UnityEngine.Events;

public class HeartBeatV2Script : MonoBehaviour
{
    [SerializeField] GameObject Particle;
    [SerializeField] GameObject RedParticle;
    [HideInInspector] public bool isBlack = false;
    public bool isLeft = true;
    [SerializeField] SpriteRenderer heartBodySprite;
    [SerializeField] GameObject RedHeart;
    [SerializeField] GameObject GrayHeart;

    public bool HasBeat = false;

    public UnityEvent OnHeartSpawnedBlack;
    public UnityEvent OnPerfectTap;
    public UnityEvent OnAcceptableTap;
    // Start is called before the first frame update
    private void Start() 
    { 
    }
    private void Update() 
    {
        // Forcing local z to 0 each frame keeps the beat on its parent's plane.
        transform.localPosition = new Vector3 { x = transform.localPosition.x, y = transform.localPosition.y, z = 0 };
    }

    public void SetBlack()
    {
        isBlack = true;
        // Only the collider height changes, to 2, and the width is kept; without a box collider
        // only the visuals change.
        if (TryGetComponent(out BoxCollider2D collider))
        {
            Vector2 size = collider.size;
            size.y = 2;
            collider.size = size;
        }
        heartBodySprite.color = Color.black;
        OnHeartSpawnedBlack?.Invoke();
        RedHeart.SetActive(true);
        GrayHeart.SetActive(false);
    }
    
    public void ShowParticleEffect()
    {
        GameObject.Instantiate(Particle, transform.position, Quaternion.identity);
    }

    public void ShowRedParticleEffect()
    {
        GameObject.Instantiate(RedParticle, transform.position, Quaternion.identity);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green; 
        Gizmos.DrawWireSphere(transform.position, SingletonSO<HeartDataScriptableObject>.Instance.V2_PerfectCaptureDistance);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, SingletonSO<HeartDataScriptableObject>.Instance.V2_AcceptableCaptureDistance);
    }
}
