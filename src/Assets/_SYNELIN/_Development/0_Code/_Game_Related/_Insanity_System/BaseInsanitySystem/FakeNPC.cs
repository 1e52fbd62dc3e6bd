/*
 * A fake NPC that, while active, slides its eye pivot sideways to follow Oswald and calls the FX
 * handler's fake light flicker whenever Oswald is within _distanceToDespawn. It listens to
 * OnDeSpawnFakeNPC only while enabled; that event runs onDisappear and deactivates the NPC.
 */
using UnityEngine;
using UnityEngine.Events;

public class FakeNPC : MonoBehaviour
{
    [SerializeField] private Transform _eyePivot;
    [SerializeField] private float _maxPosX;
    [SerializeField] private AnimationCurve _posCurve;

    [SerializeField] private float _distanceToDespawn = 0.85f;

    [Space]
    [SerializeField] private UnityEvent onDisappear;
    private void SetRefs()
    {
        _eyePivot = transform.Find("Eyes");
    }

    private void OnEnable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.FXHandler.OnDeSpawnFakeNPC += OnDespawn;
    }

    private void OnDisable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.FXHandler.OnDeSpawnFakeNPC -= OnDespawn;
    }

    private void Update()
    {
        HandleDespawn();
        HandleEyeTracking();
    }

    private void HandleDespawn()
    {
        Vector3 oswaldPos = SingletonMB<GameManager>.Instance.Oswald.transform.position;
        // Runs every frame while in range, so at the default 0.85, standing 0.5 away calls
        // FakeLightsFlicker each frame.
        if (Vector3.Distance(transform.position, oswaldPos) <= _distanceToDespawn)
        {
            SingletonMB<BaseInsanitySystem>.Instance.FXHandler.FakeLightsFlicker();
        }
    }

    private void OnDespawn()
    {
        onDisappear?.Invoke();
        gameObject.SetActive(false);
    }

    private void HandleEyeTracking()
    {
        Vector3 fakeNPCPos = SingletonMB<GameManager>.Instance.Oswald.transform.position;
        Vector3 eyePos = _eyePivot.position;
        Vector3 eyeRight = _eyePivot.right;

        // Zeroing z keeps the comparison in the x-y plane. The unnormalized dot with the pivot's
        // right axis grows with distance, and the curve scales _maxPosX: a curve value of 0.5 with
        // _maxPosX 0.1 sets local x to 0.05.
        fakeNPCPos.z = eyePos.z = eyeRight.z = 0;

        Vector3 dir = fakeNPCPos - eyePos;

        float dot = Vector3.Dot(eyeRight, dir);

        float posX = _posCurve.Evaluate(dot) * _maxPosX;

        Vector3 posLocal = _eyePivot.localPosition;
        posLocal.x = posX;

        _eyePivot.localPosition = posLocal;
    }
}
