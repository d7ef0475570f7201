/*
 * Drives the unit help screen. Start routes the close button to Close by method name and sizes the
 * scroll area and its collider from the screen height. It lifts unit renderers above other
 * sprites, fills localized names and descriptions, and fades the overlay out. Close fades the
 * overlay back in, waits one second, then loads MainScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;

public class HelpController : MonoBehaviour {
    public List<GAFMovieClip> units;
    public tk2dUIScrollableArea scrollUI;
    public tk2dUIItem closeButton;
    public OverlayController overlayController;
    public List<tk2dTextMesh> unitTexts;
    public List<tk2dTextMesh> unitDesc;

    void Start() {
        closeButton.sendMessageTarget = gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        // A screen height of exactly 1920 keeps 1920, and 2048 or 1024 both use 2048. Every other
        // height keeps this 2272 default.
        float scrollHeight = 2272;
        if (UIUtility.GetScreenHeight() == 1920) {
            scrollHeight = UIUtility.GetScreenHeight();
        }
        else if (UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024) {
            scrollHeight = 2048;
        }

        float offset = 0;
        if (UIUtility.GetScreenRatio() >= 2f) {
            offset = UIUtility.GetScreenOffset();
        }

        scrollHeight += offset;
        scrollUI.VisibleAreaLength = scrollHeight;
        BoxCollider col = scrollUI.GetComponent<BoxCollider>();
        col.size = new Vector3(col.size.x, scrollHeight, 0f);
        // The centre is half the size with y negated, so the box hangs downward from the area's
        // origin. For example, a size of (w, 2272) gives a centre of (w/2, -1136).
        col.center = new Vector3(col.size.x / 2, col.size.y / 2 * -1f, 0f);

        scrollUI.CalculateContentLength(40);

        foreach (GAFMovieClip g in units) {
            foreach (Renderer r in g.GetComponentsInChildren<Renderer>()) {
                r.sortingOrder = 10;
            }
        }

        List<string> names;
        names = new List<string>{ "wardog", "centaur", "minotaur", "gator", "satyr", "medusa", "cyclops", "waller", "obstructor", "leaper", "mimic"};
        // Indexes names and unitDesc in step with unitTexts, so unitTexts may hold at most the
        // eleven names and unitDesc needs at least as many entries.
        for (int i = 0; i < unitTexts.Count; i++) {
            unitTexts[i].text = LanguageManager.GetText("help." + names[i]);
            unitTexts[i].Commit();
            unitDesc[i].text = LanguageManager.GetText("help." + names[i] + ".desc");
            unitDesc[i].Commit();
        }

        StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));
    }

    void Close() {
        StartCoroutine(CoChangeScene());
    }

    IEnumerator CoChangeScene() {
        overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
        yield return new WaitForSeconds(1f);
        LoadManager.LoadScene("MainScene");
    }
}
