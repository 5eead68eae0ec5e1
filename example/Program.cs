using System;
using System.Globalization;
using UnityEngine;

//plays the Unity player's part: opens the loading scene, then runs the touch script from standard input
public static class Program {

	public static void Main(string[] args) {
		int seedAt = Array.IndexOf(args, "--seed");
		if (seedAt >= 0) {
			UnityEngine.Random.InitState(int.Parse(args[seedAt + 1]));
		}
		GameScene.register();
		EngineLoop.LoadScene(0);
		bool paused = false;
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) {
				continue;
			}
			float seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0;
			if (words[0] == "pause" || words[0] == "resume") {
				paused = words[0] == "pause";
				EngineLoop.SendPause(paused);
			} else if (paused) {
				//a paused application gets no frames and no touches
			} else if (words[0] == "wait") {
				Frames.run(seconds);
			} else if (words[0] == "left" || words[0] == "right") {
				Frames.touch(words[0] == "left", seconds);
			} else {
				Console.Error.WriteLine("unknown command: " + line);
			}
		}
	}
}
