/*
 * Drives a drawing screen: it loads a level's pictures, switches between the camera feed and the
 * painted background, opens colour and brush-width panels, and saves screenshots. The tool panels
 * and the camera toggle tell components on this same GameObject through SendMessage("SetCanDraw",
 * 1 or 2), and SliderChange sends SetBrushSize. CapturePicture starts the TakeScreen coroutine,
 * which hides switchoffObjects, grabs the frame as a PNG, writes it under persistentDataPath and
 * moves it into a folder below pathStart. The isProcessing flag lets only one capture run at a
 * time.
 */
using System.Runtime.InteropServices;
using System.Collections;
using UnityEngine;

public class LabGame : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the SendMessage calls below go through it to this same GameObject.
    /// </summary>
    public static LabGame Instance;

    public int levelIndex;
    public GameObject colorCircleContainer;
    public GameObject widthSliderContainer;
    public UISlider widthSlider;

    public GameObject toastPrefab;
    public GameObject toastContainer;

    public GameObject[] switchoffObjects;

    public WebCamHandler webcam;

    public GameObject gameBg;

    public GameObject[] webcamControls;
    public GameObject[] paintControls;

    bool isProcessing;
    string pathStart;
    /// <summary>
    /// Starts false, which matches Awake hiding the webcam controls; ToggleWebcam flips it.
    /// </summary>
    bool webCamActive;

    AndroidJavaClass androidClass;

    /// <summary>
    /// Binds to a native function linked into the iOS player; CaptureToGallery calls it only when
    /// running on iPhone.
    /// </summary>
    [DllImport("__Internal")]
    static extern private void _captureToGallery(byte[] a_ImageBuffer, uint a_BufferLength);

    /// <summary>
    /// Used both as the screenshot file-name prefix and as the subfolder name under pathStart.
    /// </summary>
    public string productName = string.Empty;

    private void Awake() {
        Instance = this;
        // Keeps the screen from dimming while the player draws.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        pathStart = "/mnt/sdcard/Pictures";
        // Creating the folder at startup lets TakeScreen assume the parent exists; the per-product
        // subfolder is made at capture time.
        if (!System.IO.Directory.Exists(pathStart)) {
            System.IO.Directory.CreateDirectory(pathStart);
        }

        foreach (GameObject controls in webcamControls)
            controls.SetActive(false);
    }

    void Start() {

    }

    void Update() {

    }

    public void LoadLevel(int[] menuArgs) {
        // An empty array skips level setup but still resets timeScale below. Element 0 is the
        // level index; LabSelect.GatherIndexes supplies one entry per menu item.
        if (menuArgs.Length > 0) {
            levelIndex = menuArgs[0];

            PictureManager.Instance.SetCurrentPictures(levelIndex);

            if (menuArgs.Length > 1) {

            }

            // The webcam object is activated and then stopped at once, so a new level starts with
            // the camera idle; webCamActive is left unchanged.
            webcam.gameObject.SetActive(true);
            webcam.StopWebCam();
        }

        Time.timeScale = 1;
    }

    public void Close() {

    }

    public void ToggleWebcam() {
        webCamActive = !webCamActive;

        webcam.gameObject.SetActive(webCamActive);
        gameBg.SetActive(!webCamActive);

        // Drawing is switched with code 1 before the camera starts and with code 2 after it stops.
        if (webCamActive) {
            Instance.SendMessage("SetCanDraw", 1);
            webcam.StartWebCam();
        }
        else {
            webcam.StopWebCam();
            Instance.SendMessage("SetCanDraw", 2);
        }

        foreach (GameObject controls in webcamControls)
            controls.SetActive(webCamActive);

        foreach (GameObject controls in paintControls)
            controls.SetActive(!webCamActive);
    }

    public void CapturePicture() {
        // The flag is set before TakeScreen's first yield, and StartCoroutine runs up to that
        // yield synchronously, so a second call in the same frame is ignored.
        if (!isProcessing)
            StartCoroutine(TakeScreen());
    }

    public IEnumerator TakeScreen() {
        // Hiding these objects first keeps them out of the captured image; the finally block shows
        // them again.
        SwitchOffObjects(false);

        AudioPlayer.Instance.PlaySound("capture");

        isProcessing = true;

        // ReadPixels needs the frame fully rendered, so reading waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        // Only the PNG bytes are kept; the texture is destroyed to free its memory right away.
        Destroy(screenTexture);

        // The name has one-second resolution, in the form productName_year-month-day-hhmmss.png.
        string fileName = productName + "_" + System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png";

        string writeDestination = System.IO.Path.Combine(Application.persistentDataPath, fileName);

        try {
            // Written to persistentDataPath first, then moved into pathStart/productName.
            System.IO.File.WriteAllBytes(writeDestination, dataToSave);

            string moveDestination = pathStart + "/" + productName;
            if (!System.IO.Directory.Exists(moveDestination)) {
                System.IO.Directory.CreateDirectory(moveDestination);
            }

            System.IO.File.Move(writeDestination, moveDestination + "/" + fileName);

            MakeToast("Capture image at " + moveDestination);

            // The one-second real-time wait keeps isProcessing set and the objects hidden while
            // the toast appears, which spaces captures at least a second apart.
            yield return new WaitForSecondsRealtime(1f);
        }
        finally {
            // Runs whether the file steps succeed or throw, so the objects reappear and capturing
            // is unlocked.
            isProcessing = false;

            SwitchOffObjects(true);
        }
    }

    void MakeToast(string message) {
        // Each toast is a new child of toastContainer made from toastPrefab.
        GameObject toast = NGUITools.AddChild(toastContainer, toastPrefab);
        toast.GetComponent<Toast>().SetText(message);
    }

    private void SwitchOffObjects(bool active) {
        foreach (GameObject obj in switchoffObjects)
            obj.SetActive(active);
    }

    private void CaptureToGallery(byte[] a_ImageBuffer, uint a_BufferLength) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _captureToGallery(a_ImageBuffer, a_BufferLength);
        }
    }

    public void ShowColorCircle() {
        colorCircleContainer.SetActive(true);
        Instance.SendMessage("SetCanDraw", 1);
    }

    public void CloseColorCircle() {
        colorCircleContainer.SetActive(false);
        Instance.SendMessage("SetCanDraw", 2);
    }

    public void ShowWidthSlider() {
        widthSliderContainer.SetActive(true);
        Instance.SendMessage("SetCanDraw", 1);
    }

    public void CloseWidthSlider() {
        widthSliderContainer.SetActive(false);
        Instance.SendMessage("SetCanDraw", 2);
    }

    public void SliderChange() {
        // Maps the slider value to a size from 2 upward; for example 0.257 gives 2 + (int)25.7 =
        // 27, and 1.0 gives 102.
        int brushSize = 2 + (int)(widthSlider.value * 100);
        Instance.SendMessage("SetBrushSize", brushSize);
    }
}
