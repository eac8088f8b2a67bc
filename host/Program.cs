// The start: does Unity's part for the game's scripts (see README.md).
// dotnet run --project host [--frames N] [--console]; typed lines on standard input are the player's hands:
// key <KeyCode> [<KeyCode> ...] | click or point <object path>[#n], <shown text> or <shown link> | type <object path> <text> | console <command line> | frames N | screen | quit
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
	static int s_Reported;
	static HashSet<string> s_Shown = new HashSet<string>();

	public static int Main(string[] args)
	{
		int frames = 600;
		bool console = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
			else if (args[i] == "--console") console = true;
		}

		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => System.Console.WriteLine("[scene] " + scene.name + " loaded");
		GameHost.Boot(console);
		Frames(0);

		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			int space = line.IndexOf(' ');
			string word = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			System.Console.WriteLine("> " + line);
			switch (word)
			{
				case "quit":
					return 0;
				case "frames":
					Frames(int.Parse(rest));
					break;
				case "key":
					// Several keys are pressed together in one frame ("key Mouse1 E": the right mouse button with E).
					var keys = new List<KeyCode>();
					foreach (var name in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
					{
						KeyCode key;
						if (Enum.TryParse(name, true, out key)) keys.Add(key);
						else { System.Console.WriteLine("no such key: " + name); keys = null; break; }
					}
					if (keys == null) break;
					foreach (var key in keys) Input.PressKey(key);
					Frames(1);
					break;
				case "click":
				case "point":
					if (!GameHost.ClickLink(rest, word == "click") && !GameHost.Click(rest, word == "click")) System.Console.WriteLine("no active object at " + rest);
					Frames(1);
					break;
				case "type":
					// type <object path> <text>: the text typed into the input field at that path.
					int gap = rest.IndexOf(' ');
					var field = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_InputField>().FirstOrDefault(f => GameHost.PathOf(f.transform) == (gap < 0 ? rest : rest.Substring(0, gap)));
					if (field == null) System.Console.WriteLine("no input field at " + rest);
					else field.text = gap < 0 ? "" : rest.Substring(gap + 1);
					Frames(1);
					break;
				case "console":
					string answer = null;
					try { answer = GameHost.Console(rest); }
					catch (Exception e) { System.Console.WriteLine("console: " + e); break; }
					System.Console.WriteLine(answer ?? "the developer console is not available (start with --console)");
					Frames(1);
					break;
				case "screen":
					foreach (var text in GameHost.ScreenTexts()) System.Console.WriteLine("  " + text);
					foreach (var text in GameHost.Status()) System.Console.WriteLine("  " + text);
					break;
				default:
					System.Console.WriteLine("lines: key <KeyCode> [<KeyCode> ...] | click or point <object path>[#n], <shown text> or <shown link> | type <object path> <text> | console <command line> | frames N | screen | quit");
					break;
			}
		}
		// No (more) typed lines: run on to the frame limit.
		Frames(frames - Time.frameCount);
		return 0;
	}

	// Runs frames; shows texts that come on the screen and the exceptions the game code throws.
	static void Frames(int count)
	{
		for (int i = 0; i <= count; i++)
		{
			if (i > 0) PlayerLoop.RunFrame();
			var now = new HashSet<string>(GameHost.ScreenTexts());
			foreach (var text in now) if (!s_Shown.Contains(text)) System.Console.WriteLine("[screen] " + text);
			s_Shown = now;
			for (; s_Reported < PlayerLoop.Exceptions.Count; s_Reported++)
				System.Console.WriteLine("[exception] " + PlayerLoop.Exceptions[s_Reported].GetType().Name + ": " + PlayerLoop.Exceptions[s_Reported].Message);
		}
	}
}
