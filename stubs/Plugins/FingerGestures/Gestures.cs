// Stand-in for FingerGestures' gesture events (TapGesture, DragGesture); the host fills them and sends OnTap/OnDrag.
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }
    public GameObject Selection { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
    public Vector2 DeltaMove { get; set; }
    public Vector2 TotalMove { get; set; }
}
