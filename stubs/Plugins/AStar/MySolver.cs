// Stand-in for the SettlersEngine-style A* solver used by AI.cs: 4-neighbour grid search, path from start to end inclusive.
using System.Collections.Generic;
using UnityEngine;

public class MySolver<TNode, TContext> where TNode : IPathNode<TContext>
{
    static readonly int[] dx = { 0, 0, -1, 1 };
    static readonly int[] dy = { -1, 1, 0, 0 };
    readonly TNode[,] grid;

    public MySolver(TNode[,] grid)
    {
        this.grid = grid;
    }

    // The start node need not be walkable (a unit stands on it); every other node on the path must be.
    public LinkedList<TNode> Search(Vector2 start, Vector2 end, TContext context)
    {
        int w = grid.GetLength(0), h = grid.GetLength(1);
        int sx = (int)start.x, sy = (int)start.y, ex = (int)end.x, ey = (int)end.y;
        int[,] g = new int[w, h];
        int[,] cameFrom = new int[w, h];
        bool[,] closed = new bool[w, h];
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++) { g[x, y] = int.MaxValue; cameFrom[x, y] = -1; }
        g[sx, sy] = 0;
        List<int> open = new List<int> { sx * h + sy };
        while (open.Count > 0)
        {
            int best = 0, bestF = int.MaxValue;
            for (int i = 0; i < open.Count; i++)
            {
                int ox = open[i] / h, oy = open[i] % h;
                int f = g[ox, oy] + Mathf.Abs(ox - ex) + Mathf.Abs(oy - ey);
                if (f < bestF) { bestF = f; best = i; }
            }
            int cur = open[best];
            open.RemoveAt(best);
            int cx = cur / h, cy = cur % h;
            if (cx == ex && cy == ey)
            {
                LinkedList<TNode> path = new LinkedList<TNode>();
                for (int n = cur; n != -1; n = cameFrom[n / h, n % h]) path.AddFirst(grid[n / h, n % h]);
                return path;
            }
            closed[cx, cy] = true;
            for (int d = 0; d < 4; d++)
            {
                int nx = cx + dx[d], ny = cy + dy[d];
                if (nx < 0 || ny < 0 || nx >= w || ny >= h || closed[nx, ny] || !grid[nx, ny].IsWalkable(context)) continue;
                if (g[cx, cy] + 1 >= g[nx, ny]) continue;
                if (g[nx, ny] == int.MaxValue) open.Add(nx * h + ny);
                g[nx, ny] = g[cx, cy] + 1;
                cameFrom[nx, ny] = cur;
            }
        }
        return null;
    }
}
