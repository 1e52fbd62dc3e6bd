/*
 * Plays Chica's south door entry by firing the Start trigger, unless Chica already shares Oswald's
 * room.
 */
using UnityEngine;

public class ChicaEnterSouth : MonoBehaviour
{
    [SerializeField] private Animator AnimatronicSouthDoorAnimation;
    public void PlayAnimation()
    {
        if (Chica.CurrentRoom == Oswald.CurrentRoom)
        {
            return;
        }
        AnimatronicSouthDoorAnimation.SetTrigger("Start");
    }
}
