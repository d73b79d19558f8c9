/*
 * Checks the first level's tutorial through GameController: when it is on, which piece and
 * direction each step names, and how Refresh resets it. Each test starts from Play.Open, which
 * loads the level and refreshes the board.
 */
using Xunit;

// The tutorial on the first level.
public class TutorialTests {
	[Fact]
	public void TutorialOnlyOnTheFirstLevelBeforeAnyMove() {
		Play.Open(1);
		Assert.False(GameController.shouldEnableTutorial);
		Play.Open(0);
		Assert.True(GameController.shouldEnableTutorial);
		GameController.AddStep(new Point2(1, 1), Direction.Down);
		Assert.False(GameController.shouldEnableTutorial);
	}

	[Fact]
	public void EachStepNamesThePieceNowOnItsCell() {
		Play.Open(0);
		int told = -1;
		GameController.onTutorialStepUpdate = step => told = step;
		string pieces = "";
		for (int i = 0; i < TutorialData.steps.Length; i++) {
			Character chara = GameController.currentTutorialChara;
			// A piece can cover several cells, and the step's from cell is one of them.
			Assert.Contains(TutorialData.steps[i].from, chara.cells);
			pieces += chara.letter;
			GameController.AddStep(TutorialData.steps[i].from, GameController.currentTutorialDir);
			GameController.NextTutorialStep();
			Assert.Equal(i + 1, told);
		}
		// The callback is cleared so that it does not outlive this test.
		GameController.onTutorialStepUpdate = null;
		Assert.Equal("GHBB", pieces);
		// After all steps, the moves have left cell (1,3) empty and put B at (2,1).
		Assert.Null(CharacterManager.FindByPosition(new Point2(1, 3)));
		Assert.Equal('B', CharacterManager.FindByPosition(new Point2(2, 1)).letter);
	}

	[Fact]
	public void RestartGoesBackToTheFirstStep() {
		Play.Open(0);
		GameController.NextTutorialStep();
		GameController.Refresh();
		Assert.Equal(0, GameController.tutorialStep);
		Assert.Equal('G', GameController.currentTutorialChara.letter);
	}
}
