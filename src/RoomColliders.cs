using UnityEngine;

/// <summary>
/// Holds references to the four wall objects only; Start and Update are empty.
/// </summary>
public class RoomColliders : MonoBehaviour
{

    public GameObject westWall;
    public GameObject eastWall;
    public GameObject northWall;
    public GameObject southWall;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
