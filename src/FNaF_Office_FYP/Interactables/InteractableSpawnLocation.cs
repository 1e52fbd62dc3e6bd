// The game's own missing type: a place in a room where an objective item can be spawned (ObjectiveItem's spawn variations point at one); nothing of it is called.
using UnityEngine;

public class InteractableSpawnLocation : MonoBehaviour
{
}
