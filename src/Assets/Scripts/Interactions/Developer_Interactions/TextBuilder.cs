/*
 * Writes an input string, framed by a serialized prefix and suffix, into a text label; it does
 * nothing when no label is assigned.
 */
using UnityEngine;
using TMPro;

public class TextBuilder : MonoBehaviour
{
	[SerializeField] TMP_Text Output;
	[SerializeField] string Prefix;
	[SerializeField] string Suffix;

	public void SetText(string input)
	{
		if (Output)
			Output.text = Prefix + input + Suffix;
	}
}
