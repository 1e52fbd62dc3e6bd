/*
 * Sends each graphics call from BedGameMechanics to the left or right ToyRollGraphics according to
 * a bool lane flag, where true means left, so the mechanics code addresses lanes by that flag
 * alone.
 */
using UnityEngine;

public class DualToyAnimations : MonoBehaviour
{
    [SerializeField] private ToyRollGraphics LeftGraphics;
    [SerializeField] private ToyRollGraphics RightGraphics;

    public void StartRolling(BedGameMechanics.Toy toy, bool isLeft)
    {
        if (isLeft)
            LeftGraphics.StartRolling(toy);
        else
            RightGraphics.StartRolling(toy);
    }

    public void StopAnimating(bool isLeft){
        if (isLeft)
            LeftGraphics.StopAnimating();
        else
            RightGraphics.StopAnimating();
    }

    public void Catch(bool isLeft)
    {
        if (isLeft)
            LeftGraphics.Catch();
        else
            RightGraphics.Catch();
    }

    public bool isAnimationDone(bool isLeft)
    {
        if (isLeft)
            return LeftGraphics.isAnimationDone();
        else
            return RightGraphics.isAnimationDone();
    }

    /// <summary>
    /// Returns the lane's roll progress, which Spawn compares with ProgressToBeginQte every frame.
    /// </summary>
    public float getProgress(bool isLeft)
    {
        if (isLeft)
            return LeftGraphics.getRollProgress();
        else
            return RightGraphics.getRollProgress();
    }
}
