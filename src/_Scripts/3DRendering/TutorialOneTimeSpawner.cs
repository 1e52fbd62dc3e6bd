/*
 * Spawns a tutorial prefab and, when it has a TutorialOneTimeScreen, can hand it the target
 * control. Once the spawned object has been destroyed, it invokes OnTutorialClosed. The fallback
 * variant also turns on the screen's fallback input.
 */
using EasyUnityInternals;
using UnityEngine;
using UnityEngine.Events;

public class TutorialOneTimeSpawner : MonoBehaviour
{
    public GameObject TargetPrefab;

    public bool SpawnOnEnable;

    public bool DontPushInput;

    public GameInput.KeyMap TargetControl;

    public UnityEvent OnTutorialClosed;

    public void Spawn()
    {
        GameObject tut = Instantiate(TargetPrefab);
        if(tut != null)
        {
            TutorialOneTimeScreen tutScreen = tut.GetComponent<TutorialOneTimeScreen>();
            if(tutScreen != null)
            {
                if(!DontPushInput)
                {
                    tutScreen.AssignNewAction(TargetControl);
                }

                // Unity's == null is true once the object is destroyed, which is how the wait
                // notices the tutorial has closed.
                this.InvokeDelayed(new WaitUntil(() => tut == null), delegate
                {
                    OnTutorialClosed?.Invoke();
                });
            }
        }
    }

    public void SpawnWithInputFallback()
    {
        GameObject tut = Instantiate(TargetPrefab);
        if(tut != null)
        {
            TutorialOneTimeScreen tutScreen = tut.GetComponent<TutorialOneTimeScreen>();
            if(tutScreen != null)
            {
                if(!DontPushInput)
                {
                    tutScreen.AssignNewAction(TargetControl);
                }
                // The only difference from Spawn.
                tutScreen.UseFallbackInput = true;
                this.InvokeDelayed(new WaitUntil(() => tut == null), delegate
                {
                    OnTutorialClosed?.Invoke();
                });
            }
        }
    }

    private void OnEnable()
    {
        // Uses plain Spawn; every enable spawns another copy.
        if(SpawnOnEnable)
        {
            this.Spawn();
        }
    }
}
