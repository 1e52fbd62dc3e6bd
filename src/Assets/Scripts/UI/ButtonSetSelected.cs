/*
 * Makes this object's Button the selected UI element when it becomes active, through both the
 * event system and Button.Select.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSetSelected : MonoBehaviour
{
    public bool selectOnEnable = true;

    void Start()
    {
        if (gameObject.activeInHierarchy)
            SelectButton();
    }

    void OnEnable()
    {
        if (selectOnEnable)
            SelectButton();
    }

    void SelectButton()
    {
        EventSystem.current.SetSelectedGameObject(gameObject);

        GetComponent<Button>().Select();
    }
}
