/*
 * Shows one GameObject from an array at a time and steps through them in either direction,
 * wrapping around at both ends.
 */
using UnityEngine;

public class ObjectCycler : MonoBehaviour
{
    public GameObject[] objectsToCycle;
    private int currentIndex = 0;

    private void Start()
    {
        if (objectsToCycle.Length > 0)
        {
            ActivateCurrentObject();
            return;
        }

        Debug.LogError("Nothing?");
    }

    public void CycleRight()
    {
        CycleObjects(1);
    }

    public void CycleLeft()
    {
        CycleObjects(-1);
    }

    private void CycleObjects(int direction)
    {
        objectsToCycle[currentIndex].SetActive(false);
        // Adding the length keeps the index non-negative before the modulo. For example, with 3
        // objects, index 0 moved by -1 gives (0 - 1 + 3) % 3 = 2. The array must be non-empty.
        currentIndex = (currentIndex + direction + objectsToCycle.Length) % objectsToCycle.Length;
        ActivateCurrentObject();
    }

    private void ActivateCurrentObject()
    {
        objectsToCycle[currentIndex].SetActive(true);
    }

    public void SetCurrentIndex(int newIndex)
    {
        // Does not change which object is active. The next cycle deactivates the object at the new
        // index, not the one currently shown.
        currentIndex = newIndex;
    }
}
