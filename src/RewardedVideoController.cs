/*
 * Manages rewarded-video locks, a soft currency and reward dialogs. Awake subscribes
 * dialog-closing and sound handlers to AdMob's shown and not-shown events, sets up lock items and
 * shop prices, and loads the saved currency; Start then raises OnRewardedVideoControllerLoad. At
 * most one lock item and one time-based item are current at a time. Each subscribes its own
 * callback to the shown event and is removed again when its dialog closes or the other path is
 * chosen, so a finished video pays only the intended target. Currency changes are saved to
 * PlayerPrefs as they happen.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardedVideoController : MonoBehaviour {

	public static RewardedVideoController Instance;

	[Header("Clear All Player Prefs")]
	public bool clearPrefsOnStart;

	public bool debug;

	public delegate void RVLoadedEvent();

	/// <summary>
	/// Raised in Start, after every Awake, so listeners that subscribe in their own Awake receive
	/// it.
	/// </summary>
	public static event RVLoadedEvent OnRewardedVideoControllerLoad;

	[Header("LockItem Settings")]
	public LockItem currentLockItem;

	[Header("Shop Settings")]
	public bool autogenerateShopPrices;
	public int currency;
	public UILabel currencyLabel;

	public UILabel currentLockItemPriceLabel;
	public UILabel buyPriceLabel;

	[Header("Simple Lock UI")]
	public GameObject simpleLockUI;
	public GameObject simpleLockDialogUI;

	[Header("Shop Lock UI")]
	public GameObject shopLockUI;
	public GameObject shopLockDialogUI;

	[Header("Reward Settings")]
	public GameObject rewardDialogUI;
	public UILabel rewardAmountLabel;
	TimeBasedItem currentTimeBasedItem;

	[Header("Audio Settings")]
	public AudioClip successSound;
	public AudioClip denySound;
	AudioSource aSource;

	public List<LockItem> lockItems = new List<LockItem>();

	public int videoRewardAmount = 2000;
	public int freeRewardAmount = 500;
	/// <summary>
	/// Base reward kept separately because CheckForVideoRewardIncrease overwrites
	/// videoRewardAmount; prices and increases are derived from this value.
	/// </summary>
	int startVideoRewardAmount;

	private TypeOfReward currentRewardType;

	private List<LockItem> shopItems = new List<LockItem>();

	//for video time converter
	static int secs;
	static int mins;
	static int hours;
	static string result = string.Empty;
	static float microsecs;

	private void OnDisable() {
		// Mirrors every subscription made in Awake.
		AdMob.OnRewardedVideoShown -= PlaySuccess;

		AdMob.OnRewardedVideoShown -= CloseRewardDialog;
		AdMob.OnRewardedVideoShown -= CloseSimpleLockDialog;
		AdMob.OnRewardedVideoShown -= CloseShopLockDialog;

		AdMob.OnRewardedVideoNotShown -= PlayDeny;
		AdMob.OnRewardedVideoNotShown -= CloseRewardDialog;
		AdMob.OnRewardedVideoNotShown -= CloseSimpleLockDialog;
		AdMob.OnRewardedVideoNotShown -= CloseShopLockDialog;
	}

	private void Awake() {
		Instance = this;

		if (clearPrefsOnStart) PlayerPrefs.DeleteAll();

		AdMob.OnRewardedVideoShown += PlaySuccess;

		AdMob.OnRewardedVideoShown += CloseRewardDialog;
		AdMob.OnRewardedVideoShown += CloseSimpleLockDialog;
		AdMob.OnRewardedVideoShown += CloseShopLockDialog;

		AdMob.OnRewardedVideoNotShown += PlayDeny;
		AdMob.OnRewardedVideoNotShown += CloseRewardDialog;
		AdMob.OnRewardedVideoNotShown += CloseSimpleLockDialog;
		AdMob.OnRewardedVideoNotShown += CloseShopLockDialog;

		// Captured before InitLockItems because price generation and the reward increase read the
		// base value.
		startVideoRewardAmount = videoRewardAmount;

		UpdateRewardLabel();

		CheckForVideoAds();
		InitAudioSource();
		InitLockItems();

		currency = PlayerPrefs.GetInt("shopcurrency", 0);

		// Overrides the loaded value in memory only; a later AddCurrency saves it.
		if (debug) currency = 999999;

		UpdateCurrencyUI();
	}

	void Start () {
		if (RewardedVideoController.OnRewardedVideoControllerLoad != null)
		{
			RewardedVideoController.OnRewardedVideoControllerLoad();
		}
	}

	void CheckForVideoAds() {
		if (AdMob.Instance != null && !AdMob.Instance.useRewardBasedVideo)
			gameObject.SetActive(false);
	}

	private void InitLockItems() {
		if (lockItems.Count == 0)
			Debug.LogError("Lock items array is empty!");
		else {
			int i = 0;
			foreach (LockItem item in lockItems) {
				// The index counts every lock item, not only shop items, and feeds the price
				// formula.
				item.itemIndex = i;

				item.InitLockItem();

				if (item.typeLock == TypeOfLock.Shop) {
					if (autogenerateShopPrices) {
						// Integer math on half the base reward: with 2000, item 0 costs 1000, item
						// 1 costs 3000 and item 2 costs 5000. The last item uses 3*i instead, so
						// as item 3 of four it costs 9000.
						if (i < lockItems.Count - 1)
							item.price = startVideoRewardAmount / 2 * (2 * i + 1);
						else
							item.price = startVideoRewardAmount / 2 * (3 * i);
					}

					shopItems.Add(item);
				}

				i++;

				if (debug) item.enabled = false;
			}
		}

		CheckForVideoRewardIncrease();
	}

	private void InitAudioSource() {
		aSource = gameObject.AddComponent<AudioSource>();
		aSource.spatialBlend = 0f;
	}

	public void SetLockItem(LockItem item) {
		// Refuses a new item while a global lock is current; such an item stays until
		// ClearLockItem is called directly.
		if (currentLockItem != null && currentLockItem.useGlobalLock) {
			Debug.LogError("2 GlobalLocks at the same time!");
			return;
		}

		currentLockItem = item;

		// For a simple lock, Unlock joins the shown event so the next finished video unlocks it;
		// shop locks only show their price.
		if (currentLockItem.typeLock == TypeOfLock.Simple)
			AdMob.OnRewardedVideoShown += currentLockItem.Unlock;
		else if (currentLockItem.typeLock == TypeOfLock.Shop) {
			currentLockItemPriceLabel.text = currentLockItem.price.ToString();
			buyPriceLabel.text = "-" + currentLockItem.price.ToString();
		}
	}

	public void ClearLockItem() {
		if (currentLockItem != null) {
			AdMob.OnRewardedVideoShown -= currentLockItem.Unlock;

			currentLockItem = null;
		}
	}

	public void SetTimeBasedItem(TimeBasedItem item) {
		currentTimeBasedItem = item;

		// Pairs with ClearTimeBasedItem; the item's OnVideoShown runs when a video finishes.
		AdMob.OnRewardedVideoShown += currentTimeBasedItem.OnVideoShown;
	}

	void ClearTimeBasedItem() {
		if (currentTimeBasedItem != null) {
			AdMob.OnRewardedVideoShown -= currentTimeBasedItem.OnVideoShown;

			currentTimeBasedItem = null;
		}
	}

	public void ShowVideoBanner() {
		if (AdMob.Instance)
			AdMob.Instance.ShowVideoBanner();
		else
			Debug.Log("Video Show");
	}

	void CheckForVideoRewardIncrease() {
		int increaseValue = 0;

		int divider = 100;
		// Below 100, the rounding step is 10 instead of 100.
		if (startVideoRewardAmount < divider)
			divider /= 10;

		// Each available shop item adds a quarter of the base, rounded down to the step: a base of
		// 2000 adds 500 per item, and a base of 50 adds 12, rounded to 10.
		foreach (LockItem item in shopItems) {
			if (item.available)
				increaseValue += startVideoRewardAmount / 4 / divider * divider;
		}

		videoRewardAmount = startVideoRewardAmount + increaseValue;

		UpdateRewardLabel();
	}

	void UpdateRewardLabel(int value = -1) {
		// -1 is the sentinel for showing the current videoRewardAmount.
		if (value == -1)
			rewardAmountLabel.text = "+" + videoRewardAmount;
		else
			rewardAmountLabel.text = "+" + value;
	}

	public void UpdateLockUI(TypeOfLock typeLock, bool flag) {
		if (typeLock == TypeOfLock.Simple)
			simpleLockUI.SetActive(!flag);
		else if (typeLock == TypeOfLock.Shop)
			shopLockUI.SetActive(!flag);
	}

	public void CloseLockUI(TypeOfLock typeLock) {
		if (typeLock == TypeOfLock.Simple)
			simpleLockUI.SetActive(false);
		else if (typeLock == TypeOfLock.Shop)
			shopLockUI.SetActive(false);
	}

	public void ShowSimpleLockDialog() {
		simpleLockDialogUI.SetActive(true);
	}

	public void CloseSimpleLockDialog() {
		simpleLockDialogUI.SetActive(false);

        // This also runs from the AdMob events. Multicast delegates are immutable, so removing
        // Unlock here does not stop it in an invocation already under way.
        if (currentLockItem != null && !currentLockItem.useGlobalLock)
            ClearLockItem();
	}

	public void SimpleLockDialogYes() {
		// Dropping the time-based item first means the video only unlocks the current lock item.
		ClearTimeBasedItem();

		ShowVideoBanner();
	}

	public void ShowShopLockDialog() {
		shopLockDialogUI.SetActive(true);
	}

	public void CloseShopLockDialog() {
		shopLockDialogUI.SetActive(false);
	}

	public void ShopLockDialogYes() {
		// A price equal to the balance counts as affordable.
		if (CanBuy(currentLockItem.price)) {
			CloseShopLockDialog();
			currentLockItem.Buy();
			UpdateCurrencyUI();
			// Recomputed because the shop items' available flags feed the video reward.
			CheckForVideoRewardIncrease();

			PlaySound(successSound);
		}
		else
			PlaySound(denySound);
	}

	public void ShowRewardDialog(TypeOfReward rewardType) {
		currentRewardType = rewardType;

		if (rewardType == TypeOfReward.Free)
			UpdateRewardLabel(freeRewardAmount);
		else if (rewardType == TypeOfReward.Video)
			UpdateRewardLabel(videoRewardAmount);

		rewardDialogUI.SetActive(true);
	}

	public void CloseRewardDialog() {
		ClearTimeBasedItem();

		rewardDialogUI.SetActive(false);
	}

	public void RewardDialogYes() {
		// Clearing the lock item first means a video pays the time-based item rather than
		// unlocking anything.
		ClearLockItem();

		if (currentRewardType == TypeOfReward.Video)
			ShowVideoBanner();
		else if (currentRewardType == TypeOfReward.Free) {
			// The free path calls OnVideoShown directly with no video, so a time-based item must
			// be set.
			currentTimeBasedItem.OnVideoShown();
			CloseRewardDialog();
			PlaySuccess();
		}
	}

	public void PlaySound(AudioClip clip) {
		aSource.PlayOneShot(clip);
	}

	private void PlayDeny() {
		PlaySound(denySound);
	}

	private void PlaySuccess() {
		PlaySound(successSound);
	}

	public static string SecondsToTime(float seconds) {

		microsecs = seconds - (int)seconds;

		// Exactly 3600 goes to the minutes branch as 60m:00s; 3725 gives 1h:02m and 125.7 gives
		// 2m:05s, with fractions dropped.
		if (seconds > 3600) {
			hours = (int)seconds / 3600;
			mins = ((int)seconds / 60) - (hours * 60);

			result = string.Format("{0:0}h:{1:00}m", hours, mins);
		}
		else {
			secs = (int)seconds % 60;
			mins = (int)seconds / 60;

			result = string.Format("{0:0}m:{1:00}s", mins, secs);
		}

		return result;
	}

	public void AddCurrency(int value) {
		currency += value;

		// Saved on every change so the balance survives restarts.
		SaveCurrency();

		UpdateCurrencyUI();
	}

	public bool CanBuy(int price) {
		if (currency >= price)
			return true;

		return false;
	}

	public void FreeReward() {
		AddCurrency(freeRewardAmount);
	}

	public void VideoReward() {
		AddCurrency(videoRewardAmount);
	}

	public void UpdateCurrencyUI() {
		currencyLabel.text = currency.ToString();
	}

	public void SaveCurrency() {
		PlayerPrefs.SetInt("shopcurrency", currency);
	}
}
