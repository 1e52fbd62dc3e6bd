// The game's own missing type: finds the shortest walkable way between two points of the Save Them grid (A* over its cells, four neighbours each).
using System.Collections.Generic;
using UnityEngine;

public class Grid_Pathfinding
{
    private readonly Grid grid;

    public Grid_Pathfinding(Grid grid)
    {
        this.grid = grid;
    }

    /// <summary>The centres of the cells to walk through from one point to the other, the goal's cell last; null when there is no way.</summary>
    public List<Vector3> FindPath(Vector3 from, Vector3 to)
    {
        if (grid == null || !grid.TryGetXY(from, out int sx, out int sy) || !grid.TryGetXY(to, out int gx, out int gy))
            return null;
        if (!grid.IsWalkable(gx, gy))
            return null;

        Vector2Int start = new Vector2Int(sx, sy);
        Vector2Int goal = new Vector2Int(gx, gy);
        var cameFrom = new Dictionary<Vector2Int, Vector2Int>();
        var cost = new Dictionary<Vector2Int, int> { [start] = 0 };
        var open = new List<Vector2Int> { start };
        var closed = new HashSet<Vector2Int>();
        Vector2Int[] steps = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

        while (open.Count > 0)
        {
            int best = 0;
            for (int i = 1; i < open.Count; i++)
            {
                if (cost[open[i]] + Distance(open[i], goal) < cost[open[best]] + Distance(open[best], goal))
                    best = i;
            }
            Vector2Int current = open[best];
            if (current == goal)
                return Trace(cameFrom, current);

            open.RemoveAt(best);
            closed.Add(current);
            foreach (Vector2Int step in steps)
            {
                Vector2Int next = current + step;
                if (closed.Contains(next) || !grid.IsWalkable(next.x, next.y))
                    continue;
                int nextCost = cost[current] + 1;
                if (cost.TryGetValue(next, out int known) && known <= nextCost)
                    continue;
                cost[next] = nextCost;
                cameFrom[next] = current;
                if (!open.Contains(next))
                    open.Add(next);
            }
        }
        return null;
    }

    private static int Distance(Vector2Int a, Vector2Int b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);

    private List<Vector3> Trace(Dictionary<Vector2Int, Vector2Int> cameFrom, Vector2Int current)
    {
        var path = new List<Vector3> { grid.GetCellCenter(current.x, current.y) };
        while (cameFrom.TryGetValue(current, out Vector2Int previous))
        {
            current = previous;
            path.Add(grid.GetCellCenter(current.x, current.y));
        }
        path.Reverse();
        return path;
    }
}
