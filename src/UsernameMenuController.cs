/*
 * Asks for a username before the first daily. DailyController spawns it and calls Setup, which
 * slides it in; Start wires the input and buttons afterwards. Confirming strips the name, saves it
 * and starts DailyController.CoGetID. Closing clears fixedDailyTime and calls
 * UIUtility.ToggleButtons(true).
 */
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using DG.Tweening;

using Holoville.HOTween;

using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class UsernameMenuController : MonoBehaviour
{
    private string usernameInput;
    public tk2dUITextInput textInput;
    public tk2dUIItem okButton;
    public tk2dUIItem closeButton;

    public tk2dTextMesh descText;

    /// <summary>
    /// Set false by DailyController on spawn and true once a name is accepted.
    /// </summary>
    public bool usernameInputDone;

    public GameObject MenuParticlePrefab;

    public DailyController dailyController;

    /// <summary>
    /// Runs after Setup, since Setup is called in the same frame as Instantiate.
    /// </summary>
    void Start ()
    {
        textInput.SendMessageTarget = this.gameObject;
        textInput.SendMessageOnTextChangeMethodName = "UpdateInputText";

        okButton.sendMessageTarget = this.gameObject;
        okButton.SendMessageOnClickMethodName = "SaveUserName";

        closeButton.sendMessageTarget = this.gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        descText.SetText(LanguageManager.GetText("daily.username.desc"));
    }

    void Close()
    {
        // Clears the day claim so the daily is not counted as used when no name was entered.
        ObscuredPrefs.SetString("fixedDailyTime", string.Empty);
        ObscuredPrefs.Save();

        StartCoroutine(CoToggleMenu(false, true));
    }

    public void Setup()
    {
        StartCoroutine(CoToggleMenu(true));
    }
    
    void UpdateInputText()
    {
        usernameInput = textInput.Text;
    }

    void SaveUserName()
    {
        usernameInput = textInput.Text;

        // An empty field does nothing and leaves the menu open.
        if(!string.IsNullOrEmpty(usernameInput))
        {
            // Whitespace is removed, then every non-alphanumeric run: Jo hn_99! becomes John99.
            string processString = Regex.Replace(usernameInput, @"\s+", "");
            processString = Regex.Replace(processString, "[^0-9a-zA-Z]+", "");

            ObscuredPrefs.SetString("username", processString);
            ObscuredPrefs.Save();

            usernameInputDone = true;

            // Runs on DailyController, so the request survives this menu being destroyed by the
            // hide below.
            dailyController.StartCoroutine(dailyController.CoGetID());

            // Closed without the close flag, so the buttons stay off; CoGetID ends either in the
            // game start or in an error path that re-enables them.
            StartCoroutine(CoToggleMenu(false));
        }
    }

    IEnumerator CoToggleMenu(bool display, bool close = false)
    {

        if (display)
        {
            AudioController.Play("menuAppear");

            // Moves to half the screen height, without the tall-screen offset the other menus add.
            transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), 0), 0.3f, false).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.3f);

            SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = this.transform;
            menuParticle.transform.localPosition = Vector3.zero;
            menuParticle.UpdateOrder(101);
        }
        else
        {
            transform.DOLocalMove(new Vector3(0, 2000, 0), 0.4f, false).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(0.5f);

            if (close)
            {
                UIUtility.ToggleButtons(true);
            }

            Destroy(gameObject);
        }
    }
}
