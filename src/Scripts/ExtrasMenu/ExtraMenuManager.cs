/*
 * Copies progress from a game save into the global save so the extras menu can unlock content.
 * Minigames come from completed events and items from encountered ones, while jumpscares and
 * tracks come from flags already in the global save. TransferExtraDataToPlayerPrefs runs the four
 * copies and then sets the completion flag that ExtraMenuDataTransfer checks. The static helpers
 * read their event lists through the singleton's EMSO, so an ExtraMenuManager with that asset
 * assigned must exist when they run.
 */
using UnityEngine;

public class ExtraMenuManager : SingletonMB<ExtraMenuManager>
{

    public ExtraMenuScriptableObject EMSO;
    public const string MINIGAMES_PREFIX = "FNAF/Minigames";
    public const string ITEMS_PREFIX = "FNAF/Items";
    public const string JUMPSCARES_PREFIX_MAIN = "FNAF/Jumpscares";
    public const string TRACKLIST_PREFIX = "FNAF/Tracklist";
    public const string JUMPSCARES_PREFIX = "EVENT";
    public const string ENCOUNTERED_SUFFIX = "Encountered";
    public const string GAME_COMPLETE = "ExtraMenuManager: IsGameCompleted";

    static private void TransferMinigamesDataToPlayerPrefs(GameSave save)
    {
        foreach (string item in SingletonMB<ExtraMenuManager>.Instance.EMSO.minigamesEvents)
        {
            if (save.EventsCompleted.Contains(item))
            {
                GlobalSave.Current.SetInt($"{MINIGAMES_PREFIX}/{item}", 1);
            }
        }
    }

    static private void TransferItemDataToPlayerPrefs(GameSave save)
    {
        foreach (var item in save.GetEncounteredItems())
        {
            // Writes only keys that are not present yet, so an existing value is left untouched.
            if (!GlobalSave.Current.HasInt($"{ITEMS_PREFIX}/{item.Key}/{ENCOUNTERED_SUFFIX}"))
            {
                GlobalSave.Current.SetInt($"{ITEMS_PREFIX}/{item.Key}/{ENCOUNTERED_SUFFIX}", 1);
            }
        }
    }

    static private void TransferJumpscaresDataToPlayerPrefs(GameSave save)
    {
        foreach (string item in SingletonMB<ExtraMenuManager>.Instance.EMSO.jumpscaresEvents)
        {
            // Promotes the per-event flag written by ExtraMenuJumpScareRecord to the key that
            // ExtrasJumpscareChecker reads.
            if (GlobalSave.Current.HasInt($"{JUMPSCARES_PREFIX}/{item}"))
            {
                GlobalSave.Current.SetInt($"{JUMPSCARES_PREFIX_MAIN}/{item}", 1);
            }
        }
    }

    static private void TransferTracklistDataToPlayerPrefs(GameSave save)
    {
        foreach (string item in SingletonMB<ExtraMenuManager>.Instance.EMSO.TracklistEvents)
        {
            if (GlobalSave.Current.HasInt($"{TRACKLIST_PREFIX}/{item}"))
            {
                GlobalSave.Current.SetInt($"{item}", 1);
            }
        }
    }

    static public void TransferExtraDataToPlayerPrefs(GameSave save)
    {
        TransferMinigamesDataToPlayerPrefs(save);
        TransferItemDataToPlayerPrefs(save);
        TransferJumpscaresDataToPlayerPrefs(save);
        TransferTracklistDataToPlayerPrefs(save);

        // Set after all four unlock copies have run.
        GlobalSave.Current.SetInt(GAME_COMPLETE, 1);
    }

}
