/*
 * Writes the current location name into the location text each time the object is enabled, and
 * destroys the prefab root when OnFadeOut runs.
 */
using TMPro;
using UnityEngine;

public class FakeTransitionHandler : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _locationText;

    [SerializeField]
    private TextMeshProUGUI _numText;

    [SerializeField]
    private TextMeshProUGUI[] _locationMaskedText;

    [SerializeField]
    private TextMeshProUGUI[] _numMaskedText;

    [SerializeField]
    private GameObject _prefabRoot;

    private void OnEnable()
    {
        string currentLocationName = SingletonMB<LocationManager>.Instance.CurrentLocationName;
        _locationText.text = currentLocationName;
    }

    private void OnFadeOut()
    {
        // Destroying _prefabRoot also removes all of its children.
        Object.Destroy(_prefabRoot);
    }
}
