using UnityEngine;

public class OSH_Night1_specific : MonoBehaviour
{
    private BonnieController ctlr;

    protected void Awake()
    {
        ctlr = SingletonMB<BonnieController>.Instance;
    }

    // Update is called once per frame
    protected void Update()
    {

    }
}
