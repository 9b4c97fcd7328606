/*
 * Shows the soldier stacks of one unit class in a battle formation. It keeps per-stack soldier
 * counts and drives the animations, effects, count label and slider. ClearAll sizes the stack
 * arrays, and AddUnit then writes into them, so ClearAll must run first; every public entry point
 * applies only when the given class matches classId. AttackIfPossible either flies an arrow along
 * a raised arc, starts a healing effect, or clones this object and moves the clone toward the
 * target with iTween. TakeHit changes one stack's count and picks a damage reaction.
 * SetUnitIndicators recomputes the live total and refreshes the label and slider after each
 * change.
 */
using System;
using UnityEngine;

public class FormationUnitStack : FormationStackBase
{
	/// <summary>
	/// Sum of every amount passed to AddUnit since the last ClearAll; it is the slider's
	/// denominator when no player is highlighted.
	/// </summary>
	public int totalSoldiersAtBeginning;

	/// <summary>
	/// Live per-stack counts indexed by battle index; slots left by ClearAll hold count -1, which
	/// AttackIfPossible and TakeHit reject as empty.
	/// </summary>
	private FormationUnitStack.UnitStack[] unitStacks;

	/// <summary>
	/// Copy of each stack as first added, untouched by hits, used as a highlighted player's full
	/// strength.
	/// </summary>
	private FormationUnitStack.UnitStack[] unitStacksOriginal;

	/// <summary>
	/// Sum of positive counts over unitStacks, rebuilt by SetUnitIndicators; TakeHit reads it right
	/// after that call to tell whether the whole stack is dead.
	/// </summary>
	private int currentStackAmount;

	/// <summary>
	/// Sets up a plain soldier stack only while visInfo is unset: it chooses the animation prefix
	/// from classId, starts idle animations and records the active children.
	/// </summary>
	private void Awake()
	{
		if (this.visInfo == null)
		{
			this.isHero = false;
			this.unitBasePrefix = "soldier_";
			if (BattleViewUI.Instance() != null)
			{
				// The turn period is scaled by the view's scale; with no BattleViewUI,
				// destructionTime keeps its current value.
				this.destructionTime = BattleViewUI.Instance().generalTurnPerioid * BattleViewUI.Instance().scale;
			}
			// Classes not listed keep whatever animationPrefix they already had.
			switch (this.classId)
			{
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER:
				this.animationPrefix = "archer";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
				this.animationPrefix = "axe";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HEALER:
				this.animationPrefix = "shaman";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
				this.animationPrefix = "horseman";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ROGUE:
				this.animationPrefix = "dagger";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
				this.animationPrefix = "spear";
				break;
			case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
				this.animationPrefix = "sword";
				break;
			}
			this.PlayAnimation("soldier_" + this.animationPrefix + "_idleBattle");
			if (this.horseAnimator != null)
			{
				this.PlayHorseAnimation("horse_idleBattle");
			}
			// Only children active at this moment go into activeChilds.
			for (int i = 0; i < base.gameObject.transform.childCount; i++)
			{
				if (base.gameObject.transform.GetChild(i).gameObject.activeSelf)
				{
					this.activeChilds.Add(base.gameObject.transform.GetChild(i).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Returns false only for another class or an empty slot (count below zero). Every other path
	/// returns true, even when skipAnimations is set, another player is highlighted or
	/// attackPosition is null, and in those cases nothing is shown.
	/// </summary>
	public bool AttackIfPossible(int index, GameEngineLib.EnumHeroClassIds unitClass, uint playerId, Transform attackPosition, int inflictedDamage, Transform actualTarget)
	{
		if (unitClass == this.classId)
		{
			if (this.unitStacks[index].soldierCount < 0)
			{
				return false;
			}
			if (this.skipAnimations)
			{
				return true;
			}
			int num = 0;
			// The attack is shown only when no player is highlighted (0) or the attacker is the
			// highlighted player.
			bool flag = playerId == this.highlighttablePlayer || this.highlighttablePlayer == 0u;
			if (!flag)
			{
				return true;
			}
			if (attackPosition == null)
			{
				base.LogError("FormationUnitStack::Attack - position null, this should not happen, attacking hero id: " + playerId + ", class: " + unitClass);
				return true;
			}
			if (unitClass != GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER)
			{
				// Positive damage runs the melee move; zero or negative damage plays the healing
				// effect in place.
				if (inflictedDamage > 0)
				{
					this.visInfo.StopAnimations();
					if (this.launchedAttackingInstace != null)
					{
						UnityEngine.Object.DestroyImmediate(this.launchedAttackingInstace);
						this.launchedAttackingInstace = null;
					}
					// Clones this game object under the same parent. The clone is rebuilt from
					// this object's stack values so that its label starts from the same counts.
					this.launchedAttackingInstace = NGUITools.AddChild(base.gameObject.transform.parent.gameObject, base.gameObject);
					this.launchedAttackingInstace.transform.position = base.gameObject.transform.position;
					this.launchedAttackingInstace.transform.rotation = base.gameObject.transform.rotation;
					FormationUnitStack component = this.launchedAttackingInstace.GetComponent<FormationUnitStack>();
					component.meshAnimator.gameObject.SetActive(true);
					if (component.horseAnimator != null)
					{
						component.horseAnimator.gameObject.SetActive(true);
					}
					component.isAttackingInstance = true;
					component.visInfo.heroSlider.gameObject.SetActive(false);
					// ClearAll must come first so the clone's arrays match this stack's length
					// before AddUnit fills them.
					component.ClearAll(this.unitStacks.Length);
					for (int i = 0; i < this.unitStacks.Length; i++)
					{
						component.AddUnit(i, this.unitStacks[i].unitClass, this.unitStacks[i].soldierCount, this.unitStacks[i].ownerId);
					}
					// With a real index highlighted, the clone's SetUnitIndicators takes its
					// single-stack branch and labels only the attacking stack.
					component.highlighttablePlayer = playerId;
					component.highlightedIndex = index;
					component.PlayAnimation("soldier_" + this.animationPrefix + "_attack");
					component.PlayHorseAnimation("horse_attack");
					// When the local player attacks and this is the defending side, the clone's
					// label is hidden.
					if (BattleViewUI.amIAttacking && !this.attackSide)
					{
						component.visInfo.gameObject.SetActive(false);
					}
					component.SetUnitIndicators();
					component.attackPosition = new Vector3(attackPosition.position.x, attackPosition.position.y, attackPosition.position.z + (float)num);
					component.actualTargetPosition = new Vector3(actualTarget.position.x, actualTarget.position.y, actualTarget.position.z);
					// If the attacking stack holds every current soldier, this object hides and
					// reappears through AttackInstanceCompleted when the clone reports completion.
					// Otherwise it stays visible and stackDecreaserDuringAttack removes the
					// departing soldiers from its label. Example: stacks of 30 and 20, and stack 0
					// attacks; 30 is not 50, so the label shows 50 - 30 = 20 when lostStackAmount
					// is 0.
					if (this.unitStacks[index].soldierCount == this.currentStackAmount)
					{
						base.Log("FormationUnitStack::AttackIfPossible - whole stack attacks");
						component.attackCompletedEvent += new FormationStackBase.AttackCompleted(this.AttackInstanceCompleted);
						this.visInfo.gameObject.SetActive(false);
						this.meshAnimator.gameObject.SetActive(false);
						if (this.horseAnimator != null)
						{
							this.horseAnimator.gameObject.SetActive(false);
						}
					}
					else
					{
						base.Log("FormationUnitStack::AttackIfPossible - part of the stack attacks");
						this.stackDecreaserDuringAttack = this.unitStacks[index].soldierCount;
						this.SetUnitIndicators();
					}
					// The clone moves linearly to attackPosition while turning toward the target
					// over the scaled attack move time; iTween calls OnComplete and OnUpdate on
					// the clone's game object.
					iTween.MoveTo(component.gameObject, iTween.Hash(new object[]
					{
						"position",
						component.attackPosition,
						"looktarget",
						component.actualTargetPosition,
						"looktime",
						BattleViewUI.Instance().attackMoveTime * BattleViewUI.Instance().scale,
						"time",
						BattleViewUI.Instance().attackMoveTime * BattleViewUI.Instance().scale,
						"easetype",
						iTween.EaseType.linear,
						"oncomplete",
						"OnComplete",
						"oncompletetarget",
						component.gameObject,
						"onupdatetarget",
						component.gameObject,
						"onupdate",
						"OnUpdate",
						"name",
						this.animationPrefix + "_move"
					}));
				}
				else
				{
					// healAttackTime gets one scaled turn period, and the healing take is rewound
					// to time 0 so it restarts on each call.
					this.healAttackTime = BattleViewUI.Instance().generalTurnPerioid * BattleViewUI.Instance().scale;
					this.effects.iAmHealing.SetActive(true);
					this.effects.iAmHealing.animation["Default Take"].time = 0f;
					this.effects.iAmHealing.animation.Play();
				}
			}
			else
			{
				// Archers fire an arrow along three points: from half a unit above this stack,
				// through the midpoint raised 3 units, to half a unit above the target. Example:
				// (0,0.5,0) to (10,0.5,0) passes through (5,3.5,0).
				Vector3 start = new Vector3(base.transform.position.x, base.transform.position.y + 0.5f, base.transform.position.z);
				Vector3 vector = new Vector3(actualTarget.position.x, actualTarget.position.y + 0.5f, actualTarget.position.z + (float)num);
				Vector3 middle = Vector3.MoveTowards(start, vector, Vector3.Distance(start, vector) / 2f);
				middle.y += 3f;
				this.arrowInstance = NGUITools.AddChild(base.gameObject, this.arrowPrefab);
				Vector3[] array = new Vector3[3];
				array[0] = start;
				array[1] = middle;
				array[2] = vector;
				this.arrowInstance.transform.position = start;
				// The arrow is placed at the path start; arrowlaunched and the scaled
				// arrowLaunchDelay mark it for launch.
				this.arrowPath = array;
				this.arrowlaunched = true;
				this.arrowLaunchDelay = BattleViewUI.Instance().arrowLaunchDelay * BattleViewUI.Instance().scale;
				this.PlayAnimation(this.unitBasePrefix + this.animationPrefix + "_attack");
				if (this.horseAnimator != null)
				{
					this.PlayHorseAnimation("horse_attack");
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Completion handler for the whole-stack attack. It shows the label and meshes again, clears
	/// stackDecreaserDuringAttack so the label counts every soldier, and returns to the idle
	/// animations.
	/// </summary>
	private void AttackInstanceCompleted()
	{
		this.visInfo.gameObject.SetActive(true);
		this.meshAnimator.gameObject.SetActive(true);
		if (this.horseAnimator != null)
		{
			this.horseAnimator.gameObject.SetActive(true);
		}
		this.stackDecreaserDuringAttack = 0;
		this.SetUnitIndicators();
		this.PlayAnimation("soldier_" + this.animationPrefix + "_idleBattle");
		this.PlayHorseAnimation("horse_idleBattle");
	}

	/// <summary>
	/// Applies injured to stack index: positive removes soldiers, negative adds -injured back, and
	/// the count is floored at zero. It returns the soldiers lost, so a heal returns a negative
	/// number. Example: count 10 with injured 4 becomes 6 and returns 4; injured -3 gives 13 and
	/// returns -3. It returns 0 for another class or an empty slot.
	/// </summary>
	public int TakeHit(int index, GameEngineLib.EnumHeroClassIds unitClass, uint playerId, int injured, bool isReversed, GameEngineLib.EnumHeroClassIds attackerClass)
	{
		if (unitClass == this.classId)
		{
			if (this.unitStacks[index].soldierCount < 0)
			{
				return 0;
			}
			bool flag = playerId == this.highlighttablePlayer || this.highlighttablePlayer == 0u;
			int soldierCount = this.unitStacks[index].soldierCount;
			// Adds the raw injured value, including negative heals and any part that overshoots
			// zero.
			this.lostStackAmount += injured;
			if (injured < 0)
			{
				this.unitStacks[index].soldierCount += injured * -1;
				if (!isReversed && this.effects != null && flag && !this.skipAnimations)
				{
					this.effects.healEffect.Play();
				}
			}
			else
			{
				// A hit on a stack already at zero is still applied and only logged.
				if (this.unitStacks[index].soldierCount <= 0)
				{
					base.LogError("FormationUnitStack::TakeHit - BEATING A DEAD HORSE, class: " + this.unitStacks[index].unitClass);
				}
				this.unitStacks[index].soldierCount -= injured;
				if (flag && !isReversed && this.effects != null && injured > 0 && !this.skipAnimations)
				{
					if (attackerClass == GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER)
					{
						this.effects.damageEffect.Play();
					}
					else
					{
						this.effects.damageEffect.Play();
					}
				}
			}
			// Overkill clamps the count to zero, so the returned loss never exceeds the previous
			// count.
			if (this.unitStacks[index].soldierCount < 0)
			{
				base.LogError("FormationUnitStack::TakeHit - soldiers drop below zero, stack is dead");
				this.unitStacks[index].soldierCount = 0;
			}
			this.wholeStackDied = false;
			// This call must come before the check below because it rebuilds currentStackAmount
			// from the updated counts.
			this.SetUnitIndicators();
			// When no soldiers remain in any stack, the stack is marked dead for this turn.
			if (this.currentStackAmount <= 0)
			{
				this.diedInThisTurn = true;
				this.wholeStackDied = true;
				// Archer hits delay the reaction by arrowInTargetDelay until the arrow lands.
				// Horsemen play rider and horse damage animations, and other classes play the
				// generic damage animation.
				if (attackerClass == GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER)
				{
					this.delayedTakeHit = true;
					this.delayedHitremaining = BattleViewUI.Instance().arrowInTargetDelay;
				}
				else if (unitClass == GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HORSEMAN)
				{
					this.PlayAnimation("soldier_horseman_damage");
					this.PlayHorseAnimation("horse_damage");
				}
				else
				{
					this.PlayAnimation(this.genericDamageString);
				}
			}
			else if ((soldierCount != 0 || this.unitStacks[index].soldierCount <= 0) && soldierCount > this.unitStacks[index].soldierCount && !this.wholeStackDied)
			{
				// Outside the dead case, a reaction plays only when this hit lowered the count;
				// heals and zero hits play none.
				if (attackerClass == GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER)
				{
					this.delayedTakeHit = true;
					this.delayedHitremaining = BattleViewUI.Instance().arrowInTargetDelay;
				}
				else if (unitClass == GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HORSEMAN)
				{
					this.PlayAnimation("soldier_horseman_damage");
					this.PlayHorseAnimation("horse_damage");
				}
				else
				{
					this.PlayAnimation(this.genericDamageString);
				}
			}
			if (!this.skipAnimations)
			{
				// Passes the signed change, new minus old, so a loss is negative and a heal
				// positive.
				this.visInfo.SetDamageAmount(this.unitStacks[index].soldierCount - soldierCount);
			}
			return soldierCount - this.unitStacks[index].soldierCount;
		}
		return 0;
	}

	/// <summary>
	/// Creates the label/slider view, the attack-position marker and the effect holder as children
	/// of this object. The view is shrunk to 0.01, turned 90 degrees, and turned a further 180
	/// degrees on the attacking side so it faces the other way.
	/// </summary>
	public void Initialize(bool isAttacking, GameObject effect, GameObject attackPosPrefab, GameObject arrow)
	{
		this.arrowPrefab = arrow;
		this.attackSide = isAttacking;
		this.visInfo = NGUITools.AddChild(base.gameObject, this.visualizationInfoPrefab).GetComponent<UnitHeroVisualizationInfo>();
		this.visInfo.name = this.unitBasePrefix + this.animationPrefix + this.attackSide;
		this.visInfo.gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		this.visInfo.gameObject.transform.Rotate(new Vector3(0f, 90f, 0f));
		this.visInfo.heroIcon.gameObject.SetActive(false);
		this.SelectSlider();
		this.visInfo.heroSlider.sliderValue = 1f;
		// attackPositionInstance is the marker's first child, not its root.
		this.attackPositionInstance = NGUITools.AddChild(base.gameObject, attackPosPrefab).transform.GetChild(0);
		this.effects = NGUITools.AddChild(base.gameObject, effect).GetComponent<UnitDamageHealEffect>();
		if (isAttacking)
		{
			if (this.visInfo == null)
			{
				this.Awake();
			}
			this.visInfo.gameObject.transform.Rotate(new Vector3(0f, 180f, 0f));
		}
	}

	/// <summary>
	/// Fills slot index in both arrays with the same owner and amount, adds amount to the starting
	/// total, and clears skipAnimations and wholeStackDied. For another class it returns false and
	/// changes nothing. Adding to one slot twice counts both amounts in the total but keeps only
	/// the last in the arrays.
	/// </summary>
	public bool AddUnit(int index, GameEngineLib.EnumHeroClassIds unitClass, int amount, uint playerId)
	{
		bool result = false;
		if (unitClass == this.classId)
		{
			result = true;
			this.skipAnimations = false;
			this.wholeStackDied = false;
			this.totalSoldiersAtBeginning += amount;
			this.unitStacks[index] = new FormationUnitStack.UnitStack(index, playerId, amount, unitClass);
			this.unitStacksOriginal[index] = new FormationUnitStack.UnitStack(index, playerId, amount, unitClass);
			// The label first gets the running total; SetUnitIndicators then overwrites it from
			// the live counts.
			this.visInfo.amountLabel.text = this.totalSoldiersAtBeginning.ToString();
			this.SetUnitIndicators();
			this.PlayAnimation(this.unitBasePrefix + this.animationPrefix + "_idleBattle");
			this.PlayHorseAnimation("horse_idleBattle");
		}
		return result;
	}

	/// <summary>
	/// Resets both arrays to length empty slots (count -1, class g_HERO_CLASS_MAX) and zeroes the
	/// starting total; length must cover every index later passed to AddUnit. lostStackAmount and
	/// stackDecreaserDuringAttack are not reset here.
	/// </summary>
	public void ClearAll(int length)
	{
		this.unitStacksOriginal = new FormationUnitStack.UnitStack[length];
		this.unitStacks = new FormationUnitStack.UnitStack[length];
		for (int i = 0; i < this.unitStacksOriginal.Length; i++)
		{
			this.unitStacksOriginal[i] = new FormationUnitStack.UnitStack(0, 0u, -1, GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_MAX);
		}
		for (int j = 0; j < this.unitStacks.Length; j++)
		{
			this.unitStacks[j] = new FormationUnitStack.UnitStack(0, 0u, -1, GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_MAX);
		}
		this.totalSoldiersAtBeginning = 0;
		this.visInfo.heroSlider.sliderValue = 1f;
	}

	/// <summary>
	/// Toggles the highlight: a nonzero id selects that player, or clears the selection if that
	/// player is already chosen; 0 always clears.
	/// </summary>
	public void HightlightPlayer(uint id)
	{
		if (id != 0u)
		{
			if (this.highlighttablePlayer == id)
			{
				this.highlighttablePlayer = 0u;
			}
			else
			{
				this.highlighttablePlayer = id;
			}
		}
		else
		{
			this.highlighttablePlayer = 0u;
		}
		this.SetUnitIndicators();
	}

	/// <summary>
	/// Rebuilds currentStackAmount while skipping empty slots, then fills the label and slider in
	/// one of three modes. The modes are: no highlighted player, a highlighted player with
	/// highlightedIndex at int.MaxValue, or a single highlighted stack.
	/// </summary>
	public void SetUnitIndicators()
	{
		this.currentStackAmount = 0;
		for (int j = 0; j < this.unitStacks.Length; j++)
		{
			if (this.unitStacks[j].soldierCount > 0)
			{
				this.currentStackAmount += this.unitStacks[j].soldierCount;
			}
		}
		if (this.highlighttablePlayer == 0u)
		{
			// Label is current minus soldiers away attacking plus lostStackAmount, and the slider
			// divides that by the starting total adjusted the same way, skipped when that divisor
			// is not positive. Example: total 50, current 40, nothing away, lostStackAmount 5
			// gives label 45 and slider 45/55.
			this.visInfo.amountLabel.text = (this.currentStackAmount - this.stackDecreaserDuringAttack + this.lostStackAmount).ToString();
			if (this.visInfo.heroSlider.gameObject.activeSelf && this.totalSoldiersAtBeginning - this.stackDecreaserDuringAttack + this.lostStackAmount > 0)
			{
				this.visInfo.heroSlider.sliderValue = (float)(this.currentStackAmount - this.stackDecreaserDuringAttack + this.lostStackAmount) / (float)(this.totalSoldiersAtBeginning - this.stackDecreaserDuringAttack + this.lostStackAmount);
			}
		}
		else if (this.highlightedIndex == 2147483647)
		{
			// int.MaxValue means no single stack. The label shows the highlighted player's live
			// soldiers over all stacks, and the slider divides that by their original total. A
			// player with no original soldiers shows 0.
			int num = 0;
			FormationUnitStack.UnitStack[] array = this.unitStacks;
			for (int i = 0; i < array.Length; i++)
			{
				FormationUnitStack.UnitStack unitStack = array[i];
				if (unitStack.ownerId == this.highlighttablePlayer && unitStack.soldierCount > 0)
				{
					num += unitStack.soldierCount;
				}
			}
			int num2 = 0;
			array = this.unitStacksOriginal;
			for (int i = 0; i < array.Length; i++)
			{
				FormationUnitStack.UnitStack unitStack2 = array[i];
				if (unitStack2.ownerId == this.highlighttablePlayer && unitStack2.soldierCount > 0)
				{
					num2 += unitStack2.soldierCount;
				}
			}
			if (num2 != 0)
			{
				this.visInfo.amountLabel.text = num.ToString();
				if (this.visInfo.heroSlider.gameObject.activeSelf && num2 > 0)
				{
					this.visInfo.heroSlider.sliderValue = (float)num / (float)num2;
				}
			}
			else
			{
				this.visInfo.amountLabel.text = "0";
				if (this.visInfo.heroSlider.gameObject.activeSelf)
				{
					this.visInfo.heroSlider.sliderValue = 0f;
				}
			}
		}
		else
		{
			// Single-stack mode, as set on attack clones: only the label changes, and
			// highlightedIndex must be a valid index.
			this.visInfo.amountLabel.text = (this.unitStacks[this.highlightedIndex].soldierCount - this.stackDecreaserDuringAttack + this.lostStackAmount).ToString();
		}
	}

	/// <summary>
	/// One slot holding battle index, owner, soldier count and class; count -1 marks a slot emptied
	/// by ClearAll.
	/// </summary>
	public class UnitStack
	{
		public int battleIndex;

		public uint ownerId;

		public int soldierCount;

		public GameEngineLib.EnumHeroClassIds unitClass;

		public UnitStack(int ind, uint owner, int count, GameEngineLib.EnumHeroClassIds uClass)
		{
			this.battleIndex = ind;
			this.ownerId = owner;
			this.soldierCount = count;
			this.unitClass = uClass;
		}
	}
}
