// The commands of the start, one a line: click, tap, key, wait, show and quit. Each runs one frame
// after it; wait runs frames until its game time has passed.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example {

	public static class Commands {
		/// <summary>Runs one command line; returns what it prints, or null.</summary>
		public static string Run(string line) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return null;
			switch (words[0]) {
			case "click":
				return Click(words[1]);
			case "tap":
				return Tap(int.Parse(words[1]), int.Parse(words[2]));
			case "key":
				Key(Enum.Parse<KeyCode>(words[1]));
				return null;
			case "wait":
				Player.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				return null;
			case "show":
				string screen = Show();
				Player.Frame();
				return screen;
			case "quit":
				Application.Quit();
				return null;
			}
			return "unknown command: " + words[0];
		}

		/// <summary>Neither the object nor a parent is at scale zero, as a closed popup is.</summary>
		static bool Visible(GameObject go) {
			if (!go.activeInHierarchy) return false;
			for (Transform t = go.transform; t != null; t = t.parent) {
				if (t.localScale == Vector3.zero) return false;
			}
			return true;
		}

		/// <summary>Clicks the first visible object of that name; refused where there is none or its button is disabled.</summary>
		public static string Click(string name) {
			GameObject go = Player.Objects.FirstOrDefault(o => o.name == name && Visible(o));
			if (go == null) return "no " + name + " on the screen";
			UIButton button = go.GetComponent<UIButton>();
			if (button != null && !button.isEnabled) return name + " is disabled";
			go.SendMessage("OnClick");
			Player.Frame();
			return null;
		}

		/// <summary>Clicks the star in board column c (0 at the left) and row r (0 at the bottom); refused while a mask is up.</summary>
		public static string Tap(int c, int r) {
			GameManager game = GameManager.instance;
			if (game == null || game.stars == null || c >= game.stars.Count || r >= game.stars[c].Count) return "no star at " + c + " " + r;
			if (EffectManager.instance.mask.enabled || new[] { "BgMask", "ItemMask", "TutorialMask" }.Any(m => GameObject.Find(m) != null)) return "a mask is up";
			game.stars[c][r].gameObject.SendMessage("OnClick");
			Player.Frame();
			return null;
		}

		/// <summary>Holds the key for one frame.</summary>
		public static void Key(KeyCode key) {
			Player.HoldKey(key);
			Player.Frame();
		}

		/// <summary>The scene, each visible label and button, and in the game the board from row 9 down.</summary>
		public static string Show() {
			var screen = new StringBuilder("scene " + Application.loadedLevel + "\n");
			foreach (GameObject go in Player.Objects.Where(Visible)) {
				UILabel label = go.GetComponent<UILabel>();
				if (label != null) screen.AppendLine(go.name + "=" + label.text);
				UISlider slider = go.GetComponent<UISlider>();
				if (slider != null) screen.AppendLine(go.name + "=" + slider.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
				UIButton button = go.GetComponent<UIButton>();
				UISprite sprite = go.GetComponent<UISprite>();
				if (button != null) screen.AppendLine("[" + go.name + "]" + (button.isEnabled ? "" : " disabled") + (sprite != null && sprite.spriteName != null ? " " + sprite.spriteName : ""));
			}
			GameManager game = GameManager.instance;
			if (Application.loadedLevel == 1 && game != null && game.stars != null) {
				for (int r = 9; r >= 0; r--) {
					screen.AppendLine(string.Join(" ", game.stars.Select(column => r < column.Count ? column[r].color + column[r].type.Substring(0, 1) : "..")));
				}
			}
			return screen.ToString();
		}
	}
}
