// Stand-in for the NGUI UI kit: the widgets hold their values; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour { public string text = string.Empty; }

public class UISlider : MonoBehaviour { public float value; }

public class UITexture : MonoBehaviour { public Texture mainTexture; }

public static class NGUITools
{
    /// <summary>An instance of the prefab, with the parent's transform as its parent.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = Object.Instantiate(prefab);
        child.transform.parent = parent.transform;
        return child;
    }
}
