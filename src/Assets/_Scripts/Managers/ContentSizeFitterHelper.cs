/*
 * Rebuilds the layout under this RectTransform at Start and whenever LocalizationManager reports a
 * language change. Each rebuild runs in a coroutine after a short realtime delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenveDor.Localization;

public class ContentSizeFitterHelper : MonoBehaviour {
    private RectTransform _rect;

    private void Awake() {
        if(!TryGetComponent(out _rect)) {
            Debug.LogError($"[ContentSizeFitter] No RectTransform found on {name}!");
            // Without a RectTransform, the component logs an error and removes itself.
            Destroy(this);
        }
    }
    
    private void Start() {
        ForceUpdate();
    }

    private void OnEnable() {
        // The handler is added in OnEnable and removed in OnDisable, so language changes only
        // trigger rebuilds while the component is enabled.
        LocalizationManager.LANGUAGE_CHANGED_EVENT += ForceUpdate;
    }

    private void OnDisable() {
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= ForceUpdate;
    }

    public void ForceUpdate() {
        StartCoroutine(DelayForceUpdate());
    }

    IEnumerator DelayForceUpdate() {
        // WaitForSecondsRealtime ignores Time.timeScale, so the rebuild still runs while the game
        // is paused.
        yield return new WaitForSecondsRealtime(0.01f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
    }
}
