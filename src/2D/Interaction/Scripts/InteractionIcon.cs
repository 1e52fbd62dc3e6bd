/*
 * Shows an interaction icon by playing, on a child VFXPlayer, the animation name that a serialized
 * IconType-to-string map gives for the current type. Setting CurrentIconType, directly or through
 * SetIconType with an enum name, calls UpdateAnimation only when the type actually changes.
 * UpdateAnimation also places the icon: Interact snaps it to the bottom centre of the parent's
 * sprite bounds, and every other type restores a serialized local position. OnValidate fills the
 * sprite renderer and VFXPlayer references in the editor, and the lazy getter properties fill them
 * on first access.
 */
using System;
using UnityEngine;

public class InteractionIcon : MonoBehaviour
{
    [Serializable]
    public class IconDictionary : SerializableDictionary<IconType, string> { }

    public enum IconType
    {
        None,
        Inspect,
        Interact,
        Entryway,
        Locked,
        Special,
        HidingSpot,
        NoiseMaker,
        Quest,
        Standard
    }

    #region Variables

    [SerializeField] protected IconDictionary iconSpriteDictionary;
    [SerializeField] private Vector3 localPositionReset;

    protected IconType _currentIconType;
    [SerializeField] protected SpriteRenderer parentSpriteRenderer;
    /// <summary>
    /// Searches from the parent upward, since GetComponentInParent includes the parent itself, and
    /// caches the hit; with no parent it yields null.
    /// </summary>
    private SpriteRenderer GetParentSpriteRenderer
    {
        get
        {
            if (!parentSpriteRenderer)
                return parentSpriteRenderer = transform.parent ? transform.parent.GetComponentInParent<SpriteRenderer>() : null;
            else
                return parentSpriteRenderer;
        }
    }

    [SerializeField] protected VFXPlayer vfxPlayer;
    private VFXPlayer GetVFXPlayer
    {
        get
        {
            if (!vfxPlayer)
                return vfxPlayer = GetComponentInChildren<VFXPlayer>();
            else return vfxPlayer;
        }
    }
    private SpriteRenderer GetVFXSpriteRenderer
    {
        get
        {
            return GetVFXPlayer.GetSpriteRenderer;
        }
    }
    #endregion
    #region Properties

    public IconType CurrentIconType
    {
        get { return _currentIconType; }
        // None stops playback before the equality check, so it stops even when the type is already
        // None. Any other value does nothing when unchanged, so setting the same type again does
        // not restart its animation.
        set
        {
            if (value == IconType.None)
            {
                vfxPlayer.StopPlaying();
            }
            if (_currentIconType == value)
                return;
            _currentIconType = value;
            UpdateAnimation(_currentIconType);
        }
    }

    #endregion
    public void SetIconType(string iconType)
    {
        // Enum.Parse here is case-sensitive and throws on a name that is not in IconType: "Locked"
        // works, "locked" throws.
        CurrentIconType = (IconType)Enum.Parse(typeof(IconType), iconType);
    } 
    
    protected void Start()
    {
        // Per axis this sets local to local²/lossy, which cancels the parent's scale. Example:
        // local 2 under a parent of 4 gives lossy 8, new local 2*2/8 = 0.5, and world scale 4*0.5
        // = 2, the original local value.
        transform.localScale = transform.localScale.MultiplyIndividually(transform.localScale).DivideIndividually(transform.lossyScale);

    }
    #region Messages

    private void OnValidate()
    {
        if (!parentSpriteRenderer && transform.parent)
        {
            parentSpriteRenderer = transform.parent.GetComponentInParent<SpriteRenderer>();
        }
        if (!vfxPlayer)
        {
            vfxPlayer = GetComponentInChildren<VFXPlayer>();
        }
    }
    #endregion

    protected void UpdateAnimation(IconType iconType)
    {

        if (!vfxPlayer)
        {
            Log.Warning("InteractionIcon on object " + name + " has no VFXPlayer.");
        }
        if (iconSpriteDictionary == null)
        {
            Log.Warning("InteractionIcon on object " + name + " has no Dictionary.");
        }
       
        if (iconType == IconType.None)
        {
            vfxPlayer.StopPlaying();
        }
        else
        {
            string value;
            // A type with no entry in the map leaves whatever is playing untouched; only the
            // position logic below runs.
            if (iconSpriteDictionary.TryGetValue(iconType, out value))
            {
                vfxPlayer.Play(value);
            }
        }
        // The decision uses the serialized field, so the lazy lookup in GetParentSpriteRenderer
        // only runs when the field is already set.
        if(iconType == IconType.Interact && parentSpriteRenderer)
        {
            Vector3 bounds = GetParentSpriteRenderer.bounds.GetBottomCenter();
            // Keeps the icon's own z, so only x and y follow the parent sprite.
            bounds.z = transform.position.z;
            transform.position = bounds;
        }
        else
        {
            // Every other type, None included, goes back to the serialized local offset.
            transform.localPosition = localPositionReset;
        }
    }
}
