/*
 * Gives a sprite a random colour that is shared by every object with the same key. The key is the
 * parent's AdventureInteractable Identifier, or else the scene name plus the parent name. The
 * static ActiveColour dictionary, created on the first Awake, keeps the colour picked the first
 * time each key is seen, and later enables reuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoChangeColor : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _renderer;
    /// <summary>
    /// Static, so every instance in every scene sees the same key-to-colour table.
    /// </summary>
    public static Dictionary<string, Color> ActiveColour;
    bool autoHandledByInteractable;

    private void Awake()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<SpriteRenderer>();
        }

        if (ActiveColour == null)
        {
            ActiveColour = new Dictionary<string, Color>();
        }
    }

    private void OnEnable()
    {
        if (!_renderer)
            return;

        // Requires a parent. An interactable parent keys by its Identifier, otherwise the key is
        // like "Office/Door", built from scene and parent names.
        if (transform.parent.TryGetComponent<AdventureInteractable>(out var parentInteractable))
        {
            if (!ActiveColour.TryGetValue(parentInteractable.Identifier, out var foundColour))
            {
                // Any hue, saturation and value are allowed, with alpha fixed at 1.
                foundColour = Random.ColorHSV(0f, 1f, 0f, 1f, 0.0f, 1f, 1f, 1f);
                ActiveColour.Add(parentInteractable.Identifier, foundColour);
            }

            _renderer.color = foundColour;
            return;
        }

        if (!ActiveColour.TryGetValue(gameObject.scene.name + "/" + transform.parent.name, out var foundNormalColour))
        {
            foundNormalColour = Random.ColorHSV(0f, 1f, 0f, 1f, 0.0f, 1f, 1f, 1f);
            ActiveColour.Add(gameObject.scene.name + "/" + transform.parent.name, foundNormalColour);
        }

        _renderer.color = foundNormalColour;
    }

    private void OnValidate()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }
}
