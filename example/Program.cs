// The start: plays the host's part that Unity plays for the game. It loads the main view, then runs frames and
// feeds input from a script of commands (a file argument, or standard input), one a line. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		// "--data" and "--overlay" each take the next argument; any other argument is taken as the
		// script path, and a later one replaces an earlier one.
		string lData = "save", lOverlay = null, lScript = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") lData = args[++i];
			else if (args[i] == "--overlay") lOverlay = args[++i];
			else lScript = args[i];
		}
		EngineHost.Reset(Path.GetFullPath(lData));
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.OverlayPath = lOverlay == null ? null : Path.GetFullPath(lOverlay);
		EngineHost.LogWriter = Console.Out;

		// A script file is read whole before any command runs; without one, commands come from
		// standard input as they are typed.
		TextReader lInput = lScript == null ? Console.In : new StringReader(File.ReadAllText(lScript));
		bool lLoaded = false;
		string lLine;
		// Input stops once the application has quit, so the commands after a "quit" are not run.
		while ((lLine = lInput.ReadLine()) != null && !EngineHost.HasQuit)
		{
			lLine = lLine.Trim();
			if (lLine.Length == 0 || lLine.StartsWith("#")) continue;
			Console.WriteLine("> " + lLine);
			// Only the first space splits: "click Play Button#2" gives the command "click" and the
			// rest "Play Button#2".
			string[] lArgs = lLine.Split(new[] { ' ' }, 2);
			string lRest = lArgs.Length > 1 ? lArgs[1] : "";
			// The main view loads just before the first command other than platform, server or ad,
			// so those three can set things up before it. For "platform Android" then "frames 10",
			// the platform is set, then Main loads, then the frames run.
			if (!lLoaded && lArgs[0] != "platform" && lArgs[0] != "server" && lArgs[0] != "ad")
			{
				EngineHost.LoadView("Main");
				lLoaded = true;
			}
			// A command that Run rejects ends the program with exit code 1.
			if (!Run(lArgs[0], lRest))
			{
				Console.WriteLine("Unknown command or nothing to act on: " + lLine);
				return 1;
			}
		}
		if (EngineHost.HasQuit) Console.WriteLine("(the application has quit)");
		return 0;
	}

	static bool Run(string command, string rest)
	{
		string[] lWords = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
			case "frames":
				// Without a second word each frame lasts 1/60 s, so "frames 30" runs half a
				// second.
				EngineHost.RunFrames(int.Parse(lWords[0]), lWords.Length > 1 ? Float(lWords[1]) : 1f / 60f);
				return true;
			case "touch":
				// Each word is an "x,y" point, so "touch 10,20 30,40" touches two points.
				EngineHost.Touch(Array.ConvertAll(lWords, Point));
				return true;
			case "swipe":
				Vector2 lCentre = new Vector2(Screen.width / 2, Screen.height / 2);
				// Any rest other than left, right or up swipes down.
				Vector2 lDirection = rest == "left" ? new Vector2(-1, 0) : rest == "right" ? new Vector2(1, 0) : rest == "up" ? new Vector2(0, 1) : new Vector2(0, -1);
				EngineHost.Swipe(lCentre, lCentre + lDirection * (Screen.height * 0.2f), 4);
				return true;
			case "tilt":
				EngineHost.Tilt(Float(rest));
				return true;
			case "press":
			case "release":
				foreach (string k in lWords)
				{
					KeyCode lKey = EngineHost.KeyFromName(k);
					if (lKey == KeyCode.None) return false;
					if (command == "press") EngineHost.PressKey(lKey);
					else EngineHost.ReleaseKey(lKey);
				}
				return true;
			case "tap":
				return EngineHost.Click(rest);
			case "drag":
				return EngineHost.Drag(lWords[0], new Vector2(Float(lWords[1]), Float(lWords[2])));
			case "click":
				int lHash = rest.LastIndexOf('#');
				int lNth;
				// "Name#2" clicks the second match; a '#' at the start or a non-number after it
				// keeps the whole text as the name.
				if (lHash > 0 && int.TryParse(rest.Substring(lHash + 1), out lNth)) return EngineHost.ClickGui(rest.Substring(0, lHash), lNth);
				return EngineHost.ClickGui(rest);
			case "pause":
				EngineHost.Pause();
				return true;
			case "resume":
				EngineHost.Resume();
				return true;
			case "quit":
				EngineHost.Quit();
				return true;
			case "screen":
				Console.Write("--- screen ---\n" + EngineHost.ScreenText() + "--- end of screen ---\n");
				return true;
			case "set":
				// At most four parts, so the last one keeps its spaces.
				string[] lSet = rest.Split(new[] { ' ' }, 4);
				return lSet.Length == 4 && EngineHost.SetField(lSet[0], lSet[1], lSet[2], lSet[3]);
			case "server":
				string[] lServer = rest.Split(new[] { ' ' }, 2);
				EngineHost.SetServerData(lServer[0], lServer.Length > 1 ? lServer[1] : null);
				return true;
			case "ad":
				if (lWords.Length < 2 || (lWords[1] != "interstitial" && lWords[1] != "video")) return false;
				if (lWords.Length > 2 && lWords[2] != "none" && lWords[2] != "skip") return false;
				// The third word may be none or skip, and is "ready" when absent.
				EngineHost.SetAd(lWords[0], lWords[1], lWords.Length > 2 ? lWords[2] : "ready");
				return true;
			case "log":
				Debug.Log(rest);
				return true;
			case "platform":
				RuntimePlatform lPlatform;
				if (!Enum.TryParse(rest, out lPlatform)) return false;
				EngineHost.SetPlatform(lPlatform);
				return true;
		}
		return false;
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any locale.
	/// </summary>
	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static Vector2 Point(string s)
	{
		string[] lXY = s.Split(',');
		return new Vector2(Float(lXY[0]), Float(lXY[1]));
	}
}
