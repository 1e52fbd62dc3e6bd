/*
 * Component with empty Start and Update methods.
 */
using UnityEngine;

public class InventoryItemDrag : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
