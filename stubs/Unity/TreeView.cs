// Stand-in for Unity's IMGUI TreeView (not Unity): TreeView, TreeViewItem, TreeViewState.
// OnGUI lists one `tree` line a visible row (children of expanded items only, indented two spaces
// a depth level) and applies the host's clicks and double-clicks to the selection.
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

namespace UnityEditor.IMGUI.Controls
{
    public class TreeViewState
    {
        internal List<int> expandedIDs = new List<int>();
        internal List<int> selectedIDs = new List<int>();
    }

    public class TreeViewItem
    {
        private List<TreeViewItem> childList;

        public TreeViewItem(int id, int depth)
            : this(id, depth, "")
        {
        }

        public TreeViewItem(int id, int depth, string displayName)
        {
            this.id = id;
            this.depth = depth;
            this.displayName = displayName;
        }

        public int id { get; set; }

        public int depth { get; set; }

        public string displayName { get; set; }

        /// <summary>
        /// Read-only in this stub, unlike Unity, where children also has a setter; here the list
        /// exists only once AddChild has run.
        /// </summary>
        public List<TreeViewItem> children
        {
            get
            {
                return childList;
            }
        }

        public void AddChild(TreeViewItem child)
        {
            if (childList == null)
            {
                childList = new List<TreeViewItem>();
            }
            if (child != null)
            {
                childList.Add(child);
            }
        }
    }

    public abstract class TreeView
    {
        private readonly TreeViewState state;
        private TreeViewItem root;
        private int doubleClickId;
        private int doubleClickFrame = -1;

        public TreeView(TreeViewState state)
        {
            this.state = state ?? new TreeViewState();
        }

        protected abstract TreeViewItem BuildRoot();

        /// <summary>
        /// Never consulted in this stub: OnGUI replaces the selection with the one clicked row
        /// whatever this returns, whereas Unity lets ctrl- and shift-clicks extend the selection
        /// when it returns true.
        /// </summary>
        protected virtual bool CanMultiSelect(TreeViewItem item)
        {
            return true;
        }

        protected virtual void SelectionChanged(IList<int> selectedIds)
        {
        }

        protected virtual void DoubleClickedItem(int id)
        {
        }

        /// <summary>
        /// Builds the items again; the root is hidden and its children are the depth-0 rows.
        /// </summary>
        public void Reload()
        {
            root = BuildRoot();
        }

        /// <summary>
        /// Sets the selection without calling SelectionChanged.
        /// </summary>
        public void SetSelection(IList<int> selectedIDs)
        {
            state.selectedIDs = selectedIDs == null ? new List<int>() : new List<int>(selectedIDs);
        }

        public void ExpandAll()
        {
            List<int> ids = new List<int>();
            if (root != null && root.children != null)
            {
                foreach (TreeViewItem item in root.children)
                {
                    CollectParents(item, ids);
                }
            }
            state.expandedIDs = ids;
        }

        public void CollapseAll()
        {
            state.expandedIDs.Clear();
        }

        /// <summary>
        /// Returns nothing here, unlike Unity's SetExpanded, which returns whether the expanded
        /// state changed.
        /// </summary>
        public void SetExpanded(int id, bool expanded)
        {
            if (expanded && !state.expandedIDs.Contains(id))
            {
                state.expandedIDs.Add(id);
            }
            if (!expanded)
            {
                state.expandedIDs.Remove(id);
            }
        }

        public virtual void OnGUI(Rect rect)
        {
            // The double-click of the last frame reaches the tree now, after its selection.
            if (doubleClickFrame >= 0 && doubleClickFrame == Imgui.FrameNumber - 1)
            {
                doubleClickFrame = -1;
                DoubleClickedItem(doubleClickId);
            }
            doubleClickFrame = -1;

            List<TreeViewItem> rows = new List<TreeViewItem>();
            if (root != null && root.children != null)
            {
                foreach (TreeViewItem item in root.children)
                {
                    AddRows(item, rows);
                }
            }

            foreach (TreeViewItem row in rows)
            {
                string name = row.displayName ?? "";
                string text = new string(' ', 2 * (row.depth < 0 ? 0 : row.depth)) + name;
                string mark = state.selectedIDs.Contains(row.id) ? "selected" : "";
                ControlInput input = Imgui.Control("tree", text, name, mark);
                if (input == null)
                {
                    continue;
                }

                if (!(state.selectedIDs.Count == 1 && state.selectedIDs[0] == row.id))
                {
                    state.selectedIDs = new List<int> { row.id };
                    SelectionChanged(new List<int>(state.selectedIDs));
                }

                if (input.Action == InputAction.TreeDoubleClick)
                {
                    doubleClickId = row.id;
                    doubleClickFrame = Imgui.FrameNumber;
                }
            }
        }

        private void AddRows(TreeViewItem item, List<TreeViewItem> rows)
        {
            rows.Add(item);
            if (item.children != null && state.expandedIDs.Contains(item.id))
            {
                foreach (TreeViewItem child in item.children)
                {
                    AddRows(child, rows);
                }
            }
        }

        private static void CollectParents(TreeViewItem item, List<int> ids)
        {
            if (item.children == null || item.children.Count == 0)
            {
                return;
            }
            ids.Add(item.id);
            foreach (TreeViewItem child in item.children)
            {
                CollectParents(child, ids);
            }
        }
    }
}
