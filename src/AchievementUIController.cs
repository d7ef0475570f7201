/*
 * Sets the achievement panel's sorting order, keeping its text one step above the background.
 */
using UnityEngine;

public class AchievementUIController : MonoBehaviour
{
	public tk2dSlicedSprite bg;
	public tk2dTextMesh text;

	public void MoveToLayer (int layer)
	{
		bg.SortingOrder = layer;
		text.SortingOrder = layer + 1;
	}
}
