/*
 * Alternates an effect between a left object and a right object on each play, starting from a
 * chosen or random side. It can also set the speed of every attached VFX player.
 */
using UnityEngine;

public class AlternatingAnimation : MonoBehaviour
{
    [SerializeField] private GameObject _leftAnimation;
    [SerializeField] private GameObject _rightAnimation;

    [Space] [SerializeField] private VFXPlayer[] VfxPlayers;

    private int _amountPlayed;

    public int AmountPlayed => _amountPlayed;
    [SerializeField] public bool isLeft;
    [SerializeField] bool startLeft;


    public void InitRandom()
    {
        startLeft = Random.value < 0.5f;
    }

    public void InitDirection(bool left)
    {
        startLeft = left;
    }

    public void PlayAnimation(float speed)
    {
        _amountPlayed++;
        // Odd plays use startLeft and even plays use the opposite side. With startLeft true, plays
        // 1 and 3 go left and plays 2 and 4 go right. The count is never reset.
        if (_amountPlayed % 2 == 1) isLeft = startLeft;
        else isLeft = !startLeft;

        _leftAnimation.SetActive(isLeft);
        _rightAnimation.SetActive(!isLeft);


        if (speed <= 0) return;
        foreach (var player in VfxPlayers)
        {
            player.Speed = speed;
        }
    }
}
