/*
 * Builds the achievements list. Start adds one row per Achievement value to the table and sets its
 * custom order, and each enable refreshes every row and re-sorts.
 */
using UnityEngine;
using System.Collections;

public class AchievementsMenu : MenuMainNode
{
	public UITable scrollViewTable;
	public GameObject achievementItemPrefab;

	protected override void Start()
	{
		base.Start();

		scrollViewTable.onCustomSort = (t1, t2) =>
		{
			// Sorted in following way:
			// Unlocked achievements, ordered by unlock time, followed by
			// locked achievements, ordered by achievement order in Achievement enum
			
			AchievementItem ai1 = t1.GetComponent<AchievementItem>();
			AchievementItem ai2 = t2.GetComponent<AchievementItem>();
			
			bool unlocked1 = AchievementManager.IsAchievementUnlocked(ai1.achievement);
			bool unlocked2 = AchievementManager.IsAchievementUnlocked(ai2.achievement);
			
			// Among unlocked rows, the earlier unlock time comes first. Two locked rows compare by
			// enum value: values 2 and 5 give -3, so 2 sorts first.
			if(unlocked1 && !unlocked2) return -1;
			else if(!unlocked1 && unlocked2) return 1;
			else if(unlocked1 && unlocked2) return AchievementUtil.GetUnlockedTime(ai1.achievement).CompareTo(AchievementUtil.GetUnlockedTime(ai2.achievement));
			else return (int)ai1.achievement - (int)ai2.achievement;
		};
		
		scrollViewTable.sorting = UITable.Sorting.Custom;
		
		System.Array achievements = System.Enum.GetValues(typeof(Achievement));
		
		for(int i = 0; i < achievements.Length; ++i)
		{
			Achievement achievement = (Achievement)achievements.GetValue(i);
			GameObject achievementItemGo = NGUITools.AddChild(scrollViewTable.gameObject, achievementItemPrefab);
			AchievementItem achievementItem = achievementItemGo.GetComponent<AchievementItem>();
			achievementItem.achievement = achievement;
		}
		
		scrollViewTable.Reposition();
	}

	void OnEnable()
	{
		StartCoroutine(Refresh());
	}
	
	private IEnumerator Refresh()
	{
		// OnEnable runs before Start on the first activation, so waiting one frame lets Start
		// create the rows before they are refreshed.
		yield return 0;
		
		Transform t = scrollViewTable.transform;
		for(int i = 0; i < t.childCount; ++i)
		{
			AchievementItem achievementItem = t.GetChild(i).GetComponent<AchievementItem>();
			achievementItem.RefreshAchievementData();
		}
		
		// Repositioning after the refresh re-applies the custom sort with the current unlock
		// state.
		scrollViewTable.Reposition();
	}
}
