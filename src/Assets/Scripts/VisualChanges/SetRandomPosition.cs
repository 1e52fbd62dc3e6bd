/*
 * Once at start, picks one of the Options vectors at random and copies only the flagged axes into
 * the world or local position. Example: local (1, 2, 3) with option (5, 6, 7) and only changeY set
 * gives (1, 6, 3).
 */
using UnityEngine;

public class SetRandomPosition : MonoBehaviour
{
    public bool changeX;
    public bool changeY;
    public bool changeZ;
    public bool isGlobal;
    public Vector3[] Options;

    private void Start() 
    {
        if (Options == null || Options.Length == 0) return;

        int index = Random.Range(0, Options.Length);
        Vector3 offset = Options[index];
        Vector3 newPos;

        if (isGlobal) newPos = transform.position;
        else newPos = transform.localPosition;

        if (changeX) newPos.x = offset.x;
        if (changeY) newPos.y = offset.y;
        if (changeZ) newPos.z = offset.z;

        if (isGlobal) transform.position = newPos;
        else transform.localPosition = newPos;
    }
}
