/*
 * Flips this object's horizontal scale each frame so it faces Oswald's x position, optionally
 * reversed.
 */
using UnityEngine;

public class FaceToOswald : MonoBehaviour
{
    [SerializeField] bool inverse;
    void Update()
    {
        if (GameManager.Instance)
            this.transform.localScale = new Vector3(GameManager.Instance.Oswald.Position.x - transform.position.x < 0 ? inverse ? 1 : -1 : inverse ? -1 : 1, 1,1);
    }
}
