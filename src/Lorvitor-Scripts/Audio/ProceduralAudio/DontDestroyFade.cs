/*
 * Detaches the object and keeps it alive across scene loads; FadeOut then lowers the source's
 * volume over fadeTime seconds and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class DontDestroyFade : MonoBehaviour
{
    [SerializeField] private AudioSource audioSrc;
    [SerializeField] private float fadeTime = 2;

    private void OnEnable()
    {
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
    }

    public void FadeOut()
    {
        StartCoroutine(FadingOut());
    }

    private IEnumerator FadingOut()
    {
        float t = fadeTime;

        while (t > 0)
        {
            t -= Time.deltaTime;
            // Volume equals the seconds left, so with fadeTime 2 it stays at full for the first
            // second and then falls to 0.
            audioSrc.volume = t;
            yield return null;
        }
        Destroy(gameObject);
    }
}
