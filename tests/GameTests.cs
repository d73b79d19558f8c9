/*
 * Plays levels through the static GameController, with Play opening levels and starting scenes or
 * runs. The tests check merged step counts, record text, save files under MapSaveManager.PATH,
 * bests, unlocking, replays and settings. The controller and its events are shared by every test,
 * so listeners are removed in finally blocks. Level indexes count from 0 while ids and files count
 * from 1, so index 2 saves to lv3.txt.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

// Levels, moves, saved progress and replays, through GameController as the game calls it.
public class GameTests {
	/// <summary>
	/// BMoved is one cell below B, so a move from it continues a downward move of B.
	/// </summary>
	static readonly Point2 G = new Point2(1, 1), B = new Point2(1, 3), BMoved = new Point2(1, 2);

	[Fact]
	public void AllLevelsLoadAndOutOfRangeGivesNull() {
		Assert.Equal(15, MapSaveManager.count);
		Assert.Equal("Open Road", MapSaveManager.Load(1).title);
		Assert.Same(MapSaveManager.Load(1), MapSaveManager.LoadByID("lv2"));
		Assert.NotSame(MapSaveManager.Load(1), MapSaveManager.LoadNew(1));
		Assert.Equal(14, MapSaveManager.ID2Index("lv15"));
		Assert.Equal(-1, MapSaveManager.ID2Index("none"));
		Assert.Null(MapSaveManager.LoadByID("none"));
		Assert.Null(MapSaveManager.Load(15));
		Assert.Null(MapSaveManager.Load(-1));
		Assert.Null(MapSaveManager.LoadNew(15));
		Assert.Null(MapSave.DecodeMapData("\n", 15));
	}

	[Fact]
	public void MovesCountMergedStepsAndTellListeners() {
		Play.Open(0);
		GameController.AddStep(G, Direction.Down);
		List<int> updates = new List<int>();
		System.Action<int> listen = updates.Add;
		GameController.onStepUpdate += listen;
		try {
			GameController.AddStep(B, Direction.Down);
			GameController.AddStep(BMoved, Direction.Down);
			GameController.AddStep(new Point2(2, 1), Direction.Down);
		} finally {
			GameController.onStepUpdate -= listen;
		}
		Assert.Equal(new[] { 2, 3 }, updates);
		Assert.Equal(3, GameController.currentStep);
	}

	[Fact]
	public void MergeRuleAndEncodingKeepTheRecord() {
		GameRecord record = new GameRecord();
		record.AddStep(B, Direction.Down);
		record.AddStep(BMoved, Direction.Left);
		record.AddStep(B, Direction.Down);
		Assert.Equal(2, record.mergedStepCount);
		record.completed = true;

		GameRecord decoded = new GameRecord();
		decoded.Decode(record.Encode());
		Assert.True(decoded.completed);
		Assert.Equal(3, decoded.totalStep);
		Assert.Equal(2, decoded.mergedStepCount);
		Assert.Equal(Direction.Left, decoded.GetStep(1).dir);

		// With no leading flag line, the record reads as not completed.
		decoded.Decode("1,3,1\n1,2,1\n");
		Assert.False(decoded.completed);
		Assert.Equal(1, decoded.mergedStepCount);
	}

	[Fact]
	public void SavedProgressComesBackInANewRun() {
		Play.NewScene();
		Play.Open(2);
		GameController.AddStep(G, Direction.Down);
		GameController.PassGame();
		GameController.AddStep(B, Direction.Down);
		GameController.SaveGame();
		Assert.True(File.Exists(MapSaveManager.PATH + "/lv3.txt"));
		File.WriteAllText(MapSaveManager.PATH + "/lv4.txt", "{broken");

		Play.NewRun();
		string log = Play.Logged(() => GameController.LoadSave(3));
		Assert.Contains("Exception", log);
		Assert.Equal(0, GameController.currentSave.record.totalStep);
		GameController.LoadSave(2);
		Assert.Equal(2, GameController.currentStep);
		Assert.Equal(1, GameController.bestStep);
		Assert.True(GameController.currentSave.bestReplay.isValid);
	}

	[Fact]
	public void PassingKeepsTheBestOnFewerStepsAndUnlocksOnce() {
		Play.NewScene();
		GameController.unlockLevel = 3;
		List<int> bests = new List<int>();
		System.Action<int, int> listen = (level, best) => bests.Add(best);
		GameController.onBestStepUpdate += listen;
		try {
			Play.Open(3);
			GameController.AddStep(G, Direction.Down);
			GameController.AddStep(B, Direction.Down);
			GameController.PassGame();
			Assert.True(GameController.currentSave.record.completed);
			Assert.Equal(4, GameController.unlockLevel);
			Assert.True(Play.Shown("PageEnd"));

			Play.Open(3);
			GameController.AddStep(G, Direction.Down);
			GameController.AddStep(B, Direction.Down);
			GameController.AddStep(new Point2(0, 0), Direction.Up);
			GameController.PassGame();
			Play.Open(3);
			GameController.AddStep(G, Direction.Down);
			GameController.PassGame();
		} finally {
			GameController.onBestStepUpdate -= listen;
		}
		Assert.Equal(new[] { 2, 1 }, bests);
		Assert.Equal(1, GameController.bestStep);
		Assert.Equal(4, GameController.unlockLevel);
	}

	[Fact]
	public void RestartClearsMovesAndKeepsTheBest() {
		Play.NewScene();
		Play.Open(4);
		GameController.AddStep(G, Direction.Down);
		GameController.PassGame();
		GameController.Refresh();
		Assert.Equal(0, GameController.currentStep);
		Assert.Equal(1, GameController.bestStep);
	}

	[Fact]
	public void NextAndPreviousSaveAndLoadTheNeighbour() {
		Play.Open(5);
		GameController.AddStep(G, Direction.Down);
		Assert.Equal(6, GameController.NextSave().index);
		Assert.True(File.Exists(MapSaveManager.PATH + "/lv6.txt"));
		Assert.Equal(5, GameController.PreSave().index);
		Assert.Equal(1, GameController.currentStep);
		Play.Open(0);
		Assert.Equal(0, GameController.PreSave().index);
	}

	[Fact]
	public void OwnBestReplayPlaysToItsEndAndIsNotSaved() {
		Play.NewScene();
		Play.Open(6);
		GameController.AddStep(B, Direction.Down);
		GameController.AddStep(BMoved, Direction.Down);
		GameController.AddStep(new Point2(2, 1), Direction.Down);
		GameController.PassGame();
		File.Delete(MapSaveManager.PATH + "/lv7.txt");

		GameController.LoadReplay(6);
		Assert.Equal(B, GameController.replay.currentStep.from);
		int steps = 1;
		while (GameController.NextStep() != null) {
			steps++;
		}
		Assert.Equal(3, steps);
		Assert.Equal(2, GameController.currentStep);
		Assert.Equal(2, GameController.bestStep);
		GameController.SaveGame();
		Assert.False(File.Exists(MapSaveManager.PATH + "/lv7.txt"));
	}

	[Fact]
	public void AnotherPlayersReplayPlaysTheirSteps() {
		GameRecord record = new GameRecord();
		record.Decode("True\n1,1,1\n2,1,1\n");
		GameController.LoadReplay(new GameReplay(record), 7, "Bob");
		Assert.Equal("Bob", GameController.replayUserName);
		Assert.Equal("lv8", GameController.currentSaveID);
		Assert.Equal(new Point2(2, 1), GameController.NextStep().from);
		Assert.Null(GameController.NextStep());
		Assert.Equal(2, GameController.currentStep);
	}

	[Fact]
	public void SettingsLastAcrossRuns() {
		bool? music = null, sound = null;
		GameController.onMusicGateUpdate = on => music = on;
		GameController.onSoundGateUpdate = on => sound = on;
		GameController.userName = "Ann";
		GameController.unlockLevel = 7;
		GameController.openCount = 3;
		GameController.isMusicOn = false;
		GameController.isSoundOn = false;
		GameController.onMusicGateUpdate = null;
		GameController.onSoundGateUpdate = null;
		Assert.False(music.Value || sound.Value);

		Play.NewRun();
		Assert.Equal("Ann", GameController.userName);
		Assert.Equal(7, GameController.unlockLevel);
		Assert.Equal(3, GameController.openCount);
		Assert.False(GameController.isMusicOn || GameController.isSoundOn);
		GameController.isMusicOn = GameController.isSoundOn = true;
	}
}
