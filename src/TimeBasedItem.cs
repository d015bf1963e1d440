/*
 * Pays its reward through the controller and starts a wait; each Update then shows the button only
 * once the wait is over, and shows the time left until then.
 */
using UnityEngine;

public enum TypeOfReward { Free, Video }

/// <summary>
/// A reward button that can be taken again once its wait is over.
/// </summary>
public class TimeBasedItem : MonoBehaviour {

	public TypeOfReward rewardType;
	public float waitSeconds;
	public UILabel timeLabel;
	public GameObject rewardButton;

	System.DateTime readyTime;

	public void OnVideoShown() {
		if (rewardType == TypeOfReward.Free)
			RewardedVideoController.Instance.FreeReward();
		else if (rewardType == TypeOfReward.Video)
			RewardedVideoController.Instance.VideoReward();

		readyTime = System.DateTime.Now.AddSeconds(waitSeconds);
	}

	void Update() {
		// readyTime starts at DateTime's default, far in the past, so before any reward the button
		// shows and the label is empty.
		float secondsLeft = (float)(readyTime - System.DateTime.Now).TotalSeconds;

		rewardButton.SetActive(secondsLeft <= 0);
		timeLabel.text = secondsLeft > 0 ? RewardedVideoController.SecondsToTime(secondsLeft) : string.Empty;
	}
}
