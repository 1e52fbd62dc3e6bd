/*
 * On enable, when a BonnieController exists, compares the distance between GameManager's Oswald
 * and SpringBonnie positions with Distance and invokes OnDistanceFar when the two are at least
 * that far apart.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoIfBonnieDistance : MonoBehaviour
{
    [SerializeField]
    float Distance = 1.7f;

    [SerializeField]
    bool DoWait;
    public UnityEvent OnDistanceFar;
    
    public void OnEnable()
    {            
        if (SingletonMB<BonnieController>.Instance)
        {
            // With DoWait the component waits for the distance to reach the threshold. Otherwise
            // it checks once and does nothing if the two are closer.
            if (DoWait)
            {
                this.InvokeDelayed(new WaitUntil( () =>                
                    Vector3.Distance(
                        SingletonMB<GameManager>.Instance.Oswald.Position,
                        SingletonMB<GameManager>.Instance.SpringBonnie.Position) >= Distance), () => OnDistanceFar?.Invoke());
            } else if( Vector3.Distance(
                        SingletonMB<GameManager>.Instance.Oswald.Position,
                        SingletonMB<GameManager>.Instance.SpringBonnie.Position) >= Distance) {
                OnDistanceFar?.Invoke();
            }
        }
    }
}
