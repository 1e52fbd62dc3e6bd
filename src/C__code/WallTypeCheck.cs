/*
 * Slows the Oswald on this object to a set multiplier while it touches a collider tagged
 * "SouthDoorWall", and restores full speed on exit or on enable. Entering also starts a two-second
 * coroutine that turns the trigger off and back on and clears the flag. If OnTriggerEnter sets the
 * flag again within the next frame, the slowdown stays; otherwise the coroutine resets to full
 * speed.
 */
using System.Collections;
using UnityEngine;

public class WallTypeCheck : MonoBehaviour
{
    [SerializeField]
    private Collider _PlayerColl;
    [SerializeField]
    private BoxCollider _Trigger;

    [SerializeField]
    private float _MoveSpeedMultiply = 0.75f;
    [SerializeField]
    private bool _ValuesAltered;

    private Oswald _Oswald;
    private Coroutine _WallCheckCo;

    void Awake()
    {
        _Oswald = GetComponent<Oswald>();
    }

    void OnEnable()
    {
        ResetToDefault();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "SouthDoorWall" && !_ValuesAltered)
        {
            _Oswald._MovementSpeedMultiplier = _MoveSpeedMultiply;
            _ValuesAltered = true;
            _WallCheckCo = StartCoroutine(ResetAfterPeriod());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.tag == "SouthDoorWall" && _ValuesAltered)
        {
            ResetToDefault();
        }
    }

    public void ResetToDefault()
    {
        if (_WallCheckCo != null)
            StopCoroutine(_WallCheckCo);

        _Oswald._MovementSpeedMultiplier = 1f;

        _ValuesAltered = false;
    }

    IEnumerator ResetAfterPeriod()
    {
        yield return new WaitForSeconds(2f);
        if (_ValuesAltered)
        {
            _Trigger.enabled = false;
            yield return new WaitForEndOfFrame();

            // The flag is cleared before the trigger is re-enabled so that OnTriggerEnter can pass
            // its !_ValuesAltered check again.
            _ValuesAltered = false;
            _Trigger.enabled = true;
            yield return new WaitForEndOfFrame();

            if (_ValuesAltered)
            {
                yield break;
            }
            else
            {
                ResetToDefault();
            }
        }
        else 
        {
            // If the flag was cleared without a reset, the speed multiplier is still returned to
            // 1.
            if(_Oswald._MovementSpeedMultiplier != 1f)
            {
                _Oswald._MovementSpeedMultiplier = 1f;
            }
                
        }
    }
}
