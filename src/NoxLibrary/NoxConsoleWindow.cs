// The Nox framework: the developer console's window. The Console key shows and hides its input field (listeners
// above the Debug priority that consume the key keep it shut); a line submitted in the field runs through
// NoxConsole.Execute.
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class NoxConsoleWindow : InputListener
{
    [SerializeField] TMP_InputField inputField;

    public override int Priority => (int)GameInput.ReferencePriorities.Debug;
    public override bool DefaultInputConsumption => false;

    protected override void OnEnable()
    {
        base.OnEnable();
        inputField.onSubmit.AddListener(Submit);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        inputField.onSubmit.RemoveListener(Submit);
    }

    public override bool OnConsoleInput(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            inputField.gameObject.SetActive(!inputField.gameObject.activeSelf);
            if (inputField.gameObject.activeSelf) inputField.Select();
        }
        return true;
    }

    void Submit(string line)
    {
        NoxConsole.Execute(line);
        inputField.text = string.Empty;
    }
}
