// The game's own missing type, joined: the door an animatronic is using is the AI's DoorUseInfo (door, entering or leaving, external animation).
global using DoorInUseInfo = ZALRIVAN.AI.AINavMeshManager.DoorUseInfo;
