/*
 * While Bonnie's controller reports the Chasing state and adaptivity is on, each frame sets the
 * cached chase music's volume from the distance between Spring Bonnie and Oswald. Closer means
 * louder, within minVolume and maxVolume. Outside the chase, the volume is left as it was.
 */
using UnityEngine;

public class ModifiedChaseMusic : MonoBehaviour
{
    [Tooltip("Adaptive volume based on the distance between Oswald and Bonnie")]
    [Range(0f, 1f)]
    float adaptiveChaseMusicVolume;

    public bool isChaseMusicAdaptive = true;

    [Range(0f, 1f)]
    [Tooltip("Minimum volume of the adaptive volume")]
    public float minVolume = 0.3f;

    [Range(0f, 1f)]
    [Tooltip("Maximum volume of the adaptive volume")]
    public float maxVolume = 1f;

    [Tooltip("Range will determine how far or close the volume will start to become adaptive. (Not related to Bonnie's green circle that surrounds him) Lower value means Bonnie have to get closer to Oswald to make volume changes. Higher Value can make the volume changes at a farther distance. Default value is 4, which could be the best value for this")]
    public float range = 4f;

    /// <summary>
    /// Re-read from the singleton on each access rather than stored.
    /// </summary>
    private AudioManager m_AudioManager
    {
        get { return SingletonMB<AudioManager>.Instance; }
    }

    private BonnieController bonnieCntrl
    {
        get
        {
            return SingletonMB<GameManager>.Instance?.BonnieController;
        }
    }

    float Distance()
    {
        // The distance is taken from the SpringBonnie object, not from the BonnieController that
        // supplies the chase state.
        Transform from = SingletonMB<GameManager>.Instance?.SpringBonnie.transform;//spring bonnie
        Transform to = SingletonMB<GameManager>.Instance?.Oswald.transform;

        return Vector3.Distance(from.position, to.position);
    }

    void Update()
    {
        if (bonnieCntrl.CurrentAnimatronicState == AnimatronicState.Chasing) //If bonnie is chasing
        {
            if (isChaseMusicAdaptive)
            {
                // Example with range 4: a distance of 1 gives 1 - 0.25 = 0.75. A distance of 4 or
                // more clamps the ratio to 1, giving 0.
                adaptiveChaseMusicVolume = 1f - Mathf.Clamp01(Distance() / range); //music volume will change accordingly to their distance from bonnie

                // The floor keeps the music audible when far away. With minVolume 0.3, the 0 from
                // a distance of 6 becomes 0.3.
                adaptiveChaseMusicVolume = Mathf.Clamp(adaptiveChaseMusicVolume, minVolume, maxVolume);

                m_AudioManager.CachedChasedMusic().volume = adaptiveChaseMusicVolume;
            }
        }
    }
}
