/*
 * Exposes single-step commands for the Oswald character, mostly reached through
 * GameManager.Instance.Oswald, plus setters for static Oswald flags, in a form UnityEvents can
 * call. Most instance commands do nothing when GameManager or its Oswald is null, but
 * PlayAnimation and StandStraightUp check only GameManager. VerifyCanBeChased recomputes the chase
 * flag from the current room's name.
 */
using System;
using UnityEngine;

public class OswaldCommands : MonoBehaviour
{
    public void ToggleGuaranteeTrip(bool flag)
    {
        if (GameManager.Instance && GameManager.Instance.Oswald)
        {
            GameManager.Instance.Oswald.guaranteeTrip = flag;
        }
    }
    /// <summary>
    /// These flags are static on Oswald, so they apply without an Oswald instance.
    /// </summary>
    public void SetDontCheckInteractable(bool flag) => Oswald.DontCheckInteractable = flag;
    public void SetCanBeChased(bool flag) => Oswald.CanBeChased = flag;
    public void VerifyCanBeChased()
    {
        if (LocationManager.Instance == null) return;
        if (LocationManager.Instance.CurrentRoom == null) return;
        // "Past" is tested first, so a name containing both words takes this branch. Rooms
        // matching neither word leave CanBeChased unchanged.
        if (LocationManager.Instance.CurrentRoom.name.Contains("Past", StringComparison.OrdinalIgnoreCase))
        {
            string levelOfPast = LocationManager.Instance.LocationPrefix;
            // The last character of LocationPrefix is read as a digit. A prefix ending in 5 allows
            // chasing while Oswald is active, one ending in 3 gives false, and a non-digit reads
            // as -1. An empty prefix has no last character, so the prefix must be non-empty.
            Oswald.CanBeChased = (char.GetNumericValue(levelOfPast.ToCharArray()[levelOfPast.Length - 1]) == 5) && GameManager.Instance.Oswald.gameObject.activeInHierarchy;
        }
        else if (LocationManager.Instance.CurrentRoom.name.Contains("Future", StringComparison.OrdinalIgnoreCase))
        {
            // In Future rooms, chasing depends only on whether Oswald is active.
            Oswald.CanBeChased = GameManager.Instance.Oswald.gameObject.activeInHierarchy;
        }
    }

    public void StandUp(float time)
    {
        GameManager.Instance?.Oswald?.StandUp(time);
    }

    public void SetDirection(string direction)
    {
        GameManager.Instance?.Oswald?.GetCustomAnimator?.SetDirection(direction, true);
    }

    public void PlayAnimation(string name)
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.Oswald.GetCustomAnimator.SetAction(name);
            GameManager.Instance.Oswald.GetCustomAnimator.IsPlaying = true;
        }
    }

    /// <summary>
    /// Resumes playback of the current action without changing it.
    /// </summary>
    public void PlayAnimation()
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.Oswald.GetCustomAnimator.IsPlaying = true;
        }
    }

    public void LayDown()
    {
        GameManager.Instance?.Oswald?.LayDown();
    }

    public void StandStraightUp()
    {
        if (GameManager.Instance)
        {
            // Elapsed time is reset first, then the stand-up pose is set, and playback resumes
            // last.
            GameManager.Instance.Oswald.GetCustomAnimator.ResetElapsedTime();
            GameManager.Instance.Oswald.StraightStandUp();
            GameManager.Instance.Oswald.GetCustomAnimator.IsPlaying = true;
        }
    }
    public void ClearStumbleState()
    {
        if (GameManager.Instance && GameManager.Instance.Oswald)
        {
            GameManager.Instance?.Oswald?.ClearStumbleState();
        }
    }

    public void DisableOswald()
    {
        GameManager.Instance?.Oswald?.gameObject?.SetActive(false);
    }
    public void EnableOswald()
    {
        GameManager.Instance?.Oswald?.gameObject?.SetActive(true);
    }
    public void ConsumableFreezeTrip()
    {
    }
    public void DisableFlashlight()
    {
        GameManager.Instance?.Oswald?.DisableFlashlight();
    }

    public static void SetScaredState(bool flag) => Oswald.SetOswaldScaredState(flag);

    public static void SetTerrifiedState(bool flag) => Oswald.SetOswaldTerrifiedState(flag);
}
