using UnityEngine;
using UnityEngine.Events;

public class DadFaceTowardsOswald : MonoBehaviour
{
    [SerializeField] private CustomAnimator _animator;


    //For Sprite Flipped
    [SerializeField] protected UnityEvent onEventW;
    //For Sprite not flipped
    [SerializeField] protected UnityEvent onEventE;


    void Update()
    {
        if (!SingletonMB<GameManager>.Instance || !SingletonMB<GameManager>.Instance.Oswald)
            return;

        string dir;
        // Positive when Oswald is right of the animator, and equal x counts as west. Events fire
        // every frame, not only on change.
        float check = SingletonMB<GameManager>.Instance.Oswald.Position.x - _animator.transform.position.x;

        // Check if Oswald is to the side to flip rotation for DAD
        if (check > 0)
        {
            dir = "E";
            onEventE?.Invoke();  //invoke not flipped
        }
        else
        {
            dir = "W";
            onEventW?.Invoke();  //invoke flipped
        }

        _animator.SetDirection(dir, true);
    }
}
