using UnityEngine;

// Hands out ever higher sorting orders: each board row takes one (rows lower on the screen draw
// over the rows above), and particles, bubbles and menus take one to draw over all of them. A row
// uses up to 6 orders above its base, so the orders are 8 apart; the ten rows stay under the
// floaters' fixed 99.
public class LayerManager : MonoBehaviour {

	const int layerStep = 8;
	int currentLayer = 0;

	public int GetNextHighestSortingLayer () {
		currentLayer += layerStep;
		return currentLayer;
	}

	// Called before a floor is built again.
	public void ResetSortingLayers () {
		currentLayer = 0;
	}
}
