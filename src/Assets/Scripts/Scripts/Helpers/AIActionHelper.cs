/*
 * Extension methods that turn an action value into an AIActionInfo that ends when the action
 * finishes, after a fixed duration, or by an explicit end type. Awareness defaults to 4 in each of
 * them.
 */
using ZALRIVAN;
using AI = ZALRIVAN.AI;

public static class AIActionHelper {
    public static AIActionInfo GetEndOfAction(this AI.AIActions action, float awareness = 4f) {
        return new AIActionInfo(action, AIActionEndType.EndOfAction, awareness);
    }
    
    /// <summary>
    /// The end type here is left to the AIActionInfo constructor that takes a duration.
    /// </summary>
    public static AIActionInfo GetDuration(this AI.AIActions action, float duration, float awareness = 4f) { 
        return new AIActionInfo(action, duration, awareness);
    }

    public static AIActionInfo GetActionInfo(this AI.AIActions action, AIActionEndType endType, float duration = 0f, float awareness = 4f) {
        return new AIActionInfo(action, endType, duration, awareness);
    }
    
}
