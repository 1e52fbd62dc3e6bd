/*
 * Base for singleton components that listen to game input. Enabling one registers a handler for
 * each of 35 GameInput key maps at the subclass's Priority, and disabling removes those same
 * handlers. Every handler is virtual and returns a bool, which is DefaultInputConsumption unless
 * overridden, so a subclass sets a blanket answer and overrides only the inputs it acts on.
 * AreEventsRegistered is the state the two paths share, so RegisterEvents and DeregisterEvents can
 * be called repeatedly, or outside the enable/disable cycle, without doubling or skipping their
 * calls.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The constraint lets each concrete listener be its own singleton type, e.g. class Menu :
/// SingletonInputListener&lt;Menu&gt; satisfies T : SingletonMB&lt;T&gt;.
/// </summary>
public abstract class SingletonInputListener<T> : SingletonMB<T> where T : SingletonMB<T> {
	#region Members
	/// <summary>
	/// True between a completed RegisterEvents and the next DeregisterEvents. The private setter
	/// keeps subclasses from flipping it without making the matching GameInput calls.
	/// </summary>
	public bool AreEventsRegistered { get; private set; }
	#endregion

	#region Properties
	/// <summary>
	/// Passed to every Register and Deregister call of this instance. It is read anew in each call
	/// rather than stored at registration.
	/// </summary>
	public abstract int Priority { get; }
	/// <summary>
	/// The value every handler returns when a subclass does not override it.
	/// </summary>
	public abstract bool DefaultInputConsumption { get; }
	#endregion

	#region Methods
	#region EventRegistering
	/// <summary>
	/// Registration follows the component's enabled state. An override that skips base leaves
	/// registration to the subclass.
	/// </summary>
	protected virtual void OnEnable() => RegisterEvents();
	/// <summary>
	/// Unity calls OnDisable before destroying an enabled component, so destruction also hands
	/// every handler back to GameInput.Deregister.
	/// </summary>
	protected virtual void OnDisable() => DeregisterEvents();
	public virtual void RegisterEvents() {
		// Makes a second call a no-op, e.g. OnEnable running after an explicit RegisterEvents, so
		// this method registers each handler at most once per cycle.
		if (AreEventsRegistered)
			return;
		// Each line pairs one key map with its virtual handler. A new key map needs a line here, a
		// mirrored line in DeregisterEvents and a handler below.
		GameInput.Register(GameInput.KeyMap.Move, Priority, OnMoveInput);
		GameInput.Register(GameInput.KeyMap.Interact, Priority, OnInteractInput);
		GameInput.Register(GameInput.KeyMap.Run, Priority, OnRunInput);
		GameInput.Register(GameInput.KeyMap.Flashlight, Priority, OnFlashlightInput);
		GameInput.Register(GameInput.KeyMap.ViewCams, Priority, OnViewCamsInput);
		GameInput.Register(GameInput.KeyMap.ViewObjectives, Priority, OnViewObjectivesInput);
		GameInput.Register(GameInput.KeyMap.ViewInventory, Priority, OnViewInventoryInput);
		GameInput.Register(GameInput.KeyMap.ViewSketchbook, Priority, OnViewSketchbookInput);
		GameInput.Register(GameInput.KeyMap.ViewLogbook, Priority, OnViewLogbookInput);
		GameInput.Register(GameInput.KeyMap.ViewQuestlog, Priority, OnViewQuestlogInput);
		GameInput.Register(GameInput.KeyMap.Select, Priority, OnSelectInput);
		GameInput.Register(GameInput.KeyMap.Cancel, Priority, OnCancelInput);
		GameInput.Register(GameInput.KeyMap.SkipCutscene, Priority, OnSkipCutscenesInput);
		GameInput.Register(GameInput.KeyMap.Pause, Priority, OnPauseInput);
		GameInput.Register(GameInput.KeyMap.ChangeTab, Priority, OnChangeTabInput);
		GameInput.Register(GameInput.KeyMap.TabPrevious, Priority, OnTabPreviousInput);
		GameInput.Register(GameInput.KeyMap.TabNext, Priority, OnTabNextInput);
		GameInput.Register(GameInput.KeyMap.Console, Priority, OnConsoleInput);
		GameInput.Register(GameInput.KeyMap.MinigameLNorth, Priority, OnMinigameLNorthInput);
		GameInput.Register(GameInput.KeyMap.MinigameLSouth, Priority, OnMinigameLSouthInput);
		GameInput.Register(GameInput.KeyMap.MinigameLEast, Priority, OnMinigameLEastInput);
		GameInput.Register(GameInput.KeyMap.MinigameLWest, Priority, OnMinigameLWestInput);
		GameInput.Register(GameInput.KeyMap.MinigameRNorth, Priority, OnMinigameRNorthInput);
		GameInput.Register(GameInput.KeyMap.MinigameRSouth, Priority, OnMinigameRSouthInput);
		GameInput.Register(GameInput.KeyMap.MinigameREast, Priority, OnMinigameREastInput);
		GameInput.Register(GameInput.KeyMap.MinigameRWest, Priority, OnMinigameRWestInput);
		GameInput.Register(GameInput.KeyMap.MinigameJump, Priority, OnMinigameJumpInput);
		GameInput.Register(GameInput.KeyMap.MousePosition, Priority, OnMousePositionInput);
		GameInput.Register(GameInput.KeyMap.MouseScroll, Priority, OnMouseScrollInput);
		GameInput.Register(GameInput.KeyMap.MouseClick, Priority, OnMouseClickInput);
		GameInput.Register(GameInput.KeyMap.UINavigation, Priority, OnUINavigationInput);
		GameInput.Register(GameInput.KeyMap.HoldBreath, Priority, OnHoldBreathInput);
		GameInput.Register(GameInput.KeyMap.DeleteSave, Priority, OnDeleteSaveInput);
		GameInput.Register(GameInput.KeyMap.Reset, Priority, OnResetInput);
		GameInput.Register(GameInput.KeyMap.PhoneCall, Priority, OnPhoneCallInput);
		// Set last. If a Register call throws, the flag stays false and a later call runs the
		// whole list again, including handlers already added before the throw.
		AreEventsRegistered = true;
	}
	/// <summary>
	/// Mirrors RegisterEvents line for line, with the same key maps, priority and method groups. In
	/// .NET, delegates made from the same instance method on the same target compare equal under
	/// Equals, so these match the ones passed at registration.
	/// </summary>
	public virtual void DeregisterEvents() {
		// Without this guard, a disable after a registration that never completed would pass
		// Deregister handlers that were never added.
		if (!AreEventsRegistered)
			return;
		GameInput.Deregister(GameInput.KeyMap.Move, Priority, OnMoveInput);
		GameInput.Deregister(GameInput.KeyMap.Interact, Priority, OnInteractInput);
		GameInput.Deregister(GameInput.KeyMap.Run, Priority, OnRunInput);
		GameInput.Deregister(GameInput.KeyMap.Flashlight, Priority, OnFlashlightInput);
		GameInput.Deregister(GameInput.KeyMap.ViewCams, Priority, OnViewCamsInput);
		GameInput.Deregister(GameInput.KeyMap.ViewObjectives, Priority, OnViewObjectivesInput);
		GameInput.Deregister(GameInput.KeyMap.ViewInventory, Priority, OnViewInventoryInput);
		GameInput.Deregister(GameInput.KeyMap.ViewSketchbook, Priority, OnViewSketchbookInput);
		GameInput.Deregister(GameInput.KeyMap.ViewLogbook, Priority, OnViewLogbookInput);
		GameInput.Deregister(GameInput.KeyMap.ViewQuestlog, Priority, OnViewQuestlogInput);
		GameInput.Deregister(GameInput.KeyMap.Select, Priority, OnSelectInput);
		GameInput.Deregister(GameInput.KeyMap.Cancel, Priority, OnCancelInput);
		GameInput.Deregister(GameInput.KeyMap.SkipCutscene, Priority, OnSkipCutscenesInput);
		GameInput.Deregister(GameInput.KeyMap.Pause, Priority, OnPauseInput);
		GameInput.Deregister(GameInput.KeyMap.ChangeTab, Priority, OnChangeTabInput);
		GameInput.Deregister(GameInput.KeyMap.TabPrevious, Priority, OnTabPreviousInput);
		GameInput.Deregister(GameInput.KeyMap.TabNext, Priority, OnTabNextInput);
		GameInput.Deregister(GameInput.KeyMap.Console, Priority, OnConsoleInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameLNorth, Priority, OnMinigameLNorthInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameLSouth, Priority, OnMinigameLSouthInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameLEast, Priority, OnMinigameLEastInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameLWest, Priority, OnMinigameLWestInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameRNorth, Priority, OnMinigameRNorthInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameRSouth, Priority, OnMinigameRSouthInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameREast, Priority, OnMinigameREastInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameRWest, Priority, OnMinigameRWestInput);
		GameInput.Deregister(GameInput.KeyMap.MinigameJump, Priority, OnMinigameJumpInput);
		GameInput.Deregister(GameInput.KeyMap.MousePosition, Priority, OnMousePositionInput);
		GameInput.Deregister(GameInput.KeyMap.MouseScroll, Priority, OnMouseScrollInput);
		GameInput.Deregister(GameInput.KeyMap.MouseClick, Priority, OnMouseClickInput);
		GameInput.Deregister(GameInput.KeyMap.UINavigation, Priority, OnUINavigationInput);
		GameInput.Deregister(GameInput.KeyMap.HoldBreath, Priority, OnHoldBreathInput);
		GameInput.Deregister(GameInput.KeyMap.DeleteSave, Priority, OnDeleteSaveInput);
		GameInput.Deregister(GameInput.KeyMap.Reset, Priority, OnResetInput);
		GameInput.Deregister(GameInput.KeyMap.PhoneCall, Priority, OnPhoneCallInput);
		// Cleared last, so the next RegisterEvents adds the full list again.
		AreEventsRegistered = false;
	}
	#endregion
	#region EventCallbacks
	/// <summary>
	/// Default handlers ignore the context and return DefaultInputConsumption. With that set to
	/// true, a listener answers true for every mapped input, Move and MousePosition included,
	/// unless it overrides the handler.
	/// </summary>
	public virtual bool OnMoveInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnInteractInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnRunInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnFlashlightInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewCamsInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewObjectivesInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewInventoryInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewSketchbookInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewLogbookInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnViewQuestlogInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	/// <summary>
	/// Select and Cancel share the same default. A listener that overrides only these still answers
	/// every other key map with DefaultInputConsumption.
	/// </summary>
	public virtual bool OnSelectInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnCancelInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnSkipCutscenesInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnPauseInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnChangeTabInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnTabPreviousInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnTabNextInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnConsoleInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	/// <summary>
	/// The eight directional minigame handlers and OnMinigameJumpInput share the default, and
	/// overriding one leaves the others unchanged.
	/// </summary>
	public virtual bool OnMinigameLNorthInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameLSouthInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameLEastInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameLWestInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameRNorthInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameRSouthInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameREastInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameRWestInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMinigameJumpInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	/// <summary>
	/// Bound to the MousePosition map like any other key map, so an override receives whatever
	/// context GameInput forwards for it.
	/// </summary>
	public virtual bool OnMousePositionInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMouseScrollInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnMouseClickInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnUINavigationInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnHoldBreathInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnDeleteSaveInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	public virtual bool OnResetInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;

	/// <summary>
	/// Last of the 35 handlers. Each one has exactly one Register line and one Deregister line
	/// above.
	/// </summary>
	public virtual bool OnPhoneCallInput(InputAction.CallbackContext ctx) => DefaultInputConsumption;
	#endregion
	#endregion
}
