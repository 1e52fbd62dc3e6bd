/*
 * Waits, from each enable, until the Chica controller singleton exists and is running the
 * lure-item grab action, then logs and raises OnGrabItem.
 */
using ZALRIVAN.AI;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AutoIfChicaGrabItem : MonoBehaviour
{
	public UnityEvent OnGrabItem;
	private void OnEnable()
	{
		this.InvokeDelayed(new WaitUntil(() => SingletonMB<ChicaController>.Instance && SingletonMB<ChicaController>.Instance.GetCurrentAction == AIActions.GrabLureItemActual), () =>
		{
			Log.Error("Grab Item");
			OnGrabItem?.Invoke();
			return;
		});
	}
}
