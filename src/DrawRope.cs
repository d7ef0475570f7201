/*
 * While canDraw is set, each frame sets the rope sprite's width to the distance from this object
 * to the hook along the axis for dir, plus a fixed offset.
 */
using UnityEngine;

public class DrawRope : MonoBehaviour {
	public tk2dSlicedSprite rope;
	public tk2dSprite hook;
	public Unit hookUnit;
	public bool canDraw = false;
	public string dir;

	void Update () {
		if(canDraw){
			rope.SortingOrder = hook.SortingOrder + 1;

			float length = 0f;

			if(dir == "up" || dir == "down"){
				length =  hookUnit.transform.position.y - transform.position.y;
			}else{
				length =  hookUnit.transform.position.x - transform.position.x;
			}

			// For example, with dir "right", the hook at x 500 and this object at x 200, the width
			// is 300 + 120 = 420.
			if(dir=="right" || dir == "up"){
				length += 120f;
			}
			if(dir == "left"){
				length -= 120f;
			}

			if(dir == "down"){
				length -= 90f;
			}


			rope.dimensions = new Vector2(length  , rope.dimensions.y);
		}
	}

}
