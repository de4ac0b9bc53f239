/*
 * Checks AdManager's interstitial cycle and MetaManager's purchase and restore flow in a started
 * scene, advancing simulated time with one-second frames. Outcomes are read from return values, a
 * counted callback, and the analytics lines the scripts write to the log SceneTest captures. Load
 * failures and paid purchases are arranged beforehand through the static nextLoadFailure and
 * nextPurchasePaid fields.
 */
using GoogleMobileAds.Api;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class AdTests : SceneTest
{
	[Fact]
	public void DuringPlayAnInterstitialIsRequestedAt105sShownAndItsCallbackRunsOnceItCloses()
	{
		MetaManager metaManager = Start();
		metaManager.menuGamePlayPortrait.SetVisible(true);
		// With the gameplay menu visible, 105 one-second frames pass without a request; the
		// request appears in the log only on the next frame.
		Frames(105, 1f);
		Assert.DoesNotContain("Requesting new interstitial!", log.ToString());
		Host.Frame(1f);
		Assert.Contains("Requesting new interstitial!", log.ToString());

		int completed = 0;
		// The completion callback does not run when the ad is shown, only on the following frame
		// once it has closed.
		Assert.True(metaManager.GetAdManager().DisplayInterstitialIfAvailable(() => ++completed));
		Assert.Equal(0, completed);
		Host.Frame(1f);
		Assert.Equal(1, completed);
		foreach (string action in new string[] { "Request", "Loaded", "Show", "Finish" })
		{
			Assert.Contains("Analytics event: Ads / " + action + " / ", log.ToString());
		}
		Assert.Contains("Analytics timing: Ads / ", log.ToString());
	}

	[Fact]
	public void AnUnpaidPurchaseLeavesTheGameLockedAndAdsOn()
	{
		MetaManager metaManager = Start();
		Assert.True(metaManager.UnlockGame());
		Assert.True(metaManager.UnlockInProgress());
		metaManager.menuGamePlayPortrait.SetVisible(true);
		// One two-minute frame lets the unpaid purchase end.
		Host.Frame(120f);

		Assert.False(metaManager.UnlockInProgress());
		Assert.False(metaManager.IsGameUnlocked());
		Assert.True(metaManager.ShowAd());
	}

	[Fact]
	public void APaidPurchaseUnlocksTheGameSavesItAndStopsAds()
	{
		MetaManager metaManager = Start();
		StoreInventory.nextPurchasePaid = true;
		Assert.True(metaManager.UnlockGame());
		metaManager.menuGamePlayPortrait.SetVisible(true);
		Host.Frame(120f);

		Assert.True(metaManager.IsGameUnlocked());
		Assert.False(metaManager.ShowAd());
		Application.persistentDataPath = Application.persistentDataPath;
		Assert.True(SaveManager.Get("game_unlocked", false));
	}

	[Fact]
	public void OnlyAFailedLoadWithAutoRequestRaisesOnAdLoadFailedAndPullsTheTimerBackTo90s()
	{
		MetaManager metaManager = Start();
		AdManager adManager = metaManager.GetAdManager();
		int failed = 0;
		adManager.onAdLoadFailed += () => ++failed;
		metaManager.menuGamePlayPortrait.SetVisible(true);
		Frames(100, 1f);

		InterstitialAd.nextLoadFailure = "No fill";
		// A failed load requested without auto request raises no onAdLoadFailed.
		adManager.RequestInterstitial(false);
		Host.Frame(1f);
		Assert.Equal(0, failed);
		InterstitialAd.nextLoadFailure = "No fill";
		// With auto request the same failure raises the event once and logs its reason in the
		// analytics line.
		adManager.RequestInterstitial(true);
		Host.Frame(1f);
		Assert.Equal(1, failed);
		Assert.Contains("Analytics event: Ads / Load Failed / No fill", log.ToString());

		// After the failure ShowAd stays false through 29 more seconds and turns true on the 30th.
		Frames(29, 1f);
		Assert.False(metaManager.ShowAd());
		Host.Frame(1f);
		Assert.True(metaManager.ShowAd());
	}

	[Fact]
	public void AnInterstitialIsShownOnlyOnceLoadedAndNotWhileOneShows()
	{
		AdManager adManager = Start().GetAdManager();
		int first = 0;
		int second = 0;
		// Nothing has been requested yet, so nothing is shown and this callback never runs.
		Assert.False(adManager.DisplayInterstitialIfAvailable(() => ++first));
		adManager.RequestInterstitial();
		Assert.True(adManager.DisplayInterstitialIfAvailable(() => ++first));
		// While the first ad shows, a second display is refused and its callback is never run.
		Assert.False(adManager.DisplayInterstitialIfAvailable(() => ++second));
		Host.Frame(1f);

		Assert.Equal(1, first);
		Assert.Equal(0, second);
	}

	[Fact]
	public void QuittingWithAnAdWaitingReportsIt()
	{
		Start().GetAdManager().RequestInterstitial();
		Application.Quit();

		Assert.Contains("Analytics event: Ads / App Close with Waiting Ad / ", log.ToString());
	}

	[Fact]
	public void APurchaseIsRefusedWhileARestoreIsPendingAndTheOtherWayRound()
	{
		MetaManager metaManager = Start();
		Assert.True(metaManager.RestoreTransactions());
		// A pending restore blocks a purchase, and once it has ended a pending purchase blocks a
		// restore.
		Assert.False(metaManager.UnlockGame());
		Host.Frame(1f);
		Assert.False(metaManager.RestoreTransactionsInProgress());

		Assert.True(metaManager.UnlockGame());
		Assert.False(metaManager.RestoreTransactions());
		Host.Frame(1f);
		Assert.False(metaManager.UnlockInProgress());
		Assert.False(metaManager.IsGameUnlocked());
	}

	[Fact]
	public void WithoutAMarketTheSavedFlagIsUsed()
	{
		// Built without Start, so no frame has run; the market reports unavailable and purchase
		// and restore are refused.
		MetaManager metaManager = MainScene.Build();
		Assert.False(metaManager.IsMarketAvailable());
		Assert.False(metaManager.IsGameUnlocked());
		Assert.False(metaManager.UnlockGame());
		Assert.False(metaManager.RestoreTransactions());

		SaveManager.Set("game_unlocked", true);
		Assert.True(metaManager.IsGameUnlocked());
	}
}
