// The game's name of a spawn or animatronic configuration, as a night lists them (NightInfoDataScript).
using System;

[Serializable]
public struct ConfigId
{
}
