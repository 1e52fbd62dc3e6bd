/*
 * Sets Unity's global time scale from a float: 0 pauses and 1 is normal speed.
 */
using UnityEngine;

public class TimeSlider : MonoBehaviour
{
	public void SetTimeScale(float timeScale){
		Time.timeScale = timeScale;
	}
}
