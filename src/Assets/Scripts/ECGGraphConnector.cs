/*
 * Links this graph segment's line to the next connector and marks it connected.
 */
using UnityEngine;

public class ECGGraphConnector : MonoBehaviour
{
    public GameObject LineStart;
    public Transform LineEnd;
    public bool isConnected;

    public void DrawLink(ECGGraphConnector next)
    {
        Vector3 scale = LineStart.transform.localScale;
        // The x gap times 1000 becomes the local x scale, so a 0.5 gap gives 500.
        scale.x = (next.LineEnd.position.x - LineStart.transform.position.x) * 1000f;
        LineStart.transform.localScale = scale;
        isConnected = true;
    }
}
