// The game's own missing type: a frame of an animator action, at which CustomAnimatorAudioHook plays a sound.
using System;

[Serializable]
public struct ActionFrameInfo
{
    public string ActionName;
    public int Frame;
}
