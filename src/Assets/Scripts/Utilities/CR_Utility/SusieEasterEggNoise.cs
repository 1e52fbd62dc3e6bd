using ZALRIVAN;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This class has a chance to play the SFX when Chica is chilling in Oswald's room.
/// </summary>
public class SusieEasterEggNoise : MonoBehaviour
{
    [Range(1, 100)]
    public float chance;
    public float cooldown;

    private void Start()
    {
        // NOTE:
        // This checks if the Chica object exists in the current room.
        if (SingletonMB<ChicaController>.Instance != null)
        {
            StartCoroutine(PlaySFXEasterEggSFX());
        }
    }

    /// <summary>
    /// Play this sound!
    /// </summary>
    public void PlaySusieSFX()
    {
        if (!SceneManager.GetActiveScene().name.Contains("PIZ_Night")) return;

        // The int overload returns 1..99, so a chance of 100 always plays.
        if (Random.Range(1, 100) <= chance)
        {
            GetComponent<MixedAudioPlayer>().PlayAudio();
        }
    }

    private IEnumerator PlaySFXEasterEggSFX()
    {
        while (true)
        {
            // Polled every frame until Chica's patrol target is Oswald's current room.
            yield return new WaitUntil(() => SingletonMB<ChicaController>.Instance.GeneratedPatrolPath.TargetRoomName == Oswald.CurrentRoom);

            PlaySusieSFX();
            yield return new WaitForSeconds(cooldown);

            // Re-arms only after the target moves away and Chica has reached it, so one visit
            // gives at most one roll.
            yield return new WaitUntil(() =>
            SingletonMB<ChicaController>.Instance.GeneratedPatrolPath.TargetRoomName != Oswald.CurrentRoom &&
            SingletonMB<ChicaController>.Instance.GeneratedPatrolPath.TargetRoomName == SingletonMB<ChicaController>.Instance.CurrentRoom);
        }
    }
}
