/*
 * Moves a configured body back to this object's position and reactivates it, or deactivates it,
 * then raises OnRespawn or OnDespawn. When both rb and trans are set, only rb is used.
 */
using UnityEngine;
using UnityEngine.Events;

public class RespawnRigidbody3D : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rb;
    [SerializeField]
    private Transform trans;
    public UnityEvent OnRespawn;
    public UnityEvent OnDespawn;

    public void Respawn()
    {
        if (rb)
        {
            // Velocity is cleared before moving, so the body reappears without its earlier
            // momentum.
            rb.velocity = Vector3.zero;
            rb.transform.position = this.transform.position;
            rb.gameObject.SetActive(true);
        }
        else if (trans)
        {
            trans.position = this.transform.position;
            trans.SetActive(true);
        }

        OnRespawn?.Invoke();
    }

    public void Despawn()
    {
        if (rb)
        {
            rb.gameObject.SetActive(false);
        }
        else if (trans)
        {
            trans.SetActive(false);
        }

        OnDespawn?.Invoke();
    }
}
