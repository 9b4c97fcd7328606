/*
 * Drives a two-tab coalition dialog that shows one coalition at a time, chosen by
 * OpenCoalitionCard. Opening a card stores the coalition id and fires five requests to the game
 * engine. The engine's response events arrive in the handlers, which drop any response whose
 * coalition id differs from the stored one and pass the rest to the my-coalition page. Tab
 * switches set the current filter, then recolour both buttons, set the parent header title and
 * show only the matching page. Event subscriptions made on the first enable are removed in
 * OnDestroy.
 */
using System;
using UnityEngine;

public class CoalitionsDialogScript : GameBaseObject
{
  public enum SelectedFilter
  {
    Diplomacy,
    MyCoalition
  };

  private GameEngine gameEngine;

  public GameObject myCoalition;
  public GameObject diplomacy;
  public UIButton coaRankButton, myCoaBtn;

  public MyCoalitionScript myCoalitionPage;

  /// <summary>
  /// Hover colour given to the unselected tab; Awake replaces this green default with the rank
  /// button's own hover colour, read before any tab switch overwrites it.
  /// </summary>
  private Color origHoverColor = Color.green;

  private SelectedFilter currentFilter = SelectedFilter.MyCoalition;
  /// <summary>
  /// Coalition shown by the card; every response handler compares incoming ids against it, so a
  /// late reply for a previously opened coalition is ignored.
  /// </summary>
  private UInt16 currentCoaId;

  private void Awake()
  {
    if (coaRankButton != null)
    {
      origHoverColor = coaRankButton.hover;
    }
  }
  void OnEnable()
  {
    // The null check makes the subscriptions and the initial tab switch happen only on the first
    // enable, so re-enabling the dialog adds no duplicate handlers.
    if (gameEngine == null)
    {
      gameEngine = GameEngine.Instance();
      gameEngine.PlayerDetails().coalitionIdChangedEvent += HandleCoalitionIdChange;

      LogError("CoalitionsDialogScript::Start - player colation id: " + gameEngine.PlayerDetails().coalitionId);

      gameEngine.coalitionNamesReceivedEvent += HandleGameEnginecoalitionNamesReceivedEvent;
      gameEngine.coalitionInfoReceivedEvent += HandleGameEnginecoalitionInfoReceivedEvent;
      gameEngine.coalitionMembersReceivedEvent += HandleGameEnginecoalitionMembersReceivedEvent;
      gameEngine.coalitionDataReceivedEvent += HandleGameEnginecoalitionDatasReceivedEvent;
      gameEngine.coalitionRankResponseReceived += HandleGameEnginecoalitionRankResponseReceived;

      if (myCoalitionPage != null)
      {
        MyCoalitionsClicked();
      }
    }
  }

  void HandleGameEnginecoalitionRankResponseReceived(CoalitionRanksJSONMessage message)
  {
    if (currentCoaId == message.coalitionId && myCoalitionPage != null)
    {
      myCoalitionPage.SetAggressionValue(message.ownKills);
    }
  }

  void HandleCoalitionIdChange()
  {
    Log("CoalitionsDialogScript::HandleCoalitionIdChange");
    /* Reload for possibly leaving an coalition */
    if (myCoalitionPage != null)
    {
      myCoalitionPage.LocalizeLabels();
    }
  }

  /// <summary>
  /// Unsubscribes only when OnEnable ran its subscription step, which is the only place gameEngine
  /// is assigned.
  /// </summary>
  void OnDestroy()
  {
    if (gameEngine != null)
    {
      gameEngine.coalitionNamesReceivedEvent -= HandleGameEnginecoalitionNamesReceivedEvent;
      gameEngine.coalitionInfoReceivedEvent -= HandleGameEnginecoalitionInfoReceivedEvent;
      gameEngine.coalitionMembersReceivedEvent -= HandleGameEnginecoalitionMembersReceivedEvent;
      gameEngine.coalitionDataReceivedEvent -= HandleGameEnginecoalitionDatasReceivedEvent;
      gameEngine.coalitionRankResponseReceived -= HandleGameEnginecoalitionRankResponseReceived;
      gameEngine.PlayerDetails().coalitionIdChangedEvent -= HandleCoalitionIdChange;
    }
  }

  /// <summary>
  /// Stores the id first so the replies to the requests below pass the handlers' id check. The int
  /// is cast to UInt16, so in an unchecked context 65541 becomes 5. An id of 10000 is stored but
  /// triggers no requests.
  /// </summary>
  public void OpenCoalitionCard(int id)
  {
    LogError("CoalitionsDialogScript::OpenCoalitionCard - id: " + id);
    if (gameEngine != null)
    {
      currentCoaId = (UInt16)id;

      if (currentCoaId != 10000)
      {
        gameEngine.GetCoalitionName((UInt16)id, false);
        gameEngine.GetCoalitionInfo((UInt16)id);
        gameEngine.GetCoalitionData((UInt16)id);
        gameEngine.GetCoalitionMembers((UInt16)id);
        gameEngine.GetCoalitionRank(0, (UInt16)id, GameEngineLib.EnumRanksSort.g_RANKS_SORT_POPULATION, 1, false);
      }
    }
  }

  void HandleGameEnginecoalitionDatasReceivedEvent(CoalitionDataGetMessage infos)
  {
    Log("CoalitionsDialogScript::HandleGameEnginecoalitionDatasReceivedEvent");
    if (myCoalitionPage == null || currentCoaId != infos.coalitionId)
      return;
    // Editing is allowed only when the player is the leader or one of the two deputies; the
    // read-only state is set before the data is added to the page.
    if (infos.leaderId == gameEngine.PlayerId() || infos.deputy1Id == gameEngine.PlayerId() || infos.deputy2Id == gameEngine.PlayerId())
    {
      myCoalitionPage.SetReadOnly(false);
    }
    else
    {
      myCoalitionPage.SetReadOnly(true);
    }
    myCoalitionPage.AddCoalitionData(infos);
  }

  void HandleGameEnginecoalitionMembersReceivedEvent(CoalitionMemberListGetMessage infos)
  {
    Log("CoalitionsDialogScript::HandleGameEnginecoalitionMembersReceivedEvent");
    if (infos.coalitionId == currentCoaId)
    {
      if (myCoalitionPage == null)
        return;

      myCoalitionPage.MemberListChanged(infos);
    }
  }

  void HandleGameEnginecoalitionInfoReceivedEvent(CoalitionInfosGetJSONMessage infos)
  {
    Log("CoalitionsDialogScript::HandleGameEnginecoalitionInfoReceivedEvent");
    if (myCoalitionPage != null && infos.coalitionId == currentCoaId)
    {
      myCoalitionPage.SetCoalitionDescription(infos.describtion);
    }
  }

  void HandleGameEnginecoalitionNamesReceivedEvent(CoalitionNamesGetJSONMessage.CoalitionInfo[] infos)
  {

    Log("CoalitionsDialogScript::HandleGameEnginecoalitionNamesReceivedEvent");
    // Only the first entry matching the current id is used; the loop stops there, and an array
    // without a match leaves the name unchanged.
    foreach (CoalitionNamesGetJSONMessage.CoalitionInfo info in infos)
    {
      if (info.coalitionId == currentCoaId)
      {
        if (myCoalitionPage != null)
        {
          myCoalitionPage.SetCoalitionName(info.name);
        }
        break;
      }
    }

    return;
  }


  private void CoalitionsRankingsClicked()
  {
    currentFilter = SelectedFilter.Diplomacy;
    diplomacy.GetComponent<CoalitionDiplomacyDialog>().Initialize(currentCoaId);
    CheckFilterColorsAndTitle();
  }

  private void MyCoalitionsClicked()
  {
    currentFilter = SelectedFilter.MyCoalition;
    myCoalitionPage.LocalizeLabels();
    CheckFilterColorsAndTitle();
  }

  private void CheckVisibility()
  {
    myCoalition.SetActive(currentFilter == SelectedFilter.MyCoalition);
    diplomacy.SetActive(currentFilter == SelectedFilter.Diplomacy);
  }

  private void CheckFilterColorsAndTitle()
  {
    // The selected tab gets a white hover and the original hover colour as its sprite and default
    // colour; the other tab gets the reverse.
    coaRankButton.hover = currentFilter == SelectedFilter.Diplomacy ? Color.white : origHoverColor;
    myCoaBtn.hover = currentFilter == SelectedFilter.MyCoalition ? Color.white : origHoverColor;
    coaRankButton.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.Diplomacy ? origHoverColor : Color.white;
    myCoaBtn.tweenTarget.GetComponent<UISprite>().color = currentFilter == SelectedFilter.MyCoalition ? origHoverColor : Color.white;
    coaRankButton.defaultColor = currentFilter == SelectedFilter.Diplomacy ? origHoverColor : Color.white;
    myCoaBtn.defaultColor = currentFilter == SelectedFilter.MyCoalition ? origHoverColor : Color.white;

    // The header title is only set when the parent carries a MainLeftScrollDialogScript with a
    // header label; page visibility is switched in either case.
    var parTrans = gameObject.transform.parent;
    if (parTrans != null)
    {
      var parentScript = parTrans.GetComponent<MainLeftScrollDialogScript>();
      if (parentScript != null)
      {
        var label = parentScript.dialogHeader;
        if (label != null)
        {
          switch (currentFilter)
          {
            case SelectedFilter.Diplomacy:
              label.text = Language.Get("%%TITLE_COALITION_DIPLOMACY");
              break;
            case SelectedFilter.MyCoalition:
              label.text = Language.Get("%%TITLE_MY_COALITION");
              break;
            default:
              label.text = string.Empty;
              break;
          }
        }
      }
    }
    CheckVisibility();
  }

  private void CloseDialog()
  {
    gameEngine.uiManager.RemoveCurrentDialog(true);
  }
}
