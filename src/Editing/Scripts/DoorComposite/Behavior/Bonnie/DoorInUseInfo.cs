// The game's own missing type: the door Bonnie is using, kept by DoorPersistenceManager; nothing of it is read yet.
using System;

[Serializable]
public struct DoorInUseInfo
{
}
