using UnityEngine;
using UnityEngine.InputSystem;

public class DisplayBIndings : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
