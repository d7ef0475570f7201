/// <summary>
/// Plain holder of three settable integers, day, health and goal, with no range checks.
/// </summary>
public class OdyseeData {
    public int day {
        get;
        set;
    }
    public int health {
        get;
        set;
    }
    public int goal {
        get;
        set;
    }
}
