/*
 * Drives the remove-ads purchase and the restore through Program.Act and IAPHelper, runs frames
 * for the store to answer, and checks the loading view, the dialog text, the console log and the
 * paid flag. Store approval and the paid flag are statics, so each test that changes them sets
 * them back.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The remove-ads purchase through the billing stand-in, which answers unpaid unless the test approves.
public class PurchaseTests {
	static string Dialog() {
		return UISceneManager.current.FindUIByName("PageDialog").GetComponent<PageDialog>().text.text;
	}

	static bool Loading() {
		return LoadingView.Instance.gameObject.activeSelf;
	}

	[Fact]
	public void BootSetsUpTheStore() {
		Play.NewScene();
		Assert.True(IAPHelper.Instance.isAvailable);
		Assert.Equal("removead", IAPHelper.Instance.FindProduct("removead").definition.id);
	}

	[Fact]
	public void RefusedPurchaseSaysSoAndPaysNothing() {
		UIScene scene = Play.NewScene();
		Program.Act(scene, "buy", "");
		// Loading and the purchasing flag are set at once, before any frame runs.
		Assert.True(Loading() && IAPHelper.inPurchasing);
		Program.Frames(0.1f);
		Assert.False(Loading() || IAPHelper.inPurchasing || IAPHelper.paidUser);
		Assert.True(Play.Shown("PageDialog"));
		Assert.Equal("The purchase did not go through.", Dialog());
	}

	[Fact]
	public void ApprovedPurchaseRemovesTheAdsForGood() {
		Play.NewScene();
		UnityPurchasing.approveForTest = true;
		string log;
		try {
			IAPHelper.Instance.LaunchProduct("removead");
			log = Play.Logged(() => Program.Frames(0.1f));
		} finally {
			// This is reset in finally, so an exception from the purchase still leaves later tests
			// refused.
			UnityPurchasing.approveForTest = false;
		}
		Assert.Equal("Thank you! The ads are removed.", Dialog());
		Assert.Contains("[ads] banner hidden", log);
		Assert.Contains("[analytics] paid 0.99", log);
		Play.NewRun();
		// The flag is still true after NewRun, so it comes from saved data, not from memory.
		Assert.True(IAPHelper.paidUser);
		IAPHelper.paidUser = false;
	}

	[Fact]
	public void RestoreShowsLoadingUntilTheStoreAnswers() {
		Play.NewScene();
		IAPHelper.Instance.Recover();
		Assert.True(Loading());
		Program.Frames(0.1f);
		Assert.False(Loading());
	}
}
