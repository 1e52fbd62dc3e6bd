/*
 * Fires pooled projectiles upward from a start point, keeping at most MaxProjectiles in
 * ActiveProjectiles. Update drops projectiles that passed MaxHeight or were deactivated, and
 * CooldownCoroutine sets _ShootCooldown and then clears it after a delay.
 */
using UnityEngine;

[System.Serializable]
public class ArcadePlayerShooter : MonoBehaviour
{
    [SerializeField]
    private float MaxProjectiles = 2;//How many projectiles can we have on the screen at once?
    /// <summary>
    /// World y position above which a projectile no longer counts toward the limit.
    /// </summary>
    [SerializeField]
    private float MaxHeight = 119.2f;
    [SerializeField]
    private float MoveSpeed = 3.5f;

    [SerializeField]
    private MixedAudioPlayer _playerShootSFX;



    [SerializeField]
    private Transform _PlayerProjectileStart;
    [SerializeField]
    private Transform _PlayerProjectileParent;
    [SerializeField]
    private Rigidbody2D _PlayerProjectileTemplate;
    [SerializeField]
    private EasyPool<Rigidbody2D> _PlayerProjectilePool;

    [SerializeField]
    private float _ShootCooldownDuration;
    [SerializeField]
    private bool _ShootCooldown;

    private void Start()
    {
        _PlayerProjectilePool = new(_PlayerProjectileTemplate, _PlayerProjectileParent);
        // A body counts for this criterion when it is non-null and its GameObject is inactive.
        _PlayerProjectilePool.ReturnCriteria = (rb) => rb != null && !rb.gameObject.activeSelf;
    }

    System.Collections.Generic.List<Rigidbody2D> ActiveProjectiles = new();

    public bool HandleProjectile()
    {
        // With the default of 2, a third shot is refused until Update drops one of the two in
        // flight.
        if (ActiveProjectiles.Count >= MaxProjectiles)
        {
            return false;
        }
        var proj = _PlayerProjectilePool.Get();

        proj.transform.position = _PlayerProjectileStart.position;
        proj.gameObject.SetActive(true);
        // The impulse is applied along the projectile's own up axis.
        proj.AddForce(proj.transform.up * MoveSpeed, ForceMode2D.Impulse);

        _playerShootSFX.PlayAudio();

        ActiveProjectiles.Add(proj);

        _ShootCooldown = true;
        // The lambda lets the coroutine write _ShootCooldown: true at once, then false after
        // _ShootCooldownDuration.
        StartCoroutine(CooldownCoroutine(Toggle => _ShootCooldown = Toggle, false, _ShootCooldownDuration));
        return true;
    }

    private void Update()
    {
        for (var i = 0; i < ActiveProjectiles.Count; i++)
        {
            if (ActiveProjectiles[i].transform.position.y > MaxHeight || !ActiveProjectiles[i].gameObject.activeSelf)
            {
                // At most one entry is removed per frame, and the early return stops the loop from
                // indexing past a shifted list.
                ActiveProjectiles.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Sets !value at once, then value after Length seconds.
    /// </summary>
    public System.Collections.IEnumerator CooldownCoroutine(System.Action<bool> ToSet, bool value, float Length)
    {
        ToSet.Invoke(!value);
        yield return new WaitForSeconds(Length);
        ToSet.Invoke(value);
    }
}
