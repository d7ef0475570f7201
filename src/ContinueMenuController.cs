/*
 * Shows a menu offering to continue a saved game. On Awake it wires its two buttons by SendMessage
 * method name and slides in. Either button slides it out and then loads a scene: Close deletes the
 * saved game state and goes to MainScene, while Load keeps the state and goes to GameScene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ContinueMenuController : MonoBehaviour {

	public tk2dUIItem closeButton;
	public tk2dUIItem okButton;
	public tk2dTextMesh descText;

	public GameObject MenuParticlePrefab;
	
	void Awake () {
		okButton.sendMessageTarget = gameObject;
		okButton.SendMessageOnClickMethodName = "Load";

		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";
		
		descText.SetText(LanguageManager.GetText("continue.desc"));
		StartCoroutine(CoToggleMenu(true));
	}
	
	void Close(){
		StartCoroutine(CoToggleMenu(false, true));
	}
	
	void Load(){
		StartCoroutine(CoToggleMenu(false, false));
	}
	
	IEnumerator CoToggleMenu (bool display, bool close = false) {
		if(display){
			AudioController.Play("menuAppear");
			transform.DOLocalMove(new Vector3(0,0,0), 0.3f, false).SetEase(Ease.InQuad);
			yield return new WaitForSeconds(0.3f);
			// The particle is added only after the 0.3 s slide-in has had time to finish, and it
			// is parented to the menu so it moves with it.
			SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			menuParticle.transform.parent = transform;
			menuParticle.transform.localPosition = Vector3.zero;
			menuParticle.UpdateOrder(101);
		}else{
			transform.DOLocalMove(new Vector3(0,2000,0), 0.4f, false).SetEase(Ease.OutBack);
			// Waits 0.5 s, a little longer than the 0.4 s tween, so the menu is off-screen before
			// the scene changes.
			yield return new WaitForSeconds(0.5f);
			if (close) {
				SaveStateManager.Instance.DeleteGameState();
				LoadManager.LoadScene("MainScene");
			} else {			
				LoadManager.LoadScene("GameScene");
			}
		}
	}
}
