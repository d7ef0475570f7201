/*
 * Shows the end-of-run result panel. Setup receives win, depth, kill chain and death type, layers
 * and wires the buttons, and fills the result row. It then either merges the run into a locally
 * stored per-mode top-ten list or, in daily mode, uploads an encrypted score line and lists the
 * day's scores fetched from a server. CoToggle slides the panel in or out, and Retry, Quit and
 * Share are reached by button messages. Setup stores the run in the twitter fields that CoShare
 * later reads, and CoUploadDailyScore waits on the flags that CoCheckInternet sets.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using Newtonsoft.Json;
using PathologicalGames;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System;

using AndroidNative;
using CodeStage.AntiCheat.ObscuredTypes;
public class ResultMenuController : MonoBehaviour
{
  public tk2dSlicedSprite bg;
  public tk2dSlicedSprite highscoreBg;
  public tk2dUIItem closeButton;
  public tk2dTextMesh closeButtonText;
  public tk2dSlicedSprite closeBg;
  public tk2dUIItem retryButton;
  public tk2dTextMesh retryButtonText;
  public tk2dSlicedSprite retryBg;
  public tk2dUIItem shareButton;
  public tk2dTextMesh shareButtonText;
  public tk2dSlicedSprite shareBg;
  public tk2dTextMesh resultHeaderText;
  public tk2dTextMesh resultText;
  public tk2dSlicedSprite resultBg;
  public tk2dTextMesh errorText;
  public tk2dSprite deco0;
  public tk2dSprite deco1;
  public tk2dSprite deco2;
  public GameObject resultItemPrefab;
  public ResultItemController resultItem;
  public tk2dUIScrollableArea scrollUI;
  public Transform content;
  public SortingLayerExposed shareParticle;

  /// <summary>
  /// Loaded from or created for the current mode in Setup, then sorted, trimmed and saved back.
  /// </summary>
  Highscores highscores;

  /// <summary>
  /// Written by CoCheckInternet and polled by CoUploadDailyScore; the done flag must be reset to
  /// false before each check starts.
  /// </summary>
  bool internetCheckDone;
  bool hasInternet;

  private const string sKy = "YOUR_32_CHARACTER_ENCRYPTION_KEY"; // 32 Characters long string
  private const string sIV = "YOUR_32_CHARACTER_ENCRYPTION_IV_"; // 32 Characters long string

  /// <summary>
  /// Encrypts the ASCII text with 256-bit Rijndael in CBC mode and returns Base64. Key and IV
  /// strings are read as ASCII, so each must be exactly 32 characters to give a 32-byte key and an
  /// IV matching the 32-byte block. Zero padding fills the last block with zero bytes, so a 40-byte
  /// text becomes 64 bytes and the receiver has to strip trailing zeros; non-ASCII characters
  /// become question marks.
  /// </summary>
  private string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
  {

    var sToEncrypt = prm_text_to_encrypt;

    var myRijndael = new RijndaelManaged
    {
      Padding = PaddingMode.Zeros,
      Mode = CipherMode.CBC,
      KeySize = 256,
      BlockSize = 256
    };

    var key = Encoding.ASCII.GetBytes(prm_key);

    var IV = Encoding.ASCII.GetBytes(prm_iv);

    var encryptor = myRijndael.CreateEncryptor(key, IV);

    var msEncrypt = new MemoryStream();
    var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

    var toEncrypt = Encoding.ASCII.GetBytes(sToEncrypt);

    csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);

    // Writes the last padded block; calling ToArray before this would miss it.
    csEncrypt.FlushFinalBlock();

    var encrypted = msEncrypt.ToArray();
    csEncrypt.Dispose();
    encryptor.Dispose();
    myRijndael.Dispose();

    return (Convert.ToBase64String(encrypted));
  }

  /// <summary>
  /// Reached by name through the share button's SendMessage, set up in Setup.
  /// </summary>
  void Share()
  {
    StartCoroutine(CoShare());
  }

  /// <summary>
  /// Builds a sentence from the run stored by Setup, downloads a matching picture and opens the
  /// Android share intent with the picture when it loaded, or with text only otherwise.
  /// </summary>
  IEnumerator CoShare()
  {
    // A win names the mode's prize and a loss names the death and the depth; an unknown mode or
    // death type adds nothing here.
    string message = "I ";
    if (twitterWon)
    {
      switch (ObscuredPrefs.GetString("gameMode"))
      {
        case "normal":
          {
            message += "found the golden fleece";
          }
          break;
        case "expert":
          {
            message += "found the apple of discord";
          }
          break;
        case "daily":
          {
            message += "found the shield of zeus";
          }
          break;
      }
    }
    else
    {
      switch (twitterDeathType)
      {
        case Unit.DeathType.lava:
          {
            message += "drowned in lava";
          }
          break;
        case Unit.DeathType.bomb:
          {
            message += "exploded";
          }
          break;
        case Unit.DeathType.melee:
          {
            message += "was stabbed";
          }
          break;
        case Unit.DeathType.ranged:
          {
            message += "was pierced by an arrow";
          }
          break;
        case Unit.DeathType.spike:
          {
            message += "was impaled by a spike";
          }
          break;
      }
      message += " on depth " + twitterDepth;
    }
    if (ObscuredPrefs.GetString("gameMode") == "daily")
    {
      message += " in todays daily";
    }
    // twitterChain holds the maximum kill chain, not the combined score.
    message += " and scored " + twitterChain;
    message += " in www.enyo-game.com";

    // add image url to preview last gameplay
    string url = string.Empty;
    // Picks an image per win mode or death type; if none matches, url stays empty, the request
    // fails and the share falls back to text only.
    if (twitterWon)
    {
      switch (ObscuredPrefs.GetString("gameMode"))
      {
        case "normal":
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/winNormal.png";
          }
          break;
        case "expert":
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/winExpert.png";
          }
          break;
        case "daily":
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/winDaily.png";
          }
          break;
      }
    }
    else
    {
      switch (twitterDeathType)
      {
        case Unit.DeathType.lava:
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/deathLava.png";
          }
          break;
        case Unit.DeathType.bomb:
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/deathBomb.png";
          }
          break;
        case Unit.DeathType.melee:
          {
            // Range with two ints excludes the upper bound, so this picks variant 0 or 1.
            url = "http://www.melnorix.com/ENYO/TwitterShare/deathMelee" + UnityEngine.Random.Range(0, 2) + ".png";
          }
          break;
        case Unit.DeathType.ranged:
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/deathArrow.png";
          }
          break;
        case Unit.DeathType.spike:
          {
            url = "http://www.melnorix.com/ENYO/TwitterShare/deathSpike.png";
          }
          break;
      }
    }

    WWW www = new WWW(url);
    yield return www;

    // Subscribed only after the download, and the handler removes itself, so each share adds and
    // drops one handler.
    AndroidSocialGate.OnShareIntentCallback += OnShareIntentCallback;

    if (string.IsNullOrEmpty(www.error))
    {
      int h = www.texture.height;
      int w = www.texture.width;
      // An 8 by 8 texture is treated as a download that was not a real image, so only text is
      // shared.
      if (h == 8 && w == 8)
      {
        UnityEngine.Debug.Log("fall back image");
        AndroidSocialGate.StartShareIntent("ENYO", message, "twi");
      }
      else
      {
        AndroidSocialGate.StartShareIntent("ENYO", message, www.texture, "twi");
      }
    }
    else
    {
      UnityEngine.Debug.Log("no image loaded");
      AndroidSocialGate.StartShareIntent("ENYO", message, "twi");
    }
  }

  /// <summary>
  /// Only unsubscribes; the share result is ignored.
  /// </summary>
  void OnShareIntentCallback(bool isSuccess, string msg)
  {
    AndroidSocialGate.OnShareIntentCallback -= OnShareIntentCallback;
  }

  /// <summary>
  /// Counts one result screen per call and, once the count reaches 30 without a final answer, shows
  /// the rate popup; a remind answer resets the count, so the popup returns after another 30
  /// results.
  /// </summary>
  void CheckAppRated()
  {
    ObscuredPrefs.SetInt("rateCounter", ObscuredPrefs.GetInt("rateCounter") + 1);
    ObscuredPrefs.Save();

    if (!ObscuredPrefs.GetBool("hasRated") && ObscuredPrefs.GetInt("rateCounter") >= 30)
    {
      const string storeURL = "market://details?id=com.melnorix.enyo";

      AndroidRateUsPopUp ratePopUp = AndroidRateUsPopUp.Create(
          LanguageManager.GetText("game.rate.title"),
          LanguageManager.GetText("game.rate.message"),
          storeURL,
          LanguageManager.GetText("game.rate.rate"),
          LanguageManager.GetText("game.rate.remind"),
          LanguageManager.GetText("game.rate.decline"));
      ratePopUp.ActionComplete += onRatePopUpCloseAndroid;
    }
  }

  void onRatePopUpCloseAndroid(AndroidDialogResult result)
  {
    // Rated and declined both end the prompts by setting hasRated; remind restarts the count at
    // zero.
    switch (result)
    {
      case AndroidDialogResult.RATED:
        ObscuredPrefs.SetBool("hasRated", true);
        ObscuredPrefs.Save();
        break;
      case AndroidDialogResult.REMIND:
        ObscuredPrefs.SetInt("rateCounter", 0);
        ObscuredPrefs.Save();
        break;
      case AndroidDialogResult.DECLINED:
        ObscuredPrefs.SetBool("hasRated", true);
        ObscuredPrefs.Save();
        break;
    }
  }

  void Awake()
  {
  }

  /// <summary>
  /// Clears the saved game and the retry data, swaps the music back, starts the slide-out, which
  /// destroys this panel after 0.7 seconds of fading and sliding, and restarts the game.
  /// </summary>
  void Retry()
  {
    SaveStateManager.Instance.DeleteGameState();
    GameController.Instance.hasRetried = false;
    GameController.Instance.retryJson = "empty";
    AudioController.Play("gameMusic");
    AudioController.Stop("resultMusic");
    StartCoroutine(CoToggle(false));
    GameController.Instance.Restart();
  }

  /// <summary>
  /// Deletes the saved game first, then covers the screen and loads the main scene one second
  /// later.
  /// </summary>
  public void Quit()
  {
    SaveStateManager.Instance.DeleteGameState();
    StartCoroutine(CoQuit());
  }

  IEnumerator CoQuit()
  {
    // The overlay goes 65 above the highest sorting layer, while the panel's parts, placed by
    // Setup, reach at most 34 above it, so the overlay covers the panel.
    GameController.Instance.overlayController.DisplayOverlay(
        GameController.Instance.layerManager.GetNextHighestSortingLayer() + 65,
        new Color32(16, 10, 8, 255));
    yield return new WaitForSeconds(1f);

    LoadManager.LoadScene("MainScene");
  }

  [SerializeField]
  public tk2dSlicedSprite overlay;

  [SerializeField]
  public tk2dTiledSprite[] holderChains;

  /// <summary>
  /// Stacks every part relative to one base order. The +3 leaves room for the overlay (base+1) and
  /// the chains (base+2) below the background; buttons and decorations sit up to +5 above it and
  /// the share particle at +6 on top. With base 25, bg is 28 and the particle 34.
  /// </summary>
  void MoveToLayer(int layer)
  {
    layer += 3;
    foreach (var holderChain in holderChains)
    {
      holderChain.SortingOrder = layer - 1;
    }
    overlay.SortingOrder = layer - 2;
    bg.SortingOrder = layer;
    resultItem.MoveToLayer(layer);
    highscoreBg.SortingOrder = layer + 1;
    retryBg.SortingOrder = layer + 4;
    retryButtonText.SortingOrder = layer + 5;
    shareBg.SortingOrder = layer + 4;
    shareButtonText.SortingOrder = layer + 5;
    closeBg.SortingOrder = layer + 1;
    closeButtonText.SortingOrder = layer + 2;
    resultText.SortingOrder = layer + 1;
    resultHeaderText.SortingOrder = layer + 1;
    errorText.SortingOrder = layer + 2;
    deco0.SortingOrder = layer + 5;
    deco1.SortingOrder = layer + 5;
    deco2.SortingOrder = layer + 5;

    shareParticle.UpdateOrder(layer + 6);
  }

  /// <summary>
  /// Packs a run into one sortable number string: a result digit (1 loss, 2 win), the depth, then
  /// the chain padded to three digits. A win at depth 7 with chain 5 gives "2" + "7" + "005" =
  /// "27005"; chains of 1000 or more take four digits.
  /// </summary>
  string GetCombinedScore(bool win, int depth, int maxKillChain)
  {
    int result = 1;
    if (win)
    {
      result = 2;
    }
    string paddedChain = string.Empty;
    if (maxKillChain < 10)
    {
      paddedChain = "00" + maxKillChain;
    }
    else if (maxKillChain < 100)
    {
      paddedChain = "0" + maxKillChain;
    }
    else
    {
      paddedChain = maxKillChain.ToString();
    }
    return result.ToString() + depth.ToString() + paddedChain;
  }

  /// <summary>
  /// Copies of the run kept for CoShare, which runs later when the share button is pressed.
  /// </summary>
  bool twitterWon;
  int twitterDepth;
  int twitterChain;
  Unit.DeathType twitterDeathType;
  /// <summary>
  /// Called with the final result of a run; fills every text, saves or uploads the score, starts
  /// the slide-in and counts toward the rate prompt.
  /// </summary>
  public void Setup(bool win, int depth, int maxKillChain, Unit.DeathType deathType)
  {
    this.name = "ResultMenu";
    MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25);
    // The buttons call these methods by name through SendMessage, so renaming Quit, Retry or Share
    // breaks the buttons.
    closeButton.sendMessageTarget = this.gameObject;
    closeButton.SendMessageOnClickMethodName = "Quit";
    retryButton.sendMessageTarget = this.gameObject;
    retryButton.SendMessageOnClickMethodName = "Retry";
    retryButtonText.SetText(LanguageManager.GetText("button.retry"));

    //disable retry if its daily

    if (ObscuredPrefs.GetString("gameMode") == "daily")
    {
      // Daily runs cannot be retried, so retry is hidden and share moves to the horizontal center.
      retryButton.gameObject.SetActive(false);
      shareButton.transform.localPosition = new Vector3(0, shareButton.transform.localPosition.y, 0);
    }

    shareButton.sendMessageTarget = this.gameObject;
    shareButton.SendMessageOnClickMethodName = "Share";
    shareButtonText.SetText(LanguageManager.GetText("button.share"));

    twitterWon = win;
    twitterDepth = depth;
    twitterChain = maxKillChain;
    twitterDeathType = deathType;

    if (win)
    {
      resultHeaderText.SetText(LanguageManager.GetText("result.win"));
      // Text keys are built from the mode or death type name, so each mode and DeathType value
      // needs a matching entry in the language tables.
      resultText.SetText(LanguageManager.GetText("result.desc.win." + ObscuredPrefs.GetString("gameMode")));
      resultItem.playerText.SetText(LanguageManager.GetText("result.item.win." + ObscuredPrefs.GetString("gameMode")));

      // report achievements
      if (ObscuredPrefs.GetString("gameMode") == "normal")
      {
        HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeNormal);
      }

      if (ObscuredPrefs.GetString("gameMode") == "expert")
      {
        HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeExpert);
      }

      if (ObscuredPrefs.GetString("gameMode") == "daily")
      {
        HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeDaily);
      }
    }
    else
    {
      resultHeaderText.SetText(LanguageManager.GetText("result.lose"));
      resultText.SetText(LanguageManager.GetText("result.desc.lose." + deathType.ToString()));
      resultItem.playerText.SetText(LanguageManager.GetText("result.desc.lose." + deathType.ToString()));
    }

    // The top row shows this run without a rank.
    resultItem.rankText.gameObject.SetActive(false);
    resultItem.scoreText.SetText(maxKillChain.ToString());
    resultItem.depthText.SetText(depth.ToString());

    // Normal and expert keep a local list; daily goes to the server branch below.
    if (ObscuredPrefs.GetString("gameMode") != "daily")
    {
      // display highscores
      if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("highscores" + ObscuredPrefs.GetString("gameMode"))))
      {
        // Scores are stored as JSON under "highscores" plus the mode name, so each mode has its
        // own list.
        highscores = JsonConvert.DeserializeObject<Highscores>(ObscuredPrefs.GetString("highscores" + ObscuredPrefs.GetString("gameMode")));
        int result = 1;
        if (win)
        {
          result = 2;
        }

        highscores.scores.Add(new Score(result, depth, maxKillChain, int.Parse(GetCombinedScore(win, depth, maxKillChain)), deathType.ToString()));

        // Selection sort, highest combined score first: each pass takes the largest remaining
        // entry, the strict comparison keeping the earliest of equal scores, and removes it from
        // the working copy. Values from GetCombinedScore start with 1 or 2, so they beat the
        // starting 0.
        List<Score> unsortedScores = new List<Score>(highscores.scores);
        List<Score> sortedScores = new List<Score>();
        for (int i = 0; i < highscores.scores.Count; i++)
        {
          int highest = 0;
          int highestIndex = 0;
          for (int j = 0; j < unsortedScores.Count; j++)
          {
            if (highest < unsortedScores[j].combinedScore)
            {
              highest = unsortedScores[j].combinedScore;
              highestIndex = j;
            }
          }
          sortedScores.Add(unsortedScores[highestIndex]);
          unsortedScores.RemoveAt(highestIndex);
        }

        highscores.scores = new List<Score>(sortedScores);
        // A saved list holds at most ten and one score is added per run, so removing the eleventh
        // entry brings it back to ten.
        if (highscores.scores.Count > 10)
        {
          highscores.scores.RemoveAt(10);
        }
      }
      else
      {
        // The first run in this mode starts a list holding just this score.
        highscores = new Highscores();
        highscores.scores = new List<Score>();
        int result = 1;
        if (win)
        {
          result = 2;
        }

        highscores.scores.Add(new Score(result, depth, maxKillChain, int.Parse(GetCombinedScore(win, depth, maxKillChain)), deathType.ToString()));
      }

      string json = JsonConvert.SerializeObject(highscores);
      ObscuredPrefs.SetString("highscores" + ObscuredPrefs.GetString("gameMode"), json);
      ObscuredPrefs.Save();

      // Uploads if Google Play is connected, or if auto-login is allowed and the player has signed
      // in before; a player who never signed in gets the login request menu with this score
      // instead, and disabled auto-login skips both.
      bool upload = false;
      if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
      {
        upload = true;
      }
      else if (!ObscuredPrefs.GetBool("androidDisableAutoLogin"))
      {
        if (ObscuredPrefs.GetBool("authBefore"))
        {
          upload = true;
        }
        else
        {
          // Placed 1500 units up under the game anchor and given the combined score.
          LoginRequestMenuController loginRequestMenu = Instantiate(LoginRequestMenuPrefab).GetComponent<LoginRequestMenuController>();
          loginRequestMenu.transform.parent = GameController.Instance.gameAnchor;
          loginRequestMenu.transform.localPosition = new Vector3(0, 1500, -4f);
          loginRequestMenu.Display(int.Parse(GetCombinedScore(win, depth, maxKillChain)));
        }
      }
      else
      {
        upload = false;
      }

      // Only normal and expert submit to a leaderboard here; any other mode submits nothing.
      if (upload)
      {
        //! upload score to the leaderboard
        if (ObscuredPrefs.GetString("gameMode") == "normal")
        {
          HighscoreAchievementManager.Instance.SubmitScore(int.Parse(GetCombinedScore(win, depth, maxKillChain)), HighscoreAchievementManager.ScoreType.normal);
        }

        if (ObscuredPrefs.GetString("gameMode") == "expert")
        {
          HighscoreAchievementManager.Instance.SubmitScore(int.Parse(GetCombinedScore(win, depth, maxKillChain)), HighscoreAchievementManager.ScoreType.expert);
        }
      }

      // Rows start 640 across and 100 down inside the scroll content and step 180 down each, so
      // the tenth row sits at -1720.
      int x = 640;
      int y = -100;
      for (int i = 0; i < highscores.scores.Count; i++)
      {
        ResultItemController row = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
        row.transform.parent = content;
        row.transform.localPosition = new Vector3(x, y, 101);
        row.MoveToLayer(bg.SortingOrder);
        row.rankText.SetText((i + 1).ToString() + ".");
        row.playerText.SetText(string.Empty);
        row.scoreText.SetText(highscores.scores[i].score.ToString());
        row.depthText.SetText(highscores.scores[i].depth.ToString());

        // Result 1 marks a loss, which shows the stored death type; wins show the current mode's
        // win line.
        if (highscores.scores[i].result == 1)
        {
          row.playerText.SetText(LanguageManager.GetText("result.desc.lose." + highscores.scores[i].deathtype.ToString()));
        }
        else
        {
          row.playerText.SetText(LanguageManager.GetText("result.item.win." + ObscuredPrefs.GetString("gameMode")));
        }

        y -= 180;
      }

      // Content length is recalculated only once rows exist.
      if (highscores.scores.Count > 0)
      {
        scrollUI.CalculateContentLength(20);
      }
    }
    else
    {
      int result = 1;
      if (win)
      {
        result = 2;
      }
      // Same packing as GetCombinedScore, written out inline.
      string paddedChain = string.Empty;
      if (maxKillChain < 10)
      {
        paddedChain = "00" + maxKillChain;
      }
      else if (maxKillChain < 100)
      {
        paddedChain = "0" + maxKillChain;
      }
      else
      {
        paddedChain = maxKillChain.ToString();
      }
      string combinedScore = result.ToString() + depth.ToString() + paddedChain;
      // The day's list is shown only after this upload succeeds.
      StartCoroutine(CoUploadDailyScore(result, depth, maxKillChain, int.Parse(combinedScore), deathType.ToString()));
    }

    // The slide-in and the rate check run for every mode.
    StartCoroutine(CoToggle(true));

    CheckAppRated();
  }

  /// <summary>
  /// Waits a frame at a time until CoCheckInternet finishes, then sends the run as one
  /// comma-separated line: ID, result, depth, chain, combined score, death type, user name and the
  /// daily date as year-month-day without zero padding. The line is encrypted and URL-escaped,
  /// since Base64 contains plus, slash and equals signs.
  /// </summary>
  IEnumerator CoUploadDailyScore(int result, int depth, int score, int combinedScore, string deathtype)
  {
    internetCheckDone = false;
    hasInternet = false;
    // With no network reported, CoCheckInternet sets both flags before any yield, so the loop
    // below does not wait at all.
    StartCoroutine(CoCheckInternet());
    while (!internetCheckDone)
    {
      yield return null;
    }

    if (hasInternet)
    {
      // Shown while the upload runs; replaced by the loading text or the no-internet text
      // afterwards.
      errorText.SetText(LanguageManager.GetText("error.upload"));

      // The stored daily date string is parsed with the current culture; the upload and the
      // listing use only its year, month and day.
      DateTime fixedDailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
      string infoString = ObscuredPrefs.GetString("ID") + "," + result + "," + depth + "," + score + "," + combinedScore + "," + deathtype + "," + ObscuredPrefs.GetString("username") + "," + fixedDailyTime.Year + "-" + fixedDailyTime.Month + "-" + fixedDailyTime.Day;
      string url = "http://www.melnorix.com/Hook/Daily/uploadDailyScore.php?info=" + WWW.EscapeURL(EncryptRJ256(sKy, sIV, infoString));
      WWW www = new WWW(url);
      yield return www;

      if (www.error == null)
        StartCoroutine(CoDisplayDailyScores());
      else
        errorText.SetText(LanguageManager.GetText("error.nointernet"));
    }
    else
    {
      errorText.SetText(LanguageManager.GetText("error.nointernet"));
    }

    yield return null;
  }

  /// <summary>
  /// Requests the scores for the same day, fills rows with player names from the server and uses
  /// errorText as a status line: loading, empty, failed, or cleared once rows appear.
  /// </summary>
  IEnumerator CoDisplayDailyScores()
  {
    errorText.SetText(LanguageManager.GetText("error.loading"));

    DateTime fixedDailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
    string url = "http://www.melnorix.com/Hook/Daily/displayDailyScores.php?year=" + fixedDailyTime.Year + "&month=" + fixedDailyTime.Month + "&day=" + fixedDailyTime.Day;
    WWW www = new WWW(url);
    yield return www;

    if (www.error == null)
    {
      Highscores scores = JsonConvert.DeserializeObject<Highscores>(www.text);

      // A reply that deserializes to null counts as an empty list.
      if (scores == null)
      {
        errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
      }
      else
      {
        int x = 640;
        int y = -100;
        for (int i = 0; i < scores.scores.Count; i++)
        {
          ResultItemController row = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
          row.transform.parent = content;
          row.transform.localPosition = new Vector3(x, y, 101);
          row.MoveToLayer(bg.SortingOrder);
          row.rankText.SetText((i + 1).ToString() + ".");
          row.playerText.SetText(scores.scores[i].playername);
          row.scoreText.SetText(scores.scores[i].score.ToString());
          row.depthText.SetText(scores.scores[i].depth.ToString());

          y -= 180;
        }

        if (scores.scores.Count > 0)
        {
          scrollUI.CalculateContentLength(20);

          errorText.SetText(string.Empty);
        }
        else
        {
          errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
        }
      }
    }
    else
    {
      errorText.SetText(LanguageManager.GetText("error.highscores.load"));
    }

    yield return null;
  }

  public GameObject LoginRequestMenuPrefab;
  /// <summary>
  /// True plays the result music, slides the panel down, shakes the game after the 0.3-second move,
  /// adds menu particles 10 above the background and fades the overlay to half alpha over one
  /// second. False fades the overlay out, slides the panel up out of view and destroys it after 0.7
  /// seconds.
  /// </summary>
  IEnumerator CoToggle(bool active)
  {
    if (active)
    {
      AudioController.Stop("gameMusic");
      AudioController.Play("resultMusic");

      float hOffset = 0f;
      // At a screen ratio of 2 or more, an extra offset from UIUtility is added to the screen
      // height before halving.
      if (UIUtility.GetScreenRatio() >= 2f)
      {
        hOffset = UIUtility.GetScreenOffset();
      }
      // With screen height H and no offset, the panel ends at y = -H/2, z -3.
      transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() + hOffset) / 2f, -3), 0.3f).SetEase(Ease.InQuad);

      yield return new WaitForSeconds(0.3f);

      GameController.Instance.Shake(12, 0.2f);

      // The particle comes from the shared pool and is parented to this panel, so it goes away
      // when the panel is destroyed.
      SortingLayerExposed menuParticle = PoolManager.Pools["Pool"].Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
      menuParticle.transform.parent = this.transform;
      menuParticle.transform.localPosition = Vector3.zero;
      menuParticle.UpdateOrder(bg.SortingOrder + 10);

      HOTween.To(overlay, 1, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.5f), false, EaseType.EaseOutSine, 0);
    }
    else
    {
      HOTween.To(overlay, 0.2f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0f), false, EaseType.EaseOutSine, 0);

      yield return new WaitForSeconds(0.2f);
      transform.DOLocalMove(new Vector3(0, 2000, -3), 0.5f).SetEase(Ease.OutSine);

      yield return new WaitForSeconds(0.5f);

      Destroy(this.gameObject);
    }
  }

  /// <summary>
  /// Counts a successful request to a fixed web page as internet access; every branch sets
  /// internetCheckDone, which the upload loop needs in order to finish.
  /// </summary>
  IEnumerator CoCheckInternet()
  {
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      hasInternet = false;
      internetCheckDone = true;
      UnityEngine.Debug.Log("no network");
    }
    else
    {
      // A reachable network can still lack internet access, so a real request confirms it.
      WWW www = new WWW("http://www.google.com");
      yield return www;
      try
      {
        if (!string.IsNullOrEmpty(www.error))
        {
          hasInternet = false;
          internetCheckDone = true;
        }
        else
        {
          hasInternet = true;
          internetCheckDone = true;
        }
      }
      catch
      {
        hasInternet = false;
        internetCheckDone = true;
      }
    }
  }
}
