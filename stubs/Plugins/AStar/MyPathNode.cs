// Stand-in for the grid node of the SettlersEngine-style A* used by AI.cs.
public interface IPathNode<TContext>
{
    bool IsWalkable(TContext context);
}

public class MyPathNode : IPathNode<object>
{
    public int X { get; set; }
    public int Y { get; set; }
    public bool IsWall { get; set; }

    public bool IsWalkable(object unused)
    {
        return !IsWall;
    }
}
