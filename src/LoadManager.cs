using UnityEngine;
using Soomla.Store;

/// <summary>
/// Holds the scene's analytics, starts the store and keeps the fullscreen setting.
/// </summary>
public class LoadManager : MonoBehaviour
{
	public GoogleAnalyticsV4 googleAnalytics;

	public GoogleAnalyticsV4 GoogleAnalyticsInstance { get { return googleAnalytics; } }

	// True once the store reports that it is initialised.
	public bool StoreAvailable { get; private set; }

	public bool Fullscreen
	{
		get { return Screen.fullScreen; }
		set { Screen.fullScreen = value; }
	}

	void Start()
	{
		StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
		SoomlaStore.Initialize();
	}

	void OnDestroy()
	{
		StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
	}

	void OnStoreInitialized()
	{
		StoreAvailable = true;
	}
}
