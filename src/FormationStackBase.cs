/*
 * Holds the state shared by formation stacks and drives their timed visuals from Update. These
 * cover a delayed damage clip, a dying fade-out, a queued arrow flight, the heal effect's lifetime
 * and the removal of a moving attack copy. The class-specific code sets these flags and timers;
 * Update counts them down with Time.deltaTime and acts once they drop below zero. A copy is
 * removed when destructionTime has run out and OnComplete has set readyForDestruction, or at once
 * in OnComplete if its clip has stopped. Either way, attackCompletedEvent fires first.
 */
using UnityEngine;
using System.Collections.Generic;
using GameEngineLib;

public class FormationStackBase : GameBaseObject
{
    /// <summary>
    /// Damage total from TakeHit, negative for healing; CheckForDeaths sets it back to 0.
    /// </summary>
    public int lostStackAmount;
    /// <summary>
    /// Owner id whose heroes the indicators count; 0 counts every owner.
    /// </summary>
    public uint highlighttablePlayer;
    public EnumHeroClassIds classId;
    public Animation meshAnimator;
    public Animation horseAnimator;
    public UnitDamageHealEffect effects;

    public GameObject visualizationInfoPrefab;
    public UnitHeroVisualizationInfo visInfo;
    public bool skipAnimations;

    public GameObject attackingInstance;
    public bool isAttackingInstance;
    public bool readyForDestruction;
    public bool delayedTakeHit;
    public float delayedHitremaining;

    public Vector3[] arrowPath;
    public bool arrowlaunched;
    public bool soldierDying;

    public string unitBasePrefix = string.Empty;
    public string animationPrefix = string.Empty;
    public string genericDamageString = "soldier_1generic_damage";

    /// <summary>
    /// Side of the battle, that display this unit
    /// </summary>
    public bool attackSide = true;
    public int highlightedIndex = int.MaxValue;

    public float destructionTime = 1;
    public float healAttackTime = 1;
    public float arrowLaunchDelay = 0.35f;
    public float dieTime = 1.0f;

    public GameObject arrowPrefab;
    public GameObject arrowInstance;
    public Transform attackPositionInstance;

    public Vector3 attackPosition = Vector3.zero;
    public Vector3 actualTargetPosition = Vector3.zero;
    public bool wholeStackDied;
    public bool diedInThisTurn;
    public bool isHero = true;

    public GameObject launchedAttackingInstace;

    /// <summary>
    /// Subtracted from the shown hero count; it is 1 while part of the stack is away attacking.
    /// </summary>
    public int stackDecreaserDuringAttack;

    public delegate void AttackCompleted();
    public event AttackCompleted attackCompletedEvent;

    public List<GameObject> activeChilds = new List<GameObject>();

    /// <summary>
    /// Chooses which of the two sliders the info panel uses, by side, and hides the other one;
    /// visInfo must already be set.
    /// </summary>
    public void SelectSlider()
    {
        if (attackSide)
        {
            visInfo.heroSlider = visInfo.sliderInverted;
            visInfo.sliderNormal.gameObject.SetActive(false);
        }
        else
        {
            visInfo.heroSlider = visInfo.sliderNormal;
            visInfo.sliderInverted.gameObject.SetActive(false);
        }
    }
    public void Update()
    {
        if(delayedTakeHit == true)
        {
            delayedHitremaining -= Time.deltaTime;
            if(delayedHitremaining < 0)
            {
                delayedTakeHit = false;
                if (classId == EnumHeroClassIds.g_HERO_CLASS_HORSEMAN)
                {
                    PlayAnimation("soldier_horseman_damage");
                    PlayHorseAnimation("horse_damage");
                }
                else
                {
                    PlayAnimation(genericDamageString);
                }
            }
        }


        // After dieTime seconds, hides every object in activeChilds and the info panel. This runs
        // once, because soldierDying is cleared.
        if (soldierDying == true)
        {
            dieTime -= Time.deltaTime;
            if (dieTime < 0)
            {
                for (int i = 0; i < activeChilds.Count; i++)
                {
                    activeChilds[i].gameObject.SetActive(false);
                }
                visInfo.gameObject.SetActive(false);
                soldierDying = false;
            }
        }

        if (arrowlaunched == true)
        {
            arrowLaunchDelay -= Time.deltaTime;
            if (arrowLaunchDelay < 0)
            {
                arrowlaunched = false;
                if (arrowInstance != null && gameObject != null)
                {
                    iTween.MoveTo(arrowInstance, iTween.Hash("path", arrowPath, "orienttopath", true, "time", BattleViewUI.Instance().arrowFlightTime * BattleViewUI.Instance().scale, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteArrow", "oncompletetarget", gameObject));
                }
            }
        }

        if (effects != null && effects.iAmHealing.activeSelf)
        {
            healAttackTime -= Time.deltaTime;
            if (healAttackTime < 0)
            {
                effects.iAmHealing.SetActive(false);
            }
        }

        // A copy is destroyed only after destructionTime runs out and OnComplete has marked it
        // ready. The event fires first so the original stack can show itself again, and the return
        // stops Update from touching the destroyed object.
        if (isAttackingInstance == true)
        {
            destructionTime -= Time.deltaTime;
            if (destructionTime < 0 && readyForDestruction == true)
            {
                Log("FormationUnitStack::Update - Destroy attacking instance");
                if (attackCompletedEvent != null)
                {
                    attackCompletedEvent();
                }
                DestroyImmediate(gameObject);
                return;
            }
        }
        else
        {
            // Original stacks fall back to the idle clips whenever the current clip ends, except
            // after the whole stack died, so the death pose stays.
            if (!meshAnimator.isPlaying && wholeStackDied == false)
            {
                PlayAnimation(unitBasePrefix + animationPrefix + "_idleBattle");
                PlayHorseAnimation("horse_idleBattle");

            }
        }
    }



    /// <summary>
    /// Plays the death clip once for a fully dead stack. diedInThisTurn, set by TakeHit, is cleared
    /// here, so later calls replay nothing unless force is true. Horsemen use fixed clip names plus
    /// a horse clip; other heroes build the name from the prefixes. lostStackAmount is reset on
    /// every call, whether the stack died or not.
    /// </summary>
    public void CheckForDeaths(bool force = false)
    {
        if (wholeStackDied == true)
        {
            if (diedInThisTurn == true || force == true)
            {
                diedInThisTurn = false;
                if (isHero == false)
                {
                    if (classId == EnumHeroClassIds.g_HERO_CLASS_HORSEMAN)
                    {
                        PlayAnimation("soldier_horseman_deathFall");
                        PlayHorseAnimation("horse_deathFall");
                    }
                    else
                    {
                        PlayAnimation("soldier_1generic_deathFall");
                    }
                }
                else
                {
                    if (classId == EnumHeroClassIds.g_HERO_CLASS_HORSEMAN)
                    {
                        PlayAnimation("hero_horseman_deathFall");
                        PlayHorseAnimation("horse_deathFall");
                    }
                    else
                    {
                        PlayAnimation(unitBasePrefix + animationPrefix + "_deathFall");
                    }
                }
            }
        }
        lostStackAmount = 0;
    }

    /// <summary>
    /// Does nothing while animations are skipped or when meshAnimator has no clip of that name, so
    /// a missing clip is ignored. CrossFade blends from the current clip.
    /// </summary>
    public void PlayAnimation(string name)
    {
        if (skipAnimations == true)
        {
            return;
        }
        if (meshAnimator[name] != null)
        {
            meshAnimator.CrossFade(name);

        }
    }

    /// <summary>
    /// Follows the same rules as PlayAnimation, and also does nothing for stacks without a horse.
    /// </summary>
    public void PlayHorseAnimation(string name)
    {
        if (skipAnimations == true)
        {
            return;
        }
        if (horseAnimator != null && horseAnimator[name] != null)
        {
            horseAnimator.CrossFade(name);
        }
    }

    public void SkipAnimations(bool skip)
    {
        skipAnimations = skip;
    }
    /// <summary>
    /// Called by iTween when the arrow reaches the end of arrowPath.
    /// </summary>
    void OnCompleteArrow()
    {
        if (arrowInstance != null)
        {
            Destroy(arrowInstance);
        }
    }

    /// <summary>
    /// Called by iTween when the copy arrives. If its attack animation has already ended, the copy
    /// is destroyed at once after firing the completion event. Otherwise Update destroys it
    /// later.
    /// </summary>
    void OnComplete()
    {
        Log("FormationUnitStack::OnComplete");
        readyForDestruction = true;
        if (!meshAnimator.isPlaying)
        {
            Log("FormationUnitStack::Oncomplete - destroy attacking instance immediately");
            if (attackCompletedEvent != null)
            {
                attackCompletedEvent();
            }
            DestroyImmediate(gameObject);
        }
    }

}
