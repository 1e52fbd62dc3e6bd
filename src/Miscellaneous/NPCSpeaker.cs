// The game's own types: who speaks a dialogue line, by name, and whose portrait and animations the text box uses.
using System;
using UnityEngine;

public interface IDialogueSpeaker
{
    string Name { get; }
    bool HasSpeaker { get; }
    AdventureInteractable Speaker { get; }
    string GetCorrectedAnimation(string animation);
}

// On a character: names it in the text box, may lend another character's portrait and animations, and may turn it to Oswald.
public class NPCSpeaker : MonoBehaviour, IDialogueSpeaker
{
    [Serializable]
    public struct AnimationRename
    {
        public string from;
        public string to;
    }

    [SerializeField] private string speakerName;
    [SerializeField] private AdventureInteractable speaker;
    [SerializeField] private AnimationRename[] animationRenames = new AnimationRename[0];

    public bool FaceToOswaldOnSpeaking = true;

    public string Name => speakerName;
    public bool HasSpeaker => speaker != null;
    public AdventureInteractable Speaker => speaker;

    // The animation's name for this speaker's animator.
    public string GetCorrectedAnimation(string animation)
    {
        foreach (var rename in animationRenames)
            if (rename.from == animation)
                return rename.to;
        return animation;
    }
}
