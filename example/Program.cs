// The start: plays the engine's part. It builds what the game's scene would hold, boots the engine, then reads one
// user action a line from standard input, runs a second of frames after each and prints what the screen shows.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene {
	// The scene's objects, built inactive so that they wake only once their fields are set, as a scene loads.
	public static UIScene Build() {
		GameObject root = new GameObject("Canvas");
		root.SetActive(false);
		UIScene scene = root.AddComponent<UIScene>();

		GameObject levels = Page<UIPage>("PageLevels", root).gameObject;
		PullRequest scroll = Add<PullRequest>("Scroll", levels);
		scroll.horizontal = false;
		scroll.viewport = Add<RectTransform>("Viewport", scroll.gameObject);
		scroll.viewport.sizeDelta = new Vector2(400, 500);
		scroll.content = Add<RectTransform>("Content", scroll.viewport.gameObject);
		scroll.content.anchorMax = new Vector2(1, 1);
		scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
		scroll.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		scroll.gameObject.AddComponent<PullRequestList>();
		GameObject prefabs = Add<RectTransform>("Prefabs", levels).gameObject;
		prefabs.SetActive(false);
		UILevelEntry entry = Add<UILevelEntry>("Entry", prefabs);
		entry.gameObject.AddComponent<LayoutElement>().preferredHeight = 100;
		Engine.SetField(entry, "_level", Label("Level", entry.gameObject, ""));
		Engine.SetField(entry, "_title", Label("Title", entry.gameObject, ""));
		Engine.SetField(entry, "_best", Label("Best", entry.gameObject, ""));
		Engine.SetField(entry, "_lock", Label("Lock", entry.gameObject, "locked").gameObject);
		Engine.SetField(entry, "_button", entry.gameObject.AddComponent<Button>());
		LevelBox box = levels.AddComponent<LevelBox>();
		box.PrefabItem = entry;
		box.scroll = scroll;

		Page<UIPage>("PageMain", root);
		GamEndView end = Page<UIPage>("PageEnd", root).gameObject.AddComponent<GamEndView>();
		Engine.SetField(end, "_step", Label("Step", end.gameObject, ""));
		ShareBoard share = Add<ShareBoard>("ShareBoard", end.gameObject);
		Label("Text", share.gameObject, "Share your result");
		share.gameObject.SetActive(false);
		Engine.SetField(end, "_shareBoard", share);
		Button rank = Add<Button>("Rank", end.gameObject);
		Label("Text", rank.gameObject, "[Rank]");
		rank.onClick.AddListener(end.TryToRank);
		Label("Text", Page<UIPage>("PageInput", root).gameObject, "Enter your name");
		Label("Text", Page<UIPage>("PageRank", root).gameObject, "Leaderboard");
		PageDialog dialog = Page<PageDialog>("PageDialog", root);
		dialog.text = Label("Text", dialog.gameObject, "");

		LoadingView loading = Add<LoadingView>("LoadingView", root);
		Engine.SetField(loading, "_icon", Add<RectTransform>("Icon", loading.gameObject));
		Label("Text", loading.gameObject, "Loading...");
		root.SetActive(true);
		return scene;
	}

	static T Page<T>(string name, GameObject root) where T : UIPage {
		T page = Add<T>(name, root);
		page.gameObject.SetActive(false);
		return page;
	}

	static T Add<T>(string name, GameObject parent) where T : Component {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>().SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static Text Label(string name, GameObject parent, string text) {
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}
}

public static class Program {
	const string USAGE = "actions: open N | move X Y up|down|left|right | pass | rank | name TEXT | restart | next | prev"
		+ " | replay | hint | buy | restore | music on|off | sound on|off | pull end|start | levels | wait S";

	public static void Main() {
		UIScene scene = Scene.Build();
		Engine.Boot();
		GameController.openCount++;
		GameController.onMusicGateUpdate += on => Console.WriteLine("music " + (on ? "on" : "off"));
		GameController.onSoundGateUpdate += on => Console.WriteLine("sound " + (on ? "on" : "off"));
		GameController.onTutorialStepUpdate += step => Console.WriteLine("tutorial step " + step);
		scene.ToPage("PageLevels");
		Frames(1);
		Print(scene);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			try {
				if (!Act(scene, words[0], words.Length > 1 ? words[1] : "")) {
					Console.WriteLine(USAGE);
				}
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
			Frames(1);
			Print(scene);
		}
		// Leaving the game saves it and takes the scene down.
		GameController.SaveGame();
		UnityEngine.Object.Destroy(scene.gameObject);
	}

	public static bool Act(UIScene scene, string action, string arg) {
		string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int n;
		Direction dir;
		if (action == "name" && arg != "") {
			GameController.userName = arg;
			return true;
		}
		switch (action + "/" + args.Length) {
		case "open/1":
			if (!int.TryParse(args[0], out n)) {
				return false;
			}
			foreach (UILevelEntry entry in Entries(scene)) {
				if (entry.level == n - 1) {
					entry.GetComponent<Button>().OnPointerClick(new PointerEventData());
					return true;
				}
			}
			Console.WriteLine("level " + n + " is not in the list");
			return true;
		case "move/3":
			int x, y;
			if (!int.TryParse(args[0], out x) || !int.TryParse(args[1], out y) || !Enum.TryParse(args[2], true, out dir)) {
				return false;
			}
			GameController.AddStep(new Point2(x, y), dir);
			return true;
		case "music/1":
		case "sound/1":
			if (args[0] != "on" && args[0] != "off") {
				return false;
			}
			if (action == "music") {
				GameController.isMusicOn = args[0] == "on";
			} else {
				GameController.isSoundOn = args[0] == "on";
			}
			return true;
		case "pull/1":
			if (args[0] != "end" && args[0] != "start") {
				return false;
			}
			ScrollRect scroll = scene.FindUIByName("PageLevels").GetComponent<LevelBox>().scroll;
			scroll.verticalNormalizedPosition = args[0] == "end" ? 0 : 1;
			scroll.OnBeginDrag(new PointerEventData());
			scroll.OnEndDrag(new PointerEventData());
			return true;
		case "wait/1":
			float seconds;
			if (!float.TryParse(args[0], out seconds)) {
				return false;
			}
			Frames(seconds);
			return true;
		case "pass/0": GameController.PassGame(); return true;
		case "rank/0": scene.FindUIByName("PageEnd").transform.Find("Rank").GetComponent<Button>().OnPointerClick(new PointerEventData()); return true;
		case "restart/0": GameController.Refresh(); return true;
		case "next/0": GameController.NextSave(); return true;
		case "prev/0": GameController.PreSave(); return true;
		case "levels/0": scene.ToPage("PageLevels"); return true;
		case "buy/0": IAPHelper.Instance.LaunchProduct("removead"); return true;
		case "restore/0": IAPHelper.Instance.Recover(); return true;
		case "replay/0": Replay(); return true;
		case "hint/0": Hint(); return true;
		}
		return false;
	}

	// The best replay stepped to its end, then back to play.
	static void Replay() {
		int level = GameController.currentSaveIndex;
		if (GameController.currentSave.bestReplay == null) {
			Console.WriteLine("no best replay yet");
			return;
		}
		GameController.LoadReplay(level);
		Console.WriteLine("replay of " + GameController.replayUserName + ", " + GameController.bestStep + " steps");
		for (GameRecord.Step step = GameController.replay.currentStep; step != null; step = GameController.NextStep()) {
			Console.WriteLine("  move " + step.from.x + " " + step.from.y + " " + step.dir);
		}
		Console.WriteLine("replay ended at step " + GameController.currentStep);
		GameController.LoadSave(level);
	}

	static void Hint() {
		if (GameController.tutorialStep >= TutorialData.steps.Length) {
			Console.WriteLine("the tutorial is over");
			return;
		}
		Character chara = GameController.currentTutorialChara;
		Console.WriteLine("hint: move piece " + (chara == null ? '-' : chara.letter) + " " + GameController.currentTutorialDir);
		GameController.NextTutorialStep();
	}

	public static UILevelEntry[] Entries(UIScene scene) {
		Transform content = scene.FindUIByName("PageLevels").GetComponent<LevelBox>().scroll.content;
		UILevelEntry[] entries = new UILevelEntry[content.childCount];
		for (int i = 0; i < entries.Length; i++) {
			entries[i] = content.GetChild(i).GetComponent<UILevelEntry>();
		}
		return entries;
	}

	public static void Frames(float seconds) {
		for (int i = 0; i < seconds * 60; i++) {
			Engine.Frame(1f / 60);
		}
	}

	// The visible pages with their texts, one line for the labels of one object; the level and board on PageMain.
	static void Print(UIScene scene) {
		Console.WriteLine("==== user " + GameController.userName + " | opened " + GameController.openCount + " times | music "
			+ (GameController.isMusicOn ? "on" : "off") + " | sound " + (GameController.isSoundOn ? "on" : "off")
			+ " | unlocked up to level " + (GameController.unlockLevel + 1) + (IAPHelper.paidUser ? " | no ads" : ""));
		for (int i = 0; i < scene.transform.childCount; i++) {
			Transform page = scene.transform.GetChild(i);
			if (page.gameObject.activeSelf) {
				Console.WriteLine("[" + page.gameObject.name + "]");
				PrintTexts(page);
				if (page.gameObject.name == "PageMain") {
					PrintGame();
				}
			}
		}
	}

	static void PrintTexts(Transform t) {
		string line = "";
		for (int i = 0; i < t.childCount; i++) {
			Text text = t.GetChild(i).GetComponent<Text>();
			if (text != null && t.GetChild(i).gameObject.activeSelf) {
				line += (line == "" ? "  " : " | ") + text.text;
			}
		}
		if (line != "") {
			Console.WriteLine(line);
		}
		for (int i = 0; i < t.childCount; i++) {
			if (t.GetChild(i).gameObject.activeSelf) {
				PrintTexts(t.GetChild(i));
			}
		}
	}

	static void PrintGame() {
		MapSave save = GameController.currentSave;
		Console.WriteLine("  level " + (save.index + 1) + " " + save.title + " | steps " + GameController.currentStep + " | best " + GameController.bestStep);
		for (int y = 4; y >= 0; y--) {
			string row = "  " + y + " ";
			for (int x = 0; x < 4; x++) {
				Character chara = CharacterManager.FindByPosition(new Point2(x, y));
				row += chara == null ? '.' : chara.letter;
			}
			Console.WriteLine(row);
		}
		Console.WriteLine("    0123");
	}
}
