/*
 * Pulses a flash amount in a sprite's material between a minimum and a maximum. A coroutine ramps
 * the value up over one cycle time, back down, then waits before repeating. Starting or stopping
 * also starts or stops every linked visual, both the single link and the list, so a group of
 * sprites can flash together. The isFlashing flag is both the coroutine's loop condition and the
 * guard that keeps linked visuals from re-triggering each other. Disabling the object stops the
 * flash and resets the value to the minimum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(SpriteRenderer))]
public class InteractableVisual : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] bool enableOnAwake = false;
    [SerializeField] InteractableVisual connectedInteractable;
    [SerializeField] List<InteractableVisual> listConnectedInteractable = new();

    [Header("Flash Values")]
    [SerializeField] bool overrideFlashValues = false;
    [SerializeField, Range(0, 1)] float minFlashValue;
    [SerializeField, Range(0, 1)] float maxFlashValue = 0.05f;
    [SerializeField, Range(0, 999), Tooltip("In Seconds")] float timeFlashCycle = 0.2f;
    [SerializeField, Range(0, 999), Tooltip("In Seconds")] float timeBetweenFlashCycle = 1.5f;

    SpriteRenderer _spriteRenderer;
    private const string _flashPropertyName = "_FlashAmount";
    float _flashAmountIncrement = 0.01f;

    WaitForSeconds _timeBetweenFlashCycle;

    public bool isFlashing;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();

        _spriteRenderer.material.SetFloat(_flashPropertyName, minFlashValue);
        // This is the rate of t per second. A 0.2 second cycle gives 5, so the rise takes about
        // 0.2 seconds and the fall takes the same.
        _flashAmountIncrement = 1 / timeFlashCycle;

        // Cached so each pause between cycles reuses one wait object.
        _timeBetweenFlashCycle = new(timeBetweenFlashCycle);
    }

    private void OnEnable()
    {
        // Flashing resumes on enable if it is set to start automatically or if isFlashing was set
        // while the object was inactive.
        if (enableOnAwake || isFlashing)
            StartFlashing();
    }

    private void OnDisable()
    {
        StopFlashing();
    }

    public void StartFlashing()
    {
        SetFlashValue(minFlashValue);

        // The flag is set before the links are visited, so a link that points back here (A to B to
        // A) sees this object already flashing and the chain stops.
        isFlashing = true;
        StartCoroutine(FlashInteractive());

        if (connectedInteractable != null)
            if (connectedInteractable.isActiveAndEnabled && !connectedInteractable.isFlashing && connectedInteractable != this)
                connectedInteractable.StartFlashing();

        foreach (InteractableVisual interac in listConnectedInteractable)
            if (interac != null)
                if (interac.isActiveAndEnabled && !interac.isFlashing && interac != this)
                    interac.StartFlashing();
    }

    public void StopFlashing()
    {
        // The flag is cleared first for the same reason, so that a circular chain of links ends
        // after one pass.
        isFlashing = false;
        StopAllCoroutines();

        SetFlashValue(minFlashValue);

        if (connectedInteractable != null)
            if (connectedInteractable.isActiveAndEnabled && connectedInteractable.isFlashing && connectedInteractable != this)
                connectedInteractable.StopFlashing();

        foreach (InteractableVisual interac in listConnectedInteractable)
            if (interac != null)
                if (interac.isActiveAndEnabled && interac.isFlashing && interac != this)
                    interac.StopFlashing();
    }

    public void SetFlashValue(float value)
    {
        // The value is written to this renderer's own material instance, so linked sprites each
        // hold their own flash amount.
        _spriteRenderer?.material.SetFloat(_flashPropertyName, value);
    }

    IEnumerator FlashInteractive()
    {
        while (isFlashing)
        {
            // The ramp resumes from the current shader value. With a maximum of 0.05, a current
            // value of 0.025 starts at t = 0.5 instead of at zero.
            float t = _spriteRenderer.material.GetFloat(_flashPropertyName) / maxFlashValue;

            while (t < 1)
            {
                SetFlashValue(Mathf.Lerp(minFlashValue, maxFlashValue, t));
                yield return null;
                t += _flashAmountIncrement * Time.deltaTime;
            }

            // The last rising step can overshoot past 1, so t is reset to 1 and the fall starts
            // exactly at the maximum.
            t = 1;

            while (t > 0)
            {
                SetFlashValue(Mathf.Lerp(minFlashValue, maxFlashValue, t));
                yield return null;
                t -= _flashAmountIncrement * Time.deltaTime;
            }
            // The wait between cycles only happens after a full rise and fall.
            yield return _timeBetweenFlashCycle;
        }
    }
}
