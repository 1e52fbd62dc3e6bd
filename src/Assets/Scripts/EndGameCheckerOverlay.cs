/*
 * While the static showDebug flag is set, writes a debug overlay of save-state checks through
 * DebugTextOverlay.ShowTextR every frame. The checks cover collectibles in green, Secret events in
 * yellow, repair events in white and Arcade events in cyan, then the ending reached in red. Each
 * line joins a label with a bool, so it reads True or False. GameSave.Current is read only while
 * the flag is on.
 */
using UnityEngine;

public class EndGameCheckerOverlay : MonoBehaviour
{
    /// <summary>
    /// Static, so one switch controls every instance and can be toggled without a reference.
    /// </summary>
    public static bool showDebug;

    // Update is called once per frame
    void Update()
    {
        if(showDebug)
        {
            DebugTextOverlay.ShowTextR("\n\n\n\n\n\n\n\n");

            // The equality is exact, so owning more than five hidden items also shows False.
            DebugTextOverlay.ShowTextR(new string[]
            {
                "5 Hidden Dad Items: " + (GameSave.Current.GetOwnedAmount("Hidden Dad Item") == 5),
                "Strange Photo: " + (GameSave.Current.GetOwnedAmount("Strange Photo") > 0),
                "AcquireStrangePhoto: " + GameSave.Current.EventsCompleted.Contains("AcquireStrangePhoto"),
            }, Color.green);

            DebugTextOverlay.ShowTextR(new string[]
            {
                "Secret/PartyCleanup: " + GameSave.Current.EventsCompleted.Contains("Secret/PartyCleanup"),
                "Secret/RebuildThem: " + GameSave.Current.EventsCompleted.Contains("Secret/RebuildThem"),
                "Secret/LeadThem: " + GameSave.Current.EventsCompleted.Contains("Secret/LeadThem"),
            }, Color.yellow);

            DebugTextOverlay.ShowTextR(new string[]
            {
                "SaveThemRepair: " + GameSave.Current.EventsCompleted.Contains("SaveThemRepair"),
                "HatGameRepair: " + GameSave.Current.EventsCompleted.Contains("HatGameRepair"),
                "9SlicedPuzzleRepair: " + GameSave.Current.EventsCompleted.Contains("9SlicedPuzzleRepair"),
                "HeftinGameRepair: " + GameSave.Current.EventsCompleted.Contains("HeftinGameRepair"),
                "FroggerMachineRepair: " + GameSave.Current.EventsCompleted.Contains("FroggerMachineRepair"),
                "SkeeBallMachineRepair: " + GameSave.Current.EventsCompleted.Contains("SkeeBallMachineRepair"),
                "GalagaMachineRepair: " + GameSave.Current.EventsCompleted.Contains("GalagaMachineRepair"),
                "AsteroidsMachineRepair: " + GameSave.Current.EventsCompleted.Contains("AsteroidsMachineRepair"),
            }, Color.white);

            DebugTextOverlay.ShowTextR(new string[]
            {
                "Arcade/SaveThem MiniGame: " + GameSave.Current.EventsCompleted.Contains("Arcade/SaveThem MiniGame"),
                "Arcade/HatGame: " + GameSave.Current.EventsCompleted.Contains("Arcade/HatGame"),
                "Arcade/SlideyPiecePuzzle: " + GameSave.Current.EventsCompleted.Contains("Arcade/SlideyPiecePuzzle"),
                "Arcade/Helpules MiniGame: " + GameSave.Current.EventsCompleted.Contains("Arcade/Helpules MiniGame"),
                "Arcade/RoadCrossing: " + GameSave.Current.EventsCompleted.Contains("Arcade/RoadCrossing"),
                "Arcade/SkeeBall: " + GameSave.Current.EventsCompleted.Contains("Arcade/SkeeBall"),
                "Arcade/SpaceShooter: " + GameSave.Current.EventsCompleted.Contains("Arcade/SpaceShooter"),
                "Arcade/CometShooter: " + GameSave.Current.EventsCompleted.Contains("Arcade/CometShooter"),
            }, Color.cyan);

            // Only one ending is printed, checked in the order True, Good, then Neutral. A save
            // holding several shows the first match, and a save with none shows no ending line.
            if(GameSave.Current.EventsCompleted.Contains("Night5/TrueEnding"))
            {
                DebugTextOverlay.ShowTextR("True Ending", Color.red);
            }
            else if(GameSave.Current.EventsCompleted.Contains("Night5/GoodEnding"))
            {
                DebugTextOverlay.ShowTextR("Good Ending", Color.red);
            }
            else if(GameSave.Current.EventsCompleted.Contains("Night5/NeutralEnding"))
            {
                DebugTextOverlay.ShowTextR("Neutral Ending", Color.red);
            }
        }
    }
}
