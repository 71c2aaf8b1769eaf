using System;
using System.IO;
using UnityEngine;

// The host's part: builds the scenes, runs the frame loop, hands each input line to the scripts and
// prints what the screen shows after it.
public static class Program
{
	const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Start(Environment.GetEnvironmentVariable("BB_DATA"));
		Console.WriteLine(UI.ScreenText());
		string line;
		while (!Host.QuitRequested && (line = input.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Console.WriteLine(Run(line));
		}
		Host.ApplicationQuit();
		return 0;
	}

	// Starts the program as the engine would: the first scene is built and its scripts wake.
	public static void Start(string dataPath)
	{
		Host.Reset();
		Host.LogToStderr = Environment.GetEnvironmentVariable("BB_LOG") != null;
		if (!string.IsNullOrEmpty(dataPath)) Host.PersistentDataPath = dataPath;
		Scenes.Register();
		SceneManagementLoad(0);
		Settle(10f);
	}

	static void SceneManagementLoad(int index)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(index);
		Host.Step(1, FrameTime);
	}

	// One input line: click NAME | key KEYCODE[+KEYCODE] | type NAME TEXT | text CHARS | wait SECONDS | screen | quit
	public static string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1] : string.Empty;
		switch (parts[0])
		{
			case "click": UI.Click(rest); break;
			case "key":
				// Keys joined by + go down together, as T+F1 for the console.
				foreach (string key in rest.Split('+'))
					Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key.Trim(), true));
				break;
			case "type":
				string[] named = rest.Split(new[] { ' ' }, 2);
				UI.Type(named[0], named.Length > 1 ? named[1] : string.Empty);
				break;
			case "text": Host.TypeString(rest + "\n"); break;
			case "wait": Settle(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return UI.ScreenText();
			case "screen": return UI.ScreenText();
			case "quit": Host.ApplicationQuit(); return "bye";
			default: return "unknown input: " + parts[0];
		}
		Settle(2f);
		return UI.ScreenText();
	}

	public static void Settle(float seconds)
	{
		Host.Step(Mathf.CeilToInt(seconds / FrameTime), FrameTime);
	}
}
