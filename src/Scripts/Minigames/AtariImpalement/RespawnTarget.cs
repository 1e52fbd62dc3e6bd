/*
 * Puts a target back at this object's position and reactivates it, then fires OnRespawn. It
 * prefers the Rigidbody2D, whose velocity is zeroed, over the plain Transform. Despawn deactivates
 * the same target and fires OnDespawn.
 */
using UnityEngine;
using UnityEngine.Events;


public class RespawnTarget : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb2d;
    [SerializeField] Transform trans;


    public UnityEvent OnRespawn;
    public UnityEvent OnDespawn;

    public void Respawn()
    {
        if (rb2d)
        {
            rb2d.velocity = Vector2.zero;
            rb2d.transform.position = transform.position;
            rb2d.gameObject.SetActive(true);
        }
        else if (trans)
        {
            trans.position = transform.position;
            trans.SetActive(true);
        }

        OnRespawn?.Invoke();

    }

    public void Despawn()
    {
        if (rb2d)
        {
            rb2d.gameObject.SetActive(false);
        }
        else if (trans)
        {
            trans.SetActive(false);
        }

        OnDespawn?.Invoke();
    }
}
