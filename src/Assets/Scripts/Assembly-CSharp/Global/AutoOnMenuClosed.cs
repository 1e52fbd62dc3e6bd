/*
 * Raises OnMenuClosed when the menu controller reports closing the menu whose id matches menuId,
 * ignoring letter case.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoOnMenuClosed : MonoBehaviour
{
	[SerializeField]
	private string menuId;

	public UnityEvent OnMenuClosed;

	private void OnClose(string menu)
	{
		if (menu.ToLower() == menuId.ToLower())
		{
			OnMenuClosed?.Invoke();
		}
	}

	private void OnEnable()
	{
		// With an empty id or no controller instance, no subscription is made.
		if (menuId != string.Empty && (bool)SingletonMB<MenuController>.Instance)
		{
			MenuController.OnMenuClosed += OnClose;
		}
	}

	private void OnDisable()
	{
		if (menuId != string.Empty && (bool)SingletonMB<MenuController>.Instance)
		{
			MenuController.OnMenuClosed -= OnClose;
		}
	}
}
