using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as Unity games do, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play {
	[ModuleInitializer]
	internal static void UseFreshDataFolder() {
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
	}

	static UIScene _scene;

	// A new scene as the example builds it, booted and showing the level list; setup runs once the old one is gone.
	public static UIScene NewScene(Action setup = null) {
		if (_scene != null) {
			UnityEngine.Object.Destroy(_scene.gameObject);
		}
		if (setup != null) {
			setup();
		}
		_scene = Scene.Build();
		Engine.Boot();
		_scene.ToPage("PageLevels");
		Program.Frames(0.1f);
		return _scene;
	}

	// Level index on a clean board, as the game opens it.
	public static MapSave Open(int index) {
		GameController.LoadSave(index);
		GameController.Refresh();
		return GameController.currentSave;
	}

	// What a new run of the program starts from: the saved files, not the caches of this one.
	public static void NewRun() {
		((IDictionary)typeof(MapSaveManager).GetField("_customSaver", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		typeof(PlayerPrefs).GetField("_values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public static string Logged(Action action) {
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public static bool Shown(string page) {
		return UISceneManager.current.FindUIByName(page).activeSelf;
	}
}
