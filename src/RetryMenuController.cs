/*
 * Shows a retry prompt. Awake binds the two buttons to Retry and No by method name, fills the
 * texts, places the panel above the current layers and calls Display. Display slides the panel in
 * and starts a seven-step countdown that calls No if neither button was pressed. Retry and No each
 * set actionTaken, notify GameController and slide the panel out before destroying it.
 */
using System.Collections;
using DG.Tweening;
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class RetryMenuController : MonoBehaviour
{
    public tk2dUIItem okButton;
    public tk2dTextMesh okButtonText;
    public tk2dTextMesh okButtonShadowText;
    public tk2dSlicedSprite okButtonSprite;
    public tk2dSlicedSprite noButtonSprite;
    public tk2dUIItem noButton;
    public tk2dTextMesh noButtonText;
    public tk2dTextMesh headerText;
    public tk2dTextMesh descText;
    public tk2dTextMesh timerText;
    public tk2dSlicedSprite bg;
    public tk2dSprite[] deco;
    public tk2dSlicedSprite overlay;
    public SortingLayerExposed particleLayer;
    public tk2dTiledSprite[] holderChains;
    /// <summary>
    /// Set by either button; it stops the countdown from calling No once a choice has been made.
    /// </summary>
    private bool actionTaken;

    
    /// <summary>
    /// The base is raised by 3 so the overlay and chains still sit above the given layer. For
    /// example, 10 gives overlay 11, chains 12, background 13, buttons and header 14, shadow and no
    /// text 15, ok text and deco 16, particles 18 and timer 19.
    /// </summary>
    public void MoveToLayer(int layer)
    {
        layer += 3;
        overlay.SortingOrder = layer - 2;
        foreach (var chain in holderChains)
        {
            chain.SortingOrder = layer - 1;
        }
        bg.SortingOrder = layer;
        okButtonSprite.SortingOrder = layer + 1;
        okButtonText.SortingOrder = layer + 3;
        okButtonShadowText.SortingOrder = layer + 2;
        particleLayer.UpdateOrder(layer + 5);
        noButtonSprite.SortingOrder = layer + 1;
        noButtonText.SortingOrder = layer + 2;
        timerText.SortingOrder = layer + 6;
        
        headerText.SortingOrder = layer + 1;
        descText.SortingOrder = layer + 1;
        foreach (var d in deco)
        {
            d.SortingOrder = layer + 3;
        }
    }

    /// <summary>
    /// Each wait matches the tween it follows, so every step starts when the previous one ends.
    /// Closing fades the overlay in 0.2 s and slides the panel to y 2000 in 0.5 s, then destroys
    /// the object, which also stops CoTimer.
    /// </summary>
    IEnumerator CoToggle(bool active)
    {
        if (active)
        {
            UIUtility.ToggleButtons(false);
            AudioController.Stop("gameMusic");
            AudioController.Play("resultMusic");

            float offset = 0;
            // The offset is added only at a ratio of 2 or more. The panel's target y is -(height +
            // offset) / 2; for example, a height of 1000 with no offset gives -500.
            if (UIUtility.GetScreenRatio() >= 2f)
                offset = UIUtility.GetScreenOffset();
            
            transform.DOLocalMove(new Vector3(0, -((UIUtility.GetScreenHeight() + offset) / 2), -3), 0.3f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.3f);
            GameController.Instance.Shake(12f, 0.2f);
            SortingLayerExposed menuParticle = PoolManager.Pools["Pool"].Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
            menuParticle.transform.parent = transform;
            menuParticle.transform.localPosition = Vector3.zero;
            // Places the spawned particles 10 orders above the background.
            menuParticle.UpdateOrder(bg.SortingOrder + 10);
            HOTween.To(overlay, 1f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0.5f), false, EaseType.EaseOutSine, 0f);
        }
        else
        {
            HOTween.To(overlay, 0.2f, "color", new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0f), false, EaseType.EaseOutSine, 0f);
            yield return new WaitForSeconds(0.2f);
            transform.DOLocalMove(new Vector3(0, 2000, -3), 0.5f).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.5f);
            Destroy(gameObject);
        }
        
        
    }

    public void Awake()
    {
        okButton.sendMessageTarget = gameObject;
        okButton.SendMessageOnClickMethodName = "Retry";
        noButton.sendMessageTarget = gameObject;
        noButton.SendMessageOnClickMethodName = "No";
        okButtonText.SetText(LanguageManager.GetText("button.retry"));
        okButtonShadowText.SetText(LanguageManager.GetText("button.retry"));
        headerText.SetText(LanguageManager.GetText("retry.header"));
        descText.SetText(LanguageManager.GetText("retry.desc.unlock"));
        
        MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer());
        // Starts at zero scale so the first tween in CoTimer pops the timer in.
        timerText.transform.localScale = Vector3.zero;
        Display();
    }

    /// <summary>
    /// Each round takes 1.2 s, and the text shows 6 down to 0 after each shrink. The whole
    /// countdown lasts 0.3 + 7 × 1.2 = 8.7 s before No may run.
    /// </summary>
    IEnumerator CoTimer()
    {
        yield return new WaitForSeconds(0.3f);
        int timer = 7;
        while (timer > 0)
        {
            HOTween.To(timerText.transform, 0.5f, "localScale", Vector3.one ,false, EaseType.EaseOutBack, 0f);
            yield return new WaitForSeconds(1f);
            HOTween.To(timerText.transform, 0.2f, "localScale", Vector3.zero ,false, EaseType.EaseInSine, 0f);
            yield return new WaitForSeconds(0.2f);
            timer--;
            timerText.SetText(timer.ToString());
        }
        
        if (timer <= 0 && !actionTaken)
        {
            No();
        }
    }

    public void Display()
    {
        StartCoroutine(CoToggle(true));
        StartCoroutine(CoTimer());
    }
    public void Retry()
    {
        actionTaken = true;
        GameController.Instance.Retry();
        StartCoroutine(CoToggle(false));
    }

    /// <summary>
    /// Besides closing the panel, stops the result music and asks GameController for the result
    /// menu.
    /// </summary>
    public void No()
    {
        actionTaken = true;
        AudioController.Stop("resultMusic");
        GameController.Instance.DisplayResultMenu(false);
        StartCoroutine(CoToggle(false));
    }
}
