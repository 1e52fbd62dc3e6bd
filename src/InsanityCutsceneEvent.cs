/*
 * Provides parameterless methods that each add one named increment from BaseInsanitySystem, such
 * as IncDadReplaced, plus AddInsanity for any amount. Each call looks up the singleton again
 * through the InsanitySystem property.
 */
using UnityEngine;

public class InsanityCutsceneEvent : MonoBehaviour
{
    private BaseInsanitySystem InsanitySystem => SingletonMB<BaseInsanitySystem>.Instance;

    public void AddInsanityHidingSpot()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncBonniePeekHiding);
    }

    public void AddInsanityDeadKidsPartyRoom()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncDeadKidsPartyRoom);
    }

    public void AddInsanityDadReplaced()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncDadReplaced);
    }

    public void AddInsanityTrevorTrapped()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncTrevorTrapped);
    }

    public void AddInsanityChicaFirstMeet()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncChicaFirstMeet);
    }

    public void AddInsanityMarkTrapped()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncMarkTrapped);
    }

    public void AddInsanityVentDoorGrab()
    {
        InsanitySystem.AddInsanity(InsanitySystem.IncVentDoorGrab);
    }

    public void AddInsanity(float amount)
    {
        // The amount is passed through unchanged.
        InsanitySystem.AddInsanity(amount);
    }
}
