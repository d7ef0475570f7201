/*
 * Sets the named movie clips under the unit's SWF object to chosen sequences, for the ability
 * indicators and the main animation clip. SetupMimicAbility reads the two ability slots and draws
 * the first indicator state. It also stores the active ability in currentActiveAbility, hands it
 * to the AI component and starts an enemy idle. UpdateMimicAbility redraws the same indicators
 * when the active ability changes. CoChangeEnemyAnimation reads currentActiveAbility to dress an
 * enemy mimic's attack, so one of the ability methods should run first. CoChangePlayerAnimation
 * plays player clips and schedules returns to idle, guarded by playerAnimationCount.
 */
using System.Collections;
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake; every method reads unit.SWF or unit.abilityTypes, so none can run before
    /// Awake.
    /// </summary>
    private Unit unit;
    /// <summary>
    /// Written by SetupMimicAbility and UpdateMimicAbility and read by CoChangeEnemyAnimation when
    /// an enemy mimic attacks, to choose the weapon sequence on its activeAbility_clip.
    /// </summary>
    public Unit.AbilityType currentActiveAbility;
    // Counts the player animations started, so a one-shot only returns to its idle if no newer
    // animation began during its delay.
    private int playerAnimationCount;
    
    private void Awake()
    {
        unit = GetComponent<Unit>();
    }

    /// <summary>
    /// Destroys only this component; the GameObject and its other components stay.
    /// </summary>
    private void OnDespawned()
    {
        Destroy(gameObject.GetComponent<AnimationController>());
    }
    
    /// <summary>
    /// Needs abilityTypes to hold at least two entries, since slots 0 and 1 are read directly.
    /// Every rule matches a clip by name, so a single pass over all clips sets each indicator on
    /// its own.
    /// </summary>
    public void SetupMimicAbility()
    {
        GAF.Core.GAFMovieClip[] childClips = unit.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
        // The resets at the top of each pass are later overwritten in the same pass when a rule
        // matches that clip's name. For example, activeAbility_clip is first set to "empty" and
        // then to "hook".
        foreach (var clip in childClips)
        {
            if(clip.name == "flyingAbility_clip")
            {
                if(unit.canFly)
                    clip.setSequence("flying", true);
                else
                    clip.setSequence("normal", true);
            }
            if(clip.name == "abilityInactive_clip")
            {
                clip.setSequence("empty", true);
            }
            if(clip.name == "activeAbility_clip")
            {
                clip.setSequence("empty", true);
            }
            if(clip.name == "headAbility_clip")
            {
                clip.setSequence("normal", true);
            }
            // With a shield in either slot, the shield clip is shown and the other slot becomes
            // the active ability. For example, [shield, hook] sets activeAbility_clip to "hook"
            // and leaves abilityInactive_clip "empty".
            if (unit.abilityTypes[0] == Unit.AbilityType.shield || unit.abilityTypes[1] == Unit.AbilityType.shield)
            {
                if(clip.name == "shieldAbility_clip")
                {
                    clip.setSequence("shield", true);
                }
                // Stays bomb only when both slots are shield, because neither test below then
                // replaces it.
                Unit.AbilityType abilityType = Unit.AbilityType.bomb;
                if (unit.abilityTypes[0] != Unit.AbilityType.shield)
                    abilityType = unit.abilityTypes[0];
                else
                {
                    if (unit.abilityTypes[1] != Unit.AbilityType.shield)
                        abilityType = unit.abilityTypes[1];
                }
                
                currentActiveAbility = abilityType;
                // Push and teleport are shown on the head clip and leave activeAbility_clip
                // "empty". Any type not listed here leaves the clips at their reset sequences.
                switch (abilityType)
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:
                        if(clip.name == "activeAbility_clip")
                        {
                            clip.setSequence(abilityType.ToString(), true);
                        }
                        if(clip.name == "headAbility_clip")
                        {
                            clip.setSequence("normal", true);
                        }

                        break;
                    case Unit.AbilityType.push:
                        
                        if(clip.name == "headAbility_clip")
                        {
                            clip.setSequence("pushActive", true);
                        }

                        break;
                    case Unit.AbilityType.teleport:
                        if(clip.name == "headAbility_clip")
                        {
                            clip.setSequence("teleportActive", true);
                        }
                        break;
                }
            }
            else
            {
                if(clip.name == "shieldAbility_clip")
                {
                    clip.setSequence("empty", true);
                }

                // Without a shield, slot 0 is always the active ability. For example, [ranged,
                // push] gives activeAbility_clip "ranged", leaves abilityInactive_clip "empty",
                // and the rule below sets the head clip to "pushInactive".
                currentActiveAbility = unit.abilityTypes[0];
                switch (unit.abilityTypes[0])
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:
                        if(clip.name == "activeAbility_clip")
                        {
                            clip.setSequence(unit.abilityTypes[0].ToString(), true);
                        }

                        break;
                }
                // The inactive clip shows slot 1 only for the four weapon types; push and teleport
                // in slot 1 appear on the head clip instead.
                switch (unit.abilityTypes[1])
                {
                    case Unit.AbilityType.meele:
                    case Unit.AbilityType.ranged:
                    case Unit.AbilityType.hook:
                    case Unit.AbilityType.bomb:
                        if(clip.name == "abilityInactive_clip")
                        {
                            clip.setSequence(unit.abilityTypes[1].ToString(), true);
                        }

                        break;
                }
                // When neither slot is push or teleport, the head clip goes back to "normal", and
                // continue skips the head rules that follow for this clip.
                if (unit.abilityTypes[0] != Unit.AbilityType.push && unit.abilityTypes[0] != Unit.AbilityType.teleport)
                {
                    if (unit.abilityTypes[1] != Unit.AbilityType.teleport && unit.abilityTypes[1] != Unit.AbilityType.push)
                    {
                        if (clip.name == "headAbility_clip")
                        {
                            clip.setSequence("normal", true);
                        }
                        continue;
                    }
                }

                // When both slots are push or teleport, slot 0 chooses the combined head sequence.
                // For example, [push, teleport] gives "teleportPushInactive", and [teleport, push]
                // gives "teleportPushActive".
                if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[0] == Unit.AbilityType.teleport)
                {
                    if (unit.abilityTypes[1] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.push)
                    {
                        if (unit.abilityTypes[0] == Unit.AbilityType.teleport)
                        {
                            if (clip.name == "headAbility_clip")
                            {
                                clip.setSequence("teleportPushActive", true);
                            }
                        }
                        else if (unit.abilityTypes[0] == Unit.AbilityType.push)
                        {
                            if (clip.name == "headAbility_clip")
                            {
                                clip.setSequence("teleportPushInactive", true);
                            }
                           
                        }
                        continue;
                    }
                }

                // Only one head ability is present; push is checked before teleport, and it is
                // shown as active in slot 0 and as inactive in slot 1.
                if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[1] == Unit.AbilityType.push)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence(unit.abilityTypes[0] == Unit.AbilityType.push ? "pushActive" : "pushInactive", true);
                    }
                    
                }
                else if (unit.abilityTypes[0] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.teleport)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence(unit.abilityTypes[0] == Unit.AbilityType.teleport ? "teleportActive" : "teleportInactive", true);
                    }
                }
            }


        }

        // The AI component must be on the same object. GetComponent returns null when it is
        // missing, and this assignment then throws.
        GetComponent<AI>().nextAbilityType = currentActiveAbility;
        // The int overload of Random.Range excludes its upper bound, so the idle starts at a frame
        // from 1 to 19. Any value other than 99 is used as that start frame.
        StartCoroutine(CoChangeEnemyAnimation(EnemyAnimation.idle, Random.Range(1, 20)));
    }
    
    /// <summary>
    /// Redraws only the active, inactive and head indicators; the shield and flying clips and the
    /// AI component are not touched. Any argument that differs from slot 0 makes slot 1 the active
    /// one. For example, slots [hook, bomb] with bomb give active bomb and inactive hook.
    /// </summary>
    public void UpdateMimicAbility(Unit.AbilityType activeAbilityType)
    {
        currentActiveAbility = activeAbilityType;
        Unit.AbilityType activeType = Unit.AbilityType.bomb;
        Unit.AbilityType inactiveType = Unit.AbilityType.bomb;
        // If both slots hold the same type, this branch is always taken.
        if (activeAbilityType == unit.abilityTypes[0])
        {
            activeType = unit.abilityTypes[0];
            inactiveType = unit.abilityTypes[1];
        }
        else
        {
            activeType = unit.abilityTypes[1];
            inactiveType = unit.abilityTypes[0];
        }
        GAF.Core.GAFMovieClip[] childClips = unit.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
        foreach (var clip in childClips)
        {
            // Each pass resets these three clips first; the rules below overwrite them within the
            // same pass.
            if(clip.name == "activeAbility_clip")
            {
                clip.setSequence("empty", true);
            }
            if(clip.name == "abilityInactive_clip")
            {
                clip.setSequence("empty", true);
            }
            if(clip.name == "headAbility_clip")
            {
                clip.setSequence("normal", true);
            }
            
            switch (activeType)
            {
                case Unit.AbilityType.meele:
                case Unit.AbilityType.ranged:
                case Unit.AbilityType.hook:
                case Unit.AbilityType.bomb:
                    if(clip.name == "activeAbility_clip")
                    {
                        clip.setSequence(activeType.ToString(), true);
                    }

                    break;
            }
            switch (inactiveType)
            {
                case Unit.AbilityType.meele:
                case Unit.AbilityType.ranged:
                case Unit.AbilityType.hook:
                case Unit.AbilityType.bomb:
                    if(clip.name == "abilityInactive_clip")
                    {
                        clip.setSequence(inactiveType.ToString(), true);
                    }

                    break;
            }
            // When both slots are push or teleport, the active type chooses the combined head
            // sequence. Continue then skips the single-ability rules for this clip.
            if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[0] == Unit.AbilityType.teleport)
            {
                if (unit.abilityTypes[1] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.push)
                {
                    if (activeType == Unit.AbilityType.teleport)
                    {
                        if (clip.name == "headAbility_clip")
                        {
                            clip.setSequence("teleportPushActive", true);
                        }
                    }
                    else if(activeType == Unit.AbilityType.push)
                    {
                        if (clip.name == "headAbility_clip")
                        {
                            clip.setSequence("teleportPushInactive", true);
                        }
                           
                    }
                    continue;
                }
            }

            // Push is checked before teleport. For example, [meele, teleport] with meele active
            // sets the head clip to "teleportInactive" and activeAbility_clip to "meele".
            if (unit.abilityTypes[0] == Unit.AbilityType.push || unit.abilityTypes[1] == Unit.AbilityType.push)
            {
                if (activeType == Unit.AbilityType.push)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence("pushActive", true);
                    }    
                }
                else if (inactiveType == Unit.AbilityType.push)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence("pushInactive", true);
                    }    
                }
            }
            else if (unit.abilityTypes[0] == Unit.AbilityType.teleport || unit.abilityTypes[1] == Unit.AbilityType.teleport)
            {
                if (activeType == Unit.AbilityType.teleport)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence("teleportActive", true);
                    }    
                }
                else if (inactiveType == Unit.AbilityType.teleport)
                {
                    if(clip.name == "headAbility_clip")
                    {
                        clip.setSequence("teleportInactive", true);
                    }    
                }
            }
        }
        
        // Restarts the idle at a random frame from 1 to 19, as SetupMimicAbility does.
        StartCoroutine(CoChangeEnemyAnimation(EnemyAnimation.idle, Random.Range(1, 20)));
    }

    /// <summary>
    /// A frame of 99 means start at frame 1; any other value is cast to uint and played from there.
    /// An enemy mimic that can fly gets "Flying" added to both names. For example, attack becomes
    /// the sequence "attackFlying" and plays the sub clip "attackFlying_clip".
    /// </summary>
    public IEnumerator CoChangeEnemyAnimation(EnemyAnimation anim, int frame = 99)
    {
        GAF.Core.GAFMovieClip[] childClips = unit.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
        foreach (var mainClip in childClips)
        {
            if(mainClip.name == "anim_clip")
            {
                if (unit.unitType == Unit.UnitType.enemyMimic)
                {
                    if (unit.canFly)
                        mainClip.setSequence(anim + "Flying", true);
                    else
                        mainClip.setSequence(anim.ToString(), true);
                }
                else
                {
                    mainClip.setSequence(anim.ToString(), true);
                }

                // Unity's GetComponentsInChildren includes mainClip itself, but its name never
                // matches an animation clip name.
                GAF.Core.GAFMovieClip[] subClips = mainClip.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
                foreach (var subClip in subClips)
                {
                    if (unit.unitType == Unit.UnitType.enemyMimic)
                    {
                        if (unit.canFly)
                        {
                            if(subClip.name == anim + "Flying_clip")
                            {
                                if(frame == 99)
                                    subClip.gotoAndPlay(1);
                                else
                                    subClip.gotoAndPlay((uint)frame);
                            
                            }
                        }
                        else
                        {
                            if(subClip.name == anim + "_clip")
                            {
                                if(frame == 99)
                                    subClip.gotoAndPlay(1);
                                else
                                    subClip.gotoAndPlay((uint)frame);
                            
                            }
                        }

                        // For a mimic attack, every sub clip is searched, not only the matched
                        // one. Any activeAbility_clip found gets the current weapon's name. Push,
                        // teleport and shield leave it unchanged.
                        if (anim == EnemyAnimation.attack)
                        {
                            switch (currentActiveAbility)
                            {
                                case Unit.AbilityType.meele:
                                case Unit.AbilityType.ranged:
                                case Unit.AbilityType.hook:
                                case Unit.AbilityType.bomb:
                                    GAF.Core.GAFMovieClip[] attackSubClips = subClip.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
                                    foreach (var attackSubClip in attackSubClips)
                                    {
                                        if(attackSubClip.name == "activeAbility_clip")
                                        {
                                            attackSubClip.setSequence(currentActiveAbility.ToString(), true);
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Other unit types never add the Flying suffix and do not dress the attack
                        // clip.
                        if(subClip.name == anim + "_clip")
                        {
                            if(frame == 99)
                                subClip.gotoAndPlay(1);
                            else
                                subClip.gotoAndPlay((uint)frame);
                            
                        }
                    }

                    
                }
            }
        }
        // All the work above runs before this first yield, inside the StartCoroutine call itself;
        // the yield only ends the coroutine a frame later.
        yield return null;
    }
    
    /// <summary>
    /// Looks up "_ANIM_clip" and plays the sub clip named after the animation. A frame of 99 means
    /// frame 1, as in CoChangeEnemyAnimation.
    /// </summary>
    public IEnumerator CoChangePlayerAnimation(PlayerAnimation anim, int frame = 99)
    {
        // The pre-increment stamps this call with a number. Any later call raises the counter, so
        // an earlier delayed return sees a mismatch. For example, a hook stamped 5 followed by a
        // leap stamped 6 within 0.5 s skips the hookIdle.
        int animationNumber = ++playerAnimationCount;
        GAF.Core.GAFMovieClip[] childClips = unit.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
        foreach (var clip in childClips)
        {
            if(clip.name == "_ANIM_clip")
            {

                clip.setSequence(anim.ToString(), true);
                GAF.Core.GAFMovieClip[] subClips = clip.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
                foreach (var subClip in subClips)
                {
                    
                    if(subClip.name == anim + "_clip")
                    {
                        if(frame == 99)
                            subClip.gotoAndPlay(1);
                        else
                            subClip.gotoAndPlay((uint)frame);

                        // equip_clip shows gear that depends on the animation. Hook animations
                        // show the shield or nothing, and shield animations show the hook. Idle,
                        // leap and stun show the hook, with the shield added when hasShield is
                        // set. Exit matches no case and leaves equip_clip unchanged.
                        GAF.Core.GAFMovieClip[] subsubClips = subClip.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
                        foreach (var subsubClip in subsubClips)
                        {
                            if(subsubClip.name == "equip_clip")
                            {
                                switch (anim)
                                {
                                    case PlayerAnimation.hook:
                                    case PlayerAnimation.hookActive:
                                    case PlayerAnimation.hookIdle:
                                    case PlayerAnimation.hookInactive:
                                    case PlayerAnimation.hookThrow:
                                        if (unit.hasShield)
                                        {
                                            subsubClip.setSequence("shield", true);
                                        }
                                        else
                                        {
                                            subsubClip.setSequence("empty", true);
                                        }

                                        break;

                                    case PlayerAnimation.shield:
                                    case PlayerAnimation.shieldActive:
                                    case PlayerAnimation.shieldIdle:
                                    case PlayerAnimation.shieldInactive:
                                    case PlayerAnimation.shieldThrow:
                                    case PlayerAnimation.shieldBash:
                                        subsubClip.setSequence("hook", true);
                                        break;

                                    case PlayerAnimation.idle:
                                    case PlayerAnimation.leap:
                                    case PlayerAnimation.leapUp:
                                    case PlayerAnimation.leapDown:
                                    case PlayerAnimation.stun:
                                        if (unit.hasShield)
                                            subsubClip.setSequence("hookandshield", true);
                                        else
                                            subsubClip.setSequence("hook", true);

                                        break;
                                }
                            }
                        }
                        // One-shot hook and shield animations go back to their idle after a fixed
                        // delay: 0.5 s for the hook, 0.4 s for the shield, unless another animation
                        // was started meanwhile. The first coroutine is still running when it
                        // starts the next one.
                        switch (anim)
                        {
                            case PlayerAnimation.hook:
                            case PlayerAnimation.hookInactive:
                                yield return new WaitForSeconds(0.5f);
                                // hookIdle and shieldIdle are not in this switch, so the follow-up
                                // call has no delay and the chain stops there. The follow-up still
                                // raises the counter.
                                if (animationNumber == playerAnimationCount)
                                    StartCoroutine(CoChangePlayerAnimation(PlayerAnimation.hookIdle));
                                break;
                            case PlayerAnimation.shield:
                            case PlayerAnimation.shieldInactive:
                                yield return new WaitForSeconds(0.4f);
                                if (animationNumber == playerAnimationCount)
                                    StartCoroutine(CoChangePlayerAnimation(PlayerAnimation.shieldIdle));
                                break;
                        }    
                            
                    }
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Member names are used as sequence and clip names through ToString, so renaming one changes
    /// which clip is looked up.
    /// </summary>
    public enum EnemyAnimation
    {
        idle,
        attack,
        stun,
        idleStun,
        leapStunUp,
        leapStunDown,
        stunStun,
        leapUp,
        leapDown
    }
    
    /// <summary>
    /// As with EnemyAnimation, these names become sequence names and "&lt;name&gt;_clip" sub clip
    /// names.
    /// </summary>
    public enum PlayerAnimation
    {
        idle,
        hook,
        hookActive,
        hookIdle,
        hookInactive,
        hookThrow,
        shield,
        shieldActive,
        shieldIdle,
        shieldInactive,
        shieldThrow,
        shieldBash,
        leap,
        leapUp,
        leapDown,
        stun, 
        exit
    };
}
