/*
 * Lets the user step through the action names of a CustomAnimator found in the scene with left and
 * right buttons or a dropdown, writing the chosen name to the animator's Action and a label. Start
 * fills the key list from the animator, selects index 0 and rebuilds the dropdown options from
 * that list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class AnimationSandboxHandler : MonoBehaviour
{
    [SerializeField] CustomAnimator customAnimator;
    [SerializeField] List<string> keyList;
    [SerializeField] int currentIndex = 0;
    [SerializeField] TextMeshProUGUI textMeshProUGUI;
    [SerializeField] TMP_Dropdown dropdown;

    private void OnEnable()
    {
        dropdown.onValueChanged.AddListener((a) => { OnDropdownChanged(dropdown); });
    }

    private void OnDisable()
    {
        dropdown.onValueChanged.RemoveListener((a) => { OnDropdownChanged(dropdown); });
    }

    private void Awake()
    {
        // Replaces any inspector-assigned animator with one found in the scene.
        customAnimator = FindObjectOfType<CustomAnimator>();
    }

    public void OnDropdownChanged(TMP_Dropdown dropdownvalue)
    {
        // Option order matches the key list, since Start builds the options from it.
        SetIndex(keyList.FindIndex(x => x == dropdownvalue.options[dropdown.value].text));
    }

    void Start()
    {
        InitializeKeys();
        SetIndex(0);
        dropdown.options.Clear();
        foreach (var item in keyList)
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData()
            {
                text = item,
            });
        }

        dropdown.value = 0;
    }

    public void OnRightButtonPressed()
    {
        // Wraps around: with 4 keys, right from 3 gives 0, and left from 0 gives (0 - 1 + 4) % 4 =
        // 3.
        SetIndex((currentIndex + 1) % keyList.Count);
    }

    public void OnLeftButtonPressed()
    {
        SetIndex(((currentIndex - 1) + keyList.Count) % keyList.Count);
    }

    void SetIndex(int index)
    {
        currentIndex = index;
        customAnimator.Action = keyList[index];
        UpdateText(customAnimator.Action);
        // When the value differs, the dropdown's event calls SetIndex again with the same index,
        // which sets the same value, so no further event fires.
        dropdown.value = index;
    }

    void UpdateText(string text)
    {
        if (textMeshProUGUI)
        {
            textMeshProUGUI.text = text;
        }
    }

    void InitializeKeys()
    {
        if (customAnimator == null)
            return;
        keyList = customAnimator.GetActionNames().ToList();
    }
}
