/*
 * Keeps a static record, per pause panel, of whether a notification icon should show and which
 * icon object displays it. Code anywhere can set the flag with ToggleShow before any icon exists.
 * An icon registers itself on enable and reads the stored flag, so the state outlives icons being
 * disabled or recreated.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotifyIconToggle
{
    public MenuNotifyIcon notifyIcon;
    public bool show;
}

public class MenuNotifyIcon : MonoBehaviour
{
    [SerializeField] private PauseMenu.PausePanels pausePanel;
    [SerializeField] private GameObject notifyIcon;

    public static Dictionary<PauseMenu.PausePanels, NotifyIconToggle> notifyIcons = new Dictionary<PauseMenu.PausePanels, NotifyIconToggle>();

    private bool _flag;

    /// <summary>
    /// Panel None is never registered. Registering again keeps the existing show flag and only
    /// swaps the icon.
    /// </summary>
    public static void SetOrAdd(PauseMenu.PausePanels pausePanel, MenuNotifyIcon notifyIcon)
    {
        if (pausePanel != PauseMenu.PausePanels.None)
        {
            if (!notifyIcons.TryAdd(pausePanel, new NotifyIconToggle() { notifyIcon = notifyIcon, show = false }))
            {
                notifyIcons[pausePanel].notifyIcon = notifyIcon;
            }
        }
    }

    public static System.Action<PauseMenu.PausePanels, bool> OnAnyToggle;
    public static void ToggleShow(PauseMenu.PausePanels pausePanel, bool flag = false)
    {
        // With no entry yet, this creates one without an icon, so the flag waits for a later
        // OnEnable to read it.
        if (!notifyIcons.TryAdd(pausePanel, new NotifyIconToggle() { notifyIcon = null, show = flag }))
        {
            notifyIcons[pausePanel].show = flag;
        }
        if (notifyIcons[pausePanel].notifyIcon != null)
        {
            notifyIcons[pausePanel].notifyIcon.TryShowing();
            
        }
        OnAnyToggle?.Invoke(pausePanel, flag);

    }

    public static bool GetValue(PauseMenu.PausePanels pausePanel, out NotifyIconToggle notifyIcon)
    {
        return notifyIcons.TryGetValue(pausePanel, out notifyIcon);
    }

    private void OnEnable()
    {
        
        SetOrAdd(pausePanel, this);
        TryShowing();

    }

    public void TryShowing()
    {

        // The icon shows only when an entry exists and its flag is true.
        _flag = GetValue(pausePanel, out var notifyIcon) && notifyIcon.show;
        this.notifyIcon.SetActive(_flag);
    }

    public void Hide()
    {
        ToggleShow(pausePanel, false);
    }

}
