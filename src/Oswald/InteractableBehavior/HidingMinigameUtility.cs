/*
 * Lets scene events start the hiding minigame and relay its result. HookListener subscribes to
 * whichever minigame singleton is active, hiding or heartbeat, and forwards success and failure to
 * this component's own UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class HidingMinigameUtility : MonoBehaviour
{
	[SerializeField]
	private UnityEvent OnSuccessEvent, OnFailureEvent;
	
	public void BeginMinigame() => HidingMinigame.BeginMinigame();
	public void BeginMinigame(float yOffset) => HidingMinigame.BeginMinigame(yOffset);
	
	public void BeginMinigame(Transform targetParent) => HidingMinigame.BeginMinigame(targetParent);

	public void SetBPM(float bpm) {
		// The BPM is truncated to an integer, so 120.9 becomes 120, and it is ignored when the
		// active minigame is not a HidingMinigame.
		if (SingletonMB<BaseMinigame>.Instance is HidingMinigame hm) hm.SetBPM((int)bpm);
	}

	public void HookListener()
	{
		// Each call adds another listener, so calling it twice makes each outcome invoke the
		// events twice.
		if (SingletonMB<BaseMinigame>.Instance is HidingMinigame hidingMinigame)
		{
			hidingMinigame.OnSuccess.AddListener(OnSuccess);
			hidingMinigame.OnFailure.AddListener(OnFailure);
		}
		else if (SingletonMB<BaseMinigame>.Instance is HeartbeatMinigameScript minigameScript)
		{
			minigameScript.OnMinigameWin.AddListener(OnSuccess);
			minigameScript.OnMinigameFailed.AddListener(OnFailure);
		}
	}

	public void LoadPreferredMinigame(GameObject obj)
	{
		HidingMinigame.LoadedHidingMinigame = obj;
	}
	
	private void OnSuccess() => OnSuccessEvent?.Invoke();
	private void OnFailure() => OnFailureEvent?.Invoke();
}
