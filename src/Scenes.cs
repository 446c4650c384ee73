// Builds the objects of each scene the game loads (the editor-made scenes are not here); SceneManager.LoadScene calls it.
// Each root is built inactive, wired, then switched on, so its scripts wake up as in a loaded scene.
using System;
using System.Collections.Generic;
using System.Linq;
using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
	// The start has settled once the farm is built and the game has run its first-time checks (GameManager.OnReady).
	public static bool FarmReady
	{
		get { return GameManager.instance != null && GameManager.instance.InitializationIsDone; }
	}

	// Where the player's touch lands for a map cell (the host's `drag ... x,y`): the cell's point on the grid, in the world,
	// which is the screen here.
	public static Vector3 CellPosition(int x, int y)
	{
		return GameManager.instance.location.transform.position + Grid.isoToScr(new Vector3(x, y, 0));
	}

	public static void Build(string sceneName)
	{
		switch (sceneName)
		{
			case "ResourceFetcher":
				var fetcher = Root("ResourceFetcher", typeof(ResourceFetcher));
				var error = Object.Instantiate(Resources.Load<GameObject>("Windows/" + MainGUI.WINDOW_ERROR), fetcher.transform);
				error.name = MainGUI.WINDOW_ERROR;
				error.SetActive(false);
				var terms = Object.Instantiate(Resources.Load<GameObject>("Windows/" + MainGUI.WINDOW_TERMS_OF_USE), fetcher.transform);
				terms.name = MainGUI.WINDOW_TERMS_OF_USE;
				terms.SetActive(false);
				Show(fetcher, Root("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule)));
				break;
			case "Preloader":
				Show(Root("SaveHolder", typeof(SaveHolder)), Root("Preloader", typeof(Preloader), typeof(ServerActions)));
				break;
			case "UserLocation":
				// The map pans as one: the background holds the grid the buildings stand on and the chests' route.
				var map = Root("Background", typeof(BackgroundController));
				var grid = Add<LocationController>(map.transform, "Grid").transform;
				map.GetComponent<BackgroundController>().girl = Add<Girl>(grid, "Girl");
				var route = Enumerable.Range(0, 4).Select(i => Make(map.transform, "FlyingChestWaypoints/Waypoint" + i)).ToList();
				for (int i = 0; i < route.Count; i++) route[i].transform.localPosition = new Vector3(i % 2 == 0 ? -3 : 3, i < 2 ? 2 : -2, 0);
				Add<FlyingChest>(grid, "FlyingChest").Waypoints = route;
				Add<AdsChest>(grid, "AdsChest").Waypoints = route.ToList();
				Add<Truck>(grid, "Truck");
				Show(Common().Append(map).Append(Gui(grid)).ToArray());
				break;
			case "Dungeon":
				Show(Common().Append(Root("Dungeon", typeof(Dungeon))).Append(Gui(null)).ToArray());
				break;
		}
	}

	// What every map scene holds before its own objects: the Loader first, so GameManager exists when the others wake.
	static IEnumerable<GameObject> Common()
	{
		var loader = Root("Loader", typeof(Loader));
		loader.GetComponent<Loader>().gameManager = GameManagerPrefab();
		var sound = Root("SoundPlayer", typeof(SoundPlayer));
		var player = sound.GetComponent<SoundPlayer>();
		player.currentBackground = Add<AudioSource>(sound.transform, "Music");
		player.background = new List<AudioSource> { player.currentBackground };
		player.ambient = new List<AudioSource>();
		player.effects = new List<AudioSource>();
		return new[] { loader, Root("EventManager", typeof(EventManager)), Root("Main Camera", typeof(Camera)),
			Root("EventSystem", typeof(EventSystem), typeof(CustomStandaloneInput)), sound };
	}

	// A prefab cannot point at objects of a scene: the placeholders' blank GUI, map and truck parts and the animals'
	// houses are dropped, those fields are set by the scene's objects when they wake. The GameManager prefab holds the
	// animal prefabs and the game's art, a blank sprite for each name in Resources/Sprites.txt.
	static GameObject GameManagerPrefab()
	{
		var prefab = Resources.Load<GameObject>("GameManager");
		var manager = prefab.GetComponent<GameManager>();
		manager.animalList = Resources.LoadAll<GameObject>("Animals").ToList();
		foreach (var animal in manager.animalList.Select(a => a.GetComponent<Animal>()))
		{
			if (animal.building) Object.DestroyImmediate(animal.building.gameObject);
			animal.building = null;
		}
		manager.Sprites = Resources.Load<TextAsset>("Sprites").text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
			.Select(Resources.Load<Sprite>).ToList();
		foreach (var part in new Component[] { manager.background, manager.location, manager.dungeon, manager.Truck, manager.GUI })
			if (part) Object.DestroyImmediate(part.gameObject);
		manager.background = null;
		manager.location = null;
		manager.dungeon = null;
		manager.Truck = null;
		manager.GUI = null;
		return prefab;
	}

	// The GUI canvas: MainGUI with the modes, panels, indicators and popups it reads, under the paths it finds them by.
	static GameObject Gui(Transform grid)
	{
		var root = Root("GUI", typeof(RectTransform), typeof(MainGUI));
		var gui = root.GetComponent<MainGUI>();
		var t = root.transform;
		var normal = Add<NormalModeGUI>(t, "SafeAreaContainer/NormalModeGUI");
		var n = normal.transform;
		gui.normalMode = normal;
		// The bar's fill end calls MainGUI's private handler, as the editor's event wiring would.
		Add<ProgressBarBehaviour>(n, "ExpProgress").onComplete.AddListener(
			(UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), gui, "onExpBarFillComplete"));
		Add<Text>(n, "ExpProgress/Image/Lable_Level").text = "0";
		foreach (var badge in new[] { "Cascade/Image/Text", "Cascade/TextProfitCount", "Action/TextTimer", "ActionBag/Icon/TextTimer", "plus25/TextTimer" })
			Add<Text>(n, "Actions/" + badge);
		// NormalModeGUI wires these three itself (bank, suitcase, bank); the running action's badge opens its offer.
		foreach (var button in new[] { "Action", "ActionBag/Icon", "plus25" })
			Add<Button>(n, "Actions/" + button);
		Add<Button>(n, "Actions/Cascade").onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_ACTION));
		foreach (var icon in new[] { "ActionBag/Icon/Ok", "plus25/Crystal", "plus25/Coins" })
			Make(n, "Actions/" + icon);
		normal.actions = n.Find("Actions").gameObject;

		normal.moneyLabel = Counter(n, "CoinsCounter", out normal.moneyCounter);
		normal.crystalsLabel = Counter(n, "CrystalsCounter", out normal.crystalsCounter);
		normal.moneyCounter.AddComponent<Button>().onClick.AddListener(gui.ShowBankWithGold);
		normal.crystalsCounter.AddComponent<Button>().onClick.AddListener(gui.ShowBankWithCrystals);
		normal.ticketsLabel = Counter(n, "TicketsCounter", out normal.ticketsCounter);
		normal.energyLabel = Counter(n, "EnergyCounter", out normal.energyCounter);

		normal.leftSidebar = Make(n, "LeftSidebar");
		Make(n, "LeftSidebar/NewHeroCountdown");
		Add<Image>(n, "LeftSidebar/QuestIndicator/HeroPortrait");
		Add<Button>(n, "LeftSidebar/QuestIndicator").onClick.AddListener(gui.ShowHeroQuest);
		Indicator(n, "LeftSidebar/QuestIndicator/Indicator");
		normal.superHeroIndicator = Add<SuperHeroIndicator>(n, "LeftSidebar/SuperHeroIndicator");
		normal.superHeroIndicator.portrait = Add<Image>(n, "LeftSidebar/SuperHeroIndicator/Portrait");
		normal.superHeroIndicator.label = Add<Text>(n, "LeftSidebar/SuperHeroIndicator/Label");
		normal.elevatorIndicator = Add<ElevatorIndicator>(n, "LeftSidebar/ElevatorButton");
		normal.elevatorIndicator.label = Add<Text>(n, "LeftSidebar/ElevatorButton/Label");
		normal.elevatorIndicator.gameObject.AddComponent<Button>().onClick.AddListener(gui.ElevatorButtonClick);

		normal.friend = Make(n, "Friend");
		Add<Image>(n, "Friend/FriendAvatar");
		Add<Text>(n, "Friend/FriendAvatar/FriendLevel/Lable_FriendLevel");
		Add<Text>(n, "Friend/FriendName");
		Add<Button>(n, "Friend/AddFriendButton");
		normal.friend.SetActive(false);

		// The bottom row sits in one container, so BottomButtons hides and shows it without undoing each button's own state.
		Add<BottomButtons>(n, "BottomGUI");
		const string row = "BottomGUI/Buttons/";
		normal.friendsButton = Add<Button>(n, row + "FriendsButton");
		normal.editorButton = Add<Button>(n, row + "EditorButton");
		normal.eventButton = Add<Button>(n, row + "EventButton");
		Add<Text>(normal.eventButton.transform, "Timer");
		normal.boatButton = Add<Button>(n, row + "BoatButton");
		normal.truckButton = Add<Button>(n, row + "TruckButton");
		normal.diaryButton = Add<Button>(n, row + "DiaryButton");
		normal.diaryButton.gameObject.AddComponent<Animator>();
		normal.shopButton = Add<Button>(n, row + "ShopButton");
		normal.dungeonButton = Add<Button>(n, row + "DungeonButton");
		normal.homeButtonSmall = Add<Button>(n, row + "HomeButtonSmall");
		normal.homeButton = Add<Button>(n, row + "HomeButton");
		normal.shopDungeonButton = Add<Button>(n, row + "ShopDungeonButton");
		Add<Button>(n, row + "SettingsButton").onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_SETTINGS));
		// What the editor wires to them: a MainGUI method, or showWindow with the window's name.
		normal.friendsButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_FRIENDS));
		normal.editorButton.onClick.AddListener(gui.setEditMode);
		normal.eventButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_EVENT));
		normal.boatButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_DOCK));
		normal.truckButton.onClick.AddListener(gui.TruckButtonClick);
		normal.diaryButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_DIARY));
		normal.shopButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_SHOP));
		normal.dungeonButton.onClick.AddListener(gui.ElevatorButtonClick);
		normal.homeButton.onClick.AddListener(gui.OnHomeButtonClick);
		normal.shopDungeonButton.onClick.AddListener(() => gui.showWindow(MainGUI.WINDOW_SHOP));
		var diary = normal.diaryButton.transform;
		Make(diary, "Diary_Button_Book");
		Make(diary, "Diary_Button_Hero/HeroMask");
		Add<ProgressBarBehaviour>(diary, "Diary_Button_Hero/HeroPresentProgress");
		diary.Find("Diary_Button_Hero").gameObject.SetActive(false);
		gui.FriendsIndicator = Indicator(normal.friendsButton.transform, "Indicator");
		gui.BoatsIndicator = Indicator(normal.boatButton.transform, "Indicator");
		gui.OrdersIndicator = Indicator(normal.truckButton.transform, "Indicator");
		gui.DiaryIndicator = Indicator(diary, "Indicator");
		gui.ShopIndicator = Indicator(normal.shopButton.transform, "Indicator");
		gui.DungeonIndicator = Indicator(normal.dungeonButton.transform, "Indicator");
		gui.EventIndicator = Indicator(normal.eventButton.transform, "Indicator");

		gui.editMode = Add<EditModeGUI>(t, "SafeAreaContainer/EditModeGUI");
		gui.editMode.applyButton = Add<Button>(gui.editMode.transform, "ApplyButton");
		gui.editMode.rotateButton = Add<Button>(gui.editMode.transform, "RotateButton");
		gui.editMode.storageButton = Add<Button>(gui.editMode.transform, "StorageButton");
		gui.editMode.discardButton = Add<Button>(gui.editMode.transform, "DiscardButton");
		gui.editMode.gameObject.SetActive(false);
		gui.editStartMode = Make(t, "SafeAreaContainer/EditStartMode");
		foreach (var button in new[] { "SaveButton", "DeleteButton", "PlaceButton", "RotateButton", "AddButton" })
			Add<Button>(gui.editStartMode.transform, button);
		gui.editStartMode.SetActive(false);

		var panels = Make(t, "SafeAreaBottomPanel").transform;
		gui.PanelsCollection = new[] { Add<BottomPanel>(panels, MainGUI.BOTTOM_ITEMS_PANEL).gameObject, CraftPanel(panels),
			SpeedUpPanel(panels), Add<AdvicePanel>(panels, "AdvicePanel").gameObject };
		gui.PanelsCollection[3].GetComponent<AdvicePanel>().text = Add<Text>(panels, "AdvicePanel/Text");
		gui.timerIndicators = Make(t, "TimerIndicators");

		gui.FlyStorage = Add<FlyStorage>(t, "FlyStorage").gameObject;
		Add<ProgressBarBehaviour>(gui.FlyStorage.transform, "Image").m_AttachedText = Add<Text>(gui.FlyStorage.transform, "Image/Text");
		gui.FlyStorage.SetActive(false);
		gui.FlyingChest = grid ? grid.Find("FlyingChest").gameObject : null;
		gui.AdsChest = grid ? grid.Find("AdsChest").gameObject : null;
		var dialog = Add<DialogPanel>(t, "DialogPanel");
		dialog.leftHero = Add<Image>(dialog.transform, "LeftHero");
		dialog.rightHero = Add<Image>(dialog.transform, "RightHero");
		dialog.phraseText = Add<Text>(dialog.transform, "Phrase");
		dialog.nextButton = Add<Button>(dialog.transform, "NextButton");
		gui.DialogPanel = dialog.gameObject;
		gui.DialogPanel.SetActive(false);
		gui.TutorialArrow = Make(t, "TutorialArrow");
		gui.TutorialArrow.SetActive(false);
		gui.TutorialPopup = Make(t, "TutorialPopup");
		foreach (var hero in new[] { "HeroGirl", "HeroMan", "HeroGrandpa", "HeroTyphoon" })
			Make(gui.TutorialPopup.transform, "Image/Image/" + hero);
		Add<Text>(gui.TutorialPopup.transform, "Bubble/Text");
		gui.TutorialPopup.SetActive(false);
		gui.backgroundOverlay = Make(t, "BackgroundOverlay");
		// A tap on the overlay around a window is the empty-space tap that closes it.
		gui.backgroundOverlay.AddComponent<Button>().onClick.AddListener(gui.CloseCurrentWindow);
		return root;
	}

	// The craft panel with the six slot templates it clones, each with the parts the panel and CraftCard look up.
	static GameObject CraftPanel(Transform parent)
	{
		var panel = Add<CraftPanel>(parent, MainGUI.CRAFT_PANEL).transform;
		foreach (var slot in new[] { "CraftReady", "CraftActive", "CraftPaused" })
		{
			Add<CraftCard>(panel, slot).gameObject.AddComponent<Button>();
			Add<Image>(panel, slot + "/Image");
		}
		Make(panel, "CraftEmpty");
		Add<Button>(panel, "CraftBuy");
		Make(panel, "CraftBuyLocked");
		Add<CountdownTimer>(panel, "CraftActive/CraftCounter/Text").gameObject.AddComponent<Text>();
		Add<Text>(panel, "CraftActive/GreenButton/ButtonTexts/Count");
		foreach (var slot in new[] { "CraftActive", "CraftPaused" })
		{
			var actions = slot + "/ActionsPanel/";
			Add<Button>(panel, actions + "GreenButton");
			Add<Button>(panel, actions + "GreenButtonAd");
			Add<Text>(panel, actions + "GreenButton/Count");
			Add<Text>(panel, actions + "GreenButton/Text").gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>();
			Add<Image>(panel, actions + "GreenButton/Image");
			Make(panel, actions + "Divider");
			Add<Button>(panel, actions + "CancelButton");
		}
		foreach (var price in new[] { "BuyCristals/Text", "BuyCoins/Text" })
			Add<Text>(panel, "CraftBuy/" + price);
		Make(panel, "CraftBuy/VideoAd");
		return panel.gameObject;
	}

	// The speed-up panel with its countdown, its price on the crystals button and the video button, wired as the editor wires them.
	static GameObject SpeedUpPanel(Transform parent)
	{
		var panel = Add<SpeedUpPanel>(parent, "SpeedUpPanel");
		Add<Text>(panel.transform, "Timer/Text");
		Add<Text>(panel.transform, "GreenButton/Count");
		Add<Button>(panel.transform, "GreenButton").onClick.AddListener(panel.SpeedUp);
		Add<Button>(panel.transform, "VideoAdButton").onClick.AddListener(panel.SpeedUpForAd);
		return panel.gameObject;
	}

	// A resource counter: the icon flying items aim at and the label.
	static Text Counter(Transform parent, string name, out GameObject counter)
	{
		counter = Make(parent, name);
		Make(counter.transform, "Image");
		return Add<Text>(counter.transform, "Text");
	}

	static ButtonIndicator Indicator(Transform parent, string path)
	{
		var indicator = Add<ButtonIndicator>(parent, path);
		var i = indicator.transform;
		indicator.backgroundRed = Make(i, "BackgroundRed");
		indicator.backgroundGreen = Make(i, "BackgroundGreen");
		indicator.contentAlert = Make(i, "Alert");
		indicator.contentCheck = Make(i, "Check");
		indicator.contentNumber = Add<Text>(i, "Number").gameObject;
		indicator.gameObject.SetActive(false);
		return indicator;
	}

	// A root object, inactive until Show, with these components.
	static GameObject Root(string name, params Type[] components)
	{
		var root = new GameObject(name);
		root.SetActive(false);
		foreach (var type in components) root.AddComponent(type);
		return root;
	}

	static void Show(params GameObject[] roots)
	{
		foreach (var root in roots) root.SetActive(true);
	}

	// The object at path under parent, made with the objects missing on the way (GUI objects get RectTransforms).
	static GameObject Make(Transform parent, string path)
	{
		foreach (var part in path.Split('/'))
		{
			var next = parent.Find(part);
			if (next == null)
			{
				var go = new GameObject(part);
				if (parent is RectTransform) go.AddComponent<RectTransform>();
				go.transform.SetParent(parent, false);
				next = go.transform;
			}
			parent = next;
		}
		return parent.gameObject;
	}

	static T Add<T>(Transform parent, string path) where T : Component
	{
		var go = Make(parent, path);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}
}
