/*
 * Shows a modal odyssey intro panel. Awake fills its texts from LanguageManager and the current
 * odyseeData, lifts its sprites above the highest sorting layer in use and starts the slide-in.
 * The ok and close buttons reach Ok and Quit through SendMessage. Ok slides the panel out and
 * destroys it; Quit deletes the saved game, fades to a dark overlay and loads MainScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using PathologicalGames;
using DG.Tweening;

public class OdyseeMenuController : MonoBehaviour {
    public tk2dUIItem okButton;
    public tk2dTextMesh okButtonText;
    public tk2dUIItem closeButton;
    public tk2dSlicedSprite closeButtonSprite;
    public tk2dTextMesh closeButtonIcon;
    public tk2dSlicedSprite okButtonSprite;
    public tk2dTextMesh headerText;
    public tk2dTextMesh descText;
    public tk2dTextMesh goalText;
    public tk2dSlicedSprite bg;
    public tk2dSprite[] deco;
    public tk2dSprite[] heartIcons;
    public tk2dSlicedSprite overlay;
    public tk2dTiledSprite[] holderChains;
    bool actionTaken;

    /// <summary>
    /// Stacks the panel's parts in a fixed order above the given base. For base 10 the working
    /// layer is 13: overlay 11, chains 12, background 13, ok sprite and texts 14, deco and close
    /// sprite 16, close icon 17.
    /// </summary>
    public void MoveToLayer(int layer){

        layer += 3;

        overlay.SortingOrder = layer - 2;

        foreach(tk2dTiledSprite s in holderChains){
            s.SortingOrder = layer - 1;
        }

        bg.SortingOrder = layer;
        okButtonSprite.SortingOrder = layer + 1;
        headerText.SortingOrder = layer + 1;
        descText.SortingOrder = layer + 1;
        goalText.SortingOrder = layer + 1;

        for(int i = 0; i < deco.Length; i ++){
            deco[i].SortingOrder = layer + 3;
        }

        closeButtonSprite.SortingOrder = layer + 3;
        closeButtonIcon.SortingOrder = layer + 4;
    }

    /// <summary>
    /// Slides in when active is true and out when false. Buttons are switched off at the start of
    /// the slide-in and switched back on only after the slide-out, just before the panel destroys
    /// itself, so nothing else can be pressed while it moves.
    /// </summary>
    IEnumerator CoToggle(bool active){

        if(active){

            UIUtility.ToggleButtons(false);

            float _offset = 0;

            // On screens with a ratio of 2 or more, the extra screen offset is added to the
            // height, which moves the target further down.
            if(UIUtility.GetScreenRatio() >= 2.0f){
                _offset = UIUtility.GetScreenOffset();
            }

            transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight() + _offset) / 2), -3), 0.3f, false).SetEase(Ease.InQuad);
            // The wait matches the 0.3 s tween, so the shake and particles start as the panel
            // lands.
            yield return new WaitForSeconds(0.3f);

            GameController.Instance.Shake(12, 0.2f);

            SortingLayerExposed menuParticle = PoolManager.Pools["Pool"].Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = transform;
            menuParticle.transform.localPosition = Vector3.zero;
            // Particles draw 10 orders above the background, above every part that MoveToLayer
            // sets.
            menuParticle.UpdateOrder(bg.SortingOrder + 10);

            HOTween.To(overlay, 1.0f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.5f), false, Holoville.HOTween.EaseType.EaseOutSine, 0f);
        

        }else{
            
            // The overlay fades out before the panel leaves, and each wait matches its tween's
            // duration.
            HOTween.To(overlay, 0.2f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0), false, Holoville.HOTween.EaseType.EaseOutSine, 0f);
            yield return new WaitForSeconds(0.2f);

            transform.DOLocalMove(new Vector3(0, 2000, -3), 0.5f, false).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.5f);

            UIUtility.ToggleButtons(true);

            Destroy(gameObject);

        }

    }

	public void Awake () {

        name = "OdysseeMenu";

        // SendMessage finds the handlers by these strings, so renaming Ok or Quit breaks the
        // buttons.
        okButton.sendMessageTarget = gameObject;
        okButton.SendMessageOnClickMethodName = "Ok";

        closeButton.sendMessageTarget = gameObject;
        closeButton.SendMessageOnClickMethodName = "Quit";

        okButtonText.SetText(LanguageManager.GetText("button.embark"));
        headerText.SetText("Odyssee " + LanguageManager.GetText("odysee.day") + " " + GameController.Instance.odyseeData.day);
        descText.SetText(LanguageManager.GetText("odysee.desc"));
        goalText.SetText("" + GameController.Instance.odyseeData.goal);

        // Shows one heart per point of health, so health must not exceed heartIcons.Length. The
        // spawner sets odysee health between 1 and 3.
        for(int i = 0; i < GameController.Instance.odyseeData.health; i ++){
            heartIcons[i].SetSprite("heartFull");
        }

        // A base 10 above the highest layer in use keeps the whole panel, overlay included, in
        // front.
        MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 10);

        StartCoroutine(CoToggle(true));

	}

    void Ok(){
        StartCoroutine(CoToggle(false));
    }

    public void Quit(){

        // The saved game is deleted at once, before the fade and the scene load.
        SaveStateManager.Instance.DeleteGameState();
        StartCoroutine(CoQuit());

    }

    IEnumerator CoQuit(){

        // The dark overlay sits 65 above the highest layer, above all of this panel's parts, and
        // the scene loads one second later.
        GameController.Instance.overlayController.DisplayOverlay(GameController.Instance.layerManager.GetNextHighestSortingLayer() + 65, new Color32(16, 10, 8, 255));

        yield return new WaitForSeconds(1.0f);

        LoadManager.LoadScene("MainScene");

    }

}
