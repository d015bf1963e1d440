using UnityEngine;

/// <summary>
/// Shows the pictures of the current level.
/// </summary>
public class PictureManager : MonoBehaviour
{
    public static PictureManager Instance;

    public GameObject[] pictures;

    private void Awake() {
        Instance = this;
    }

    public void SetCurrentPictures(int levelIndex) {
        for (int i = 0; i < pictures.Length; i++)
            pictures[i].SetActive(i == levelIndex);
    }
}
