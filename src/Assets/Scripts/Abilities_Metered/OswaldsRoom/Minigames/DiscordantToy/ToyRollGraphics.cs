/*
 * Animates a toy rolling across a fixed path and its optional catch by a hand. StartRolling plays
 * the toy's entrance animation and sound, then tweens movingObject from startPosition to
 * endPosition with LeanTween. getRollProgress exposes how far that tween has run. Catch runs a
 * two-stage hand animation, the toy's caught animation and stops the entrance sound.
 * isAnimationDone reports when the catch sequence has finished.
 */
using System.Collections;
using UnityEngine;

public class ToyRollGraphics : MonoBehaviour
{
    [SerializeField]
    private BedGameMechanics bedGameMechanicsScript;
    [SerializeField]
    private Vector2 startPosition;
    [SerializeField]
    private Vector2 endPosition;
    [SerializeField]
    private GameObject movingObject;
    [SerializeField]
    private SpriteRenderer Renderer;
    [SerializeField]
    private Animator ToyAnimator;
    [SerializeField]
    private Animator HandAnimator;
    [SerializeField]
    private BedGameMechanics.Toy CurrentToy;

    [SerializeField]
    private float exitingSeconds = 1f;

    private LTDescr Tween;

    private bool isCatching = false;
    public void StartRolling(BedGameMechanics.Toy toy)
    {
        CurrentToy = toy;
        HandAnimator.gameObject.SetActive(false);

        ToyAnimator.Play(CurrentToy.entranceAnimation);
        // The entrance sound is chosen by matching the animation name string, so an entrance
        // animation with any other name plays no sound.
        if (CurrentToy.entranceAnimation == "CarEntrance" && bedGameMechanicsScript.CarEntrance != null)
        {
            bedGameMechanicsScript.CarEntrance.PlayAudio();
        }
        else if (CurrentToy.entranceAnimation == "RodentEntrance" && bedGameMechanicsScript.MouseEntrance != null)
        {
            bedGameMechanicsScript.MouseEntrance.PlayAudio();
        }
        else if (CurrentToy.entranceAnimation == "BallpitBallEntrance" && bedGameMechanicsScript.BallEntrance != null)
        {
            bedGameMechanicsScript.BallEntrance.PlayAudio();
        }

        Renderer.enabled = true;
        Renderer.color = toy.color;
        // Cancelling first stops an earlier roll's tween from continuing to move the object after
        // it is reset to the start.
        LeanTween.cancel(movingObject);
        movingObject.transform.localPosition = startPosition;
        // The tween lasts toy.time plus exitingSeconds. For example, 2 + 1 gives 3 s, so the toy
        // keeps moving past the toy's own time.
        Tween = LeanTween.moveLocal(movingObject, endPosition, toy.time + exitingSeconds);
    }

    /// <summary>
    /// Returns the tween's 0 to 1 fraction, for example 0.5 at 1.5 s into a 3 s roll. Before any
    /// roll it returns 0 and logs a warning.
    /// </summary>
    public float getRollProgress()
    {
        if (Tween == null)
        {
            Log.Warning("Getting roll progress without starting tween.");
            return 0f;
        }
        return Tween.ratioPassed;
    }

    public void Catch()
    {
        StartCoroutine(ProcessCatch());
    }


    private IEnumerator ProcessCatch()
    {
        isCatching = true;
        HandAnimator.gameObject.SetActive(true);
        HandAnimator.Play("Catch Part 1");
        // The one-frame wait lets the Animator switch to the state just played, so normalizedTime
        // is read from the new clip rather than the previous one.
        yield return null;
        yield return new WaitUntil(() => HandAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
        HandAnimator.Play("Catch Part 2");
        ToyAnimator.Play(CurrentToy.animationName);

        // The sound to stop is chosen by the caught animation's name. Names other than these three
        // leave the entrance sound playing.
        if (CurrentToy.animationName == "CarCaught_Yellow")
        {
            bedGameMechanicsScript.CarEntrance.DestroyActiveSound();
        }
        else if (CurrentToy.animationName == "RodentCaught")
        {
            bedGameMechanicsScript.MouseEntrance.DestroyActiveSound();
        }
        else if (CurrentToy.animationName == "BallpitBallCaught")
        {
            bedGameMechanicsScript.BallEntrance.DestroyActiveSound();
        }

        yield return null;
        yield return new WaitUntil(() => ToyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
        isCatching = false;
        Renderer.enabled = false;
    }

    public bool isAnimationDone()
    {
        // Polled by callers; it stays false from the start of Catch until the caught animation has
        // reached its end.
        return !isCatching;
    }

    public void StopAnimating()
    {
        ToyAnimator.SetTrigger("StopAnimating");
    }

    public void OnDrawGizmosSelected()
    {
        // The gizmo matrix makes the two positions draw relative to this transform.
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(startPosition, 0.05f);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(endPosition, 0.05f);
    }
}
