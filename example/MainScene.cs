/*
 * Creates every root of the main scene inactive and fills it through Root and Child, setting its
 * components' fields. Only then does it activate the roots, so the host sends Awake and OnEnable
 * after all references are in place. Prefabs made by Host.Prefab hang off the managers' fields;
 * they stay outside the scene and are not woken. Node and Link build a small stage tree under
 * MenuMain. Start and Update come only once the caller runs frames with Host.Frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the main scene as its scene file and prefabs hold it, on an Amazon Android device. Each scene object is
/// filled while inactive, then woken, the MetaManager last, as a loaded scene is.
/// </summary>
public static class MainScene
{
	public static MetaManager Build()
	{
		// Fixes the device so Utils.IsPlatformAndroidAmazon holds: the platform is Android and
		// "Amazon Fire" starts with "Amazon".
		Application.platform = RuntimePlatform.Android;
		SystemInfo.deviceModel = "Amazon Fire";
		List<GameObject> roots = new List<GameObject>();

		// Root creates the object inactive, so AddComponent below does not wake LoadManager before
		// googleAnalytics is set.
		GameObject loadObject = Root("LoadManager", roots);
		loadObject.AddComponent<LoadManager>().googleAnalytics = loadObject.AddComponent<GoogleAnalyticsV4>();
		Root("SocialManager", roots).AddComponent<SocialManager>();

		GameObject menuMainObject = Root("MenuMain", roots);
		menuMainObject.AddComponent<MenuMain>();
		Child(menuMainObject, "Play").AddComponent<UILabel>().text = "menu.play";
		Child(menuMainObject, "Version").AddComponent<UILabel>().text = "v1.0";
		AchievementsMenu achievementsMenu = Child(menuMainObject, "Achievements").AddComponent<AchievementsMenu>();
		achievementsMenu.scrollViewTable = Child(achievementsMenu.gameObject, "Table").AddComponent<UITable>();
		achievementsMenu.achievementItemPrefab = AchievementRow();
		MenuMainStageMenu basic = Node(menuMainObject, "Basic", "basic", 4);
		MenuMainStageMenu wood = Node(menuMainObject, "Wood", "wood", 3);
		MenuMainStageMenu metal = Node(menuMainObject, "Metal", "metal", 3);
		MenuMainStageMenu mixed = Node(menuMainObject, "Mixed", "mixed", 3);
		// The links form a diamond: Basic leads to Wood and Metal, and both lead to Mixed, so
		// Mixed has two previous nodes.
		Link(basic, wood);
		Link(basic, metal);
		Link(wood, mixed);
		Link(metal, mixed);

		GameObject popUpObject = Root("AchievementPopUp", roots);
		AchievementPopUp popUp = popUpObject.AddComponent<AchievementPopUp>();
		popUp.icon = Child(popUpObject, "Icon").AddComponent<UITexture>();
		popUp.label = Child(popUpObject, "Label").AddComponent<UILabel>();
		popUp.tweenIn = popUpObject.AddComponent<UITweener>();
		popUp.tweenOut = popUpObject.AddComponent<UITweener>();
		// Disabled so neither tween advances in Update until PlayForward enables it.
		popUp.tweenIn.enabled = popUp.tweenOut.enabled = false;
		popUp.tweenIn.onFinished = popUp.OnTweenInFinished;
		popUp.tweenOut.onFinished = popUp.OnTweenOutFinished;

		GameObject stageObject = Root("Stage", roots);
		GameAnnotationPath path = stageObject.AddComponent<GameAnnotationPath>();
		path.markerPrefab = Host.Prefab("Marker");
		path.markerLength = 0.2f;
		path.gapLength = 0.1f;
		Child(stageObject, "Goal Block").AddComponent<GamePlayBlock>().IsGoalBlock = true;

		// Added to roots last, so the activation loop wakes it after every other root. A stage
		// node's Start finds it with FindObjectOfType, which sees only live objects, and all roots
		// are live by the first frame.
		MetaManager metaManager = Root("MetaManager", roots).AddComponent<MetaManager>();
		metaManager.isStageTest = false;
		metaManager.soundManager = Host.Prefab("SoundManager").AddComponent<SoundManager>();
		metaManager.musicManager = Host.Prefab("MusicManager").AddComponent<MusicManager>();
		GameObject cameras = Host.Prefab("Cameras");
		Child(cameras, "UI Root").AddComponent<UIRoot>();
		GameObject uiCamera = Child(cameras, "UI Camera");
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		metaManager.camerasPrefab = cameras;
		metaManager.menuGamePlayLandscapePrefab = Menu<GamePlayUI>("GamePlay Landscape");
		metaManager.menuGamePlayPortraitPrefab = Menu<GamePlayUI>("GamePlay Portrait");
		metaManager.menuGameWinPrefab = Menu<MenuGameWin>("Game Win");
		metaManager.menuGameWinNodesPrefab = Menu<MenuGameWinNodes>("Game Win Nodes");
		metaManager.blockFont = Font("Block");
		metaManager.handwritingFont = Font("Handwriting");
		metaManager.defaultBlockFont = Font("Default Block");
		metaManager.defaultHandwritingFont = Font("Default Handwriting");
		metaManager.chineseBlockFont = Font("Chinese Block");
		metaManager.chineseHandwritingFont = Font("Chinese Handwriting");
		metaManager.japaneseBlockFont = Font("Japanese Block");
		metaManager.japaneseHandwritingFont = Font("Japanese Handwriting");
		metaManager.koreanBlockFont = Font("Korean Block");
		metaManager.koreanHandwritingFont = Font("Korean Handwriting");
		metaManager.russianBlockFont = Font("Russian Block");
		metaManager.russianHandwritingFont = Font("Russian Handwriting");

		// Each SetActive(true) sends Awake and then OnEnable to the behaviours of that root's
		// tree, parents first; Start waits for the first Host.Frame.
		roots.ForEach(root => root.SetActive(true));
		return metaManager;
	}

	private static GameObject Root(string name, List<GameObject> roots)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		roots.Add(root);
		return root;
	}

	// Parented before any component is added, so a child of an inactive object or a prefab is not woken.
	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// A prefab row whose item fields point into its own children; Instantiate remaps such fields,
	/// so each clone's item points at the clone's labels and icon.
	/// </summary>
	private static GameObject AchievementRow()
	{
		GameObject row = Host.Prefab("Achievement Row");
		AchievementItem item = row.AddComponent<AchievementItem>();
		item.title = Child(row, "Title").AddComponent<UILabel>();
		item.description = Child(row, "Description").AddComponent<UILabel>();
		item.icon = Child(row, "Icon").AddComponent<UITexture>();
		return row;
	}

	/// <summary>
	/// Adds a stage node under MenuMain. For example, "Basic", "basic", 4 gives names basic-01 to
	/// basic-04 and display names Basic 1 to Basic 4.
	/// </summary>
	private static MenuMainStageMenu Node(GameObject menuMainObject, string name, string stagePrefix, int stageCount)
	{
		MenuMainStageMenu node = Child(menuMainObject, name).AddComponent<MenuMainStageMenu>();
		node.stageNames = new string[stageCount];
		node.stageDisplayNames = new string[stageCount];
		for (int i = 0; i < stageCount; ++i)
		{
			node.stageNames[i] = stagePrefix + "-0" + (i + 1);
			node.stageDisplayNames[i] = name + " " + (i + 1);
		}
		return node;
	}

	private static void Link(MenuMainStageMenu prev, MenuMainStageMenu next)
	{
		prev.nextNodes.Add(next);
		next.prevNodes.Add(prev);
	}

	private static GameObject Menu<T>(string name) where T : MetaMenu
	{
		GameObject menu = Host.Prefab(name);
		menu.AddComponent<T>();
		return menu;
	}

	/// <summary>
	/// Font("Block") gives a prefab named "Block Font" holding a UIFont.
	/// </summary>
	private static UIFont Font(string name)
	{
		return Host.Prefab(name + " Font").AddComponent<UIFont>();
	}
}
