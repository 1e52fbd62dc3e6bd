/*
 * When enabled, starts the attached MixedAudioPlayer looping only if no active GameObject named
 * gameObjectName exists and the current objective text does not contain ESCAPE!.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;


public class RejectDuplicate : MonoBehaviour
{
    public UnityEvent OnPlay;
    public string gameObjectName;
    private void OnEnable()
    {
        if (GameObject.Find(gameObjectName) ==  null && SingletonMB<ObjectiveSystem>.Instance.currentObjective.Contains("ESCAPE!") == false)
        {
            GetComponent<MixedAudioPlayer>().PlayLoop();
        }
        else
        {
            return;
        }

    }
    
}
