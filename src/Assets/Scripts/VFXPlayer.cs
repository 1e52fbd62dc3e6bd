// The game's effect animator: a CustomAnimator that is started, stopped and held on a frame from the outside.
using System.Collections.Generic;
using System.Linq;

public class VFXPlayer : CustomAnimator
{
    // Plays the current action again from its start.
    public void Play() => SetAction(Action);

    public void Play(string effect) => SetAction(effect);

    // Plays one of its actions, picked at random.
    public void PlayRandom()
    {
        List<string> names = GetActionNames().ToList();
        if (names.Count > 0)
            SetAction(names[UnityEngine.Random.Range(0, names.Count)]);
    }

    public void StopPlaying() => IsPlaying = false;

    public void SetFrameAndStop(int frame)
    {
        Frame = frame;
        IsPlaying = false;
        UpdateSprite(false);
    }

    // Whether the current action starts over when it ends, whatever its own setting.
    public void SetPlayInLoop(bool loop) => SetLoopOverride(loop);
}
