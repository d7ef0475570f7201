using UnityEngine;

// Hands out ever higher sorting orders: each board row takes one (rows lower on the screen draw
// over the rows above), and particles, floaters, bubbles and menus take one to draw over all of
// them. A row uses up to 6 orders above its base, so the orders are 10 apart.
public class LayerManager : MonoBehaviour {

	const int layerStep = 10;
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
