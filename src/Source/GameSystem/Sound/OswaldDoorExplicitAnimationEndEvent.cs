/// <summary>
/// Adds nothing to ExplicitAnimationEndEvent beyond being its own type.
/// </summary>
public class OswaldDoorExplicitAnimationEndEvent : ExplicitAnimationEndEvent
{   
}
