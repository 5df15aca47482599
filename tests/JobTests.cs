// One test a job, played through the example's scenes as a player would.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// Player.Start(null) reads no prefs file and keeps PlayerPrefs as they are, so the values a test
/// sets just before it are what the menu reads.
/// </summary>
public class JobTests : Play {
	[Fact]
	public void MenuStartStoresDefaultsAndShowsTheGiftWithoutASave() {
		// Starting the menu writes these defaults itself, and with loadLevel 0 there is no save,
		// so Continue is disabled.
		Player.Start(null);
		Assert.Equal(1, PlayerPrefs.GetInt("rate"));
		Assert.True(PlayerPrefs.HasKey("isActive"));
		Assert.Equal(0, PlayerPrefs.GetInt("loadLevel"));
		Assert.Equal("false", PlayerPrefs.GetString("isWinToExit"));
		Assert.True(Obj("Gift").activeSelf);
		Assert.False(Obj("Continue").GetComponent<UIButton>().isEnabled);
		Assert.NotNull(Script<MainMenuUIManager>().bgCity.sprite2D);
	}

	[Fact]
	public void NewGameWarnsOverASaveThenStartsLevelOne() {
		PlayerPrefs.SetInt("loadLevel", 1);
		PlayerPrefs.SetInt("level", 3);
		PlayerPrefs.SetString("isFirstTime", "false");
		Player.Start(null);
		Click("NewGame");
		// Half a second only opens the warning; the menu, scene 0, stays loaded until NewGameYes
		// is clicked.
		Wait(0.5f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(IsOpen("NewGameWarning"));
		Click("NewGameYes");
		// Seven seconds cover the scene change and the board's start; the new game sets mode
		// "normal" and a target of 1000 for the first level.
		Wait(7);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("normal", PlayerPrefs.GetString("mode"));
		Assert.Equal("关卡1", Text("Level"));
		Assert.Equal("1000", Text("TargetScore"));
	}

	[Fact]
	public void TutorialShowsOnceSwitchesTabsAndStartsTheRoundWhenClosed() {
		Player.Start(null);
		Click("NewGame");
		Wait(1);
		Assert.True(IsOpen("TutorialPanel"));
		Assert.True(Obj("RulePage").activeSelf);
		Click("Star");
		Assert.True(Obj("StarPage").activeSelf);
		Assert.False(Obj("RulePage").activeSelf);
		Click("Item");
		Assert.True(Obj("ItemPage").activeSelf);
		// No board exists while the first-game tutorial is open; closing it starts the round and
		// sets isFirstTime to "false", so the restart below skips the tutorial.
		Assert.Null(Game.stars);
		Click("TutorialClose");
		Wait(7);
		Assert.Equal(100, StarCount);
		Assert.Equal("false", PlayerPrefs.GetString("isFirstTime"));
		Click("Pause");
		Click("Restart");
		Wait(1);
		Assert.False(IsOpen("TutorialPanel"));
		Wait(6);
		Assert.Equal(100, StarCount);
	}

	[Fact]
	public void BoardStartDropsTenColumnsOfTenIntoTheirSlots() {
		StartNormal();
		Assert.Equal(10, Game.stars.Count);
		for (int c = 0; c < 10; c++) {
			Assert.Equal(10, Game.stars[c].Count);
			for (int r = 0; r < 10; r++) {
				// Stars sit 60 units apart in their column, so row 9 is at local y 540, and row
				// matches the index within the column.
				Assert.Equal(new Vector3(0, r * 60, 0), Game.stars[c][r].transform.localPosition);
				Assert.Equal(r, Game.stars[c][r].row);
			}
		}
		foreach (string type in new[] { "coin", "diamond", "time" }) {
			Assert.True(Game.stars.Sum(column => column.Count(s => s.type == type)) <= 5);
		}
		Assert.False(Script<EffectManager>().mask.enabled);
	}

	[Fact]
	public void ClearingAGroupDropsStarsClosesColumnsAndScores() {
		StartNormal();
		// Column 0 and the bottom star of column 1 get colour 3, one connected group of 11; two of
		// them are made diamond and coin before the tap.
		Paint((c, r) => c == 0 || (c == 1 && r == 0) ? 3 : Checker(c, r));
		Game.stars[0][5].type = "diamond";
		Game.stars[0][6].type = "coin";
		Star fallen = Game.stars[1][1];
		Tap(0, 0);
		Wait(3);
		Assert.Equal(9, Game.stars.Count);
		// Removing the 11 stars leaves 89, and with column 0 empty the columns close up to 9.
		Assert.Equal(89, StarCount);
		// The star that was second in column 1 is now the bottom of column 0: it fell to local
		// zero and its column moved to local zero too.
		Assert.Same(fallen, Game.stars[0][0]);
		Assert.Equal(Vector3.zero, fallen.transform.localPosition);
		Assert.Equal(Vector3.zero, fallen.transform.parent.localPosition);
		// The group of 11 scores 1210, and coins go from 0 to 11 both on screen and in
		// PlayerPrefs.
		Assert.Equal("1210", Text("CurScore"));
		Assert.Equal("11", Text("Coin"));
		Assert.Equal(11, PlayerPrefs.GetInt("coin"));

		Paint((c, r) => c == 0 ? (r == 0 ? 4 : 3) : c == 8 && r < 2 ? 5 : Checker(c, r));
		Tap(0, 8);
		Wait(2);
		Game.stars[0][0].type = "vertical";
		Tap(0, 0);
		Wait(3);
		// After the group at column 0 row 8 is cleared, the new bottom star is made vertical and
		// tapped; the expected total is 1210 + 8*8*5 + 5 = 1535.
		Assert.Equal((1210 + 8 * 8 * 5 + 5).ToString(), Text("CurScore"));
	}

	[Fact]
	public void RoundEndsWithBonusThenLosesOrWins() {
		StartNormal();
		Paint((c, r) => c == 0 && r < 2 ? 3 : Checker(c, r));
		Tap(0, 0);
		// Twelve seconds let the stars settle and the round end before the lose panel is checked.
		Wait(12);
		Assert.True(IsOpen("LosePanel"));
		Assert.Equal("01", Text("LoseLevel"));
		Assert.False(Obj("Item09").GetComponent<UIButton>().isEnabled);
		// Only the two-star group was cleared, 20 points, and that score with level 1 heads the
		// normal history arrays.
		Assert.Equal("20", Text("CurScore"));
		Assert.Equal(20, PlayerPrefsX.GetIntArray("normalHistoryScore")[0]);
		Assert.Equal(1, PlayerPrefsX.GetIntArray("normalHistoryLevel")[0]);

		Click("LoseRestart");
		Wait(7);
		Paint((c, r) => c == 0 && r < 3 ? 2 + r % 2 : 1);
		Tap(5, 5);
		Wait(1);
		// Column 0 rows 0 to 2 get colours 2, 3 and 2 and every other star colour 1, so tapping
		// (5,5) clears 97 stars and leaves the 3 that BonusLeft counts.
		Assert.Equal("BONUS:1000", Text("BonusScore"));
		Assert.Equal("剩余3个", Text("BonusLeft"));
		Wait(7);
		// 97*97*5 = 47045, plus the 1000 bonus, less 20, 40 and 60, gives 47925.
		Assert.Equal((97 * 97 * 5 + 1000 - 20 - 40 - 60).ToString(), Text("CurScore"));
		Assert.True(IsOpen("WinPanel"));
		Assert.Equal("01", Text("WinLevel"));
		Click("Next");
		Wait(1);
		// Next first shows the new target, 3000, on a cloned object, then the level-2 board starts
		// with 100 stars.
		Assert.Equal("目标3000", Text("Target(Clone)"));
		Wait(5);
		Assert.Equal("关卡2", Text("Level"));
		Assert.Equal("3000", Text("TargetScore"));
		Assert.Equal(100, StarCount);
	}

	[Fact]
	public void WithoutTheUnlockLevelFiveAndTheTimedModeOpenTheGift() {
		PlayerPrefs.SetString("isFirstTime", "false");
		PlayerPrefs.SetString("isWinToExit", "true");
		PlayerPrefs.SetInt("loadLevel", 1);
		PlayerPrefs.SetInt("level", 4);
		Player.Start(null);
		Click("TimeMode");
		Wait(1);
		// With isActive unset, timed mode opens the gift panel and no scene loads.
		Assert.True(IsOpen("GiftPanel"));
		Assert.Equal(0, Application.loadedLevel);
		Click("GiftClose");
		Wait(1);
		Click("Continue");
		Wait(7);
		Assert.Equal("关卡4", Text("Level"));
		Paint((c, r) => 1);
		Tap(0, 0);
		Wait(7);
		Click("Next");
		Wait(1);
		// Winning level 4 and pressing Next opens the gift again instead of level 5, and closing
		// it returns to the menu with loadLevel reset to 0.
		Assert.True(IsOpen("GiftPanel"));
		Click("GiftClose");
		Wait(1);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(0, PlayerPrefs.GetInt("loadLevel"));
	}

	[Fact]
	public void TimedRoundRefillsTurnsStarsSpecialAndEndsAfterSixtySeconds() {
		PlayerPrefs.SetInt("isActive", 1);
		PlayerPrefs.SetString("isFirstTime", "false");
		Player.Start(null);
		Click("TimeMode");
		Wait(1);
		// A timed round takes five hearts here, 30 to 25, as 22 becomes 17 in the heart test.
		Assert.Equal(25, PlayerPrefs.GetInt("heart"));
		Wait(6);
		Paint(Checker);
		Wait(20);
		// After twenty seconds of timed play exactly one star has a type other than normal.
		Assert.Equal(1, Game.stars.Sum(column => column.Count(s => s.type != "normal")));

		Paint((c, r) => c == 0 || (c == 1 && r == 0) ? 3 : Checker(c, r));
		Game.stars[0][3].type = "time";
		var before = Game.stars.SelectMany(column => column).ToList();
		UISlider bar = Obj("TimeBar").GetComponent<UISlider>();
		float barBefore = bar.value;
		Tap(0, 0);
		Wait(3);
		// Clearing the group that holds the time star lowers the bar by more than 0.1, and the
		// timed board refills to 10 in every column.
		Assert.True(bar.value < barBefore - 0.1f);
		Assert.Equal(100, StarCount);
		Assert.All(Game.stars, column => Assert.Equal(10, column.Count));
		Assert.Equal(1, Game.stars.SelectMany(column => column).Count(s => before.Contains(s) && s.type != "normal"));

		Wait(60);
		Assert.True(IsOpen("TimeLosePanel"));
		// Sixty seconds later the round is over with the bar at 1, and the timed result shows the
		// round's score, which heads timeHistoryScore.
		Assert.Equal(1f, bar.value);
		Assert.Equal(Text("CurScore"), Text("TimeScore"));
		Assert.Equal(int.Parse(Text("CurScore")), PlayerPrefsX.GetIntArray("timeHistoryScore")[0]);
	}

	[Fact]
	public void SpecialStarsClearTheirRowTheirColumnOrRandomStars() {
		StartNormal();
		Paint(Checker);
		Game.stars[4][9].color = 3;
		Game.stars[4][9].type = "horizontal";
		Tap(4, 9);
		Wait(2);
		// The horizontal star on row 9 clears its whole row: 100 stars become 90, nine in each
		// column.
		Assert.Equal(90, StarCount);
		Assert.All(Game.stars, column => Assert.Equal(9, column.Count));

		Game.stars[0][4].color = 3;
		Game.stars[0][4].type = "vertical";
		Tap(0, 4);
		Wait(2);
		// The vertical star clears its column of 9, leaving 81 stars in 9 columns.
		Assert.Equal(81, StarCount);
		Assert.Equal(9, Game.stars.Count);

		Game.stars[3][3].color = 3;
		Game.stars[3][3].type = "random";
		Star random = Game.stars[3][3];
		Tap(3, 3);
		Wait(2);
		// The random star removes from 6 to 11 of the 81 stars, itself among them; a destroyed
		// Object converts to false.
		Assert.InRange(StarCount, 70, 75);
		Assert.False(random);
	}

	[Fact]
	public void ItemsChargeOnlyWhenUsedAndChangeTheBoard() {
		PlayerPrefs.SetInt("coin", 100);
		StartNormal();
		Paint(Checker);
		Click("Item1");
		Assert.True(Obj("Cancel1").activeSelf);
		Tap(5, 5);
		Wait(1);
		// Picking the star charges nothing; item 1's 10 coins go only once a colour is chosen.
		Assert.Equal(100, PlayerPrefs.GetInt("coin"));
		Assert.True(IsOpen("ColorChoice"));
		string chosen = Obj("Color3").GetComponent<UISprite>().spriteName;
		Click("Color3");
		Wait(1);
		Assert.Equal(chosen, "cube_normal_" + Game.stars[5][5].color);
		Assert.Equal(90, PlayerPrefs.GetInt("coin"));
		Assert.Equal("90", Text("Coin"));

		Paint(Checker);
		Click("Item2");
		Tap(4, 4);
		Wait(3);
		// Item 2 removes nine stars, 100 to 91, for 20 coins, 90 to 70; item 3 below costs 30, 70
		// to 40.
		Assert.Equal(91, StarCount);
		Assert.Equal(70, PlayerPrefs.GetInt("coin"));

		Paint((c, r) => c == 7 && r == 5 ? 3 : Checker(c, r));
		Click("Item3");
		Tap(7, 5);
		Wait(2);
		Assert.Equal(9, Game.stars.SelectMany(column => column).Count(s => s.color == 3));
		Assert.Equal(40, PlayerPrefs.GetInt("coin"));

		PlayerPrefs.SetInt("coin", 5);
		Click("Item2");
		// With 5 coins item 2 is refused: bomb mode stays off and no cancel button shows.
		Assert.False(Script<ItemManager>().isBoom);
		Assert.False(Obj("Cancel2").activeSelf);
	}

	[Fact]
	public void PauseResumesRestartsTogglesSoundAndSavesOnExit() {
		StartNormal();
		Commands.Key(KeyCode.Escape);
		Wait(0.5f);
		Assert.True(IsOpen("PausePanel"));
		Click("Resume");
		Wait(0.5f);
		Assert.False(IsOpen("PausePanel"));
		Assert.False(Script<MainGameUIManager>().isPause);

		Click("Pause");
		Wait(0.5f);
		Click("Music");
		Click("Sound");
		Assert.Equal("false", PlayerPrefs.GetString("music"));
		Assert.Equal("false", PlayerPrefs.GetString("sound"));
		// The background music is the only looping AudioSource, and the Music button toggles its
		// mute.
		Assert.True(Player.Objects.Select(o => o.GetComponent<AudioSource>()).Single(a => a != null && a.loop).mute);
		Click("Music");
		Assert.False(Player.Objects.Select(o => o.GetComponent<AudioSource>()).Single(a => a != null && a.loop).mute);

		Star first = Game.stars[0][0];
		Click("Restart");
		Wait(7);
		// Restart builds a new board, so the old star is destroyed and converts to false.
		Assert.False(first);
		Assert.Equal(100, StarCount);

		Paint((c, r) => c == 0 && r < 4 ? 3 : c == 9 && r < 2 ? 4 : Checker(c, r));
		Game.stars[0].Take(4).ToList().ForEach(s => s.type = "coin");
		MainGameUIManager ui = Script<MainGameUIManager>();
		Tap(0, 0);
		Commands.Key(KeyCode.Space);
		// Each Player.Frame advances 1/30 s, so this waits at most two seconds for tempCoin to
		// differ from curCoin.
		for (int i = 0; i < 60 && ui.tempCoin == ui.curCoin; i++) Player.Frame();
		// The board is recorded as colour and type per star so that Continue can be checked to
		// restore it exactly.
		string board = string.Join(",", Game.stars.SelectMany(column => column).Select(s => s.color + s.type));
		Click("Exit");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(16, PlayerPrefs.GetInt("coin"));
		Assert.True(Obj("Continue").GetComponent<UIButton>().isEnabled);
		Click("Continue");
		Wait(7);
		Assert.Equal(board, string.Join(",", Game.stars.SelectMany(column => column).Select(s => s.color + s.type)));
	}

	[Fact]
	public void ResultExitsReturnToTheMenuKeepingScoreLevelAndBest() {
		StartNormal();
		Paint((c, r) => 1);
		Tap(0, 0);
		Wait(7);
		Click("WinExit");
		Assert.Equal(0, Application.loadedLevel);
		// 51000 = 100*100*5 + 1000; exiting after the win stores it as both the saved and the best
		// score.
		Assert.Equal(51000, PlayerPrefs.GetInt("saveScore"));
		Assert.Equal(51000, PlayerPrefs.GetInt("bestScore"));
		Click("Continue");
		Wait(7);
		Assert.Equal("关卡2", Text("Level"));
		Assert.Equal("51000", Text("CurScore"));

		Click("Pause");
		Click("Restart");
		Wait(7);
		Paint((c, r) => c == 0 && r < 2 ? 3 : Checker(c, r));
		Tap(0, 0);
		Wait(12);
		Click("LoseMenu");
		Assert.Equal(0, Application.loadedLevel);
		// Losing and returning to the menu resets level to 1 and loadLevel to 0, but the best
		// score stays.
		Assert.Equal(1, PlayerPrefs.GetInt("level"));
		Assert.Equal(0, PlayerPrefs.GetInt("loadLevel"));
		Assert.Equal(51000, PlayerPrefs.GetInt("bestScore"));
	}

	[Fact]
	public void HeartsComeBackOverTimeAndPayForTimedRounds() {
		// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds; the last free heart is
		// set 700 s in the past.
		long now = DateTime.Now.Ticks / 10000000;
		PlayerPrefs.SetInt("isActive", 1);
		PlayerPrefs.SetString("isFirstTime", "false");
		PlayerPrefs.SetInt("heart", 20);
		PlayerPrefs.SetString("lastFreeHeart", (now - 700).ToString());
		PlayerPrefs.SetInt("lastTime", 120);
		Player.Start(null);
		Assert.Equal("22", Text("HeartCount"));
		Assert.Equal("00:20", Text("HeartTime"));
		Wait(1);
		Assert.Equal("00:19", Text("HeartTime"));
		Click("TimeMode");
		Wait(1);
		// The timed round costs five hearts, 22 to 17, and the countdown carries on across the
		// scene change.
		Assert.Equal(17, PlayerPrefs.GetInt("heart"));
		Assert.Equal("17", Text("HeartCount"));
		Assert.Matches("^00:(19|18)$", Text("HeartTime"));
		Wait(20);
		// The countdown stood at 19 or 18 s, so after 20 s one more heart has come back.
		Assert.Equal("18", Text("HeartCount"));

		PlayerPrefs.SetInt("heart", 3);
		Click("Pause");
		Wait(0.5f);
		Click("Exit");
		Wait(20);
		// One heart returns while waiting on the menu, but 4 is fewer than the five a round took
		// above, so the buy panel opens and no scene loads.
		Assert.Equal("4", Text("HeartCount"));
		Click("TimeMode");
		Wait(1);
		Assert.True(IsOpen("BuyHeartPanel"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ShopsAskForPaymentAndGrantOnlyWhatIsPaid() {
		Player.Start(null);
		Click("Shop");
		Assert.Equal("30", Text("ShopHeart"));
		Assert.Equal("0", Text("ShopCoin"));
		Click("Item01");
		// With no payment completed, the shop records the pay call and grants nothing.
		Assert.Equal("Pay 1 PAY_CODE_01", AndroidJavaObject.calls.Last());
		Assert.Equal(0, PlayerPrefs.GetInt("coin"));

		AndroidJavaObject.CompletePaymentsTo("ShopManager");
		Click("Item01");
		Click("Item05");
		Click("Item07");
		Click("Item08");
		// Once payments complete to ShopManager, the four purchases give 2500 coins, rate 2, 60
		// hearts and isActive 1, which hides item 10 and the menu's gift.
		Assert.Equal(2500, PlayerPrefs.GetInt("coin"));
		Assert.Equal(2, PlayerPrefs.GetInt("rate"));
		Assert.Equal(60, PlayerPrefs.GetInt("heart"));
		Assert.Equal(1, PlayerPrefs.GetInt("isActive"));
		Assert.False(Script<ShopManager>().item10.activeSelf);
		Click("ShopClose");
		Assert.False(Obj("Gift").activeSelf);

		AndroidJavaObject.CompletePaymentsTo(null);
		PlayerPrefs.SetString("isFirstTime", "false");
		Click("NewGame");
		Wait(7);
		Click("Shop");
		Click("Item02");
		// The game scene's shop uses a different pay code, and its coin label stays at 2500 until
		// payments complete to GoodsManager; item 2 then adds 1100.
		Assert.Equal("Pay 2 5018207", AndroidJavaObject.calls.Last());
		Assert.Equal("2500", Text("ShopCoin"));
		AndroidJavaObject.CompletePaymentsTo("GoodsManager");
		Click("Item02");
		Assert.Equal("3600", Text("ShopCoin"));
		Click("ShopClose");

		Paint((c, r) => c == 0 && r < 2 ? 3 : Checker(c, r));
		Tap(0, 0);
		Wait(12);
		Click("Item09");
		Assert.Equal("Pay 9 5018213", AndroidJavaObject.calls.Last());
		Wait(6);
		// Paying for item 9 after the loss revives the round: the panel is closed, the score reads
		// 1000 and the board holds 100 stars.
		Assert.False(IsOpen("LosePanel"));
		Assert.Equal("1000", Text("CurScore"));
		Assert.Equal(100, StarCount);
	}

	[Fact]
	public void HelpHistoryAndAboutUsOpenSwitchTabsAndClose() {
		Player.Start(null);
		Click("Help");
		Wait(0.5f);
		Assert.True(IsOpen("HelpPanel"));
		Click("Item");
		Assert.True(Obj("ItemPage").activeSelf);
		Assert.False(Obj("RulePage").activeSelf);
		Click("HelpClose");
		Wait(0.5f);
		Assert.False(IsOpen("HelpPanel"));
		Assert.False(Obj("BgMask").activeSelf);

		Click("History");
		Wait(0.5f);
		Assert.True(Obj("NormalPage").activeSelf);
		Assert.All(Enumerable.Range(0, 10), i => Assert.Equal("0关", Text("Level" + i)));
		Click("Time");
		Assert.False(Obj("NormalPage").activeSelf);
		Assert.All(Enumerable.Range(0, 10), i => Assert.Equal("0分", Text("TimeScore" + i)));
		Click("HistoryClose");
		Wait(0.5f);
		Assert.False(IsOpen("HistoryPanel"));

		Click("AboutUs");
		Wait(0.5f);
		Assert.True(IsOpen("AboutUsPanel"));
		Click("AboutUsClose");
		Wait(0.5f);
		Assert.False(IsOpen("AboutUsPanel"));
	}

	[Fact]
	public void ExitPopupClosesOrQuitsStoringTheQuitTime() {
		Player.Start(null);
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		Click("MoreGame");
		Console.SetOut(console);
		Assert.Contains("open http://www.play.cn/", output.ToString());

		Commands.Key(KeyCode.Escape);
		Wait(0.5f);
		Assert.True(IsOpen("ExitPanel"));
		Click("ExitNo");
		Wait(0.5f);
		Assert.False(IsOpen("ExitPanel"));
		// Setting lastFreeHeart to "0" first makes the check below show that quitting stored the
		// current time, in whole seconds, within 5 s.
		PlayerPrefs.SetString("lastFreeHeart", "0");
		Commands.Key(KeyCode.Home);
		Wait(0.5f);
		Click("ExitYes");
		// Application.Quit stops the player, so later waits run no frames.
		Assert.False(Player.running);
		Assert.True(Math.Abs(DateTime.Now.Ticks / 10000000 - long.Parse(PlayerPrefs.GetString("lastFreeHeart"))) < 5);
	}

	[Fact]
	public void MusicCarriesAcrossScenesAndEffectsAreRemovedAfterTheirClip() {
		PlayerPrefs.SetString("music", "false");
		Player.Start(null);
		Wait(0.1f);
		AudioSource music = Player.Objects.Select(o => o.GetComponent<AudioSource>()).Single(a => a != null);
		Assert.True(music.loop && music.mute && music.isPlaying);
		Assert.Equal("Bg", music.clip.name);

		Click("Help");
		// The click adds two sound objects beside the music; half a second later only the music is
		// left.
		Assert.Equal(3, Player.Objects.Count(o => o.GetComponent<AudioSource>() != null));
		Wait(0.5f);
		Assert.Equal(1, Player.Objects.Count(o => o.GetComponent<AudioSource>() != null));

		Click("NewGame");
		Wait(1);
		Assert.Same(music, Player.Objects.Select(o => o.GetComponent<AudioSource>()).Single(a => a != null && a.loop));

		Obj("GameAudioManager").SendMessage("CheckMusic");
		Assert.Equal("true", PlayerPrefs.GetString("sound"));
		Assert.False(music.mute);
		// With the device's sound off, CheckMusic turns both settings off and mutes the music,
		// where before sound read "true" and the music played.
		AndroidJavaObject.deviceSoundOn = false;
		Obj("GameAudioManager").SendMessage("CheckMusic");
		Assert.Equal("false", PlayerPrefs.GetString("music"));
		Assert.Equal("false", PlayerPrefs.GetString("sound"));
		Assert.True(music.mute);
	}

	[Fact]
	public void EngineSidePartsFrameTheBoardScaleTheBackgroundAndRemoveEffects() {
		Screen.width = 320;
		Screen.height = 480;
		// Screen sizes are static fields that Player.Start leaves alone, so finally restores
		// 640x960 for later tests even if starting throws.
		try {
			StartNormal();
		} finally {
			Screen.width = 640;
			Screen.height = 960;
		}
		// A 320x480 screen is half of 640x960, giving a background scale of 0.5 in x and y.
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), Obj("Background").transform.localScale);

		Camera board = Obj("BoardCamera").GetComponent<Camera>();
		Wait(0.1f);
		// The board viewport keeps 15 px on each side of 640 (15 + 610 + 15), starts 150 px up and
		// is 660 px tall.
		Assert.Equal(15 / 640f, board.rect.x, 4);
		Assert.Equal(150 / 960f, board.rect.y, 4);
		Assert.Equal(610 / 640f, board.rect.width, 4);
		Assert.Equal(660 / 960f, board.rect.height, 4);
		Assert.Equal(660 / 960f, board.orthographicSize, 4);

		Paint((c, r) => c == 0 && r < 2 ? 3 : Checker(c, r));
		Tap(0, 0);
		Wait(0.3f);
		GameObject[] effects = Player.Objects.Where(o => o.GetComponent<StarParticle>() != null).ToArray();
		Assert.Equal(2, effects.Length);
		Assert.Equal(3000, effects[0].GetComponent<Renderer>().sharedMaterial.renderQueue);
		Wait(1);
		// A second later both effects are destroyed, so each converts to false.
		Assert.All(effects, e => Assert.False(e));
	}
}
