/*
 * Runs the reward flow for unlocking alternative music tracks. UnlockAlternativeMusic saves an
 * unlock flag and queues the track. The first queued track opens a music box panel, registers
 * input handlers and freezes the game. Each press then alternates between the music box and a
 * title panel, and each revealed track is also queued as a slide-in popup. When the queue empties,
 * input is released and the game unfreezes.
 */
using LazyMagic.LazyClasses;
using MoreMountains.Feedbacks;
using Newtonsoft.Json;
using NoxLibrary;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class AlternativeMusicManager : SingletonMB<AlternativeMusicManager>
{
    [SerializeField] private GameObject musicBoxPanel;
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private GameObject creditsPanel;
    [SerializeField] private TMP_Text mainTitleText;
    [SerializeField] private TMP_Text newMusicUnlockedText;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private Image icon;
    [SerializeField] private RectTransform popupWindow;
    [SerializeField] private RectTransform popupInsidePoint;
    [SerializeField] private RectTransform popupOutsidePoint;
    [SerializeField] private MixedAudioPlayer popupAudio;
    [SerializeField] private MixedAudioPlayer interactAudio;
    private Timer popupDelay = new(1f, 1f);

    /// <summary>
    /// Set when an unlock starts being presented; cleared only when the last panel is dismissed.
    /// </summary>
    public static bool isRewardOngoing;

    private Queue<AlternativeMusicData> alternativeMusicDatas = new Queue<AlternativeMusicData>();
    private Queue<AlternativeMusicData> popupAlternativeMusicDatas = new Queue<AlternativeMusicData>();
    private bool popupActive = false;
    /// <summary>
    /// Holds the text passed to ShowAlternativeMusicMainPanel. It is shown in the main panel when
    /// the music box is dismissed with no track queued, then cleared.
    /// </summary>
    private string storedMainPanelText;

    private void OnEnable()
    {
        // The timer starts expired and counts in unscaled time, like the popup tweens, which
        // ignore time scale.
        popupDelay.Expire();
        popupDelay.SetUseUnscaled(true);
    }

    private void Update()
    {
        popupDelay.Run();
    }

    private void RegisterInput()
    {
		// Both keys share one handler at the same priority, so Cancel behaves exactly like
		// Interact here.
		GameInput.Register(GameInput.KeyMap.Interact, 500000, OnInteractInput);
		GameInput.Register(GameInput.KeyMap.Cancel, 500000, OnInteractInput);
    }

    private void DeregisterInput()
    {
		GameInput.Deregister(GameInput.KeyMap.Interact, 500000, OnInteractInput);
		GameInput.Deregister(GameInput.KeyMap.Cancel, 500000, OnInteractInput);
	}

	public bool OnInteractInput(InputAction.CallbackContext ctx)
	{
        // Only the press phase is handled. A press on the music box reveals the next track: one
        // particular title opens the credits panel instead of the main panel, and the track goes
        // to the popup queue. A press on the main or credits panel returns to the music box if
        // more tracks wait; otherwise it ends the reward.
        if (ctx.started && gameObject.activeInHierarchy)
        {
            if (musicBoxPanel.activeInHierarchy)
            {
				interactAudio.PlayAudio();
				musicBoxPanel.SetActive(false);
                if (alternativeMusicDatas.TryDequeue(out AlternativeMusicData data))
                {
                    if (data.title == "Jeff's Pizza")
                    {
                        creditsPanel.SetActive(true);
                    }
                    else
                    {
                        mainPanel.SetActive(true);
                    }
                    mainTitleText.text = data.title;
                    SingletonMB<AlternativeMusicManager>.Instance.QueuePopupAlternativeMusicData(data);
                }
                else if (!string.IsNullOrEmpty(storedMainPanelText))
                {
                    mainPanel.SetActive(true);
                    mainTitleText.text = storedMainPanelText;
                    storedMainPanelText = string.Empty;
                }
            }
            else if (mainPanel.activeInHierarchy || creditsPanel.activeInHierarchy)
            {
				interactAudio.PlayAudio();
				creditsPanel.SetActive(false);
				mainPanel.SetActive(false);

                if (alternativeMusicDatas != null && alternativeMusicDatas.Count > 0)
                {
                    musicBoxPanel.SetActive(true);
                }
                else
                {
                    AlternativeMusicManager.isRewardOngoing = false;
					DeregisterInput();
					GameManager.UnfreezeGame(true);
                }
			}
        }
		return true;
	}

    public bool HasUnlocked(string identifier)
    {
        // A key counts as unlocked only when its stored value is exactly 1; a missing key reads as
        // 0.
        return GlobalSave.Current.GetInt(identifier, 0) == 1;
    }

    private void ShowAlternativeMusicMainPanel(string text)
    {
        // Does nothing when either panel is already open, and the text is not stored in that case.
        if (!musicBoxPanel.activeInHierarchy && !mainPanel.activeInHierarchy)
        {
            storedMainPanelText = text;
            musicBoxPanel.SetActive(true);
			RegisterInput();
			GameManager.FreezeGame(false, true);
        }
    }

    private void QueueAlternativeMusicData(AlternativeMusicData data)
    {
        alternativeMusicDatas.Enqueue(data);

        // Only the first queued track opens the panel and freezes the game. Later tracks wait for
        // OnInteractInput to reopen the music box.
        if (!musicBoxPanel.activeInHierarchy && !mainPanel.activeInHierarchy)
        {
            musicBoxPanel.SetActive(true);
			RegisterInput();
			GameManager.FreezeGame(false, true);
        }
    }

    private void QueuePopupAlternativeMusicData(AlternativeMusicData data)
    {
        popupAlternativeMusicDatas.Enqueue(data);

        // This title also unlocks a second track as a popup only. This track was enqueued first,
        // so the nested call starts this track's popup and sets popupActive. The check below is
        // then skipped, and the second track follows in the chain.
        if (data.title == "Jeff's Pizza")
        {
            UnlockAlternativeMusicPopupOnly("Freddy Fazbear's Pizza");
        }

        if (!popupActive)
        {
            popupDelay.ResetAndSimulateRun();
            PopupAlternativeMusic(popupAlternativeMusicDatas.Dequeue());
        }
    }

    private void PopupAlternativeMusic(AlternativeMusicData data)
    {
        popupActive = true;
        titleText.text = data.title;
        icon.sprite = data.icon;

        
        // Waits while an item or achievement popup is showing or the delay timer is running; a
        // missing manager counts as no popup.
        this.InvokeDelayed(new WaitWhile(() =>
        {
            return (SingletonMB<ItemPopupManager>.Instance?.IsPopupActive ?? false) || (SingletonMB<AchievementManager>.Instance?.IsPopupActive ?? false) || popupDelay.isRunning;
        }), () =>
        {
            popupAudio.PlayAudio();

            // Moves to the outside point over one second, holds for two seconds and moves back to
            // the inside point. It then shows the next queued popup or clears popupActive.
            LeanTween.moveLocal(popupWindow.gameObject, popupOutsidePoint.anchoredPosition, 1f).setEase(LeanTweenType.easeOutQuint).setIgnoreTimeScale(true).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                LeanTween.moveLocal(popupWindow.gameObject, popupInsidePoint.anchoredPosition, 1f).setEase(LeanTweenType.easeOutQuint).setIgnoreTimeScale(true).setIgnoreTimeScale(true).setDelay(2f).setOnComplete(() =>
                {
                    if (popupAlternativeMusicDatas != null && popupAlternativeMusicDatas.Count > 0)
                    {
                        PopupAlternativeMusic(popupAlternativeMusicDatas.Dequeue());
                        return;
                    }
                    popupActive = false;
                });
            });
        });
        
    }

    public static void UnlockAlternativeMusic(string alternativeMusicName)
    {
        if (AlternativeMusicDatabaseScript.Instance.TryGetAlternativeMusicData(alternativeMusicName, out AlternativeMusicData data))
        {
            // An already-unlocked track is only logged, so repeat calls never reopen the panel.
            if(!SingletonMB<AlternativeMusicManager>.Instance.HasUnlocked(data.saveIdentifier))
            {
                AlternativeMusicManager.isRewardOngoing = true;
                GlobalSave.Current.SetInt(data.saveIdentifier, 1);
                SingletonMB<AlternativeMusicManager>.Instance.QueueAlternativeMusicData(data);
            }
            else
            {
                Debug.Log("Alternative Music Manager already unlocked " + data.title);
            }
        }
        else
        {
            Debug.Log("Alternative Music Manager cannot find " + alternativeMusicName);
        }
    }

    /// <summary>
    /// Saves the unlock and queues only the popup, without the panel, the freeze or
    /// isRewardOngoing.
    /// </summary>
    public static void UnlockAlternativeMusicPopupOnly(string alternativeMusicName)
    {
        if (AlternativeMusicDatabaseScript.Instance.TryGetAlternativeMusicData(alternativeMusicName, out AlternativeMusicData data))
        {
            if (!SingletonMB<AlternativeMusicManager>.Instance.HasUnlocked(data.saveIdentifier))
            {
                GlobalSave.Current.SetInt(data.saveIdentifier, 1);
                SingletonMB<AlternativeMusicManager>.Instance.QueuePopupAlternativeMusicData(data);
            }
            else
            {
                Debug.Log("Alternative Music Manager already unlocked " + data.title);
            }
        }
        else
        {
            Debug.Log("Alternative Music Manager cannot find " + alternativeMusicName);
        }
    }

    public static void DisplayAlternativeMusicMainPanel(string text)
    {
        SingletonMB<AlternativeMusicManager>.Instance.ShowAlternativeMusicMainPanel(text);
    }
}
