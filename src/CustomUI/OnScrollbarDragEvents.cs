/*
 * A Scrollbar subclass that adds an inspector-assigned begin-drag UnityEvent field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnScrollbarDragEvents : Scrollbar
{
    [SerializeField] UnityEvent OnBeginDragEvent;
}
