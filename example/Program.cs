/*
 * Reads button names from standard input, turns each into one call on the menu, the game or the
 * reward controller, then runs a frame and prints a status line. For an unknown name, Press
 * returns false and Main prints the button list, but the frame still runs. The tests call Press
 * directly, so they press the same buttons as the console loop.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the scene, then presses the buttons named on standard input, one a line. After each line
/// it runs one frame and prints what the player sees.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed after an unknown line; the words in angle brackets stand for the argument that
    /// slider and buy need.
    /// </summary>
    const string Buttons = "left right childleft childright help select game load close webcam capture color colorclose width widthclose slider <0-1> lock buy <1-3> yes no free video adready";

    public static void Main()
    {
        Scene scene = new Scene();
        Console.WriteLine(Show(scene));

        string line;
        // ReadLine gives null at end of input, which ends the loop.
        while ((line = Console.ReadLine()) != null) {
            if (!Press(scene, line))
                Console.WriteLine("Buttons: " + Buttons);
            // The frame runs even after an unknown line, so timers and other Update-driven objects
            // still advance.
            scene.Frame();
            Console.WriteLine(Show(scene));
        }
    }

    /// <summary>Calls what the scene's button of that name calls; false for an unknown name.</summary>
    public static bool Press(Scene scene, string line)
    {
        // Splits at the first space only: "buy 2" gives ["buy", "2"], and an empty line gives
        // [""], which falls to the default case.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        LabSelect menu = scene.select;
        LabGame game = scene.game;
        RewardedVideoController rewards = scene.rewards;

        switch (words[0]) {
            case "left": menu.SwitchLeftParent(); break;
            case "right": menu.SwitchRightParent(); break;
            case "childleft": menu.SwitchLeftChild(); break;
            case "childright": menu.SwitchRightchild(); break;
            case "help": menu.ShowHelpContainer(); break;
            case "select": menu.ShowSelectContainer(); break;
            case "game": menu.ShowGameContainer(); break;
            case "load": menu.Load(); break;
            case "close": game.Close(); break;
            case "webcam": game.ToggleWebcam(); break;
            case "capture": game.CapturePicture(); break;
            case "color": game.ShowColorCircle(); break;
            case "colorclose": game.CloseColorCircle(); break;
            case "width": game.ShowWidthSlider(); break;
            case "widthclose": game.CloseWidthSlider(); break;
            // If the guard fails, as for a bare "slider" or "slider abc", no case matches and
            // Press returns false; the invariant culture lets "0.5" parse on any locale.
            case "slider" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float value):
                // The slider value is set first so that it is already in place when SliderChange
                // runs.
                game.widthSlider.value = value;
                game.SliderChange();
                break;
            case "lock":
                // Item 0 is the only Simple lock in the example scene.
                rewards.SetLockItem(rewards.lockItems[0]);
                rewards.ShowSimpleLockDialog();
                break;
            // Only indices 1 to Count - 1 pass, which skips the Simple item 0; with four items,
            // "buy 0" and "buy 4" return false.
            case "buy" when int.TryParse(argument, out int index) && index > 0 && index < rewards.lockItems.Count:
                rewards.SetLockItem(rewards.lockItems[index]);
                rewards.ShowShopLockDialog();
                break;
            case "yes":
                // Answers the first open dialog in this order; if none is open, yes and no do
                // nothing but still return true.
                if (rewards.simpleLockDialogUI.activeSelf) rewards.SimpleLockDialogYes();
                else if (rewards.shopLockDialogUI.activeSelf) rewards.ShopLockDialogYes();
                else if (rewards.rewardDialogUI.activeSelf) rewards.RewardDialogYes();
                break;
            case "no":
                if (rewards.simpleLockDialogUI.activeSelf) rewards.CloseSimpleLockDialog();
                else if (rewards.shopLockDialogUI.activeSelf) rewards.CloseShopLockDialog();
                else if (rewards.rewardDialogUI.activeSelf) rewards.CloseRewardDialog();
                break;
            case "free":
                rewards.SetTimeBasedItem(scene.freeItem);
                rewards.ShowRewardDialog(TypeOfReward.Free);
                break;
            case "video":
                rewards.SetTimeBasedItem(scene.videoItem);
                rewards.ShowRewardDialog(TypeOfReward.Video);
                break;
            // Marks one rewarded video as loaded; the example AdMob clears the flag when it shows
            // the video.
            case "adready": scene.adMob.rewardedVideoLoaded = true; break;
            default: return false;
        }
        return true;
    }

    static string Show(Scene scene)
    {
        LabSelect menu = scene.select;
        LabGame game = scene.game;
        RewardedVideoController rewards = scene.rewards;
        // Only the first element of each control array is listed.
        GameObject[] seen = {
            menu.selectItemContainer, menu.helpContainer, menu.gameContainer, game.colorCircleContainer, game.widthSliderContainer,
            game.webcam.gameObject, game.gameBg, game.webcamControls[0], game.paintControls[0], game.switchoffObjects[0],
            rewards.simpleLockUI, rewards.shopLockUI, rewards.simpleLockDialogUI, rewards.shopLockDialogUI, rewards.rewardDialogUI
        };

        // The toast text comes from the newest active Toast; the prefab itself is active and holds
        // a Toast, so the list is not empty before any capture.
        return $"page {menu.menuIndex} child {menu.menuItems[menu.menuIndex].childrenIndex} | shown:"
            + string.Concat(seen.Concat(scene.pictureManager.pictures).Where(obj => obj.activeSelf).Select(obj => " " + obj.name))
            + $"\nwebcam playing {((WebCamTexture)game.webcam.GetComponent<UITexture>().mainTexture).isPlaying}"
            + $" | drawing {scene.painter.canDraw}, brush {scene.painter.brushSize} | currency {rewards.currencyLabel.text}"
            + $" | reward {rewards.rewardAmountLabel.text} | price {rewards.currentLockItemPriceLabel.text} {rewards.buyPriceLabel.text}"
            + $" | free wait {scene.freeItem.timeLabel.text} | video wait {scene.videoItem.timeLabel.text}"
            + $" | toast {UnityEngine.Object.FindObjectsOfType<Toast>().Last().GetComponent<UILabel>().text}";
    }
}
