/*
 * Animates a toy car rolling toward a hand for a quick-time event. Awake shuffles the car variants
 * and wraps the animator in an override controller. Initialize picks the next car and, when
 * bothSides is set, picks a side at random. CarRoll tweens the car and the hand to the warning
 * position. Reach lowers the hand and then freezes the roll, Fail slides the car to the failure
 * position while tinting it, and Succeed swaps the car for the removal object. The tween durations
 * are divided by the speed passed to Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToyCarGraphics_Depreciated : MonoBehaviour
{
    [SerializeField] private bool bothSides = true; // ancient code, but one day might need to make this optional...
    // reads data for what to do in each part of toy qte

    [Header("Roll")]
    [SerializeField] private Vector3 StartPosition = new Vector3(-1.16f, -1.24f, 0f);
    [SerializeField] private Vector3 WarningTargetPosition = new Vector3(0.15f, -.53f, 0f);
    [SerializeField] private Vector3 FailurePosition = new Vector3(0.15f, -.53f, 0f);

    [SerializeField] private Vector3 qteLeftSide = new Vector3(.46f, 0,0);
    [SerializeField] private Vector3 qteRightSide = new Vector3(-.32f, 0, 0);

    [SerializeField] private float standardWarningSeconds = 8f;
    [SerializeField] private float standardFailureSeconds = 1f;

    [SerializeField] private AnimationCurve entranceCurve;
    [SerializeField] private AnimationCurve exitCurve;

    /// <summary>
    /// CarRoll resets this, and it grows by Time.deltaTime on each update of the roll tween, so it
    /// tracks how long the current roll has run.
    /// </summary>
    [SerializeField] private float secondsElapsed = 1f;

    [SerializeField] private float currentSpeed = 1f;

    [SerializeField] private Color CarStartColor;
    [SerializeField] private Color CarEndColor;

    [SerializeField] private float colorChangePercentTime = .3f;

    [Header("Debug")]
    [SerializeField] private int carIndex = -1;

    [SerializeField] private bool IsHandDown = false;

    [SerializeField] private Animator Animator;
    private AnimatorOverrideController AnimatorOverride;

    [SerializeField] private ColoredCar[] ColoredCars;

    [System.Serializable]
    public struct ColoredCar
    {
        public Sprite sprite;
        public AnimationClip successAnimation;
    }

    // Object references
    [SerializeField] private SpriteRenderer CarRenderer;
    [SerializeField] private GameObject QTE;

    [SerializeField] private GameObject Parent;
    [SerializeField] private GameObject CarGameObject;
    [SerializeField] private GameObject HandGameObject;
    [SerializeField] private GameObject RemovalGameObject;

    [SerializeField] private SpriteRenderer RollingCarSprite;

    /// <summary>
    /// The override controller wraps the animator's controller so that setCar can swap the success
    /// clip for each car.
    /// </summary>
    public void Awake()
    {
        ShuffleCars();

        // setup animator override
        AnimatorOverride = new AnimatorOverrideController(Animator.runtimeAnimatorController);
    }

    /// <summary>
    /// carIndex starts at -1, so the first call shows slot 0. After the last slot, setCar
    /// reshuffles and starts again at 0.
    /// </summary>
    public void Initialize(float speed)
    {
        IsHandDown = false;
        carIndex++;
        currentSpeed = speed;

        setCar();

        if (bothSides)
            chooseSide();

        RollingCarSprite.color = CarStartColor;
    }

    public void CarRoll()
    {
        Animator.SetTrigger("Roll");
        CarGameObject.SetActive(true);
        HandGameObject.SetActive(false);
        RemovalGameObject.SetActive(false);
        
        CarGameObject.transform.localPosition = StartPosition;
        secondsElapsed = 0;
        // Car and hand move together over standardWarningSeconds / currentSpeed, for example 8 s
        // at speed 1 or 4 s at speed 2.
        LeanTween.moveLocal(CarGameObject, WarningTargetPosition, standardWarningSeconds / currentSpeed).setEase(entranceCurve)
                 .setOnUpdate((float t) =>
                 {
                     secondsElapsed += Time.deltaTime;
                 });

        HandGameObject.transform.localPosition = StartPosition;
        LeanTween.moveLocal(HandGameObject, WarningTargetPosition, standardWarningSeconds / currentSpeed).setEase(entranceCurve);
    }

    public void Reach()
    {
        StartCoroutine(ReachEnumerator());
    }

    private IEnumerator ReachEnumerator()
    {
        Animator.Play("HandDown");
        IsHandDown = true;
        CarGameObject.SetActive(true);
        HandGameObject.SetActive(true);
        RemovalGameObject.SetActive(false);

        // Play takes effect on a later animator update. Waiting for the HandDown state keeps the
        // normalized-time check from reading the previous clip, and normalizedTime 1 marks one
        // full play of HandDown.
        yield return new WaitUntil(() => { return Animator.GetCurrentAnimatorStateInfo(0).IsName("HandDown"); });
        yield return new WaitUntil(() => { return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1; });

        // Stop roll animation, pause at current progress until success
        LeanTween.cancel(CarGameObject);
        LeanTween.cancel(HandGameObject);
    }

    public void Fail()
    {
        // Cancel current tween and end current state with entirely red car
        LeanTween.cancel(CarGameObject);
        LeanTween.cancel(HandGameObject);

        Vector3 startPosition = CarGameObject.transform.localPosition;
        LeanTween.value(CarGameObject, 0, 1, standardFailureSeconds / currentSpeed).setOnUpdate(
            (float progress) =>
            {
                CarGameObject.transform.localPosition = Vector3.Lerp(startPosition, FailurePosition, exitCurve.Evaluate(progress));
                // The tint moves only in the last colorChangePercentTime of the tween. With .3,
                // progress up to .7 keeps the start color, .85 is halfway, and 1 reaches the end
                // color.
                RollingCarSprite.color = Color.Lerp(CarStartColor, CarEndColor, Mathf.Clamp01(progress - 1 + colorChangePercentTime) / colorChangePercentTime);
            }
        );

        // The Fail clip plays only if Reach has already lowered the hand.
        if (IsHandDown)
        {
            Animator.Play("Fail");
        }
    }

    public void Succeed()
    {
        // The removal object takes the car's world position, so the success clip starts where the
        // car stopped.
        RemovalGameObject.transform.position = CarGameObject.transform.position;
        CarGameObject.SetActive(false);
        HandGameObject.SetActive(true);
        RemovalGameObject.SetActive(true);

        Animator.Play("Success");
    }

    #region private funcs
    /// <summary>
    /// Swaps each slot with a randomly chosen slot anywhere in the array, giving a new order of car
    /// variants for each cycle.
    /// </summary>
    void ShuffleCars()
    {
        // shuffle cars
        for (int i = 0; i < ColoredCars.Length; i++)
        {
            int switchIndex = Random.Range(0, ColoredCars.Length);
            ColoredCar switchCar = ColoredCars[switchIndex];
            ColoredCars[switchIndex] = ColoredCars[i];
            ColoredCars[i] = switchCar;
        }
    }

    /// <summary>
    /// Loads the car at carIndex, reshuffling and wrapping to 0 once the index passes the end. It
    /// then maps the controller's yellow-hand success clip to the car's own success clip and
    /// reassigns the controller, so that Succeed plays the matching animation.
    /// </summary>
    void setCar()
    {
        if (carIndex >= ColoredCars.Length)
        {
            ShuffleCars();
            carIndex = 0;
        }

        ColoredCar car = ColoredCars[carIndex];

        // replace sprite
        CarRenderer.sprite = car.sprite;

        // replace animations
        AnimatorOverride["ToyCarSuccess_Hand_Yellow"] = car.successAnimation;
        Animator.runtimeAnimatorController = AnimatorOverride;
    }
    #endregion private funcs

    /// <summary>
    /// Half the time the parent is rotated 180 degrees about Y, which mirrors the car's path, and
    /// the QTE moves to the matching side offset.
    /// </summary>
    public void chooseSide()
    {
        if (Random.Range(0f, 1f) < .5f)
        {
            Parent.transform.rotation = Quaternion.Euler(0, 0, 0);
            QTE.transform.localPosition = qteLeftSide;
        }
        else
        {
            Parent.transform.rotation = Quaternion.Euler(0, 180, 0);
            QTE.transform.localPosition = qteRightSide;
        }
    }
}
