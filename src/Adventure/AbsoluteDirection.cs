// The game's own missing types: a compass direction as flags (AbsoluteDirectionEnum), a direction value made from input, velocities or names (AbsoluteDirection), and how a vector is snapped to it (AbsoluteDirectionType).
using System;
using UnityEngine;

[Flags]
public enum AbsoluteDirectionEnum
{
    // Right and Left are other names of East and West; declared first, so that ToString writes the compass names.
    Right = 2,
    Left = 8,
    None = 0,
    North = 1,
    East = 2,
    South = 4,
    West = 8,
    NorthEast = North | East,
    SouthEast = South | East,
    SouthWest = South | West,
    NorthWest = North | West
}

public enum AbsoluteDirectionType
{
    /// <summary>Snaps to the dominant axis: north, east, south or west.</summary>
    Cardinal,
    /// <summary>Keeps both axes: the four cardinals and the four diagonals.</summary>
    Any
}

[Serializable]
public struct AbsoluteDirection : IEquatable<AbsoluteDirection>
{
    [SerializeField] private Vector2Int vector;

    public static AbsoluteDirection East => new AbsoluteDirection(AbsoluteDirectionEnum.East);
    public static AbsoluteDirection South => new AbsoluteDirection(AbsoluteDirectionEnum.South);
    public static AbsoluteDirection West => new AbsoluteDirection(AbsoluteDirectionEnum.West);

    /// <summary>Unit steps on each axis: x east (+) or west (-), y north (+) or south (-).</summary>
    public DirectionVector GetVector => new DirectionVector(vector.x, vector.y);

    /// <summary>A direction's unit steps; the game reads them as a Vector2Int, a Vector2 or a Vector3 (x, y, 0).</summary>
    public struct DirectionVector
    {
        public readonly int x;
        public readonly int y;

        public DirectionVector(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2Int(DirectionVector v) => new Vector2Int(v.x, v.y);

        public static implicit operator Vector2(DirectionVector v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(DirectionVector v) => new Vector3(v.x, v.y, 0f);
    }

    /// <summary>East or west by the sign of x; none when x is zero.</summary>
    public AbsoluteDirection(float x) : this(x, 0f, AbsoluteDirectionType.Cardinal)
    {
    }

    public AbsoluteDirection(Vector2 v, AbsoluteDirectionType type = AbsoluteDirectionType.Cardinal) : this(v.x, v.y, type)
    {
    }

    public AbsoluteDirection(float x, float y, AbsoluteDirectionType type = AbsoluteDirectionType.Cardinal)
    {
        int sx = x > 0f ? 1 : x < 0f ? -1 : 0;
        int sy = y > 0f ? 1 : y < 0f ? -1 : 0;
        if (type == AbsoluteDirectionType.Cardinal && sx != 0 && sy != 0)
        {
            if (Mathf.Abs(x) >= Mathf.Abs(y))
                sy = 0;
            else
                sx = 0;
        }
        vector = new Vector2Int(sx, sy);
    }

    public AbsoluteDirection(AbsoluteDirectionEnum direction)
    {
        int sx = (direction & AbsoluteDirectionEnum.East) != 0 ? 1 : 0;
        if ((direction & AbsoluteDirectionEnum.West) != 0) sx -= 1;
        int sy = (direction & AbsoluteDirectionEnum.North) != 0 ? 1 : 0;
        if ((direction & AbsoluteDirectionEnum.South) != 0) sy -= 1;
        vector = new Vector2Int(sx, sy);
    }

    /// <summary>Reads a direction name: "E", "NW", "East", "SouthWest", "Left"...; none when it is not one.</summary>
    public AbsoluteDirection(string name) : this(Parse(name))
    {
    }

    private static AbsoluteDirectionEnum Parse(string name)
    {
        if (string.IsNullOrEmpty(name))
            return AbsoluteDirectionEnum.None;
        if (Enum.TryParse(name.Trim(), true, out AbsoluteDirectionEnum named) && !int.TryParse(name, out _))
            return named;
        AbsoluteDirectionEnum result = AbsoluteDirectionEnum.None;
        foreach (char c in name.Trim().ToUpperInvariant())
        {
            switch (c)
            {
                case 'N': result |= AbsoluteDirectionEnum.North; break;
                case 'E': result |= AbsoluteDirectionEnum.East; break;
                case 'S': result |= AbsoluteDirectionEnum.South; break;
                case 'W': result |= AbsoluteDirectionEnum.West; break;
                default: return AbsoluteDirectionEnum.None;
            }
        }
        return result;
    }

    private AbsoluteDirectionEnum ToEnum()
    {
        AbsoluteDirectionEnum result = AbsoluteDirectionEnum.None;
        if (vector.y > 0) result |= AbsoluteDirectionEnum.North;
        if (vector.y < 0) result |= AbsoluteDirectionEnum.South;
        if (vector.x > 0) result |= AbsoluteDirectionEnum.East;
        if (vector.x < 0) result |= AbsoluteDirectionEnum.West;
        return result;
    }

    public static implicit operator AbsoluteDirection(AbsoluteDirectionEnum direction) => new AbsoluteDirection(direction);

    public static explicit operator AbsoluteDirectionEnum(AbsoluteDirection direction) => direction.ToEnum();

    /// <summary>A direction's name reads as the direction, and a direction writes as its name, where animators take one for the other.</summary>
    public static implicit operator AbsoluteDirection(string name) => new AbsoluteDirection(name);

    public static implicit operator string(AbsoluteDirection direction) => direction.ToString();

    public static bool operator ==(AbsoluteDirection a, AbsoluteDirection b) => a.vector == b.vector;

    public static bool operator !=(AbsoluteDirection a, AbsoluteDirection b) => a.vector != b.vector;

    public bool Equals(AbsoluteDirection other) => vector == other.vector;

    public override bool Equals(object obj) => obj is AbsoluteDirection other && Equals(other);

    public override int GetHashCode() => vector.GetHashCode();

    /// <summary>The direction's compass name, as the enum writes it ("East", "SouthWest", "None").</summary>
    public override string ToString()
    {
        switch (ToEnum())
        {
            case AbsoluteDirectionEnum.North: return "North";
            case AbsoluteDirectionEnum.East: return "East";
            case AbsoluteDirectionEnum.South: return "South";
            case AbsoluteDirectionEnum.West: return "West";
            case AbsoluteDirectionEnum.NorthEast: return "NorthEast";
            case AbsoluteDirectionEnum.SouthEast: return "SouthEast";
            case AbsoluteDirectionEnum.SouthWest: return "SouthWest";
            case AbsoluteDirectionEnum.NorthWest: return "NorthWest";
            default: return "None";
        }
    }
}
