/*
 * Each frame, turns the assigned animator east when the player is to its right and west otherwise,
 * including when both are at the same x. It does nothing until a GameManager and its player exist.
 */
using UnityEngine;

public class SpriteFaceTowardsOswald : MonoBehaviour
{
    [SerializeField]
    private CustomAnimator _animator;

    private void Update()
    {
        if (!SingletonMB<GameManager>.Instance || !SingletonMB<GameManager>.Instance.Oswald)
            return;

        string dir;

        if ((SingletonMB<GameManager>.Instance.Oswald.Position.x - _animator.transform.position.x) > 0f)
        {
            dir = "E";
        }
        else
        {
            dir = "W";
        }

        _animator.SetDirection(dir);
    }
}
