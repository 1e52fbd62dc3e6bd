/*
 * On each enable, switches the proximity trigger off when the active scene name contains any
 * blacklisted entry. Otherwise it turns the trigger on with the given probability: 0.2 enables it
 * on about one enable in five.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnvJumpScareTriggerRandomizer : MonoBehaviour
{
    [SerializeField] private BoxProximityTrigger _trigger;
    [SerializeField] private float _enableChance = 0.2f;
    [SerializeField] private string[] _blackListedLocations;
    
    private void OnEnable()
    {
        for(int i = 0; i < _blackListedLocations.Length; i++)
        {
            if (SceneManager.GetActiveScene().name.Contains(_blackListedLocations[i]))
            {
                _trigger.enabled = false;
                Debug.Log("ENV JS: BLACKLISTED LOCATION");
                return;
            }
        }

        _trigger.enabled = Random.value <= _enableChance;
    }
}
