// The game's own type: joins the trigger pieces of one wave bit so that the player enters and leaves the bend once.
using UnityEngine;

namespace EkgMinigame
{
    public class WaveCollision : MonoBehaviour
    {
        [SerializeField] private CurrentWaveType Wave;

        private int playerContacts;

        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (!collision.CompareTag("Player"))
                return;

            playerContacts++;
            if (playerContacts == 1 && Wave != null)
                Wave.OnTriggerEnter2D(collision);
        }

        public void OnTriggerExit2D(Collider2D collision)
        {
            if (!collision.CompareTag("Player") || playerContacts == 0)
                return;

            playerContacts--;
            if (playerContacts == 0 && Wave != null)
                Wave.OnTriggerExit2D(collision);
        }
    }
}
