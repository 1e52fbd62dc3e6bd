/*
 * Drives one falling spider's visuals each frame. After a dangle delay it moves the spider down at
 * a speed built from a base fall speed, a difficulty factor, a growing speed factor and a short
 * jolt boost, sets the animator speed the same way, and stretches the web to span the gap.
 * IncreaseSpeed compounds both factors and shortens the dangle, and Kill stops movement after a
 * short delay and hands off to the death animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpiderAnimationManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator Animator;
    [SerializeField] private GameObject Spider;
    [SerializeField] private GameObject Web;
    [SerializeField] private SpiderDeathAnimation DeathAnimation;

    [Header("Web")]
    [SerializeField] private float webOffset = 0; // So it wiggles off screen 
    [SerializeField] private float webLength = 2.61f;

    [Header("Bounds")]
    [SerializeField] private float maxAltitude = 8.2f;
    [SerializeField] private float minAltitude = -0.08f;

    [SerializeField] private AnimationCurve descentCurve;

    [Header("Standard Speed")]
    public float dangleDuration = 2.5f;
    [SerializeField] private float standardFallSpeed = 5f;

    [Header("Speed Modification")]
    public float speedIncreaseIncrement = 1.75f;
    public float maxAnimationSpeed = 3f;
    public float maxMoveSpeed = 2f;
    [SerializeField] private float joltDuration = 0.25f;
    [SerializeField] private float joltSpeed = 3f;
    [SerializeField] private float moveSpeedJoltAddend = 0f;
    [SerializeField] private float animationSpeedJoltAddend = 0f;
    [SerializeField] private bool hasJolted = false;
    [SerializeField] private float dangleDecreaseAmount = 2f;
    private float killDelay = 0.3f;

    [SerializeField] private float descendLifetime = 0;

    public float difficultySpeedFactor = 1f;

    [Header("Current Speed")]
    [SerializeField] private float currentSpeedFactor = 1f;
    [SerializeField] private float currentAnimationSpeedFactor = 1f;

    [Header("Debug")]
    [SerializeField] private bool isLeft = true;
    [SerializeField] private float startTime = 2.5f;
    [SerializeField] private bool isAlive = true;
    private float webScaleY;
    private float newSpiderAltitude;
    private float tempMoveFactor;

    private static float leftFlickTime = -10f;
    private static float rightFlickTime = -10f;

    public void Awake()
    {
        startTime = Time.time;
    }

    /// <summary>
    /// Both factors are multiplied by the increment times extraFactor and then clamped, and an
    /// extraFactor above maxMoveSpeed first raises that cap for good. With the defaults, the move
    /// factor goes 1, then 1.75, then 3.06 clamped to 2, and the animation factor goes 1.75, then 3
    /// at its cap. Each call also takes 2 seconds off the dangle, so a second call leaves no wait.
    /// </summary>
    public void IncreaseSpeed(float extraFactor = 1)
    {
        currentSpeedFactor *= speedIncreaseIncrement * 1 * extraFactor;

        if (extraFactor > maxMoveSpeed)
            maxMoveSpeed = extraFactor;

        currentSpeedFactor = Mathf.Clamp(currentSpeedFactor, 0.1f, maxMoveSpeed);

        currentAnimationSpeedFactor = Mathf.Clamp(currentAnimationSpeedFactor * speedIncreaseIncrement * extraFactor, 1f, maxAnimationSpeed);
        dangleDuration -= dangleDecreaseAmount;
    }

    public void Kill()
    {
        StartCoroutine(WaitThenKill());
    }

    /// <summary>
    /// Waits killDelay, then plays the death clip, hides the live spider and starts the death
    /// animation; clearing isAlive stops Update from moving the spider further.
    /// </summary>
    private  IEnumerator WaitThenKill()
    {
        yield return new WaitForSeconds(killDelay);
        Animator.Play("SpiderDie");

        Spider.SetActive(false);
        DeathAnimation.Begin();
        isAlive = false;
    }

    public void Jolt()
    {
        // Nothing in this class resets hasJolted, so only the first Jolt on an instance takes
        // effect.
        if (!hasJolted)
            StartCoroutine(ProcessJolt());
    }

    private IEnumerator ProcessJolt()
    {
        hasJolted = true;

        moveSpeedJoltAddend = joltSpeed;
        // Animation gets three times the move boost; both drop back to zero once joltDuration has
        // passed.
        animationSpeedJoltAddend = joltSpeed * 3;

        yield return new WaitForSeconds(joltDuration);

        moveSpeedJoltAddend = 0;
        animationSpeedJoltAddend = 0;
    }



    private void Update()
    {
        // The lifetime counts up from the first frame, so the spider hangs still until it passes
        // dangleDuration.
        descendLifetime += Time.deltaTime;
        
        if (!isAlive)
            return;
        
        if (descendLifetime < dangleDuration)
            return;

        tempMoveFactor = currentSpeedFactor + moveSpeedJoltAddend;

        // Downward step per frame. Example: fall speed 5, difficulty 1, factor 1.75 at 60 fps
        // moves the spider about 0.146 units.
        newSpiderAltitude = this.Spider.transform.localPosition.y + (-standardFallSpeed * difficultySpeedFactor * Time.deltaTime * tempMoveFactor);

        this.Spider.transform.localPosition = new Vector3(Spider.transform.localPosition.x, newSpiderAltitude, Spider.transform.localPosition.z);

        Animator.speed = currentAnimationSpeedFactor + animationSpeedJoltAddend;

        // Web scale is the gap between the web anchor and the spider divided by webLength, the gap
        // that maps to scale 1, plus webOffset. A spider above the anchor would give a negative
        // value, which the clamp below sets to zero.
        webScaleY = ((Web.transform.localPosition.y - Spider.transform.localPosition.y) / webLength) + webOffset;
        
        if (webScaleY < 0)
            webScaleY = 0;
        
        Web.transform.localScale = new Vector3(Web.transform.localScale.x, webScaleY, Web.transform.localScale.z);
    }

    private float getLastFlickTime()
    {
        if (isLeft)
        {
            return leftFlickTime;
        } else
        {
            return rightFlickTime;
        }
    }

}
