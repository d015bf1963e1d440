// Stand-in for the painting plug-in on the drawing screen's object, which LabGame reaches by SendMessage.
using UnityEngine;

public class Painter : MonoBehaviour
{
    public bool canDraw = true;
    public int brushSize;

    /// <summary>1 when an overlay opens (drawing off), 2 when it closes (drawing on).</summary>
    void SetCanDraw(int state) { canDraw = state == 2; }

    void SetBrushSize(int size) { brushSize = size; }
}
