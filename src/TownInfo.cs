/// <summary>
/// Holds map data for one town and works out its display name. The default constructor subscribes a
/// relay to the static language-change event through a weak reference, and the relay removes itself
/// when it fires for a collected town. The copy constructor instead subscribes the copy to the
/// source's TownNameUpdated event, which UpdateEvent raises.
/// </summary>
public class TownInfo
{
    public delegate void TownNameUpdateEvent(TownInfo info);

    public ushort townX;

    public ushort townY;

    public byte townSize;

    public uint ownerPlayerId;

    public byte playerCityIndex;

    public bool isNpc;

    public bool isProtected;

    public bool isUnderAttack;

    public bool isMissionTarget;

    public bool isCampaignTown;

    public ushort coalitionId = 10000;

    private string _name = string.Empty;

    public string owner_name = string.Empty;

    public event TownInfo.TownNameUpdateEvent TownNameUpdated;

    public string name
    {
        get
        {
            // Campaign towns with an owner id below 9999 always get the localized campaign name,
            // and reading the name clears owner_name as a side effect.
            if (this.isCampaignTown && this.ownerPlayerId < 9999u)
            {
                this.owner_name = string.Empty;
                return Language.Get("%%NAME_CAMPAIGN_LOCATION");
            }
            // A stored name is used unless it is empty, "?" or null; NPC towns return their stored
            // name even when it is empty, and other towns fall back to the localized new-village
            // name.
            return (!(this._name == string.Empty) && !(this._name == "?") && !(this._name == null) || this.isNpc) ? this._name : Language.Get("%%NAME_NEW_VILLAGE");
        }
        set
        {
            this._name = value;
        }
    }

    private LanguageChanged languageRelay;

    public TownInfo()
    {
        System.WeakReference weak = new System.WeakReference(this);
        LanguageChanged relay = null;
        relay = delegate
        {
            TownInfo town = weak.Target as TownInfo;
            if (town != null)
            {
                town.ChangeNpcTownName();
            }
            else
            {
                LanguageWrapper.languageChangedEvent -= relay;
            }
        };
        this.languageRelay = relay;
        LanguageWrapper.languageChangedEvent += relay;
    }

    public TownInfo(TownInfo fromTown)
    {
        this.coalitionId = fromTown.coalitionId;
        this._name = fromTown._name;
        this.owner_name = fromTown.owner_name;
        this.townX = fromTown.townX;
        this.townY = fromTown.townY;
        this.townSize = fromTown.townSize;
        this.ownerPlayerId = fromTown.ownerPlayerId;
        this.playerCityIndex = fromTown.playerCityIndex;
        this.isNpc = fromTown.isNpc;
        this.isProtected = fromTown.isProtected;
        this.isUnderAttack = fromTown.isUnderAttack;
        this.isMissionTarget = fromTown.isMissionTarget;
        this.isCampaignTown = fromTown.isCampaignTown;
        // The source's event now holds a strong reference to this copy; the copy gets no language
        // relay, so the finalizer removes a null handler, which does nothing.
        fromTown.TownNameUpdated += new TownInfo.TownNameUpdateEvent(this.UpdateTownName);
    }

    /// <summary>
    /// Unsubscribing in a finalizer only runs once the object is collected. The static event holds
    /// only a weak reference to the object.
    /// </summary>
    ~TownInfo()
    {
        LanguageWrapper.languageChangedEvent -= this.languageRelay;
    }

    private void ChangeNpcTownName()
    {
        string name = string.Empty;
        // Only owner ids 1000 through 9999 are renamed: even ids such as 1002 get the bandit
        // village text, odd ids such as 1003 the witch hut text, and other ids keep their name.
        if (this.ownerPlayerId >= 1000u && this.ownerPlayerId <= 9999u)
        {
            if (this.ownerPlayerId % 2u == 0u)
            {
                name = Language.Get("%%NAME_BANDIT_VILLAGE");
            }
            else
            {
                name = Language.Get("%%NAME_WITCH_HUT");
            }
            this.name = name;
        }
    }

    public void UpdateEvent()
    {
        if (this.TownNameUpdated != null)
        {
            this.TownNameUpdated(this);
        }
    }

    public void UpdateTownName(TownInfo info)
    {
        // The copy takes the name only when the coordinates and the owner id all match, so an
        // update from a town whose owner changed is ignored.
        if ((int)info.townX == (int)this.townX && (int)info.townY == (int)this.townY && info.ownerPlayerId == this.ownerPlayerId)
        {
            this._name = info._name;
        }
    }
}
