// The engine's part: the game's assets and prefabs, made in code as the project's asset files would hold them,
// small: five products, three categories with the park entrance, a road, a storage and a farm, a guest, three xp
// levels, an 8x8 map (the other *Data.cs files add each area's part).
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public GlobalValues globalValues;
		public Material spriteMaterial, textMaterial, terrainMaterial;
		public Font font;
		public Sprite blankSprite;

		public ProductAsset coins, gems, xp, population, fruit;
		public BuildingAsset entrance, road, storage, farm;
		public BuildingCategory entranceCategory, roadCategory, buildingCategory;
		public TestActor guest;
		public BuilderAsset builderAsset;
		public QuestManagerAsset questManagerAsset;

		public LoadingSequenceAsset devLoadingSequence, releaseLoadingSequence;
		public MainDlcAsset mainDlcAsset;
		public MainAppAsset mainAppAsset;
		public Legal.RequestsDataAsset requestsDataAsset;

		public RequestManagerController reqManagerControllerPrefab;
		public GameObject analyticsPrefab;

		/// <summary>
		/// Builds every asset in dependency order. The font, materials and blank sprite come before
		/// any Make* step, because OwnIcon and the prefab builders read them through
		/// GameSetup.data. MakeBuilderData comes before MakeMainAssets, which hands its
		/// builderAsset to the DLC asset.
		/// </summary>
		public static GameData Make(Transform prefabs)
		{
			var d = new GameData();
			data = d; // the prefab builders read the font and materials through GameSetup.data
			// MakeGlobalValues must run first. Values replaces a list outright, so anything
			// AddValues had put in earlier would be lost.
			d.MakeGlobalValues();
			d.spriteMaterial = new Material(new Shader("Gfx2D/Sprite")) { name = "Sprite" };
			d.textMaterial = new Material(new Shader("Gfx2D/Text")) { name = "Text" };
			d.terrainMaterial = new Material(new Shader("Terrain")) { name = "Terrain" };
			d.font = BlankFont();
			// OwnIcon cuts every icon from this texture and rect, so this must be set before the
			// first Product or Building call.
			d.blankSprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			d.MakeLocalizedTexts();
			d.MakeBuilderData();
			d.MakeBuildingData();
			d.MakeInterfaceData();
			d.MakeProgressData();
			d.MakeProductionData();
			d.MakeTransportData();
			d.MakeRailData();
			d.MakeGalagaData();
			d.MakeStorageUpgradeData();
			d.MakeRequestAssets();
			d.MakeMainAssets();
			d.MakeUpkeepData();
			d.MakeCharacterData();
			d.MakeMissionData();
			d.MakeAttractionData();
			d.MakeAppScreens();
			d.MakeOrderData();
			d.MakeLocalizedTextsUsers();
			d.MakeAudioData();
			d.MakeTutorialPlacement();
			d.MakeMinigameData();
			d.MakeQuestData();
			d.MakeBuildingScreens();
			d.MakeProductionScreens();
			d.MakeSupplyScreens();
			return d;
		}

		// --- Dynamic enums: the value lists the project's GlobalValues asset holds (CreateInstance constructs each list) ---
		void MakeGlobalValues()
		{
			globalValues = Asset<GlobalValues>("GlobalValues");
			Values(globalValues.mapIdEnumData, MapId);
			Values(globalValues.usageEnumData, "none", "ground", "building", "resource");
			Values(globalValues.terrainTypeEnumData, "none", "grass", "road", "water");
			Values(globalValues.buildingStateEnumData, "normal", "temporary", "building", "move", "partial", "hazard", "disabled");
			// Link names "entrance" for every link id, so that value must stay in this list.
			Values(globalValues.linkEnumData, "entrance");
		}

		/// <summary>
		/// Replaces the list and makes its first value the default. At least one value is needed:
		/// with none, values[0] throws IndexOutOfRangeException.
		/// </summary>
		static void Values<T>(GlobalValues.DynamicEnumData<T> list, params string[] values) where T : TEnumBase
		{
			list.values = new List<string>(values);
			list.defaultValue = values[0];
		}

		/// <summary>Adds values to a dynamic enum list that several parts of the data fill, "none" first (its default) when the list is new.</summary>
		static void AddValues<T>(GlobalValues.DynamicEnumData<T> list, params string[] values) where T : TEnumBase
		{
			// A list that already has values keeps its default, even when that default is not
			// "none".
			if (list.values == null || list.values.Count == 0) { list.values = new List<string> { "none" }; list.defaultValue = "none"; }
			// Duplicates are skipped, so several parts may add the same value and repeated calls
			// change nothing.
			foreach (string v in values) if (!list.values.Contains(v)) list.values.Add(v);
		}

		// --- Builder data: products, buildings, categories, xp levels, the map config ---
		/// <summary>An asset's own icon, on the blank art, named after it.</summary>
		public static UnityEngine.Sprite OwnIcon(string id)
		{
			// Each call makes a new Sprite over the shared blank texture with a centred pivot;
			// only the name tells icons apart.
			var icon = UnityEngine.Sprite.Create(data.blankSprite.texture, data.blankSprite.rect, new Vector2(0.5f, 0.5f));
			icon.name = id;
			return icon;
		}

		ProductAsset Product(string id, bool consumable = true)
		{
			var p = Asset<ProductAsset>(id);
			p.id = id;
			p.displayName = id;
			p.uiSprite = OwnIcon(id);
			// Products are consumable unless the caller says otherwise; population is the one
			// product made non-consumable in this file.
			p.consumable = consumable;
			return p;
		}

		/// <summary>A building of rows x columns cells; its model's origin is the footprint's south-west corner.</summary>
		static BuildingAsset Building(string id, int rows, int columns, params ScriptableObject[] components)
		{
			var b = Asset<BuildingAsset>(id);
			b.id = id;
			b.displayName = id;
			b.uiSprite = OwnIcon(id);
			// The model prefab, named id + "Model", holds a "Model" child for the visuals and a
			// "Placement" child sized rows x columns.
			b.model = Prefab(id + "Model").AddComponent<BuildingModel>();
			b.model.transformObject = Obj("Model", b.model.transform).transform;
			b.model.placementMesh = Child<PlacementMesh>("Placement", b.model.transform);
			b.model.placementMesh.rows = rows;
			b.model.placementMesh.columns = columns;
			// A building made here is its own base.
			b.baseBuildingAsset = b;
			b.componentList = new List<ScriptableObject>(components);
			// Every component must derive from BuildingComponentAsset. The cast throws
			// InvalidCastException on any other ScriptableObject, and by then componentList is
			// already set.
			foreach (ScriptableObject c in components)
				((BuildingComponentAsset)c).buildingAsset = b;
			return b;
		}

		/// <summary>
		/// A 1 x 1 building whose tap offers the game (a token a round, its instructions, blank art) in the minigame box and
		/// opens its window (its HUD prefab when there is no window).
		/// </summary>
		BuildingAsset MinigameBuilding(string id, MinigameProperties game, string instructions, string windowId = null)
		{
			// A round costs one token. tokens is set in MakeBuilderData, so minigame buildings can
			// only be made after that step has run.
			game.minigameCost = new ProductAmount(tokens, 1);
			game.messageBoxProps.instructions = instructions;
			game.messageBoxProps.background = game.messageBoxProps.minigameIcon = blankSprite;
			var miniGame = Asset<BuildingComponentAsset_MiniGame>(id + "_minigame");
			// With no windowId, the component keeps whatever window id it already had.
			if (windowId != null) miniGame.windowId = new WindowIdEnum { Value = windowId };
			miniGame.minigameAsset = game;
			return Building(id, 1, 1, miniGame);
		}

		static BuildingCategory Category(string id, bool showInMenu, params BuildingAsset[] buildings)
		{
			var c = Asset<BuildingCategory>(id);
			c.id = id;
			c.displayName = id;
			c.showInMenu = showInMenu;
			c.buildingList = new List<BuildingAsset>(buildings);
			return c;
		}

		/// <summary>How the building joins the road network that starts at the entrance.</summary>
		static BuildingComponentAsset_Link Link(string id, BuildingComponentAsset_Link.LinkTypeEnum type)
		{
			var link = Asset<BuildingComponentAsset_Link>(id);
			link.linkType = type;
			// Only a start point names its own link id. A link (the road) lists "entrance" among
			// the ends it joins, just as an end point does.
			if (type == BuildingComponentAsset_Link.LinkTypeEnum.startPoint)
				link.startLinkId = new LinkIdEnum { Value = "entrance" };
			else
				link.endLinkIdList.Add(new LinkIdEnum { Value = "entrance" });
			return link;
		}

		void MakeBuilderData()
		{
			coins = Product("coins");
			gems = Product("gems");
			tokens = Product("tokens"); // the minigames' price, listed with the token shop
			xp = Product("xp");
			// Population is not consumable and is marked as the population currency; builderAsset
			// points to it as well.
			population = Product("population", false);
			population.populationCurrency = true;
			fruit = Product("fruit");

			var entranceComponent = Asset<BuildingComponentAsset_Entrance>("entrance_entrance");
			entranceComponent.coinProduct = coins;
			// The entrance is the road network's start point and has no Build component, unlike
			// road, storage and farm.
			entrance = Building("entrance", 2, 2, entranceComponent, Link("entrance_link", BuildingComponentAsset_Link.LinkTypeEnum.startPoint));
			Prefabs.ParkEntrance(entrance.model);
			road = Building("road", 1, 1, Asset<BuildingComponentAsset_Build>("road_build"), Asset<BuildingComponentAsset_Road>("road_road"),
				Link("road_link", BuildingComponentAsset_Link.LinkTypeEnum.link));
			var storageComponent = Asset<BuildingComponentAsset_Storage>("storage_storage");
			storage = Building("storage", 2, 2, Asset<BuildingComponentAsset_Build>("storage_build"), storageComponent,
				Link("storage_link", BuildingComponentAsset_Link.LinkTypeEnum.endPoint));
			// Only the end-point buildings require a road; road and entrance leave requiresRoad
			// unset.
			storage.requiresRoad = true;
			var prod = Asset<BuildingComponentAsset_ProdSimple>("farm_prod");
			farm = Building("farm", 2, 2, Asset<BuildingComponentAsset_Build>("farm_build"), prod,
				Link("farm_link", BuildingComponentAsset_Link.LinkTypeEnum.endPoint));
			farm.requiresRoad = true;
			guest = Prefabs.Guest(this);

			builderAsset = Asset<BuilderAsset>("BuilderAsset");
			builderAsset.productList = new List<ProductAsset> { coins, gems, xp, population, fruit };
			builderAsset.populationCurrencyProduct = population;
			entranceCategory = Category("entrance", false, entrance);
			roadCategory = Category("roads", true, road);
			buildingCategory = Category("buildings", true, storage, farm);
			builderAsset.categoryList = new List<BuildingCategory> { entranceCategory, roadCategory, buildingCategory };
			builderAsset.buildingComponentsOrder = Asset<BuildingComponentsOrder>("BuildingComponentsOrder");
			builderAsset.buildingMenuAsset = Asset<BuildingMenuAsset>("BuildingMenuAsset");
			builderAsset.buildingPlateAsset = Asset<BuildingPlateAsset>("BuildingPlateAsset");
			// Levels start at 0, 100 and 200 xp. The first has no reward; the others give 50 coins
			// and 5 gems.
			builderAsset.xpLevels = new List<BuilderAsset.UserLevelData>
			{
				new BuilderAsset.UserLevelData { xp = 0 },
				new BuilderAsset.UserLevelData { xp = 100, rewards = { new ProductAmount(coins, 50) } },
				new BuilderAsset.UserLevelData { xp = 200, rewards = { new ProductAmount(gems, 5) } },
			};
			// The map's terrain: grass, road and water with a blank sprite each; every cell is ground and has no blend.
			var config = Asset<TownMapConfigAsset>("TownMapConfig");
			config.sectorRows = 4;
			config.sectorColumns = 4;
			// These tags must be values of usageEnumData from MakeGlobalValues; "none" gets no
			// entry.
			foreach (string usage in new[] { "ground", "building", "resource" })
				config.cellUsageList.Add(new TownMapCellUsage { tag = new UsageEnum { Value = usage }, color = Color.white });
			config.defaultCellUsageTag.Value = "ground";
			config.buildingCellUsageTag.Value = "building";
			config.resourceCellUsageTag.Value = "resource";
			// Likewise, these must be values of terrainTypeEnumData.
			foreach (string terrain in new[] { "grass", "road", "water" })
				config.cellTypeList.Add(new TownMapCellType { tag = new TerrainTypeEnum { Value = terrain }, colorSprites = new List<Sprite> { blankSprite } });
			config.defaultCellTypeTag.Value = "grass";
			config.defaultSideTypeTag.Value = "grass";
			config.defaultBlendSprite = -1;
			config.defaultSideBlendSprite = -1;
			builderAsset.townMapConfigAsset = Loaded(config);
		}

		// --- The request controller (legal and game requests) and the analytics object ---
		void MakeRequestAssets()
		{
			requestsDataAsset = Asset<Legal.RequestsDataAsset>("RequestsDataAsset");
			requestsDataAsset.isOpenBeta = true;
			requestsDataAsset.androidGameID = "parkbuilder";
			requestsDataAsset.iosGameID = "parkbuilder";
			requestsDataAsset.serverAddress = legalServerAddress;
			requestsDataAsset.getEula = new Legal.RequestsDataAsset.RequestData { method = RequestBase.MethodEnum.post, apiName = LegalServer.GetEulaPath };
			requestsDataAsset.acceptEula = new Legal.RequestsDataAsset.RequestData { method = RequestBase.MethodEnum.post, apiName = LegalServer.AcceptEulaPath };
			requestsDataAsset.gdprLink = new Legal.RequestsDataAsset.RequestData { method = RequestBase.MethodEnum.get, apiName = LegalServer.GdprLinkPath };
			requestsDataAsset.gdprInfo = new Legal.RequestsDataAsset.RequestData { method = RequestBase.MethodEnum.get, apiName = "/gdprInfo" };
			requestsDataAsset.userRegistration = new Legal.RequestsDataAsset.RequestData { method = RequestBase.MethodEnum.post, apiName = "/user" };

			// Controller, manager and user share one prefab object, so instantiating it brings all
			// three.
			GameObject go = Prefab("RequestManagerController");
			reqManagerControllerPrefab = go.AddComponent<RequestManagerController>();
			reqManagerControllerPrefab.reqManager = go.AddComponent<RequestManager>();
			reqManagerControllerPrefab.user = go.AddComponent<DorlaBex.User.User>();
			// Both request sets point at the same asset, so the same requests and server are used
			// whether or not the game is in open beta.
			reqManagerControllerPrefab.requestSet = requestsDataAsset;
			reqManagerControllerPrefab.requestSetOpenBeta = requestsDataAsset;

			analyticsPrefab = Prefab("Analytics");
			// The NWPDDNA singleton comes from this prefab; its Awake keeps only the first
			// instance.
			analyticsPrefab.AddComponent<NWPDDNA>();
			analyticsPrefab.AddComponent<NWPDDNAInventoryEventSender>();
		}

		// --- Loading sequences, the DLC asset and the app asset with its prefabs ---
		LoadingSequenceAsset Sequence(string name)
		{
			// Each call makes its own stage assets, so the dev and release sequences share no
			// stage object.
			var logo = Asset<LoadingStageAsset_Logo>("Logo");
			logo.displayTime = 1f;
			logo.useFadeOut = true;
			var disclaimer = Asset<LoadingStageAsset_Disclaimer>("Disclaimer");
			disclaimer.id = DisclaimerStageId;
			disclaimer.useFadeOut = true;
			var loading = Asset<LoadingStageAsset_Loading>("Loading");
			loading.useFadeOut = true;
			var seq = Asset<LoadingSequenceAsset>(name);
			// The stages are listed as logo (shown 1 s), disclaimer, then loading, each with a
			// fade-out.
			seq.stageList = new List<LoadingStageAsset> { logo, disclaimer, loading };
			return seq;
		}

		/// <summary>
		/// This step needs builderAsset from MakeBuilderData; the prefab builders receive this
		/// GameData.
		/// </summary>
		void MakeMainAssets()
		{
			devLoadingSequence = Sequence("DevLoadingSequence");
			releaseLoadingSequence = Sequence("ReleaseLoadingSequence");

			mainAppAsset = Asset<MainAppAsset>("MainAppAsset");
			mainAppAsset.managersPrefab = Prefabs.Managers(this);
			mainAppAsset.hudPrefab = Prefabs.Hud(this);
			mainAppAsset.buildingMenuPrefab = Prefabs.BuildingMenu(this);
			mainAppAsset.windowPrefab = Prefabs.Window(this);
			mainAppAsset.messageBoxPrefab = Prefabs.MessageBox(this);
			mainAppAsset.minigameMessageBoxPrefab = Prefabs.MinigameMessageBox(this);
			mainAppAsset.tutorialWidget = Prefabs.TutorialWidget(this);
			mainAppAsset.ingameInfoPrefab = Prefabs.IngameInfo(this);

			mainDlcAsset = Asset<MainDlcAsset>("MainDlcAsset");
			mainDlcAsset.builderAsset = builderAsset;
			mainDlcAsset.mainAppAsset = mainAppAsset;
			mainDlcAsset.audioManagerPrefab = Prefabs.AudioManager(this);
			mainDlcAsset.loadingScreenPrefab = Prefabs.LoadingScreen(this);
			mainDlcAsset.storyboard = Prefabs.Storyboard(this);
		}
	}
}
