/*
 * Switches the noise-radius objects, which carry BonnieProximityTrigger, on and off while the
 * player hides. Entering a listed hiding spot starts a coroutine that waits until Oswald is
 * hidden. It keeps both radii off while a housekeeping minigame is active, the grace timer runs or
 * Bonnie is spawning, and otherwise enables the air-gasp radius on a gasp. Exiting stops the
 * coroutine, disables the radii and resets breathing. A minigame start restarts the grace timer.
 */
using System.Collections;
using System.Collections.Generic;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using UnityEngine;

public class HidingNoiseRadiusHandler : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private GameObject highHeartRateNoiseRadius;
    [SerializeField] private GameObject airGaspNoiseRadius;

    [SerializeField] GameObject debugSphere;

    [SerializeField] private List<InteractableHidingSpot> hidingSpots = new List<InteractableHidingSpot>();
    #endregion

    #region Hidden Fields
    public const float MAX_GRACE_PERIOD = 10f;
    private bool isHiding = false;
    /// <summary>
    /// Built from MAX_GRACE_PERIOD. While this timer is running, UpdateNoiseRadius holds both radii
    /// off.
    /// </summary>
    private Timer graceTimer = new Timer(MAX_GRACE_PERIOD, 1, false);
    #endregion

    #region Custom Methods
    void OnEnable()
    {
        BreathingSystem.OnActivateDebug.AddListener(ActivateDebugSphere);
        BreathingSystem.OnDeactivateDebug.AddListener(DeactivateDebugSphere);

        var airGaspTrigger = airGaspNoiseRadius.GetComponent<BonnieProximityTrigger>();
        float triggerRadius = airGaspTrigger.MaxDistance;
        // The sphere is scaled on all three axes to the air-gasp trigger's MaxDistance. For
        // example, MaxDistance 6 gives a scale of (6, 6, 6).
        debugSphere.transform.localScale = new Vector3(triggerRadius, triggerRadius, triggerRadius);

        // The timer is expired on every enable, and InitializeGracePeriod is the only place that
        // starts it again.
        graceTimer.Expire();

        isHiding = false;
        DisableRadii();

        if (hidingSpots?.Count > 0)
        {
            for (int i = 0; i < hidingSpots.Count; i++)
            {
                // Null entries are skipped, so one missing spot does not stop the remaining spots
                // from subscribing.
                if (hidingSpots[i] == null)
                    continue;

                hidingSpots[i].OnEnterEvent.AddListener(OnEnterHidingSpot);
                hidingSpots[i].OnExitEvent.AddListener(OnExitHidingSpot);
                hidingSpots[i].OnMinigameStarted.AddListener(InitializeGracePeriod);
            }
        }
    }

    private void OnDisable()
    {
        BreathingSystem.OnActivateDebug.RemoveListener(ActivateDebugSphere);
        BreathingSystem.OnDeactivateDebug.RemoveListener(DeactivateDebugSphere);

        if (hidingSpots?.Count > 0)
        {
            for (int i = 0; i < hidingSpots.Count; i++)
            {
                if (hidingSpots[i] == null)
                    continue;

                hidingSpots[i]?.OnEnterEvent.RemoveListener(OnEnterHidingSpot);
                hidingSpots[i]?.OnExitEvent.RemoveListener(OnExitHidingSpot);
                hidingSpots[i]?.OnMinigameStarted.RemoveListener(InitializeGracePeriod);
            }
        }

        this.StopAllCoroutines();
    }

    private void OnEnterHidingSpot()
    {
        isHiding = true;
        // Each entry starts a new coroutine. Exit ends all of them with StopAllCoroutines before
        // the radii are disabled.
        StartCoroutine(UpdateNoiseRadius());

        if (BreathingSystem.showDebug)
        {
            ActivateDebugSphere();
        }
    }

    private void OnExitHidingSpot()
    {
        isHiding = false;

        StopAllCoroutines();
        DisableRadii();
        SingletonMB<BreathingSystem>.Instance?.ForceStopAndReset();

        DeactivateDebugSphere();
    }

    void InitializeGracePeriod()
    {
        graceTimer.ResetAndSimulateRun();
    }

    void DisableRadii()
    {
        highHeartRateNoiseRadius.SetActive(false);
        airGaspNoiseRadius.SetActive(false);
    }

    public void CatchOswald()
    {
        if(SingletonMB<GameManager>.Instance)
        {
            SingletonMB<GameManager>.Instance.BonnieController.enabled = false;
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);

            // Bonnie is sent at chase speed, with the chase animation, to the NavMesh point
            // nearest Oswald. Capture is tried only once Bonnie is within its MaxDistance of that
            // point. The WaitUntil is scheduled on EasySingleton rather than on this component.
            Vector3 pos = NavMeshAIHelper.GrabNearestPosition(SingletonMB<GameManager>.Instance.Oswald.Position);
            SingletonMB<GameManager>.Instance.SpringBonnie.MoveAnimName = SingletonMB<GameManager>.Instance.SpringBonnie.ChaseAnimName;
            SingletonMB<GameManager>.Instance.SpringBonnie.NavigationAgent.speed = SingletonMB<GameManager>.Instance.SpringBonnie.ChaseSpeed;
            SingletonMB<GameManager>.Instance.SpringBonnie.MoveTowardsPosition(pos);

            EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(
                new WaitUntil(() =>
                      Vector3.Distance(
                          SingletonMB<GameManager>.Instance.SpringBonnie.Position, pos)
                      < SingletonMB<GameManager>.Instance.SpringBonnie.MaxDistance),
                 () => GameManager.TryCaptureOswald());
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The grace timer advances only while no HidingGameHousekeeping instance exists, so it
        // stands still during a minigame scene.
        if (SingletonMB<HidingGameHousekeeping>.Instance == null)
            graceTimer?.Run();
    }

    private IEnumerator UpdateNoiseRadius()
    {
        BreathingSystem breathingSystem = SingletonMB<BreathingSystem>.Instance;
        // After one second the coroutine waits for Oswald.IsHidden. If there is no GameManager, it
        // skips that wait.
        yield return new WaitForSeconds(1);

        while (SingletonMB<GameManager>.Instance && !SingletonMB<GameManager>.Instance.Oswald.IsHidden)
            yield return null;

        while (isHiding && breathingSystem != null)
        {
            // && binds tighter than ||, so the radii are held off while any one of the three
            // conditions is true.
            while (SingletonMB<HidingGameHousekeeping>.Instance != null && SingletonMB<HidingGameHousekeeping>.Instance.isActiveAndEnabled == true ||
                graceTimer.isRunning == true ||
                SingletonMB<BonnieController>.Instance != null && SingletonMB<BonnieController>.Instance.IsSpawningMode == true)
            {
                DisableRadii();
                yield return null;
            }

            // Only the air-gasp radius is ever switched on here. This class only ever switches the
            // heart-rate radius off.
            if (breathingSystem.isGasping)
            {
                highHeartRateNoiseRadius.SetActive(false);
                airGaspNoiseRadius.SetActive(true);
            }

            yield return null;
        }
    }

    void ActivateDebugSphere()
    {
        // Activation requests that arrive outside a hide are ignored. OnEnterHidingSpot shows the
        // sphere itself if debug is already on.
        if (isHiding)
        {
            debugSphere.SetActive(true);
        }
    }
    void DeactivateDebugSphere() => debugSphere.SetActive(false);
    #endregion
}
