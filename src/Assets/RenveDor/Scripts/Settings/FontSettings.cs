// The game's text settings as the font settings file keeps them (fontSettings.json).
using System;

[Serializable]
public class FontSettings
{
    public float TextSize;
    public float TextSpacing;
    public float LineSpacing;
    public float WordSpacing;
    public bool FontStyle;
}
