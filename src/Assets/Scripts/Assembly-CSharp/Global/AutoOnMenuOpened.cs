/*
 * Raises OnMenuOpened when the menu controller reports opening the menu whose id matches menuId,
 * ignoring letter case.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoOnMenuOpened : MonoBehaviour
{
	[SerializeField]
	private string menuId;

	public UnityEvent OnMenuOpened;

	private void OnOpen(string menu)
	{
		if (menu.ToLower() == menuId.ToLower())
		{
			OnMenuOpened?.Invoke();
		}
	}

	private void OnEnable()
	{
		// With an empty id or no controller instance, no subscription is made.
		if (menuId != string.Empty && (bool)SingletonMB<MenuController>.Instance)
		{
			MenuController.OnMenuOpened += OnOpen;
		}
	}

	private void OnDisable()
	{
		if (menuId != string.Empty && (bool)SingletonMB<MenuController>.Instance)
		{
			MenuController.OnMenuOpened -= OnOpen;
		}
	}
}
