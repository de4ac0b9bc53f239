/*
 * Fills one achievement row from its assigned achievement: the name and description are always
 * shown, and the text colour and icon opacity mark it as locked or unlocked.
 * RefreshAchievementData must run after achievement is set, and again whenever its unlock state
 * may have changed.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	[HideInInspector]
	public Achievement achievement;
	public UILabel title;
	public UILabel description;
	public UITexture icon;

	private static readonly Color unlockedColor = new Color(0, 0, 0);
	private static readonly Color lockedColor = new Color(0.6313726f, 0.6313726f, 0.6313726f);
	private Material iconMaterial;

	public void RefreshAchievementData()
	{
		// Both branches load the same text and icon. They differ only in colour (black versus
		// light grey) and icon alpha (1 versus 0.25), so a locked icon shows at a quarter opacity.
		if(AchievementUtil.IsUnlocked(achievement))
		{
			title.text = AchievementUtil.GetLocalizedName(achievement);
			description.text = AchievementUtil.GetLocalizedDescription(achievement);
			title.color = unlockedColor;
			description.color = unlockedColor;
			// Each refresh builds a new material, in place of the previous one, so the icon texture is
			// not shared with other rows through one material.
			Destroy(iconMaterial);
			icon.material = iconMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			icon.material.mainTexture = AchievementUtil.GetIcon(achievement);
			icon.alpha = 1.0f;
		}
		else
		{
			title.text = AchievementUtil.GetLocalizedName(achievement);
			description.text = AchievementUtil.GetLocalizedDescription(achievement);
			title.color = lockedColor;
			description.color = lockedColor;
			Destroy(iconMaterial);
			icon.material = iconMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			icon.material.mainTexture = AchievementUtil.GetIcon(achievement);
			icon.alpha = 0.25f;
		}
	}
}
