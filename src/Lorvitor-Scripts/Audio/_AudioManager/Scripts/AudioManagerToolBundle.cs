/*
 * Empty marker whose RequireComponent makes Unity attach the command, decibel and duration
 * helpers.
 */
using UnityEngine;

[ExecuteInEditMode, ExecuteAlways, RequireComponent(typeof(AudioManagerCommands), typeof(AudioManagerDecibelMutator), typeof(AudioManagerDurationMutator))]
public class AudioManagerToolBundle : MonoBehaviour
{

}
