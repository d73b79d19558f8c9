/*
 * Drives the level list, end page, rank flow and replay post through Program.Act and
 * GameController, checking pages, labels, prefs, logs and posted scores. Scene's setup runs before
 * the new scene is built, so the unlock level and list place apply from the start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Pages, the level list, the end page and the leaderboard, in a scene built as the example builds it.
public class PagesTests {
	static UIScene Scene(int unlockLevel, float listPlace) {
		return Play.NewScene(() => {
			GameController.unlockLevel = unlockLevel;
			PlayerPrefs.SetFloat("levelbox_progress", listPlace);
		});
	}

	/// <summary>
	/// A hidden label reads as null, not as its last text.
	/// </summary>
	static string Label(UILevelEntry entry, string name) {
		Transform label = entry.transform.Find(name);
		return label.gameObject.activeSelf ? label.GetComponent<Text>().text : null;
	}

	static int[] Levels(UIScene scene) {
		return Program.Entries(scene).Select(e => e.level).ToArray();
	}

	[Fact]
	public void LevelListShowsTenAndOpensOnlyUnlockedOnes() {
		UIScene scene = Scene(2, 0);
		UILevelEntry[] entries = Program.Entries(scene);
		Assert.Equal(Enumerable.Range(0, 10), entries.Select(e => e.level));
		Assert.Equal("Open Road", Label(entries[1], "Title"));
		Assert.Equal("best -", Label(entries[1], "Best"));
		Assert.Null(Label(entries[2], "Lock"));
		Assert.Equal("locked", Label(entries[3], "Lock"));

		// The open argument is one above the save index: "4" names the locked index 3 and leaves
		// the list shown, while "3" opens index 2.
		Program.Act(scene, "open", "4");
		Assert.True(Play.Shown("PageLevels"));
		Program.Act(scene, "open", "3");
		Assert.Equal(2, GameController.currentSaveIndex);
		Assert.True(Play.Shown("PageMain"));
		Assert.False(Play.Shown("PageLevels"));
	}

	[Fact]
	public void PullingPastEitherEndLoadsTenMore() {
		// Both pulls at the end stop at 14, so the end of 5..14 adds nothing and the start adds
		// only 0..4.
		UIScene scene = Scene(0, 5);
		Assert.Equal(Enumerable.Range(5, 10), Levels(scene));
		Program.Act(scene, "pull", "end");
		Program.Frames(1);
		Assert.Equal(Enumerable.Range(5, 10), Levels(scene));
		Program.Act(scene, "pull", "start");
		Program.Frames(1);
		Assert.Equal(Enumerable.Range(0, 15), Levels(scene));

		Scene(0, 0);
		Program.Act(scene = UISceneManager.current, "pull", "end");
		Program.Frames(1);
		Assert.Equal(Enumerable.Range(0, 15), Levels(scene));
	}

	[Fact]
	public void LeavingTheListKeepsItsPlaceForTheNextRun() {
		UIScene scene = Scene(0, 0);
		Program.Act(scene, "pull", "end");
		Program.Frames(1);
		Program.Act(scene, "open", "1");
		// Opening a level writes the list place, which is 5 here after the pull, not the 0 the
		// list began with.
		Assert.Equal(5, PlayerPrefs.GetFloat("levelbox_progress", 0));
		// NewRun drops the in-memory prefs and save caches, so the next scene reads the place from
		// saved data.
		Play.NewRun();
		Assert.Equal(5, Levels(Play.NewScene())[0]);
	}

	[Fact]
	public void PassingUpdatesTheEntries() {
		UIScene scene = Scene(0, 0);
		Program.Act(scene, "open", "1");
		GameController.Refresh();
		GameController.AddStep(new Point2(1, 1), Direction.Down);
		GameController.PassGame();
		// The entries of the same scene are read again, without a rebuild, and show best 1 and
		// index 1 unlocked.
		UILevelEntry[] entries = Program.Entries(scene);
		Assert.Equal("best 1", Label(entries[0], "Best"));
		Assert.Null(Label(entries[1], "Lock"));
		Assert.Equal("locked", Label(entries[2], "Lock"));
	}

	[Fact]
	public void EndPageShowsTheStepsThenTheAd() {
		UIScene scene = Scene(1, 0);
		Program.Act(scene, "open", "2");
		GameController.Refresh();
		GameController.AddStep(new Point2(1, 1), Direction.Down);
		GameController.AddStep(new Point2(2, 1), Direction.Down);
		string shown = Play.Logged(GameController.PassGame);
		Assert.True(Play.Shown("PageMain") && Play.Shown("PageEnd"));
		Assert.Equal("Level passed in <color=#FF0000FF>2</color> steps!", scene.FindUIByName("PageEnd").transform.Find("Step").GetComponent<Text>().text);
		Assert.Contains("[audio] win", shown);
		Assert.DoesNotContain("[ads]", shown);
		Assert.True(scene.FindUIByName("PageEnd").transform.Find("ShareBoard").gameObject.activeSelf);
		// The interstitial is delayed: it is absent 0.45 s after the pass and logged by 0.55 s.
		Assert.DoesNotContain("[ads]", Play.Logged(() => Program.Frames(0.45f)));
		Assert.Contains("[ads] interstitial", Play.Logged(() => Program.Frames(0.1f)));
	}

	[Fact]
	public void RankAsksForANameFirst() {
		UIScene scene = Scene(0, 0);
		// Play.Open loads index 1 directly, although only index 0 is unlocked.
		Play.Open(1);
		GameController.PassGame();
		GameController.userName = "";
		// With an empty name, rank opens PageInput over PageEnd instead of PageRank.
		Program.Act(scene, "rank", "");
		Assert.Equal("lv2", RankController.ID);
		Assert.True(Play.Shown("PageInput") && Play.Shown("PageEnd"));
		GameController.userName = "Ann";
		Program.Act(scene, "rank", "");
		Assert.True(Play.Shown("PageRank"));
		Assert.False(Play.Shown("PageEnd") || Play.Shown("PageInput"));
	}

	[Fact]
	public void BestReplayIsPostedWithTheNameOnly() {
		Play.NewScene();
		GameController.userName = "";
		Play.Open(8);
		GameController.AddStep(new Point2(1, 1), Direction.Down);
		GameController.PassGame();
		// Without a name, nothing is posted and null comes back.
		Assert.Null(GameController.PostLevelReplay());

		GameController.userName = "Ann";
		CloudSocial.PostRequest post = GameController.PostLevelReplay();
		bool completed = false;
		// The handler is added after the post returns, and it fires only once a frame has run.
		post.onCompleted += () => completed = true;
		Assert.False(completed);
		Program.Frames(0.1f);
		Assert.True(completed && post.success);
		CloudSocial.PostRequest kept = CloudSocial.scores["A_5_KL_Level_lv9/" + GameController.UUID];
		Assert.Equal("Ann", kept.playerName);
		Assert.Equal(1, kept.score);
		Assert.Equal(GameController.currentSave.bestReplay.Encode(), kept.replay);

		// Refresh alone makes the next post return null again.
		GameController.Refresh();
		Assert.Null(GameController.PostLevelReplay());
	}
}
