// The engine's scene loader for the start: builds the menu (index 0) and the game (index 1) in
// code, as Unity would load them from scene files, after ../shared/SCENES.md.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example {

	/// <summary>
	/// Register pairs scene index 0 with Menu and index 1 with Game. Commands.Show prints the board
	/// only when loadedLevel is 1, so swapping the indices would hide the board from the game and
	/// show it in the menu.
	/// </summary>
	public static class Scenes {
		public static void Register() {
			Player.Register(0, Menu);
			Player.Register(1, Game);
		}

		/// <summary>
		/// The object is parented before SetActive. Passing active false hides it and all its
		/// children from Commands.Visible, which checks activeInHierarchy, until a script activates
		/// it.
		/// </summary>
		static GameObject Obj(string name, GameObject parent = null, bool active = true) {
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Each call makes a fresh GameObject for the one component, so components built with Add
		/// never share an object with each other.
		/// </summary>
		static T Add<T>(string name, GameObject parent = null) where T : Component, new() {
			return Obj(name, parent).AddComponent<T>();
		}

		static UILabel Label(string name, GameObject parent, string text = "") {
			UILabel label = Add<UILabel>(name, parent);
			label.text = text;
			return label;
		}

		static UILabel[] Labels(string prefix, GameObject parent) {
			// Always exactly ten labels, named prefix plus 0 to 9; the prefix "Level" gives Level0
			// through Level9.
			var labels = new UILabel[10];
			for (int i = 0; i < 10; i++) labels[i] = Label(prefix + i, parent);
			return labels;
		}

		/// <summary>Active, at localScale zero until a script tweens it open.</summary>
		static GameObject Popup(string name, GameObject parent = null) {
			GameObject go = Obj(name, parent);
			// Commands.Visible treats a zero scale on any ancestor as closed, so Click cannot
			// reach the popup's child buttons by name until a script scales the popup up.
			go.transform.localScale = Vector3.zero;
			return go;
		}

		static UIButton Button(string name, GameObject parent, EventDelegate.Callback onClick, bool active = true) {
			GameObject go = Obj(name, parent, active);
			// The UISprite goes on before the UIButton, so the button's normalSprite setter finds
			// a sprite to write to and Commands.Show can print the sprite name. A null onClick
			// leaves the button with no handler.
			go.AddComponent<UISprite>();
			UIButton button = go.AddComponent<UIButton>();
			if (onClick != null) button.onClick.Add(new EventDelegate(onClick));
			return button;
		}

		static UIButton Button(string name, GameObject parent, Action<GameObject> onClick) {
			// The cast picks the Callback overload; a bare null would match both overloads and not
			// compile. This call still gets the sprite and button, only without a handler.
			UIButton button = Button(name, parent, (EventDelegate.Callback)null);
			// The lambda captures this button, so the handler always receives the object this call
			// made. One handler such as shop.Buy can then serve several buttons and tell which was
			// clicked.
			button.onClick.Add(new EventDelegate(() => onClick(button.gameObject)));
			return button;
		}

		static UIToggle Toggle(string name, GameObject parent, Action<GameObject> onClick) {
			GameObject go = Obj(name, parent);
			go.AddComponent<UISprite>();
			UIToggle toggle = go.AddComponent<UIToggle>();
			// A click sends OnClick to both components: the UIToggle flips its value and the
			// UIButton runs the handler. The toggle is returned and the button is not.
			go.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => onClick(go)));
			return toggle;
		}

		/// <summary>A help or history tab: no sprite of its own, a child highlight sprite and a child label.</summary>
		static UIButton Tab(string name, GameObject parent, Action<GameObject> onClick) {
			GameObject go = Obj(name, parent);
			// The highlight and title are children named after the tab, so the "Rule" tab gets
			// RuleHighlight and RuleTitle, and the title's text is the tab name itself.
			Add<UISprite>(name + "Highlight", go);
			Label(name + "Title", go, name);
			UIButton button = go.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(() => onClick(go)));
			return button;
		}

		static GameObject Prefab(string name) {
			var go = new GameObject(name);
			Player.MakePrefab(go);
			return go;
		}

		static GameObject LabelPrefab(string name, string text = "") {
			GameObject go = Prefab(name);
			go.AddComponent<UILabel>().text = text;
			return go;
		}

		static GameObject ParticlePrefab(string name) {
			GameObject go = Prefab(name);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<StarParticle>();
			// Each particle prefab gets its own new Material, so no two of them share one.
			go.AddComponent<Renderer>().sharedMaterial = new Material();
			go.AddComponent<SZUIRenderQueue>();
			return go;
		}

		/// <summary>
		/// Both scenes start from this. The audio manager asks for background music, the camera is
		/// the scene's main one, and BgMask starts inactive. Commands.Tap refuses taps while
		/// GameObject.Find finds BgMask, ItemMask or TutorialMask.
		/// </summary>
		static void Common(out UI2DSprite background, out GameObject bgMask) {
			Add<GameAudioManager>("GameAudioManager").needBackGroundMusic = true;
			Camera camera = Add<Camera>("Camera");
			// The tag is what Camera.main looks for. Game reads Camera.main for the board
			// viewport, so Common must run before that point.
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			// On an orthographic camera this is half the view height in world units, so the screen
			// spans 960 units top to bottom: a point 480 above the camera maps to the top edge.
			camera.orthographicSize = 480;
			background = Add<UI2DSprite>("Background");
			background.gameObject.AddComponent<ScreenAdapt>();
			bgMask = Obj("BgMask", null, false);
		}

		static void Menu() {
			// The managers are created and wired before any button. Each Button call binds a
			// method of an existing manager instance, so the order of steps matters.
			Common(out UI2DSprite background, out GameObject bgMask);
			MainMenuUIManager ui = Add<MainMenuUIManager>("MainMenuUIManager");
			HeartCtrl hearts = Add<HeartCtrl>("HeartCtrl");
			HelpManager help = Add<HelpManager>("HelpManager");
			HistoryManager history = Add<HistoryManager>("HistoryManager");
			ShopManager shop = Add<ShopManager>("ShopManager");
			ui.bgCity = background;
			ui.bgMask = bgMask;
			hearts.uiManager = help.uiManager = history.uiManager = shop.uiManager = ui;
			shop.heartCtrl = hearts;

			// The handler's own parameter list chooses the overload: a parameterless method binds
			// to EventDelegate.Callback, and one taking a GameObject binds to the
			// Action<GameObject> form.
			Button("NewGame", null, ui.ConfirmNewGame);
			ui.continueButton = Button("Continue", null, ui.Continue);
			Button("TimeMode", null, hearts.CheckHeart);
			ui.giftButton = Button("Gift", null, hearts.OpenGift);
			Button("Shop", null, shop.OpenShop);
			Button("Help", null, help.OpenHelp);
			Button("History", null, history.OpenHistory);
			Button("AboutUs", null, ui.OpenAboutUs);
			Button("MoreGame", null, ui.MoreGame);

			hearts.heart = Obj("Heart");
			// The HeartCount and HeartTime labels are children of Heart, so hiding or scaling
			// Heart hides both labels.
			hearts.heartCountLabel = Label("HeartCount", hearts.heart);
			hearts.timeLabel = Label("HeartTime", hearts.heart);
			hearts.removeHeart = LabelPrefab("RemoveHeart", "-5");
			// ExitMask is created inactive and stays out of Commands.Show until something
			// activates it.
			ui.exitMask = Obj("ExitMask", null, false);

			ui.newGameWaining = Popup("NewGameWarning");
			Button("NewGameYes", ui.newGameWaining, ui.NormalMode);
			Button("NewGameNo", ui.newGameWaining, ui.CloseNewGameWarning);
			ui.exit = Popup("ExitPanel");
			Button("ExitYes", ui.exit, ui.Quit);
			Button("ExitNo", ui.exit, ui.CloseExit);
			ui.aboutus = Popup("AboutUsPanel");
			Button("AboutUsClose", ui.aboutus, ui.CloseAboutUs);
			// The out arguments write the built popups straight into HeartCtrl's buyHeart and gift
			// fields.
			HeartPopups(shop.Buy, hearts.CloseBuyHeart, hearts.CloseGift, out hearts.buyHeart, out hearts.gift);

			help.help = Popup("HelpPanel");
			HelpPages(help.help, help.ChangeHelpTab, out help.btn_rule, out help.btn_star, out help.btn_item, out help.rule, out help.star, out help.item);
			Button("HelpClose", help.help, help.CloseHelp);

			history.history = Popup("HistoryPanel");
			history.btn_normal = Tab("Normal", history.history, history.ChangeHistoryTab);
			history.btn_time = Tab("Time", history.history, history.ChangeHistoryTab);
			history.normal = Obj("NormalPage", history.history);
			// Ten Level and ten Score labels go under NormalPage and ten TimeScore labels under
			// TimePage, so each history page holds its own set of ten.
			history.normalHistoryLevelLebel = Labels("Level", history.normal);
			history.normalHistoryScoreLebel = Labels("Score", history.normal);
			history.time = Obj("TimePage", history.history);
			history.timeHistoryScoreLebel = Labels("TimeScore", history.time);
			Button("HistoryClose", history.history, history.CloseHistory);

			// Unlike the popups, the shop is hidden by being inactive rather than by zero scale,
			// so all its buttons drop out of Commands.Visible through activeInHierarchy.
			shop.shop = Obj("ShopPanel", null, false);
			ShopPanel(shop.shop, shop.Buy, out shop.item10, out shop.heart, out shop.coin);
			Button("ShopClose", shop.shop, shop.CloseShop);
		}

		/// <summary>The buy-heart and gift popups, built alike in both scenes.</summary>
		static void HeartPopups(Action<GameObject> buy, EventDelegate.Callback closeBuyHeart, EventDelegate.Callback closeGift, out GameObject buyHeart, out GameObject gift) {
			buyHeart = Popup("BuyHeartPanel");
			// Item06, Item07 and Item08 are also names of shop buttons. Commands.Click takes the
			// first visible object of a name, so which button a click reaches depends on which
			// panels are showing.
			Button("Item06", buyHeart, buy);
			Button("Item07", buyHeart, buy);
			Button("BuyHeartClose", buyHeart, closeBuyHeart);
			gift = Popup("GiftPanel");
			Button("Item08", gift, buy);
			Button("GiftClose", gift, closeGift);
		}

		/// <summary>The rule, star and item tabs and their pages, built alike for the menu's help and the game's tutorial.</summary>
		static void HelpPages(GameObject panel, Action<GameObject> change, out UIButton rule, out UIButton star, out UIButton item, out GameObject rulePage, out GameObject starPage, out GameObject itemPage) {
			rule = Tab("Rule", panel, change);
			star = Tab("Star", panel, change);
			item = Tab("Item", panel, change);
			// The three pages are all created active; none is hidden here.
			rulePage = Obj("RulePage", panel);
			starPage = Obj("StarPage", panel);
			itemPage = Obj("ItemPage", panel);
		}

		static void ShopPanel(GameObject panel, Action<GameObject> buy, out GameObject item10, out UILabel heart, out UILabel coin) {
			// The string concatenation gives Item01 through Item07. It works only for single-digit
			// numbers.
			for (int i = 1; i <= 7; i++) Button("Item0" + i, panel, buy);
			// The button named Item08 is built apart from the loop because its GameObject is
			// handed back through the out parameter item10.
			item10 = Button("Item08", panel, buy).gameObject;
			heart = Label("ShopHeart", panel);
			coin = Label("ShopCoin", panel);
		}

		static void Game() {
			Common(out UI2DSprite background, out GameObject bgMask);
			GameManager game = Add<GameManager>("GameManager");
			// Cubes is handed to the GameManager as game.cubes further down.
			GameObject cubes = Obj("Cubes");
			cubes.transform.localPosition = new Vector3(-275, -300, 0);
			GameObject score = Obj("Score");
			GameObject levelInfo = Obj("LevelInfo");
			Collider mask = Add<Collider>("Mask");
			// Commands.Tap refuses taps while effects.mask is enabled, so it starts disabled to
			// let the first taps through.
			mask.enabled = false;
			UISprite clear = Add<UISprite>("Clear");
			// Zero scale keeps Clear out of Commands.Show until it is scaled up.
			clear.transform.localScale = Vector3.zero;

			EffectManager effects = Add<EffectManager>("EffectManager");
			MainGameUIManager ui = Add<MainGameUIManager>("MainGameUIManager");
			ItemManager items = Add<ItemManager>("ItemManager");
			LevelManager levels = Add<LevelManager>("LevelManager");
			SpecialStarCtrl special = Add<SpecialStarCtrl>("SpecialStarCtrl");
			ResultPanelManager results = Add<ResultPanelManager>("ResultPanelManager");
			ToturialManager tutorial = Add<ToturialManager>("ToturialManager");
			TimeManager hearts = Add<TimeManager>("TimeManager");
			GoodsManager goods = Add<GoodsManager>("GoodsManager");

			// Each chained assignment gives every listed manager the same instance. All these
			// cross-references are set here, while the scene is built.
			game.effectManager = items.effectManager = levels.effectManager = special.effectManager = results.effectManager = ui.effectManager = hearts.effectManager = goods.effectManager = effects;
			game.uiManager = effects.uiManager = items.uiManager = results.uiManager = tutorial.uiManager = hearts.uiManager = goods.uiManager = ui;
			effects.gameManager = items.gameManager = levels.gameManager = special.gameManager = results.gameManager = tutorial.gameManager = hearts.gameManager = ui.gameManager = game;
			game.itemManager = effects.itemManager = items;
			game.levelManager = ui.levelManager = levels;
			game.specialStarCtrl = ui.specialStarCtrl = special;
			game.resultPanel = goods.resultManager = results;
			game.toturial = tutorial;
			results.timeManager = goods.timeManager = hearts;
			results.goodsManager = goods;
			game.cubes = cubes.transform;
			effects.mask = mask;
			effects.score = score.transform;
			effects.levelInfo = levelInfo;
			effects.clear = clear.gameObject;
			ui.bgCity = background;
			ui.bgMask = bgMask;

			ui.level = Label("Level", null);
			ui.coin = Label("Coin", null);
			ui.targetScore = Label("TargetScore", null);
			ui.curScore = Label("CurScore", null);
			ui.normalMode = Obj("NormalMode", null, false);
			ui.timeMode = Obj("TimeMode", null, false);
			// TimeBar sits under the inactive TimeMode and stays hidden until TimeMode is
			// activated. Show prints its value with two decimals, such as 0.50.
			ui.timeBar = Add<UISlider>("TimeBar", ui.timeMode);

			Camera boardCamera = Add<Camera>("BoardCamera");
			UIViewport viewport = boardCamera.gameObject.AddComponent<UIViewport>();
			// Camera.main finds the tagged camera that Common made. BoardCamera itself is
			// untagged, so it is never picked.
			viewport.sourceCamera = Camera.main;
			viewport.topLeft = Obj("BoardTopLeft").transform;
			// Together with bottomRight this marks a 610 by 660 unit box centered on the origin: x
			// from -305 to 305 and y from 330 down to -330.
			viewport.topLeft.localPosition = new Vector3(-305, 330, 0);
			viewport.bottomRight = Obj("BoardBottomRight").transform;
			viewport.bottomRight.localPosition = new Vector3(305, -330, 0);

			Button("Pause", null, ui.Pause);
			Button("Shop", null, goods.OpenShop);
			items.transformationButton = Button("Item1", null, items.Transformation);
			items.boomButton = Button("Item2", null, items.Boom);
			items.deriveButton = Button("Item3", null, items.Derive);
			// The three cancel buttons start inactive. Each calls the same handler as its item
			// button, so Cancel1 runs items.Transformation just as Item1 does.
			items.cancle = new[] {
				Button("Cancel1", null, items.Transformation, false).GetComponent<UISprite>(),
				Button("Cancel2", null, items.Boom, false).GetComponent<UISprite>(),
				Button("Cancel3", null, items.Derive, false).GetComponent<UISprite>()
			};
			// Item costs are 10, 20 and 30, for Item1 to Item3 in order.
			items.item1Cost = 10;
			items.item2Cost = 20;
			items.item3Cost = 30;
			items.item1Effect = Obj("ColorChoice", null, false);
			// Color1 to Color4 sit under the inactive ColorChoice. ChooseType receives the clicked
			// color button's object.
			for (int i = 1; i <= 4; i++) Button("Color" + i, items.item1Effect, items.ChooseType);
			// ItemMask starts inactive. It is one of the names Commands.Tap looks up before
			// allowing a tap.
			items.mask = Obj("ItemMask", null, false);

			ui.pause = Popup("PausePanel");
			Button("Resume", ui.pause, ui.Resuem);
			ui.pauseButton = Button("Restart", ui.pause, (EventDelegate.Callback)null);
			Button("Exit", ui.pause, ui.Exit);
			ui.musicButton = Toggle("Music", ui.pause, ui.MusicControl);
			ui.soundButton = Toggle("Sound", ui.pause, ui.SoundControl);

			tutorial.help = Popup("TutorialPanel");
			HelpPages(tutorial.help, tutorial.ChangeHelpTab, out tutorial.btn_rule, out tutorial.btn_star, out tutorial.btn_item, out tutorial.rule, out tutorial.star, out tutorial.item);
			Button("TutorialClose", tutorial.help, tutorial.CloseHelp);
			// TutorialMask starts inactive, for the same check in Commands.Tap.
			tutorial.mask = Obj("TutorialMask", null, false);

			results.normalModeWin = Popup("WinPanel");
			results.curWinScore = Label("WinScore", results.normalModeWin);
			results.bestWinScore = Label("WinBest", results.normalModeWin);
			results.winLevel = Label("WinLevel", results.normalModeWin);
			Button("Next", results.normalModeWin, results.NextLevel);
			Button("WinExit", results.normalModeWin, results.NormalModeWinExit);
			results.normalModeLose = Popup("LosePanel");
			results.loseLevel = Label("LoseLevel", results.normalModeLose);
			results.reborn = Button("Item09", results.normalModeLose, results.Reborn);
			Button("LoseRestart", results.normalModeLose, ui.RestartNormalMode);
			Button("LoseMenu", results.normalModeLose, ui.BackToMenu);
			results.timeModeLose = Popup("TimeLosePanel");
			// This TimeScore label belongs only to the game scene; the menu's TimeScore0 to
			// TimeScore9 are built in the other scene.
			results.curLoseScore = Label("TimeScore", results.timeModeLose);
			results.bestLoseScore = Label("TimeBest", results.timeModeLose);
			// Heart and its labels sit inside TimeLosePanel, so they are visible only while that
			// popup is scaled open.
			hearts.heart = Obj("Heart", results.timeModeLose);
			hearts.heartCountLabel = Label("HeartCount", hearts.heart);
			hearts.timeLabel = Label("HeartTime", hearts.heart);
			Button("TimeAgain", results.timeModeLose, hearts.CheckHeart);
			Button("TimeMenu", results.timeModeLose, ui.BackToMenu);

			// The game's popups call GoodsManager.Buy where the menu's call ShopManager.Buy.
			HeartPopups(goods.Buy, hearts.CloseBuyHeart, hearts.CloseGift, out hearts.buyHeart, out hearts.gift);
			goods.shop = Obj("ShopPanel", null, false);
			ShopPanel(goods.shop, goods.Buy, out goods.item10, out goods.heart, out goods.coin);
			Button("ShopClose", goods.shop, goods.CloseShop);

			GameObject cube = Prefab("Cube");
			cube.AddComponent<Star>();
			cube.AddComponent<UISprite>();
			cube.AddComponent<UIButtonMessage>();
			cube.AddComponent<Animation>();
			// Add makes a child object named selected under the cube, which is then deactivated,
			// so it starts hidden in every copy.
			Add<UISprite>("selected", cube).gameObject.SetActive(false);
			game.cube = cube;
			game.column = Prefab("Column");
			game.column.AddComponent<Column>();

			effects.stars_particles = new List<GameObject>();
			// Particle1 to Particle5 fill the list in order, at indexes 0 to 4.
			for (int i = 1; i <= 5; i++) effects.stars_particles.Add(ParticlePrefab("Particle" + i));
			effects.boom_particle = ParticlePrefab("Boom");
			effects.fireworks_particle = ParticlePrefab("Fireworks");
			effects.transformation_particle = ParticlePrefab("Transformation");
			effects.coin_particle = ParticlePrefab("CoinParticle");
			effects.success_particle = ParticlePrefab("Success");
			effects.star_particle = ParticlePrefab("StarRain");
			effects.addTime = LabelPrefab("AddTime");
			effects.addCoin = LabelPrefab("AddCoin");
			effects.addScore = LabelPrefab("AddScore");
			effects.gameover = LabelPrefab("GameOver");
			effects.removeScore = LabelPrefab("RemoveScore", "-");
			effects.info = LabelPrefab("Info", "关卡");
			effects.target = LabelPrefab("Target", "目标");
			effects.clearLabel = Prefab("ClearLabel");
			effects.clearLabel.AddComponent<UISprite>();
			effects.win = Prefab("Win");
			effects.win.AddComponent<UISprite>();
			// The Bonus prefab gets two child labels, BonusScore and BonusLeft.
			effects.bonus = Prefab("Bonus");
			Label("BonusScore", effects.bonus, "BONUS:");
			Label("BonusLeft", effects.bonus, "剩余");
			// The same "-5" prefab as the menu's HeartCtrl, here given to TimeManager.
			hearts.removeHeart = LabelPrefab("RemoveHeart", "-5");
		}
	}
}
