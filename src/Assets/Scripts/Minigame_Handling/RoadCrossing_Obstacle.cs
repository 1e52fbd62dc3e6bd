/*
 * Moves an obstacle from one target transform to the other at a random speed, snapping it back to
 * its start on arrival and looping while active. InitialzeObject must run before activation,
 * because the movement loop reads _Manager.PlayerY when _CheckPlayerY is set. ActivateObstacle
 * chooses the start and end from isTargetingLeft, sets sprite flipping, restarts the coroutine,
 * and initializes and activates every child obstacle. Deactivate hides the object and ends the
 * loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadCrossing_Obstacle : MonoBehaviour
{
    [SerializeField] public Transform _LeftTarget;
    [SerializeField] public Transform _RightTarget;

    /// <summary>
    /// x is the minimum speed and y the maximum, in units per second.
    /// </summary>
    [SerializeField] private Vector2  _MoveSpeedRange;

    /// <summary>
    /// The start delay is skipped when either component is zero.
    /// </summary>
    [SerializeField] private Vector2 _DelayRange;

    [SerializeField] private bool     _ShouldMove;

    [SerializeField] private bool _CheckPlayerY;

    [SerializeField] private bool     _FlipXOnLeftTarget;

    public  bool isTargetingLeft;

    [SerializeField] private Vector3  _CurrentTarget;
    [SerializeField] private float    _CurrentMoveSpeed;

    [SerializeField] private List<RoadCrossing_Obstacle> _ChildrenObstacles = new List<RoadCrossing_Obstacle>();
    public bool isActive;

    private MiniGame_RoadCrossing _Manager;
    private Coroutine _FrameLoop;

    [SerializeField] private BoxCollider2D _Coll;

    public void InitialzeObject(MiniGame_RoadCrossing Manager)
    {
        _Manager = Manager;
        _Coll = GetComponent<BoxCollider2D>();
    }
    public void ActivateObstacle(bool? IsFacingLeft = null)
    {
        // Randomise move speed
        _CurrentMoveSpeed = UnityEngine.Random.Range(_MoveSpeedRange.x, _MoveSpeedRange.y);

        // Targeting left means starting at the right target and travelling to the left one.
        if (isTargetingLeft)
        {
            transform.position = _RightTarget.position;
            _CurrentTarget = _LeftTarget.position;

            if (_FlipXOnLeftTarget)
            {
                GetComponentInChildren<SpriteRenderer>().flipX = true;
            }
            else
            {
                GetComponentInChildren<SpriteRenderer>().flipX = false;
            }
        }
        else
        {
            transform.position = _LeftTarget.position;
            _CurrentTarget = _RightTarget.position;

            // When _FlipXOnLeftTarget is off, this branch leaves flipX as it was.
            if (_FlipXOnLeftTarget)
            {
                GetComponentInChildren<SpriteRenderer>().flipX = false;
            }
        }

        // Start frame loop
        isActive = true;
        // The object must be active before StartCoroutine, since Unity cannot start coroutines on
        // an inactive GameObject.
        gameObject.SetActive(true);
        if(_ShouldMove)
        {
            // Stopping the old loop first prevents two loops moving the object at double speed.
            if(_FrameLoop != null) StopCoroutine(_FrameLoop);
            _FrameLoop = null;
            _FrameLoop = StartCoroutine(FrameLoop());
        }

        // Initialize SubObjects
        for (int i = 0; i < _ChildrenObstacles.Count; i++)
        {
            // Each child gets this manager before its own activation runs.
            _ChildrenObstacles[i].InitialzeObject(_Manager);
            _ChildrenObstacles[i].ActivateObstacle(isTargetingLeft);
        }
    }
    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
        // Stop frame loop
        if (_FrameLoop != null) StopCoroutine(_FrameLoop);
        _FrameLoop = null;
    }
    private IEnumerator FrameLoop()
    {
        yield return new WaitForEndOfFrame();
        // Example: a range of (0.5, 2) waits a random 0.5 to 2 seconds, while (0, 2) starts at
        // once.
        if (_DelayRange.x != 0 && _DelayRange.y != 0)
        {
            float i = UnityEngine.Random.Range(_DelayRange.x, _DelayRange.y);
            yield return new WaitForSeconds(i);
        }
        
        do
        {
            if (_CheckPlayerY)
            {
                // The collider is enabled only while the player's y roughly equals this obstacle's
                // y, so only the player's own lane can collide.
                if (Mathf.Approximately(_Manager.PlayerY, transform.position.y) && _Coll.enabled == false)
                {
                    _Coll.enabled = true;
                }
                else if(_Coll.enabled && !Mathf.Approximately(_Manager.PlayerY, transform.position.y))
                {
                    _Coll.enabled = false;
                }
            }


            // Object Movement
            transform.position = Vector2.MoveTowards(transform.position, _CurrentTarget, _CurrentMoveSpeed * Time.deltaTime);

            // If object reached its target, send it back to the start
            if (Vector2.Distance(transform.position, _CurrentTarget) < 0.2f)
            {
                ReturnToStart();
            }

            // isActive is checked only after each frame wait, so the loop ends one iteration after
            // Deactivate.
            yield return new WaitForEndOfFrame();
        }while(isActive == true);
    }

    public void ReturnToStart()
    {
        if (isTargetingLeft)
        {
            transform.position = _RightTarget.position;
        }
        else
        {
            transform.position = _LeftTarget.position;
        }
    }
}
