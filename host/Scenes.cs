// The host's stand-in for the scenes and the engine prefab, which the repository does not hold: a short
// table of each level's root objects (name, tag, scripts), built as Unity builds a scene. Every
// inspector field of a UnityEngine.Object type that a scene would have filled gets a blank placeholder of
// the field's type, named after the field; the placeholders' own fields get the same, a few levels deep.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public class Scenes
	{
		class SceneObject
		{
			public string name;
			public string tag;
			public string[] scripts;
			/// <summary>False for a dialog the scene holds hidden until the code opens it.</summary>
			public bool active = true;
			/// <summary>More than one: that many objects, numbered from first after the name.</summary>
			public int count = 1;
			public int first;
			public Vector3 position;

			public SceneObject(string name, string tag, params string[] scripts)
			{
				this.name = name;
				this.tag = tag;
				this.scripts = scripts;
			}
		}

		// Levels by index: 0 Login, 1 UIManager (loaded additively), 2 Intro, 3 Village, 4 World.
		static readonly SceneObject[][] levels =
		{
			new[]
			{
				new SceneObject("UI Root", "UIRoot", "UIRootPanels"),
				new SceneObject("Login", "Untagged", "NewLoginScript"),
				new SceneObject("PasswordLostQueryDialog", "Untagged", "PasswordLostQueryDialog") { active = false },
			},
			new[] { new SceneObject("UIManager", "Untagged", "UIManager") },
			new[] { new SceneObject("Intro", "Untagged", "IntroScript") },
			new[]
			{
				new SceneObject("UI Root", "UIRoot", "UIRootPanels"),
				new SceneObject("Main Camera", "MainCamera", "Camera"),
				new SceneObject("ZoomInCamera", "ZoomInCamera", "Camera", "ZoomInBehaviour"),
				new SceneObject("ZoomInCamera/ZoomInCamera", "Untagged", "Camera"),
				new SceneObject("CenterPanel", "CenterPanelTag", "UIPanel", "CameraTransitionFader"),
				new SceneObject("Landscape", "Landscape", "TownGameServer", "LandscapeController", "LandscapeBuildings", "ConstructQueue", "ConstructionCosts", "TownUIManager", "ClickDetectionTown"),
				new SceneObject("Village", "Village"),
				new SceneObject("BoundariesWalk", "BoundariesWalk"),
				new SceneObject("BoundariesScout", "BoundariesScout"),
				// The town's building sites, one a block id; chosen: 46, as the highest slot the client names is 45. The
				// walls' and the builders house's sites take their own clicks.
				new SceneObject("Village/BuildingSite1", "Untagged"),
				new SceneObject(Block + "0", "BuildingArea", "BuildingBehavior"),
				new SceneObject(Block + "1", "BuildingArea", "BuildingBehavior", "WallClickDetection", "WallSlotDetails"),
				new SceneObject(Block + "2", "BuildingArea", "BuildingBehavior", "BHClickDetection", "BuildersHouseSlotDetails"),
				new SceneObject(Block, "BuildingArea", "BuildingBehavior") { first = 3, count = 43 },
				new SceneObject("OpenSettingsDialogButton", "Untagged", "OpenSettingsDialogButton"),
				new SceneObject("OpenHighscoresDialogScript", "Untagged", "OpenHighscoresDialogScript"),
				new SceneObject("LogoutOSD", "Untagged", "LogoutOSD"),
				new SceneObject("TownTitleOSD", "Untagged", "TownTitleOSD"),
				new SceneObject("GUIIntroDialogOSD", "Untagged", "GUIIntroDialogOSD"),
				new SceneObject("BuildingBoxInfoChanger", "Untagged", "BuildingBoxInfoChanger"),
				new SceneObject("UI Root/topRightPanel/ResourcesOSD", "Untagged", "ResourcesOSDScript"),
				new SceneObject("UI Root/topRightPanel/ResourceDetails", "Untagged", "ResourceDetailScript"),
				new SceneObject("UI Root/topRightPanel/ResourceExtraDetails", "Untagged", "ResourceExtraDetailsScript"),
				new SceneObject("UI Root/topLeftPanel/GlobalResourceOSD", "Untagged", "GlobalResourceOSD"),
				new SceneObject("UI Root/topLeftPanel/TopLeftHintsDialog", "Untagged", "TopLeftHintsDialog"),
				new SceneObject("UI Root/topLeftPanel/PurchaseScrollDownOSD", "Untagged", "PurchaseScrollDownOSD"),
				new SceneObject("UI Root/topLeftPanel/GlobalCountDownOSD", "Untagged", "GlobalCountDownOSD"),
				new SceneObject("CountdownOSD", "Untagged", "CountdownOSD"),
				new SceneObject("UnitSummaryOSD", "Untagged", "UnitSummaryOSD"),
				new SceneObject("TroopsOSD", "Untagged", "TroopsOSD"),
				new SceneObject("GoToMapOSD", "Untagged", "GoToMapOSD"),
				new SceneObject("MissionListDialogOSD", "Untagged", "MissionListDialogOSD"),
				new SceneObject("ClaimCampaignCityButton", "Untagged", "ClaimCampaignCityButton"),
				// The scout bird that flies over another player's town, and its HUD.
				new SceneObject("BattlefieldCameraPosition", "BattlefieldCameraPosition"),
				new SceneObject("ScoutBird", "ScoutBird", "ScoutBirdMoveScript"),
				new SceneObject("UI Root/topPanel/ScoutUI", "Untagged", "ScoutUiScript"),
				// The soft notices: the connection's status, a full coalition.
				new SceneObject("UI Root/topPanel/SoftNotif", "Untagged", "UIPanel", "SoftNotifScript"),
			},
			new[]
			{
				new SceneObject("UI Root", "UIRoot", "UIRootPanels"),
				// The camera looks at the map from the point the world map engine centres and a drag pans.
				new SceneObject("cameraGroundCenter", "Untagged", "WorldCameraFocus"),
				new SceneObject("cameraGroundCenter/Main Camera", "MainCamera", "Camera") { position = new Vector3(0, 0, -10) },
				new SceneObject("CenterPanel", "CenterPanelTag", "UIPanel", "CameraTransitionFader"),
				new SceneObject("townPH", "Untagged"),
				new SceneObject("WorldMapEngine", "Untagged", "WorldMapEngine", "WorldUIManager", "WorldMapOSD"),
				new SceneObject("WorldMap", "Untagged", "ClickDetection", "WorldMapClick", "BoxCollider"),
				new SceneObject("Coordinate_input_x", "Untagged", "UIInput"),
				new SceneObject("Coordinate_input_y", "Untagged", "UIInput"),
				new SceneObject("CenterCameraToCoordinate", "Untagged", "CenterCameraToCoordinate"),
				new SceneObject("GoToTownOSD", "Untagged", "GoToTownOSD"),
				new SceneObject("OpenHighscoresDialogScript", "Untagged", "OpenHighscoresDialogScript"),
				new SceneObject("FavoritesDialog", "Untagged", "FavoritesDialog"),
				new SceneObject("UI Root/topLeftPanel/PurchaseScrollDownOSD", "Untagged", "PurchaseScrollDownOSD"),
				new SceneObject("UI Root/topLeftPanel/GlobalCountDownOSD", "Untagged", "GlobalCountDownOSD"),
				new SceneObject("UI Root/topPanel/SoftNotif", "Untagged", "UIPanel", "SoftNotifScript"),
			},
		};

		// The building sites, under the village's BuildingSite1 where GameEngine.ZoomToBlock looks for them.
		const string Block = "Village/BuildingSite1/Block";

		// The engine prefab that the login script instantiates, with the components the engine looks up on itself.
		static readonly string[] engineScripts =
		{
			"GameEngine", "ServerConnector", "PlayerData", "GameTime", "MissionEngine", "WorldTownEngine",
			"AudioManager", "FontManager", "GUIStateManager", "HeroEngine", "Definitions"
		};

		// What a scene's objects carry along with a script: a label its font style, a button its NGUI button,
		// an NGUI button its sprite.
		static readonly Dictionary<string, string[]> companions = new Dictionary<string, string[]>
		{
			{ "UILabel", new[] { "UIFontStyle" } },
			{ "ButtonInitScript", new[] { "UIButton", "BoxCollider" } },
			{ "UIButton", new[] { "UISprite" } },
		};

		// Inspector values a blank placeholder would not do for, by script and field: "" leaves the field
		// empty, as the code fills it at run time; "scene PATH" is an object of the loaded levels, or of the same
		// object where PATH starts with "./"; otherwise
		// an object carrying the components named, an asset outside the scene where the list starts with
		// "prefab ".
		static readonly Dictionary<string, string> inspector = new Dictionary<string, string>
		{
			{ "GameEngine.uiManager", "" },
			{ "GameEngine.currentTransitionChanger", "" },
			{ "UIManager.mainDialogInstance", "" },
			{ "UIManager.mainDialogPrefab", "prefab MainLeftScrollDialogScript" },
			{ "UIManager.logOutDialog", "prefab LogOutConfirmDialog" },
			{ "UIManager.updateAvailableDialog", "prefab UpdateDialogScript" },
			{ "UIManager.renamePlayerDialog", "prefab RenamePlayerDialog" },
			{ "UIManager.renameDialog", "prefab HeroNameChangeDialog,DialogCore" },
			{ "HeroNameChangeDialog.inputExt", "" },
			{ "DialogCore.dialogBackgroundPrefab", "prefab DialogTemplate" },
			{ "DialogCore.dialogContents", "UIAnchor" },
			{ "UIManager.confimationDialog", "prefab HeroReleaseConfirmationDialog" },
			{ "InfoContentscript.guiIntroDialog", "prefab GUIIntroOSD" },
			{ "GUIIntroDialogOSD.guiIntroDialog", "prefab GUIIntroOSD" },
			{ "MainLeftScrollDialogScript.settingsPrefab", "prefab SettingsDialogScript" },
			{ "MainLeftScrollDialogScript.missionPrefab", "prefab MissionElement" },
			{ "MainLeftScrollDialogScript.messagingPrefab", "prefab InboxHeaderListOSD" },
			{ "MainLeftScrollDialogScript.rankingPrefab", "prefab WorldRankDialog" },
			{ "MainLeftScrollDialogScript.campaignPrefab", "prefab CampaignInfoDialogScript" },
			{ "SettingsDialogScript.settingsContent", "SettingsContentScript" },
			{ "SettingsDialogScript.infoContent", "InfoContentscript" },
			{ "SettingsDialogScript.debugContent", "DebugContentScript" },
			{ "DebugContentScript.filterItem", "prefab ButtonInitScript,UIButton,BoxCollider,SenderButtonScript" },
			{ "SettingsContentScript.account", "SettingsAccountScript" },
			{ "SettingsContentScript.filterItem", "prefab ButtonInitScript,UIButton,BoxCollider,SenderButtonScript" },
			{ "MissionListTableOSDV2.itemContentGO", "MissionItemContentScript" },
			{ "MissionListTableOSDV2.listItemPrefab", "prefab MissionListItemScriptV2" },
			// The missions' introduction, which the mission list opens for a new player, and leads on to the GUI tour.
			{ "MissionListDialogOSD.introDialog", "prefab IntroMessageOSD" },
			{ "IntroMessageOSD.guiIntroDialog", "prefab GUIIntroOSD" },
			// A mission's rewards, each in a holder that hides it where the mission gives none.
			{ "MissionItemContentScript.rewIron", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionItemContentScript.rewMoney", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionItemContentScript.rewMoonstone", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionItemContentScript.rewStone", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionItemContentScript.rewWood", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionItemContentScript.rewSpecial", "Transform child=label:UILabel,UIFontStyle" },
			{ "MissionListItemScriptV2.thisButton", "ButtonInitScript,UIButton,BoxCollider,UISlicedSprite" },
			{ "MissionElement.sharedMissionElement", "DailyMissions" },
			// The tutorial missions' table is the first page's content.
			{ "MissionElement.firstPageContent", "MissionListTableOSDV2" },
			{ "MissionElement.tutorialMissions", "scene ./firstPageContent" },
			{ "DailyMissions.contentGameObject", "SharedMissionContent" },
			{ "DailyMissions.listItemPrefab", "prefab SharedMissionItem" },
			{ "SharedMissionItem.thisButton", "ButtonInitScript,UIButton,BoxCollider,UISlicedSprite" },
			{ "DailyMissions.heroListItem", "prefab HeroListItem,UIPanel" },
			{ "SharedMissionContent.recentEventListItem", "prefab MissionMessageListItemScript" },
			{ "SharedMissionContent.expirationLabel", "Transform child=label:UILabel,UIFontStyle" },
			{ "InfoContentscript.filterItem", "prefab ButtonInitScript,UIButton,BoxCollider,SenderButtonScript" },
			{ "InfoContentscript.creditsLabel", "UILabel,UIFontStyle,BoxCollider" },
			{ "PasswordLostQueryDialog.originalEmail", "scene Login/userNameInput" },
			{ "TownUIManager.buildingDialog", "prefab BaseBuildingDialogScriptV2" },
			{ "BaseBuildingDialogScriptV2.myDetails", "" },
			{ "BaseBuildingDialogScriptV2.actionGrid", "UIPanel,UIDraggablePanel child=UIGrid" },
			{ "BaseBuildingDialogScriptV2.heroTemplate", "prefab HeroCardScript" },
			{ "BaseBuildingDialogScriptV2.heroGridItem", "scene ./actionGrid/UIGrid" },
			{ "TownUIManager.heroDetailsDialog", "prefab HeroRecruitDialogScript" },
			{ "TownUIManager.classBarrackDialog", "prefab ClassBarrackDialogScript,UnitRecruitSlider,SoldierRecruitDialogDetails,HeroRecruitDialogScript" },
			{ "HeroRecruitDialogScript.actionGrid", "UIPanel,UIDraggablePanel child=UIGrid" },
			// The recruit and wake buttons that the client's checks disable are the buttons clicked.
			{ "HeroDetailsScriptV2.recruitButton", "scene ./recruitBtn" },
			{ "HeroDetailsScriptV2.wakeButton", "scene ./wakeButtonScript" },
			{ "ClassBarrackDialogScript.actionGrid", "UIPanel,UIDraggablePanel child=UIGrid" },
			{ "ClassBarracksDetails.heroCardPrefab", "prefab HeroCardScript" },
			{ "ClassBarracksDetails.unitCardPrefab", "prefab UnitCardScript" },
			// The heroes' and soldiers' models the zoomed camera shows, one a class.
			{ "ZoomInBehaviour.heroPrefabs", string.Join("; ", Enumerable.Repeat("prefab FormationHeroStack", 7)) },
			{ "ZoomInBehaviour.unitPrefabs", string.Join("; ", Enumerable.Repeat("prefab FormationUnitStack", 7)) },
			{ "BaseBuildingDialogScriptV2.benefitNumberLabel", "UILabel,UIFontStyle" },
			{ "BaseBuildingDialogScriptV2.buildingCostElement", "UpgradeDialogScript" },
			{ "ResourceExtraDetailsScript.buildingGrid", "UIGrid" },
			{ "CountdownOSD.buildingPrefab", "prefab HeroMoveCountdown" },
			{ "CountdownOSD.traningPrefab", "prefab HeroMoveCountdown" },
			{ "CountdownOSD.castingPrefab", "prefab SpellCastCountdown" },
			{ "BHClickDetection.details", "scene ." },
			{ "GameEngine.worldTilesPlaceholder", "" },
			{ "GameEngine.townCacheParent", "prefab UIPanel" },
			{ "WorldMapEngine.townPH", "scene townPH" },
			{ "WorldMapEngine.cameraGroundCenter", "scene cameraGroundCenter" },
			{ "ClickDetection.panTarget", "scene cameraGroundCenter" },
			// The map's towns and camps, and the meshes a town takes by its size.
			{ "WorldMapEngine.townIconPrefab", "prefab CityBehaviour,BoxCollider" },
			{ "WorldMapEngine.banditTownPrefab", "prefab CityBehaviour,BoxCollider" },
			{ "WorldMapEngine.witchHutPrefab", "prefab CityBehaviour,BoxCollider" },
			{ "WorldMapEngine.forgeCityPrefab", "prefab CityBehaviour,BoxCollider" },
			{ "WorldMapEngine.cityPanelPrefab", "prefab CityNamePanelScript,UIPanel" },
			{ "CityBehaviour.cityMesh", "MeshFilter" },
			{ "WorldMapEngine.cityMeshes", "Transform child=VillageSmall:MeshFilter child=village:MeshFilter child=villageBig:MeshFilter child=town:MeshFilter child=city:MeshFilter child=metropolis:MeshFilter child=metropolisMega:MeshFilter child=megapolis:MeshFilter child=hugepolis:MeshFilter child=SuperPolis:MeshFilter" },
			{ "WorldUIManager.mapTownDialog", "prefab TownDialog" },
			{ "ButtonInitScript.buttonBackground", "UISprite" },
			// The town dialog's message button; the code gives every other button its id.
			{ "TownDialog.messageButton", "ButtonInitScript,UIButton,BoxCollider buttonId=4" },
			// The messaging panel, its rows and the report's context menu.
			{ "InboxHeaderListOSD.listRowPrefab", "prefab ButtonInitScript,UIButton,BoxCollider,SenderButtonScript" },
			{ "InboxHeaderListOSD.myTable", "UITable" },
			{ "InboxHeaderListOSD.messagesPanel", "UIPanel,UIDraggablePanel" },
			{ "InboxHeaderListOSD.messagesTable", "UITable" },
			{ "InboxHeaderListOSD.messagesRowPrefab", "prefab MessageDetails,BoxCollider,UIButtonTween" },
			{ "InboxHeaderListOSD.unreadMessagesSelectedBtn", "ButtonInitScript,UIButton,BoxCollider,UISprite" },
			{ "InboxHeaderListOSD.tradeMessagesSelectedBtn", "ButtonInitScript,UIButton,BoxCollider,UISprite" },
			{ "InboxHeaderListOSD.battleReportsSelectedBtn", "ButtonInitScript,UIButton,BoxCollider,UISprite" },
			{ "InboxHeaderListOSD.coaReportsSelectedBtn", "ButtonInitScript,UIButton,BoxCollider,UISprite" },
			{ "InboxHeaderListOSD.allPlayersSelectedBtn", "ButtonInitScript,UIButton,BoxCollider,UISprite" },
			{ "InboxHeaderListOSD.sendInputExtender", "" },
			{ "InboxHeaderListOSD.sendToAllBox", "UICheckbox startsChecked=false" },
			{ "SenderButtonScript.presence", "PresenceIconScript,UISprite" },
			{ "MessageDetails.moreLabel", "UILabel,UIFontStyle,ButtonInitScript,UIButton,BoxCollider" },
			{ "MessageDetails.resourceContainer", "MessagingResourceItem" },
			{ "MessageDetails.tradeContainer", "MessagingTradeItem" },
			{ "MessageDetails.lootElement", "prefab PlayerLootElementScript" },
			{ "MessageDetails.divider", "prefab Detail_dividerScript" },
			{ "MessageDetails.dividerSummary", "prefab Detail_dividerScript" },
			{ "MessageDetails.battleHeroDetailPrefab", "prefab HeroReportDetailScripts" },
			{ "UIManager.messageContextPrefab", "prefab MessageContextMenuScript,DialogCore" },
			{ "MessageContextMenuScript.itemPrefab", "prefab ButtonInitScript,UIButton,BoxCollider" },
			{ "ZoomInBehaviour.mainCameraObject", "scene Main Camera" },
			// The coalition house's items and pages.
			{ "CoalitionHouseDetails.myCoaElementPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "CoalitionHouseDetails.membersElementPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "CoalitionHouseDetails.invitesPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "CoalitionHouseDetails.campaignsPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "TownUIManager.coalitionPageDialogPrefab", "prefab CoalitionPageManager" },
			{ "CoalitionPageManager.newCoa", "NewCoalitionDialogScript" },
			{ "CoalitionPageManager.myCoa", "MyCoalitionPageScript" },
			{ "CoalitionPageManager.memb", "CoalitionMembersDialogScript,UIPanel,UIDraggablePanel" },
			{ "CoalitionPageManager.inv", "CoalitionInvitesPageScript" },
			{ "CoalitionMembersDialogScript.coalitionMemberPrefab", "prefab CoalitionMemberItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "CoalitionMembersDialogScript.coalitionInvitedPrefab", "prefab CoalitionInviteItem" },
			{ "CoalitionMemberItem.presence", "PresenceIconScript,UISprite" },
			{ "CoalitionMemberItem.checkBox", "UICheckbox startsChecked=false" },
			{ "CoalitionInvitesPageScript.invitePrafab", "prefab CoalitionInviteItemScript" },
			// The rankings.
			{ "WorldRankDialog.listRowPrefab", "prefab PlayerRankItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "WorldRankDialog.myTable", "UITable" },
			{ "WorldRankDialog.playerRanking", "PlayerRankItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "WorldRankDialog.coalitionRanks", "CoalitionsRankingScript" },
			{ "WorldRankDialog.filterItem", "prefab ButtonInitScript,UIButton,BoxCollider,SenderButtonScript" },
			{ "CoalitionsRankingScript.myTable", "UITable" },
			{ "CoalitionsRankingScript.listRowPrefab", "prefab PlayerRankItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "UIManager.battleViewPrefab", "prefab BattleViewUI" },
			{ "BattleViewUI.formationPrefab", "prefab BattleFormation" },
			{ "BattleViewUI.playerNamePrefab", "prefab ButtonInitScript,UIButton,BoxCollider" },
			{ "BattleViewUI.leftPanelTable", "UITable" },
			{ "BattleViewUI.rightPanelTable", "UITable" },
			{ "UIManager.sendResourcesDialog", "prefab SendResourcesScript" },
			{ "WorldMapEngine.armyIconPrefab", "prefab ArmyBehaviour,BoxCollider" },
			{ "UIManager.playerCardPrefab", "prefab PlayerCardScript" },
			{ "UIManager.coalitionCardPrefab", "prefab CoalitionCardScript,DialogCore" },
			{ "CoalitionCardScript.coalitionMemberItemPrefab", "prefab CoalitionMemberItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "CoalitionCardScript.expandDescriptionLabel", "UILabel,UIFontStyle,Linkyfier" },
			{ "FavoritesDialog.listRowPrefab", "prefab ButtonInitScript,UIButton,BoxCollider" },
			{ "FavoritesDialog.myTable", "UITable" },
			{ "FavoritesDialog.dialogBase", "UIPanel" },
			{ "FavoritesDialog.x_input", "scene Coordinate_input_x" },
			{ "FavoritesDialog.y_input", "scene Coordinate_input_y" },
			{ "CenterCameraToCoordinate.coordinateX", "scene Coordinate_input_x" },
			{ "CenterCameraToCoordinate.coordinateY", "scene Coordinate_input_y" },
			{ "WallClickDetection.details", "scene ." },
			{ "BuildersHouseSlotDetails.buildinDetailsPrefab", "prefab NewBuildingDialogScript" },
			{ "WallSlotDetails.buildinDetailsPrefab", "prefab NewBuildingDialogScript" },
			{ "TownUIManager.newBuildingDialog", "prefab NewBuildingDialogScript" },
			{ "GarrisonDetails.summaryElementPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "GarrisonDetails.actionsElementPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "GarrisonDetails.defenceElementPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "GarrisonDetails.defencePlanDialog", "prefab DefencePlannerDialogScript" },
			{ "GarrisonDetails.armySummaryDialog", "prefab ArmySummaryDialogScript" },
			{ "GarrisonDetails.actionSummaryDialog", "prefab ActionsSummaryScript" },
			{ "ArmySummaryDialogScript.unitHeaderPrefab", "prefab UnitHeaderListItem" },
			{ "ArmySummaryDialogScript.unitSummaryListItemPrefab", "prefab UnitValueListItem" },
			{ "ArmySummaryDialogScript.unitListItemPrefab", "prefab UnitValueListItem" },
			{ "ArmySummaryDialogScript.bonusElement", "BonusElementScript" },
			{ "ActionsSummaryScript.actionListItemPrefab", "prefab ActionListItemScript" },
			{ "ActionsSummaryScript.incomingFilter", "MessageFilterItemScript child=ButtonInitScript,UIButton,BoxCollider" },
			{ "ActionsSummaryScript.outgoingFilter", "MessageFilterItemScript child=ButtonInitScript,UIButton,BoxCollider" },
			{ "ActionsSummaryScript.allFilter", "MessageFilterItemScript child=ButtonInitScript,UIButton,BoxCollider" },
			{ "ResourcesOSDScript.buildingLinkPrefab", "prefab BuildingQuicklinkScript" },
			{ "ResourceExtraDetailsScript.buildingRowPrefab", "prefab ResourceOverviewScript" },
			{ "TownTitleOSD.townListPrefab", "prefab TownListDialogScript" },
			{ "TownListDialogScript.townListItemPrefab", "prefab TownListItemScript" },
			{ "InstantElementScript.instantButton", "ButtonInitScript,UIButton,BoxCollider" },
			{ "RandomVillagerEngineNavMesh.villagerPrefab", "prefab VillagerMoveNavMesh" },
			{ "NewBuildingDialogScript.buildingCardPrefab", "prefab BuildingCardScript,ButtonInitScript,UIButton,BoxCollider" },
			{ "NewBuildingDialogScript.buildingDetailsElement", "UpgradeDialogScript" },
			// The HUD's parts that find each other beside them at run time.
			{ "ResourcesOSDScript.details", "" },
			{ "ResourcesOSDScript.extraDetails", "" },
			{ "GlobalResourceOSD.hintsDialog", "" },
			{ "GlobalResourceOSD.purchaseDialog", "" },
			{ "PurchaseScrollDownOSD.countdownObject", "" },
			{ "TopLeftHintsDialog.purchaseDialog", "scene UI Root/topLeftPanel/PurchaseScrollDownOSD" },
			{ "UIManager.purchaseFailedDialog", "prefab PurchaseFailedDialogScript" },
			{ "UIManager.purchaseSuccessDialog", "prefab PurchaseSuccessDialogScript" },
			{ "UIManager.purchaseVerifyDialog", "prefab PurchaseVerifyDialogScript" },
			{ "GlobalCountDownOSD.purchaseDialog", "scene UI Root/topLeftPanel/PurchaseScrollDownOSD" },
			{ "GlobalCountDownOSD.heroPrefab", "prefab HeroMoveCountdown" },
			{ "GlobalCountDownOSD.spellPrefab", "prefab SpellCastCountdown" },
			{ "GlobalCountDownOSD.actionSummaryDialog", "prefab ActionsSummaryScript" },
			{ "GlobalCountDownOSD.caravanActionsDialog", "prefab CaravanActivitiesDialog" },
			// The market place's rows and dialogs; a row's time at destination sits in a holder, which the sell list hides.
			{ "MarketPlaceDetails.marketListBuy", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "MarketPlaceDetails.marketListSell", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "MarketPlaceDetails.marketListActivity", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "MarketPlaceDetails.globalMarketDialog", "prefab GlobalMarketDialogScript" },
			{ "MarketPlaceDetails.sellItemDialog", "prefab SellItemDialogScript" },
			{ "MarketPlaceDetails.caravanList", "prefab CaravanActivitiesDialog" },
			{ "GlobalMarketDialogScript.listItemPrefab", "prefab TradeItemElementScript,UIButtonTween" },
			{ "SellItemDialogScript.listItemPrefab", "prefab TradeItemElementScript,UIButtonTween" },
			{ "TradeItemElementScript.timeAtDestination", "Transform child=label:UILabel,UIFontStyle" },
			{ "CaravanActivitiesDialog.incomingFilter", "MessageFilterItemScript child=ButtonInitScript,UIButton,BoxCollider" },
			{ "CaravanActivitiesDialog.outgoingFilter", "MessageFilterItemScript child=ButtonInitScript,UIButton,BoxCollider" },
			{ "CaravanActivitiesDialog.caravanListItemPrefab", "prefab CaravanActionListItemScript" },
			{ "CaravanActivitiesDialog.caravanUnitItemPrefab", "prefab CaravanUnitIconScript" },
			// The campaign: the coalition house's summary, the forge's dialog with its claim button, and the campaign panel.
			{ "CoalitionHouseDetails.campaignSummaryDialog", "prefab CampaignSummaryScript" },
			{ "CampaignSummaryScript.townCardPrefab", "prefab CampaignTownScript" },
			{ "CampaignSummaryScript.dividerPrefab", "prefab DividerElement" },
			{ "ForgeDetails.forgeDialog", "prefab ForgeBaseDialogScript" },
			{ "ForgeBaseDialogScript.dividerPrefab", "prefab DividerElement" },
			{ "ForgeBaseDialogScript.forgeCountLabel", "UIButton child=label:UILabel,UIFontStyle" },
			{ "CampaignInfoDialogScript.campaignListItemPrefab", "prefab CampaignListItemScript" },
			{ "CampaignInfoRank.myTable", "UITable" },
			{ "CampaignInfoRank.listRowPrefab", "prefab PlayerRankItem,ButtonInitScript,UIButton,BoxCollider" },
			{ "UIManager.troopSelectorDialog", "prefab TroopSelectorScript" },
			{ "TroopSelectorScript.heroListItem", "prefab HeroListItem" },
			{ "HeroListItem.unitPlate", "" },
			{ "UnitPlateScript.troopStatisticsPrefab", "prefab TroopStatisticsScript" },
			{ "PurchaseScrollDownOSD.purchaseListItem", "prefab PurchaseListItemScript child=Moonstone_1 child=Moonstone_2 child=Moonstone_3" },
			{ "WizardTowerDetails.modifyCharButtonPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "WizardTowerDetails.modificationDialog", "prefab CharacterModDialogScript,SubDialog" },
			{ "CharacterModDialogScript.warcaster_palacePrefab", "prefab WarcasterPalaceScript" },
			{ "CharacterModDialogScript.warcasterPrefabMale", "prefab Warcaster_morph,Animation" },
			{ "CharacterModDialogScript.warcasterPrefabFemale", "prefab Warcaster_morph,Animation" },
			{ "CharacterModDialogScript.sliderPrefab", "prefab ModValueSlider" },
			// The walking warcaster; its running speed is a designer's value, chosen here as twice its walking speed.
			{ "WizardTowerDetails.warcater_walkablePrefab", "prefab Warcaster_morph,CasterController,CharacterController,Animation runningSpeed=12" },
			{ "WizardTowerDetails.warcater_walkableFemalePrefab", "prefab Warcaster_morph,CasterController,CharacterController,Animation runningSpeed=12" },
			{ "CasterController.rightStick", "" },
			{ "WizardTowerDetails.warc_controlUiPrefab", "prefab WarcasterControluiScript" },
			{ "GameEngine.joystickPrefab", "prefab Joystick" },
			{ "WizardTowerDetails.walkCharButtonPrefab", "prefab HeroDetailsElement child=ButtonInitScript,UIButton,BoxCollider" },
			{ "TownGameServer._3dGuiPanel", "UIPanel" },
			{ "BuildingBehavior.scoutTarget", "" },
			{ "BuildingDetails.myBuildingSlot", "" },
			{ "BuildingBehavior.scoutTargetPrefab", "prefab ScoutTargetRotate,BoxCollider" },
			{ "ScoutBirdMoveScript.crowAnimator", "Animation" },
			{ "ScoutBirdMoveScript.cameraLauncher", "CreatureCameraLauncher" },
			{ "CreatureCameraLauncher.cam", "CreatureCameraScript" },
			{ "ScoutUiScript.exitButton", "UIButtonMessage,UIButton" },
			{ "ScoutUiScript.scoutReportPrefab", "prefab ScoutReportDialog" },
			{ "ScoutReportDialog.scoutDetailsElement", "ScoutDetails" },
			{ "ScoutDetails.armyUnitItemPrefab", "prefab ActionUnitItemScript" },
			{ "LandscapeController.buildingInfoBox", "prefab BuildingInfoBox" },
			{ "LandscapeBuildings.emptyBuilding", "prefab EmptySlotDetails" },
			{ "LandscapeBuildings.constructingPrefab", "prefab NewBuildingDetails" },
			{ "LandscapeBuildings.wallConstructing", "prefab Transform; prefab Transform; prefab Transform" },
			{ "LandscapeBuildings.wallUpgrading", "prefab NewBuildingDetails" },
			// One prefab a building type, as the type's details script tells them apart.
			{
				"LandscapeBuildings.buildings", "prefab WizardTowerDetails buildingType=1; prefab GarrisonDetails buildingType=2; " +
				"prefab WarehouseDetails buildingType=3; prefab MarketPlaceDetails buildingType=4; prefab TavernDetails buildingType=5; " +
				"prefab WeaponsmithDetails buildingType=6; prefab ArmorsmithDetails buildingType=7; prefab TaxCollectorDetails buildingType=8; " +
				"prefab WallDetails buildingType=9; prefab FarmersHouseDetails buildingType=10; prefab SawmillDetails buildingType=11; " +
				"prefab BlacksmithDetails buildingType=12; prefab StoneMasonDetails buildingType=13; prefab CacheDetails buildingType=14; " +
				"prefab BuildersHouseDetails buildingType=15; prefab ClassBarracksDetails buildingType=17; prefab ClassBarracksDetails buildingType=18; " +
				"prefab ClassBarracksDetails buildingType=19; prefab ClassBarracksDetails buildingType=20; prefab ClassBarracksDetails buildingType=21; " +
				"prefab ClassBarracksDetails buildingType=22; prefab ClassBarracksDetails buildingType=23; prefab CoalitionHouseDetails buildingType=24; " +
				"prefab ForgeDetails buildingType=25"
			},
			{ "CameraTransitionFader.transitionPrefab", "prefab UIPanel,SimplePanelAlphaFader" },
			{ "IntroBlast.dragon1", "DragonMover" },
			{ "IntroBlast.dragon2", "DragonMover" },
			{ "IntroBlast.cameraHolder", "Animation" },
			{ "IntroScript.introHeader", "UIPanel,SimplePanelAlphaFader" },
			{ "IntroScript.introPanel", "UIPanel,SimplePanelAlphaFader" },
			{ "IntroScript.endPanel", "UIPanel,SimplePanelAlphaFader" },
			{ "UIRootPanels.topLeftPanel", "UIPanel" },
			{ "UIRootPanels.topPanel", "UIPanel" },
			{ "UIRootPanels.topRightPanel", "UIPanel" },
			{ "UIRootPanels.bottomLeftPanel", "UIPanel" },
			{ "UIRootPanels.bottomRightPanel", "UIPanel" },
			{ "UIRootPanels.bottomPanel", "UIPanel" },
			{ "UIRootPanels.rightPanel", "UIPanel" },
			{ "UIRootPanels.leftPanel", "UIPanel" },
			{ "UIRootPanels.centerPanel", "UIPanel" },
		};

		// The marks and plates that a map tile's prefab holds hidden until the code shows them.
		static readonly HashSet<string> hidden = new HashSet<string>
		{
			"CityBehaviour.ownCityIndicator", "CityBehaviour.coalitionCityIndicator", "CityBehaviour.coalitionHighlightCityIndicator",
			"ArmyBehaviour.selectedIndicator", "ArmyBehaviour.friendlyPlate", "ArmyBehaviour.enemyPlate", "ArmyBehaviour.reinforcePlate",
			"ArmyBehaviour.heroMissionBanner", "ArmyBehaviour.friendlyReturn", "ArmyBehaviour.friendlyAttack", "ArmyBehaviour.friendlyRob",
			"ArmyBehaviour.friendlyReinforce", "ArmyBehaviour.enemyAttack", "ArmyBehaviour.enemyRob", "ArmyBehaviour.merchantBanner"
		};

		const int PlaceholderDepth = 4;

		static readonly Assembly game = Assembly.Load("Game");
		readonly int loginServerPort;
		readonly string loginServerAddress;
		GameObject enginePrefab;

		public Scenes(string loginServerAddress, int loginServerPort)
		{
			this.loginServerAddress = loginServerAddress;
			this.loginServerPort = loginServerPort;
		}

		/// <summary>Builds a level's root objects; the engine stand-in calls it as its level loader.</summary>
		public void BuildLevel(int index)
		{
			List<GameObject> made = new List<GameObject>();
			List<SceneObject> entries = new List<SceneObject>();
			// The roots first, their inspector fields filled; then the children, under the roots' objects
			// where the code looks for them.
			foreach (bool children in new[] { false, true })
			{
				int first = made.Count;
				foreach (SceneObject entry in levels[index])
				{
					int slash = entry.name.LastIndexOf('/');
					for (int n = 0; n < entry.count && slash > 0 == children; n++)
					{
						GameObject go = new GameObject((entry.count > 1 ? entry.name + (entry.first + n) : entry.name).Substring(slash + 1));
						if (children)
						{
							string[] path = entry.name.Substring(0, slash).Split(new[] { '/' }, 2);
							Transform parent = made.Find(other => other.name == path[0]).transform;
							go.transform.parent = path.Length > 1 ? parent.Find(path[1]) : parent;
						}
						go.transform.localPosition = entry.position;
						go.tag = entry.tag;
						foreach (string script in entry.scripts)
						{
							go.AddComponent(ComponentType(script));
						}
						made.Add(go);
						entries.Add(entry);
					}
				}
				for (int i = first; i < made.Count; i++)
				{
					foreach (MonoBehaviour script in made[i].GetComponents<MonoBehaviour>())
					{
						SetInspectorValues(script);
						FillFields(script, made[i].transform, 0);
						SetPlaceholderValues(script);
					}
				}
			}
			for (int i = 0; i < made.Count; i++)
			{
				made[i].SetActive(entries[i].active);
			}
		}

		// The inspector values that a scene sets and a blank placeholder would not do for.
		void SetInspectorValues(MonoBehaviour script)
		{
			switch (script.GetType().Name)
			{
				case "NewLoginScript":
					Set(script, "gameEnginePrefab", EnginePrefab());
					Set(script, "cloudServerAddress", loginServerAddress);
					break;
				case "BuildingBehavior":
					Set(script, "blockIdNumber", int.Parse(script.name.Substring("Block".Length)));
					break;
			}
		}

		// The values a scene gives the placeholders' own fields.
		static void SetPlaceholderValues(MonoBehaviour script)
		{
			switch (script.GetType().Name)
			{
				case "NewLoginScript":
					// "Remember me" is off until the player ticks it (NGUI's checkbox starts ticked).
					((UICheckbox)Get(script, "rememberMeCheck")).isChecked = false;
					break;
			}
		}

		static object Get(object target, string field)
		{
			return target.GetType().GetField(field).GetValue(target);
		}

		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		GameObject EnginePrefab()
		{
			if (enginePrefab != null)
			{
				return enginePrefab;
			}
			Engine.Build(() =>
			{
				enginePrefab = new GameObject("GameEngine");
				Engine.MakePrefab(enginePrefab);
				foreach (string script in engineScripts)
				{
					enginePrefab.AddComponent(ComponentType(script));
				}
				foreach (MonoBehaviour script in enginePrefab.GetComponents<MonoBehaviour>())
				{
					FillFields(script, enginePrefab.transform, 0);
				}
				string version = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "version.txt"));
				Set(enginePrefab.GetComponent(ComponentType("GameEngine")), "versionFile", new TextAsset(version));
				Set(enginePrefab.GetComponent(ComponentType("GameEngine")), "serverPort", loginServerPort);
				// A returning player: the login script sets it for a new account.
				Set(enginePrefab.GetComponent(ComponentType("GameEngine")), "newUser", false);
				Set(enginePrefab.GetComponent(ComponentType("ServerConnector")), "loginServerPort", loginServerPort);
				Engine.MakePrefab(enginePrefab);
			});
			return enginePrefab;
		}

		static bool IsEngineScript(Type type)
		{
			return Array.IndexOf(engineScripts, type.Name) >= 0;
		}

		// Fills the empty inspector fields of a component: placeholders parented under owner, and empty texts.
		void FillFields(Component component, Transform owner, int depth)
		{
			bool package = packageTypes.Contains(component.GetType().Name);
			foreach (FieldInfo field in InspectorFields(component.GetType()))
			{
				Type type = field.FieldType;
				// Unity's serialization gives a scene's text fields an empty text and its arrays and lists none, never null.
				if (field.GetValue(component) == null && (type == typeof(string) || type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
				{
					field.SetValue(component, type == typeof(string) ? string.Empty : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
				}
				string key = field.DeclaringType.Name + "." + field.Name;
				if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()) && inspector.TryGetValue(key, out string items))
				{
					string[] specs = items.Split(';');
					Array array = Array.CreateInstance(type.GetElementType(), specs.Length);
					for (int i = 0; i < specs.Length; i++)
					{
						array.SetValue(FromSpec(type.GetElementType(), null, specs[i].Trim(), owner), i);
					}
					field.SetValue(component, array);
				}
				if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || field.GetValue(component) as Object != null)
				{
					continue;
				}
				// A package's own object references (an NGUI widget's event receiver or tween target) point at the
				// widget itself, as NGUI sets them when the widget is added in a scene.
				if (package && type == typeof(GameObject))
				{
					field.SetValue(component, component.gameObject);
					continue;
				}
				Object value = inspector.TryGetValue(key, out string spec) ? FromSpec(type, field.Name, spec, owner)
					: ExistingSceneScript(type) ?? Placeholder(type, field.Name, owner, depth);
				if (value != null)
				{
					field.SetValue(component, value);
					if (hidden.Contains(key))
					{
						((GameObject)value).SetActive(false);
					}
				}
			}
		}

		// NGUI's replacements, compiled with the scripts (stubs/Plugins/NGUI).
		static readonly HashSet<string> packageTypes = new HashSet<string>
		{
			"UIWidget", "UILabel", "UISprite", "UISlicedSprite", "UIFilledSprite", "UITexture", "UIPanel", "UIButton",
			"UIButtonMessage", "UIButtonTween", "UICamera", "UIEventListener", "UIInput", "UICheckbox", "UIPopupList",
			"UISlider", "UIScrollBar", "UIDraggablePanel", "UIGrid", "UITable", "UIRoot", "UIAnchor", "UIStretch",
			"UIFont", "UISpriteAnimation", "UIInputValidator"
		};

		static IEnumerable<FieldInfo> InspectorFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false);
					if (serialized && !field.IsInitOnly && !field.IsDefined(typeof(HideInInspector), false))
					{
						yield return field;
					}
				}
			}
		}

		// A field typed as a script that the loaded levels already hold points at that object, as in a scene.
		static Object ExistingSceneScript(Type type)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				return null;
			}
			foreach (GameObject root in Engine.RootObjects())
			{
				Component found = root.GetComponent(type);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// The inspector table's value: nothing, an object of the loaded levels, or an object carrying the components
		// named (under owner, or a prefab), named as given or after its first component, with the field values
		// that follow the components; each "child=COMPONENTS" (or "child=NAME", an empty object, or
		// "child=NAME:COMPONENTS") is one of its first children, which the code takes by index or by name.
		Object FromSpec(Type type, string name, string spec, Transform owner)
		{
			if (spec == "")
			{
				return null;
			}
			if (spec.StartsWith("scene ", StringComparison.Ordinal))
			{
				return InScene(type, spec.Substring(6), owner);
			}
			bool prefab = spec.StartsWith("prefab ", StringComparison.Ordinal);
			string[] words = (prefab ? spec.Substring(7) : spec).Split(' ');
			List<Type> components = new List<Type>(Array.ConvertAll(words[0].Split(','), ComponentType));
			string[] children = Array.ConvertAll(Array.FindAll(words, word => word.StartsWith("child=", StringComparison.Ordinal)), word => word.Substring(6));
			Object made = Holder(type, name ?? components[0].Name, prefab ? null : owner, components.FindAll(c => c != typeof(Transform)), 1, children);
			GameObject go = made as GameObject ?? ((Component)made).gameObject;
			for (int i = 1; i < words.Length; i++)
			{
				string[] pair = words[i].Split('=');
				foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				{
					FieldInfo field = script.GetType().GetField(pair[0]);
					if (field != null)
					{
						field.SetValue(script, Convert.ChangeType(pair[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
					}
				}
			}
			return made;
		}

		// An object of the loaded levels by its path from the latest root of that name (the level's own, not one kept
		// from an earlier load), or from the owner ("./PATH"); the component of the field's type, or the object.
		static Object InScene(Type type, string path, Transform owner)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			GameObject go = parts[0] == "." ? owner.gameObject : Engine.RootObjects().FindLast(root => root.name == parts[0]);
			go = parts.Length > 1 ? go.transform.Find(parts[1]).gameObject : go;
			return type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
		}

		static Type ComponentType(string name)
		{
			return game.GetType(name) ?? typeof(Object).Assembly.GetType("UnityEngine." + name, true);
		}

		// An object carrying the components, with their fields filled, under owner, or a prefab where there is
		// no owner; the component of the field's type (of its first child where it carries none), or the object.
		Object Holder(Type type, string name, Transform owner, List<Type> components, int depth, string[] children = null)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = owner;
			foreach (Type component in components)
			{
				go.AddComponent(component);
			}
			foreach (string child in children ?? new string[0])
			{
				string[] parts = child.Split(':');
				string first = parts[0].Split(',')[0];
				bool named = parts.Length > 1 || game.GetType(first) == null && typeof(Object).Assembly.GetType("UnityEngine." + first) == null;
				string[] kinds = parts.Length > 1 ? parts[1].Split(',') : named ? new string[0] : parts[0].Split(',');
				Holder(typeof(GameObject), first, go.transform, new List<Type>(Array.ConvertAll(kinds, ComponentType)), depth);
			}
			foreach (MonoBehaviour each in go.GetComponents<MonoBehaviour>())
			{
				FillFields(each, go.transform, depth);
			}
			if (owner == null)
			{
				Engine.MakePrefab(go);
			}
			return type == typeof(GameObject) ? go : (Object)go.GetComponent(type) ?? (go.transform.childCount > 0 ? go.transform.GetChild(0).GetComponent(type) : null);
		}

		Object Placeholder(Type type, string name, Transform owner, int depth)
		{
			if (depth >= PlaceholderDepth)
			{
				return null;
			}
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				// Art and other assets: a blank one.
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			// The engine's own scripts live on the engine prefab, never in a scene.
			if (IsEngineScript(type))
			{
				return null;
			}
			List<Type> components = new List<Type>();
			if (type != typeof(GameObject) && type != typeof(Transform))
			{
				components.Add(type);
				if (companions.TryGetValue(type.Name, out string[] more))
				{
					components.AddRange(Array.ConvertAll(more, ComponentType));
				}
			}
			// A prefab is an asset, outside the scene.
			bool prefab = type == typeof(GameObject) && name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
			Object made = Holder(type, name, prefab ? null : owner, components, depth + 1);
			// A dialog in a scene stays hidden until the code opens it.
			if (ComponentType("Popup").IsAssignableFrom(type))
			{
				((Component)made).gameObject.SetActive(false);
			}
			return made;
		}
	}
}
