/*
 * Drives the title menu. Start names its object, wires every button to a method of this class by
 * name, sets localized labels, starts the menu music and fades out the overlay. The normal, expert
 * and odysee buttons store a gameMode and go through CoChangeScene to GameScene, while Trophy goes
 * to TrophyScene. Daily hands off to DailyController, settings and login open menus, and unlock
 * and restore call PurchaseManager.
 */
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

public class MainController : MonoBehaviour
{
    public tk2dUIItem normalButton;
    public tk2dUIItem expertButton;
    public tk2dUIItem dailyButton;
    public tk2dUIItem odyseeButton;
    public tk2dUIItem trophyButton;
    public tk2dUIItem unlockButton;
    public tk2dUIItem restoreButton;
    public tk2dUIItem androidLogin;
    public tk2dUIItem settingsButton;

    public tk2dTextMesh normalButtonText;
    public tk2dTextMesh expertButtonText;
    public tk2dTextMesh dailyButtonText;
    public tk2dTextMesh odyseeButtonText;
    public tk2dTextMesh trophyButtonText;
    public tk2dTextMesh unlockButtonText;
    public tk2dTextMesh restoreButtonText;

    /// <summary>
    /// Also supplies mainAnchor, the parent for the settings and login menus.
    /// </summary>
    public DailyController dailyController;
    public OverlayController overlayController;
    /// <summary>
    /// Shared with DailyController, which reaches it through this component.
    /// </summary>
    public StartAnimationController startAnimationController;

    /// <summary>
    /// Set by each scene-changing handler just before CoChangeScene reads it.
    /// </summary>
    public string sceneToLoad;

    public tk2dCamera cam;

    public GameObject UnlockMenuPrefab;
    public GameObject LoginMenuPrefab;
    public GameObject SettingsMenuPrefab;

    void Start ()
    {
        // DailyController.CoStartDaily finds this object by this exact name.
        this.name = "MainController";

        // Buttons call their handlers by name string, so renaming a handler disconnects its button
        // without an error; this is also why the handlers can stay private.
        normalButton.sendMessageTarget = this.gameObject;
        normalButton.SendMessageOnClickMethodName = "Normal";
        expertButton.sendMessageTarget = this.gameObject;
        expertButton.SendMessageOnClickMethodName = "Expert";
        dailyButton.sendMessageTarget = this.gameObject;
        dailyButton.SendMessageOnClickMethodName = "Daily";
        odyseeButton.sendMessageTarget = this.gameObject;
        odyseeButton.SendMessageOnClickMethodName = "Odysee";
        trophyButton.sendMessageTarget = this.gameObject;
        trophyButton.SendMessageOnClickMethodName = "Trophy";
        unlockButton.sendMessageTarget = this.gameObject;
        unlockButton.SendMessageOnClickMethodName = "Unlock";
        restoreButton.sendMessageTarget = this.gameObject;
        restoreButton.SendMessageOnClickMethodName = "Restore";
        settingsButton.sendMessageTarget = this.gameObject;
        settingsButton.SendMessageOnClickMethodName = "Settings";
        androidLogin.sendMessageTarget = this.gameObject;
        androidLogin.SendMessageOnClickMethodName = "OpenLoginMenu";

        normalButtonText.SetText(LanguageManager.GetText("button.normal"));
        expertButtonText.SetText(LanguageManager.GetText("button.expert"));
        dailyButtonText.SetText(LanguageManager.GetText("button.daily"));
        odyseeButtonText.SetText(LanguageManager.GetText("button.odysee"));
        restoreButtonText.SetText(LanguageManager.GetText("button.restore"));

        restoreButton.gameObject.SetActive(false);
        unlockButton.gameObject.SetActive(false);
        restoreButton.gameObject.SetActive(false);

        // Music that is already playing is not restarted; FadeIn is applied only when Play returns
        // an object.
        if (!AudioController.IsPlaying("menuMusic"))
        {

            AudioObject menuMusic = AudioController.Play("menuMusic");
            if (menuMusic != null)
            {
                menuMusic.FadeIn(1f);
            }

        }
        
        // Tracks from the game and result screens are stopped on arrival.
        AudioController.Stop("desertAmbient");
        AudioController.Stop("gameMusic");
        AudioController.Stop("resultMusic");

        // Fades away the overlay using the same 99 and color that CoChangeScene passes when it
        // covers the screen on leaving.
        StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));
    }

    void Normal()
    {
        UIUtility.ToggleButtons(false);

        // gameMode is saved before the scene change begins.
        ObscuredPrefs.SetString("gameMode", "normal");
        ObscuredPrefs.Save();

        sceneToLoad = "GameScene";
        StartCoroutine(CoChangeScene());
    }

    void Settings()
    {
        UIUtility.ToggleButtons(false);

        SettingsMenuController settingsMenu = Instantiate(SettingsMenuPrefab).GetComponent<SettingsMenuController>();
        // Parented under DailyController's anchor, 1500 units above it, before Display is called.
        settingsMenu.transform.parent = dailyController.mainAnchor;
        settingsMenu.transform.localPosition = new Vector3(0, 1500, 0);

        settingsMenu.Display();
    }

    /// <summary>
    /// GameScene waits 2 s in total, 1 s after the outro and then 1 s more, matching the 2 s slider
    /// tweens; other scenes cover the screen with the overlay and wait 1 s.
    /// </summary>
    public IEnumerator CoChangeScene()
    {
        if (sceneToLoad == "GameScene")
        {
            startAnimationController.StartCoroutine(startAnimationController.CoDisplayOutro());
            yield return new WaitForSeconds(1f);
        }
        else
        {
            overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
        }

        yield return new WaitForSeconds(1f);

        LoadManager.LoadScene(sceneToLoad);
    }

    void Expert()
	{
        UIUtility.ToggleButtons(false);

        ObscuredPrefs.SetString("gameMode", "expert");
        ObscuredPrefs.Save();

        sceneToLoad = "GameScene";
        StartCoroutine(CoChangeScene());
    }

    void Daily()
    {
        UIUtility.ToggleButtons(false);
        // Any scene change comes later from DailyController, after its server checks.
        dailyController.Load();
    }

    void Odysee()
    {
        UIUtility.ToggleButtons(false);

        ObscuredPrefs.SetString("gameMode", "odysee");
        ObscuredPrefs.Save();

        sceneToLoad = "GameScene";
        StartCoroutine(CoChangeScene());
    }

    void Trophy()
    {
        // Takes the overlay branch of CoChangeScene.
        sceneToLoad = "TrophyScene";
        StartCoroutine(CoChangeScene());
    }

    void Unlock()
    {
        UIUtility.ToggleButtons(false);

        // Purchase and restore go through PurchaseManager's shared instance.
        PurchaseManager.Instance.Unlock();
    }

    void Restore()
    {
        UIUtility.ToggleButtons(false);

        PurchaseManager.Instance.Restore();
    }

    void OpenLoginMenu()
	{
        UIUtility.ToggleButtons(false);

        LoginMenuController loginMenu = Instantiate(LoginMenuPrefab).GetComponent<LoginMenuController>();
        loginMenu.transform.parent = dailyController.mainAnchor;
        loginMenu.transform.localPosition = new Vector3(0, 1500, 0);
        loginMenu.Display();
    }
}
