/*
 * Holds one leaderboard row's display parts and its data: ResultItemController stacks a row's
 * sprites and texts, Score carries one run's values, and Highscores keeps them in a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultItemController : MonoBehaviour {

	public tk2dTextMesh rankText;
	public tk2dTextMesh scoreText;
	public tk2dTextMesh playerText;
	public tk2dTextMesh depthText;
	public tk2dSlicedSprite bg;
	public tk2dSprite skullicon;
	public tk2dSprite depthIcon;

	public void MoveToLayer(int layer)
	{
		// The background goes two above the given layer and every text and icon three above, so
		// layer 10 gives background 12 and the rest 13.
		bg.SortingOrder = layer + 2;
		rankText.SortingOrder = layer + 3;
		scoreText.SortingOrder = layer + 3;
		playerText.SortingOrder = layer + 3;
		depthText.SortingOrder = layer + 3;
		skullicon.SortingOrder = layer + 3;
		depthIcon.SortingOrder = layer + 3;
	}

}

public class Score
{	
	public Score(int r,int d,int s,int c, string dt)
	{
		score = s;
		depth = d;		
		result = r;
		combinedScore = c;
		deathtype = dt;
	}
	public int result { get ; set; }
	public int depth { get ; set; }
	public int score { get ; set; }
	public int combinedScore { get ; set; }
	public string deathtype { get ; set; }
	public string playername { get; set;}
}
public class Highscores
{
	public List<Score> scores { get; set; }
}
