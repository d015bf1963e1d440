/*
 * Tracks the current child of one menu page and moves it one step either way, wrapping at both
 * ends; Init hides everything but leaves the current index as it was.
 */
using UnityEngine;

/// <summary>
/// One page of the select menu, with the child items that it flips through.
/// </summary>
[System.Serializable]
public class LevelItem
{
    public GameObject parentContainer;
    public GameObject[] childrenItems;

    public int childrenIndex;
    public int maxChildrenIndex;

    public void Init()
    {
        if (childrenItems.Length > 0)
            maxChildrenIndex = childrenItems.Length - 1;

        parentContainer.SetActive(false);

        foreach (GameObject child in childrenItems)
            child.SetActive(false);
    }

    public void SwitchLeft()
    {
        int prevChildrenIndex = childrenIndex;

        // With three children, SwitchLeft goes from 0 to 2, and SwitchRight goes from 2 to 0.
        if (childrenIndex == 0)
            childrenIndex = maxChildrenIndex;
        else
            childrenIndex--;

        // The old child is hidden before the new one is shown, so with a single child, where both
        // indices are 0, that child ends up shown.
        childrenItems[prevChildrenIndex].SetActive(false);
        childrenItems[childrenIndex].SetActive(true);
    }

    public void SwitchRight()
    {
        int prevChildrenIndex = childrenIndex;

        if (childrenIndex == maxChildrenIndex)
            childrenIndex = 0;
        else
            childrenIndex++;

        childrenItems[prevChildrenIndex].SetActive(false);
        childrenItems[childrenIndex].SetActive(true);
    }
}
