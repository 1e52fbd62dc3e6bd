/*
 * Edit-mode helper that runs once on Start, fills talk and idle animation names into dialogue
 * messages whose speaker is in a fixed name list, then removes itself from the object.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class AutoDialogueFiller : MonoBehaviour
{
    readonly string[] acceptable_names = new[] { "mike", "chip" };

	void Start()
	{
		AutoInteraction ai = GetComponent<AutoInteraction>();
		if (ai is not null && ai != null)
			foreach (Interaction interaction in ai.Interactions)
				foreach (TextBox.Message message in interaction.Dialogue)
				{
					// The speaker name is lowercased before matching, so a speaker named "Mike"
					// gets "mike_talk" and "mike_idle".
					if (acceptable_names.Where((acceptable_name) => acceptable_name == message.speaker.name.ToLower()).Count() > 0)
					{
						message.playOnceAnimation = message.speaker.name.ToLower() + "_talk";
						message.returnAnimation = message.speaker.name.ToLower() + "_idle";
					}
				}

		DestroyImmediate(this);
	}
}
