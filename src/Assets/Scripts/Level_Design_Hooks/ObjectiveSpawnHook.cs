/*
 * Offers a DisplayToUI hook whose body is empty, so calls do nothing.
 */
using UnityEngine;

public class ObjectiveSpawnHook : MonoBehaviour
{
    public void DisplayToUI()
    {
    }
}
