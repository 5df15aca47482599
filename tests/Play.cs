// Helpers for the tests: each starts the player on the example's scenes with cleared PlayerPrefs
// and drives it with the example's commands.
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable {
	protected Play() {
		PlayerPrefs.DeleteAll();
		AndroidJavaObject.CompletePaymentsTo(null);
		AndroidJavaObject.calls.Clear();
		AndroidJavaObject.deviceSoundOn = true;
		Scenes.Register();
	}

	public void Dispose() {
		Assert.Empty(Player.errors);
	}

	protected static GameManager Game {
		get { return GameManager.instance; }
	}

	protected static int StarCount {
		get { return Game.stars.Sum(column => column.Count); }
	}

	protected static void Click(string name) {
		Assert.Null(Commands.Click(name));
	}

	protected static void Tap(int c, int r) {
		Assert.Null(Commands.Tap(c, r));
	}

	protected static void Wait(float seconds) {
		Player.Wait(seconds);
	}

	/// <summary>The first live object of that name, active or not.</summary>
	protected static GameObject Obj(string name) {
		return Player.Objects.First(o => o.name == name);
	}

	protected static T Script<T>() where T : Component {
		return Obj(typeof(T).Name).GetComponent<T>();
	}

	protected static string Text(string name) {
		return Obj(name).GetComponent<UILabel>().text;
	}

	protected static bool IsOpen(string popup) {
		return Obj(popup).transform.localScale == Vector3.one;
	}

	/// <summary>Starts a normal round after the tutorial, with the board in place.</summary>
	protected static void StartNormal() {
		PlayerPrefs.SetString("isFirstTime", "false");
		Player.Start(null);
		Click("NewGame");
		Wait(7);
	}

	/// <summary>Gives every star a colour from its column and row, all of them normal.</summary>
	protected static void Paint(Func<int, int, int> color) {
		for (int c = 0; c < Game.stars.Count; c++) {
			for (int r = 0; r < Game.stars[c].Count; r++) {
				Game.stars[c][r].color = color(c, r);
				Game.stars[c][r].type = "normal";
			}
		}
	}

	/// <summary>Colours 1 and 2 in a checkerboard: no group anywhere.</summary>
	protected static int Checker(int c, int r) {
		return (c + r) % 2 + 1;
	}
}
