/*
 * Each frame, keeps this object active only while the activeCheck reference is assigned and not
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;


public class ActiveCheck : MonoBehaviour
{
    public GameObject activeCheck;
    private void Update()
    {

        if(activeCheck)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
