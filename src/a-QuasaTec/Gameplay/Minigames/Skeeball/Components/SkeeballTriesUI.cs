// The game's own type: shows how many balls the skeeball player has left, one icon a ball.
using UnityEngine;

public class SkeeballTriesUI : MonoBehaviour
{
    [SerializeField] private GameObject[] BallIcons;

    public void SetRemaining(int remaining)
    {
        for (int i = 0; i < BallIcons.Length; i++)
            BallIcons[i].SetActive(i < remaining);
    }
}
