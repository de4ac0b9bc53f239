/*
 * Starts the main scene and checks label localisation, language-dependent font replacement,
 * deferred menu visibility and the fullscreen setting, then the dashed path GameAnnotationPath
 * leaves behind the goal block. The path tests move the block directly, run 60-per-second frames
 * and read the markers back as children of Block Path and Block Path Prev. The last test reads
 * GameGlobal's layers and masks without a scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
	/// <summary>
	/// Returns the direct children of the first descendant named root, in sibling order; First
	/// throws if no such descendant exists.
	/// </summary>
	private static Transform[] Markers(GameAnnotationPath path, string root)
	{
		Transform pathRoot = path.GetComponentsInChildren<Transform>(true).First(t => t.name == root);
		return Enumerable.Range(0, pathRoot.childCount).Select(pathRoot.GetChild).ToArray();
	}

	private static void AssertNear(float expected, float actual)
	{
		Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);
	}

	[Fact]
	public void AMenusMarkedLabelsAreLocalisedAndTheOthersStay()
	{
		MetaManager metaManager = Start();
		UILabel[] labels = metaManager.GetMenuMain().GetComponentsInChildren<UILabel>(true);

		Assert.Equal("Play", labels.First(label => label.name == "Play").text);
		// A label not marked for localisation keeps its scene text.
		Assert.Equal("v1.0", labels.First(label => label.name == "Version").text);
	}

	[Fact]
	public void TheFontsTakeTheLanguagesReplacementsOrTheDefaults()
	{
		// The language is set before Start so the started scene reflects it; Host.Clear gives the
		// second run a fresh scene.
		Application.systemLanguage = SystemLanguage.Russian;
		MetaManager metaManager = Start();
		Assert.Same(metaManager.russianBlockFont, metaManager.blockFont.replacement);
		Assert.Same(metaManager.russianHandwritingFont, metaManager.handwritingFont.replacement);

		Host.Clear();
		Application.systemLanguage = SystemLanguage.English;
		metaManager = Start();
		Assert.Same(metaManager.defaultBlockFont, metaManager.blockFont.replacement);
		Assert.Same(metaManager.defaultHandwritingFont, metaManager.handwritingFont.replacement);
	}

	[Fact]
	public void AMenuFollowsItsVisibilityAtTheNextLateUpdate()
	{
		MetaManager metaManager = Start();
		metaManager.menuGameWin.SetVisible(true);
		metaManager.GetMenuMain().SetVisible(true);
		// SetVisible does not change the object at once; the menu becomes active on the next
		// frame.
		Assert.False(metaManager.menuGameWin.gameObject.activeSelf);
		Host.Frame(1f / 60f);
		Assert.True(metaManager.menuGameWin.gameObject.activeSelf);
		Assert.True(metaManager.GetMenuMain().gameObject.activeSelf);

		metaManager.HideAllMenus();
		Host.Frame(1f / 60f);
		Assert.False(metaManager.menuGameWin.gameObject.activeSelf);
		Assert.False(metaManager.GetMenuMain().gameObject.activeSelf);
	}

	[Fact]
	public void TheFullscreenSettingIsKeptByTheLoadManager()
	{
		MetaManager metaManager = Start();
		metaManager.SetFullscreen(false);
		Assert.False(Screen.fullScreen);
		Assert.False(metaManager.GetIsFullscreen());
		metaManager.SetFullscreen(true);
		Assert.True(metaManager.GetIsFullscreen());
	}

	[Fact]
	public void TheGoalBlockLeavesADashedPathAndAResetKeepsOnePreviousPath()
	{
		Start();
		GameAnnotationPath path = Find<GameAnnotationPath>();
		Transform block = Find<GamePlayBlock>().transform;
		path.StartTracking();
		// Ten frames move the block in 0.1 steps to x = 1.
		for (int i = 1; i <= 10; ++i)
		{
			block.position = new Vector3(0.1f * i, 0f, 0f);
			Host.Frame(1f / 60f);
		}

		Transform[] markers = Markers(path, "Block Path");
		Assert.Equal(3, markers.Length);
		for (int i = 0; i < 3; ++i)
		{
			// Markers are expected every 0.3 along the path starting at 0.2, so x = 0.2, 0.5 and
			// 0.8, with an identity rotation for a move along +x.
			AssertNear(0.2f + 0.3f * i, markers[i].position.x);
			AssertNear(0f, markers[i].position.y);
			AssertNear(1f, markers[i].rotation.w);
		}

		path.Reset();
		Assert.Equal(3, Markers(path, "Block Path Prev").Length);
		path.Reset();
		// The first Reset moved the three markers to Block Path Prev and left Block Path empty, so
		// this second Reset leaves Prev empty, keeping only one previous path.
		Assert.Equal(new[] { "Goal Block", "Block Path Prev", "Block Path" }, Enumerable.Range(0, path.transform.childCount).Select(i => path.transform.GetChild(i).name));
		Assert.Empty(Markers(path, "Block Path Prev"));
	}

	[Fact]
	public void ALongFrameMovePlacesSeveralMarkersFacingTheMove()
	{
		Start();
		GameAnnotationPath path = Find<GameAnnotationPath>();
		path.StartTracking();
		Find<GamePlayBlock>().transform.position = new Vector3(0.6f, 0.8f, 0f);
		Host.Frame(1f / 60f);

		Transform[] markers = Markers(path, "Block Path");
		Assert.Equal(3, markers.Length);
		// The move (0.6, 0.8) has length 1 at the angle whose tangent is 0.8/0.6, so markers sit
		// at 0.2, 0.5 and 0.8 of it, each turned by that angle about z.
		Quaternion facing = Quaternion.AngleAxis(53.130102f, Vector3.forward);
		for (int i = 0; i < 3; ++i)
		{
			AssertNear(0.6f * (0.2f + 0.3f * i), markers[i].position.x);
			AssertNear(0.8f * (0.2f + 0.3f * i), markers[i].position.y);
			AssertNear(facing.z, markers[i].rotation.z);
			AssertNear(facing.w, markers[i].rotation.w);
		}
	}

	[Fact]
	public void StopTrackingStopsTheMarkers()
	{
		Start();
		GameAnnotationPath path = Find<GameAnnotationPath>();
		path.StartTracking();
		path.StopTracking();
		Find<GamePlayBlock>().transform.position = new Vector3(1f, 0f, 0f);
		Host.Frame(1f / 60f);

		Assert.Empty(Markers(path, "Block Path"));
	}

	[Fact]
	public void GameGlobalReadsTheLayersFromTheProjectSettings()
	{
		Assert.Equal(8, GameGlobal.layerBlocksActive);
		// Each mask is 1 shifted left by its layer number.
		Assert.Equal(1 << 8, GameGlobal.layerBlocksActiveMask);
		Assert.Equal(9, GameGlobal.layerBlocksInactive);
		Assert.Equal(1 << 9, GameGlobal.layerBlocksInactiveMask);
		Assert.Equal(10, GameGlobal.layerPinTargets);
		Assert.Equal(1 << 10, GameGlobal.layerPinTargetsMask);
	}
}
