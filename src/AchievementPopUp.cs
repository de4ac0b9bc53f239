/*
 * Shows unlocked achievements one at a time as a tweened pop-up and queues any that arrive while
 * one is on screen; the head of the queue is the one being shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPopUp : MonoBehaviour
{
	public UITexture icon;
	public UILabel label;
	public UITweener tweenIn;
	public UITweener tweenOut;

	private List<Achievement> queue = new List<Achievement>();

	public void OnTweenInFinished()
	{
		tweenOut.ResetToBeginning();
		tweenOut.PlayForward();
	}

	public void OnTweenOutFinished()
	{
		// Drops the achievement just shown, then starts the next one if more are waiting.
		queue.RemoveAt(0);
		if (queue.Count != 0)
		{
			Show(queue[0]);
		}
	}

	void Start()
	{
		if (Utils.IsPlatformAndroidAmazon() || Utils.IsPlatformPC())
		{
			// Subscribes only on these platforms; SocialManager listens everywhere and finishes the
			// unlock.
			AchievementManager.onUnlockAchievement += OnUnlocked;
		}
	}

	void OnDestroy()
	{
		AchievementManager.onUnlockAchievement -= OnUnlocked;
	}

	void OnUnlocked(Achievement achievement)
	{
		queue.Add(achievement);
		// A count of 1 means nothing was showing, so this one starts now; otherwise
		// OnTweenOutFinished reaches it in turn.
		if (queue.Count == 1)
		{
			Show(achievement);
		}
	}

	void Show(Achievement achievement)
	{
		icon.mainTexture = AchievementUtil.GetIcon(achievement);
		label.text = AchievementUtil.GetLocalizedName(achievement);

		tweenIn.ResetToBeginning();
		tweenIn.PlayForward();
	}
}
