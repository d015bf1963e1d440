using UnityEngine;

public enum TypeOfLock { Simple, Shop }

/// <summary>
/// An item that stays locked until a rewarded video is watched (Simple) or it is bought with shop
/// currency (Shop). Its state is kept in PlayerPrefs under its index.
/// </summary>
public class LockItem : MonoBehaviour {

	public TypeOfLock typeLock;
	public bool useGlobalLock;
	public int price;
	public int itemIndex;
	public bool available;

	string PrefsKey {
		get { return "lockitem" + itemIndex; }
	}

	public void InitLockItem() {
		available = PlayerPrefs.GetInt(PrefsKey, 0) == 1;

		RewardedVideoController.Instance.UpdateLockUI(typeLock, available);
	}

	public void Unlock() {
		available = true;
		PlayerPrefs.SetInt(PrefsKey, 1);

		RewardedVideoController.Instance.UpdateLockUI(typeLock, available);
	}

	public void Buy() {
		RewardedVideoController.Instance.currency -= price;
		RewardedVideoController.Instance.SaveCurrency();

		Unlock();
	}

	private void OnDisable() {
		RewardedVideoController.Instance.CloseLockUI(typeLock);
	}
}
