/*
 * Whenever this component is enabled, in edit mode as well as play mode, it installs the assigned
 * URP asset as the active render pipeline. With no asset assigned, nothing changes.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[ExecuteAlways]
public class AutoLoadPipelineAsset : MonoBehaviour
{
    public UniversalRenderPipelineAsset pipelineAsset;
    void OnEnable()
    {
        UpdatePipeline();
    }
    void UpdatePipeline()
    {
        if (pipelineAsset)
        {
            UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = pipelineAsset;
        }
    }
}
