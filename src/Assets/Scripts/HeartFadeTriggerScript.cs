using UnityEngine;

public class HeartFadeTriggerScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The AutoSetActiveAll component must be on this same object, or this line throws.
        if(collision.GetComponent<HeartSlotV2Script>() != null)
        {
            GetComponent<AutoSetActiveAll>().enabled = true;
        }
    }
}
