// The game's own missing type: a timed event component that characters hold (their climb sound's timing); nothing of it is called.
using UnityEngine;

public class AutoTimingEvent : MonoBehaviour
{
}
