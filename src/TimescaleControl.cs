/*
 * Inspector hooks that set Unity's global Time.timeScale, either immediately or after an unscaled
 * delay. The QTE scale is stored separately and applied only on request.
 */
using UnityEngine;


public class TimescaleControl : MonoBehaviour
{
	[Header("Be careful changing the timeScale from a QTE, as Pause Menu changes it.")]
	[Header("QuickTimeController no longer uses this class.")]
	public float QTETimescale = 0.25f;
	public float NormalTimeScale = 1f;

	public void SetTimeScale(float val)
	{
		// Global: this affects every scaled timer and animation, not just this object.
		Time.timeScale = val;
	}

	public void SetHalfTimescale()
	{
		SetTimeScale(0.5f);
	}

	public void SetQTETimeScale()
	{
		SetTimeScale(QTETimescale);
	}

	public void SetQTETimescaleTo(float val)
	{
		// This only stores the value; it takes effect on the next SetQTETimeScale call.
		QTETimescale = val;
	}

	public void SetDefaultTimescale()
	{
		// Sets 1 directly; this method does not read NormalTimeScale.
		SetTimeScale(1f);
	}
	public void SetHalfTimescale(float delay)
	{
		// Goes through InvokeDelayedUnscaled rather than InvokeDelayed.
		this.InvokeDelayedUnscaled(delay, delegate
		{
			SetHalfTimescale();
		});
	}
	public void SetDefaultTimescale(float delay)
	{
		this.InvokeDelayedUnscaled(delay, delegate
		{
			SetDefaultTimescale();
		});
	}
}
