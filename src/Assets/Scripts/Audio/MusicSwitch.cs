/*
 * Lets a TMP_Dropdown on the same GameObject pick between two UnityEvents, where index 0 raises
 * switchDefMusic and index 1 raises switchAltMusic. Most handlers allow index 1 only after a
 * condition is met: the arcade check asks AudioManager, and the others read a GlobalSave integer
 * that must equal 1. When the condition fails, the dropdown is forced back to 0 and neither event
 * is raised by that call. GetComponent is called on every use, so the dropdown must stay on this
 * object.
 */
using UnityEngine;
using UnityEngine.Events;

public class MusicSwitch : MonoBehaviour
{
    /// <summary>
    /// Raised for the default choice; whatever switches the music is wired as a listener.
    /// </summary>
    public UnityEvent switchDefMusic;
    public UnityEvent switchAltMusic;

    public void ToggleDefaultMusic()
    {
        switchDefMusic?.Invoke();
    }

    public void ToggleAlternativeMusic()
    {
        switchAltMusic?.Invoke();
    }

    /// <summary>
    /// Alternative music is allowed only once AudioManager.IsArcMinigamesComplete returns true.
    /// </summary>
    public void ArcadeSwitchMusic() //alt for ARCADE
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (AudioManager.Instance.IsArcMinigamesComplete())
            {
                ToggleAlternativeMusic();
            }
            else
            {
                // Setting value on a TMP_Dropdown fires its onValueChanged, so listeners see the
                // reset to 0.
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }

    /// <summary>
    /// This and the handlers below differ only in the GlobalSave key read; a missing or other value
    /// blocks the alternative choice.
    /// </summary>
    public void HatGameSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isHatGameBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }

    public void HelpulesSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isHelpulesBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }
    
    public void SaveThemSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isSaveThemBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }
    
    public void SlideyPiecesSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isSlideyPuzzleBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }
    
    public void CometShooterSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isCometShooterBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }

    public void SpaceShooterSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isSpaceShooterBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }

    public void RoadCrossingSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isRoadCrossingBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }
    
    public void SkeeBallSwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            if (GlobalSave.Current.GetInt("isSkeeBallBeaten") == 1)
            {
                ToggleAlternativeMusic();
            }
            else
            {
                GetComponent<TMPro.TMP_Dropdown>().value = 0;
            }
        }
        else
        {
            ToggleDefaultMusic();
        }
    }
    
    /// <summary>
    /// Has no unlock check; both indices are read separately, and any value other than 0 or 1
    /// raises nothing.
    /// </summary>
    public void SwitchMusic()
    {
        if (GetComponent<TMPro.TMP_Dropdown>().value == 1)
        {
            ToggleAlternativeMusic();
        }

        if (GetComponent<TMPro.TMP_Dropdown>().value == 0)
        {
            ToggleDefaultMusic();
        }
    }
}
