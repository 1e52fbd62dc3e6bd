/*
 * Lets a tester pick one of the HidingMiniGames entries by index and start it through
 * GUIConsoleCommands, first writing the slider's difficulty to the current save. The selection
 * starts at the first entry, and Start sets the slider to the save's current difficulty.
 * OnValidate refills the dropdown with the entries' names, so dropdown indices match list indices.
 */
using System.Collections.Generic;
using ZALRIVAN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HidingMinigameTest : MonoBehaviour
{
    [field: SerializeField]
    public List<GameObject> HidingMiniGames { get; private set; }
    [SerializeField] private GUIConsoleCommands guiConsoleCommands;
    [SerializeField] private UnityEvent onStartMinigame;
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private Slider IntSlider;
    
    private GameObject _selected;

    void Start()
    {
        if(HidingMiniGames.Count > 0)
        {
            _selected = HidingMiniGames[0];
        }
        if (GameSave.Current != null) IntSlider.value = GameSave.Current.Difficulty_HidingMinigames;
    }

    public void SetItem(int i)
    {
        // An index at or past the list's end clears the selection, so StartHidingMiniGame then
        // returns early.
        _selected = i >= HidingMiniGames.Count ? null : HidingMiniGames[i];
    }

    public void StartHidingMiniGame()
    {
        if(_selected == null) return;
        int sliderInt = (int)IntSlider.value;
        // Only slider values 1 to 3 are saved. For example, 2.7 truncates to 2 and is stored,
        // while 0 leaves the save unchanged.
        if (GameSave.Current != null && sliderInt > 0 && sliderInt < 4) GameSave.Current.Difficulty_HidingMinigames = sliderInt;
        guiConsoleCommands.HidingMiniGameStart(_selected);
        onStartMinigame?.Invoke();
    }

    private void OnValidate()
    {
        if (dropdown)
        {
            dropdown.options.Clear();
            HidingMiniGames.ForEach(item =>
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(item.name));
            });
        }
    }
}
