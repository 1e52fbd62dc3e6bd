/*
 * Drives the physical ball. While a throw is in play, a target hit glides and shrinks the ball
 * into the target, then hides it and reports the points through OnEnteredTarget. Reset returns it
 * to a kinematic, collider-off state, and ActivatePhysics hands it to the physics engine for the
 * throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShotSkeeball : MonoBehaviour
{
    [SerializeField] public Rigidbody Rigid;
    [SerializeField] private Collider Collider;
    [SerializeField] private GameObject TrailParticles;
    [SerializeField] private float maxGoalEntrySeconds = .4f;

    [SerializeField] private bool isInPlay;

    private Vector3 startScale;


    public Action<int> OnEnteredTarget;

    private void Awake()
    {
        SkeeballTarget.OnHit += EnterTarget;

        startScale = transform.localScale;
    }

    private void OnDestroy()
    {
        SkeeballTarget.OnHit -= EnterTarget;

    }

    public void Thrown()
    {
        isInPlay = true;
    }


    /// <summary>
    /// OnHit is static, so every ball receives every target hit; isInPlay, set by Thrown, keeps a
    /// ball that was not thrown from reacting.
    /// </summary>
    public void EnterTarget(Vector3 Target, int points)
    {
        if (!isInPlay) return;

        var speed = Rigid.velocity.magnitude;

        // Glide time is the time to cover the remaining distance at the current speed, capped: 2
        // units at speed 10 takes 0.2 s, while at speed 2 it would take 1 s and is cut to 0.4 s by
        // default.
        var time = Vector3.Distance(Target, transform.position) / speed;

        if (time > maxGoalEntrySeconds) time = maxGoalEntrySeconds;

        // Detached so the trail stays in the world instead of shrinking with the ball; Reset
        // reattaches it.
        TrailParticles.transform.parent = null;

        LeanTween.move(gameObject, Target, time);
        LeanTween.scale(gameObject, Vector3.zero, time);

        StartCoroutine(End(time, points));
    }

    private IEnumerator End(float time, int points)
    {
        yield return new WaitForSeconds(time);

        gameObject.SetActive(false);
        isInPlay = false;
        OnEnteredTarget?.Invoke(points);
    }

    public void Reset()
    {
        Rigid.velocity = Vector3.zero;
        Rigid.angularVelocity = Vector3.zero;

        Rigid.useGravity = false;
        Rigid.isKinematic = true;

        gameObject.transform.localScale = startScale;

        Collider.enabled = false;

        TrailParticles.transform.parent = transform;
        TrailParticles.transform.rotation = Quaternion.identity;
        TrailParticles.transform.localPosition = Vector3.zero;
    }

    public void ActivatePhysics()
    {
        Rigid.useGravity = true;
        Rigid.isKinematic = false;

        Collider.enabled = true;
    }
}
