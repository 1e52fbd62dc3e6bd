/*
 * Pause-menu list of animatronic entries, each pairing a panel object, a cinematic scene name and
 * a button. On Start it looks up a cinematic name saved under "Cinematic" in GlobalSave, shows the
 * matching panel and syncs the ObjectCycler to it. If no name is saved it falls back to the first
 * entry's button, and in both cases it then deletes the key. Move input is forwarded to the
 * SelectionManager, select invokes the current button's onClick, and cancel invokes OnBackEvent.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class AnimatronicListPanel : SingletonInputListener<AnimatronicListPanel>
{
	public int prioVal = 0;
	[SerializeField] private SelectionManager selectionManager;
	[SerializeField] private ObjectCycler objectCycler;

	[SerializeField] private RectTransform Content;
	[SerializeField] private ScrollRect ScrollRect;
	[SerializeField] private Selectable BackSelectable;
	
	private Vector2 moveInputVelocity = Vector2.zero;
	private Vector2 scrollInputVelocity = Vector2.zero;

	[SerializeField] private float moveSpeed = 5f;
	[SerializeField] private float scrollSpeed = 5f;

	[SerializeField] private List<Button> cutsceneButtons = new List<Button>();

	[SerializeField] private List<AnimatronicPanel> panels = new List<AnimatronicPanel>();
	[Space]
    private Button currentCutsceneButton;


    /// <summary>
    /// prioVal scales the priority in steps of 100000: the default 0 gives 0, and 3 gives 300000.
    /// </summary>
    public override int Priority => 100000 * prioVal;
    public override bool DefaultInputConsumption => true;
    public UnityEngine.Events.UnityEvent OnBackEvent;

    [Serializable]
    private class AnimatronicPanel
	{
		public GameObject Panel;
		public string CinematicScene;
		public Button Button;
	}
	
    private void Start()
	{
		CheckEnabledAnimatronic();
    }

	public void EnableCutsceneButtons(bool condition)
	{
		foreach (Button cutscene in cutsceneButtons)
			cutscene.enabled = condition;
	}

	public void OnChangePanel(Button nextAnimatronic)
	{
		SetCutsceneButton(nextAnimatronic);
	}

	private void SetCutsceneButton(Button animButton)
	{
		currentCutsceneButton = animButton;
	}

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) { HandleCancelInput(); }
        Debug.Log("BackInventory");
        return true;
    }

    public void HandleCancelInput()
    {
        OnBackEvent?.Invoke();
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            selectionManager.OnMoveInput(ctx);
        }
        return DefaultInputConsumption;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OpenJumpscare();
        }

        return DefaultInputConsumption;
    }

    public void OpenJumpscare()
    {
        if (currentCutsceneButton)
            currentCutsceneButton.onClick.Invoke();
    }
	/// <summary>
	/// The else branch needs at least one panel. Deleting the key afterwards means a saved
	/// cinematic is restored only once.
	/// </summary>
	public void CheckEnabledAnimatronic()
	{
		if (GlobalSave.Current.HasKey("Cinematic"))
		{
			string cine = GlobalSave.Current.GetString("Cinematic", null);
			GameObject prevPanel = GetPreviouslyOpenedCinematic(cine);
			OpenPanel(prevPanel);
		}
		// Defaults to the first panel
		else
		{
			OnChangePanel(panels[0].Button);
		}
		GlobalSave.Current.DeleteKey("Cinematic");
	}

	/// <summary>
	/// Returns the first panel whose scene name equals the saved value, or null if none does.
	/// </summary>
	private GameObject GetPreviouslyOpenedCinematic(string cine)
	{
		foreach (AnimatronicPanel panel in panels)
		{
			if (panel.CinematicScene == cine)
			{
				return panel.Panel;
			}
		}
		return null;
    }

	/// <summary>
	/// Shows only the given panel and hides the rest. With null, no entry matches, so every panel
	/// is hidden and the current button stays as it was.
	/// </summary>
	private void OpenPanel(GameObject currentPanel)
	{
		foreach (AnimatronicPanel panel in panels)
		{
			if (currentPanel == panel.Panel)
			{
				OnChangePanel(panel.Button);
				objectCycler.SetCurrentIndex(panels.IndexOf(panel));
			}
			panel.Panel.SetActive(currentPanel == panel.Panel);
		}
	}
}
