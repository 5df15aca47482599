// The start: builds the two scenes, loads the menu and plays commands typed on standard input.
using System;
using UnityEngine;

namespace Example {

	public static class Program {
		public static void Main(string[] args) {
			Scenes.Register();
			Player.Start(args.Length > 0 ? args[0] : "prefs.txt");
			string line;
			while (Player.running && (line = Console.ReadLine()) != null) {
				string reply = Commands.Run(line);
				if (reply != null) Console.WriteLine(reply.TrimEnd());
			}
			if (Player.running) Application.Quit();
		}
	}
}
