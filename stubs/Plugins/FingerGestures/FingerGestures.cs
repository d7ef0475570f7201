// Stand-in for FingerGestures' static helpers: the swipe directions and the sector of a move vector.
using UnityEngine;

public static class FingerGestures
{
    public enum SwipeDirection { None, Right, Left, Up, Down }

    // Nearest of the four directions of a move vector; None for a move shorter than tolerance.
    public static SwipeDirection GetSwipeSector(Vector2 direction, float tolerance)
    {
        if (direction.magnitude <= tolerance) return SwipeDirection.None;
        if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
            return direction.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
        return direction.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
    }
}
