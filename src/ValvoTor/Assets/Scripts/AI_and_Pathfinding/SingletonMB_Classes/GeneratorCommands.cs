/*
 * Parameterless wrappers for wiring generator actions to UnityEvents. The Instance calls do
 * nothing when no generator system exists.
 */
using UnityEngine;

public class GeneratorCommands : MonoBehaviour
{
    public void SetTimeScale(float val) => GeneratorSystem.TimeScale = val;
    public void Trip() => GeneratorSystem.Instance?.Trip();
    public void RunFirstTIme() => GeneratorSystem.Instance?.RunFirstTime();
    public void TripFirstTime() => GeneratorSystem.Instance?.RunAndTripFirstTime();
}
