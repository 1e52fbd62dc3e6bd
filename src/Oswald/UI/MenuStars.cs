/*
 * Recomputes the earned stars once on Awake and logs any failure instead of throwing. Each time
 * the component is enabled, it shows one star object per stored star.
 */
using LazyMagic.LazyClasses;
using UnityEngine;

public class MenuStars : MonoBehaviour
{
    [SerializeField] private GameObject[] _stars;

    private void Awake()
    {
        try
        {
            StarSystem.CheckStars();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void OnEnable()
    {
        int maxStars = StarSystem.Stars;
        // Stars is at most 3, so _stars needs at least three entries.
        for (var i = 0; i < maxStars; i++)
        {
            _stars[i].SetActive(true);
        }
    }
}
