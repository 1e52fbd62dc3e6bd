/*
 * Derives a star rating from zero to three using completed events and owned items in the current
 * game save, and keeps the best rating in the global save. The tiers nest: each higher tier adds
 * requirements to the tier below. Checks therefore run from three down and stop at the first
 * match. CheckStars stores the result, while GetCurrentStars only reports it.
 */
using LazyMagic.LazyClasses;
using NoxLibrary;
using UnityEngine;

public static class StarSystem
{
    public const string STARS_SAVE_ID = "MaxStarsObtained";

    public static int Stars
    {
        // Reads are clamped to 0 through 3 whatever number is stored, and a missing key reads as
        // 0.
        get => Mathn.Clamp(GlobalSave.Current.GetInt(STARS_SAVE_ID, 0), 0, 3);
        set
        {
            // Only a higher value is written, so the stored best never drops; setting 2 over a
            // stored 3 keeps 3. The save attempt runs on every set, whether or not anything was
            // written.
            if (value > GlobalSave.Current.GetInt(STARS_SAVE_ID, 0))
                GlobalSave.Current.SetInt(STARS_SAVE_ID, value);
            GameLoader.TrySaveGlobalSave();
        }
    }

    /// <summary>
    /// When no tier is met, Stars is never assigned and the stored value stays as it was.
    /// </summary>
    public static void CheckStars()
    {
        if (Get3StarsCompleted())
        {
            Stars = 3;
            return;
        }

        if (Get2StarsCompleted())
        {
            Stars = 2;
            return;
        }

        if (Get1StarCompleted())
        {
            Stars = 1;
            return;
        }
    }

    /// <summary>
    /// This reflects only the current game save, so it can be lower than Stars, which keeps the
    /// best value ever stored.
    /// </summary>
    public static int GetCurrentStars()
    {
        if (Get3StarsCompleted())
        {
            return 3;
        }

        if (Get2StarsCompleted())
        {
            return 2;
        }

        if (Get1StarCompleted())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Example: five hidden dad items, the photo, the survive event and any ending pass the
    /// two-star test. If only two secret minigames are done, that save fails here.
    /// </summary>
    private static bool Get3StarsCompleted() =>
        GetDadItemsCount() >= 5 &&
        GetPhotoObtained() &&
        GetSeretMinigamesCompleted() >= 3 &&
        GetArcadeMinigamesCompleted() >= 8 &&
        GetArcadesFixed() >= 8 &&
        GetEndingQTEsPassed() &&
        GetAnyGameCompleted();

    private static bool Get2StarsCompleted() =>
        GetDadItemsCount() >= 5 &&
        GetPhotoObtained() &&
        GetEndingQTEsPassed() &&
        GetAnyGameCompleted();

    /// <summary>
    /// One star needs only the survive event plus any ending, and both of those are also checked by
    /// the two higher tiers.
    /// </summary>
    private static bool Get1StarCompleted() =>
        GetEndingQTEsPassed() &&
        GetAnyGameCompleted();

    private static int GetDadItemsCount() =>
        GameSave.Current.GetOwnedAmount("Hidden Dad Item");

    private static bool GetPhotoObtained() =>
        GameSave.Current.EventsCompleted.Contains("AcquireStrangePhoto");

    /// <summary>
    /// Each counter adds one for every listed event it finds. The thresholds of 3 and 8 above
    /// therefore require every listed event in that group.
    /// </summary>
    private static int GetSeretMinigamesCompleted()
    {
        int count = 0;
        if (GameSave.Current.EventsCompleted.Contains("Secret/PartyCleanup"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Secret/RebuildThem"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Secret/LeadThem"))
            count++;
        return count;
    }

    private static int GetArcadeMinigamesCompleted()
    {
        int count = 0;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/SaveThem MiniGame"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/HatGame"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/SlideyPiecePuzzle"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/Helpules MiniGame"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/RoadCrossing"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/SkeeBall"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/SpaceShooter"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("Arcade/CometShooter"))
            count++;
        return count;
    }

    private static int GetArcadesFixed()
    {
        int count = 0;
        if (GameSave.Current.EventsCompleted.Contains("SaveThemRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("HatGameRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("9SlicedPuzzleRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("HeftinGameRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("FroggerMachineRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("SkeeBallMachineRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("GalagaMachineRepair"))
            count++;
        if (GameSave.Current.EventsCompleted.Contains("AsteroidsMachineRepair"))
            count++;
        return count;
    }

    private static bool GetEndingQTEsPassed() =>
        GameSave.Current.EventsCompleted.Contains("Night5/SurviveEnding");

    /// <summary>
    /// True if any one of the four ending events is present.
    /// </summary>
    private static bool GetAnyGameCompleted() =>
        GameSave.Current.EventsCompleted.Contains("Night5/BadEnding") ||
        GameSave.Current.EventsCompleted.Contains("Night5/NeutralEnding") ||
        GameSave.Current.EventsCompleted.Contains("Night5/GoodEnding") ||
        GameSave.Current.EventsCompleted.Contains("Night5/TrueEnding");
}
