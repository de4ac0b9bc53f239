/*
 * Starts the main scene and checks what it builds: managers parented to the MetaManager, the
 * gameplay and win menus placed under the UIRoot and inactive, and only one MetaManager left in
 * the scene.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void TheMainSceneStartsAsTheEngineLoadsIt()
	{
		MetaManager metaManager = Start();

		Assert.Same(metaManager.transform, metaManager.GetSoundManager().transform.parent);
		Assert.Same(metaManager.transform, metaManager.GetMusicManager().transform.parent);
		Assert.Same(metaManager.transform, metaManager.GetAdManager().transform.parent);
		Assert.Same(metaManager.transform, Find<SocialManager>().transform.parent);
		Transform uiRoot = Find<UIRoot>().transform;
		MetaMenu[] menus = { metaManager.menuGamePlayLandscape, metaManager.menuGamePlayPortrait, metaManager.menuGameWin, metaManager.menuGameWinNodes };
		foreach (MetaMenu menu in menus)
		{
			Assert.Same(uiRoot, menu.transform.parent);
			Assert.False(menu.gameObject.activeSelf);
		}
		Assert.NotNull(metaManager.GetMenuMain());
		Assert.False(metaManager.GetMenuMain().gameObject.activeSelf);
		// The include-inactive flag is needed because the main menu is inactive, as checked just
		// above.
		AchievementsMenu achievementsMenu = metaManager.GetMenuMain().GetComponentsInChildren<AchievementsMenu>(true)[0];
		Assert.Equal(19, achievementsMenu.scrollViewTable.transform.childCount);

		// Adding a second MetaManager after start must still leave exactly one in the scene.
		new GameObject("Second").AddComponent<MetaManager>();
		Assert.Single(Object.FindObjectsOfType(typeof(MetaManager)));
	}
}
