/*
 * Runs each UI component through the calls and frames its callers would make, then reads back
 * rotations, sprites, active flags or click counts. The two dynamic-list tests share the List
 * helper. It builds a 100 by 100 scroll view over one hundred items and records every index the
 * list asks to have built, so a test can tell which items were created or rebuilt after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The reusable UI components, used as their callers would use them, on the engine stand-in.
public class ComponentTests {
	/// <summary>
	/// The two readings are one second apart and must differ by 180 degrees, to one decimal place.
	/// After Hide, another second leaves the angle unchanged.
	/// </summary>
	[Fact]
	public void LoadingViewTurnsHalfARoundASecondWhileShown() {
		GameObject go = new GameObject("LoadingView");
		go.SetActive(false);
		LoadingView view = go.AddComponent<LoadingView>();
		Transform icon = new GameObject("Icon").transform;
		Engine.SetField(view, "_icon", icon);
		// Switching the object on does not show the view, because it is off again at once and
		// stays hidden until the static Show.
		go.SetActive(true);
		Assert.False(go.activeSelf);
		LoadingView.Show();
		Program.Frames(1);
		float start = icon.localRotation.eulerAngles.z;
		Program.Frames(1);
		float turned = icon.localRotation.eulerAngles.z;
		Assert.Equal(180, turned - start, 1);
		LoadingView.Hide();
		Program.Frames(1);
		Assert.Equal(turned, icon.localRotation.eulerAngles.z);
		UnityEngine.Object.Destroy(go);
	}

	[Fact]
	public void ImageAnimationShowsEachSpriteInTurn() {
		GameObject go = new GameObject("Animation");
		Image image = go.AddComponent<Image>();
		ImageAnimation animation = go.AddComponent<ImageAnimation>();
		// With no sprites, a frame passes without setting any sprite.
		Program.Frames(0.1f);
		Assert.Null(image.sprite);
		Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite() };
		animation.sprites.AddRange(sprites);
		// Twelve frames of 0.1 cover 1.2 seconds, a little more than one 0.75-second loop, so each
		// of the three sprites holds for three frames and then the first comes round again.
		animation.timePerLoop = 0.75f;
		string shown = "";
		for (int i = 0; i < 12; i++) {
			Engine.Frame(0.1f);
			shown += Array.IndexOf(sprites, image.sprite);
		}
		Assert.Equal("000111222000", shown);
		UnityEngine.Object.Destroy(go);
	}

	[Fact]
	public void GameModeUISetsTitleReplayButtonAndPanel() {
		GameModeUI mode = new GameObject("Mode").AddComponent<GameModeUI>();
		Text title = new GameObject("Title").AddComponent<Text>();
		ToReplayButton replay = new GameObject("Replay").AddComponent<ToReplayButton>();
		Engine.SetField(mode, "_title", title);
		Engine.SetField(mode, "_replayButton", replay);
		// Hide writes the title set before it and switches off both the replay button and the
		// panel; Show with the flag on switches both back on.
		mode.title = "Level 3";
		mode.isReplayVisible = false;
		mode.Hide();
		Assert.Equal("Level 3", title.text);
		Assert.False(replay.gameObject.activeSelf || mode.gameObject.activeSelf);
		mode.isReplayVisible = true;
		mode.Show();
		Assert.True(replay.gameObject.activeSelf && mode.gameObject.activeSelf);
	}

	[Fact]
	public void LevelRankItemPlaysUntilNotClickable() {
		LevelRankItem item = new GameObject("Rank").AddComponent<LevelRankItem>();
		Button play = new GameObject("Play").AddComponent<Button>();
		play.transform.SetParent(item.transform);
		Engine.SetField(item, "_playBtn", play);
		int clicks = 0;
		// Only the first click reaches onClick; after clickable is false, the play button's object
		// is off too.
		item.onClick.AddListener(() => clicks++);
		play.OnPointerClick(new PointerEventData());
		item.clickable = false;
		play.OnPointerClick(new PointerEventData());
		Assert.Equal(1, clicks);
		Assert.False(play.gameObject.activeSelf);
	}

	/// <summary>
	/// The object stays inactive until the ScrollRect has its viewport and content, so the list is
	/// enabled with them in place. Each requested item asks for itemSize both ways; one 0.1 frame
	/// lays out the first view.
	/// </summary>
	static UIHorizontalOrVerticalDynamicList List(bool horizontal, float itemSize, List<int> requested, Action<RectTransform> release) {
		GameObject go = new GameObject("List");
		go.SetActive(false);
		ScrollRect scroll = go.AddComponent<ScrollRect>();
		scroll.viewport = new GameObject("Viewport").AddComponent<RectTransform>();
		scroll.viewport.SetParent(go.transform);
		scroll.viewport.sizeDelta = new Vector2(100, 100);
		scroll.content = new GameObject("Content").AddComponent<RectTransform>();
		scroll.content.SetParent(scroll.viewport);
		UIHorizontalOrVerticalDynamicList list = horizontal ? go.AddComponent<UIHorizontalDynamicListView>() : go.AddComponent<UIVerticalDynamicListView>();
		go.SetActive(true);
		list.onRequestItem = (data, index) => {
			requested.Add(index);
			LayoutElement item = new GameObject("Item").AddComponent<RectTransform>().gameObject.AddComponent<LayoutElement>();
			item.preferredWidth = item.preferredHeight = itemSize;
			return item.transform as RectTransform;
		};
		list.onReleaseItem = release;
		list.Setup(Enumerable.Range(0, 100).Cast<object>().ToArray(), 10, (a, b) => Equals(a, b));
		Engine.Frame(0.1f);
		return list;
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void ListsShowOnlyWhatIsInViewAndRecycleTheRest(bool horizontal, bool handBack) {
		List<int> requested = new List<int>();
		List<RectTransform> released = new List<RectTransform>();
		UIHorizontalOrVerticalDynamicList list = List(horizontal, 30, requested, handBack ? released.Add : null);
		Assert.Equal(Enumerable.Range(0, 10), requested);
		Transform first = list.IndexOfRenderer(0);

		requested.Clear();
		// Of 1200 content, 1100 can scroll past the 100 viewport, and half of that is 550, where
		// item 35 starts (300 for the first ten, then 25 items of 10).
		list.progress = 0.5f;
		Engine.Frame(0.1f);
		// The ten measured at 30 and ninety estimated at the minimum 10.
		Assert.Equal(1200, list.contentSize);
		Assert.Equal(Enumerable.Range(35, 10), requested);
		// The ten old renderers go to the release callback and stay parented when one is given;
		// otherwise they are detached.
		Assert.Null(list.IndexOfRenderer(9));
		Assert.Equal(handBack ? 10 : 0, released.Count);
		Assert.Equal(handBack, first.parent != null);
	}

	/// <summary>
	/// Items are 10 tall. rebuilt clears the record, applies one change, runs a frame and returns
	/// the indices rebuilt.
	/// </summary>
	[Fact]
	public void ListDataChangesRebuildOnlyWhatChanged() {
		List<int> requested = new List<int>();
		UIHorizontalOrVerticalDynamicList list = List(false, 10, requested, null);
		Func<Action, int[]> rebuilt = change => {
			requested.Clear();
			change();
			Engine.Frame(0.1f);
			return requested.ToArray();
		};
		object[] datas = Enumerable.Range(0, 100).Cast<object>().ToArray();
		datas[3] = "three";
		Assert.Equal(new[] { 3 }, rebuilt(() => list.UpdateDatas(datas)));
		Assert.Equal(new[] { 5 }, rebuilt(() => list.UpdateData(5, "five")));
		Assert.Equal("five", list.GetData(5));
		Assert.Equal(new[] { 7 }, rebuilt(() => list.MarkItemDirty(7)));
		// Inserting at 2 shifts shown items 2 to 9, so only those are rebuilt. The append lies
		// past the view, and 100 + 1 + 1 puts "z" at 101.
		Assert.Equal(Enumerable.Range(2, 8), rebuilt(() => list.InsertData(2, new object[] { "a" })));
		Assert.Empty(rebuilt(() => list.AppendData(new object[] { "z" })));
		Assert.Equal("z", list.GetData(101));
		Assert.Equal(10, rebuilt(() => list.InsertDataFront(new object[] { "f" })).Length);
		Assert.Equal("f", list.GetData(0));

		// The focus applies on the next frame, after which progress is 51 of 103 items, and the
		// last valid index is 102.
		list.FocusTo(51);
		rebuilt(() => list.MarkItemDirty(0));
		Assert.Equal(51f / 103, list.progress, 3);
		Assert.NotNull(list.IndexOfRenderer(51));
		Assert.Null(list.IndexOfRenderer(0));
		Assert.Throws<ArgumentOutOfRangeException>(() => list.GetData(103));

		Transform shown = list.IndexOfRenderer(51);
		// With no release callback, Clear detaches the renderers still shown.
		list.Clear();
		Assert.Equal(0, list.dataCount);
		Assert.Null(shown.parent);
	}
}
