/*
 * Runs a letter-entry puzzle across a row of text slots. Vertical move input cycles the letter in
 * the current slot, interact confirms it and moves on, and cancel steps back. Head is the slot
 * being edited and AlphabetHead is the letter index, so the slot always shows
 * ALPHABET[AlphabetHead]. Once the last slot is confirmed, input stops and the letters are
 * compared with a fixed five-letter answer, firing the failure or the success event.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class RescueDadInputScript : SingletonInputListener<RescueDadInputScript>
{
    private static readonly char[] ALPHABET = {
        'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
    };

    [System.Serializable]
    private struct InputFieldSlot
    {
        public TMP_Text Field;
        public GameObject Underline;
        public GameObject State;
    }

    /// <summary>
    /// Needs at least five entries, because the final check reads slots 0 to 4 directly.
    /// </summary>
    [SerializeField] private InputFieldSlot[] ActiveTexts;
    private int Head;
    private int AlphabetHead;
    private bool InputReady;

    [SerializeField] private UnityEvent OnInputDone;
    [SerializeField] private UnityEvent OnInputDoneSuccess;

    public override int Priority => 500000;
    public override bool DefaultInputConsumption => true;
    private bool allowSuccess = false;
    protected virtual void Start()
    {
        foreach (var field in ActiveTexts)
            field.Field.text = "";

        Head = 0;
        AlphabetHead = 0;
        // Input opens with slot 0 showing 'A' and its State marker active, and every other slot
        // blank until it is reached.
        ActiveTexts[Head].Field.text = ALPHABET[AlphabetHead].ToString();
        ActiveTexts[Head].State.SetActive(true);
        InputReady = true;
    }

    public override bool OnMoveInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && InputReady)
        {

            // ALPHABET.Length is added before the axis is subtracted, so the sum stays
            // non-negative, and % then wraps it; up steps back and down steps forward. Example: at
            // 'A' (0) with y = 1, (0 + 26 - 1) % 26 = 25, which is 'Z'; with y = -1, 27 % 26 = 1,
            // which is 'B'.
            AlphabetHead = (int)((AlphabetHead + ALPHABET.Length) + -ctx.ReadValue<Vector2>().y) % ALPHABET.Length;
            ActiveTexts[Head].Field.text = ALPHABET[AlphabetHead].ToString();
        }

        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && InputReady)
        {

            ActiveTexts[Head].State.SetActive(false);
            ActiveTexts[Head].Underline?.SetActive(false);

            Head++;

            if (Head >= ActiveTexts.Length)
            {
                // Clearing InputReady makes every later input a no-op, so the result events fire
                // only once.
                InputReady = false;
                if (ActiveTexts[0].Field.text != "A"
                    || ActiveTexts[1].Field.text != "T"
                    || ActiveTexts[2].Field.text != "T"
                    || ActiveTexts[3].Field.text != "I"
                    || ActiveTexts[4].Field.text != "C")
                {
                        //Event to run the bad ending thing
                    OnInputDone?.Invoke();
                }
                else
                {
                    OnInputDoneSuccess?.Invoke();
                }
            }
            else
            {
                AlphabetHead = 0;
                ActiveTexts[Head].Field.text = ALPHABET[AlphabetHead].ToString();
                ActiveTexts[Head].State.SetActive(true);
            }
        }

        return DefaultInputConsumption;
    }

    public void SetSuccess()
    {
        allowSuccess = true;
    }

    public override bool OnCancelInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && InputReady)
        {
            if (Head != 0)
            {
                ActiveTexts[Head].State.SetActive(false);
                ActiveTexts[Head].Underline?.SetActive(true);

                Head--;
                // The letter index is rebuilt from the character the slot shows, so scrolling
                // picks up from it; a null text falls back to 'A'. The slot being left keeps its
                // letter.
                AlphabetHead = ALPHABET.ToList().IndexOf(ActiveTexts[Head].Field.text?[0] ?? 'A');
                ActiveTexts[Head].State.SetActive(true);
            }
        }

        return DefaultInputConsumption;
    }

}
