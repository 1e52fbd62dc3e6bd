// The game's own missing type: a depth point and the sprite scale at it (SpriteDepthDatabase's nearest and farthest points).
using System;

[Serializable]
public struct ZPointData
{
    public float zPoint;
    public float scale;
}
