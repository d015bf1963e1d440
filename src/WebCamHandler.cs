using UnityEngine;

/// <summary>
/// Shows the camera's picture through the UITexture on its object.
/// </summary>
public class WebCamHandler : MonoBehaviour
{
    WebCamTexture webCamTexture;

    private void Awake() {
        webCamTexture = new WebCamTexture();
        GetComponent<UITexture>().mainTexture = webCamTexture;
    }

    public void StartWebCam() {
        webCamTexture.Play();
    }

    public void StopWebCam() {
        webCamTexture.Stop();
    }
}
