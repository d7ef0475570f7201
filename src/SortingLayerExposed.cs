using UnityEngine;

// Puts the renderers of a particle (or any object) on a sorting order: order plus the given
// offset. Callers either set order and pass 0, or pass the whole order.
public class SortingLayerExposed : MonoBehaviour {

	public int order;

	public void UpdateOrder () {
		UpdateOrder(0);
	}

	public void UpdateOrder (int offset) {
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.sortingOrder = order + offset;
		}
	}
}
