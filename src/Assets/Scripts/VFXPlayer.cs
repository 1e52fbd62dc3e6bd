// The game's effect animator: a CustomAnimator that is started, stopped and held on a frame from the outside.
public class VFXPlayer : CustomAnimator
{
    // Plays the current action again from its start.
    public void Play() => SetAction(Action);

    public void Play(string effect) => SetAction(effect);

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
