using UnityEngine;

/// <summary>
/// IsObjectPresent stays true while any collider remains inside. Any single exit clears it, even if
/// other colliders are still inside. The spawner holds back spawning while it is set.
/// </summary>
public class HidingV2GraphSensor : MonoBehaviour
{
    public bool IsObjectPresent = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        IsObjectPresent = true;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        IsObjectPresent = false;
    }
}
