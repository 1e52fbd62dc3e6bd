using UnityEngine;

/*
    WHAT IT DOES:
    Testing out invariant vs non invariants in editor
*/

public class InvariantsTesting : MonoBehaviour
{
    public System.StringComparison comparison;


    [TextArea][SerializeField] private string lhs;
    [TextArea][SerializeField] private string rhs;

    private void InvariantsTest()
    {
        // Logs whether lhs equals rhs under the chosen comparison, at error level.
        Log.Error(lhs.Equals(rhs, comparison));
    }
}
