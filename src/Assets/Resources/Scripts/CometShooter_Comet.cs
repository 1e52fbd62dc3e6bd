using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reports hits to the manager by size, and steers toward random inner targets on enable and at the
/// outer barrier.
/// </summary>
public class CometShooter_Comet : MonoBehaviour
{
    [SerializeField] UnityEvent _OnHit;
    [SerializeField] CometSize _CometSize;
    [SerializeField] float _StartSpeed;
    [SerializeField] float _BreakSpeed;
    [SerializeField] float _ScoreWorth;
    [SerializeField] MiniGame_CometShooter _GameManager;
    public Rigidbody2D rigidBody;

    /// <summary>
    /// Blocks repeat hits until the comet is enabled again.
    /// </summary>
    private bool _AllowHit = true;

    // This method is called by the manager after the comet is created
    public void InitializeComet(MiniGame_CometShooter Manager)
    {
        _GameManager = Manager;
    }

    // Call this method when a bullet hits the comet
    public void OnHit()
    {
        if (!_AllowHit)
        {
            return;
        }

        // Set before notifying anyone, so a second hit in the same frame returns early.
        _AllowHit = false;

        switch (_CometSize)
        {
            case CometSize.small:
                _GameManager.SmallCometHit(this);
                break;
            case CometSize.medium:
                _GameManager.MediumCometHit(this);
                break;
            case CometSize.large:
                _GameManager.LargeCometHit(this);
                break;
        }

        _OnHit?.Invoke();
        // Score is sent only after the size handler and the local hit event have run.
        _GameManager.onCometDestroyed.Invoke(_ScoreWorth);
    }

    private void OnEnable()
    {
        _AllowHit = true;
        // The x and y scale falls between 0.8 and 1.5, and z stays 1.
        float CometSize = Random.Range(-0.2f, 0.5f);
        transform.localScale = new Vector3(1 + CometSize, 1 + CometSize, 1);

        // With no manager assigned, the comet gets no initial push.
        if(_GameManager)
        {
            // For now, the initial move will be random anywhere in the inner barrier
            Vector2 Destination = _GameManager.RandomCenterTarget();
            // The impulse scales with distance: a target 4 units away with _StartSpeed 2 gives an
            // impulse of 8.
            rigidBody.AddForce((Destination - (Vector2)transform.position) * _StartSpeed, ForceMode2D.Impulse);
        }
    }

    // Call when the comet reaches the Outer Barrier and determine next initial move
    public void OuterBarrierHit()
    {
        if(_GameManager)
        {
            // stop the comet in it's tracks, and put it on an inward course
            rigidBody.velocity = Vector3.zero;
            Vector2 Destination = _GameManager.RandomCenterTarget();
            rigidBody.AddForce((Destination - (Vector2)transform.position) * _StartSpeed, ForceMode2D.Impulse);
        }
    }

    public void MoveRandomDirection()
    {
        // Define a point to move towards by applying a random direction * a distance.
        Vector2 posRand = new Vector2(transform.position.x, transform.position.y) + Random.insideUnitCircle.normalized * 1.5f;
        rigidBody.AddForce((posRand - (Vector2)transform.position) * _BreakSpeed, ForceMode2D.Impulse);
    }

    [System.Serializable]
    enum CometSize
    {
        small,
        medium,
        large
    }
}
