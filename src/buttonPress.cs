/*
 * Gives a button a pressed look on mouse down and restores it when the left mouse button is
 * released. With spriteChange set, it swaps to a pressed sprite, makes it 30 shorter, and moves
 * the button and each child down 13, optionally spawning particles sized to the button. Otherwise
 * it tweens the button down 10 units and to 98% scale. On release the same amounts are undone, so
 * the press and release offsets must stay equal.
 */
using UnityEngine;
using DG.Tweening;

public class buttonPress : MonoBehaviour {

	bool mouseDown = false;
	float originalY;
	public bool spriteChange = false;
	public bool buttonSound = true;
	public bool showButtonParticles = true;
	public tk2dSlicedSprite buttonSprite;

	public ParticleSystem buttonParticles;
	public GameObject buttonParticlesPrefab;

	// Use this for initialization
	void Start () {
		// The tween path returns to this stored rest height rather than adding the 10 units back.
		originalY = transform.localPosition.y;
	}
	
	void OnMouseDown () {
		mouseDown = true;
		if(buttonSound){		
			AudioController.Play("buttonSound");
		}
		if(spriteChange){
			// SetParticleSize
			if(showButtonParticles){
				buttonParticles = Instantiate(buttonParticlesPrefab).GetComponent<ParticleSystem>();
				buttonParticles.transform.position = transform.position;
				// Bounds extents are half-sizes, so doubling them gives the full world width and
				// height the particle shape should cover.
				Vector3 sizeVector = new Vector3((GetComponent<Renderer>().bounds.extents.x*2), (GetComponent<Renderer>().bounds.extents.y*2), 0); 
				ParticleSystem.ShapeModule shape = buttonParticles.shape;
				shape.scale = sizeVector;
				// The particles are drawn five sorting orders above the button sprite.
				buttonParticles.GetComponent<SortingLayerExposed>().UpdateOrder(buttonSprite.SortingOrder + 5);
			}

			buttonSprite.SetSprite("buttonPressed");
			buttonSprite.dimensions = new Vector2(buttonSprite.dimensions.x, buttonSprite.dimensions.y - 30);
			transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y - 13,transform.localPosition.z);

			// Children get a further 13 units down in local space on top of the move they inherit
			// from the parent.
			foreach (Transform child in transform) { 
				child.transform.localPosition = new Vector3(child.transform.localPosition.x,child.transform.localPosition.y - 13, child.transform.localPosition.z); 
			}
			gameObject.transform.DOShakeScale(0.3f, 0.1f, 5, 5, true);
		}else{
			
			gameObject.transform.DOLocalMove( new Vector3(transform.localPosition.x,transform.localPosition.y - 10,transform.localPosition.z), 0.2f, false).SetEase(Ease.OutSine);
			gameObject.transform.DOScale( new Vector3(0.98f,0.98f,0.98f), 0.2f).SetEase(Ease.OutSine);
		}
	}
	
	void Update () {
		if(mouseDown){
			// Release is read from Input rather than from a mouse-up event on the collider, so
			// releasing off the button still restores it.
			if(Input.GetMouseButtonUp(0)){
				mouseDown = false;
				if(spriteChange){
					buttonSprite.SetSprite("buttonUp");
					// This reverses the press exactly; for example, a height of 200 becomes 170 on
					// press and 200 again on release.
					buttonSprite.dimensions = new Vector2(buttonSprite.dimensions.x, buttonSprite.dimensions.y + 30);
					transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y + 13,transform.localPosition.z);
					foreach (Transform child in transform) { 
						child.transform.localPosition = new Vector3(child.transform.localPosition.x,child.transform.localPosition.y + 13, child.transform.localPosition.z); 
					}
				}else{
					gameObject.transform.DOLocalMove( new Vector3(transform.localPosition.x,originalY,transform.localPosition.z), 0.3f, false).SetEase(Ease.OutBack);
					gameObject.transform.DOScale( new Vector3(1f,1f,1f), 0.3f).SetEase(Ease.OutSine);
				}
			}
		} 
	}
}
