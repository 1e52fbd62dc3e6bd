/*
 * Lets a trigger re-sort renderers when a wall mask is crossed. onTriggerEnter and onTriggerExit
 * can be raised through plain method calls. Static helpers set the sorting layer name or sorting
 * order on the light renderers of the GameManager's Oswald. Instance helpers do the same for one
 * chosen sprite list or for the particle renderers. Start builds spriteList from the two
 * serialized lists, and ChangeSpriteListIndex picks which of them the sprite toggles touch.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class WallMaskEvents : MonoBehaviour
{
    /// <summary>
    /// This script is designed to allow for more customization for wallmask behavior. This script will go onto a trigger and as such holds references for lists of objects to apply behavior to. 
    /// </summary>
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;

    /// <summary>
    /// Index into spriteList. It starts at 0, so spriteList_0 is used until ChangeSpriteListIndex
    /// picks another list.
    /// </summary>
    private int currentSpriteListIndex;

    /// <summary>
    /// Wrappers give other components or event bindings a method to call for raising each event; a
    /// null event is skipped.
    /// </summary>
    public void CallOnTriggerEnter()
    {
        onTriggerEnter?.Invoke();
    }

    public void CallOnTriggerExit()
    {
        onTriggerExit?.Invoke();
    }

    /// <summary>
    /// Moves both the on and off flashlight cones to the named sorting layer. It returns without
    /// change when GameManager or its Oswald is missing.
    /// </summary>
    public static void OnTrigger_ToggleFlashLightBasedOnWallMaskTrigger(string name)
    {

        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        foreach(SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightOnCones)
        {
            r.sortingLayerName = name;
        }
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightOffCones)
        {
            r.sortingLayerName = name;
        }
    }

    /// <summary>
    /// Same as the string overload, but sets the order within the current layer: passing 5 puts
    /// every cone at order 5.
    /// </summary>
    public static void OnTrigger_ToggleFlashLightBasedOnWallMaskTrigger(int layerIndex)
    {

        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightOnCones)
        {
            r.sortingOrder = layerIndex;
        }
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightOffCones)
        {
            r.sortingOrder = layerIndex;
        }
    }

    /// <summary>
    /// Applies the layer name to Oswald's LightSelf renderers, with the same missing-instance early
    /// return.
    /// </summary>
    public static void OnTrigger_ToggleSelfLightBasedOnWallMaskTrigger(string name)
    {

        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightSelf)
        {
            r.sortingLayerName = name;
        }
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightSelf)
        {
            r.sortingLayerName = name;
        }
    }

    /// <summary>
    /// Sets sortingOrder on the LightSelf renderers instead of the layer name.
    /// </summary>
    public static void OnTrigger_ToggleSelfLightBasedOnWallMaskTrigger(int layerIndex)
    {

        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightSelf)
        {
            r.sortingOrder = layerIndex;
        }
        foreach (SpriteRenderer r in SingletonMB<GameManager>.Instance.Oswald.LightSelf)
        {
            r.sortingOrder = layerIndex;
        }
    }

    /// <summary>
    /// Slots 0 and 1 of spriteList after Start, in that order.
    /// </summary>
    [SerializeField] List<SpriteRenderer> spriteList_0 = new List<SpriteRenderer>();
    [SerializeField] List<SpriteRenderer> spriteList_1 = new List<SpriteRenderer>();
    /// <summary>
    /// Filled only by Start, so the sprite toggles see an empty list before Start runs and return
    /// early.
    /// </summary>
    [SerializeField]
    List<List<SpriteRenderer>> spriteList = new List<List<SpriteRenderer>>();

    [SerializeField]
    List<ParticleSystemRenderer> particleSystem_0 = new List<ParticleSystemRenderer>();

    public void Start()
    {
        spriteList.Add(spriteList_0);
        spriteList.Add(spriteList_1);
    }

    /// <summary>
    /// No range check here. An index at or past spriteList.Count makes the toggles return
    /// unchanged, and a negative index makes the spriteList lookup throw.
    /// </summary>
    public void ChangeSpriteListIndex(int i)
    {
        currentSpriteListIndex = i;
    }

    /// <summary>
    /// Sets the layer name on the selected list only. With two lists, index 1 changes spriteList_1,
    /// and index 2 returns with nothing changed.
    /// </summary>
    public void OnTrigger_ToggleObjectsBasedOnWallMaskTrigger(string name)
    {
        if(spriteList.Count <= currentSpriteListIndex)
        {
            return;
        }
        List<SpriteRenderer> list = spriteList[currentSpriteListIndex];
        if (spriteList.Count <= 0) return;
        foreach(SpriteRenderer r in list)
        {
            r.sortingLayerName = name;
        }
        foreach (SpriteRenderer r in list)
        {
            r.sortingLayerName = name;
        }
    }

    /// <summary>
    /// Int overload: sets sortingOrder on the selected list instead of the layer name.
    /// </summary>
    public void OnTrigger_ToggleObjectsBasedOnWallMaskTrigger(int layerIndex)
    {
        if (spriteList.Count <= currentSpriteListIndex)
        {
            return;
        }
        List<SpriteRenderer> list = spriteList[currentSpriteListIndex];
        if (spriteList.Count <= 0) return;
        foreach (SpriteRenderer r in list)
        {
            r.sortingOrder = layerIndex;
        }
        foreach (SpriteRenderer r in list)
        {
            r.sortingOrder = layerIndex;
        }
    }

    /// <summary>
    /// Acts on particleSystem_0 regardless of currentSpriteListIndex. It proceeds only once
    /// spriteList has an entry, which is after Start.
    /// </summary>
    public void OnTrigger_ToggleParticleSystemBasedOnWallMaskTrigger(string name)
    {
        if (spriteList.Count <= 0) return;
        foreach (ParticleSystemRenderer r in particleSystem_0)
        {
            r.sortingLayerName = name;
        }
        foreach (ParticleSystemRenderer r in particleSystem_0)
        {
            r.sortingLayerName = name;
        }
    }

    public void OnTrigger_ToggleParticleSystemBasedOnWallMaskTrigger(int layerIndex)
    {
        if (spriteList.Count <= 0) return;
        foreach (ParticleSystemRenderer r in particleSystem_0)
        {
            r.sortingOrder = layerIndex;
        }
        foreach (ParticleSystemRenderer r in particleSystem_0)
        {
            r.sortingOrder = layerIndex;
        }
    }

  

}
