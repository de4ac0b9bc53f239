using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// The MetaManager stores persistent data across all scenes, and provides
/// interface for accessing the various singleton classes that manage
/// game-wide properties and interactions.
/// </summary>
public class MetaManager : MonoBehaviour
{
    public const bool PLATFORM_PC = false;
    public const bool PLATFORM_LINUX = false;

    private const string SAVE_GAME_UNLOCKED = "game_unlocked";
    public UIRoot uiRoot;
    public GameObject camerasPrefab;

	public GameObject menuGamePlayLandscapePrefab;
	public GameObject menuGamePlayPortraitPrefab;
	public GameObject menuGameWinPrefab;
	public GameObject menuGameWinNodesPrefab;

    public SoundManager soundManager;
    public MusicManager musicManager;
	public UIFont blockFont;
	public UIFont handwritingFont;

	
	[SerializeField, HideInInspector]
	public UIFont defaultBlockFont;

	[SerializeField, HideInInspector]
	public UIFont defaultHandwritingFont;
	[HideInInspector, SerializeField]
	public UIFont chineseBlockFont;
	[HideInInspector, SerializeField]
	public UIFont chineseHandwritingFont;
	
	[SerializeField, HideInInspector]
	public UIFont japaneseBlockFont;
	
	[HideInInspector, SerializeField]
	public UIFont japaneseHandwritingFont;

	[SerializeField, HideInInspector]
	public UIFont koreanBlockFont;

	[HideInInspector, SerializeField]
	public UIFont koreanHandwritingFont;

	[HideInInspector, SerializeField]
	public UIFont russianBlockFont;

	[SerializeField, HideInInspector]
	public UIFont russianHandwritingFont;

    private bool gameUnlocked = false;
    private bool gameUnlockInitialized = false;
    private bool gameUnlockInProgress = false;
    private bool restoreTransactionsInProgress = false;

	// A list of all the stages in the game, sorted by the order they must be played.
    private MetaPlayer player;
    private StageList stages;
    private List<MenuMainStageMenu> allNodes = new List<MenuMainStageMenu>();

    private MetaMenu[] menus;
	private MenuMain menuMain;

	// Track various singleton and key components
	private LoadManager loadManagerInstance;
	private SoundManager soundManagerInstance;
	private MusicManager musicManagerInstance;
	private SocialManager socialManagerInstance;
    private AdManager adManagerInstance;

    public bool isStageTest = true;
    private float adTimerS = 0;

    private const float adIntervalS = 120f;

    public static bool IsPlatformPC() { return PLATFORM_PC; }
    public static bool IsPlatformLinux() { return PLATFORM_LINUX; }

	// Accessors to other necessary singletons / components
	public MetaPlayer GetPlayer() { return player; }
    public void SetStageList(StageList list) { stages = list; }
	public StageList GetStageList() { return stages; }
    public void SetAllNodesList(MenuMainStageMenu node) { allNodes.Add(node); }
    public List<MenuMainStageMenu> GetAllNodesList() { return allNodes; }
	
	public void HideAllMenus() {
		for (int i=0; i<menus.Length; ++i) {
			menus[i].SetVisible(false);
		}
	}

	public MenuMain GetMenuMain() { return menuMain; }
	
	
	// Game menu settings that should persist across all
	public bool GetIsFullscreen() {
		return (loadManagerInstance != null) ? loadManagerInstance.Fullscreen : true;
	}
	public void SetFullscreen(bool fullscreen) {
		if (loadManagerInstance != null) {
			loadManagerInstance.Fullscreen = fullscreen;
		}
	}

	// Accessors to persistent manager data
	public GoogleAnalyticsV4 GetGoogleAnalytics() {
		return (loadManagerInstance != null) ? loadManagerInstance.GoogleAnalyticsInstance : null;
	}
	public bool IsMarketAvailable() {
		return (loadManagerInstance != null) ? loadManagerInstance.StoreAvailable : false;
	}
    public bool IsGameUnlocked() {
		// With a market, the store balance is read once and cached, and the result is written to
		// the save so it can be used when the market is unavailable. Without a market, only the
		// saved value is used.
		if (IsMarketAvailable()) {
            if (!gameUnlockInitialized) {
                // If reading the balance throws, the game counts as locked. It is still marked
                // initialized, so the store is not queried again until a purchase or restore
                // callback sets the flags.
                try {
                    gameUnlocked = (StoreInventory.GetItemBalance("no_ad_purchase") > 0);
                }
                catch (Exception) {
                    gameUnlocked = false;
                }
                gameUnlockInitialized = true;
                SaveManager.Set(SAVE_GAME_UNLOCKED, gameUnlocked, true);
            }
            return gameUnlocked;
		} else {
			return SaveManager.Get(SAVE_GAME_UNLOCKED, false);
		}
    }
    public bool UnlockGame() {
		if (IsMarketAvailable() && !IsGameUnlocked()) {
			bool unlock = false;
			// A purchase and a restore are never started together. The in-progress flag is set
			// here and cleared only by the Soomla callbacks below or by a failed call.
			lock (this) {
				if (!gameUnlockInProgress && !restoreTransactionsInProgress) {
					gameUnlockInProgress = true;
					unlock = true;
				}
			}
			
			if (unlock) {
				try {
                    // register purchase with the market
                    StoreInventory.BuyItem("no_ad_purchase");
					// A true result means the request was sent, not that the purchase succeeded.
					// The result arrives later in OnMarketPurchaseComplete.
					return true;
				}
				catch (Exception) {
					lock (this) {
						gameUnlockInProgress = false;
					}
				}
			}
		}
        return false;
    }
    public bool RestoreTransactions() {
		if (IsMarketAvailable()) {
			bool restore = false;
			// This uses the same guard as UnlockGame, so a restore is refused while a purchase is
			// pending, and the other way round.
			lock (this) {
				if (!gameUnlockInProgress && !restoreTransactionsInProgress) {
					restoreTransactionsInProgress = true;
					restore = true;
				}
			}
			
			if (restore) {
				try {
                    // restore previous purchases from the market
                    SoomlaStore.RestoreTransactions();
					return true;
				}
				catch (Exception) {
					lock (this) {
						restoreTransactionsInProgress = false;
					}
				}
			}
		}
		return false;
    }
    public bool UnlockInProgress() {
		return gameUnlockInProgress;
    }
    public bool RestoreTransactionsInProgress() {
		return restoreTransactionsInProgress;
    }
    
	public SoundManager GetSoundManager() { return soundManagerInstance; }
	public MusicManager GetMusicManager() { return musicManagerInstance; }
	public SocialManager GetSocialManager() { return socialManagerInstance; }
    public AdManager GetAdManager() { return adManagerInstance; }
    

    public bool ShowAd() {
        // Once the ad-free item is owned, ShowAd is always false, whatever the timer says.
        if (IsGameUnlocked()) {
            return false;
        }

        return adTimerS >= adIntervalS;
    }
    public void ResetAdTime() { adTimerS = 0; }

    public void TrackEvent(string category, string action, string label = "", long value = 0) {
		if (null != loadManagerInstance) {
			GoogleAnalyticsV4 analytics = loadManagerInstance.GoogleAnalyticsInstance;
			if (null != analytics) {
				analytics.LogEvent(category, action, label, value);
			}
		}
	}

	public void TrackTiming(string category, long timingInterval, string name, string label) {
		if (null != loadManagerInstance) {
			GoogleAnalyticsV4 analytics = loadManagerInstance.GoogleAnalyticsInstance;
			if (null != analytics) {
				analytics.LogTiming(category, timingInterval, name, label);
			}
		}
	}	
	
	public bool CheckUnlockLevel(StageList stageList, 
        MetaPlayer player )
	{
	    
		// Only the first locked level in list order is unlocked on each call. True means one level
		// was unlocked; false means none were locked.
		int levelCount = stageList.GetLength();
		
		for( int i = 0; i < levelCount; ++i )
		{
			string name = stageList.GetNameAtIndex(i);
		    int unlockStatus = player.GetLevelUnlockStatus(name);
			if( MetaPlayer.LEVEL_LOCKED == unlockStatus )
			{
                player.SetLevelUnLocked(name);
				return true;
			}
		}
		return false;
    }	

    /// <summary>
    /// This function is responsible for completing an unlocking the material trees
    /// </summary>
    public List<MenuMainStageMenu> CheckUnlockNodes(MetaManager.StageList stageList,
         MetaPlayer player)
    {

        // Create the list of nodes we will return
        List<MenuMainStageMenu> unlockNodes = new List<MenuMainStageMenu>();
        
        // Grab the total number of levels
        int totalLevels = stageList.GetLength();

        // Calculate the percentage complete
        float percentageIsComplete = GetCompletionPercentage(stageList, totalLevels, player);


        // If the player is at least 50% complete
        if (percentageIsComplete >= 0.50f)
        {
            // Get the head node list
            MenuMainStageMenu rootNode = stageList.GetRootNode();
            List<MenuMainStageMenu> nextNodeList = rootNode.GetNextNodeList();
            
           
            // For all the next node list, loop through and check for the unlocking material tree
            for (int i = 0; i < nextNodeList.Count; ++i)
            {
                List<MenuMainStageMenu> subTreePrevNodeList = nextNodeList[i].GetPrevNodeList();
                MetaManager.StageList tempStageListPrevSubTree = null;
                List<bool> boolList = new List<bool>();
                bool canUnlock = true;
                MetaManager.StageList currentStage = nextNodeList[i].GetStageList();

                // If the current sub-tree has already been unlocked then skip
                if (MetaPlayer.LEVEL_UNLOCKED == player.GetLevelUnlockStatus(currentStage.GetNameAtIndex(0)))
                    continue;


                // This is the test to check if we are able to unlock material sub-trees
                // The logic routine is the same as all other nodes, but we check the combination 
                // of its prev sub-nodes

                // First we calculate the percent complete status of all its subnodes
                for (int ii = 0; ii < subTreePrevNodeList.Count; ++ii)
                {
                    tempStageListPrevSubTree = subTreePrevNodeList[ii].GetStageList();
                    int tempTotalLevels = tempStageListPrevSubTree.GetLength();
                    float tempPercentComplete = GetCompletionPercentage(tempStageListPrevSubTree, tempTotalLevels, player);

                    if (tempPercentComplete >= 0.50f)
                        boolList.Add(true);
                    else
                        boolList.Add(false);
                }

                // Now we check whether there are any that have failed. If we have then we 
                // determine that we cannot unlock the current material sub-tree
                for (int g = 0; g < boolList.Count; ++g)
                {
                    if (boolList[g] == false)
                        canUnlock = false;
                }

                if (canUnlock)
                {
                    // We now will unlock the first two levels of the material tree
                    player.SetLevelUnLocked(nextNodeList[i].GetStageList().GetNameAtIndex(0));
                    player.SetLevelUnLocked(nextNodeList[i].GetStageList().GetNameAtIndex(1));

                    // Finally we want to add the material tree to the return list. 
                    // (This will signal our unlock sequence)
                    unlockNodes.Add(nextNodeList[i]);
                }
            }
        }

        // And we are done! 
        return unlockNodes;
    }

    /// <summary>
    /// Helper function to get the completion percentage of the current stage list 
    /// </summary>
    private float GetCompletionPercentage(StageList stageList, int totalLevels, MetaPlayer player)
    {
        // Counts the number of stages we have completed
        int stageCompletedCount = 0;

        // Goes through all the levels and counts how many are complete
        for (int i = 0; i < totalLevels; ++i)
        {
            string name = stageList.GetNameAtIndex(i);
            int completionStatus = player.GetLevelCompletionStatus(name);

            if (MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR == completionStatus || MetaPlayer.LEVEL_COMPLETE_OVER_PAR == completionStatus)
                stageCompletedCount++;
        }

        // Return the percent that we are complete
        return ((float)stageCompletedCount / totalLevels);
    }


    /// <summary>
    /// This function is responsible for evaluating/unlocking the basic nodes in the game
    /// </summary>
    public List<MenuMainStageMenu> CheckUnlockBasicNodes(MetaManager.StageList stageList,
         MetaPlayer player)
    {

        // Create the list of nodes we will return
        List<MenuMainStageMenu> unlockNodes = new List<MenuMainStageMenu>();
            
        // If the player has completed all levels in the stage (including basic), then check for the
        // next unlock sequence
        if (stageList.GetLength() == stageList.GetCompleteCount(player))
        {
            // Get the head node list
            MenuMainStageMenu rootNode = stageList.GetRootNode();
            List<MenuMainStageMenu> nextNodeList = rootNode.GetNextNodeList();
            
            // For all the next node list, loop through and unlock the levels defined by them
            for (int i = 0; i < nextNodeList.Count; ++i)
            {
                MetaManager.StageList nextStageList = nextNodeList[i].GetStageList();

                // We unlock the first two levels of the next stage list
                player.SetLevelUnLocked(nextStageList.GetNameAtIndex(0));
                // Each next stage list needs at least two levels.
                player.SetLevelUnLocked(nextStageList.GetNameAtIndex(1));

                // Add the node to our return list
                unlockNodes.Add(nextNodeList[i]);
            }
                
        }

        return unlockNodes;
    }

    /// <summary>
    /// Helper function to determine whether a stage list is complete 
    /// </summary>
    public bool CheckNodeComplete(StageList stageList,
         MetaPlayer player)
    {
        // default result
        bool result = false;
        string[] stageNames = stageList.GetNameArray();
        
        // For everyone in the list, check if they have been complete
        for (int i = 0; i < stageList.GetLength(); ++i)
        {
            // We mark the result as incomplete if there are any levels unplayed or incomplete
            if (player.GetLevelCompletionStatus(stageNames[i]) == MetaPlayer.LEVEL_INCOMPLETE || 
                player.GetLevelCompletionStatus(stageNames[i]) == MetaPlayer.LEVEL_UNPLAYED)
            {
                result = false;
                break;
            }
            // Mark as complete if we have reaching the last 
            else
                result = true;
        }

        return result;
    }
    void Awake()
    {
        // Destroy this object if one already exists
        if (2 <= GameObject.FindObjectsOfType(typeof(MetaManager)).Length)
        {
            DestroyImmediate(this);
            return;
        }

        // Create the player which needs persistent saved data
		player = MetaPlayer.Create(isStageTest);

        // Initialize singleton behaviors
		soundManagerInstance = Instantiate( soundManager, Vector3.zero, Quaternion.identity ) as SoundManager;
		soundManagerInstance.transform.parent = this.transform;
        soundManagerInstance.SoundEnabled = SaveManager.Get<bool>( "Sound Save", true );
		
        musicManagerInstance = Instantiate( musicManager, Vector3.zero, Quaternion.identity ) as MusicManager;
		musicManagerInstance.transform.parent = this.transform;
        musicManagerInstance.MusicEnabled = SaveManager.Get< bool >( MenuMainOptionsMenu.SAVE_MUSIC, true );
        musicManagerInstance.MusicVolume = 0.5f;

        // fonts
        string currentLanguage = LocalizationManager.CurrentLanguage;        
        // The language is compared against SystemLanguage enum names, so
        // LocalizationManager.CurrentLanguage must use the same spelling. The replacement is set
        // on the shared font, so every label using blockFont or handwritingFont switches with it.
        if (currentLanguage == SystemLanguage.Chinese.ToString())
        {
            blockFont.replacement = chineseBlockFont;
            handwritingFont.replacement = chineseHandwritingFont;
        }
        else if (currentLanguage == SystemLanguage.Japanese.ToString())
        {
            blockFont.replacement = japaneseBlockFont;
            handwritingFont.replacement = japaneseHandwritingFont;
        }
        else if (currentLanguage == SystemLanguage.Korean.ToString())
        {
            blockFont.replacement = koreanBlockFont;
            handwritingFont.replacement = koreanHandwritingFont;
        }
        else if (currentLanguage == SystemLanguage.Russian.ToString())
        {
            blockFont.replacement = russianBlockFont;
            handwritingFont.replacement = russianHandwritingFont;
        }
        else
        {
            // Any other language restores the default fonts.
            if (this.blockFont.replacement != this.defaultBlockFont)
                this.blockFont.replacement = this.defaultBlockFont;
            if (this.handwritingFont.replacement != this.defaultHandwritingFont)
                this.handwritingFont.replacement = this.defaultHandwritingFont;
        }

		// Note: ad, store, analytics managers contingent on AppStore / Android
		if (!isStageTest)
		{
            loadManagerInstance = GameObject.FindObjectOfType(typeof(LoadManager)) as LoadManager;
			socialManagerInstance = GameObject.FindObjectOfType(typeof(SocialManager)) as SocialManager;
			if (null != socialManagerInstance) {
				socialManagerInstance.transform.parent = this.transform;
			}
			
            // Initialize Ad Manager singleton
            adManagerInstance = new GameObject().AddComponent<AdManager>();
            adManagerInstance.name = "AdManager";
            adManagerInstance.transform.parent = this.transform;
            adManagerInstance.onAdLoadFailed += OnAdLoadFailed;
            adManagerInstance.metaManager = this;

	        // Initialize the Android Marketplace
			StoreEvents.OnMarketPurchase += OnMarketPurchaseComplete;
	        StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCanceled;
	        StoreEvents.OnUnexpectedErrorInStore += OnMarketPurchaseError;
            StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
		}


        // Build the UI root if it doesn't already exist
        if (null == uiRoot)
        {
            // An existing UIRoot in the scene is used first. The cameras prefab is only
            // instantiated when the scene has none.
            uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;

            // Instantiate the UI root if it does not exist in this scene
            if (null == uiRoot)
            {
                GameObject uiRootGameObject = Instantiate(camerasPrefab) as GameObject;
                uiRoot = uiRootGameObject.GetComponentInChildren<UIRoot>();
            }
        }

        // Create all of the menus that we know ahead of time we will need
        List<MetaMenu> createdMenus = new List<MetaMenu>();
        menuGamePlayLandscape = CreateMenu<GamePlayUI>(uiRoot, menuGamePlayLandscapePrefab, ref createdMenus);
        menuGamePlayPortrait = CreateMenu<GamePlayUI>(uiRoot, menuGamePlayPortraitPrefab, ref createdMenus);
        menuGameWin = CreateMenu<MenuGameWin>(uiRoot, menuGameWinPrefab, ref createdMenus);
        if (!isStageTest)
        {
            // Main menu needs to be preconstructed in every scene for this sort of rendering to happen it seems
            menuMain = RegisterMenu<MenuMain>(GameObject.FindObjectOfType(typeof(MenuMain)) as MenuMain, ref createdMenus);	
            menuGameWinNodes = CreateMenu<MenuGameWinNodes>(uiRoot, menuGameWinNodesPrefab, ref createdMenus);


        }
        // Copy created menus into array list
        menus = createdMenus.ToArray();

        // Always reset ad timer on awake
        ResetAdTime();
        
        // We create a dummy stagelist for test stages
        if (isStageTest)
        {
            // Test stages get a single placeholder stage list so that code reading the stage list
            // has something to work with.
            string[] dummyStageNames = new string[] { "dummy" };
            string[] dummyStageDisplayNames = new string[] { "dummy" };

            stages = new StageList(dummyStageNames, dummyStageDisplayNames);
        }
    }

    void Update()
    {
		// Request an interstitial shortly before the next ad is due
		if (null != adManagerInstance && !IsGameUnlocked())
		{
			// The interstitial is requested 15 seconds before an ad is due, at 105 of the 120
			// seconds. The request repeats every frame until ResetAdTime brings the timer back
			// under 105.
			if (adTimerS >= adIntervalS - 15f)
			{
                adManagerInstance.RequestInterstitial();
			}
		}
		// The ad timer only runs while a gameplay menu is visible, so time spent in other menus
		// never counts toward the 120 second interval.
		if (menuGamePlayPortrait.IsVisible() || menuGamePlayLandscape.IsVisible())
		{
            adTimerS += Time.deltaTime;
        }
    }

    /// <summary>
    /// Called after normal update events, this function sets the visibility
    /// of menus in the GUI layer.
    /// </summary>
    void LateUpdate()
    {
        for (int i = 0; i < menus.Length; ++i)
        {
            MetaMenu menu = menus[i];

            // Make sure the menu visibility aligns with its game object activity.
            if (menu.IsVisible() != menu.gameObject.activeSelf) {
                menu.gameObject.SetActive(menu.IsVisible());
                menu.OnVisibilityChanged();
                Screen.showCursor = true;
            }
        }
    }


    #region Soomla Events

    void OnMarketPurchaseComplete(PurchasableVirtualItem item, string payload, Dictionary<string, string> extras)
    {
        // Only the ad-free item unlocks the game. Any purchase callback still ends both the
        // pending purchase and the pending restore.
        if (item.ID == "no_ad_purchase" && item.GetBalance() > 0)
        {
            gameUnlockInitialized = true;
            gameUnlocked = true;
            SaveManager.Set(SAVE_GAME_UNLOCKED, true, true);
        }
        lock (this)
        {
            gameUnlockInProgress = false;
            restoreTransactionsInProgress = false;
        }
    }
    void OnMarketPurchaseCanceled(PurchasableVirtualItem item)
    {
        lock (this)
        {
            gameUnlockInProgress = false;
            restoreTransactionsInProgress = false;
        }
    }
    void OnMarketPurchaseError(string message)
    {
        lock (this)
        {
            gameUnlockInProgress = false;
            restoreTransactionsInProgress = false;
        }
    }
    void OnRestoreTransactionsFinished(bool success)
    {
        // A restore unlocks only when it succeeded and the item balance is now positive. A failed
        // restore still clears the flags.
        if (success && 
            StoreInventory.GetItemBalance("no_ad_purchase") > 0)
        {
            gameUnlockInitialized = true;
            gameUnlocked = true;
            SaveManager.Set(SAVE_GAME_UNLOCKED, true, true);
        }
        lock (this)
        {
            gameUnlockInProgress = false;
            restoreTransactionsInProgress = false;
        }
    }

    #endregion Soomla Events

	void OnAdLoadFailed()
    {
		// Pull the ad timer back so that a new ad is polled for later
        adTimerS = Mathf.Min(adTimerS, 90f);
    }


    private static ObjectType CreateMenu<ObjectType>(UIRoot uiRoot, GameObject menuPrefab, ref List<MetaMenu> menuList) where ObjectType : MetaMenu
    {
        // Register the menu so we can update visibility status
        GameObject newMenuGameobject = NGUITools.AddChild(uiRoot.gameObject, menuPrefab);
        return RegisterMenu<ObjectType>(newMenuGameobject.GetComponent<ObjectType>(), ref menuList);
    }

    private static ObjectType RegisterMenu<ObjectType>(ObjectType menu, ref List<MetaMenu> menuList) where ObjectType : MetaMenu
    {
        // Menus are activated so that their Awake and Start run. The visible flag starts false, so
        // the first LateUpdate then deactivates them until they are shown.
        menu.gameObject.SetActive(true);
        menuList.Add(menu);
        return menu;
    }


    public GamePlayUI menuGamePlayLandscape { get; private set; }
	public GamePlayUI menuGamePlayPortrait { get; private set; }
    public MenuGameWin menuGameWin { get; private set; }
    public MenuGameWinNodes menuGameWinNodes { get; private set; }


    /// <summary>
    /// Utility class to make it easier to checkout levels in a certain order
    /// </summary>
    public class StageList
    {
        private string[] displayNames;
        private string[] names;
        private int current = 0;
        private MenuMainStageMenu rootNode; // used to hold the unlock tree path

        public StageList(string[] stageNames, string[] stageDisplayNames)
        {
            this.displayNames = stageDisplayNames;
            this.names = stageNames;
            current = 0;
        }

        public void Next()
        {
            current = GetNextNumber();
        }

        public void Prev()
        {
            // Prev wraps from the first stage to the last, and Next wraps from the last to the
            // first.
            if (--current < 0)
            {
                current = names.Length - 1;
            }
        }

        public void SetCurrentStage(string stageName)
        {
            int index = System.Array.FindIndex(names, name => name.Equals(stageName));
            if (index >= 0)
            {
                current = index;
            }
            else
            {
                Debug.Log(string.Format("Stage {0} not found in stage list!", stageName));
            }
        }

        public void SetRootNode(MenuMainStageMenu node)
        {
            rootNode = node;
        }

        public void LoadCurrentStage()
        {
            Application.LoadLevelAdditive(this.GetCurrentName());
        }
        public string GetCurrentName()
        {
            return names[current];
        }
        public string GetNameAtIndex(int index)
        {
            return names[index];
        }
        public string GetCurrentDisplayName()
        {
            return displayNames[current];
        }
        public string GetDisplayName(int index)
        {
            return displayNames[index];
        }
        public int GetCurrentNumber()
        {
            return current;
        }

        public int GetNextNumber()
        {
            // An empty names array makes this modulo by zero, which throws.
            return (current + 1) % names.Length;
        }

        /// <summary>
        /// This returns the index of the first unlocked, unbeaten stage, starting at current and
        /// wrapping once around the list, or -1 if there is none.
        /// </summary>
        public int GetNextUnbeaten(MetaPlayer player)
        {
            // Start searching at current level
            int testIndex = current;
            if (IsUnlockedAndUnbeaten(player, testIndex))
            {
                return testIndex;
            }

            // Look forward
            testIndex = this.GetNextNumber();
            while (testIndex != current)
            {
                if (IsUnlockedAndUnbeaten(player, testIndex))
                {
                    return testIndex;
                }
                testIndex = (testIndex + 1) % names.Length;
            }

            // No more levels.
            return -1;
        }

        public int GetLength()
        {
            return names.Length;
        }

        public bool IsComplete(MetaPlayer player)
        {
	        return GetLength() == GetCompleteCount(player);
        }
        
        public int GetCompleteCount(MetaPlayer player)
        {
	        int completedCount = 0;
            for(int i = 0; i < names.Length; i++)
            {
                int levelCompleteStatus = player.GetLevelCompletionStatus( names[i] );
    	        if(MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR == levelCompleteStatus ||
    		        MetaPlayer.LEVEL_COMPLETE_OVER_PAR == levelCompleteStatus)
                {
                    ++completedCount;
                }
            }
            return completedCount;
        }
        /// <summary>
        /// This function will return the array of strings for all the names in the stage
        /// </summary>
        public string[] GetNameArray()
        {
            return names;
        }

        /// <summary>
        /// This function will return the root node for the current stage
        /// </summary>
        public MenuMainStageMenu GetRootNode()
        {
            return rootNode;
        }

        public bool isStageLoaded()
        {
            return (null != GameObject.FindObjectOfType(typeof(GamePlayManager)));
        }

        private bool IsUnlockedAndUnbeaten(MetaPlayer player, int stageIndex)
        {
            int unlockStatus = player.GetLevelUnlockStatus(names[stageIndex]);
            int completionStatus = player.GetLevelCompletionStatus(names[stageIndex]);
            // Unbeaten means a status below LEVEL_COMPLETE_OVER_PAR, which is unplayed (0) or
            // incomplete (1).
            return MetaPlayer.LEVEL_UNLOCKED == unlockStatus && completionStatus < MetaPlayer.LEVEL_COMPLETE_OVER_PAR;
        }
    }
}

public class MetaMenu : MonoBehaviour
{
    // Menu-specific camera
    public Camera uiCamera;

    // Resources used by all menus
    public MetaManager metaManager { get; private set; }
	protected Transform uiCameraXform { get; private set; }
    protected Transform xform { get; private set; }

    // Visibility status
    private bool visible;

    public void SetVisible(bool visible) { this.visible = visible; }
    public bool IsVisible() { return visible; }
    public virtual void OnVisibilityChanged() { }
    protected virtual void OnStart() { }

    void Awake()
    {
        xform = transform;
    }

    void Start()
    {
        metaManager = FindObjectOfType( typeof( MetaManager ) ) as MetaManager;

        if (null == uiCamera)
        {
            uiCamera = (FindObjectOfType(typeof(UICamera)) as UICamera).camera;
        }
		
		uiCameraXform = uiCamera.transform;
        OnStart();
        
        // localize all text
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            UILabel label = labels[i];
            // Only label texts that LocalizationManager marks as needing it are replaced with the
            // localized string. This runs once, after OnStart.
            if (LocalizationManager.NeedsLocalization(label.text))
            {
                label.text = LocalizationManager.GetString(label.text);
            }
        }
    }
}

public class MetaPlayer
{
    public static string HINT_TOTAL = "Hint total";
    public static string LEVEL_UNLOCK_STATUS = "Level Unlock Status";
    public static string LEVEL_COMPLETION_STATUS = "Level Completion Status";
    /// <summary>
    /// Unlock status and completion status are separate saved keys, so their values overlap: 0
    /// means both locked and unplayed. The completion values are ordered, and GetNextUnbeaten
    /// relies on that order.
    /// </summary>
    public static int LEVEL_LOCKED = 0;
    public static int LEVEL_UNLOCKED = 1;
    public static int LEVEL_UNPLAYED = 0;
    public static int LEVEL_INCOMPLETE = 1;
    public static int LEVEL_COMPLETE_OVER_PAR = 2;
    public static int LEVEL_COMPLETE_AT_UNDER_PAR = 3;
	public static string TOTAL_LEVELS_COMPLETED = "Total Levels Completed";
	public static string TOTAL_LEVELS_COMPLETED_AT_UNDER_PAR = "Total Levels Completed At Or Under Par";
	public static string TOTAL_PINS_USED = "Total Pins Used";
	public static string TOTAL_BLOCKS_NUDGED = "Total Blocks Nudged";
	public static string TOTAL_BLOCKS_REMOVED = "Total Blocks Removed";
	
    
    private int hintCreditsDefault = 2;
    private bool isStageTest = false;
    
    private MetaPlayer() { }

    public static MetaPlayer Create(bool isStageTest)
    {
        // In stage test mode every getter returns a fixed value and every setter does nothing, so
        // nothing is saved.
        return new MetaPlayer() { isStageTest = isStageTest };
    }

    public void AddHintCredit()
    {
        if (isStageTest)
            return;
            
        int total = GetHintCreditCount();
        ++total;
        SaveManager.Set<int>(HINT_TOTAL, total);
    }
    
    public void SubtractHintCredit()
    {
        if (isStageTest)
            return;
            
        int total = GetHintCreditCount();
        // The hint count never goes below 0.
        total = Mathf.Max(0, --total);
        SaveManager.Set<int>(HINT_TOTAL, total);
    }
    
    public int GetHintCreditCount()
    {
        if (isStageTest)
            return 10;
            
        return SaveManager.Get<int>(HINT_TOTAL, hintCreditsDefault);
    }    
    
    public int GetLevelUnlockStatus(string levelName)
    {
        if (isStageTest)
            return 1;
        else
            return SaveManager.Get<int>(LEVEL_UNLOCK_STATUS + levelName, LEVEL_LOCKED);
    }

    public void SetLevelLocked(string levelName)
    {
        if (isStageTest)
            return;
            
        SaveManager.Set<int>(LEVEL_UNLOCK_STATUS + levelName, LEVEL_LOCKED);
    }

    public void SetLevelUnLocked(string levelName)
    {
        if (isStageTest)
            return;
            
        int unlockStatus = GetLevelUnlockStatus(levelName);
        if (unlockStatus == LEVEL_LOCKED)
        {
            SaveManager.Set<int>(LEVEL_UNLOCK_STATUS + levelName, LEVEL_UNLOCKED);
        }
    }

    public int GetLevelCompletionStatus(string levelName)
    {
        if (isStageTest)
            return 0;
        else
            return SaveManager.Get<int>(LEVEL_COMPLETION_STATUS + levelName, LEVEL_UNPLAYED);
    }

	public void SetLevelIncomplete(string levelName)
	{
        if (isStageTest)
            return;
            
		int completionStatus = GetLevelCompletionStatus(levelName);
		if (completionStatus != LEVEL_INCOMPLETE)
		{
			SaveManager.Set<int>(LEVEL_COMPLETION_STATUS + levelName, LEVEL_INCOMPLETE);
		}
	}
	
	
    public void SetLevelCompletedOverPar(string levelName)
    {
        if (isStageTest)
            return;
            
        int completionStatus = GetLevelCompletionStatus(levelName);
	    // A level completed at or under par is never downgraded to over par, and a level counts once.
	    if (completionStatus != LEVEL_COMPLETE_AT_UNDER_PAR && completionStatus != LEVEL_COMPLETE_OVER_PAR)
	    {
	        SaveManager.Set<int>(LEVEL_COMPLETION_STATUS + levelName, LEVEL_COMPLETE_OVER_PAR);
	        IncrementTotalLevelsCompleted();
	    }
	}

	
    public void SetLevelCompletedAtUnderPar(string levelName)
    {
        if (isStageTest)
            return;
            
        int completionStatus = GetLevelCompletionStatus(levelName);
	    // The totals increase only the first time a level reaches at or under par; a level already
	    // completed over par is counted as completed already.
	    if (completionStatus != LEVEL_COMPLETE_AT_UNDER_PAR)
	    {
	        SaveManager.Set<int>(LEVEL_COMPLETION_STATUS + levelName, LEVEL_COMPLETE_AT_UNDER_PAR);
	        if (completionStatus != LEVEL_COMPLETE_OVER_PAR)
	            IncrementTotalLevelsCompleted();
	        IncrementTotalLevelsCompletedAtUnderPar();
	    }
    }

    public bool IsComplete(string stage)
    {
        int completionStatus = GetLevelCompletionStatus(stage);
        return LEVEL_COMPLETE_OVER_PAR == completionStatus || LEVEL_COMPLETE_AT_UNDER_PAR == completionStatus;
    }
    
    /// <summary>
    /// This function will get the total number of levels that the user has finished
    /// </summary>
    public int GetTotalLevelsCompleted()
    {
        if (isStageTest)
            return 0;
        
        return SaveManager.Get<int>(TOTAL_LEVELS_COMPLETED, 0);
    }
    
    /// <summary>
    /// This function will increment the number of total number of levels completed
    /// </summary>
    public void IncrementTotalLevelsCompleted()
    {
        if (isStageTest)
            return;

        int currentLevelsCompleted = SaveManager.Get<int>(TOTAL_LEVELS_COMPLETED, 0);
        ++currentLevelsCompleted;
        SaveManager.Set<int>(TOTAL_LEVELS_COMPLETED, currentLevelsCompleted);
    }
    
    /// <summary>
    /// This function will return the total number of levels completed at or under par
    /// </summary>
    public int GetTotalLevelsCompletedAtUnderPar()
    {
        if (isStageTest)
            return 0;

        return SaveManager.Get<int>(TOTAL_LEVELS_COMPLETED_AT_UNDER_PAR, 0);
    }
    
    /// <summary>
    /// This function will increment the number of total levels completed at or under par
    /// </summary>
    public void IncrementTotalLevelsCompletedAtUnderPar()
    {
        if (isStageTest)
            return;

        int currentLevelsCompletedAtUnderPar = SaveManager.Get<int>(TOTAL_LEVELS_COMPLETED_AT_UNDER_PAR, 0);
        ++currentLevelsCompletedAtUnderPar;
        SaveManager.Set<int>(TOTAL_LEVELS_COMPLETED_AT_UNDER_PAR, currentLevelsCompletedAtUnderPar);
    }

    /// <summary>
    /// This function will return the total number of pins that the user has used (either solution or placed pins)
    /// </summary>
    public int GetTotalPinsUsed()
    {
        if (isStageTest)
            return 0;
        
        return SaveManager.Get<int>(TOTAL_PINS_USED, 0);
    }
    
    public void IncrementTotalPinsUsed()
    {
        if (isStageTest)
            return;
            
        int currentNumberOfPinsUsed = GetTotalPinsUsed();
        ++currentNumberOfPinsUsed;
        SaveManager.Set<int>(TOTAL_PINS_USED, currentNumberOfPinsUsed);
    }

    /// <summary>
    /// This function gets the total amount of blocks that a user has moved (nudged)
    /// </summary>
    public int GetTotalBlocksNudged()
    {
        if (isStageTest)
            return 0;
        
        return SaveManager.Get<int>(TOTAL_BLOCKS_NUDGED, 0);
    }
    
    /// <summary>
    /// This function increments the total number of blocks that the user has moved
    /// </summary>
    public void IncrementTotalBlocksNudged()
    {
        if (isStageTest)
            return;
            
        int currentNumberOfBlocksNudged = GetTotalBlocksNudged();
        ++currentNumberOfBlocksNudged;
        SaveManager.Set<int>(TOTAL_BLOCKS_NUDGED, currentNumberOfBlocksNudged);
    }

    /// <summary>
    /// This function gets the total blocks that the user has removed 
    /// </summary>
    public int GetTotalBlocksRemoved()
    {
        if (isStageTest)
            return 0;
        
        return SaveManager.Get<int>(TOTAL_BLOCKS_REMOVED, 0);
    }
    
    /// <summary>
    /// This function increments the total number of blocks removed
    /// </summary>
    public void IncrementTotalBlocksRemoved()
    {
        if (isStageTest)
            return;
            
        int currentNumberOfBlocksRemoved = GetTotalBlocksRemoved();
        ++currentNumberOfBlocksRemoved;
        SaveManager.Set<int>(TOTAL_BLOCKS_REMOVED, currentNumberOfBlocksRemoved);
    }



    /// <summary>
    /// A fix for user save data 
    /// </summary>
    public static void FixSaveData()
    {
        // The tenth level is checked before the ninth, so one call unlocks at most one step at
        // each of these two points, based on completion data that already exists.
        if (IsBeaten("hard-09") && LEVEL_LOCKED == SaveManager.Get<int>(LEVEL_UNLOCK_STATUS + "hard-10", LEVEL_LOCKED))
            SaveManager.Set<int>(LEVEL_UNLOCK_STATUS + "hard-10", MetaPlayer.LEVEL_UNLOCKED);
        
        if (IsBeaten("hard-08") && LEVEL_LOCKED == SaveManager.Get<int>(LEVEL_UNLOCK_STATUS + "hard-09", LEVEL_LOCKED))
            SaveManager.Set<int>(LEVEL_UNLOCK_STATUS + "hard-09", MetaPlayer.LEVEL_UNLOCKED);
    }
    
    private static bool IsBeaten(string stageName)
    {
        int completionStatus = SaveManager.Get<int>(LEVEL_COMPLETION_STATUS + stageName, LEVEL_UNPLAYED);
        return LEVEL_COMPLETE_OVER_PAR == completionStatus || LEVEL_COMPLETE_AT_UNDER_PAR == completionStatus;
    }
}
