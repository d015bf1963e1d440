using UnityEngine;

/// <summary>
/// A short message on the drawing screen.
/// </summary>
public class Toast : MonoBehaviour
{
    public void SetText(string message) {
        GetComponent<UILabel>().text = message;
    }
}
