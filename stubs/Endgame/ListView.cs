// Stand-in for the Endgame ListView (a plain stand-in): a list of items in columns, where every
// item is visible once layout resumes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Endgame
{
    public class ColumnHeader
    {
        public string Text;
        public int Width;
    }

    public class ListViewItem
    {
        public object Tag;
        public List<ListViewSubItem> SubItems = new List<ListViewSubItem>();
        internal bool visible;

        public ListViewItem(string text) { SubItems.Add(new ListViewSubItem { Text = text }); }

        public class ListViewSubItem
        {
            public string Text;
            public RectTransform CustomControl;
        }
    }

    public class ListView : MonoBehaviour
    {
        public List<ColumnHeader> Columns = new List<ColumnHeader>();
        public List<ListViewItem> Items = new List<ListViewItem>();

        public event Action<ListViewItem> ItemBecameVisible;
        public event Action<ListViewItem> ItemBecameInvisible;
        public event Action<ListViewItem> ItemChanged;
        public event Action<PointerEventData, ListViewItem.ListViewSubItem> SubItemClicked;

        public void SuspendLayout() { }

        public void ResumeLayout()
        {
            foreach (var item in Items.ToArray())
            {
                if (!item.visible)
                {
                    item.visible = true;
                    ItemBecameVisible?.Invoke(item);
                }
            }
        }
    }
}
