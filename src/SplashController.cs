/*
 * Runs the splash scene. It sets the frame rate, loads the language file that matches the system
 * language, applies one-time preference migrations and the saved audio settings, then shows two
 * logos and picks the next scene. First-time players go straight into the tutorial. Returning
 * players with a saved game state get the continue menu, and everyone else goes to the main scene.
 * All of these settings live in ObscuredPrefs.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Holoville.HOTween;

public class SplashController : MonoBehaviour {

	public GameObject MediationManagerPrefab;
	public GameObject PurchaseManagerPrefab;

	public tk2dSprite wsong;
	public tk2dTextMesh cb;
	public tk2dTextMesh tinyText;

	public GameObject ContinuePrefab;
	public Transform Anchor;
	// Use this for initialization
	void Start () {

		Application.targetFrameRate = 60;

		// Only English and German are matched here; every other system language falls back to
		// English.
		switch (Application.systemLanguage.ToString ()) {
		case "English":
			LanguageManager.LoadLanguageFile (Language.English);
			break;
		case "German":
			LanguageManager.LoadLanguageFile (Language.German);
			break;
		default:
			LanguageManager.LoadLanguageFile (Language.English);
			break;

		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("currentVersion", "1.0.3");

		// 1.0
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("1.0Done")) {
			// Each migration block runs once: its Done flag is set and saved together with its
			// changes, so later launches skip it. This first block stores the defaults of sound
			// and music on, locked, and an ad counter of zero.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("1.0Done", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("sound", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("music", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("isUnlocked", false);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("AdCounter", 0);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}

		// 1.0.1
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("1.0.1Done")) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("1.0.1Done", true);
			// Setting gameState to "empty" discards any saved game, so the continue menu is not
			// offered after this migration runs.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameState", "empty");
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}

		// 1.0.2
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("1.0.2Done")) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("1.0.2Done", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameState", "empty");
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
		
		// 1.0.3
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("1.0.3Done")) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("1.0.3Done", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameState", "empty");
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
	

		// Enabled categories play at half volume and disabled ones at zero.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool ("sound")) {
			AudioController.SetCategoryVolume("Sound", 0.5f);	
		} else {
			AudioController.SetCategoryVolume("Sound", 0f);
		}
		
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool ("music")) {
			AudioController.SetCategoryVolume("Music", 0.5f);
		} else {
			AudioController.SetCategoryVolume("Music", 0f);
		}

		// showIntro is set to true on every launch, whatever its earlier value.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool ("showIntro", true);
		StartCoroutine(CoDisplaySplashScreens());
	}

	IEnumerator CoDisplaySplashScreens () {
		// The two logos are each faded in, held and faded out, about 2.6 seconds in total before
		// the scene choice.
		yield return new WaitForSeconds(0.2f);
		
		HOTween.To(wsong, 0.3f,"color", new Color(wsong.color.r,wsong.color.g,wsong.color.b,1f), false, EaseType.EaseOutSine, 0);
		yield return new WaitForSeconds(1.0f);
		HOTween.To(wsong, 0.2f,"color", new Color(wsong.color.r,wsong.color.g,wsong.color.b,0f), false, EaseType.EaseOutSine, 0);
		yield return new WaitForSeconds(0.2f); 
		HOTween.To(cb, 0.3f,"color", new Color(cb.color.r,cb.color.g,cb.color.b,1f), false, EaseType.EaseOutSine, 0);
		yield return new WaitForSeconds(1.0f);
		HOTween.To(cb, 0.2f,"color", new Color(cb.color.r,cb.color.g,cb.color.b,0f), false, EaseType.EaseOutSine, 0);
		
		yield return new WaitForSeconds(0.2f);
		// When the tutorial has been done, a gameState other than "empty" means a saved game
		// exists.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool ("tutorialDone")) {

			if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameState") != "empty"){
			
				// The menu starts 1500 units above the anchor, and its own Awake tweens it down to
				// local zero.
				ContinueMenuController c = Instantiate(ContinuePrefab).GetComponent<ContinueMenuController>();
				c.transform.parent = Anchor;
				c.transform.localPosition = new Vector3(0,1500,0);
			}else{
				LoadManager.LoadScene ("MainScene");
			}		
		} else {
			// The tutorial flag is saved before GameScene loads, so this branch is taken only
			// once.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("tutorialDone", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameMode", "tutorial");
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();		
			LoadManager.LoadScene ("GameScene");
		}
	}
}
