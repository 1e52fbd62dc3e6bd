/*
 * Runs the first interaction whose conditions hold: when this object is enabled (at once, after a
 * delay, or once a condition becomes true) or at start once a room is current. OnEnable goes
 * through GeneralTrigger, whose state can also come from a static name set shared by every
 * instance. Start skips that gate.
 */
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using UnityEngine;

[System.Serializable]
/// <summary>
/// AutoInteraction: triggered when the GameObject it is attached to (or the room it is in)
/// is enabled, or on start.
/// </summary>
public class AutoInteraction : MonoBehaviour {
	#region Serialized
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("generalTrigger")]
	protected bool triggerOnEnable = true;

	[SerializeField]
	protected bool triggerOnFulfilled;

	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("generalTrigger")]
	protected float triggerOnEnableDelay;

	[SerializeField]
	protected bool triggerOnDelayUnscaled;

	[SerializeField]
	protected bool forceOnDelayUnscaled;

	[SerializeField]
	protected bool triggerOnStart;

	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("onEnableInteractions")]
	protected List<Interaction> interactions;
	#endregion

	#region Members
	/// <summary>
	/// Holds the strings returned by GetFullName and is shared across all instances, so objects
	/// with equal full names share one entry.
	/// </summary>
	protected static HashSet<string> triggeredInstances;
	#endregion

	#region Properties
	public List<Interaction> Interactions => interactions;
	public Interaction GetFulfilledInteraction => interactions?.FirstOrDefault(i => i.ConditionsFulfilled);
	#endregion

	#region Methods
	public void SetDelay(float delay) => triggerOnEnableDelay = delay;

	public bool GeneralTrigger {
		// True when the flag is set or the name was recorded. In that case the assignment also
		// sets the flag, so later reads skip the set lookup.
		get => (triggerOnEnable || triggeredInstances?.Contains(gameObject.GetFullName()) == true) && (triggerOnEnable = true);
		set {
			// Assignment inside the condition: the flag takes the value first, then the name is
			// added for true or removed for false.
			if (triggerOnEnable = value) {
				triggeredInstances ??= new HashSet<string>();
				triggeredInstances.Add(gameObject.GetFullName());
			} else
				triggeredInstances?.Remove(gameObject.GetFullName());
		}
	}
	#endregion

	#region UnityMethods
	protected void OnEnable() {
		if (!GeneralTrigger)
			return;
		// Stops the player before an interaction that has dialogue, whichever branch below later
		// runs it.
		if (GetFulfilledInteraction is {Dialogue: {Count: > 0}} && AdventurePC.Instance)
			AdventurePC.Instance.Stop();
		if (triggerOnFulfilled) {
			// Waits for any fulfilled interaction, then re-reads GetFulfilledInteraction at that
			// moment rather than using the one seen at enable.
			this.InvokeDelayed(new WaitUntil(() => InteractionHelper.TryGetFirstFulfilled(interactions, out _)), () => GetFulfilledInteraction?.Execute());
			return;
		}
		// forceOnDelayUnscaled takes the unscaled delayed path even when the delay is 0.
		if (triggerOnEnableDelay > 0 || forceOnDelayUnscaled) {
			if (triggerOnDelayUnscaled || forceOnDelayUnscaled)
				this.InvokeDelayedUnscaled(triggerOnEnableDelay, () => GetFulfilledInteraction?.Execute());
			else
				this.InvokeDelayed(triggerOnEnableDelay, () => GetFulfilledInteraction?.Execute());
		} else if (GetFulfilledInteraction is { } _interaction) {
			// A scene-fading interaction waits until SceneFader.Instance exists.
			if (_interaction.FadesToScene)
				this.InvokeDelayed(new WaitUntil(() => SceneFader.Instance), () => _interaction.Execute());
			else
				_interaction.Execute();
		}
	}

	private void Start() {
		if (triggerOnStart) {
			// Two waits in sequence: first a current room, then any fulfilled interaction.
			this.InvokeDelayed(new WaitUntil(() => LocationManager.Instance.CurrentRoom != null), () => {
				this.InvokeDelayed(new WaitUntil(() =>
						InteractionHelper.TryGetFirstFulfilled(interactions, out _)),
					() => GetFulfilledInteraction?.Execute());
			});
		}
	}
	#endregion
}
