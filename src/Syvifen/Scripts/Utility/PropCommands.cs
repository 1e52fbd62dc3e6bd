using UnityEngine;

public class PropCommands : MonoBehaviour
{
    /// <summary>
    /// Face the props to their target
    /// </summary>
    /// <param name="target"></param>
    public void FaceToTarget(Transform target)
    {
        // A prop left of the target gets scale (1,1,1); at equal or greater x it gets (-1,1,1).
        // Any other existing scale is overwritten, so (2,2,2) becomes (1,1,1).
        if (transform.position.x < target.position.x)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }
    /// <summary>
    /// Teleport the props to the player instantly
    /// </summary>
    public void TeleportToPlayer()
    {
        // Without a GameManager or Oswald, the prop stays where it is.
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        transform.position = SingletonMB<GameManager>.Instance.Oswald.Position;
    }

    /// <summary>
    /// Teleport the props to the player with offset x instantly
    /// </summary>
    public void TeleportToPlayerWithOffsetX(float pos)
    {
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;

        // Example: player at (3,1,0) with pos 2 gives (5,1,-0.5). Z is always 0.5 lower than the
        // player's.
        var target = new Vector3(SingletonMB<GameManager>.Instance.Oswald.Position.x + pos, SingletonMB<GameManager>.Instance.Oswald.Position.y, SingletonMB<GameManager>.Instance.Oswald.Position.z -.5f);
        
        transform.position = target;
    }
    /// <summary>
    /// Teleport the props to the player and set their direction to the face the same direction as the player
    /// </summary>
    public void TeleportToPlayerAndFaceTheSame()
    {
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        transform.position = SingletonMB<GameManager>.Instance.Oswald.Position;
        var x = GetComponent<AdventureInteractable>();
        // Direction receives the enum value's name as text.
        if (x != null && x != null && x.GetCustomAnimator != null)
        {
            x.GetCustomAnimator.Direction = SingletonMB<GameManager>.Instance.Oswald.FacingDirection.ToString();
        }
    }

    /// <summary>
    /// Teleport the props to their target instantly
    /// </summary>
    public void TeleportToTarget(Transform target)
    {
        transform.position = target.position;
    }

    public static void FacePropToTheRight(Transform prop)
    {
        prop.transform.localScale = new Vector3(1, 1, 1);
    }

    public static void FacePropToTheLeft(Transform prop)
    {
        prop.transform.localScale = new Vector3(-1, 1, 1);
    }
    public void FacePropToPlayer(Transform prop)
    {
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<GameManager>.Instance.Oswald == null) return;
        // The player to the right gives x scale -1, the opposite mapping to FaceToTarget.
        if (SingletonMB<GameManager>.Instance.Oswald.Position.x - prop.position.x > 0)
        {
            prop.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            prop.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void TranslateX(float x)
    {
        // Translate defaults to the object's own space, so its rotation and scale change the
        // direction and distance.
        transform.Translate(x, 0, 0);
    }
    public void TranslateY(float y)
    {
        transform.Translate(0, y, 0);
    }
    public void SetRotationZ(float z)
    {
        // eulerAngles is the world rotation, so only the world Z angle is replaced.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y, z); 
    }
}
