/*
 * Runs an in-game pause menu. Awake routes its four buttons to this object's own methods and sets
 * their labels from the stored sound and music flags. Display slides the menu in and sets
 * GameController's pause flag. Resume slides it out, clears the flag and returns the object to the
 * "Pool" pool. Quit deletes the saved game state, covers the screen and loads MainScene. The sound
 * and music toggles write ObscuredPrefs, change AudioController volumes and save.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Holoville.HOTween;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class PauseMenuController : MonoBehaviour
{
	public tk2dUIItem quitButton;
	public tk2dSlicedSprite quitButtonSprite;
	public tk2dTextMesh quitButtonText;
	public tk2dUIItem resumeButton;
	public tk2dSlicedSprite resumeButtonSprite;
	public tk2dTextMesh resumeButtonText;
	public tk2dUIItem soundButton;
	public tk2dSlicedSprite soundButtonSprite;
	public tk2dTextMesh soundButtonText;
	public tk2dUIItem musicButton;
	public tk2dSlicedSprite musicButtonSprite;
	public tk2dTextMesh musicButtonText;
	public tk2dSlicedSprite menu;
	public tk2dSprite deco0;
	public tk2dSprite deco1;
	public tk2dSprite deco2;
	public tk2dSlicedSprite overlay;
	public tk2dTiledSprite[] holderChains;

	void Awake()
	{		
		// The tk2d button calls a method by this string, so each name must match one of the
		// private methods below.
		quitButton.sendMessageTarget = gameObject;
		quitButton.SendMessageOnClickMethodName = "Quit";

		resumeButton.sendMessageTarget = gameObject;
		resumeButton.SendMessageOnClickMethodName = "Resume";

		soundButton.sendMessageTarget = gameObject;
		soundButton.SendMessageOnClickMethodName = "ToggleSound";

		musicButton.sendMessageTarget = gameObject;
		musicButton.SendMessageOnClickMethodName = "ToggleMusic";

		quitButtonText.SetText(LanguageManager.GetText("button.quit"));

		// Labels show the setting stored at startup. The toggles below rewrite them after every
		// change.
		if (ObscuredPrefs.GetBool("sound"))
		{
			soundButtonText.SetText(LanguageManager.GetText("button.sound.on"));
		}
		else
		{
			soundButtonText.SetText(LanguageManager.GetText("button.sound.off"));
		}
		if (ObscuredPrefs.GetBool("music"))
		{
			musicButtonText.SetText(LanguageManager.GetText("button.music.on"));			
		}
		else
		{
			musicButtonText.SetText(LanguageManager.GetText("button.music.off"));			
		}
	}
	public void Display()
	{
		name = "PauseMenu";
		StartCoroutine(ToggleMenu(true));		
	}
	void Quit()
	{		
		// The saved state is deleted before the fade, so quitting discards the current run.
		SaveStateManager.Instance.DeleteGameState();
		StartCoroutine(CoQuit());
	}
	IEnumerator CoQuit()
	{
		// The dark overlay goes 25 above the next highest layer, and the scene loads one second
		// later.
		GameController.Instance.overlayController.DisplayOverlay(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25, new Color32(16, 10, 8, 255));
		yield return new WaitForSeconds (1f);
		LoadManager.LoadScene("MainScene");
	}
	void Resume()
	{
		StartCoroutine(ToggleMenu(false));
	}
	void UpdateSortOrder()
	{
		// The menu goes 25 above the highest layer in use, with the overlay and chains under it
		// and buttons and texts over it. If the next highest layer is 40, the menu is 65, the
		// overlay 63, the chains 64, the button sprites and decorations 66, and the texts 67.
		menu.SortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25;
		overlay.SortingOrder = menu.SortingOrder - 2;
		foreach (tk2dTiledSprite chain in holderChains)
		{
			chain.SortingOrder = menu.SortingOrder - 1;
		}
		quitButtonSprite.SortingOrder = menu.SortingOrder + 1;
		quitButtonText.SortingOrder = menu.SortingOrder + 2;
		resumeButtonSprite.SortingOrder = menu.SortingOrder + 1;
		resumeButtonText.SortingOrder = menu.SortingOrder + 2;
		soundButtonSprite.SortingOrder = menu.SortingOrder + 1;
		soundButtonText.SortingOrder = menu.SortingOrder + 2;
		musicButtonSprite.SortingOrder = menu.SortingOrder + 1;
		musicButtonText.SortingOrder = menu.SortingOrder + 2;

		deco0.SortingOrder = menu.SortingOrder + 1;
		deco1.SortingOrder = menu.SortingOrder + 1;
		deco2.SortingOrder = menu.SortingOrder + 1;
	}
	public IEnumerator ToggleMenu(bool display)
	{
		if (display)
		{
			GameController.Instance.isPause = true;
			UpdateSortOrder();
			var offset = 0f;
			// On screens with a ratio of 2 or more, the extra offset pushes the target further
			// down.
			if (UIUtility.GetScreenRatio () >= 2) {
				offset = UIUtility.GetScreenOffset();
			}

			// Target y is minus half of height plus offset. A height of 1000 with no offset gives
			// -500, reached in 0.3 s.
			transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight() +offset) / 2 ), -3),0.3f).SetEase (Ease.InQuad);
			// The wait matches the tween length, so the shake and particles start when the menu
			// arrives.
			yield return new WaitForSeconds (0.3f);
			GameController.Instance.Shake(12f, 0.2f);
			var menuParticle = 
				PoolManager.Pools["Pool"].
					Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
			
			menuParticle.transform.parent = transform;
			menuParticle.transform.localPosition = Vector3.zero;
			// The particles are drawn 10 above the menu, over all of its parts.
			menuParticle.UpdateOrder(menu.SortingOrder + 10);

			// Fades the overlay to half alpha over one second and keeps its colour.
			HOTween.To(overlay,1,"color",new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.5f));
		}
		else
		{			
			// Closing runs in reverse: the overlay fades out first, then the menu slides off to y
			// 1600.
			HOTween.To(overlay,0.2f,"color",new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0));

			yield return new WaitForSeconds (0.2f);
			transform.DOLocalMove(new Vector3(0,1600,-3), 0.3f).SetEase (Ease.InOutSine);
			// The 0.35 s wait outlasts the 0.3 s slide, so the pause clears and the despawn
			// happens only after the menu has left.
			yield return new WaitForSeconds (0.35f);	
			GameController.Instance.isPause = false;
			PoolManager.Pools["Pool"].Despawn(transform,PoolManager.Pools["Pool"].transform);
		}
	}
	void ToggleSound()
	{
		// Flips the stored flag and sets the Sound volume to 0 or 0.5. The label is then read back
		// from the new value, and Save writes it to storage.
		if (ObscuredPrefs.GetBool("sound")) 
		{
			ObscuredPrefs.SetBool("sound", false);
			AudioController.SetCategoryVolume("Sound",0f);
		} 
		else 
		{
			ObscuredPrefs.SetBool("sound", true);
			AudioController.SetCategoryVolume("Sound",0.5f);
		}

		if (ObscuredPrefs.GetBool("sound"))
		{
			soundButtonText.SetText(LanguageManager.GetText("button.sound.on"));
		}
		else
		{
			soundButtonText.SetText(LanguageManager.GetText("button.sound.off"));
		}
		ObscuredPrefs.Save();
	}
	void ToggleMusic()
	{
		if (ObscuredPrefs.GetBool("music")) 
		{			
			ObscuredPrefs.SetBool("music", false);
			AudioController.SetCategoryVolume("Music",0f);			
			// Turning music off also stops both tracks, and turning it on starts them again.
			AudioController.Stop("desertAmbient");
			AudioController.Stop("gameMusic");
		} 
		else 
		{			
			ObscuredPrefs.SetBool("music", true);
			AudioController.SetCategoryVolume("Music",0.5f);
			AudioController.Play("desertAmbient");
			AudioController.Play("gameMusic");

		}

		if (ObscuredPrefs.GetBool("music")) 
		{
			musicButtonText.SetText(LanguageManager.GetText("button.music.on"));			
		}
		else
		{
			musicButtonText.SetText(LanguageManager.GetText("button.music.off"));			
		}
		ObscuredPrefs.Save();
	}
}
