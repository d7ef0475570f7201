/*
 * Connects the pause button and five action buttons to this component and draws the HUD (hearts,
 * depth, kill-chain skulls, button states) from the shared GameController. Awake routes each
 * button's click to a method here by name, localizes the labels, shifts the anchors for certain
 * screen heights and draws the first button state. Every Toggle method checks GC.canTap and
 * GC.isPause, writes GC.activeAction and then calls ToggleActiveButton, which resets all five
 * buttons to raised and presses the one matching activeAction. The gameMode string read from
 * ObscuredPrefs picks the tutorial, expert and odysee branches. In tutorial mode a toggle acts
 * only at listed tutorialStep values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

using CodeStage.AntiCheat.ObscuredTypes;

public class UIController : MonoBehaviour {

    /// <summary>
    /// Shared game state: every method reads it, and the Toggle methods also write activeAction,
    /// canTap and tutorialStep on it.
    /// </summary>
    public GameController GC;

    /// <summary>
    /// UpdateUI fills entries 0 to killChain-1, so the list needs at least as many icons as the
    /// largest killChain.
    /// </summary>
    public List<tk2dSprite> skullIcons = new List<tk2dSprite>();
    /// <summary>
    /// UpdateUI fills entries 0 to playerHealth-1, so playerHealth must not exceed the number of
    /// icons.
    /// </summary>
    public List<tk2dSprite> heartIcons = new List<tk2dSprite>();

    /// <summary>
    /// Each button below is wired by name in Awake, so renaming Pause or a Toggle method stops its
    /// clicks from arriving.
    /// </summary>
    public tk2dUIItem restartButton;

    public tk2dUIItem shieldButton;
    public tk2dUIItem hookButton;
    public tk2dUIItem throwButton;
    public tk2dUIItem dashButton;
    public tk2dUIItem leapButton;

    /// <summary>
    /// Labels get localized text in Awake; ToggleActiveButton moves them and recolors them for the
    /// raised and pressed looks.
    /// </summary>
    public tk2dTextMesh shieldButtonText;
    public tk2dTextMesh hookButtonText;
    public tk2dTextMesh throwButtonText;
    public tk2dTextMesh dashButtonText;
    public tk2dTextMesh leapButtonText;

    /// <summary>
    /// Button backgrounds that ToggleActiveButton swaps between raised and pressed sprites and
    /// sizes.
    /// </summary>
    public tk2dSlicedSprite shieldButtonSprite;
    public tk2dSlicedSprite hookButtonSprite;
    public tk2dSlicedSprite throwButtonSprite;
    public tk2dSlicedSprite dashButtonSprite;
    public tk2dSlicedSprite leapButtonSprite;

    public tk2dTextMesh depthText;
    public tk2dTextMesh killText;
    public tk2dSprite depthIcon;

    /// <summary>
    /// Anchors moved down in Awake for some screen heights.
    /// </summary>
    public Transform buttonAnchor;
    public Transform boardAnchor;
    public Transform depthUI;

    public GameObject buttonParticlesPrefab;

    void Awake(){
        // The tk2dUIItem sends a message with the given method name to this GameObject on click,
        // which is how the private Toggle methods are reached.
        restartButton.sendMessageTarget = this.gameObject;
        restartButton.SendMessageOnClickMethodName = "Pause";

        shieldButton.sendMessageTarget = this.gameObject;
        shieldButton.SendMessageOnClickMethodName = "ToggleShield";
        hookButton.sendMessageTarget = this.gameObject;
        hookButton.SendMessageOnClickMethodName = "ToggleHook";
        throwButton.sendMessageTarget = this.gameObject;
        throwButton.SendMessageOnClickMethodName = "ToggleThrow";
        dashButton.sendMessageTarget = this.gameObject;
        dashButton.SendMessageOnClickMethodName = "ToggleDash";
        leapButton.sendMessageTarget = this.gameObject;
        leapButton.SendMessageOnClickMethodName = "ToggleLeap";

        // Labels come from LanguageManager keys; UpdateButtonUI may replace the leap label right
        // after.
        shieldButtonText.SetText(LanguageManager.GetText("button.shield"));
        hookButtonText.SetText(LanguageManager.GetText("button.hook"));
        throwButtonText.SetText(LanguageManager.GetText("button.throw"));
        dashButtonText.SetText(LanguageManager.GetText("button.dash"));
        leapButtonText.SetText(LanguageManager.GetText("button.leap"));

        // Sets the leap label from GC.canLeapStun and the throw label's opacity from the player's
        // shield before anything is drawn as pressed.
        UpdateButtonUI();

        // At height 2272 both anchors drop 120 units, plus half the screen offset when the ratio
        // is at least 2. For example, an offset of 100 gives positionY 50, so the anchors drop
        // 170.
        if (UIUtility.GetScreenHeight() == 2272) {
            float positionY = 0;
            if (UIUtility.GetScreenRatio() >= 2f) {
                positionY = UIUtility.GetScreenOffset() / 2f;
            }
            buttonAnchor.transform.localPosition = new Vector3(buttonAnchor.transform.localPosition.x, buttonAnchor.transform.localPosition.y - 120 - positionY, buttonAnchor.transform.localPosition.z);
            boardAnchor.transform.localPosition = new Vector3(boardAnchor.transform.localPosition.x, boardAnchor.transform.localPosition.y - 120 - positionY, boardAnchor.transform.localPosition.z);
            // The depth display is lowered 150 only for the iphonex type reported by UIUtility.
            if (UIUtility.GetIphoneType() == UIUtility.iPhoneType.iphonex) {
                depthUI.localPosition = new Vector3(depthUI.localPosition.x, depthUI.localPosition.y - 150, depthUI.localPosition.z);
            }
        } else {
            // Heights 2048 and 1024 drop both anchors 48 units; any other height leaves the layout
            // as authored.
            if (UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024) {
                buttonAnchor.transform.localPosition = new Vector3(buttonAnchor.transform.localPosition.x, buttonAnchor.transform.localPosition.y - 48, buttonAnchor.transform.localPosition.z);
                boardAnchor.transform.localPosition = new Vector3(boardAnchor.transform.localPosition.x, boardAnchor.transform.localPosition.y - 48, boardAnchor.transform.localPosition.z);
            }
        }

        // Tutorial mode has no depth counter, so its text and icon are hidden.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
            depthText.gameObject.SetActive(false);
            depthIcon.gameObject.SetActive(false);
        }

        // Draws the pressed state for the action already in GC.activeAction, which also starts
        // that button's particle effect.
        ToggleActiveButton();
    }

    public void Pause() {
        // Skipped while taps are blocked or the game is already paused, so a second menu cannot be
        // spawned on top of an open one.
        if (GC.canTap && !GC.isPause) {
            PauseMenuController pauseMenuController = PoolManager.Pools["Pool"].Spawn("PauseMenu").GetComponent<PauseMenuController>();
            pauseMenuController.transform.parent = GC.gameAnchor;
            // The menu is spawned from the shared pool under the game anchor at y 1600, off
            // screen, and Display() slides it into view. The name is reset because pooled instances
            // may carry a suffixed name.
            pauseMenuController.transform.localPosition = new Vector3(0, 1600, -3);
            pauseMenuController.name = "PauseMenu";
            pauseMenuController.Display();
        }
    }

    public void UpdateUI() {
        // Every heart is reset to empty first, then the first playerHealth are filled. For
        // example, three icons and health 2 give full, full, empty; zero or negative health leaves
        // all empty.
        foreach (tk2dSprite heartIcon in heartIcons) {
            heartIcon.SetSprite("heartEmpty");
        }
        for (int i = 0; i < GC.playerHealth; i++) {
            heartIcons[i].SetSprite("heartFull");
        }

        int depth = GC.depth;
        // Expert mode shows depth offset by 6, so GC.depth 8 displays as "2/10".
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "expert") {
            depth -= 6;
        }
        depthText.text = depth.ToString() + "/10";
        depthText.Commit();
        // In odysee mode the depth text is overwritten with the localized day label and day
        // number, replacing the "/10" text set just above.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "odysee") {
            depthText.SetText(LanguageManager.GetText("odysee.day") + " " + GC.odyseeData.day);
        }
        

        // Skulls are reset to empty, then the first killChain are filled. They are all gold only
        // when killChain is exactly 3. For example, killChain 2 shows two normal skulls.
        foreach (tk2dSprite skullIcon in skullIcons) {
            skullIcon.SetSprite("skullEmpty");
        }
        for (int i = 0; i < GC.killChain; i++) {
            if (GC.killChain == 3) {
                skullIcons[i].SetSprite("skullGold");
            } else {
                skullIcons[i].SetSprite("skullNormal");
            }
        }
        // Shows the best chained kill count. In odysee mode the goal is appended, so 4 with goal
        // 10 reads "4/10".
        killText.text = GC.maxChainedKill.ToString();
        killText.Commit();
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "odysee") {
            killText.SetText(GC.maxChainedKill.ToString() + "/" + GC.odyseeData.goal);
        }
    }

    public void UpdateButtonUI() {
        // The leap label switches to its stun wording whenever GC.canLeapStun is set.
        if (GC.canLeapStun) {
            leapButtonText.SetText(LanguageManager.GetText("button.leap.stun"));
        } else {
            leapButtonText.SetText(LanguageManager.GetText("button.leap"));
        }
        
        // The throw label is fully opaque when there is no player or the player holds the shield,
        // otherwise alpha 0.2. Only alpha changes, and ToggleActiveButton keeps each label's alpha
        // when it resets colors.
        if (GC.player == null || GC.player.hasShield) {
            throwButtonText.color = new Color(throwButtonText.color.r, throwButtonText.color.g, throwButtonText.color.b, 1.0f);
        } else {
            throwButtonText.color = new Color(throwButtonText.color.r, throwButtonText.color.g, throwButtonText.color.b, 0.2f);
        }
    }

    /// <summary>
    /// Dash and shield share the slot at x -384 on the hook button's row; the one not shown is
    /// parked at x -3000.
    /// </summary>
    public void ToggleDashButton(bool isActive) {
        if (isActive) {
            dashButton.transform.localPosition = new Vector3(-384, hookButton.transform.localPosition.y, dashButton.transform.localPosition.z);
            shieldButton.transform.localPosition = new Vector3(-3000, shieldButton.transform.localPosition.y, shieldButton.transform.localPosition.z);
        } else {
            dashButton.transform.localPosition = new Vector3(-3000, dashButton.transform.localPosition.y, dashButton.transform.localPosition.z);
            shieldButton.transform.localPosition = new Vector3(-384, hookButton.transform.localPosition.y, shieldButton.transform.localPosition.z);
        }
    }

    public void ToggleActiveButton() {
        // Both arrays use the same order (shield, hook, throw, dash, leap), so index i refers to
        // the same button in each.
        tk2dSlicedSprite[] actionButtons = new tk2dSlicedSprite[] { shieldButtonSprite, hookButtonSprite, throwButtonSprite, dashButtonSprite, leapButtonSprite };
        tk2dTextMesh[] textButtons = new tk2dTextMesh[] { shieldButtonText, hookButtonText, throwButtonText, dashButtonText, leapButtonText };
        // Every label is reset to y 30 and the base color, keeping its current alpha so the throw
        // dimming from UpdateButtonUI survives.
        foreach (tk2dTextMesh txt in textButtons) {
            txt.transform.localPosition = new Vector3(0, 30, 0);
            Color color = new Color32(231, 207, 175, 255);
            txt.color = new Color(color.r, color.g, color.b, txt.color.a);
        }
        // Raised sprite per index: shield and dash share "buttonGameUp", while hook, throw and
        // leap each have their own variant.
        for (int i = 0; i < actionButtons.Length; i++) {
            string sprite = "buttonGameUp";
            switch (i) {
                case 0:
                    sprite = "buttonGameUp";
                    break;
                case 1:
                    sprite = "buttonGameUp1";
                    break;
                case 2:
                    sprite = "buttonGameUp2";
                    break;
                case 3:
                    sprite = "buttonGameUp";
                    break;
                case 4:
                    sprite = "buttonGameUp3";
                    break;
            }
            actionButtons[i].SetSprite(sprite);
            actionButtons[i].transform.localPosition = new Vector3(actionButtons[i].transform.localPosition.x, -10, 0);
            // Raised look is 295x220 at y -10. The pressed look below is 295x188 at y -26 with the
            // label at y 6, so the button appears pushed in.
            actionButtons[i].dimensions = new Vector2(295, 220);
        }
        // At most one button is pressed; any other activeAction value leaves all five raised and
        // starts no particles.
        switch (GC.activeAction) {
            case GameController.ActiveAction.shield:
                shieldButtonSprite.SetSprite("buttonGamePressed");
                shieldButtonSprite.transform.localPosition = new Vector3(shieldButtonSprite.transform.localPosition.x, -26, 0);
                shieldButtonSprite.dimensions = new Vector2(295, 188);
                shieldButtonText.transform.localPosition = new Vector3(0, 6, 0);
                shieldButtonText.color = new Color32(255, 208, 65, 255);
                // A new particle coroutine starts on every call, so each redraw while an action is
                // selected spawns another effect.
                StartCoroutine(DisplayButtonParticles(shieldButtonSprite));
                break;
            case GameController.ActiveAction.hook:
                hookButtonSprite.SetSprite("buttonGamePressed1");
                hookButtonSprite.transform.localPosition = new Vector3(hookButtonSprite.transform.localPosition.x, -26, 0);
                hookButtonSprite.dimensions = new Vector2(295, 188);
                hookButtonText.transform.localPosition = new Vector3(0, 6, 0);
                hookButtonText.color = new Color32(255, 208, 65, 255);
                StartCoroutine(DisplayButtonParticles(hookButtonSprite));
                break;
            case GameController.ActiveAction.throwShield:
                throwButtonSprite.SetSprite("buttonGamePressed2");
                throwButtonSprite.transform.localPosition = new Vector3(throwButtonSprite.transform.localPosition.x, -26, 0);
                throwButtonSprite.dimensions = new Vector2(295, 188);
                throwButtonText.transform.localPosition = new Vector3(0, 6, 0);
                throwButtonText.color = new Color32(255, 208, 65, 255);
                StartCoroutine(DisplayButtonParticles(throwButtonSprite));
                break;
            case GameController.ActiveAction.leap:
                leapButtonSprite.SetSprite("buttonGamePressed3");
                leapButtonSprite.transform.localPosition = new Vector3(leapButtonSprite.transform.localPosition.x, -26, 0);
                leapButtonSprite.dimensions = new Vector2(295, 188);
                leapButtonText.transform.localPosition = new Vector3(0, 6, 0);
                leapButtonText.color = new Color32(255, 208, 65, 255);
                StartCoroutine(DisplayButtonParticles(leapButtonSprite));
                break;
            case GameController.ActiveAction.dash:
                dashButtonSprite.SetSprite("buttonGamePressed");
                dashButtonSprite.transform.localPosition = new Vector3(dashButtonSprite.transform.localPosition.x, -26, 0);
                dashButtonSprite.dimensions = new Vector2(295, 188);
                dashButtonText.transform.localPosition = new Vector3(0, 6, 0);
                dashButtonText.color = new Color32(255, 208, 65, 255);
                StartCoroutine(DisplayButtonParticles(dashButtonSprite));
                break;
        }
    }

    IEnumerator DisplayButtonParticles(tk2dSlicedSprite buttonSprite) {
        // Spawns a pooled particle system at the button's position and tints its start color.
        ParticleSystem buttonParticles = PoolManager.Pools["Pool"].Spawn("ButtonParticles").GetComponent<ParticleSystem>();
        buttonParticles.transform.position = buttonSprite.transform.position;
        buttonParticles.startColor = new Color32(71, 57, 51, 255);
        // The emission box is sized to the button's full rendered width and height, since bounds
        // extents are half-sizes and are doubled here.
        Vector3 boxSize = new Vector3(buttonSprite.GetComponent<Renderer>().bounds.extents.x * 2, buttonSprite.GetComponent<Renderer>().bounds.extents.y * 2, 0);
        var shape = buttonParticles.shape;
        shape.scale = boxSize;
        // Sorted 5 above the button so particles draw over it.
        buttonParticles.GetComponent<SortingLayerExposed>().UpdateOrder(buttonSprite.SortingOrder + 5);
        // Clear removes particles left from the instance's previous use in the pool before it
        // plays again.
        buttonParticles.Clear();
        buttonParticles.Play();
        // After one second the system goes back to the pool under the pool's own transform.
        yield return new WaitForSeconds(1f);
        PoolManager.Pools["Pool"].Despawn(buttonParticles.transform, PoolManager.Pools["Pool"].transform);
    }

    void ToggleShield() {
        if (GC.canTap && !GC.isPause) {
            // Leaving leap hides the leap positions, except in tutorial step 22 where they stay
            // visible.
            if (GC.activeAction == GameController.ActiveAction.leap) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    if (GC.tutorialController.tutorialStep != 22) {
                        GC.interactionController.ToggleLeapPositions(false);
                    }
                } else {
                    GC.interactionController.ToggleLeapPositions(false);
                }
            }

            // Shield can be selected only if it is not already active and the player still holds
            // the shield.
            if (GC.activeAction != GameController.ActiveAction.shield && GC.player.hasShield) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    // Step 2 advances the tutorial and starts its next step. Steps 18, 19, 23 and
                    // 26 select shield without advancing. Any other step ignores the tap.
                    if (GC.tutorialController.tutorialStep == 2) {
                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                        GC.activeAction = GameController.ActiveAction.shield;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    } else if (GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 23 || GC.tutorialController.tutorialStep == 26) {
                        GC.activeAction = GameController.ActiveAction.shield;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    }
                } else {
                    // Coming from throwShield skips the animation, because throw already plays the
                    // shield animation; the sound still plays.
                    bool animateShield = true;
                    if (GC.activeAction == GameController.ActiveAction.throwShield) {
                        animateShield = false;
                    }
                    
                    GC.activeAction = GameController.ActiveAction.shield;
                    ToggleActiveButton();
                    if (animateShield) {
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                    }
                    AudioController.Play("drawShield");
                }
            }
        }
    }

    void ToggleHook() {
        if (GC.canTap && !GC.isPause) {
            if (GC.activeAction == GameController.ActiveAction.leap) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    if (GC.tutorialController.tutorialStep != 22) {
                        GC.interactionController.ToggleLeapPositions(false);
                    }
                } else {
                    GC.interactionController.ToggleLeapPositions(false);
                }
            }

            // Unlike shield and throw, hook needs no shield in hand.
            if (GC.activeAction != GameController.ActiveAction.hook) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    // Step 12 also sets canTap false and clears text bubbles before advancing, so
                    // taps stay blocked until canTap is set again.
                    if (GC.tutorialController.tutorialStep == 12) {
                        GC.canTap = false;
                        GC.tutorialController.RemoveAllTextBubbles();
                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                        GC.activeAction = GameController.ActiveAction.hook;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                        AudioController.Play("drawHook");
                    } else if (GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 30) {
                        GC.activeAction = GameController.ActiveAction.hook;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                        AudioController.Play("drawHook");
                    }
                } else {
                    GC.activeAction = GameController.ActiveAction.hook;
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                    AudioController.Play("drawHook");
                }
            }
        }
    }

    void ToggleThrow() {
        // The hasShield check here prevents selecting throw without the shield. As with shield and
        // hook, the leap positions stay in tutorial step 22.
        if (GC.canTap && !GC.isPause && GC.player.hasShield) {
            if (GC.activeAction == GameController.ActiveAction.leap && !(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial" && GC.tutorialController.tutorialStep == 22)) {
                GC.interactionController.ToggleLeapPositions(false);
            }

            if (GC.activeAction != GameController.ActiveAction.throwShield && GC.player.hasShield) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    // Only step 28 allows throw in the tutorial. It clears bubbles and arrows and
                    // advances the step.
                    if (GC.tutorialController.tutorialStep == 28) {
                        GC.tutorialController.RemoveAllTextBubbles();
                        GC.tutorialController.RemoveAllTutorialArrows();
                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                        GC.activeAction = GameController.ActiveAction.throwShield;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    }
                } else {
                    // Coming from shield skips the shield animation, since it is already playing;
                    // the sound still plays.
                    bool animateShield = true;
                    if (GC.activeAction == GameController.ActiveAction.shield) {
                        animateShield = false;
                    }
                    
                    GC.activeAction = GameController.ActiveAction.throwShield;
                    ToggleActiveButton();
                    if (animateShield) {
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                    }
                    AudioController.Play("drawShield");
                }
            }
        }
    }

    void ToggleDash() {
        // Dash is never selectable in tutorial mode.
        if (GC.canTap && !GC.isPause && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") != "tutorial") {
            if (GC.activeAction == GameController.ActiveAction.leap) {
                GC.interactionController.ToggleLeapPositions(false);
            }
                
            if (GC.activeAction != GameController.ActiveAction.dash) {
                // Dash switches the player to the idle animation and plays no sound.
                GC.activeAction = GameController.ActiveAction.dash;
                ToggleActiveButton();

                StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
            }
        }
    }

    void ToggleLeap() {
        if (GC.canTap && !GC.isPause) {
            // Selecting leap turns the leap positions on; the other toggles turn them off when
            // they switch away from leap.
            if (GC.activeAction != GameController.ActiveAction.leap) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial") {
                    // Step 20 blocks taps, clears bubbles and advances. Step 26 selects leap
                    // without advancing. Other steps ignore the tap.
                    if (GC.tutorialController.tutorialStep == 20) {
                        GC.canTap = false;
                        GC.tutorialController.RemoveAllTextBubbles();
                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());
                        GC.activeAction = GameController.ActiveAction.leap;
                        GC.interactionController.ToggleLeapPositions(true);
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                        AudioController.Play("leap");
                    } else if (GC.tutorialController.tutorialStep == 26) {
                        GC.activeAction = GameController.ActiveAction.leap;
                        GC.interactionController.ToggleLeapPositions(true);
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                        AudioController.Play("leap");
                    }
                } else {
                    GC.activeAction = GameController.ActiveAction.leap;
                    GC.interactionController.ToggleLeapPositions(true);
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                    AudioController.Play("leap");
                }
            }
        }
    }
}
