/*
 * Steps through this object's children in hierarchy order, wrapping around. Each call passes the
 * newly chosen child to OnNextChild.
 */
using UnityEngine;
using UnityEngine.Events;


public class ChildSelectorScript : MonoBehaviour
{
    public UnityEvent<Transform> OnNextChild;
    private Transform CurrentChild;

    void Awake()
    {
        CurrentChild = null;
    }

    public void SelectNextChild()
    {
        if (this.transform.childCount < 1)
            return;
        // The first call picks child 0.
        if (CurrentChild == null && this.transform.childCount > 0)
        {
            CurrentChild = this.transform.GetChild(0);
            OnNextChild?.Invoke(CurrentChild);
            return;
        }

        // Advances from the current child's index. With 3 children and the current child at index
        // 2, the next is (2 + 1) % 3 = 0. If the current child is no longer under this object,
        // nothing is selected or invoked.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i) == CurrentChild)
            {
                CurrentChild = this.transform.GetChild((i + 1) % this.transform.childCount);
                OnNextChild?.Invoke(CurrentChild);
                return;
            }
        }
    }
}
