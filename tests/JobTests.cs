/*
 * Each test builds a Scene, presses buttons through Program.Press with a frame after each one, and
 * checks object activity, labels, written files and console output. The constructor and Dispose
 * give every test fresh prefs, a fresh console capture and no leftover AdMob handlers. The
 * assembly attribute stops tests from running at once, because persistentDataPath, Console and
 * GameObject's object list are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs, run through the example's scene and buttons, each from cleared prefs in a temporary
/// persistentDataPath.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Collects everything written to the console, including the "Sound:" lines from AudioSource
    /// that the tests match.
    /// </summary>
    readonly StringWriter console = new StringWriter();

    public JobTests()
    {
        // xUnit makes a new instance for each test, so every test gets its own empty folder with
        // no prefs file.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Console.SetOut(console);
    }

    public void Dispose()
    {
        // AdMob's events are static: an earlier scene's handlers must not fire in the next test.
        foreach (string name in new[] { "OnRewardedVideoShown", "OnRewardedVideoNotShown" })
            typeof(AdMob).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Directory.Delete(Application.persistentDataPath, true);
    }

    static void Press(Scene scene, params string[] buttons)
    {
        foreach (string button in buttons) {
            // An unknown button fails the test instead of printing the button list.
            Assert.True(Program.Press(scene, button));
            scene.Frame();
        }
    }

    static bool[] Active(params GameObject[] objects)
    {
        return objects.Select(obj => obj.activeSelf).ToArray();
    }

    static bool[] Containers(Scene scene)
    {
        return Active(scene.select.selectItemContainer, scene.select.helpContainer, scene.select.gameContainer);
    }

    [Fact]
    public void PagesAndTheirItemsWrapAroundAtBothEnds()
    {
        Scene scene = new Scene();
        LevelItem[] pages = scene.select.menuItems;
        // From page 0, "left" wraps to page 1, and "childleft" moves page 1's child from 0 around
        // to 2.
        Press(scene, "left", "childleft");
        Assert.Equal(new[] { false, true }, Active(pages[0].parentContainer, pages[1].parentContainer));
        Assert.Equal(new[] { false, false, true }, Active(pages[1].childrenItems));
        // Child 2 wraps right to 0 and then moves to 1; "right" wraps page 1 back to page 0, and
        // page 1 keeps child 1 shown even though its page is hidden.
        Press(scene, "childright", "childright", "right");
        Assert.Equal(new[] { true, false }, Active(pages[0].parentContainer, pages[1].parentContainer));
        Assert.Equal(new[] { false, true, false }, Active(pages[1].childrenItems));
    }

    [Fact]
    public void ContainersShowOneAtATime()
    {
        Scene scene = new Scene();
        Assert.Equal(new[] { true, false, false }, Containers(scene));
        Press(scene, "help");
        Assert.Equal(new[] { false, true, false }, Containers(scene));
        Press(scene, "game");
        Assert.Equal(new[] { false, false, true }, Containers(scene));
        Press(scene, "select");
        Assert.Equal(new[] { true, false, false }, Containers(scene));
    }

    [Fact]
    public void LoadShowsTheLevelOfTheFirstPagesChild()
    {
        Scene scene = new Scene();
        // Page 0's child ends at 1 and page 1's at 2; picture 1 showing means the level comes from
        // page 0, and loading also switches from help to the game container.
        Press(scene, "childright", "right", "childright", "childright", "help", "load");
        Assert.Equal(new[] { false, true, false }, Active(scene.pictureManager.pictures));
        Assert.Equal(new[] { false, false, true }, Containers(scene));
        Assert.True(scene.game.webcam.gameObject.activeSelf);
        // The webcam object is shown, but its texture is not playing until "webcam" is pressed.
        Assert.False(((WebCamTexture)scene.game.webcam.GetComponent<UITexture>().mainTexture).isPlaying);
    }

    [Fact]
    public void WebcamTogglesOnAndOff()
    {
        Scene scene = new Scene();
        LabGame game = scene.game;
        WebCamTexture camera = (WebCamTexture)game.webcam.GetComponent<UITexture>().mainTexture;
        Press(scene, "webcam");
        Assert.Equal(new[] { true, false }, new[] { camera.isPlaying, scene.painter.canDraw });
        // Index 1 is checked here, while Show prints only index 0.
        Assert.Equal(new[] { false, true, false }, Active(game.gameBg, game.webcamControls[1], game.paintControls[1]));
        Press(scene, "webcam");
        Assert.Equal(new[] { false, true }, new[] { camera.isPlaying, scene.painter.canDraw });
        Assert.Equal(new[] { true, false, true }, Active(game.gameBg, game.webcamControls[1], game.paintControls[1]));
    }

    [Fact]
    public void CaptureSavesOnePngEachAndShowsAToast()
    {
        Scene scene = new Scene();
        string folder = "/mnt/sdcard/Pictures/Lab";
        string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        // Using the temporary folder's unique name as productName aims the capture at a folder
        // path that a plain file then blocks.
        string blocked = "/mnt/sdcard/Pictures/" + (scene.game.productName = Path.GetFileName(Application.persistentDataPath));
        File.Create(blocked).Close();
        Assert.Throws<IOException>(() => Program.Press(scene, "capture"));
        File.Delete(blocked);
        scene.game.productName = "Lab";
        Press(scene, "capture", "capture");
        // Files already in the shared folder before the test are left out, leaving only this
        // test's captures.
        string[] made = Directory.GetFiles(folder).Except(before).ToArray();
        Assert.Equal(2, made.Length);
        // Bytes 1 to 3 of every PNG file's signature spell "PNG".
        Assert.All(made, file => Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 1, 3)));
        Assert.Contains("Sound: capture", console.ToString());
        // GameObject's object list is static and keeps earlier tests' toasts, so Last picks the
        // newest one, which belongs to this capture.
        Assert.Equal("Capture image at " + folder, UnityEngine.Object.FindObjectsOfType<Toast>().Last().GetComponent<UILabel>().text);
        Assert.Equal(new[] { true, true }, Active(scene.game.switchoffObjects));
        foreach (string file in made)
            File.Delete(file);
    }

    [Fact]
    public void OverlaysStopDrawingAndTheSliderSetsTheBrush()
    {
        Scene scene = new Scene();
        LabGame game = scene.game;
        Press(scene, "color");
        Assert.Equal(new[] { true, false }, new[] { game.colorCircleContainer.activeSelf, scene.painter.canDraw });
        Press(scene, "colorclose", "width", "slider 0.5");
        Assert.Equal(new[] { false, true }, Active(game.colorCircleContainer, game.widthSliderContainer));
        Assert.Equal(52, scene.painter.brushSize);
        Press(scene, "widthclose");
        Assert.Equal(new[] { false, true }, new[] { game.widthSliderContainer.activeSelf, scene.painter.canDraw });
    }

    [Fact]
    public void SimpleLockUnlocksOnlyWhenTheVideoIsShown()
    {
        Scene scene = new Scene();
        RewardedVideoController rewards = scene.rewards;
        Press(scene, "lock", "yes");
        Assert.False(rewards.lockItems[0].available);
        Assert.Equal(new[] { true, false }, Active(rewards.simpleLockUI, rewards.simpleLockDialogUI));
        // Building the scene writes nothing, so the deny sound is the only console output so far.
        Assert.Equal("Sound: deny", console.ToString().Trim());
        // The video loaded by "adready" lets the second attempt unlock item 0.
        Press(scene, "adready", "lock", "yes");
        Assert.True(rewards.lockItems[0].available);
        Assert.Equal(new[] { false, false }, Active(rewards.simpleLockUI, rewards.simpleLockDialogUI));
        Assert.EndsWith("Sound: success", console.ToString().Trim());
    }

    [Fact]
    public void ShopBuysOnlyWhatTheCurrencyCovers()
    {
        Scene scene = new Scene();
        RewardedVideoController rewards = scene.rewards;
        Press(scene, "buy 1", "yes");
        Assert.False(rewards.lockItems[1].available);
        Assert.Equal("Sound: deny", console.ToString().Trim());
        rewards.AddCurrency(3000);
        // This second "yes" reaches ShopLockDialogYes only because the shop dialog stayed open
        // after the refusal.
        Press(scene, "yes");
        Assert.True(rewards.lockItems[1].available);
        // 3000 currency minus the first Shop price of 3000 leaves 0.
        Assert.Equal("0", rewards.currencyLabel.text);
        Assert.Equal("+2500", rewards.rewardAmountLabel.text);
        Assert.Equal(new[] { false, false }, Active(rewards.shopLockUI, rewards.shopLockDialogUI));
        Assert.EndsWith("Sound: success", console.ToString().Trim());
    }

    [Fact]
    public void PricesFollowTheIndexAndTheRewardGrowsWithoutCompounding()
    {
        Scene scene = new Scene();
        RewardedVideoController rewards = scene.rewards;
        Assert.Equal(new[] { 3000, 5000, 9000 }, rewards.lockItems.Skip(1).Select(item => item.price));
        Assert.Equal("+2000", rewards.rewardAmountLabel.text);
        rewards.AddCurrency(8000);
        // 8000 covers 3000 + 5000 exactly; the reward goes from +2000 to +2500 to +3000, adding
        // 500 at each step instead of multiplying.
        Press(scene, "buy 1", "yes", "buy 2", "yes");
        Assert.Equal("+3000", rewards.rewardAmountLabel.text);
    }

    [Fact]
    public void FreeAndVideoRewardsAddCurrencyThenWait()
    {
        Scene scene = new Scene();
        Press(scene, "free");
        Assert.Equal("+500", scene.rewards.rewardAmountLabel.text);
        Press(scene, "yes", "adready", "video", "yes");
        // 500 comes from the free reward and 2000 from the video reward.
        Assert.Equal("2500", scene.rewards.currencyLabel.text);
        // The wait has only just begun, so the time left may still round up to the whole wait.
        Assert.Contains(scene.freeItem.timeLabel.text, new[] { "4m:59s", "5m:00s" });
        Assert.Contains(scene.videoItem.timeLabel.text, new[] { "1h:04m", "1h:05m" });
        // The frame after the last press has run each item's Update, which hides its button while
        // the wait lasts.
        Assert.Equal(new[] { false, false }, Active(scene.freeItem.rewardButton, scene.videoItem.rewardButton));
    }

    [Fact]
    public void CurrencyAndUnlocksLastUntilPrefsAreCleared()
    {
        Press(new Scene(), "free", "yes", "adready", "lock", "yes");
        // A second scene in the same test reads the same prefs file, so the currency and the
        // unlock are still there.
        Scene restarted = new Scene();
        Assert.Equal("500", restarted.rewards.currencyLabel.text);
        Assert.True(restarted.rewards.lockItems[0].available);
        Scene cleared = new Scene(setup => setup.rewards.clearPrefsOnStart = true);
        Assert.Equal("0", cleared.rewards.currencyLabel.text);
        Assert.False(cleared.rewards.lockItems[0].available);
    }

    [Fact]
    public void DebugModeShowsItsCurrencyAndClosesTheLockUIs()
    {
        Scene scene = new Scene(setup => setup.rewards.debug = true);
        Assert.Equal("999999", scene.rewards.currencyLabel.text);
        Assert.Equal(new[] { false, false }, Active(scene.rewards.simpleLockUI, scene.rewards.shopLockUI));
    }

    [Fact]
    public void ControllerLoadsOnlyWithRewardedVideo()
    {
        int loads = 0;
        RewardedVideoController.RVLoadedEvent onLoad = () => loads++;
        // The load event is static, so the handler is removed again before the asserts, which
        // keeps it from counting in later tests.
        RewardedVideoController.OnRewardedVideoControllerLoad += onLoad;
        new Scene();
        Scene noVideo = new Scene(setup => setup.adMob.useRewardBasedVideo = false);
        RewardedVideoController.OnRewardedVideoControllerLoad -= onLoad;
        Assert.Equal(1, loads);
        Assert.False(noVideo.rewards.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(3725f, "1h:02m")]
    [InlineData(125.5f, "2m:05s")]
    [InlineData(3600f, "60m:00s")]
    public void SecondsToTimeShowsHoursOnlyAboveAnHour(float seconds, string expected)
    {
        // 3725 s is 1 h 2 min 5 s and shows hours and minutes; 125.5 s drops its half second to
        // give 2m:05s; exactly 3600 s still uses the minutes form, so the hours form needs more
        // than an hour.
        Assert.Equal(expected, RewardedVideoController.SecondsToTime(seconds));
    }
}
