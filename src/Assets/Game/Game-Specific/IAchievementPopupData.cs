// The game's own missing type: what the achievement popup shows (an achievement's icon, title and description).
using UnityEngine;

public interface IAchievementPopupData
{
    Sprite icon { get; }
    string title { get; }
    string description { get; }
}
