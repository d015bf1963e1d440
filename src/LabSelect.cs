/*
 * Runs the level-select screen as a carousel of LevelItem entries: the left and right parent
 * buttons show one item's parentContainer at a time, and the child buttons step within the shown
 * item. Load collects each item's childrenIndex in array order, hands the list to
 * LabGame.LoadLevel and switches to the game container. The Show methods swap between the game,
 * help and selection containers, hiding help or selection only when isHelp or isSelect is set.
 */
using UnityEngine;

public class LabSelect : MonoBehaviour
{
    public static LabSelect Instance;

    public bool isHelp;
    public bool isSelect;

    public GameObject gameContainer;
    public GameObject helpContainer;
    public GameObject selectItemContainer;

    public LevelItem[] menuItems;

    public int menuIndex;
    public int maxMenuIndex;
    public int prevMenuIndex;

    // Use this for initialization
    void Awake ()
    {
        Instance = this;

        // Items are initialised before Awake shows each item's first child and the first parent,
        // so menuItems must hold at least one entry.
        InitLevelItems();

        foreach (LevelItem item in menuItems)
            item.childrenItems[0].SetActive(true);

        gameContainer.SetActive(false);
        selectItemContainer.SetActive(true);
        menuItems[0].parentContainer.SetActive(true);
    }
	
    public void Start()
    {
   
    }

    public void InitLevelItems()
    {
        if (menuItems.Length > 0) {
            // With no items, maxMenuIndex keeps its default value.
            maxMenuIndex = menuItems.Length - 1;

            foreach (LevelItem item in menuItems)
                item.Init();
        }
    }

    public void SwitchLeftParent()
    {
        prevMenuIndex = menuIndex;

        // Wraps around: with three items (maxMenuIndex 2), moving left from 0 lands on 2.
        if (menuIndex == 0)
            menuIndex = maxMenuIndex;
        else
            menuIndex--;

        // The old parent is hidden before the new one is shown; with a single item both are the
        // same object, so it ends visible.
        menuItems[prevMenuIndex].parentContainer.SetActive(false);
        menuItems[menuIndex].parentContainer.SetActive(true);
    }

    public void SwitchRightParent()
    {
        prevMenuIndex = menuIndex;

        if (menuIndex == maxMenuIndex)
            menuIndex = 0;
        else
            menuIndex++;

        menuItems[prevMenuIndex].parentContainer.SetActive(false);
        menuItems[menuIndex].parentContainer.SetActive(true);
    }

    public void SwitchLeftChild()
    {
        // Only the item shown now steps its children.
        menuItems[menuIndex].SwitchLeft();
    }

    public void SwitchRightchild()
    {
        menuItems[menuIndex].SwitchRight();
    }

    public void ShowHelpContainer()
    {
        gameContainer.SetActive(false);
        helpContainer.SetActive(true);

        if (isSelect)
            selectItemContainer.SetActive(false);
    }

    public void ShowSelectContainer()
    {
        gameContainer.SetActive(false);
        selectItemContainer.SetActive(true);

        if (isHelp)
            helpContainer.SetActive(false);
    }

    public void ShowGameContainer()
    {
        gameContainer.SetActive(true);

        if (isHelp)
            helpContainer.SetActive(false);

        if (isSelect)
            selectItemContainer.SetActive(false);
    }

    public void Load()
    {
        // LoadLevel uses the first collected index as the level index.
        LabGame.Instance.LoadLevel(GatherIndexes());
        ShowGameContainer();
    }

    int[] GatherIndexes()
    {
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();

        foreach (LevelItem item in menuItems)
            list.Add(item.childrenIndex);

        return list.ToArray();
    }
}
