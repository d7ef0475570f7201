/*
 * Shows the menu for a day whose daily is already played, with the time left until the next one
 * and the score table for the stored day. Display fills the text and starts CoToggle. Once the
 * slide-in ends, CoToggle starts CoDisplayDailyScores, which downloads the day's scores, parses
 * them as JSON and builds one row per entry. Close hides the list, slides the menu away,
 * re-enables the tagged buttons that DailyController disabled and destroys the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

using UnityEngine;
public class DailyResultMenuController : MonoBehaviour
{
    public tk2dTextMesh descText;
    public tk2dUIItem closeButton;

    /// <summary>
    /// Status line for the score list: loading, empty or failed, and cleared once rows exist.
    /// </summary>
    public tk2dTextMesh errorText;

    public tk2dUIScrollableArea scrollUI;
    public Transform content;
    public GameObject resultItemPrefab;

    public GameObject MenuParticlePrefab;

    

    public void Display(DateTime time)
    {
        this.name = "DailyResultMenu";

        closeButton.sendMessageTarget = this.gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        // Stays visible until CoDisplayDailyScores replaces it.
        errorText.SetText(LanguageManager.GetText("error.loading.highscores"));

        string desc = LanguageManager.GetText("error.done");
        desc += "\n";

        // Counts down to 23:59:59, not midnight: a local time of 22:00:00 leaves 1h 59m 59s. The
        // span stays under a day, so days are not shown.
        DateTime endOfDay = new DateTime(time.Year, time.Month, time.Day, 23, 59, 59);

        TimeSpan timeLeft = endOfDay - time;

        desc += timeLeft.Hours + "h " + timeLeft.Minutes + "m " + timeLeft.Seconds + "s";

        descText.SetText(desc);

        StartCoroutine(CoToggle(true));
    }

    IEnumerator CoDisplayDailyScores()
    {
        errorText.SetText(LanguageManager.GetText("error.loading"));

        // The day queried is the one stored by DailyController, not the time passed to Display.
        DateTime fixedDailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));

        string url = "http://www.melnorix.com/Hook/Daily/displayDailyScores.php?year=" + fixedDailyTime.Year + "&month=" + fixedDailyTime.Month + "&day=" + fixedDailyTime.Day;
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            Highscores hs = JsonConvert.DeserializeObject<Highscores>(www.text);

            if (hs != null)
            {
                // Rows start at y -100 and step 180 down, so entries sit at -100, -280, -460 and
                // so on, with x fixed at 640.
                int _px = 640;
                int _py = -100;

                for (int i = 0; i < hs.scores.Count; i++)
                {
                    ResultItemController _resultItem = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
                    _resultItem.transform.parent = content;
                    _resultItem.transform.localPosition = new Vector3(_px, _py, 12f);
                    // Each row receives the description text's sorting order.
                    _resultItem.MoveToLayer(descText.SortingOrder);

                    // Ranks follow the order of the reply, starting at 1.
                    _resultItem.rankText.SetText((i + 1).ToString() + ".");
                    _resultItem.playerText.SetText(hs.scores[i].playername);
                    _resultItem.scoreText.SetText(hs.scores[i].score.ToString());
                    _resultItem.depthText.SetText(hs.scores[i].depth.ToString());

                    _py -= 180;
                }

                if(hs.scores.Count > 0)
                {
                    // The scroll length is recalculated only when rows were added.
                    scrollUI.CalculateContentLength(20);
                    errorText.SetText(string.Empty);
                }
                else
                {
                    errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
                }
            }
            else
            {
                errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
            }
        }
        else
        {
            errorText.SetText(LanguageManager.GetText("error.highscores.load"));
        }
        // Reached on both the success and the failure path.
        www.Dispose();

        yield return null;
    }

    /// <summary>
    /// Called by name through the close button's message. Hiding the content first removes the rows
    /// before the slide-out.
    /// </summary>
    void Close()
    {
        content.gameObject.SetActive(false);

        StartCoroutine(CoToggle(false));
    }

    public IEnumerator CoToggle(bool display)
    {
        if (display)
        {
            AudioController.Play("menuAppear");

            float offset = 0f;
            if (UIUtility.GetScreenRatio() >= 2f)
            {
                offset = UIUtility.GetScreenOffset();
            }

            transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight() + offset) / 2), 0), 0.3f, false).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.3f);

            SortingLayerExposed menuParticle = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = this.transform;
            menuParticle.transform.localPosition = Vector3.zero;
            menuParticle.UpdateOrder(101);

            // Scores are requested only after the slide-in and the particle, so the list fills a
            // menu that is already in place.
            StartCoroutine(CoDisplayDailyScores());
        }
        else
        {
            transform.DOLocalMove(new Vector3(0, 3000, 0), 0.3f, false).SetEase(Ease.InOutSine);

            yield return new WaitForSeconds(0.4f);

            // Turns back on the buttons that DailyController.Load disabled for the same-day
            // branch.
            ToggleMainUIInteraction(true);

            Destroy(gameObject);
        }
    }
    private void ToggleMainUIInteraction(bool active)
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = active;
        }
    }
}
