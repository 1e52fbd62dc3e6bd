/*
 * The game-over screen. On start it shows the cursor, clears ambient, chase and current music,
 * resets the music master volume, and plays the first AutoMusic whose condition is fulfilled. With
 * permadeath it ends the speedrun timer, hides Retry, selects the main-menu button, deletes the
 * current save slot, and rebuilds button navigation. Retry reloads the save and reopens the saved
 * level's main scene. OnYes returns to the title scene.
 */
using System.Collections.Generic;
using LazyMagic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LazyMagic.LazyClasses;
using UnityEngine.SceneManagement;

public class GameOverScreen : MonoBehaviour
{

    [SerializeField]
    private SelectionManager selectionManager;

    [SerializeField]
    private Button retryButton;



    [SerializeField]
    private Button backToMainMenuButton;

    [SerializeField]
    private AutoUINavigationFix navigationFix;

    [SerializeField]
    private List<AutoMusic> Music = new List<AutoMusic>();

    private bool SaveIssue => GameLoader.SaveIssues;

    private bool LoadingComplete => GameLoader.LoadingComplete;

    protected void Start()
    {
        Cursor.visible = true;

        SingletonMB<AudioManager>.Instance?.ClearAmbientMusic();
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
        SingletonMB<AudioManager>.Instance?.ClearCurrentMusic();
        // The volume goes through the linear-to-decibel conversion, because the mixer parameter
        // takes decibels.
        SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("MusicMasterVolume", VolumeConversion.LinearToDecibel(1));


        Music?.ExecuteFirstFulfilled();

        if (GameSave.Current.Difficulty_Permadeath)
        {
            SpeedrunTimerMB.Instance?.End();
            retryButton.gameObject.SetActive(false);
            selectionManager.Selected = backToMainMenuButton;
            GameLoader.DeleteGame(GameLoader.CurrentSaveSlot);

            // Navigation is rebuilt after Retry is hidden, so it does not link to the inactive
            // button.
            if (navigationFix)
            {
                navigationFix.GetButtons();
                navigationFix.FixNavigation();
            }

        }
    }

    public void OnRetry()
    {
        SpeedrunTimerMB.Instance?.PauseForSceneLoad();
        StartCoroutine(GameLoader.LoadAllAsync());
        // The level lookup runs only after loading finishes, because it reads
        // GameSave.Current.LevelID from the loaded save. If the collection or the level is
        // missing, no scene loads.
        this.InvokeDelayed(new WaitUntil(() => GameLoader.LoadingComplete), () =>
        {
            // When loading is completed.
            GameSaveHandler.ConsumeGameSaveHandler = true;

            NightInfoDataScript currLevel;
            if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(GameSave.Current.LevelID, out currLevel))
            {
                SceneManager.LoadScene(currLevel.mainScene);
            }
        });

    }

    public void OnQuit()
    {

    }
    public void OnYes()
    {

        SpeedrunTimerMB.Instance?.PauseForSceneLoad();
        UnityEngine.SceneManagement.SceneManager.LoadScene("ScreenTitle");
    }

    public void OnNo()
    {

    }
}
