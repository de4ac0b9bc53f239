// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: a plain stand-in, not the SDK. No ad is
// fetched or shown: LoadAd reports loaded, Show reports opened, then closed.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		/// <summary>
		/// The stand-in's own: only a test sets it, and the next load then fails with this message.
		/// </summary>
		public static string nextLoadFailure;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			string failure = nextLoadFailure;
			nextLoadFailure = null;
			if (failure != null)
			{
				AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = failure });
			}
			else
			{
				AdLoaded?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Show()
		{
			AdOpened?.Invoke(this, EventArgs.Empty);
			AdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
		}
	}
}
