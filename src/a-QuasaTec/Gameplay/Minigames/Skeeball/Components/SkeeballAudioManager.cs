/*
 * Plays a sound effect for each skeeball event (target hit, new turn begun, throw and gutter) and
 * an entrance sound when the scene starts. Each handler only forwards to its MixedAudioPlayer. The
 * static event subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;

public class SkeeballAudioManager : MonoBehaviour
{
    [SerializeField] private MixedAudioPlayer TargetHitSfx;
    [SerializeField] private MixedAudioPlayer BallPlacedSfx;
    [SerializeField] private MixedAudioPlayer ThrowSfx;
    [SerializeField] private MixedAudioPlayer GutterSfx;
    [SerializeField] private MixedAudioPlayer EntranceSfx;

    private void Awake()
    {
        SkeeballTarget.OnHit += ListenTargetHit;

        SkeeballMinigameRevised.OnTurnBegun += ListenTurnBegun;

        SkeeballShooter.OnThrow += ListenThrow;

        SkeeballGutter.OnGutter += ListenGutter;
    }

    private void OnDestroy()
    {
        SkeeballTarget.OnHit -= ListenTargetHit;
        SkeeballMinigameRevised.OnTurnBegun -= ListenTurnBegun;
        SkeeballShooter.OnThrow -= ListenThrow;
        SkeeballGutter.OnGutter -= ListenGutter;
    }

    /// <summary>
    /// The hit position and points are ignored, so every hit plays the same sound.
    /// </summary>
    private void ListenTargetHit(Vector3 v, int i) => TargetHitSfx.PlayAudio();

    private void ListenTurnBegun() => BallPlacedSfx.PlayAudio();
    private void ListenThrow() => ThrowSfx.PlayAudio();
    private void ListenGutter(int s) => GutterSfx.PlayAudio();

    private void Start()
    {
        EntranceSfx.PlayAudio();
    }

    private void Update()
    {
    }
}
