// The rules that the jobs rest on: group search, star making, targets, refills, item areas,
// praise and bonus, history, saves, hearts and special stars.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact starts from the Play constructor's state: PlayerPrefs cleared, payments reset and
/// scenes registered. The inherited Dispose then fails the fact if the player logged any error.
/// </summary>
public class RuleTests : Play {
	/// <summary>
	/// Concatenates each star's colour, type and row. Two columns therefore compare equal only if
	/// every star keeps all three, in order; a normal colour-3 star at row 8 gives "3normal8".
	/// </summary>
	static string Colours(int column) {
		return string.Concat(Game.stars[column].Select(s => s.color + s.type + s.row));
	}

	/// <summary>Clears the top two stars of column 0, then the whole of the given column with a vertical star, leaving a group in play.</summary>
	static void ShortenColumnZeroAndRemove(int column) {
		// Colour 3 fills rows 8–9 of column 0 and colour 4 fills rows 0–1 of column 9. Checker
		// only uses colours 1 and 2, so these two pairs are the only groups on the board.
		Paint((c, r) => c == 0 && r >= 8 ? 3 : c == 9 && r < 2 ? 4 : Checker(c, r));
		Game.stars[column][0].color = 3;
		Game.stars[column][0].type = "vertical";
		// Clears the colour-3 pair, leaving column 0 eight tall. The later removal then takes ten
		// more, for 88 stars in all.
		Tap(0, 9);
		Wait(2);
		Tap(column, 0);
		Wait(2);
	}

	[Fact]
	public void GroupSearchSkipsALoneStarAndFollowsEdgesAndShortColumns() {
		StartNormal();
		// Column 1 rows 5–9 form a five-star colour-3 group. Column 9's top two form a colour-4
		// pair.
		Paint((c, r) => c == 1 && r >= 5 ? 3 : c == 9 && r >= 8 ? 4 : Checker(c, r));
		// A lone checker star has no same-coloured neighbour, so tapping it must leave all 100.
		Tap(4, 4);
		Wait(1);
		Assert.Equal(100, StarCount);
		Tap(1, 9);
		Wait(2);
		Assert.Equal(5, Game.stars[1].Count);

		// Column 1 is now only five tall and has no row 7. The colour-4 star at column 2 row 7
		// therefore must not join the pair in column 0.
		Paint((c, r) => (c == 0 && (r == 6 || r == 7)) || (c == 2 && r == 7) || (c == 9 && r >= 8) ? 4 : c >= 5 && r == 0 ? 5 : Checker(c, r));
		Tap(0, 7);
		Wait(2);
		Assert.Equal(8, Game.stars[0].Count);
		Assert.Equal(4, Game.stars[2][7].color);
		Tap(9, 9);
		Wait(2);
		Assert.Equal(8, Game.stars[9].Count);
		// 100 minus 5, 2 and 2 leaves 91.
		Assert.Equal(91, StarCount);
	}

	[Fact]
	public void RandomCubeCapsSpecialStarsAndKeepsTimeStarsToTheTimedMode() {
		StartNormal();
		foreach (string mode in new[] { "time", "normal" }) {
			PlayerPrefs.SetString("mode", mode);
			Game.InitCubes();
			// Board stars are written in the same "cube_type_colour" form as RandomCube's output.
			// The board and the 3000 draws can then be counted together.
			List<string> made = Game.stars.SelectMany(column => column).Select(s => "cube_" + s.type + "_" + s.color).ToList();
			made.AddRange(Enumerable.Range(0, 3000).Select(i => Game.RandomCube()));
			Assert.All(made, cube => Assert.Matches("^cube_(normal|coin|diamond|time)_[1-5]$", cube));
			Assert.Equal(5, made.Count(cube => cube.Contains("coin")));
			Assert.Equal(5, made.Count(cube => cube.Contains("diamond")));
			// Time cubes are expected to appear only in the timed mode. In both modes there must
			// be exactly five coins and five diamonds across everything made.
			Assert.Equal(mode == "time" ? 5 : 0, made.Count(cube => cube.Contains("time")));
		}
	}

	[Fact]
	public void TargetScoreGrowsWithTheLevel() {
		StartNormal();
		MainGameUIManager ui = Script<MainGameUIManager>();
		// The targets rise by 2000 for levels 1 to 3, then by 3000 from level 4.
		int[] targets = { 1000, 3000, 5000, 8000, 11000, 14000 };
		for (int level = 1; level <= targets.Length; level++) {
			PlayerPrefs.SetInt("level", level);
			ui.InitUI();
			Assert.Equal(targets[level - 1].ToString(), ui.targetScore.text);
			Assert.Equal("关卡" + level, ui.level.text);
		}
	}

	[Fact]
	public void TimedRefillFindsEveryEmptySlotAndFillsItInOrder() {
		StartNormal();
		ShortenColumnZeroAndRemove(3);
		LevelManager levels = Script<LevelManager>();
		levels.FindRemoveList();
		// Slot ids are column times ten plus row. 8 and 9 are column 0's missing tops, and 90–99
		// is a whole empty column at index 9.
		Assert.Equal(new[] { 8, 9 }.Concat(Enumerable.Range(90, 10)), levels.removeStarsId);

		levels.RefreshRemoveStar();
		Assert.Equal(10, Game.stars_column.Count);
		Assert.All(Game.stars, column => Assert.Equal(10, column.Count));
		// The twelve new stars are numbered on from 88, after the 88 kept. Their rows follow the
		// slot order instead.
		Assert.Equal(Enumerable.Range(88, 12), levels.removeStars.Select(s => s.id));
		Assert.Equal(new[] { 8, 9 }.Concat(Enumerable.Range(0, 10)), levels.removeStars.Select(s => s.row));
		Assert.Same(levels.removeStars[2], Game.stars[9][0]);
		Assert.Equal(9, levels.removeStars[2].column);
	}

	[Fact]
	public void BoomAndDeriveAreasStopAtCornersAndShortColumns() {
		// The four item uses below must bring the coins from 1000 down to 900.
		PlayerPrefs.SetInt("coin", 1000);
		StartNormal();
		Paint(Checker);
		Click("Item2");
		// A corner tap keeps only columns 0–1 and rows 0–1 of the area, removing 4.
		Tap(0, 0);
		Wait(3);
		Assert.Equal(96, StarCount);
		Click("Item2");
		// Around (2,8), column 1 is now eight tall and loses only row 7. Columns 2 and 3 lose rows
		// 7–9, so 1 + 3 + 3 = 7 go, giving 89.
		Tap(2, 8);
		Wait(3);
		Assert.Equal(89, StarCount);
		Assert.Equal(new[] { 8, 7, 7, 7, 10 }, Game.stars.Take(5).Select(column => column.Count));

		Paint((c, r) => c == 9 && r == 0 ? 3 : Checker(c, r));
		Click("Item3");
		Tap(9, 0);
		Wait(2);
		Assert.Equal(5, Game.stars.Sum(column => column.Count(s => s.color == 3)));
		Paint((c, r) => c == 4 && r == 7 ? 3 : Checker(c, r));
		Click("Item3");
		// Column 3 was left seven tall, so the area around (4,7) meets a short column on its left.
		Tap(4, 7);
		Wait(2);
		Assert.Equal(7, Game.stars.Sum(column => column.Count(s => s.color == 3)));
		Assert.Equal(900, PlayerPrefs.GetInt("coin"));
	}

	[Fact]
	public void PraiseFollowsTheClearedCountAndTheBonusTheStarsLeft() {
		StartNormal();
		EffectManager effects = Script<EffectManager>();
		// Pairs of cleared count and praise index. A count of 1 maps to 8, the same as 23, and
		// fireworks are expected only from 11 stars up.
		int[,] praise = { { 2, 0 }, { 4, 1 }, { 5, 2 }, { 8, 3 }, { 10, 4 }, { 11, 5 }, { 18, 6 }, { 19, 7 }, { 22, 7 }, { 23, 8 }, { 1, 8 } };
		for (int i = 0; i < praise.GetLength(0); i++) {
			int fireworks = Player.Objects.Count(o => o.name == "Fireworks(Clone)");
			// The list holds that many null entries, since only the count varies across the table.
			effects.StartCoroutine(effects.ClearLabelAnimation(new List<Star>(new Star[praise[i, 0]])));
			// Earlier rounds leave their labels alive, so the newest clone is the one read.
			Assert.Equal("praise_" + praise[i, 1], Player.Objects.Last(o => o.name == "ClearLabel(Clone)").GetComponent<UISprite>().spriteName);
			Assert.Equal(praise[i, 0] >= 11 ? fireworks + 1 : fireworks, Player.Objects.Count(o => o.name == "Fireworks(Clone)"));
		}

		UISprite clear = effects.clear.GetComponent<UISprite>();
		// Pairs of stars left and sprite index. Zero gives 12, and then each two more stars lower
		// the index by one.
		int[,] bonus = { { 0, 12 }, { 1, 11 }, { 2, 11 }, { 3, 10 }, { 4, 10 }, { 5, 9 }, { 6, 9 } };
		for (int i = 0; i < bonus.GetLength(0); i++) {
			effects.StartCoroutine(effects.BonusAnimation(bonus[i, 0]));
			Wait(0.3f);
			Assert.Equal("praise_" + bonus[i, 1], clear.spriteName);
			Assert.Equal("剩余" + bonus[i, 0] + "个", effects.bonusLabel.GetComponentsInChildren<UILabel>()[1].text);
			Assert.Equal(1000, effects.curBonus);
		}
	}

	[Fact]
	public void HistoryInsertsAScoreBeforeTheFirstItReachesAndKeepsTen() {
		StartNormal();
		PlayerPrefs.SetInt("level", 7);
		PlayerPrefsX.SetIntArray("normalHistoryScore", new[] { 100, 80, 60, 40, 20, 10, 9, 8, 7, 6 });
		PlayerPrefsX.SetIntArray("normalHistoryLevel", new[] { 9, 8, 6, 5, 4, 3, 3, 2, 2, 1 });
		PlayerPrefsX.SetIntArray("timeHistoryScore", new[] { 50, 30, 10, 0, 0, 0, 0, 0, 0, 0 });
		UILabel score = Script<MainGameUIManager>().curScore;
		score.text = "60";
		Game.CheckNormalModeScore();
		Game.CheckTimeModeScore();
		// Level 7 with score 60 goes in at index 2, ahead of the old 60. That shifts the rest and
		// drops the old last entries, 6 and level 1.
		Assert.Equal(new[] { 100, 80, 60, 60, 40, 20, 10, 9, 8, 7 }, PlayerPrefsX.GetIntArray("normalHistoryScore"));
		Assert.Equal(new[] { 9, 8, 7, 6, 5, 4, 3, 3, 2, 2 }, PlayerPrefsX.GetIntArray("normalHistoryLevel"));
		Assert.Equal(new[] { 60, 50, 30, 10, 0, 0, 0, 0, 0, 0 }, PlayerPrefsX.GetIntArray("timeHistoryScore"));

		score.text = "5";
		Game.CheckNormalModeScore();
		// A score of 5 reaches no entry, so the normal history stays unchanged.
		Assert.Equal(new[] { 100, 80, 60, 60, 40, 20, 10, 9, 8, 7 }, PlayerPrefsX.GetIntArray("normalHistoryScore"));
	}

	[Fact]
	public void SavedLevelLoadsBackWithShortAndRemovedColumns() {
		StartNormal();
		ShortenColumnZeroAndRemove(5);
		Game.stars[2][3].type = "coin";
		Game.stars[7][9].type = "diamond";
		// The removal left nine columns, so only columns 0–8 are snapshotted.
		string[] before = Enumerable.Range(0, 9).Select(Colours).ToArray();
		Star first = Game.stars[0][0];

		LevelManager levels = Script<LevelManager>();
		levels.SaveLevel();
		levels.LoadLevel();
		Assert.NotSame(first, Game.stars[0][0]);
		Assert.Equal(before, Enumerable.Range(0, Game.stars.Count).Select(Colours));
		// After loading, ids run 0 to 87 in column order.
		Assert.Equal(Enumerable.Range(0, 88), Game.stars.SelectMany(column => column).Select(s => s.id));
	}

	[Fact]
	public void HeartsRefillByElapsedTimeAndCountDownInMinutes() {
		// Expected values fit a 300-second interval. For example, heart 20 with 650 s elapsed and
		// 20 s left gains one heart at 20 s. The remaining 630 s give two more plus 30 s, so 23
		// hearts and 270 s left.
		var cases = new[] {
			(heart: 10, elapsed: 6000, lastTime: 200, heartAfter: 30, lastTimeAfter: 300),
			(heart: 10, elapsed: -50, lastTime: 200, heartAfter: 30, lastTimeAfter: 300),
			(heart: 28, elapsed: 450, lastTime: 100, heartAfter: 30, lastTimeAfter: 300),
			(heart: 20, elapsed: 700, lastTime: 120, heartAfter: 22, lastTimeAfter: 20),
			(heart: 20, elapsed: 650, lastTime: 20, heartAfter: 23, lastTimeAfter: 270),
			(heart: 20, elapsed: 620, lastTime: 20, heartAfter: 23, lastTimeAfter: 300)
		};
		void Refill(Action initHeart, UILabel heartCountLabel) {
			foreach (var c in cases) {
				// Ticks are 100 ns each, so dividing by ten million gives whole seconds.
				long now = DateTime.Now.Ticks / 10000000;
				PlayerPrefs.SetInt("heart", c.heart);
				PlayerPrefs.SetString("lastFreeHeart", (now - c.elapsed).ToString());
				PlayerPrefs.SetInt("lastTime", c.lastTime);
				initHeart();
				Assert.Equal(c.heartAfter, PlayerPrefs.GetInt("heart"));
				Assert.Equal(c.lastTimeAfter, PlayerPrefs.GetInt("lastTime"));
				Assert.Equal(c.heartAfter.ToString(), heartCountLabel.text);
				// An immediate second call must add nothing, so the same elapsed time is never
				// counted twice.
				initHeart();
				Assert.Equal(c.heartAfter, PlayerPrefs.GetInt("heart"));
			}
		}
		Player.Start(null);
		HeartCtrl menu = Script<HeartCtrl>();
		Refill(menu.InitHeart, menu.heartCountLabel);
		PlayerPrefs.SetInt("heart", 40);
		PlayerPrefs.SetInt("lastTime", 100);
		menu.InitHeart();
		// In the menu a count above 30 is left alone, but the countdown still resets to 300.
		Assert.Equal(40, PlayerPrefs.GetInt("heart"));
		Assert.Equal(300, PlayerPrefs.GetInt("lastTime"));
		Assert.Equal("05:00", menu.TimeParse(300));
		Assert.Equal("01:05", menu.TimeParse(65));
		Assert.Equal("00:09", menu.TimeParse(9));

		Click("NewGame");
		TimeManager game = Script<TimeManager>();
		Refill(game.InitHeart, game.heartCountLabel);
		PlayerPrefs.SetInt("heart", 40);
		game.InitHeart();
		// The game scene's InitHeart instead cuts 40 down to 30.
		Assert.Equal(30, PlayerPrefs.GetInt("heart"));
		Assert.Equal("00:09", game.TimeParse(9));
	}

	[Fact]
	public void SpecialStarsInAListAddTheirRowColumnOrRandomStars() {
		StartNormal();
		Paint(Checker);
		SpecialStarCtrl special = Script<SpecialStarCtrl>();
		List<Star> plain = new List<Star> { Game.stars[0][0], Game.stars[0][1] };
		Game.isSpecialClear = false;
		// A list without special stars comes back unchanged and does not set the special-clear
		// flag.
		Assert.Equal(plain, special.AddSpecialStarToList(plain));
		Assert.False(Game.isSpecialClear);

		Star horizontal = Game.stars[2][3], vertical = Game.stars[6][7];
		horizontal.type = "horizontal";
		vertical.type = "vertical";
		List<Star> blast = special.AddSpecialStarToList(new List<Star> { horizontal, vertical, Game.stars[0][0] });
		Assert.True(Game.isSpecialClear);
		// Row 3 and column 6 give 10 stars each and share (6,3), plus stars[0][0], so 10 + 10 − 1
		// + 1 = 20. Equal distinct and total counts mean no duplicates.
		Assert.Equal(20, blast.Distinct().Count());
		Assert.Equal(20, blast.Count);
		Assert.All(blast, s => Assert.True(s.row == 3 || s.column == 6 || s == Game.stars[0][0]));

		Star random = Game.stars[8][8];
		random.type = "random";
		List<Star> picked = special.FindRandomStars(random);
		Assert.Equal(6, picked.Distinct().Count());
		Assert.Contains(random, picked);

		// Everything except column 0's bottom four is colour 1. Tapping (5,5) therefore clears 96
		// stars and leaves those four.
		Paint((c, r) => c == 0 && r < 4 ? new[] { 2, 2, 3, 4 }[r] : 1);
		Tap(5, 5);
		Wait(3);
		Assert.Equal(4, StarCount);
		Game.stars[0][3].type = "random";
		Tap(0, 3);
		Wait(2);
		// The random star has no same-coloured neighbour, yet tapping it is expected to empty the
		// board.
		Assert.Equal(0, StarCount);
	}
}
