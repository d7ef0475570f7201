/*
 * Runs the settings panel: help, tutorial, sound and music buttons plus close. Awake renames the
 * object, wires each button to a handler by method name and sets the labels from the saved sound
 * and music prefs. The two toggles flip their pref, set the category volume to 0.5 or 0, relabel
 * the button from the pref they just wrote, and save. Help and Tutorial store a target scene in a
 * field, then CoChangeScene fades an overlay in and loads that scene one second later.
 * CoToggleMenu slides the panel in or out; on the way out it re-enables the UI buttons and
 * destroys the panel.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class SettingsMenuController : MonoBehaviour
{
    public tk2dUIItem closeButton;
    public tk2dUIItem helpButton;
    public tk2dTextMesh helpButtonText;
    public tk2dUIItem tutorialButton;
    public tk2dTextMesh tutorialButtonText;
    public tk2dUIItem soundButton;
    public tk2dTextMesh soundButtonText;
    public tk2dUIItem musicButton;
    public tk2dTextMesh musicButtonText;

    public GameObject MenuParticlePrefab;
    public OverlayController overlayController;

    /// <summary>
    /// Set by Help or Tutorial just before CoChangeScene starts, which reads it after its one
    /// second wait.
    /// </summary>
    private string sceneToLoad = string.Empty;

    void Awake()
    {
        // The object is renamed whatever the instance was called, so lookups by the name
        // "SettingsMenu" find it.
        name = "SettingsMenu";

        helpButton.sendMessageTarget = gameObject;
        helpButton.SendMessageOnClickMethodName = "Help";

        tutorialButton.sendMessageTarget = gameObject;
        tutorialButton.SendMessageOnClickMethodName = "Tutorial";

        soundButton.sendMessageTarget = gameObject;
        soundButton.SendMessageOnClickMethodName = "ToggleSound";

        musicButton.sendMessageTarget = gameObject;
        musicButton.SendMessageOnClickMethodName = "ToggleMusic";

        // As with the other buttons, "Close" must match the private method's name, because tk2d
        // calls it through SendMessage.
        closeButton.sendMessageTarget = gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        helpButtonText.SetText(LanguageManager.GetText("button.help"));
        tutorialButtonText.SetText(LanguageManager.GetText("button.tutorial"));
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
        StartCoroutine(CoToggleMenu(true));
    }

    private void Close()
    {
        StartCoroutine(CoToggleMenu(false));
    }

    private void Help()
    {
        sceneToLoad = "HelpScene";

        StartCoroutine(CoChangeScene());
    }

    private void Tutorial()
    {
        sceneToLoad = "GameScene";
        // The game mode is written to prefs before GameScene is loaded.
        ObscuredPrefs.SetString("gameMode", "tutorial");

        StartCoroutine(CoChangeScene());
    }

    private void ToggleSound()
    {
        // On turns the volume to 0.5 and off turns it to 0.
        if (ObscuredPrefs.GetBool("sound"))
        {
            ObscuredPrefs.SetBool("sound", false);
            AudioController.SetCategoryVolume("Sound", 0f);
        }
        else
        {
            ObscuredPrefs.SetBool("sound", true);
            AudioController.SetCategoryVolume("Sound", 0.5f);
        }

        // The label is read back from the pref just written, so it always shows the new state.
        if (ObscuredPrefs.GetBool("sound"))
        {
            soundButtonText.SetText(LanguageManager.GetText("button.sound.on"));
        }
        else
        {
            soundButtonText.SetText(LanguageManager.GetText("button.sound.off"));
        }

        // Save writes the change to storage; SetBool alone does not.
        ObscuredPrefs.Save();
    }

    private void ToggleMusic()
    {
        if (ObscuredPrefs.GetBool("music"))
        {
            ObscuredPrefs.SetBool("music", false);
            AudioController.SetCategoryVolume("Music", 0f);
            // Unlike sound, music also stops or starts the "menuMusic" track, so muting takes
            // effect at once.
            AudioController.Stop("menuMusic");
        }
        else
        {
            ObscuredPrefs.SetBool("music", true);
            AudioController.SetCategoryVolume("Music", 0.5f);
            AudioController.Play("menuMusic");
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

    public IEnumerator CoToggleMenu(bool display)
    {
        if (display)
        {
            AudioController.Play("menuAppear");

            float offset = 0f;
            // On screens with a ratio of 2 or more, the offset is added to the height before
            // halving. For example, a height of 1000 and an offset of 100 give a target y of -550,
            // where a narrower screen would give -500.
            if (UIUtility.GetScreenRatio() >= 2)
                offset = UIUtility.GetScreenOffset();

            transform.DOLocalMove(new Vector3(0f, -((UIUtility.GetScreenHeight() + offset) / 2f), 0f), 0.3f, false).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.3f);

            // The particle is created only after the 0.3 second slide-in, then parented at the
            // panel centre with sort order 101.
            SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = transform;
            menuParticle.transform.localPosition = Vector3.zero;
            menuParticle.UpdateOrder(101);
        }
        else
        {
            transform.DOLocalMove(new Vector3(0f, 2000f, 0f), 0.4f, false).SetEase(Ease.OutBack);

            // Waiting 0.5 seconds lets the 0.4 second slide-out finish before the buttons come
            // back and the panel is destroyed.
            yield return new WaitForSeconds(0.5f);

            UIUtility.ToggleButtons(true);
            Destroy(gameObject);
        }
    }

    private IEnumerator CoChangeScene()
    {
        // The overlay is drawn at order 99 in a dark colour during the one second wait before the
        // scene loads.
        overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));

        yield return new WaitForSeconds(1f);

        LoadManager.LoadScene(sceneToLoad);
    }
}
