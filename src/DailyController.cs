/*
 * Runs the daily-challenge entry flow. Load disables the tagged menu buttons and starts a spinner.
 * CoGetServerTime then checks connectivity, fetches the server time and compares its local date
 * with the date saved under fixedDailyTime. On a new day StartDaily launches the game, but first
 * the UsernameMenuController asks for a name when no ID is stored; its confirmation calls back
 * into CoGetID to fetch and store one. On the same day DailyResultMenuController opens instead,
 * and every failure re-enables the buttons and opens DailyErrorController.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class DailyController : MonoBehaviour
{
    /// <summary>
    /// Parent for every menu this controller spawns; MainController also parents its settings and
    /// login menus here.
    /// </summary>
    public Transform mainAnchor;

    public GameObject UsernameMenuPrefab;
    public GameObject dailyResultMenuPrefab;
    public GameObject ErrorMenuPrefab;

    public OverlayController overlayController;


    /// <summary>
    /// Switches the colliders of all objects tagged button, which blocks or restores taps on them;
    /// every tagged object must carry a BoxCollider or the loop throws on it.
    /// </summary>
    void ToggleMainUIInteraction(bool active)
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = active;
        }
    }


    public void Load()
    {
        // The buttons stay disabled until a failure branch here, the failure branch of CoGetID, or
        // DailyResultMenuController.Close turns them back on.
        ToggleMainUIInteraction(false);
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
        Handheld.StartActivityIndicator();

        StartCoroutine(CoGetServerTime());
    }

    IEnumerator CoGetServerTime()
    {
        bool hasInternet = false;

        // Reachability only says a network is present, so a real request follows to prove the
        // connection works.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            hasInternet = false;
        }
        else
        {
            // A request to a public page serves as the probe; any error text from it counts as no
            // usable connection.
            string destination = Uri.EscapeUriString("http://www.google.com");
            WWW www = new WWW(destination);
            yield return www;

            try
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    hasInternet = false;
                }
                else
                {
                    hasInternet = true;
                }
            }
            catch
            {
                hasInternet = false;
            }
        }
        

        if(hasInternet)
        {
            string url = "http://melnorix.com/time.php";

            WWW timeRequest = new WWW(url);
            yield return timeRequest;

            // The server text must be 14 digits, day-month-year-hour-minute-second, around which
            // whitespace is ignored; anything else is shown as the server error.
            System.DateTime serverTime;
            if (timeRequest.error == null && !string.IsNullOrEmpty(timeRequest.text) && System.DateTime.TryParseExact(timeRequest.text.Trim(), "ddMMyyyyHHmmss", null, System.Globalization.DateTimeStyles.None, out serverTime))
            {
                // The parsed value has no time zone, so ToLocalTime treats it as UTC and the day
                // boundary then follows the device's time zone.
                System.DateTime localTime = serverTime.ToLocalTime();

                // An empty fixedDailyTime means no daily has been started yet, or an earlier
                // attempt was rolled back by CoGetID or by the username menu's Close.
                if (string.IsNullOrEmpty(ObscuredPrefs.GetString("fixedDailyTime")))
                {
                    // The day is claimed before playing, so reopening the mode later that day
                    // lands in the result menu.
                    ObscuredPrefs.SetString("fixedDailyTime", localTime.ToString());
                    ObscuredPrefs.Save();

                    // Without a stored ID the username menu takes over; its confirmation starts
                    // CoGetID, which ends in StartDaily or in an error.
                    if (string.IsNullOrEmpty(ObscuredPrefs.GetString("ID")))
                    {
                        StartCoroutine(CoLoadUsernameMenu());
                    }
                    else
                    {
                        StartDaily();
                    }
                }
                else
                {
                    // Only the calendar date is compared, so a stored evening time and a reading
                    // just after local midnight count as different days.
                    if(Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime")).Date != localTime.Date)
                    {
                        ObscuredPrefs.SetString("fixedDailyTime", localTime.ToString());
                        ObscuredPrefs.Save();

                        StartDaily();
                    }
                    else
                    {
                        // The same date means today's daily is used up, so the time left and the
                        // scores are shown instead; that menu re-enables the buttons when it
                        // closes.
                        Handheld.StopActivityIndicator();

                        DailyResultMenuController dailyResultMenu = Instantiate(dailyResultMenuPrefab).GetComponent<DailyResultMenuController>();
                        dailyResultMenu.transform.parent = mainAnchor;
                        // Spawned 3000 units above the anchor; the menu's own show animation
                        // slides it down.
                        dailyResultMenu.transform.localPosition = new Vector3(0, 3000, 0);

                        dailyResultMenu.Display(localTime);
                    }
                }
            }
            else
            {
                ToggleMainUIInteraction(true);
                DisplayError(DailyErrorController.DailyErrorType.servererror);
            }
        }
        else
        {
            ToggleMainUIInteraction(true);
            DisplayError(DailyErrorController.DailyErrorType.nointernet);
        }

    }

    /// <summary>
    /// Stops the spinner and spawns an error menu whose text is picked by the error type; the
    /// callers in this class re-enable the buttons first.
    /// </summary>
    public void DisplayError(DailyErrorController.DailyErrorType type)
    {
        Handheld.StopActivityIndicator();

        DailyErrorController dailyErrorMenu = Instantiate(ErrorMenuPrefab).GetComponent<DailyErrorController>();
        dailyErrorMenu.transform.parent = mainAnchor;
        dailyErrorMenu.transform.localPosition = new Vector3(0, 3000, 0);

        dailyErrorMenu.Display(type);
    }

    /// <summary>
    /// Records the daily mode and sets dailyDone before the outro starts, then leaves for
    /// GameScene.
    /// </summary>
    public void StartDaily()
    {
        Handheld.StopActivityIndicator();

        ObscuredPrefs.SetString("gameMode", "daily");
        ObscuredPrefs.SetBool("dailyDone", true);
        ObscuredPrefs.Save();

        StartCoroutine(CoStartDaily());
    }
    
    IEnumerator CoStartDaily()
    {
        // Found by object name, which MainController.Start sets, so renaming either side breaks
        // this lookup.
        StartAnimationController _startAnimationController = GameObject.Find("MainController").GetComponent<MainController>().startAnimationController;
        _startAnimationController.StartCoroutine(_startAnimationController.CoDisplayOutro());

        // Two seconds matches the slider tweens of the outro, the same total wait
        // MainController.CoChangeScene uses for GameScene.
        yield return new WaitForSeconds(2f);
        LoadManager.LoadScene("GameScene");
    }

    /// <summary>
    /// Stops the spinner so the player can type, and hands this controller to the menu so its OK
    /// button can start CoGetID.
    /// </summary>
    IEnumerator CoLoadUsernameMenu()
    {

        Handheld.StopActivityIndicator();

        UsernameMenuController usernameMenu = Instantiate(UsernameMenuPrefab).GetComponent<UsernameMenuController>();
        usernameMenu.transform.parent = mainAnchor;
        usernameMenu.transform.localPosition = new Vector3(0, 3000, 0);

        usernameMenu.usernameInputDone = false;
        usernameMenu.dailyController = this;
        usernameMenu.Setup();

        yield return null;
    }

    /// <summary>
    /// Fetches a new ID, strips all whitespace from the reply (a trailing newline, for example),
    /// stores it and starts the daily.
    /// </summary>
    public IEnumerator CoGetID()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
        Handheld.StartActivityIndicator();

        string url = "http://melnorix.com/Matchagon/Daily/getID.php";
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null)
        {
            string result = www.text;
            string processedString = Regex.Replace(result, @"\s+", "");

            ObscuredPrefs.SetString("ID", processedString);
            ObscuredPrefs.Save();

            StartDaily();
        }
        else
        {
            // Clearing fixedDailyTime undoes the day claim made in CoGetServerTime, so the next
            // try is treated as a first run again.
            ObscuredPrefs.SetString("fixedDailyTime", string.Empty);
            ObscuredPrefs.Save();

            ToggleMainUIInteraction(true);
            DisplayError(DailyErrorController.DailyErrorType.servererror);
        }
    }

}
