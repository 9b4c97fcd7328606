/*
 * Keeps the client-side picture of a player's heroes, armies, incoming reinforcements and barracks
 * headcounts, and turns them into attack and defense totals. Requests go out through the
 * ServerConnector taken in Awake. Update drains the connector's hero message queue into
 * HandleMessages, which rewrites heroList, armyList, reinforcementList and the HeroMoveQueue and
 * then raises the matching events for listeners. Many lookups filter by the current own town
 * coordinates from GameEngine, so results change when the player switches towns; a switch also
 * triggers RefreshTownArmies through the subscription made in Start. The lists and the unit
 * attribute table exist only after Start runs, so calls made before it find null fields.
 */
using UnityEngine;
using System.Collections;
using GameEngineLib;
using System;
using System.Collections.Generic;
using System.Linq;

public class HeroEngine : GameBaseObject
{
    /// <summary>
    /// Raised after heroList changes: adding a hero, releasing one or parsing a hero list response.
    /// Listeners take no arguments and re-read the lists themselves.
    /// </summary>
    public delegate void HeroListUpdated();
    public event HeroListUpdated heroListUpdateEvent;

    /// <summary>
    /// Raised after a hero info set response, and after a successful release response when a
    /// listener is attached.
    /// </summary>
    public delegate void HeroInfoUpdated();
    public event HeroInfoUpdated heroInfoUpdated;

    /// <summary>
    /// Raised only after a successful barracks status response has replaced the headcount arrays
    /// and the derived totals.
    /// </summary>
    public delegate void ArmyHeadCountUpdated();
    public event ArmyHeadCountUpdated armyHeadcountUpdateEvent;

    /// <summary>
    /// Carries the single hero whose data was just applied from a hero data response, which may be
    /// a hero created for that response.
    /// </summary>
    public delegate void HeroDataUpdated(HeroDetails details);
    public event HeroDataUpdated heroDataUpdated;

    /// <summary>
    /// Raised for each army that should be drawn on the map: armies newly added through
    /// AddArmyToList, moving armies from town list and info responses, and incoming reinforcements
    /// still on the way.
    /// </summary>
    public delegate void AddArmyToMap(ArmyDetails details);
    public event AddArmyToMap addArmyToMap;

    /// <summary>
    /// Raised from ReleaseHero after the hero has left heroList, with that hero as the argument.
    /// </summary>
    public delegate void RemoveHeroFromQueue(HeroDetails details);
    public event RemoveHeroFromQueue heroRemoved;

    /// <summary>
    /// Raised after the army list is rebuilt, or after a reinforcement or caravan entry is updated
    /// or removed.
    /// </summary>
    public delegate void ArmyListUpdated();
    public event ArmyListUpdated armyListUpdatedEvent;

    /// <summary>
    /// Every hero known to the client, for any town. HeroList filters it by the current town, while
    /// HeroListAll hands out this list itself.
    /// </summary>
    ArrayList heroList;
    /// <summary>
    /// Armies tracked by the client, including armies of other players that are carried over from
    /// one town list refresh to the next.
    /// </summary>
    ArrayList armyList;
    /// <summary>
    /// Armies homed in other towns that stand in or head to the player's towns, plus the player's
    /// own idle armies standing in one of the player's own towns. Entries are keyed by owner id
    /// plus army id.
    /// </summary>
    ArrayList reinforcementList;

    /// <summary>
    /// Assigned in Awake from the same GameObject. Every server request and the incoming message
    /// queue go through it.
    /// </summary>
    ServerConnector serverConnector = null;
    /// <summary>
    /// Holds armies on the move. It is fed by the town list, move, move-back and info responses and
    /// by incoming reinforcements, and it is read through MovingArmyList and Queue.
    /// </summary>
    HeroMoveQueue movingQueue;

    //TownGameServer's copy of soldier attributes
    short[,] unitAttributes;

    /// <summary>
    /// Name passed to RecruitNewHero, held until the recruit response arrives and is then sent with
    /// HeroInfoSet. Only one pending name is kept, so a second recruit before the first response
    /// replaces it. An empty value means no name is pending.
    /// </summary>
    string newHeroName = string.Empty;

    /// <summary>
    /// Idle soldier counts indexed by class id. RefreshSoldierHeadcount replaces the whole array,
    /// and the getters check the class index against the array's length.
    /// </summary>
    uint[] soldierHeadcount = new uint[8];
    /// <summary>
    /// Injured soldier counts indexed by class id. This array is replaced in the same call as
    /// soldierHeadcount.
    /// </summary>
    uint[] injuredSoldierHeadcount = new uint[8];
    /// <summary>
    /// Hero boost per class, used as a percentage. It is recomputed only in
    /// RefreshSoldierHeadcount, so hero changes reach it only after the next barracks status
    /// response.
    /// </summary>
    float[] heroBoostByClass = new float[8];

    /// <summary>
    /// Fractions multiplied into a power value by AddEffectsToAttackPower and
    /// AddEffectsToDefensePower. They are public and never assigned in this class, so they stay at
    /// 0 and give no boost until they are set from outside.
    /// </summary>
    public float weaponSmithIncrease;
    public float armorSmithIncrease;
    public float wallIncrease;
    /// <summary>
    /// Sum, for idle and injured soldiers, of headcount times unitAttributes column 11 for each
    /// class. It is rebuilt from zero on every RefreshSoldierHeadcount.
    /// </summary>
    public uint totalTroopConsumption;

    /// <summary>
    /// Filled only by InitializeTownServer, and left null when no object tagged Landscape exists.
    /// </summary>
    TownGameServer townServer = null;

    /// <summary>
    /// Unity runs Awake before Start, so serverConnector is set before any list is built. Update
    /// dereferences it every frame.
    /// </summary>
    void Awake()
    {
        serverConnector = gameObject.GetComponent<ServerConnector>();
    }

    /// <summary>
    /// Looks up the scene object tagged Landscape and caches its TownGameServer component only when
    /// that object exists.
    /// </summary>
    void InitializeTownServer()
    {
        GameObject landscape = GameObject.FindGameObjectWithTag("Landscape");
        if (landscape != null)
        {
            townServer = landscape.GetComponent<TownGameServer>();
        }
    }

    /// <summary>
    /// Creates the three lists and the move queue, loads the unit attribute table, and subscribes
    /// RefreshTownArmies so that each town switch requests that town's army list.
    /// </summary>
    void Start()
    {
        heroList = new ArrayList();
        armyList = new ArrayList();
        reinforcementList = new ArrayList();

        movingQueue = new HeroMoveQueue();
        movingQueue.Inititalize();

        SharedConstantsUnitAttributes SharedUnitAttributes = new SharedConstantsUnitAttributes();

        unitAttributes = SharedUnitAttributes.UnitAttributes;

        GameEngine.Instance().WorldTowns().currentTownChanged += RefreshTownArmies;
    }

    /// <summary>
    /// Messages are drained only when GameEngine allows processing and the connector holds hero
    /// messages. Otherwise they wait in the connector's queue for a later frame.
    /// </summary>
    void Update()
    {
        if (GameEngine.Instance().CanProcessMessages() && (serverConnector.HeroMessageCount() > 0))
        {
            HandleMessages();
        }
    }

    /// <summary>
    /// Delegates to the move queue. The queue decides which armies ArmyQueue returns and which
    /// ArmyQueueAll returns.
    /// </summary>
    public ArrayList MovingArmyList()
    {
        return movingQueue.ArmyQueue();
    }

    public ArrayList MovingArmyListAll()
    {
        return movingQueue.ArmyQueueAll();
    }

    /// <summary>
    /// Builds a new list on each call with only the heroes that report belonging to the current
    /// town. Changing the returned list does not touch heroList.
    /// </summary>
    public ArrayList HeroList()
    {
        ArrayList heroes = new ArrayList();
        foreach (HeroDetails hero in heroList)
        {
            if (hero.IsHeroFromCurrentTown())
            {
                heroes.Add(hero);
            }
        }
        return heroes;
    }

    /// <summary>
    /// Returns the live list, so any change the caller makes alters the engine's own state.
    /// </summary>
    public ArrayList HeroListAll()
    {
        return heroList;
    }

    /// <summary>
    /// Filters the same way as HeroList and returns a fresh list of armies from the current town.
    /// </summary>
    public ArrayList ArmyList()
    {
        ArrayList armies = new ArrayList();
        foreach (ArmyDetails army in armyList)
        {
            if (army.IsArmyFromCurrentTown())
            {
                armies.Add(army);
            }
        }
        return armies;
    }

    /// <summary>
    /// Removes the army by reference from armyList only. The move queue and reinforcementList keep
    /// their entries, and no event is raised.
    /// </summary>
    public void RemoveArmy(ArmyDetails army)
    {
        armyList.Remove(army);
    }

    /// <summary>
    /// Compares each army's current position, not its home town, with the current own town. Only
    /// reinforcements standing in that town are returned.
    /// </summary>
    public ArrayList Reinforcements()
    {
        ArrayList reinforcements = new ArrayList();
        foreach (ArmyDetails army in reinforcementList)
        {
            if (army.armyData.currentX == GameEngine.Instance().CurrentOwnX() &&
                army.armyData.currentY == GameEngine.Instance().CurrentOwnY())
            {
                reinforcements.Add(army);
            }
        }

        return reinforcements;
    }

    /// <summary>
    /// A duplicate is detected by hero id plus owner id and is dropped without updating the stored
    /// hero. heroListUpdateEvent fires in both cases.
    /// </summary>
    public void AddHeroToList(HeroDetails newHero)
    {
        HeroDetails existingHero = null;
        foreach (HeroDetails hero in heroList)
        {
            if (hero.heroData.heroId == newHero.heroData.heroId
               && hero.ownerId == newHero.ownerId)
            {
                existingHero = hero;
                break;
            }
        }

        if (existingHero == null)
        {
            heroList.Add(newHero);
        }

        if (heroListUpdateEvent != null)
        {
            heroListUpdateEvent();
        }
    }

    /// <summary>
    /// A duplicate is detected by army id plus owner id. Only a newly added army is announced
    /// through addArmyToMap, and no list event is raised.
    /// </summary>
    public void AddArmyToList(ArmyDetails newArmy)
    {
        ArmyDetails armyFromList = null;
        foreach (ArmyDetails army in armyList)
        {
            if (army.armyData.armyId == newArmy.armyData.armyId
               && army.OwnerId() == newArmy.OwnerId())
            {
                armyFromList = army;
                break;
            }
        }

        if (armyFromList == null)
        {
            armyList.Add(newArmy);

            if (addArmyToMap != null)
            {
                addArmyToMap(newArmy);
            }
        }
    }

    /// <summary>
    /// Adds the army unless an entry with the same owner and army id is already stored. This keeps
    /// a single entry across repeated calls from CurrentCityChanged and from town list refreshes.
    /// </summary>
    private void AddOwnArmyToReinforceList(ArmyDetails army)
    {
        bool armyFound = false;
        foreach (ArmyDetails reinforce in reinforcementList)
        {
            if (army.OwnerId() == reinforce.OwnerId() &&
                army.armyData.armyId == reinforce.armyData.armyId)
            {
                armyFound = true;
                break;
            }
        }

        if (!armyFound)
        {
            reinforcementList.Add(army);
        }
    }

    /// <summary>
    /// Exposes the move queue itself to callers that need to add, remove or sort armies directly.
    /// </summary>
    public HeroMoveQueue Queue()
    {
        return movingQueue;
    }

    // Hero and soldier functions
    public void GetHeroList()
    {
        // The reply is handled by ParseHeroListMessage inside HandleMessages.
        LogError("HeroEngine::GetHeroList");
        serverConnector.HeroListGet();
    }

    /// <summary>
    /// MoveHero, AttackTo and Rob differ only in the mode byte passed to ArmyMoveNew: 1, 2 and 3.
    /// The move response copies modes 2 and 3 into the army state and turns mode 1 into state 1.
    /// </summary>
    public void MoveHero(ushort townX, ushort townY, ushort targetX, ushort targetY, byte[,] heroIds, uint[] soldiers)
    {
        serverConnector.ArmyMoveNew(townX, townY, heroIds, soldiers, targetX, targetY, 1);
    }

    public void AttackTo(ushort townX, ushort townY, ushort targetX, ushort targetY, byte[,] heroIds, uint[] soldiers)
    {
        serverConnector.ArmyMoveNew(townX, townY, heroIds, soldiers, targetX, targetY, 2);
    }

    public void Rob(ushort townX, ushort townY, ushort targetX, ushort targetY, byte[,] heroIds, uint[] soldiers)
    {
        serverConnector.ArmyMoveNew(townX, townY, heroIds, soldiers, targetX, targetY, 3);
    }

    /// <summary>
    /// Passes the caller's missionType as the mode. The move response keeps modes 50 to 53 as the
    /// army state and maps any other value except 2 and 3 to state 1.
    /// </summary>
    public void Mission(ushort townX, ushort townY, ushort targetX, ushort targetY, byte[,] heroIds, uint[] soldiers, byte missionType)
    {
        serverConnector.ArmyMoveNew(townX, townY, heroIds, soldiers, targetX, targetY, missionType);
    }

    /// <summary>
    /// The connector takes iron before lumber and stone, so the arguments are reordered here. The
    /// send sound plays at once, before any server reply.
    /// </summary>
    public void SendResources(ushort townX, ushort townY, ushort targetX, ushort targetY, uint lumber, uint stone, uint iron)
    {
        serverConnector.TradeCaravanSend(townX, townY, targetX, targetY, iron, lumber, stone);
        GameEngine.Instance().Audio().TradeSend();
    }

    /// <summary>
    /// Matches by hero id alone, without checking the owner, and returns the first match in list
    /// order or null.
    /// </summary>
    public HeroDetails GetHeroDataById(ushort hero_id)
    {
        HeroDetails requestedHero = null;
        foreach (HeroDetails hero in heroList)
        {
            if (hero.heroData.heroId == hero_id)
            {
                requestedHero = hero;
                break;
            }
        }
        return requestedHero;
    }

    /// <summary>
    /// An id of 300 returns null at once. Otherwise only armies owned by the current player id are
    /// considered, so another player's army with the same id is never returned.
    /// </summary>
    public ArmyDetails GetArmyDetailsById(ushort army_id)
    {
        if (army_id == 300)
        {
            return null;
        }
        ArmyDetails army = null;
        foreach (ArmyDetails temp_army in armyList)
        {
            if (temp_army.armyData.armyId == army_id &&
                temp_army.OwnerId() == GameEngine.Instance().PlayerId())
            {
                army = temp_army;
                break;
            }
        }
        return army;
    }

    /// <summary>
    /// Searches armyList first and then the current town's moving armies, accepting only entries
    /// whose IsCaravan is true. An id of 300 returns null, as in GetArmyDetailsById.
    /// </summary>
    public ArmyDetails GetCaravanById(uint ownerId, ushort armyId)
    {
        if (armyId == 300)
        {
            return null;
        }
        ArmyDetails army = null;
        foreach (ArmyDetails temp_army in armyList)
        {
            if (temp_army.armyData.armyId == armyId &&
                temp_army.OwnerId() == ownerId)
            {
                if (temp_army.IsCaravan())
                {
                    army = temp_army;
                    break;
                }
            }
        }

        //First army not found, let's see if it's moving
        if (army == null)
        {
            foreach (ArmyDetails temp_army in MovingArmyList())
            {
                if (temp_army.armyData.armyId == armyId &&
                    temp_army.OwnerId() == ownerId)
                {
                    if (temp_army.IsCaravan())
                    {
                        army = temp_army;
                        break;
                    }
                }
            }
        }

        return army;
    }

    /// <summary>
    /// Searches only reinforcementList, matching owner id and army id. An id of 300 returns null.
    /// </summary>
    public ArmyDetails GetReinforceArmy(uint ownerId, ushort armyId)
    {
        if (armyId == 300)
        {
            return null;
        }
        ArmyDetails army = null;
        foreach (ArmyDetails temp_army in reinforcementList)
        {
            if (temp_army.armyData.armyId == armyId &&
                temp_army.OwnerId() == ownerId)
            {
                army = temp_army;
                break;
            }
        }
        return army;
    }

    /// <summary>
    /// armyListUpdatedEvent fires even when no entry matched and nothing was removed.
    /// </summary>
    public void RemoveReinforceArmy(uint ownerId, ushort armyId)
    {
        ArmyDetails army = GetReinforceArmy(ownerId, armyId);

        if (army != null)
        {
            reinforcementList.Remove(army);
        }

        if (armyListUpdatedEvent != null)
        {
            armyListUpdatedEvent();
        }
    }

    //Method to refresh heroes and soldiers after armies return to town
    public void RefreshHeroesAndSoldiers()
    {
        // Sends a hero list request and a barracks status request for the current own town. The
        // two responses update heroList and the headcounts independently, in whatever order they
        // arrive.
        Log("HeroEngine::RefreshHeroesAndSoldiers");
        this.GetHeroList();
        serverConnector.TownBarrackStatusGet(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY());
    }

    public void RefreshHeroes()
    {
        this.GetHeroList();
    }

    /// <summary>
    /// The response goes through the hero data branch of HandleMessages and ends with
    /// heroDataUpdated for this hero.
    /// </summary>
    public void RefreshHero(byte id)
    {
        serverConnector.HeroDataGet(id);
    }

    public void RefreshSoldiers()
    {
        serverConnector.TownBarrackStatusGet(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY());
    }

    /// <summary>
    /// Bound to currentTownChanged in Start. The response rebuilds armyList and adds to
    /// reinforcementList in HandleMessages.
    /// </summary>
    public void RefreshTownArmies()
    {
        serverConnector.ArmyTownListGet(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY());
    }


    /// <summary>
    /// Adds armyList entries in state 0 that stand in any of the player's own towns to
    /// reinforcementList. Nothing is removed from reinforcementList here.
    /// </summary>
    public void CurrentCityChanged()
    {
        foreach (ArmyDetails army in this.armyList)
        {
            if (army.armyData.state == 0
                && GameEngine.Instance().GetComponent<WorldTownEngine>().IsOwnTown(army.armyData.currentX, army.armyData.currentY))
            {
                AddOwnArmyToReinforceList(army);
            }
        }
    }

    /// <summary>
    /// The hero leaves heroList at once, before the server answers. If the release response carries
    /// an error, the hero list is requested again.
    /// </summary>
    public void ReleaseHero(HeroDetails releaseHero)
    {
        Log("HeroEngine::ReleaseHero - hero ID: " + releaseHero.heroData.heroId);

        serverConnector.HeroRelease(releaseHero.heroData.homeTownX, releaseHero.heroData.homeTownY, releaseHero.heroData.heroId);
        heroList.Remove(releaseHero);

        if (heroRemoved != null)
        {
            heroRemoved(releaseHero);
        }

        if (heroListUpdateEvent != null)
        {
            heroListUpdateEvent();
        }

        releaseHero = null;
    }

    /// <summary>
    /// The server request goes out first and the name is stored afterwards. The name is applied
    /// only when the recruit response is handled in a later Update.
    /// </summary>
    public void RecruitNewHero(byte heroClass, byte heroLevel, string heroName)
    {
        this.serverConnector.HeroRecruit(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY(), heroClass, heroLevel);
        GA_WarCaster.DesignEvent("Hero:RecruitClass_" + heroClass);
        newHeroName = heroName;
        Log("HeroEngine::RecruitNewHero - stored hero name " + newHeroName);
    }

    /// <summary>
    /// Handles every queued hero message in order, branching on messageId and casting to the
    /// message type each branch expects. Unknown ids are only logged.
    /// </summary>
    void HandleMessages()
    {
        ArrayList msgList = serverConnector.HeroMessages();
        if (msgList.Count > 0)
        {
            foreach (GameEngineMsgBase msg in msgList)
            {
                switch (msg.messageId)
                {
                    // The hero list response is delegated to ParseHeroListMessage.
                    case 18568:
                        {
                            LogError("HeroEngine::HandleMessage - *MSG* Hero list get message received");
                            ParseHeroListMessage((HeroListGetMessage)msg);
                            break;
                        }
                    case 18566:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* Hero data get message received");
                            HeroData heroData = ((HeroDataGetMessage)msg).heroDetails;
                            // A hero unknown so far is created and appended to heroList before
                            // UpdateData fills it in.
                            HeroDetails hero = GetHeroDataById(heroData.heroId);
                            if (hero == null)
                            {
                                hero = new HeroDetails();
                                heroList.Add(hero);
                            }

                            hero.UpdateData(heroData);
                            // Links the hero to its army only when that army is in armyList and
                            // owned by the current player. Otherwise currentArmy is set to null.
                            hero.currentArmy = GetArmyDetailsById(heroData.armyId);

                            //debug logs
                            Log("HeroEngine::HandleMessage - Hero ID: " + heroData.heroId);
                            Log("HeroEngine::HandleMessage - Hero class: " + heroData.classId);
                            Log("HeroEngine::HandleMessage - Hero state: " + heroData.state);
                            Log("HeroEngine::HandleMessage - Hero army id: " + heroData.armyId);
                            Log("HeroEngine::HandleMessage - Hero Hometown: [" + heroData.homeTownX + "," + heroData.homeTownY + "]");

                            if (heroDataUpdated != null)
                            {
                                heroDataUpdated(hero);
                            }
                            break;
                        }
                    case 18562:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* Hero recruit get message received");
                            Log("HeroEngine::HandleMessage - *MSG* Error ID: " + msg.errorId);
                            // The recruit response changes nothing when errorId is nonzero.
                            if (msg.errorId == 0)
                            {
                                HeroRecruitMessage msgRecruit = (HeroRecruitMessage)msg;
                                HeroDetails hero = GetHeroDataById(msgRecruit.heroId);
                                // A placeholder hero is seeded from the recruit message, so it
                                // exists before the full list and data responses arrive.
                                if (hero == null)
                                {
                                    hero = new HeroDetails();
                                    hero.heroData.heroId = msgRecruit.heroId;
                                    hero.heroData.classId = msgRecruit.heroClass;
                                    hero.heroData.level = msgRecruit.heroLevel;
                                    hero.heroData.homeTownX = msgRecruit.townX;
                                    hero.heroData.homeTownY = msgRecruit.townY;
                                    heroList.Add(hero);
                                }

                                // The full hero list is requested whether or not a pending name
                                // exists.
                                serverConnector.HeroListGet();

                                // The pending name is sent to the server and followed by a data
                                // request, then set locally and cleared, so a later recruit cannot
                                // reuse it.
                                if (newHeroName != string.Empty)
                                {
                                    serverConnector.HeroInfoSet(GameEngine.Instance().PlayerId(),
                                                                msgRecruit.heroId,
                                                                newHeroName);

                                    serverConnector.HeroDataGet(msgRecruit.heroId);

                                    hero.heroName = newHeroName;
                                    newHeroName = string.Empty;
                                }
                                else
                                {
                                    LogWarning("HeroEngine::HandleMessage - Hero name is not set!");
                                }
                                // Local missions are refreshed on every successful recruit.
                                GameEngine.Instance().MissionEngine().RefreshLocalMissions();
                            }


                            break;
                        }
                    case 18582:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* Hero Awake response! error: " + msg.errorId);

                            HeroAwakeMessage message = (HeroAwakeMessage)msg;
                            if (message.errorId == 0)
                            {
                                HeroDetails hero = GetHeroDataById(message.heroId);
                                hero.time_to_destination = message.timeAtReady;
                                // With instantBuild at 0, the state becomes 2 and mana is deducted
                                // locally as the spell table value times the hero level. For
                                // example, a table value of 10 and level 3 deducts 30. Otherwise
                                // the state becomes 0, a data request follows and the virtual
                                // money use is reported. Player data is requested in both cases.
                                if (message.instantBuild == 0)
                                {
                                    hero.status = hero.heroData.state = 2;
                                    GameEngine.Instance().Audio().ManaUsed();
                                    GameEngine.Instance().PlayerDetails().DecreaseMana((ushort)(new SharedConstantsSpellAttributes().SpellAttributes[(int)SharedConstantsSpellAttributes.SPELL_TYPE.TOWN_HERO_ASSIST_HEAL, 1] * hero.heroData.level));
                                    serverConnector.GetPlayerData();
                                }
                                else
                                { //use virtual coins
                                    hero.status = hero.heroData.state = 0;
                                    GA_WarCaster.DesignEvent("VirtualMoneyUse:InstantAwake", (float)hero.heroData.level);
                                    serverConnector.HeroDataGet(hero.heroData.heroId);
                                    serverConnector.GetPlayerData();
                                }

                                hero.UpdateData(hero.heroData);
                            }
                            else
                            {
                                LogError("Hero Awake response returned with error code: " + msg.errorId);
                            }
                            break;
                        }
                    // The info set response only notifies listeners; its content is not read.
                    case 8242:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* HeroInfoSet message received");
                            HeroInfoSetJSONMessage JSONmessage = (HeroInfoSetJSONMessage)msg;

                            if (heroInfoUpdated != null)
                            {
                                heroInfoUpdated();
                            }
                            break;
                        }
                    case 8241:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* HeroInfoGet message received");
                            HeroInfoJSONMessage JSONmessage = (HeroInfoJSONMessage)msg;

                            // Copies the hero name and owner name onto heroes already in heroList.
                            // Entries for unknown ids are ignored.
                            foreach (HeroInfoJSONMessage.HeroInfo info in JSONmessage.heroList)
                            {
                                HeroDetails hero = GetHeroDataById(info.heroId);
                                if (hero != null)
                                {
                                    hero.heroName = info.name;
                                    hero.ownerName = info.ownerName;
                                }
                            }
                            break;
                        }
                    case 18502:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* Army List Get Message, error: " + msg.errorId);

                            ArmyTownListGetMessage message = (ArmyTownListGetMessage)msg;

                            // On an error the lists stay as they were and no event fires.
                            if (msg.errorId != 0)
                            {
                                LogError("HeroEngine::HandleMessage - *MSG* Army List Get Message, error " + msg.errorId);
                            }
                            else
                            {
                                Log("Armies got, army count is " + message.armyList.Length);
                                bool playerArmiesUpdated = false;

                                ArrayList newArmyList = new ArrayList();

                                // Each listed army homed at the current own town is moved from
                                // armyList into newArmyList. Armies homed anywhere else are
                                // treated as reinforcements and stored only in reinforcementList.
                                foreach (ArmyData data in message.armyList)
                                {
                                    //update army if our own hometown
                                    if (data.homeTownX == GameEngine.Instance().CurrentOwnX()
                                        && data.homeTownY == GameEngine.Instance().CurrentOwnY())
                                    {
                                        ArmyDetails army = this.GetArmyDetailsById(data.armyId);
                                        // A new own army sets playerArmiesUpdated, so heroes and
                                        // barracks are refreshed once the rebuild ends.
                                        if (army == null)
                                        {
                                            army = new ArmyDetails();
                                            army.armyName = "TargetNameHere";
                                            army.isPlayerArmy = true;
                                            playerArmiesUpdated = true;

                                            army.armyData = data;
                                            army.InitNewArmy();
                                        }
                                        else
                                        {
                                            army.UpdateArmyData(data);
                                        }

                                        // Removing the army here leaves armyList with only the
                                        // entries this message did not mention, which the loop
                                        // further down sorts out.
                                        armyList.Remove(army);
                                        newArmyList.Add(army);

                                        // Moving armies go into the queue and onto the map. An
                                        // idle army standing in one of the player's own towns is
                                        // also recorded as a reinforcement.
                                        if (army.armyData.state != 0)
                                        {
                                            movingQueue.AddArmy(army);
                                            if (addArmyToMap != null)
                                            {
                                                addArmyToMap(army);
                                            }
                                        }
                                        else if (GameEngine.Instance().GetComponent<WorldTownEngine>().IsOwnTown(army.armyData.currentX, army.armyData.currentY))
                                        {
                                            AddOwnArmyToReinforceList(army);
                                        }
                                    }
                                    else //It's a reinforcement, save it to temp
                                    {
                                        // Reinforcements are keyed by their own owner id, so one
                                        // id can appear under several owners.
                                        ArmyDetails army = this.GetReinforceArmy(data.ownerUserId, data.armyId);
                                        if (army == null)
                                        {
                                            army = new ArmyDetails();
                                            army.armyName = "TargetNameHere";
                                            army.isPlayerArmy = true;
                                            army.isReinforcement = true;

                                            army.armyData = data;
                                            army.InitNewArmy();

                                            reinforcementList.Add(army);
                                        }
                                        else
                                        {
                                            army.UpdateArmyData(data);
                                        }

                                    }
                                }

                                //add none player armis to new army list
                                foreach (ArmyDetails army in armyList)
                                {
                                    // add non player armies to list
                                    if (!army.isPlayerArmy)
                                    {
                                        // For each leftover entry, an army of another player, or a
                                        // player army homed elsewhere, is carried into the new
                                        // list and kept in the queue.
                                        LogError("HeroEngine::HandleMessages - copy enemy aries to list");
                                        newArmyList.Add(army);
                                        movingQueue.AddArmy(army);
                                    }
                                    else if(army.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()) == false)
                                    {
                                        newArmyList.Add(army);
                                        movingQueue.AddArmy(army);
                                    }
                                    else
                                    {
                                        // A player army of this home town that the server no
                                        // longer listed is dropped from the list and removed from
                                        // the queue.
                                        movingQueue.RemoveArmy(army, false);
                                    }
                                }

                                // Every entry being kept is already in newArmyList, so clearing
                                // the old list loses nothing.
                                armyList.Clear();
                                armyList = newArmyList;

                                if (playerArmiesUpdated)
                                {
                                    RefreshHeroesAndSoldiers();
                                }

                                // Sorting runs only after both loops have finished adding.
                                movingQueue.SortArmyList();

                                if (armyListUpdatedEvent != null)
                                {
                                    armyListUpdatedEvent();
                                }
                            }

                        }
                        break;
                    case 18498:
                        {
                            Log("HeroEngine - Got Army move new resp, error: " + msg.errorId);
                            ArmyMoveNewMessage message = (ArmyMoveNewMessage)msg;

                            // A failed move response creates no army.
                            if (msg.errorId == 0)
                            {
                                ArmyDetails army = new ArmyDetails();
                                army.isPlayerArmy = true;
                                army.armyData.ownerUserId = GameEngine.Instance().PlayerId();
                                army.armyData.armyId = message.armyId;
                                army.armyData.destinationX = message.destinationX;
                                army.armyData.destinationY = message.destinationY;
                                army.armyData.speed = message.speed;
                                army.armyData.timeAtDestination = message.timeAtDestination;

                                // Modes 2, 3 and 50 to 53 become the army state unchanged. Any
                                // other mode, such as 1 or 7, becomes state 1.
                                if (message.mode == 3)
                                {
                                    army.armyData.state = 3;
								}
								else if (message.mode == 2)
								{
									army.armyData.state = 2;
								}
								else if (message.mode == 50)
								{
									army.armyData.state = 50;
								}
								else if (message.mode == 51)
								{
									army.armyData.state = 51;
								}
								else if (message.mode == 52)
								{
									army.armyData.state = 52;
								}
								else if (message.mode == 53)
								{
									army.armyData.state = 53;
								}
								else
								{
									army.armyData.state = 1;
								}

                                army.InitNewArmy();

                                // The army is appended without a duplicate check and holds only
                                // the fields copied above. The ArmyInfoGet response completes it,
                                // since it finds this army by id for the current player.
                                armyList.Add(army);
                                movingQueue.AddArmy(army);

                                serverConnector.ArmyInfoGet(GameEngine.Instance().PlayerId(), message.armyId);
                                RefreshHeroesAndSoldiers();

                                // Picks one sound: states 2 and 3 first, then missions, then
                                // caravans, then state 1.
                                if (army.armyData.state == 3
                                    || army.armyData.state == 2)
                                {
                                    GameEngine.Instance().Audio().BattleStarted();
                                }
                                else if (army.IsArmyOnMission())
                                {
                                    GameEngine.Instance().Audio().HeroRecruit();
                                }
                                else if (army.IsCaravan())
                                {
                                    GameEngine.Instance().Audio().Reinforcements();
                                }
                                else if (army.armyData.state == 1)
                                {
                                    GameEngine.Instance().Audio().Reinforcements();
                                }
                            }

                            break;
                        }

                    case 18500:
                        {
                            LogError("HeroEngine::HandleMessage - *MSG* Army Move back home RESP - error: " + msg.errorId);

                            ArmyMoveBackHomeMessage message = (ArmyMoveBackHomeMessage)msg;
                            if (message.errorId == 0)
                            {
                                // A known own army takes the server's return data through
                                // UpdateArmyDataCallBack and is queued again. An own army missing
                                // from armyList, or any other owner's army, is removed from the
                                // reinforcements and listeners are notified.
                                if (message.armyOwnerId == GameEngine.Instance().PlayerId())
                                {
                                    ArmyDetails army = GetArmyDetailsById(message.armyId);
                                    if (army != null)
                                    {
                                        army.UpdateArmyDataCallBack(message);
                                        movingQueue.AddArmy(army);
                                    }
                                    else //remove from reinforce position
                                    {
                                        RemoveReinforceArmy(message.armyOwnerId, message.armyId);
                                        if (armyListUpdatedEvent != null)
                                        {
                                            armyListUpdatedEvent();
                                        }
                                    }
                                }
                                else //check if need to remove reinforce
                                {
                                    RemoveReinforceArmy(message.armyOwnerId, message.armyId);
                                    if (armyListUpdatedEvent != null)
                                    {
                                        armyListUpdatedEvent();
                                    }
                                }
                            }
                            break;
                        }

                    case 18504:
                        {
                            LogError("HeroEngine::HandleMessage - *MSG* Army Info got message - error: " + msg.errorId);

                            ArmyInfoGetMessage message = (ArmyInfoGetMessage)msg;
                            // The current player's armies and other owners' armies take separate
                            // paths.
                            if (message.armyOwner == GameEngine.Instance().PlayerId())
                            {
                                ArmyDetails army = GetArmyDetailsById(message.armyId);

                                if (message.errorId == 0)
                                {
                                    // On success, an own army missing from armyList is created and
                                    // appended before it is updated.
                                    if (army == null)
                                    {
                                        army = new ArmyDetails();
                                        army.isPlayerArmy = true;

                                        armyList.Add(army);
                                    }

                                    army.UpdateArmyData(message.armyData);

                                    // Idle own armies leave the queue with the flag false, and
                                    // moving ones are queued and drawn.
                                    if (army.armyData.state != 0)
                                    {
                                        movingQueue.AddArmy(army);
                                        if (addArmyToMap != null)
                                        {
                                            addArmyToMap(army);
                                        }
                                    }
                                    else
                                    {
                                        movingQueue.RemoveArmy(army, false);
                                    }
                                }
                                else  //Army not found
                                {
                                    // On an error for a known own army, the army is removed from
                                    // the queue with the flag true, and each own army standing at
                                    // its destination is asked for fresh info.
                                    if (army != null)
                                    {
                                        movingQueue.RemoveArmy(army, true);
                                        RefreshArmiesInLocation(army.OwnerId(), army.armyData.destinationX, army.armyData.destinationY, armyList);
                                    }
                                }
                                if (armyListUpdatedEvent != null)
                                {
                                    armyListUpdatedEvent();
                                }
                            }
                            else
                            {
                                ArmyDetails army = GetReinforceArmy(message.armyOwner, message.armyId);

                                //treat caravans differently
                                if (army != null && !army.IsCaravan())
                                {
                                    // An idle reinforcement is confirmed: it is flagged, updated
                                    // and its incoming report updated with value 1.
                                    if (message.errorId == 0 && message.armyData.state == 0) //reinforcement in hometown
                                    {
                                        LogError("Reinforcement found from home town!");
                                        army.isReinforcement = true;
                                        army.UpdateArmyData(message.armyData);
                                        serverConnector.ReportUpdate(GameEngine.Instance().PlayerId(), army.incomingReportId, 1);
                                        if (armyListUpdatedEvent != null)
                                        {
                                            armyListUpdatedEvent();
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the reinforcement is dropped and the owner's
                                        // other reinforcements standing in the current own town
                                        // are queried again. Error 617 also updates the report
                                        // with value 2.
                                        RemoveReinforceArmy(message.armyOwner, message.armyId);
                                        RefreshArmiesInLocation(army.OwnerId(), GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY(), reinforcementList);

                                        if (message.errorId == 617)
                                        {
                                            serverConnector.ReportUpdate(GameEngine.Instance().PlayerId(), army.incomingReportId, 2);
                                        }
                                    }
                                }
                                else // check if caravan
                                {
                                    // Caravans and ids missing from reinforcementList fall back to
                                    // GetCaravanById, which also searches the moving armies.
                                    army = GetCaravanById(message.armyOwner, message.armyId);
                                    if (army != null)
                                    {
                                        army.UpdateArmyData(message.armyData);
                                        if (armyListUpdatedEvent != null)
                                        {
                                            armyListUpdatedEvent();
                                        }
                                    }
                                    else
                                    {
                                        LogError("Reinforcement not found!");
                                    }
                                }
                            }

                            break;
                        }

                    case 18564:
                        {
                            Log("HeroEngine::HandleMessage - *MSG* Hero Relese response");

                            HeroReleaseMessage message = (HeroReleaseMessage)msg;
                            //if the list has changed in server while it was kept in client, refresh it.
                            if (message.errorId != 0)
                            {
                                this.GetHeroList();
                            }
                            else if (heroInfoUpdated != null)
                            {
                                serverConnector.HeroListGet();
                                heroInfoUpdated();
                            }
                            break;
                        }
                    case 18520:
                        {
                            Log("*MSG* HeroEngine: Handle Message, Barracks status response! error: " + msg.errorId);

                            TownBarracksStatusMessage message = (TownBarracksStatusMessage)msg;
                            // On success the headcounts and the derived totals are applied before
                            // the message is forwarded to the town message queue and listeners are
                            // told.
                            if (message.errorId == 0)
                            {
                                RefreshSoldierHeadcount(message.soldiers, message.soldiersInjured);

                                serverConnector.AddMessageTownQueue(msg); 

                                if (armyHeadcountUpdateEvent != null)
                                {
                                    armyHeadcountUpdateEvent();
                                }
                            }
                            else
                            {
                                LogError("HeroEngine - Town barracks status returned error: " + msg.errorId);
                            }

                            break;
                        }

                    default:
                        {
                            LogWarning("HeroEngine::HandleMessage - *MSG* Unknown Hero message received");
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Sends one info request for each stored reinforcement. The answers come back through the army
    /// info branch of HandleMessages.
    /// </summary>
    public void RefreshReinforcements()
    {
        LogError("HeroEngine - Refresh reinforcements");

        foreach (ArmyDetails army in this.reinforcementList)
        {
            serverConnector.ArmyInfoGet(army.OwnerId(), army.armyData.armyId);
        }
    }

    /// <summary>
    /// Matches each army's current position, not its destination, and only for the given owner.
    /// Each match sends an info request, and that response can call this method again.
    /// </summary>
    private void RefreshArmiesInLocation(uint ownerID, ushort locationX, ushort locationY, ArrayList armyArray)
    {
        LogError("HeroEngine::RefreshArmiesInLocation - ownerId: " + ownerID + " x: " + locationX + " y: " + locationY + " army count: " + armyArray.Count);

        foreach (ArmyDetails army in armyArray)
        {
            if (army.OwnerId() == ownerID && army.armyData.currentX == locationX && army.armyData.currentY == locationY)
            {
                LogError("HeroEngine::RefreshArmiesInLocation - Army found! armyID: " + army.armyData.armyId);
                serverConnector.ArmyInfoGet(ownerID, army.armyData.armyId);
            }
        }
    }

    /// <summary>
    /// Turns inbox reports into reinforcement updates, branching on reportType and comparing report
    /// times with the stored timeStamp.
    /// </summary>
    public void HandleReinforceMessage(InboxMessageData data)
    {
        Log("HeroEngine::HandleReinforceMessage");
        if (data.reportType == 15)
        {
			Log("HeroEngine - Incoming reinforce!");
			// A report whose attackerId is 20 is not handled further.
			if (data.details.incomingAttackInfo.attackerId == 20)
			{
				return;
			}

            ArmyDetails reinforce = this.GetReinforceArmy(data.details.incomingAttackInfo.attackerId, data.details.incomingAttackInfo.armyId);
            if (reinforce == null)
            {
                reinforce = new ArmyDetails();
                reinforce.armyData.armyId = data.details.incomingAttackInfo.armyId;
                reinforce.armyData.ownerUserId = data.details.incomingAttackInfo.attackerId;
                reinforce.armyName = data.details.incomingAttackInfo.townName;
                // With senderId 20 the player's own name is used as the target; otherwise the
                // sender's name is used.
                if (data.senderId == 20)
                {
                    reinforce.targetPlayer = GameEngine.Instance().PlayerDetails().playerName;
                }
                else
                {
                    reinforce.targetPlayer = data.senderName;
                }
                reinforce.armyData.startX = data.details.incomingAttackInfo.start_x;
                reinforce.armyData.startY = data.details.incomingAttackInfo.start_y;
                reinforce.armyData.homeTownX = data.details.incomingAttackInfo.start_x;
                reinforce.armyData.homeTownY = data.details.incomingAttackInfo.start_y;
                reinforce.startOfAttack = data.details.incomingAttackInfo.startOfAttack;
                reinforce.armyData.destinationX = data.details.incomingAttackInfo.x;
                reinforce.armyData.destinationY = data.details.incomingAttackInfo.y;
                reinforce.armyData.timeAtDestination = data.details.incomingAttackInfo.timeOfAttack;
                reinforce.isReinforcement = true;
                reinforce.timeStamp = data.details.incomingAttackInfo.timeOfAttack;
                reinforce.incomingReportId = data.reportDBId;

                // Only a reinforcement still travelling is stored. One that has already arrived is
                // only logged and left for the town army list to report.
                if (GameEngine.Instance().RemainingTime(reinforce.armyData.timeAtDestination) > 0)
                {
                    Log("HeroEngine - Incoming still on the way!");
                    reinforce.armyData.state = 1;
            
                    // Speed is distance divided by the time difference over 3600. For example,
                    // start (0,0) to (3,4) gives a distance of 5, and 7200 divided by 3600 gives
                    // 2, so the speed is 2. The cast to ushort drops any fraction.
                    uint duration = reinforce.armyData.timeAtDestination - reinforce.startOfAttack;
                    float distance = Vector2.Distance(new Vector2(reinforce.armyData.startX,reinforce.armyData.startY), new Vector2(reinforce.armyData.destinationX,reinforce.armyData.destinationY));
                    reinforce.armyData.speed = (ushort)(distance / ((float)duration/60f/60f));

                    reinforce.InitNewArmy();

                    reinforcementList.Add(reinforce);

                    movingQueue.AddArmy(reinforce);
                    if (addArmyToMap != null)
                    {
                        addArmyToMap(reinforce);
                    }
                }
                else
                {
                    LogError("HeroEngine - Get reinforcing army data");
                }
            }
            else
            {
                Log("HeroEngine - Reinforce already found!");
                // For an entry already stored, a report at least as new as its timeStamp is only
                // logged. An older report is updated with value 3.
                if (data.time >= reinforce.timeStamp)
                {
                    LogError("HeroEngine - Newer incoming reinforce detected!");

                }
                else
                {
                    Log("HeroEngine - Old incoming reinforce detected!");
                    serverConnector.ReportUpdate(GameEngine.Instance().PlayerId(), data.reportDBId, 3);
                }

            }//found reinforce
        }
        else if (data.reportType == 16)
        {
            Log("HeroEngine - Leaving reinforce");
            ArmyDetails reinforce = this.GetReinforceArmy(data.details.incomingAttackInfo.attackerId, data.details.incomingAttackInfo.armyId);
            if (reinforce != null)
            {
                // A leaving report triggers an info request only when it is newer than the stored
                // timeStamp.
                if (data.time > reinforce.timeStamp)
                {
                    serverConnector.ArmyInfoGet(reinforce.OwnerId(), reinforce.armyData.armyId);
                }
            }

        }
        else if (data.reportType == 17 && data.read == 0)
        {
            // Type 17 is handled only while unread. Types 17 and 19 both request the town army
            // list again.
            LogError("HeroEngine - Returned reinforce");
            RefreshTownArmies();
        }
        else if (data.reportType == 19)
        {
            LogError("HeroEngine - g_REPORT_RETURNING_REINFORCEMENTS reinforce");
            RefreshTownArmies();
        }
    }

    void ParseHeroListMessage(HeroListGetMessage msg)
    {
        // Heroes absent from this message stay in heroList; the list only grows or updates here.
        LogError("Hero count is " + msg.heroCount + ", hero list count is " + heroList.Count);
        uint playerId = GameEngine.Instance().PlayerId();
        List<byte> heroIds = new List<byte>();
        List<uint> ownerIds = new List<uint>();
        for (int i = 0; i < msg.heroCount; i++)
        {
            HeroDetails hero = GetHeroDataById( msg.heroList[i].heroId);

            // Only heroes new to heroList go into heroIds, each paired with the current player id.
            // HeroInfosGet therefore asks names only for those heroes, and the arrays can be
            // empty.
            if (hero == null)
            {
                hero = new HeroDetails();
                hero.heroData.heroId = msg.heroList[i].heroId;
				heroIds.Add(msg.heroList[i].heroId);
                ownerIds.Add(playerId);
                heroList.Add(hero);
            }

            hero.UpdateListData(msg.heroList[i]);
        }

        serverConnector.HeroInfosGet(ownerIds.ToArray(), heroIds.ToArray());
        // Data is requested for every hero in the message, known or new, so heroDataUpdated
        // follows once for each.
        for (int i = 0; i < msg.heroCount; i++)
        {
            serverConnector.HeroDataGet(msg.heroList[i].heroId);
        }

        if (heroListUpdateEvent != null)
        {
            heroListUpdateEvent();
        }
    }

    /// <summary>
    /// A class index outside the array returns 0 instead of throwing.
    /// </summary>
    public uint GetCurrentIdleSoldiersByClass(int classType)
    {
        if (classType >= 0 && classType < this.soldierHeadcount.Length)
        {
            return soldierHeadcount[classType];
        }
        return 0;
    }

    public uint GetInjuredHeadcountByClass(int classType)
    {
        if (classType >= 0 && classType < this.injuredSoldierHeadcount.Length)
        {
            return injuredSoldierHeadcount[classType];
        }
        return 0;
    }

    /// <summary>
    /// Sums soldiers over all player armies homed at the current own town, whatever their state.
    /// classType is not range-checked here.
    /// </summary>
    public uint GetTravelingSoldiersByClass(int classType)
    {
        uint count = 0;

        foreach (ArmyDetails details in this.armyList)
        {
            if (details.isPlayerArmy &&
                details.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()))
            {
                count += details.armyData.soldiers[classType];
            }
        }

        return count;
    }

    /// <summary>
    /// Sums injured soldiers the same way as GetTravelingSoldiersByClass, with the same filter on
    /// player armies homed at the current own town.
    /// </summary>
    public uint GetTravelingInjuredSoldiersByClass(int classType)
    {
        uint count = 0;

        foreach (ArmyDetails details in this.armyList)
        {
            if (details.isPlayerArmy &&
                 details.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()) &&
                details != null && details.armyData != null && details.armyData.soldiersInjured != null)
            {
                count += details.armyData.soldiersInjured[classType];
            }
        }

        return count;
    }

    /// <summary>
    /// Returns a copy, so callers can change the counts without altering the engine's headcount.
    /// </summary>
    public uint[] CopyOfIdleSoldiers()
    {
        uint[] temp = new uint[this.soldierHeadcount.Length];

        for (int i = 0; i < this.soldierHeadcount.Length; i++)
        {
            temp[i] = this.soldierHeadcount[i];
        }

        return temp;
    }

    /// <summary>
    /// Stores the arrays passed in rather than copies. injuredSoldiers must be at least as long as
    /// newSoldierHeadcount, since both are read with the same index. For example, 10 idle and 2
    /// injured of one class with a column value of 3 add 36.
    /// </summary>
    public void RefreshSoldierHeadcount(uint[] newSoldierHeadcount, uint[] injuredSoldiers)
    {
        this.totalTroopConsumption = 0;
        soldierHeadcount = newSoldierHeadcount;
        injuredSoldierHeadcount = injuredSoldiers;

        for (int i = 0; i < 9 && i < newSoldierHeadcount.Length; i++)
        {
            // Hero boosts are refreshed here, so they reflect heroList as it is when the barracks
            // status arrives.
            heroBoostByClass[i] = this.CalculateHeroBoostByClass(i);

            //sum the consumption for idle soldiers
            this.totalTroopConsumption += newSoldierHeadcount[i] * (uint)this.unitAttributes[i, 11];

            //sum the consumption for injured soldiers
            this.totalTroopConsumption += injuredSoldiers[i] * (uint)this.unitAttributes[i, 11];
        }
    }

    /// <summary>
    /// Averages 0.5 times level over the player's unwounded heroes of the class. For example,
    /// levels 4 and 6 give 2 plus 3 equals 5, which divided by 2 gives 2.5. No hero gives 0.
    /// </summary>
    float CalculateHeroBoostByClass(int classId)
    {
        float boost = 0;
        int count = 0;

        foreach (HeroDetails hero in heroList)
        {
            if (hero.isPlayerHero &&
                hero.heroData.classId == classId &&
                !hero.IsHeroWounded())
            {
                count++;
                boost += (0.5f * hero.heroData.level);
            }
        }

        /*multiple heroes of the same type will provide arithmetic mean*/
        if (count > 1)
        {
            boost /= count;
        }

        return boost;
    }

    /// <summary>
    /// Treats the class boost as a percentage of current and returns only the increment. For
    /// example, 500 with a boost of 2.5 gives 500 times 0.025, which is 12.5, truncated to 12.
    /// </summary>
    public uint AddHeroBoostByClass(uint current, int heroClass)
    {
        return (uint)(current * (heroBoostByClass[heroClass] / 100f));
    }

    /// <summary>
    /// Adds to the values passed in rather than resetting them, so callers must start from 0 or a
    /// base they want kept.
    /// </summary>
    public void CalculateTroopBattleStrength(ref uint attackPower, ref uint defensePower, ArrayList heroes, uint[] soldiers)
    {
        uint[] temp_solders = new uint[8];

        // soldiers may have at most 8 entries, the size of the local copy.
        for (int i = 0; i < soldiers.Length; i++)
        {
            temp_solders[i] = soldiers[i];
        }


        foreach (HeroDetails hero in heroes)
        {
            // Each hero applies its class's soldiers once and then zeroes them. A second hero of
            // the same class adds only its own offence and defence plus effect boosts.
            int type = hero.heroData.classId;
            // The product is formed as a long and then cast to uint.
            uint attack = (uint)((long)temp_solders[type] * this.unitAttributes[type, 1]);
            uint defense = (uint)((long)temp_solders[type] * this.unitAttributes[type, 2]);

            attack += AddHeroBoostByClass(attack, type);
            defense += AddHeroBoostByClass(defense, type);

            attack += hero.heroData.offencePower;
            defense += hero.heroData.defencePower;

            // The smith increase applies to the total, including hero boost and hero power. For
            // example, 500 plus 12 plus 20 equals 532, and a factor of 0.1 adds 53.
            attack += AddEffectsToAttackPower(attack);
            defense += AddEffectsToDefensePower(defense, true);

            attackPower += attack;
            defensePower += defense;
            //work around for not counting soldiers in higher level towns
            temp_solders[type] = 0;
        }

        // Soldiers left after the hero pass count without a hero boost, but with smith effects and
        // walls.
        for (int i = 0; i < temp_solders.Length; i++)
        {
            if (i > 0 && i < 9)
            {
                uint attack = (uint)((long)temp_solders[i] * this.unitAttributes[i, 1]);
                uint defense = (uint)((long)temp_solders[i] * this.unitAttributes[i, 2]);

                attackPower += attack + AddEffectsToAttackPower(attack);
                defensePower += defense + AddEffectsToDefensePower(defense, true);
            }
        }
    }



    /// <summary>
    /// Heroes are chosen by the current town position, not the own town coordinates, and only idle
    /// headcount is used. The headcount array itself is copied inside and left unchanged.
    /// </summary>
    public void GetCurrentArmyPowers(ref uint attackPower, ref uint defensePower, bool useWalls)
    {
        ArrayList heroes = new ArrayList();

        foreach (HeroDetails hero in heroList)
        {
            if (hero.isPlayerHero &&
                hero.IsHeroInTown(GameEngine.Instance().CurrentTownX(), GameEngine.Instance().CurrentTownY()))
            {
                heroes.Add(hero);
            }
        }
        CalculateTroopBattleStrength(ref attackPower, ref defensePower, heroes, this.soldierHeadcount);
    }

    /// <summary>
    /// Only the slot for classId is filled, from idle soldiers plus, when includeArmies is set,
    /// soldiers in armies homed at the current own town. Only heroes of that class homed there
    /// contribute.
    /// </summary>
    public void GetCurrentArmyPowersByClassId(ref uint attackPower, ref uint defensePower, int classId, bool useWalls, bool includeArmies = true)
    {
        ArrayList heroes = new ArrayList();
        uint[] temp_soldiers = new uint[8];

        temp_soldiers[classId] = soldierHeadcount[classId];

        if (includeArmies)
        {
            foreach (ArmyDetails details in armyList)
            {
                if (details.isPlayerArmy//is own
                    && details.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()))//this is own army
                {
                    temp_soldiers[classId] += details.armyData.soldiers[classId];
                }
            }
        }

        foreach (HeroDetails hero in heroList)
        {
            if (hero.isPlayerHero &&
                hero.heroData.classId == classId &&
                hero.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()))
            {
                heroes.Add(hero);
            }
        }

        CalculateTroopBattleStrength(ref attackPower, ref defensePower, heroes, temp_soldiers);
    }

    /// <summary>
    /// Returns only the increment, truncated to uint. For example, 1000 with a factor of 0.15
    /// returns 150, which the caller adds itself.
    /// </summary>
    public uint AddEffectsToAttackPower(uint current)
    {
        uint effectBoost = 0;

        effectBoost = (uint)(current * weaponSmithIncrease);

        return effectBoost;
    }

    /// <summary>
    /// Sums the armor and wall increments separately. For example, 1000 with factors of 0.1 and 0.2
    /// returns 100 plus 200, which is 300.
    /// </summary>
    public uint AddEffectsToDefensePower(uint current, bool useWalls)
    {
        uint effectBoost = 0;

        effectBoost = (uint)(current * armorSmithIncrease);
        if (useWalls)
        {
            effectBoost += (uint)(current * wallIncrease);
        }

        return effectBoost;
    }

    /// <summary>
    /// These getters read unitAttributes columns directly. A classId outside the table throws
    /// IndexOutOfRangeException.
    /// </summary>
    public short GetUnitSpeedByClassId(int classId)
    {
        return unitAttributes[classId, 5];
    }

    public short GetUnitLootByClassId(int classId)
    {
        return unitAttributes[classId, 9];
    }

    public short GetAttackPowerByClassId(int classId)
    {
        return unitAttributes[classId, 1];
    }

    public short GetDefensePowerByClassId(int classId)
    {
        return unitAttributes[classId, 2];
    }

    /// <summary>
    /// Adds battleUnitCount, not one per army, for player armies in state 30 or 31 homed at the
    /// current own town.
    /// </summary>
    public ushort ActiveCaravanCount()
    {
        ushort activeCaravans = 0;

        foreach (ArmyDetails army in armyList)
        {
            if (army.isPlayerArmy)
            {
                if (army.armyData.state == 30 ||
                army.armyData.state == 31)
                {
                    if (army.IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY()))
                    {
                        activeCaravans += army.armyData.battleUnitCount;
                    }
                }
            }
        }

        return activeCaravans;
    }

}
