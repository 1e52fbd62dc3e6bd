/*
 * Stops named audio objects that are children of the AudioManager. It either destroys them at once
 * or fades their volume to zero before destroying them.
 */
using System;
using EasyUnityInternals;
using UnityEngine;

public class KillAudio : MonoBehaviour
{
    public void kill()
    {
        GameObject gameObject = SingletonMB<AudioManager>.Instance.gameObject;
        // In multiple mode, every child matching any listed name is destroyed. In single mode,
        // only the first child matching audioName is destroyed, and a warning is logged if none
        // matches.
        if (this.isMultipleInstance)
        {
            foreach (string name in this.audioNames)
            {
                foreach (Transform child in gameObject.transform)
                {
                    if (child.name == name)
                    {
                        this.DestroyAudio(this.fadeAudio, child.GetComponent<AudioSource>());
                    }
                }
            }
            return;
        }
        foreach (Transform child in gameObject.transform)
        {
            if (child.name == this.audioName)
            {
                this.DestroyAudio(this.fadeAudio, child.GetComponent<AudioSource>());
                return;
            }
        }
        Debug.LogWarning("Could not find child with the name " + this.audioName + ".");
    }

    public void DestroyAudio(bool doFade, AudioSource src)
    {
        if (!doFade)
        {
            UnityEngine.Object.Destroy(src.gameObject);
            return;
        }
        // Without an EasySingleton instance, a fading source is left untouched.
        if (EasySingleton.GetInstance)
        {
            // The WaitUntil predicate lowers the volume by deltaTime / fadeTime each time it is
            // checked. With fadeTime 2 and volume 1, the fade takes about two seconds. It ends
            // early if the source is destroyed first.
            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => src == null || (src.volume -= Time.deltaTime * (1f / this.fadeTime)) <= 0f), delegate
            {
                if (src)
                {
                    UnityEngine.Object.Destroy(src.gameObject);
                }
            });
        }
    }

    public bool isMultipleInstance;

    public string audioName;

    [SerializeField]
    private string[] audioNames;

    [SerializeField]
    private bool fadeAudio;

    [SerializeField]
    private float fadeTime;
}
