/*
 * Builds a scrolling list of worlds on a ListView, creating a ButtonWorld for a row only when that
 * row becomes visible and destroying it when the row becomes invisible. Start adds one column and
 * one item per world, tagging each item with its WorldData and writing the list index into it. It
 * then sizes the column and scrolls to the top. Clicks on a row are forwarded to that row's
 * ButtonWorld. Enabling the object raises the select-world signal, and vertical scrolling is
 * unlocked only after a pause transition finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Endgame;
using Prime31.ZestKit;

public class SmartListView : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRectWorld;
    private ActionTask allowScrollingTask;

    public ListView listView;

    public GameObject prefabItemButton;
    public ButtonWorld prefabCustomControl;

    public void Start()
    {
        SyncData();
        // The column is half the screen width in pixels.
        listView.Columns[0].Width = Screen.width / 2;

        // A normalized vertical position of 1 is the top of the list.
        scrollRectWorld.verticalNormalizedPosition = 1f;

        listView.SubItemClicked += OnSubItemClicked; 
        listView.ItemChanged += OnItemChanged;

        Signals.OnGameStateChanged += OnGameStateChanged;
    }

    public void OnEnable()
    {
        Signals.SelectWorld();
    }

    private void SyncData()
    {
        if (listView != null)
        {
            // Layout is suspended while items are added and resumed once after the loop.
            listView.SuspendLayout();

            listView.ItemBecameVisible += OnItemBecameVisible;
            listView.ItemBecameInvisible += OnItemBecameInvisible;

            ColumnHeader column = new ColumnHeader();
            column.Text = "requiredColumn";
            // Each item's first subitem holds the world's custom control, so this single column
            // carries the whole row.
            listView.Columns.Add(column);

            for (int i = 0; i < DataManager.Instance.Worlds.Count; i++)
            {
                WorldData world = DataManager.Instance.Worlds[i];
                // indexId is set from list order here, and ButtonWorld uses it to index
                // DataManager.Instance.Worlds and to compare against the current world.
                world.indexId = i;

                AddListViewItem(world);
            }

            listView.ResumeLayout();
        }
    }

    private ListViewItem CreateListViewItem(WorldData worldData)
    {
        return new ListViewItem(worldData.name)
        {
            Tag = worldData
        };
    }

    private void AddListViewItem(WorldData worldData)
    {
        ListViewItem item = CreateListViewItem(worldData);
        listView.Items.Add(item);
    }

    private void AllowScrolling()
    {
        scrollRectWorld.vertical = true;
    }

    public void OnSubItemClicked(PointerEventData pointerEventData, ListViewItem.ListViewSubItem subItem)
    {
        // We're using the full button, easier to just call that instead of misc text element
        ButtonWorld btnWorld = subItem.CustomControl.GetComponent<ButtonWorld>();
        btnWorld.VirtualClick();
    }

    public void OnItemChanged(ListViewItem listViewItem)
    {

    }

    private void OnItemBecameVisible(ListViewItem item)
    {
        var cell = item.SubItems[0];
        // A fresh ButtonWorld is instantiated each time a row appears, and UpdateData fills it
        // from the world tagged on the item.
        var customControl = Instantiate(prefabCustomControl);
        cell.CustomControl = customControl.transform as RectTransform;

        WorldData world = item.Tag as WorldData;
        customControl.UpdateData(world);
    }

    private void OnItemBecameInvisible(ListViewItem item)
    {
        var cell = item.SubItems[0];

        // Rows that never received a control are skipped.
        if (cell.CustomControl != null)
        {
            Destroy(cell.CustomControl.gameObject);
        }
    }

    private void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        if (newState == States.GameState.Paused)
        {
            // Scrolling is allowed only after the pause transition ends. Any other state cancels
            // that and locks it at once.
            allowScrollingTask = ActionTask.afterDelay(transitionTime, this, task => {
                // The task's context is this component, as passed to afterDelay.
                SmartListView scroll = task.context as SmartListView;
                scroll.AllowScrolling();
            });
        }
        else
        {
            if (allowScrollingTask != null)
            {
                allowScrollingTask.stop();
            }
            scrollRectWorld.vertical = false;
        }
    }
}
