// The game's own type: A* over the Save Them grid's open cells, four ways.
using System.Collections.Generic;
using UnityEngine;

public class Grid_Pathfinding
{
    private static readonly Vector2Int[] Steps = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

    private readonly Grid grid;

    public Grid_Pathfinding(Grid grid) => this.grid = grid;

    public Grid Grid => grid;

    // The centres of the cells from the one after start to the goal; null when the goal can't be reached.
    public List<Vector3> FindPath(Vector3 startWorld, Vector3 goalWorld)
    {
        // Either point off the grid gives no path.
        if (!grid.TryGetXY(startWorld, out int sx, out int sy) || !grid.TryGetXY(goalWorld, out int gx, out int gy))
            return null;

        var start = new Vector2Int(sx, sy);
        var goal = new Vector2Int(gx, gy);
        var cameFrom = new Dictionary<Vector2Int, Vector2Int>();
        var cost = new Dictionary<Vector2Int, int> { [start] = 0 };
        var open = new List<Vector2Int> { start };
        var closed = new HashSet<Vector2Int>();

        while (open.Count > 0)
        {
            // Picks the open cell with the lowest cost plus Manhattan distance to the goal by a
            // linear scan; on ties the earlier entry wins.
            int best = 0;
            for (int i = 1; i < open.Count; i++)
                if (cost[open[i]] + Distance(open[i], goal) < cost[open[best]] + Distance(open[best], goal))
                    best = i;

            var current = open[best];
            if (current == goal)
                return Trace(cameFrom, start, goal);

            open.RemoveAt(best);
            closed.Add(current);

            foreach (var step in Steps)
            {
                var next = current + step;
                // The goal is let through even when it is a wall cell, so a target standing on one
                // can still be reached; IsWalkable already rejects cells outside the grid.
                if (closed.Contains(next) || (next != goal && !grid.IsWalkable(next.x, next.y)) || !grid.IsInside(next.x, next.y))
                    continue;

                int nextCost = cost[current] + 1;
                // Each step costs 1; a cell already reached at equal or lower cost keeps its
                // route.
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

    /// <summary>
    /// Manhattan distance never exceeds the real number of four-way steps; for example, (0,0) to
    /// (2,3) is 5.
    /// </summary>
    private static int Distance(Vector2Int a, Vector2Int b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);

    private List<Vector3> Trace(Dictionary<Vector2Int, Vector2Int> cameFrom, Vector2Int start, Vector2Int goal)
    {
        var path = new List<Vector3>();
        // Walks back from the goal to the start, leaving the start out; when start and goal are
        // the same cell, the list is empty.
        for (var cell = goal; cell != start; cell = cameFrom[cell])
            path.Add(grid.GetCellCenter(cell.x, cell.y));
        path.Reverse();
        return path;
    }
}
