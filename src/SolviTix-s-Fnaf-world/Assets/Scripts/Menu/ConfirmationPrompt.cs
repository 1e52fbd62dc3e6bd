/*
 * Tracks in static fields whether a confirmation prompt is open. While the prompt is shown, a
 * given EventSystem object is turned off. When it opens, every child layout group is rebuilt at
 * the end of the frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPrompt : MonoBehaviour
{
    public GameObject EventSystemGO;
    private static float duration = 0.3f;
    private static float startTime;
    private static float endTime;
    private static bool _isActive = false;

    public static bool IsActive()
    {
        // Returns true while the prompt is open and for 0.3 s of unscaled time after it closes or
        // after Awake. For example, closing at 10.0 keeps this true until 10.3. Unscaled time
        // keeps the check working while timeScale is 0.
        if (_isActive || Time.unscaledTime < endTime + duration)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Awake()
    {
        endTime = Time.unscaledTime;
        _isActive = false;
    }

    public void OnEnable()
    {
        startTime = Time.unscaledTime;
        _isActive = true;

        if (EventSystemGO != null)
        {
            EventSystemGO.SetActive(false);
        }

        StartCoroutine(UpdateContentSize());
    }

    public void OnDisable()
    {
        endTime = Time.unscaledTime;
        _isActive = false;

        if (EventSystemGO != null)
        {
            EventSystemGO.SetActive(true);
        }
    }

    private IEnumerator UpdateContentSize()
    {
        yield return new WaitForEndOfFrame();

        foreach (var layout in GetComponentsInChildren<LayoutGroup>())
        {
            if (layout.GetRectTransform() != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetRectTransform());
            }
        }
    }
}
