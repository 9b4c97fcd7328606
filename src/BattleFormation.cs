/*
 * Builds a battle-replay formation of unit stacks and hero stacks on an attacking side and a
 * defending side, and routes replay events to them. Awake scans the children of the two parent
 * transforms and puts a matching prefab instance under each one. The Add methods then hand each
 * reported hero and its soldiers to the first stack that accepts them, and HideSoldiersNotInBattle
 * turns off stacks left empty. During playback, TakeHit finds the stack that was hit and records
 * its position, and the CommenseAttack call that follows reads that position so the attacker can
 * aim at it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleFormation : GameBaseObject
{
    public Transform attackParent;
    public Transform defenseParent;
    public GameObject unitParticleEffect;
    public GameObject attackPositionPrefab;
    public GameObject arrowEffect;
    /// <summary>
    /// Attack position of the stack found by the latest TakeHit. It is reset to null at the start
    /// of every TakeHit and read by CommenseAttack.
    /// </summary>
    private Transform defendPosition;
    /// <summary>
    /// Transform of the stack that was hit. TakeHit never clears it, so after a call that finds no
    /// defender it still holds the previous target.
    /// </summary>
    private Transform actualdefenderPosition;
    private List<FormationUnitStack> defendingUnits = new List<FormationUnitStack>();
    private List<FormationUnitStack> attackingUnits = new List<FormationUnitStack>();
    private List<FormationHeroStack> defendingHeroes = new List<FormationHeroStack>();
    private List<FormationHeroStack> attackingHeroes = new List<FormationHeroStack>();

    /// <summary>
    /// Prefabs are chosen by name: the first one whose name appears inside a slot's name wins, so
    /// list order matters when one prefab name is contained in another.
    /// </summary>
    public List<FormationUnitStack> unitPrefabs = new List<FormationUnitStack>();
    public List<FormationHeroStack> heroPrefabs = new List<FormationHeroStack>();

    /// <summary>
    /// Only children whose names contain "Unit" or "Hero" get a stack; other children are skipped.
    /// A name containing both words runs both blocks, and that child then gets two instances.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < attackParent.childCount; i++)
        {
            if (attackParent.GetChild(i).name.Contains("Unit"))
            {
                FormationUnitStack prefab = GetMatchingUnit(attackParent.GetChild(i).gameObject);
                prefab.Initialize(true, unitParticleEffect, attackPositionPrefab, arrowEffect);
                attackingUnits.Add(prefab);
            }
            if (attackParent.GetChild(i).name.Contains("Hero"))
            {
                FormationHeroStack prefab = GetMatchingHero(attackParent.GetChild(i).gameObject);
                prefab.Initialize(true, unitParticleEffect, attackPositionPrefab, arrowEffect);
                attackingHeroes.Add(prefab);
            }
        }

        for (int i = 0; i < defenseParent.childCount; i++)
        {
            if (defenseParent.GetChild(i).name.Contains("Unit"))
            {
                FormationUnitStack prefab = GetMatchingUnit(defenseParent.GetChild(i).gameObject);
                prefab.Initialize(false, unitParticleEffect, attackPositionPrefab, arrowEffect);
                defendingUnits.Add(prefab);
            }
            if (defenseParent.GetChild(i).name.Contains("Hero"))
            {
                FormationHeroStack prefab = GetMatchingHero(defenseParent.GetChild(i).gameObject);
                prefab.Initialize(false, unitParticleEffect, attackPositionPrefab, arrowEffect);
                defendingHeroes.Add(prefab);
            }
        }
    }

    /// <summary>
    /// Returns null when no prefab name appears in the parent's name. Example: for a slot named
    /// "UnitArcherElite", a prefab "Archer" listed before "ArcherElite" is picked.
    /// </summary>
    FormationUnitStack GetMatchingUnit(GameObject parent)
    {
        FormationUnitStack result = null;
        for (int i = 0; i < unitPrefabs.Count; i++)
        {
            if (parent.name.Contains(unitPrefabs[i].gameObject.name))
            {
                // NGUITools.AddChild instantiates the prefab as a child of the slot object, and
                // the stack component is then taken from the new instance.
                result = NGUITools.AddChild(parent, unitPrefabs[i].gameObject).GetComponent<FormationUnitStack>();

                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Hero counterpart of GetMatchingUnit, with the same first-match-by-name rule and the same
    /// null result when nothing matches.
    /// </summary>
    FormationHeroStack GetMatchingHero(GameObject parent)
    {
        FormationHeroStack result = null;
        for (int i = 0; i < heroPrefabs.Count; i++)
        {
            if (parent.name.Contains(heroPrefabs[i].gameObject.name))
            {
                result = NGUITools.AddChild(parent, heroPrefabs[i].gameObject).GetComponent<FormationHeroStack>();

                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Soldiers go to the first attacking unit stack whose AddUnit returns true, and the hero goes
    /// to the first hero stack whose AddHero returns true. If no stack accepts them, the report is
    /// dropped without notice.
    /// </summary>
    public void AddAttackingUnits(int index, ReportInfoGetJSONMessage.ReportBattleHero hero)
    {
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            // The soldier count is tested inside the loop, so with zero soldiers the loop still
            // runs but never calls AddUnit.
            if (hero.soldiersBeforeBattle > 0 && attackingUnits[i].AddUnit(index, 
                (GameEngineLib.EnumHeroClassIds)hero.heroClass, 
                (int)hero.soldiersBeforeBattle, 
                hero.heroOwnerId))
                break;
        }
        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            // A report whose heroId is 50 places no hero stack, but its soldiers are still placed
            // above.
            if (hero.heroId != 50 && attackingHeroes[i].AddHero(index,
                (GameEngineLib.EnumHeroClassIds)hero.heroClass,
                hero.heroOwnerId,
                hero.hitPointOriginal))
                break;
        }
    }

    /// <summary>
    /// Same placement rules as AddAttackingUnits, applied to the defending lists.
    /// </summary>
    public void AddDefendingUnits(int index, ReportInfoGetJSONMessage.ReportBattleHero hero)
    {
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            if (hero.soldiersBeforeBattle > 0 && defendingUnits[i].AddUnit(index, 
                (GameEngineLib.EnumHeroClassIds)hero.heroClass, 
                (int)hero.soldiersBeforeBattle, 
                hero.heroOwnerId))
                break;
        }
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            if (hero.heroId != 50 && defendingHeroes[i].AddHero(index,
                (GameEngineLib.EnumHeroClassIds)hero.heroClass,
                hero.heroOwnerId,
                hero.hitPointOriginal))
                break;
        }
    }

    /// <summary>
    /// Meant to run after all Add calls: stacks that received no soldiers, and hero stacks with no
    /// health, are deactivated for the whole replay.
    /// </summary>
    public void HideSoldiersNotInBattle()
    {
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            if (defendingUnits[i].totalSoldiersAtBeginning <= 0)
            {
                defendingUnits[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            if (attackingUnits[i].totalSoldiersAtBeginning <= 0)
            {
                attackingUnits[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            if (defendingHeroes[i].totalHealth <= 0)
            {
                defendingHeroes[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            if (attackingHeroes[i].totalHealth <= 0)
            {
                attackingHeroes[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each side is searched on its own: the first unit stack that can attack acts, and hero stacks
    /// are tried only when no unit stack on that side could. Both sides may therefore produce an
    /// attacker for a single event. It aims at the positions left by the preceding TakeHit, so
    /// TakeHit must run first.
    /// </summary>
    public void CommenseAttack(byte index, GameEngineLib.EnumHeroClassIds unitClass, uint playerId, int damage)
    {
        bool somebodyAttacked = false;
        bool somebodyCouldAttack = false;
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            if (attackingUnits[i].AttackIfPossible(index, unitClass, playerId, defendPosition, damage, actualdefenderPosition))
            {
                somebodyCouldAttack = true;
                somebodyAttacked = true;
                
                break;
            }
        }
        if (!somebodyCouldAttack)
        {
            for (int i = 0; i < attackingHeroes.Count; i++)
            {
                if (attackingHeroes[i].Attack(index, unitClass, playerId, defendPosition, damage, actualdefenderPosition))
                {
                    somebodyAttacked = true;
                    break;
                } 
            }
        }

        // The flag is reset so that a unit attack on the attacking side does not stop the
        // defending heroes from being tried.
        somebodyCouldAttack = false;
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            if (defendingUnits[i].AttackIfPossible(index, unitClass, playerId, defendPosition, damage, actualdefenderPosition))
            {
                somebodyCouldAttack = true;
                somebodyAttacked = true;
                break;
            }
        }
        if (!somebodyCouldAttack)
        {
            for (int i = 0; i < defendingHeroes.Count; i++)
            {
                if (defendingHeroes[i].Attack(index, unitClass, playerId, defendPosition, damage, actualdefenderPosition))
                {
                    somebodyAttacked = true;
                    break;
                }
            }
        }
        // The error is logged only when no stack on either side accepted the attack.
        if (!somebodyAttacked)
        {
            LogError("BattleFormation::CommenseAttack - NOBODY ATTACKED!!! Attacking class: " + unitClass + ", player: " + playerId);
        }
    }

    /// <summary>
    /// Groups are searched in this order: defending units, defending heroes, attacking units,
    /// attacking heroes. Inside each group the first stack returning a nonzero index takes the hit.
    /// Unit hits always set the target positions, while hero hits set them only when nothing
    /// earlier matched. The last nonzero index found is returned. Example: a defending unit returns
    /// 3 and a defending hero returns 5, so the unit's position is used and 5 is returned.
    /// </summary>
    public int TakeHit(byte index, GameEngineLib.EnumHeroClassIds unitClass, uint playerId, int injured, bool isReversed, int heroDamage, GameEngineLib.EnumHeroClassIds attackerClass)
    {
        // reset previous attack pos
        defendPosition = null;

        int defenderIndex = 0;
        int hittingStackIndex = 0;
        bool gotDefender = false;
        // A soldier loss of zero skips the unit stacks, so only hero damage is applied.
        if (injured != 0)
        {
            for (int i = 0; i < defendingUnits.Count; i++)
            {
                defenderIndex = defendingUnits[i].TakeHit(index, unitClass, playerId, injured, isReversed, attackerClass);
                if (defenderIndex != 0)
                {
                    defendPosition = defendingUnits[i].attackPositionInstance;
                    actualdefenderPosition = defendingUnits[i].transform;

                    gotDefender = true;
                    hittingStackIndex = defenderIndex;
                    break;
                }
            }
        }

        // Heroes are always offered heroDamage, even when it is zero; whether that counts as a hit
        // depends on the stack's own TakeHit.
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            defenderIndex = defendingHeroes[i].TakeHit(index, unitClass, playerId, heroDamage, isReversed, attackerClass);
            if (defenderIndex != 0)
            {
                if(!gotDefender)
                {
                    defendPosition = defendingHeroes[i].attackPositionInstance;
                    actualdefenderPosition = defendingHeroes[i].transform;
                }

                gotDefender = true;
                hittingStackIndex = defenderIndex;
                break;
            }
        }

        // A matching attacking unit replaces any target chosen on the defending side, because unit
        // hits assign the positions unconditionally.
        if (injured != 0)
        {
            for (int i = 0; i < attackingUnits.Count; i++)
            {
                defenderIndex = attackingUnits[i].TakeHit(index, unitClass, playerId, injured, isReversed, attackerClass);
                if (defenderIndex != 0)
                {
                    defendPosition = attackingUnits[i].attackPositionInstance;
                    actualdefenderPosition = attackingUnits[i].transform;

                    gotDefender = true;
                    hittingStackIndex = defenderIndex;
                    break;
                }
            }
        }

        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            defenderIndex = attackingHeroes[i].TakeHit(index, unitClass, playerId, heroDamage, isReversed, attackerClass);
            if (defenderIndex != 0)
            {
                if (!gotDefender)
                {
                    defendPosition = attackingHeroes[i].attackPositionInstance;
                    actualdefenderPosition = attackingHeroes[i].transform;
                }

                gotDefender = true;
                hittingStackIndex = defenderIndex;
                break;
            }
        }

        // When nothing matched, the method returns 0 and defendPosition stays null.
        if (!gotDefender)
        {
            LogError("battleFormation::TakeHit - NONE OF THE UNITS WAS ABLE TO TAKE HIT, class: " + unitClass + ", owner: " + playerId + ", attacker class: "+attackerClass+", injured + dead: " + injured + ", heroDamage: " + heroDamage);
        }

        return hittingStackIndex;
    }


    /// <summary>
    /// Shadow casting and receiving are turned off on every mesh and skinned mesh under both
    /// parents. Then every stack gets ClearAll with the given length, passed through unchanged.
    /// </summary>
    public void ClearBattlefield(int lenght)
    {
        // disable shadows from soldiers
        MeshRenderer[] renderers = attackParent.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].castShadows = false;
            renderers[i].receiveShadows = false;
        }
        renderers = defenseParent.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].castShadows = false;
            renderers[i].receiveShadows = false;
        }
        SkinnedMeshRenderer[] skinnedRenderers = attackParent.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skinnedRenderers.Length; i++)
        {
            skinnedRenderers[i].castShadows = false;
            skinnedRenderers[i].receiveShadows = false;
        }
        skinnedRenderers = defenseParent.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skinnedRenderers.Length; i++)
        {
            skinnedRenderers[i].castShadows = false;
            skinnedRenderers[i].receiveShadows = false;
        }

        // stop running animations
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            defendingUnits[i].ClearAll(lenght);
        }
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            defendingHeroes[i].ClearAll(lenght);
        }
        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            attackingHeroes[i].ClearAll(lenght);
        }
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            attackingUnits[i].ClearAll(lenght);
        }
    }

    /// <summary>
    /// The skip flag goes to every stack on both sides, and each stack's indicators are refreshed
    /// right after it changes.
    /// </summary>
    public void SkipAnimations(bool skip)
    {
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            defendingUnits[i].SkipAnimations(skip);
            defendingUnits[i].SetUnitIndicators();
        }
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            defendingHeroes[i].SkipAnimations(skip);
            defendingHeroes[i].SetUnitIndicators();
        }
        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            attackingHeroes[i].SkipAnimations(skip);
            attackingHeroes[i].SetUnitIndicators();
        }
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            attackingUnits[i].SkipAnimations(skip);
            attackingUnits[i].SetUnitIndicators();
        }
    }

    /// <summary>
    /// When attackerOnly is false, only the defending side is highlighted, not both sides. When it
    /// is true, only the attacking side is highlighted.
    /// </summary>
    public void SetHighlightedPlayer(uint id, bool attackerOnly)
    {
        if (!attackerOnly)
        {
            for (int i = 0; i < defendingUnits.Count; i++)
            {
                defendingUnits[i].HightlightPlayer(id);
            }
            for (int i = 0; i < defendingHeroes.Count; i++)
            {
                defendingHeroes[i].HightlightPlayer(id);
            }
        }
        else
        {
            for (int i = 0; i < attackingHeroes.Count; i++)
            {
                attackingHeroes[i].HightlightPlayer(id);
            }
            for (int i = 0; i < attackingUnits.Count; i++)
            {
                attackingUnits[i].HightlightPlayer(id);
            }
        }
    }

    /// <summary>
    /// Every stack checks for deaths, with force passed through, and then refreshes its indicators
    /// so they show the updated counts.
    /// </summary>
    public void CheckDeaths(bool force = false)
    {
        for (int i = 0; i < defendingUnits.Count; i++)
        {
            defendingUnits[i].CheckForDeaths(force);
            defendingUnits[i].SetUnitIndicators();
        }
        for (int i = 0; i < defendingHeroes.Count; i++)
        {
            defendingHeroes[i].CheckForDeaths(force);
            defendingHeroes[i].SetUnitIndicators();
        }
        for (int i = 0; i < attackingHeroes.Count; i++)
        {
            attackingHeroes[i].CheckForDeaths(force);
            attackingHeroes[i].SetUnitIndicators();
        }
        for (int i = 0; i < attackingUnits.Count; i++)
        {
            attackingUnits[i].CheckForDeaths(force);
            attackingUnits[i].SetUnitIndicators();
        }
    }
}
