/*
 * Drives one Google Mobile Ads interstitial at a time through request, load, display and close,
 * and reports each step and its timings through metaManager. SDK callbacks only set flags under
 * lock(this). Update later consumes those flags: it tears down the finished or failed ad, runs the
 * completion callbacks queued by DisplayInterstitialIfAvailable and raises onAdLoadFailed.
 * currentInterstitial stays non-null from a request until Update disposes of it, which also blocks
 * a second request in the meantime.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdManager : MonoBehaviour
{
	private const string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
	private const string AD_CATEGORY = "Ads";

	[HideInInspector]
	public MetaManager metaManager;
		
	private GoogleMobileAds.Api.InterstitialAd currentInterstitial;
	/// <summary>
	/// Completion actions for the ad being shown; Update hands them over and clears the list once
	/// the ad closes.
	/// </summary>
	private List<System.Action> currentCallbacks = new List<System.Action>();
	/// <summary>
	/// Set on each request; when true, a load failure raises onAdLoadFailed on the next Update.
	/// </summary>
	private bool interstitialRequestIfLoadFail = false;
	
	private bool interstitialLoaded;
	private bool interstitialShowing;
	private bool interstitialFinished;
	private bool interstitialFailed;
	
	/// <summary>
	/// These are DateTime ticks of 100 ns each, and timing differences are converted to whole
	/// milliseconds: 25,000,000 ticks reports 2500.
	/// </summary>
	private long adRequestTime100NS;
	private long adLoadedTime100NS;
	
	public event System.Action onAdLoadFailed;
	
	
	// Public API	
	
	public void RequestInterstitial()
	{
		RequestInterstitial(false);
	}
	
	// Returns true if will display interstitial
	public bool DisplayInterstitialIfAvailable(System.Action onInterstitialComplete)
	{
		bool willShowInterstitial = false;
		GoogleMobileAds.Api.InterstitialAd localInterstitial =  null;
		
		// Atomic check and start display
		lock (this)
		{
			// Only a loaded ad that is not already showing is displayed. The callback is stored
			// only when an ad will be shown, so a false return never leads to it being called.
			if (!interstitialShowing && currentInterstitial != null && interstitialLoaded)
			{
				interstitialShowing = true;
				willShowInterstitial = true;
				localInterstitial = currentInterstitial;
				
				if (onInterstitialComplete != null)
				{
					currentCallbacks.Add(onInterstitialComplete);
				}
			}
		}
		
		// Display interstitial if ready
		if (willShowInterstitial && localInterstitial != null)
		{
			Debug.Log("Displaying interstitial!");
			metaManager.TrackEvent(AD_CATEGORY, "Show");
			
			long nowTime100NS = System.DateTime.Now.Ticks;
			metaManager.TrackTiming(AD_CATEGORY, (long)System.Math.Floor(System.TimeSpan.FromTicks(nowTime100NS - adRequestTime100NS).TotalMilliseconds), "Request to Show Time", string.Empty);
			metaManager.TrackTiming(AD_CATEGORY, (long)System.Math.Floor(System.TimeSpan.FromTicks(nowTime100NS - adLoadedTime100NS).TotalMilliseconds), "Load to Show Time", string.Empty);
			
			localInterstitial.Show();
			return true;
		}
		
		return false;
	}
	
	
	// Internal
	
	void Update()
	{
		GoogleMobileAds.Api.InterstitialAd finishInterstitial =  null;
		List<System.Action> finishCallbacks = null;
		bool shouldFinishInterstitial = false;
		bool shouldAttemptRefresh = false;
		
		// Atomic collection of locks
		lock (this)
		{
			// Each SDK handler clears the other's flag, so only the latest report is acted on.
			if (interstitialFinished)
			{
				interstitialFinished = false;
				interstitialLoaded = false;
				
				finishInterstitial = currentInterstitial;
				currentInterstitial = null;
				
				// The callbacks are copied and the shared list cleared inside the lock, so
				// callbacks that start a new request or display work on fresh state.
				finishCallbacks = new List<System.Action>();
				for (int i = 0; i < currentCallbacks.Count; ++i)
				{
					finishCallbacks.Add(currentCallbacks[i]);
				}
				currentCallbacks.Clear();
				
				shouldFinishInterstitial = true;
			}
			else if (interstitialFailed)
			{
				if (interstitialRequestIfLoadFail)
				{
					shouldAttemptRefresh = true;
				}
				
				// The handlers are removed along with the failed ad so that any later report from
				// it does not reach this object; queued callbacks are dropped without being
				// called.
				currentInterstitial.Destroy();
				currentInterstitial.AdFailedToLoad -= this.OnInterstitialLoadFailed;
				currentInterstitial.AdClosed -= this.OnInterstitialFinished;
				currentInterstitial.AdLoaded -= this.OnInterstitialLoaded;
				currentInterstitial.AdLeftApplication -= this.OnInterstitialLeftApplication;
				currentInterstitial.AdOpened -= this.OnInterstitialOpened;
				currentInterstitial = null;
				
				currentCallbacks.Clear();
				
				interstitialLoaded = false;
				interstitialShowing = false;
				interstitialFinished = false;
				interstitialFailed = false;
			}
		}
		
		// Handle out callback to ensure no downstream re-entry caused deadlock
		if (shouldFinishInterstitial)
		{
			Debug.Log("Finishing interstitial");
			metaManager.TrackEvent(AD_CATEGORY, "Finish");
			metaManager.TrackTiming(AD_CATEGORY, (long)System.Math.Floor(System.TimeSpan.FromTicks(System.DateTime.Now.Ticks - adRequestTime100NS).TotalMilliseconds), "Total Time", string.Empty);
			
			if (finishInterstitial != null)
			{
				finishInterstitial.Destroy();
				finishInterstitial.AdFailedToLoad -= this.OnInterstitialLoadFailed;
				finishInterstitial.AdClosed -= this.OnInterstitialFinished;
				finishInterstitial.AdLoaded -= this.OnInterstitialLoaded;
				finishInterstitial.AdLeftApplication -= this.OnInterstitialLeftApplication;
				finishInterstitial.AdOpened -= this.OnInterstitialOpened;
			}
			
			if (finishCallbacks != null)
			{
				for (int i = 0; i < finishCallbacks.Count; ++i)
				{
					finishCallbacks[i]();
				}
			}
		}
		
		// Raised outside the lock; a subscriber may call RequestInterstitial again, which then
		// finds currentInterstitial cleared.
		if (shouldAttemptRefresh)
		{
			if (onAdLoadFailed != null)
			{
				onAdLoadFailed();
			}
		}
	}
	
	void OnApplicationQuit()
	{
		if (currentInterstitial != null) // Pending interstitial is destroyed without display
		{
			metaManager.TrackEvent(AD_CATEGORY, "App Close with Waiting Ad");
		}
	}
	
	public void RequestInterstitial(bool autoRequestOnLoadFail)
	{
		if (string.IsNullOrEmpty(AD_UNIT_ID))
		{
			return;
		}
		
		bool shouldRequestInterstitial = false;

		lock (this)
		{
			// Only one interstitial exists at a time; a call while one is loading, loaded or
			// showing does nothing.
			if (currentInterstitial == null)
			{
				currentInterstitial = new GoogleMobileAds.Api.InterstitialAd(AD_UNIT_ID);
				currentInterstitial.AdFailedToLoad += this.OnInterstitialLoadFailed;
				currentInterstitial.AdClosed += this.OnInterstitialFinished;
				currentInterstitial.AdLoaded += this.OnInterstitialLoaded;
				currentInterstitial.AdLeftApplication += this.OnInterstitialLeftApplication;
				currentInterstitial.AdOpened += this.OnInterstitialOpened;
				
				interstitialRequestIfLoadFail = autoRequestOnLoadFail;
				interstitialLoaded = false;
				interstitialShowing = false;
				interstitialFinished = false;
				interstitialFailed = false;
				
				shouldRequestInterstitial = true;
			}
		}
		
		if (shouldRequestInterstitial)
		{
			Debug.Log("Requesting new interstitial!");
			metaManager.TrackEvent(AD_CATEGORY, "Request");
			// Stored before LoadAd, so the load, show and total timings all measure from this
			// moment.
			adRequestTime100NS = System.DateTime.Now.Ticks;
			
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
				.AddKeyword("game")
				.AddKeyword("games")
				.AddKeyword("puzzle")
				.AddKeyword("puzzles")
				.AddKeyword("physics")
				.AddKeyword("casual")
				.AddKeyword("transplan")
				.AddKeyword("drawing")
				.Build();
			currentInterstitial.LoadAd(request);
		}
	}
	
	private void OnInterstitialLoaded(object sender, System.EventArgs args)
	{
		metaManager.TrackEvent(AD_CATEGORY, "Loaded");
		adLoadedTime100NS = System.DateTime.Now.Ticks;
		metaManager.TrackTiming(AD_CATEGORY, (long)System.Math.Floor(System.TimeSpan.FromTicks(adLoadedTime100NS - adRequestTime100NS).TotalMilliseconds), "Load Time", string.Empty);
						
		lock (this)
		{
			interstitialLoaded = true;
		}
	}
	
	private void OnInterstitialLoadFailed(object sender, System.EventArgs args)
	{
		// The SDK's failure message is reported when the arguments carry one.
		if (args != null && args is GoogleMobileAds.Api.AdFailedToLoadEventArgs)
		{
			metaManager.TrackEvent(AD_CATEGORY, "Load Failed", ((GoogleMobileAds.Api.AdFailedToLoadEventArgs)args).Message);
		}
		else
		{
			metaManager.TrackEvent(AD_CATEGORY, "Load Failed");	
		}
		
		lock (this)
		{
			interstitialFinished = false;
			interstitialFailed = true;
		}
	}
	
	private void OnInterstitialOpened(object sender, System.EventArgs args)
	{
		metaManager.TrackEvent(AD_CATEGORY, "User Click");
	}
	
	private void OnInterstitialLeftApplication(object sender, System.EventArgs args)
	{
		metaManager.TrackEvent(AD_CATEGORY, "Left App");
	}
	
	/// <summary>
	/// Closing the ad only sets a flag; teardown and callbacks happen in the next Update.
	/// </summary>
	private void OnInterstitialFinished(object sender, System.EventArgs args)
	{
		metaManager.TrackEvent(AD_CATEGORY, "Reported Finish");

		lock (this)
		{
			interstitialFailed = false;
			interstitialFinished = true;
		}
	}
}
