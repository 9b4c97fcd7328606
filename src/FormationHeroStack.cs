/*
 * Shows one battle formation slot holding heroes of a single class: an array of hero slots, each
 * with an owner and a health value, drives the count label and health slider, and battle events
 * drive the animations. ClearAll must size the arrays before AddHero fills them. Initialize must
 * create visInfo first, because AddHero, TakeHit and Attack refresh the indicators through it.
 * TakeHit records health changes and flags a fully dead stack. Attack sends a moving copy of this
 * object toward the target, starts a heal effect, or queues an arrow that the base class Update
 * flies later. Highlighting a player limits the indicators to that owner's heroes.
 */
using UnityEngine;
using GameEngineLib;

public class FormationHeroStack : FormationStackBase
{
    /// <summary>
    /// One hero slot. A health of -1 marks an empty slot, as ClearAll fills it. The health &gt;= 0
    /// checks throughout treat only filled slots as heroes, and a health of 0 as a dead hero that
    /// is still present.
    /// </summary>
    public class HeroStack
    {
        public int battleIndex;
        public uint ownerId;
        public int health;
        /// <summary>
        /// Set once at construction, so SetUnitIndicators can show current health as a fraction of
        /// it.
        /// </summary>
        public int originalHealth;
        public EnumHeroClassIds unitClass;
        public HeroStack(int ind, uint owner, int hp, EnumHeroClassIds uClass)
        {
            battleIndex = ind;
            originalHealth = hp;
            ownerId = owner;
            health = hp;
            unitClass = uClass;
        }
    }

    /// <summary>
    /// Indexed by battle slot. ClearAll sizes it, AddHero fills it and TakeHit changes health in
    /// it.
    /// </summary>
    private HeroStack[] heroStacks;
    /// <summary>
    /// Built from separate instances alongside heroStacks, so health changes made through
    /// heroStacks do not reach these entries.
    /// </summary>
    private HeroStack[] heroStacksOriginal;
    /// <summary>
    /// Sum of the health values passed to AddHero since the last ClearAll; TakeHit does not change
    /// it.
    /// </summary>
    public int totalHealth;
    private int currentStackAmount;
    /// <summary>
    /// Counts heroes with health above 0 that pass the highlight filter, recomputed by
    /// SetUnitIndicators. Attack reads it to decide whether the whole stack moves.
    /// </summary>
    private int aliveHeroCount;

    private int totalCurrentHealth;
    private int totalHeroCount;
    private int totalOriginalHealth;

    /// <summary>
    /// Slot left out of the slider sums while stackDecreaserDuringAttack is above 0.
    /// </summary>
    private int currentAttackingIndex;

    /// <summary>
    /// Picks the animation prefix for the class only while visInfo is unset, so a copy made in
    /// Attack keeps the prefixes copied from this object. Clip names are built as prefix plus
    /// suffix: hero_ + archer + _idleBattle gives hero_archer_idleBattle. A class outside the
    /// switch leaves animationPrefix unchanged.
    /// </summary>
    void Awake()
    {
        if (visInfo == null)
        {
            unitBasePrefix = "hero_";
            switch (classId)
            {
                case EnumHeroClassIds.g_HERO_CLASS_ARCHER:
                    animationPrefix = "archer";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
                    animationPrefix = "axe";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_HEALER:
                    animationPrefix = "shaman";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
                    animationPrefix = "horseman";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_ROGUE:
                    animationPrefix = "dagger";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
                    animationPrefix = "spear";
                    break;

                case EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
                    animationPrefix = "sword";
                    break;

                default:
                    break;
            }
        }
        PlayAnimation(unitBasePrefix + animationPrefix + "_idleBattle");
        PlayHorseAnimation("horse_idleBattle");
    }



    /// <summary>
    /// Builds this object's visuals and must run before AddHero, since SetUnitIndicators writes to
    /// visInfo. The info panel is scaled to 0.01 and turned 90 degrees about Y. On the attacking
    /// side it is turned a further 180 degrees. SelectSlider has to follow the creation of visInfo
    /// because it reads its sliders.
    /// </summary>
    public void Initialize(bool isAttacking, GameObject effect, GameObject attackPosPrefab, GameObject arrow)
    {
        arrowPrefab = arrow;

        attackPositionInstance = NGUITools.AddChild(gameObject, attackPosPrefab).transform.GetChild(0);

        attackSide = isAttacking;
        visInfo = NGUITools.AddChild(gameObject, visualizationInfoPrefab).GetComponent<UnitHeroVisualizationInfo>();
        visInfo.gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        visInfo.gameObject.transform.Rotate(new Vector3(0, 90, 0));
        SelectSlider();
        visInfo.heroSlider.sliderValue = 1;
        effects = NGUITools.AddChild(gameObject, effect).GetComponent<UnitDamageHealEffect>();
        if (isAttacking)
        {
            if(visInfo == null)
            {
                Awake();
            }
            visInfo.gameObject.transform.Rotate(new Vector3(0, 180, 0));
        }
    }

   /// <summary>
   /// Plays the attack of the hero in slot index. It returns false when unitClass differs from this
   /// stack's class, when the slot is empty, or when a non-archer's inflictedDamage is 0. A
   /// positive inflictedDamage moves a copy of this object to attackPosition, a negative one starts
   /// the heal effect, and an archer shoots an arrow at actualTarget whatever the damage. When
   /// another player is highlighted, or animations are skipped, nothing is shown and true is
   /// returned.
   /// </summary>
   public bool Attack(int index, EnumHeroClassIds unitClass, uint playerId, Transform attackPosition, int inflictedDamage, Transform actualTarget)
    {
        if (unitClass == classId)
        {
            if (heroStacks[index].health >= 0)
            {
                if (skipAnimations)
                {
                    return true;
                }

                int distanceMover = 0;
                // True when the attacker is the highlighted player or no player is highlighted
                // (0).
                bool higllightOrEmpty = playerId == highlighttablePlayer || highlighttablePlayer == 0;

                if (higllightOrEmpty)
                {
                    if (attackPosition == null)
                    {
                        LogError("FormationUnitStack::Attack - position null, this should not happen, attacking hero id: " + playerId + ", class: " + unitClass);
                    }
                    else
                    {
                        if (unitClass != EnumHeroClassIds.g_HERO_CLASS_ARCHER)
                        {
                            if (inflictedDamage > 0)
                            {
                                LogError("FormationHeroStack::Attack - hero attacked, class: " + unitClass + ", inflicted damage: " + inflictedDamage);
                                // Only one moving copy exists at a time: a copy still tweening
                                // from an earlier attack is stopped and destroyed first.
                                if (launchedAttackingInstace != null)
                                {
                                    iTween.Stop(launchedAttackingInstace);
                                    DestroyImmediate(launchedAttackingInstace);
                                    launchedAttackingInstace = null;
                                }


                                // Adds a clone of this whole object under the same parent, placed
                                // and turned like it. The clone's own FormationHeroStack component
                                // then carries the attack.
                                launchedAttackingInstace = NGUITools.AddChild(gameObject.transform.parent.gameObject, gameObject);
                                launchedAttackingInstace.transform.position = gameObject.transform.position;
                                launchedAttackingInstace.transform.rotation = gameObject.transform.rotation;
                                FormationHeroStack fHS = launchedAttackingInstace.GetComponent<FormationHeroStack>();
                                fHS.meshAnimator.gameObject.SetActive(true);
                                if (fHS.horseAnimator != null)
                                {
                                    fHS.horseAnimator.gameObject.SetActive(true);
                                }
                                fHS.isAttackingInstance = true;
                                fHS.visInfo.heroSlider.gameObject.SetActive(false);


                                // The clone's slots are rebuilt from current health, and AddHero
                                // stores that as originalHealth too, so the clone's slider is
                                // measured against current health. Empty slots pass -1 and stay
                                // empty. Every entry carries classId, so each one matches the
                                // clone's copied class.
                                fHS.ClearAll(heroStacks.Length);
                                for (int i = 0; i < heroStacks.Length; i++)
                                {
                                    fHS.AddHero(i, heroStacks[i].unitClass, heroStacks[i].ownerId, heroStacks[i].health);
                                }


                                // Highlighting the attacker on the clone limits its indicators to
                                // that player's heroes; SetUnitIndicators below recounts them.
                                fHS.highlighttablePlayer = playerId;
                                fHS.highlightedIndex = index;

                                fHS.PlayAnimation(unitBasePrefix + animationPrefix + "_attack");
                                fHS.PlayHorseAnimation("horse_attack");
                                // The clone's info panel is hidden when BattleViewUI.amIAttacking
                                // is set and this stack's attackSide is false.
                                if(BattleViewUI.amIAttacking == true && attackSide == false)
                                {
                                    fHS.visInfo.gameObject.SetActive(false);
                                }

                                fHS.SetUnitIndicators();


                                // With at most one living hero, the clone stands for the whole
                                // stack. The original hides and reappears through
                                // AttackInstanceCompleted when the clone raises
                                // attackCompletedEvent just before it is destroyed. Otherwise the
                                // original stays visible and shows one hero fewer (3 alive show
                                // 2), with the attacking slot left out of the slider.
                                if (aliveHeroCount <= 1)
                                {
                                    LogError("FormationHeroStack::AttackIfPossible - whole stack attacks");
                                    fHS.attackCompletedEvent += AttackInstanceCompleted;
                                    visInfo.gameObject.SetActive(false);
                                    meshAnimator.gameObject.SetActive(false);
                                    if (horseAnimator != null)
                                    {
                                        horseAnimator.gameObject.SetActive(false);
                                    }
                                }
                                else
                                {
                                    LogError("FormationHeroStack::AttackIfPossible - part of the stack attacks");
                                    stackDecreaserDuringAttack = 1;
                                    currentAttackingIndex = index;
                                    SetUnitIndicators();
                                }
                                // distanceMover is 0 here, so the position is copied unchanged.
                                // The tween moves linearly and turns toward the target over
                                // attackMoveTime times scale seconds. It then calls OnComplete on
                                // the clone, which marks the clone ready for destruction.
                                fHS.attackPosition = new Vector3(attackPosition.position.x, attackPosition.position.y, attackPosition.position.z + distanceMover);
                                fHS.actualTargetPosition = new Vector3(actualTarget.position.x, actualTarget.position.y, actualTarget.position.z);
                                iTween.MoveTo(fHS.gameObject, iTween.Hash("position", fHS.attackPosition, "looktarget", fHS.actualTargetPosition, "looktime", BattleViewUI.Instance().attackMoveTime * BattleViewUI.Instance().scale, "time", BattleViewUI.Instance().attackMoveTime * BattleViewUI.Instance().scale, "easetype", iTween.EaseType.linear, "oncomplete", "OnComplete", "oncompletetarget", fHS.gameObject, "onupdatetarget", fHS.gameObject, "onupdate", "OnUpdate"));
                            }
                            else if (inflictedDamage < 0)
                            {
                                LogError("FormationHeroStack::Attack - hero heals, class: " + unitClass + ", inflicted damage: " + inflictedDamage);
                                // The heal effect stays on for generalTurnPerioid times scale
                                // seconds; the base Update counts healAttackTime down and hides
                                // the effect below zero. Setting the clip time to 0 replays it
                                // from the start even if it was already playing.
                                healAttackTime = BattleViewUI.Instance().generalTurnPerioid * BattleViewUI.Instance().scale;
                                effects.iAmHealing.SetActive(true);
                                effects.iAmHealing.animation["Default Take"].time = 0;
                                effects.iAmHealing.animation.Play();
                            }
                            else
                            {
                                LogError("FormationHeroStack::Attack - hero didn't attack, damage: " + inflictedDamage);
                                return false;
                            }

                        }
                        else
                        {
                            // Both ends are raised by 0.5, and the middle point lies halfway
                            // between them, lifted by 3, which gives an arc. From (0,0,0) to a
                            // target at (10,0,0), the path runs (0,0.5,0), (5,3.5,0), (10,0.5,0).
                            Vector3 start = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
                            Vector3 inBetween = new Vector3(actualTarget.position.x, actualTarget.position.y + 0.5f, actualTarget.position.z + distanceMover);

                            Vector3 moveTowards = Vector3.MoveTowards(start, inBetween, Vector3.Distance(start, inBetween) / 2);

                            moveTowards.y += 3;
                            arrowInstance = NGUITools.AddChild(gameObject, arrowPrefab);
                            arrowPath = new Vector3[]{
                                    start,
                                    moveTowards,
                                    inBetween
                                };
                            arrowInstance.transform.position = start;
                            // The arrow does not fly yet. The base Update waits arrowLaunchDelay
                            // seconds, then tweens it along arrowPath, and OnCompleteArrow
                            // destroys it on arrival.
                            arrowlaunched = true;
                            arrowLaunchDelay = BattleViewUI.Instance().arrowLaunchDelay * BattleViewUI.Instance().scale;
                            PlayAnimation(unitBasePrefix + animationPrefix + "_attack");
                            PlayHorseAnimation("horse_attack");
                        }
                    }
                }
                // Also reached when attackPosition is null or the attacker isn't highlighted, so
                // true does not mean anything was shown.
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Handler for the clone's attackCompletedEvent, subscribed only when the whole stack moved. It
    /// shows this object again, clears the one-hero reduction and returns to the idle clips.
    /// </summary>
    void AttackInstanceCompleted()
    {
        LogError("FormationHeroStack::AttackInstanceCompleted");
        visInfo.gameObject.SetActive(true);
        meshAnimator.gameObject.SetActive(true);
        if (horseAnimator != null)
        {
            horseAnimator.gameObject.SetActive(true);
        }
        stackDecreaserDuringAttack = 0;
        SetUnitIndicators();
        PlayAnimation(unitBasePrefix + animationPrefix + "_idleBattle");
        PlayHorseAnimation("horse_idleBattle");
    }

    /// <summary>
    /// Applies the new health currentHP to slot index and returns the damage taken. The result is
    /// positive for a loss and negative for a gain. It is 0 for no change, a different class or an
    /// empty slot. Stored health 50 and currentHP 30 give a difference of -20, play the damage
    /// effect and return 20; currentHP 70 plays the heal effect and returns -20. The difference
    /// uses currentHP before the clamp, so stored 10 and currentHP -5 store 0 but return 15.
    /// </summary>
    public int TakeHit(int index, EnumHeroClassIds unitClass, uint playerId, int currentHP, bool isReversed, EnumHeroClassIds attacker)
    {
        if (unitClass == classId)
        {
            if (heroStacks[index].health >= 0)
            {
                int inflictedDamageAmount = (currentHP - heroStacks[index].health);

                if (skipAnimations == false)
                {
                    // The panel receives the raw difference, including 0 on the no-change path
                    // below.
                    visInfo.SetDamageAmount(inflictedDamageAmount);
                }

                bool higllightOrEmpty = playerId == highlighttablePlayer || highlighttablePlayer == 0;

                // Adds the same value this method returns, summed across calls until
                // CheckForDeaths resets it.
                lostStackAmount += ((inflictedDamageAmount) * -1);
                if (inflictedDamageAmount > 0)
                {
                    heroStacks[index].health = currentHP;
                    // Effects appear only for the highlighted player's heroes, or for every hero
                    // with no highlight, and never when isReversed is set.
                    if (higllightOrEmpty && isReversed == false && effects != null && inflictedDamageAmount != 0 && skipAnimations == false)
                    {
                        effects.healEffect.Play();
                    }
                }
                else if (inflictedDamageAmount < 0)
                {
                    heroStacks[index].health = currentHP;
                    if (heroStacks[index].health < 0)
                    {
                        heroStacks[index].health = 0;
                    }
                    if (higllightOrEmpty && isReversed == false && effects != null && inflictedDamageAmount != 0 && skipAnimations == false)
                    {
                        effects.damageEffect.Play();
                    }

                    PlayAnimation(unitBasePrefix + animationPrefix + "_damage");
                    if (horseAnimator != null)
                    {
                        PlayHorseAnimation("horse_damage");
                    }
                }
                else
                {
                    inflictedDamageAmount = 0;
                    return inflictedDamageAmount;
                }



                // Counts are refreshed before the death check. The stack counts as wholly dead
                // only when no slot has health above 0, and empty slots never count as alive.
                // diedInThisTurn lets CheckForDeaths play the death clip once.
                SetUnitIndicators();
                wholeStackDied = false;
                bool anyHeroAlive = false;
                foreach (HeroStack hs in heroStacks)
                {
                    if (hs.health > 0)
                    {
                        anyHeroAlive = true;
                    }
                }
                if (anyHeroAlive == false)
                {
                    diedInThisTurn = true;
                    wholeStackDied = true;
                }


                return (inflictedDamageAmount) * -1;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// Fills slot index only when unitClass matches the stack's class; index must be below the
    /// length given to ClearAll. It also turns animations back on and clears wholeStackDied, so the
    /// base Update resumes the idle fallback.
    /// </summary>
    public bool AddHero(int index, EnumHeroClassIds unitClass, uint playerId, int health)
    {
        bool added = false;
        if (unitClass == classId)
        {
            added = true;
            skipAnimations = false;
            wholeStackDied = false;
            heroStacks[index] = new HeroStack(index, playerId, health, unitClass);
            heroStacksOriginal[index] = new HeroStack(index, playerId, health, unitClass);
            totalHealth += health;
            PlayAnimation(unitBasePrefix + animationPrefix + "_idleBattle");
            PlayHorseAnimation("horse_idleBattle");

            SetUnitIndicators();
            // The idle clips are played again only when a hero is alive after the recount.
            if (aliveHeroCount != 0)
            {
                PlayAnimation(unitBasePrefix + animationPrefix + "_idleBattle");
                PlayHorseAnimation("horse_idleBattle");
            }
        }
        return added;
    }

    /// <summary>
    /// Must run before AddHero. It sizes both arrays to length and fills them with empty slots
    /// (health -1, owner 0), which SetUnitIndicators skips and TakeHit's death check counts as not
    /// alive. It resets totalHealth, but not the highlight or the other counters.
    /// </summary>
    public void ClearAll(int length)
    {
        heroStacks = new HeroStack[length];
        heroStacksOriginal = new HeroStack[length];
        for (int i = 0; i < heroStacks.Length; i++)
        {
            heroStacks[i] = new HeroStack(0, 0, -1, classId);

        }
        for (int i = 0; i < heroStacksOriginal.Length; i++)
        {
            heroStacksOriginal[i] = new HeroStack(0, 0, -1, classId);
        }
        totalHealth = 0;
    }

    /// <summary>
    /// Toggles the filter. Passing the highlighted id again, or passing 0, clears it, and 0 means
    /// all players. Any other id selects that owner. The indicators are recomputed at once.
    /// </summary>
    public void HightlightPlayer(uint id)
    {
        if (id != 0)
        {
            if (highlighttablePlayer == id)
            {
                highlighttablePlayer = 0;
            }
            else
            {
                highlighttablePlayer = id;
            }
        }
        else
        {
            highlighttablePlayer = 0;
        }
        SetUnitIndicators();
    }


    /// <summary>
    /// Recounts the filled slots that pass the highlight filter, then writes the count label and
    /// the health slider. A set highlight clears stackDecreaserDuringAttack first. Example with no
    /// highlight and heroes at 40/50, 0/50 and 50/50: 2 are alive, the label shows 2 and the slider
    /// 90/150 = 0.6. During a partial attack by slot 0, the label shows 1 and the slider 50/100 =
    /// 0.5.
    /// </summary>
    public void SetUnitIndicators()
    {
        aliveHeroCount = 0;

        totalCurrentHealth = 0;
        totalHeroCount = 0;
        totalOriginalHealth = 0;

        int index = 0;
        if (highlighttablePlayer != 0)
        {
            stackDecreaserDuringAttack = 0;
        }
        foreach (HeroStack hs in heroStacks)
        {
            if (hs.health >= 0)
            {
                if (hs.ownerId == highlighttablePlayer || highlighttablePlayer == 0)
                {
                    if (hs.health > 0)
                    {
                        aliveHeroCount++;
                    }
                    totalHeroCount++;

                    // While part of the stack is away attacking, the attacking slot is left out of
                    // both sums but still counted as alive.
                    if (stackDecreaserDuringAttack > 0)
                    {
                        if (index != currentAttackingIndex)
                        {
                            totalCurrentHealth += hs.health;
                            totalOriginalHealth += hs.originalHealth;
                        }
                    }
                    else
                    {
                        totalCurrentHealth += hs.health;
                        totalOriginalHealth += hs.originalHealth;
                    }

                }
            }
            index++;
        }

        visInfo.amountLabel.text = (aliveHeroCount - stackDecreaserDuringAttack).ToString();
        // Guards the division: with no counted heroes or zero original health, the slider shows
        // empty.
        if (totalHeroCount > 0 && totalOriginalHealth > 0)
        {
            visInfo.heroSlider.sliderValue = ((float)totalCurrentHealth / (float)totalOriginalHealth);
        }
        else
        {
            visInfo.heroSlider.sliderValue = 0;
        }
    }
}
