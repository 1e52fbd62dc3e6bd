using UnityEngine;

public class HeartRateIconHandler: MonoBehaviour
{
    [SerializeField] GameObject Icon;
     bool hasCinematic;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        HandleIconVisbility();
    
    }


    void HandleIconVisbility()
    {
        // The icon hides when Oswald's object is inactive or a HidingGameHousekeeping instance
        // exists, unless Oswald is hiding.
        hasCinematic = !SingletonMB<GameManager>.Instance.Oswald.gameObject.activeSelf
            || SingletonMB<HidingGameHousekeeping>.Instance;

        if (SingletonMB<GameManager>.Instance.Oswald.IsHiding == true)
        {
            hasCinematic = false;
        }    

        Icon.SetActive(!hasCinematic);
    }


}
