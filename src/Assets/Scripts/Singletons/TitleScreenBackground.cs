/*
 * Chooses which of two object groups the title background shows from a global save flag, once in
 * Awake, so a flag written by SetNightmareComplete takes effect on the next load of this scene.
 */
using UnityEngine;

public class TitleScreenBackground : MonoBehaviour
{
    [SerializeField] private GameObject[] bonnieObjects;
    [SerializeField] private GameObject[] cakeObjects;

    private const string NIGHTMARE_COMPLETE = "CompletedNightmareMode";

    void Awake()
    {
        // Only the key's presence is checked, not its value; present shows the cake group, absent
        // the bonnie group.
        if (GlobalSave.Current.HasKey(NIGHTMARE_COMPLETE))
        {
            foreach(GameObject g in bonnieObjects)
            {
                g.SetActive(false);
            }
            foreach (GameObject g in cakeObjects)
            {
                g.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject g in bonnieObjects)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in cakeObjects)
            {
                g.SetActive(false);
            }
        }
    }

    public static void SetNightmareComplete()
    {
        GlobalSave.Current.SetInt(NIGHTMARE_COMPLETE, 1);
    }
}
