/*
 * Overrides a CustomAnimator's speed while its current action has a matching modifier. On each
 * action change, standard modifiers are searched before proportional ones, and the first name
 * match is kept. Update then writes that modifier's speed every frame.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class AnimationSpeedModifier : MonoBehaviour
{
    [SerializeField] private CustomAnimator Animator;
    [SerializeField] private ModifierStandard[] StandardModifiers;
    [SerializeField] private ModifierProportionalRun[] ProportionalModifiers;
    [Header("Debug")]
    public bool DoesActionMatch;
    private Modifier MatchingModifier;

    public void OnEnable()
    {
        Animator.onActionChanged.AddListener(ListenActionChanged);
    }

    public void OnDestroy()
    {
        Animator.onActionChanged.RemoveListener(ListenActionChanged);
    }

    public void ListenActionChanged(string action)
    {
        foreach (var modifier in StandardModifiers)
        {
            if (modifier.actionName == action)
            {
                DoesActionMatch = true;
                MatchingModifier = modifier;
                return;
            }
        }
        foreach (var modifier in ProportionalModifiers)
        {
            if (modifier.actionName == action)
            {
                DoesActionMatch = true;
                MatchingModifier = modifier;
                return;
            }
        }
        // Speed is reset to 1 only when leaving a matched action, so a change between two
        // unmatched actions leaves any speed set elsewhere alone.
        if (DoesActionMatch) Animator.Speed = 1f;
        DoesActionMatch = false;
    }

    private void Update()
    {
        if (DoesActionMatch)
        {
            Animator.Speed = MatchingModifier.GetSpeed();
        }
    }

    [Serializable]
    public abstract class Modifier
    {
        public string actionName;
        public abstract float GetSpeed();
    }

    [Serializable]
    public class ModifierStandard : Modifier
    {
        [SerializeField] protected float animationSpeed;

        public override float GetSpeed()
        {
            return animationSpeed;
        }
    }

    [Serializable]
    public class ModifierProportionalRun : Modifier
    {
        public NavMeshAgent Agent;
        public float minAgentSpeed;
        public float maxAgentSpeed;
        public float minAnimationSpeed;
        public float maxAnimationSpeed;

        public override float GetSpeed()
        {
            // Maps agent speed linearly onto the animation range, clamped at both ends. With agent
            // speeds 2 to 6 and animation speeds 1 to 2, an agent speed of 4 gives 1.5 and a speed
            // of 8 gives 2. Without an agent it returns the minimum animation speed.
            if (Agent == null) return minAnimationSpeed;
            return Mathf.Lerp(
                minAnimationSpeed,
                maxAnimationSpeed,
                Mathf.Clamp01((Agent.speed - minAgentSpeed) / (maxAgentSpeed - minAgentSpeed))
            );
        }
    }
}
