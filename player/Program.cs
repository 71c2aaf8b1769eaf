using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The host's part: builds the scenes, runs the frame loop, hands each input line to the scripts and
// prints what the screen shows after it.
public static class Program
{
	const float FrameTime = 1f / 60f;

	static bool quit;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Start(Environment.GetEnvironmentVariable("BB_DATA"));
		Console.WriteLine(Host.ScreenText());
		string line;
		while (!quit && !Host.QuitRequested && (line = input.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Console.WriteLine(Run(line));
		}
		Host.ApplicationQuit();
		return 0;
	}

	// Starts the program as the engine would: the first scene is built and its scripts wake. The data
	// folder (persistentDataPath) is kept between runs when given.
	public static void Start(string dataPath)
	{
		Host.Reset();
		Host.LogToStderr = Environment.GetEnvironmentVariable("BB_LOG") != null;
		if (!string.IsNullOrEmpty(dataPath)) Host.PersistentDataPath = dataPath;
		quit = false;
		BBGameController.initialised = false; // as in a new process
		BBGameController.LoadedBooks.Clear();
		MercuryMouseActions.outcome = null;
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		// The user waits out the loading screen (the offline check alone takes 15 s).
		for (int frame = 0; frame < 60 / FrameTime && !(BBGameController.initialised && !SceneLoader.IsRunning()); frame++)
			Host.Step(1, FrameTime);
		Settle(1f);
	}

	// One input line: click NAME | key KEY[+KEY] | type NAME TEXT (or a slider's NAME VALUE) | text CHARS | drag X1 Y1 X2 Y2 |
	// scroll AMOUNT | wait SECONDS | screen | quit.
	// Returns what the screen shows after it.
	public static string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		string note = string.Empty;
		switch (parts[0])
		{
			case "click":
				if (!Host.Click(rest)) note = "nothing to click: " + rest + "\n";
				break;
			case "key":
				// Keys joined by + go down together, as T+F1 for the console.
				foreach (string key in rest.Split('+'))
					Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key.Trim(), true));
				break;
			case "type":
				string[] named = rest.Split(new[] { ' ' }, 2);
				if (!Host.Type(named[0], named.Length > 1 ? named[1] : string.Empty) && !MenuScreens.Slide(rest)) note = "no field to type in: " + named[0] + "\n";
				break;
			case "text":
				Host.TypeString(rest);
				break;
			case "drag":
				// Screen pixels, origin bottom-left; the mouse moves over 20 frames.
				float[] p = Array.ConvertAll(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), v => float.Parse(v, CultureInfo.InvariantCulture));
				Host.Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), 20);
				break;
			case "scroll":
				Host.Scroll(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "wait":
				Settle(float.Parse(rest, CultureInfo.InvariantCulture));
				return Host.ScreenText();
			case "screen":
				return Host.ScreenText();
			case "quit":
				quit = true;
				return "bye";
			default:
				return "unknown input: " + parts[0];
		}
		Settle(2f);
		return note + Host.ScreenText();
	}

	public static void Settle(float seconds)
	{
		Host.Step(Mathf.CeilToInt(seconds / FrameTime), FrameTime);
	}
}
