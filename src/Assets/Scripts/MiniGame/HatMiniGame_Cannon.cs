/*
 * Fires pooled projectiles from one cannon. After GameStart passes in the HatMiniGame controller,
 * ShootCannon waits a random 0.5 to 1 seconds, takes a projectile from the controller and launches
 * it along _ShootDirection at _MoveSpeed. It then waits _ShootFrequency, repeating until the
 * controller's state is PlayerDeath or NotActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniGameState = BaseMinigame.MiniGameState;

public class HatMiniGame_Cannon : MonoBehaviour
{ 
    [SerializeField] Transform                  _SpawnPoint;
    [SerializeField] Vector2                    _ShootDirection;

    [SerializeField] float                      _MoveSpeed;
    [SerializeField] float                      _ShootFrequency = 5f;
    [SerializeField] MixedAudioPlayer           cannonShootSFX;

    [SerializeField] Rigidbody2D                _CurrentProjectile;
    [SerializeField] HatMiniGame                _MiniGameController;

    void OnEnable()
    {
        // Restarts firing when re-enabled, but only after GameStart has set the controller.
        if (_MiniGameController != null)
            StartCoroutine(ShootCannon());                
    }

    void OnDisable()
    {
        // A projectile that is still active is handed back to the pool when the cannon is
        // disabled.
        if ((_CurrentProjectile) && _CurrentProjectile.gameObject.activeSelf && _MiniGameController)
        {
            _MiniGameController.ProjectileHit(_CurrentProjectile.transform);
            _CurrentProjectile = null;
        }
    }

    public void GameStart(HatMiniGame Con)
    {
        _MiniGameController = Con;
        StartCoroutine(ShootCannon());
    }

    IEnumerator ShootCannon()
    {
        do
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 1f));
            cannonShootSFX.PlayAudio();
            _CurrentProjectile = _MiniGameController.AllocateProjectile(_SpawnPoint);
            _CurrentProjectile.gameObject.SetActive(true);
            _CurrentProjectile.velocity = _ShootDirection * _MoveSpeed;
            yield return new WaitForSeconds(_ShootFrequency);
        }
        while ((_MiniGameController.gameState != MiniGameState.PlayerDeath) && (_MiniGameController.gameState != MiniGameState.NotActive));
    }
}
