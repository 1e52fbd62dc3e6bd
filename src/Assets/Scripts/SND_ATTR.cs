// The game's attributes of a sound made through the DirectionalAudioSystem; they combine as flags.
using System;

[Flags]
public enum SND_ATTR
{
    ATTR_NONE = 0,
    ATTR_ECHO = 1 << 0,      // heard through the doors of other rooms
    ATTR_GLOBAL = 1 << 1,    // heard at full volume wherever the listener is
    ATTR_LOOP = 1 << 2,
    ATTR_FLGPTCH = 1 << 3,   // a flung (randomly varied) pitch
    ATTR_HIREVERB = 1 << 4,
    ATTR_UNSCALED = 1 << 5,  // plays on unscaled time

    NONE = ATTR_NONE,
    ECHO = ATTR_ECHO,
}
