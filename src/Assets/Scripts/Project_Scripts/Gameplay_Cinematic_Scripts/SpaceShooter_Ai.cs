/*
 * Controls one pooled enemy ship in a space-shooter minigame. ActivateAI places and shows the
 * ship, adds it to SpaceShooterEnemyAttackManager.ActiveEnemies, refills health and waits a random
 * delay. The MoveToPositionCall overloads move it along curved hops to a target, while
 * PerformFlyByCall flies it along one Bézier curve and deactivates it. Shoot fires a pooled
 * projectile at the player, deferring until the ship is on screen, and OnHit lowers health and at
 * zero deactivates the ship and reports the score to the manager given to Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LazyMagic.LazyClasses;

public class SpaceShooter_Ai : MonoBehaviour
{
    [HideInInspector]
    public Vector3 positionToMoveTo;

    [Header("")]
    [SerializeField] private Transform _ProjectileStart;
    [SerializeField] private float _MaxHealth;
    [SerializeField] private float _MoveSpeed;
    [SerializeField] private float _ProjectileSpeed;
    [SerializeField] private float _ScoreWorth;

    [SerializeField] private float[] _ShootCooldownDuration;
    [SerializeField] private Vector3 offset = new Vector3(4.58f, 4.52f, 0f);
    [SerializeField] private HealthData[] _HealthDatas;

    [Header("For Fly By Only")]
    [SerializeField] private AnimationCurve _Curve;
    public MixedAudioPlayer _EnemyShootSFX;

    [SerializeField]
    private UnityEvent _OnShoot;
    [SerializeField]
    private UnityEvent _OnHit;

    [SerializeField] private float _CurrentHealth;

        [SerializeField] private bool shootOnEnterBounds = false;

    /// <summary>
    /// World-space screen rectangle used by isWithinBounds; all four limits are exclusive.
    /// </summary>
    static float screenMinY = 113.08f;
    static float screenMaxY = 118.61f;
    static float screenMinX = -5.30f;
    static float screenMaxX = 5.30f;

    bool _Moving;
    /// <summary>
    /// False for fly-by units; passed to HandleScore.
    /// </summary>
    bool _NormalEnemy = true;

    MiniGame_SpaceShooter _Manager;
    AIShipRowPosition _CurrentRow;

    Coroutine _FrameLoop;
    List<Vector3> _AllPositions;
    bool _ShootCooldown = false;

    bool isWithinBounds()
    {
        return transform.position.x < screenMaxX && transform.position.x > screenMinX && transform.position.y < screenMaxY && transform.position.y > screenMinY;
    }

    void Update()
    {
        // Retries a deferred shot every frame until the ship is inside the bounds, where Shoot
        // clears the flag.
        if (shootOnEnterBounds)
        {
            Shoot();
        }
    }

    /// <summary>
    /// Called by the Manager when creating the enemies.
    /// </summary>
    public void Initialize(MiniGame_SpaceShooter Manager)
    {
        _Manager = Manager;
    }

    #region Ai Activation

    /// <summary>
    /// Call this when Activating the Ai.
    /// </summary>
    public IEnumerator ActivateAI(Transform StartPos, bool IsFlyByUnit = false, float ShootDelay = 0)
    {
        // A coroutine, so it must be started with StartCoroutine. Fly-by units wait ShootDelay
        // ±0.5 s and other ships 2.5 to 4 s before _ShootCooldown clears.
        shootOnEnterBounds = false;
        if (_CurrentRow != null)
        {
            _CurrentRow = null;
        }

        SpaceShooterEnemyAttackManager.ActiveEnemies.Add(this);
        _NormalEnemy = true;
        _ShootCooldown = true;

        transform.position = StartPos.position;
        gameObject.SetActive(true);

        // Health restarts at max, and the matching health sprite is shown.
        _CurrentHealth = _MaxHealth;
        HandleHealth();

        if(IsFlyByUnit)
        {
            _NormalEnemy = false;

            yield return new WaitForSeconds(Random.Range(ShootDelay - 0.5f, ShootDelay + 0.5f));

            _ShootCooldown = false;
        }
        else
        {
            yield return new WaitForSeconds(Random.Range(2.5f, 4f));

            _ShootCooldown = false;
        }
    }

    /// <summary>
    /// Call to deactivate the AI.
    /// </summary>
    private void DeactivateAI()
    {
        // Removes the ship from the active list, hides it, stops its coroutines and frees its row
        // slot so another ship can take it.
        SpaceShooterEnemyAttackManager.ActiveEnemies.Remove(this);
        gameObject.SetActive(false);

        if (_MoveLoop != null)
        {
            StopCoroutine(_MoveLoop);
            _MoveLoop = null;
        }

        if (_FrameLoop != null)
        {
            StopCoroutine(_FrameLoop);
            _FrameLoop = null;
        }

        if (_CurrentRow != null)
        {
            _CurrentRow.occupied = false;
            _CurrentRow = null;
        }
    }
    #endregion

    #region Attack
    public void Shoot()
    {
        // An off-screen ship does not fire; it sets shootOnEnterBounds so Update fires once the
        // ship is inside.
        if (!isWithinBounds())
        {
            shootOnEnterBounds = true;
            return;
        }
        shootOnEnterBounds = false;
        // The projectile comes from the manager's pool, starts at _ProjectileStart and gets one
        // impulse toward the player, so its speed is _ProjectileSpeed divided by the body's mass.
        Rigidbody2D _Projectile = _Manager.AIProjectile();

        _Projectile.transform.position = _ProjectileStart.position;
        _Projectile.gameObject.SetActive(true);

        _Projectile.AddForce((_Manager.player.position - transform.position).normalized * _ProjectileSpeed, ForceMode2D.Impulse);

        _OnShoot?.Invoke();
        _EnemyShootSFX.PlayAudiov2();
    }
    #endregion

    #region Movement

    Coroutine _MoveLoop;

    /// <summary>
    /// Each overload keeps the coroutine handle so DeactivateAI can stop the movement.
    /// </summary>
    public void MoveToPositionCall(float Duration)
    {
        _MoveLoop = StartCoroutine(MoveToPosition(Duration));
    }

    public void MoveToPositionCall(float Duration, Vector3 Target)
    {
        _MoveLoop = StartCoroutine(MoveToPosition(Duration, Target));
    }

    public void MoveToPositionCall(float Duration, Vector3 Target, Transform Parent)
    {
        _MoveLoop = StartCoroutine(MoveToPosition(Duration, Target, null, Parent));
    }

    public void PerformFlyByCall(float Duration, Vector3 Target, Vector3 Curve)
    {
        _MoveLoop = StartCoroutine(MoveToPosition(Duration, Target, Curve));
    }

    /// <summary>
    /// After 0.1 s, a missing TargetPos falls back to positionToMoveTo and is written back to it.
    /// With Curve given, the ship follows one Bézier with both control points at start + Curve and
    /// deactivates at the end. Otherwise it makes two curved hops and then a straight approach.
    /// </summary>
    private IEnumerator MoveToPosition(float Duration, Vector3? TargetPos = null, Vector3? Curve = null, Transform Parent = null)
    {
        yield return new WaitForSeconds(0.1f);

        _Moving = true;

        int Cycle = 3;

        TargetPos = TargetPos ?? positionToMoveTo;

        positionToMoveTo = TargetPos.Value;

        if (Curve != null)
        {
            Vector3 start = transform.position;

            _AllPositions = new List<Vector3>(50);
            // Samples t = 0, 0.02 … 0.98, so the last waypoint lies just short of TargetPos.
            for (int i = 0; i < 50; i++)
            {
                Vector3 point = CubicCurve(start, start + Curve.Value, start + Curve.Value, TargetPos.Value, i / 50f);
                _AllPositions.Add(point);
            }

            for (int k = 0; k < _AllPositions.Count; k++)
            {
                float Distance = Vector2.Distance(_AllPositions[k], transform.position);

                // MoveTowards lands exactly on the point once the step covers the distance, which
                // ends the loop; distance is measured in 2D and z is kept.
                while (Distance > 0)
                {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(_AllPositions[k].x, _AllPositions[k].y, transform.position.z), _MoveSpeed * Time.deltaTime);
                    Distance = Vector2.Distance(_AllPositions[k], transform.position);

                    yield return null;
                }
            }

            DeactivateAI();
            yield break;
        }

        Vector3 movePos = positionToMoveTo;
        // movePos only sets the size of Direction; the final approach goes to the unjittered
        // positionToMoveTo. The integer Random.Range gives -2..1.
        movePos += new Vector3(Random.Range(-2, 2), Random.Range(-2, 2), positionToMoveTo.z);

        // Example: from (0,0) toward a movePos of (6,0), Direction is (2,0). Each hop ends about
        // 1.5 Directions ahead, at (3,0) and then (6,0), before the straight approach to the
        // target.
        Vector2 Direction = (movePos - transform.position) / Cycle;

        for (int j = Cycle; j > 0; j--)
        {
            if (j > 1)
            {
                Vector3 start = transform.position;

                _AllPositions = new List<Vector3>(25);

                Vector2 ControlPoint = new Vector2(transform.position.x, transform.position.y) + (Direction * 1.5f);

                ControlPoint += new Vector2(Random.Range(-1, 1), 0);

                var dir = Random.Range(0, 1) > 0.5f ? new Vector3(Random.Range(0f, offset.x), Random.Range(0f, offset.x)) : new Vector3(Random.Range(0f, -offset.x), Random.Range(0f, -offset.x));

                for (int i = 0; i < 25; i++)
                {
                    Vector3 point = CubicCurve(start, start + dir, start + dir, ControlPoint, i / 25f);
                    _AllPositions.Add(point);
                }

                for (int k = 0; k < _AllPositions.Count; k++)
                {
                    float Distance = Vector2.Distance(_AllPositions[k], transform.position);

                    while (Distance > 0)
                    {
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(_AllPositions[k].x, _AllPositions[k].y, transform.position.z), _MoveSpeed * Time.deltaTime);
                        Distance = Vector2.Distance(_AllPositions[k], transform.position);

                        yield return null;
                    }
                }
            }
            else if (j == 1)
            {
                // The final leg moves straight to Parent's position when one is given, following
                // it as it moves, and otherwise to positionToMoveTo, stopping within 0.025.
                // Assigning the Vector2 result sets z to 0.
                while (Vector2.Distance(transform.position, Parent != null ? Parent.position : positionToMoveTo) > 0.025f)
                {
                    transform.position = Vector2.MoveTowards(transform.position, Parent != null ? Parent.position : positionToMoveTo, _MoveSpeed * Time.deltaTime);
                    yield return null;
                }

                _Moving = false;
                positionToMoveTo = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// A cubic Bézier in expanded polynomial form evaluated by Horner's rule; t = 0 returns start
    /// and t = 1 returns end.
    /// </summary>
    private Vector3 CubicCurve(Vector3 start, Vector3 control1, Vector3 control2, Vector3 end, float t)
    {
        return (((-start + 3 * (control1 - control2) + end) * t + (3 * (start + control2) - 6 * control1)) * t + 3 * (control1 - start)) * t + start;
    }
    #endregion

    #region Row

    public void SetRow(AIShipRowPosition Row)
    {
        _CurrentRow = Row;
    }
    #endregion

    /// <summary>
    /// Each hit removes 1 health. At 0 or below the ship is deactivated first and then the score is
    /// reported.
    /// </summary>
    public void OnHit()
    {
        _CurrentHealth -= 1;
        _OnHit?.Invoke();

        if (_CurrentHealth <= 0)
        {
            DeactivateAI();
            _Manager.HandleScore(_ScoreWorth, _NormalEnemy);
        }
        else
        {
            HandleHealth();
        }
    }

    /// <summary>
    /// Shows only the sprite whose healthPercent exactly equals the current health, so entries must
    /// hold whole health values. With max 3, entries for 3, 2 and 1 cover every state; a health
    /// value with no entry shows no sprite.
    /// </summary>
    private void HandleHealth()
    {
        for (int i = 0; i < _HealthDatas.Length; i++)
        {
            if (_HealthDatas[i].healthPercent == _CurrentHealth)
            {
                _HealthDatas[i].healthSprite.SetActive(true);
            }
            else
            {
                _HealthDatas[i].healthSprite.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Max health truncated to int serves as the enemy type.
    /// </summary>
    public int EnemyType()
    {
        return (int)_MaxHealth;
    }

    #region Nested

    [System.Serializable]
    struct HealthData
    {
        public GameObject healthSprite;
        public float healthPercent;
    }
    #endregion
}
