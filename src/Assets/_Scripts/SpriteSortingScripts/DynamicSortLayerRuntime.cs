/*
 * Holds sorting settings for a SpriteRenderer, requires one on the same object, and runs in edit
 * mode. OnEnable and OnValidate both call InitializeLayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class DynamicSortLayerRuntime : MonoBehaviour
{
    public bool isStatic;
    public int offset;
    public bool overrideDeltaZPerX;
    public bool dontUpdate;

    public float deltaZperXOverride;

    [SerializeField]
    private SpriteRenderer m_parent;
    
    [SerializeField]
    private SpriteRenderer m_spriteRenderer;
    /// <summary>
    /// Uses Unity's overloaded null check, so a destroyed renderer also counts as no parent.
    /// </summary>
    private bool HasParent => m_parent != null;
    private List<DynamicSortLayerRuntime> m_childrenSorters;
    private FloatRange m_currentRange;
    private int cachedSortLayerID;
    private bool init;
    [SerializeField]
    private bool targetdebug, isOswald;

    void Awake()
    {
    }

    void OnEnable()
    {
        InitializeLayer();
    }

    private void OnValidate()
    {
        InitializeLayer();
    }

    private void InitializeLayer()
    {
    }

    void Update()
    {   
    }

}
