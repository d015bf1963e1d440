/*
 * Wires every object the game scripts reach and keeps two lists in creation order: all objects,
 * which Frame walks, and those holding game scripts, which stay inactive until the constructor's
 * last loop. That loop follows creation order, so LabSelect wakes first and
 * RewardedVideoController last. The setup callback runs after all default wiring and just before
 * that loop.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene, built from the real classes as a scene file holds it. Each scripted object is
/// made inactive, filled in, then set active, so that Awake runs on a ready object.
/// </summary>
public class Scene
{
    /// <summary>
    /// Only objects made by Make go in here; copies made later with Instantiate are not added, so
    /// Frame does not update them.
    /// </summary>
    readonly List<GameObject> objects = new List<GameObject>();
    readonly List<GameObject> scripted = new List<GameObject>();

    public LabSelect select;
    public LabGame game;
    public Painter painter;
    public PictureManager pictureManager;
    public AdMob adMob;
    public RewardedVideoController rewards;
    public TimeBasedItem freeItem;
    public TimeBasedItem videoItem;

    /// <param name="setup">Changes settings before the scene's objects wake.</param>
    public Scene(System.Action<Scene> setup = null)
    {
        select = Script<LabSelect>("LabSelect");
        select.isHelp = select.isSelect = true;
        select.gameContainer = Make("Game");
        select.helpContainer = Make("Help", false);
        select.selectItemContainer = Make("Select");
        select.menuItems = new LevelItem[2];
        for (int page = 0; page < 2; page++)
            select.menuItems[page] = new LevelItem { parentContainer = Make("Page" + page), childrenItems = MakeMany("Page" + page + "Child", 3, true) };

        game = Script<LabGame>("LabGame");
        // The Painter shares LabGame's object, so a SendMessage sent to that object reaches it,
        // and it wakes together with LabGame.
        painter = game.gameObject.AddComponent<Painter>();
        game.productName = "Lab";
        game.colorCircleContainer = Make("ColorCircle", false);
        game.widthSliderContainer = Make("WidthSlider", false);
        game.widthSlider = game.widthSliderContainer.AddComponent<UISlider>();
        // The prefab is an active object holding a UILabel and a Toast, and Program.Show relies on
        // that when it reads the newest Toast.
        game.toastPrefab = Make("Toast");
        game.toastPrefab.AddComponent<UILabel>();
        game.toastPrefab.AddComponent<Toast>();
        game.toastContainer = Make("Toasts");
        game.switchoffObjects = MakeMany("Ui", 2, true);
        game.webcam = Script<WebCamHandler>("Webcam");
        // Added while the object is still inactive, so the UITexture already exists when
        // WebCamHandler's Awake looks it up.
        game.webcam.gameObject.AddComponent<UITexture>();
        game.gameBg = Make("Background");
        game.webcamControls = MakeMany("WebcamControl", 2, true);
        game.paintControls = MakeMany("PaintControl", 2, true);

        pictureManager = Script<PictureManager>("PictureManager");
        pictureManager.pictures = MakeMany("Picture", 3, false);
        // PlaySound matches clips by name, so "capture" is the only sound it can play here.
        Script<AudioPlayer>("AudioPlayer").sounds = new[] { new AudioClip { name = "capture" } };

        adMob = Script<AdMob>("AdMob");
        // The ControllerLoadsOnlyWithRewardedVideo test turns this off through setup.
        adMob.useRewardBasedVideo = true;

        // Lock and time-based items wake before the controller that initialises them.
        List<LockItem> lockItems = new List<LockItem>();
        // One Simple item, then three Shop items, so index 0 serves Program's "lock" and indices 1
        // to 3 serve "buy".
        foreach (TypeOfLock typeLock in new[] { TypeOfLock.Simple, TypeOfLock.Shop, TypeOfLock.Shop, TypeOfLock.Shop }) {
            LockItem item = Script<LockItem>("LockItem" + lockItems.Count);
            item.typeLock = typeLock;
            lockItems.Add(item);
        }
        // 300 seconds is 5 minutes, and 3900 seconds is 1 hour 5 minutes.
        freeItem = TimeBased("Free", TypeOfReward.Free, 300);
        videoItem = TimeBased("Video", TypeOfReward.Video, 3900);

        rewards = Script<RewardedVideoController>("RewardedVideoController");
        rewards.lockItems = lockItems;
        rewards.autogenerateShopPrices = true;
        rewards.currencyLabel = Label("Currency");
        rewards.currentLockItemPriceLabel = Label("Price");
        rewards.buyPriceLabel = Label("BuyPrice");
        rewards.rewardAmountLabel = Label("RewardAmount");
        rewards.simpleLockUI = Make("SimpleLock");
        rewards.simpleLockDialogUI = Make("SimpleLockDialog", false);
        rewards.shopLockUI = Make("ShopLock");
        rewards.shopLockDialogUI = Make("ShopLockDialog", false);
        rewards.rewardDialogUI = Make("RewardDialog", false);
        rewards.successSound = new AudioClip { name = "success" };
        rewards.denySound = new AudioClip { name = "deny" };

        setup?.Invoke(this);

        // Awake and Start run here, object by object, in the order the objects were created.
        foreach (GameObject obj in scripted)
            obj.SetActive(true);
    }

    /// <summary>Runs one frame: Update on each active object that has one.</summary>
    public void Frame()
    {
        // Only activeSelf counts; DontRequireReceiver keeps objects that have no Update from
        // logging an error.
        foreach (GameObject obj in objects)
            if (obj.activeSelf)
                obj.SendMessage("Update", null, SendMessageOptions.DontRequireReceiver);
    }

    GameObject Make(string name, bool active = true)
    {
        GameObject obj = new GameObject(name);
        // Set before any component is added, so a component later added to an inactive object does
        // not wake yet.
        obj.SetActive(active);
        objects.Add(obj);
        return obj;
    }

    GameObject[] MakeMany(string name, int count, bool active)
    {
        GameObject[] made = new GameObject[count];
        for (int i = 0; i < count; i++)
            made[i] = Make(name + i, active);
        return made;
    }

    T Script<T>(string name) where T : Component, new()
    {
        GameObject obj = Make(name, false);
        scripted.Add(obj);
        return obj.AddComponent<T>();
    }

    UILabel Label(string name)
    {
        return Make(name).AddComponent<UILabel>();
    }

    TimeBasedItem TimeBased(string name, TypeOfReward rewardType, float waitSeconds)
    {
        TimeBasedItem item = Script<TimeBasedItem>(name + "Reward");
        item.rewardType = rewardType;
        item.waitSeconds = waitSeconds;
        item.timeLabel = Label(name + "Time");
        item.rewardButton = Make(name + "Button");
        return item;
    }
}
