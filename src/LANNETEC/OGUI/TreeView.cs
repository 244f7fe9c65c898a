/*
 * Wraps Unity's IMGUI tree view in a Panel. Callers build a model of TreeViewItem nodes, each with
 * a machine name, a display name and parent/child links, and the private TView holds the list of
 * root nodes. On each reload, BuildRoot walks the model depth-first and gives the nodes sequential
 * ids, writing each id back into internalTreeId; this is how the ids in selection and double-click
 * events map back to model items. The outer class forwards TView's events and remembers the last
 * selected item. AddItem, RemoveItem and Clear change only the model, so the view and the ids
 * catch up on the next Refresh or SetItems.
 */
using System.Collections.Generic;
using UnityEditor.IMGUI.Controls;
using UnityEngine;

namespace LANNETEC.OGUI
{
    public class TreeView : Panel
    {
        public class TreeViewItem
        {
            private string _machineName;
            public string MachineName
            {
                get
                {
                    return _machineName;
                }
                set
                {
                    _machineName = value;
                }
            }
            private string _displayName;
            public string DisplayName
            {
                get
                {
                    return _displayName;
                }
                set
                {
                    _displayName = value;
                }
            }

            /// <summary>
            /// GetChildren returns this list itself, so edits made through it bypass the parent
            /// links that AddChild and RemoveChild keep.
            /// </summary>
            private List<TreeViewItem> children = new List<TreeViewItem>();
            private TreeViewItem _parent = null;
            public TreeViewItem Parent
            {
                get
                {
                    return _parent;
                }
                set
                {
                    SetParent(value);
                }
            }

            /// <summary>
            /// TView overwrites this on every rebuild, and it stays 0 until the item has been built
            /// once.
            /// </summary>
            public int internalTreeId = 0;

            public TreeViewItem(string machineName)
            {
                MachineName = machineName;
            }

            public TreeViewItem(string machineName, string displayName)
            {
                MachineName = machineName;
                DisplayName = displayName;
            }

            public List<TreeViewItem> GetChildren()
            {
                return children;
            }
            
            public void RemoveChild(TreeViewItem child)
            {
                if (children.Contains(child))
                {
                    // The link is cleared directly instead of through Parent, so removing does not
                    // call back into this parent.
                    child._parent = null;
                    children.Remove(child);
                }
            }

            /// <summary>
            /// Adding a child that is already present does nothing. Setting Parent to null first
            /// detaches the child from any earlier parent. Assigning _parent directly at the end
            /// keeps SetParent from calling AddChild again.
            /// </summary>
            public void AddChild(TreeViewItem child)
            {
                if (!children.Contains(child))
                {
                    child.Parent = null;
                    children.Add(child);
                    child._parent = this;
                }
            }

            /// <summary>
            /// The same-parent guard and the Contains checks stop the mutual calls. For example,
            /// item.Parent = p makes SetParent set _parent and call p.AddChild; AddChild sets
            /// item.Parent to null, and p.RemoveChild finds nothing to remove; item is then
            /// appended and _parent is set to p.
            /// </summary>
            private void SetParent(TreeViewItem newParent)
            {
                if (_parent == newParent)
                    return;

                if (_parent != null)
                    _parent.RemoveChild(this);

                _parent = newParent;
                if (_parent != null)
                    _parent.AddChild(this);
            }
        }

        private class TView : UnityEditor.IMGUI.Controls.TreeView
        {
            public delegate void OnSelectionChangeHandler(object sender, string machineName, string displayName, int internalId);
            public event OnSelectionChangeHandler OnSelectionChange = null;

            public delegate void OnDoubleClickHandler(object sender, string machineName, string displayName, int internalId);
            public event OnDoubleClickHandler OnDoubleClick = null;

            public List<TreeViewItem> itemsRoot = new List<TreeViewItem>();
            /// <summary>
            /// This is reset to 0 in BuildRoot, so ids run 0, 1, 2 and on in depth-first order.
            /// </summary>
            private int idCounter = 0;

            public TView(TreeViewState state) : base(state)
            {
                Reload();
            }
            
            /// <summary>
            /// Ids are given in pre-order, with a parent numbered before its children. Roots A
            /// (with children B and C) and D get A=0, B=1, C=2 and D=3.
            /// </summary>
            private UnityEditor.IMGUI.Controls.TreeViewItem constructItem(TreeViewItem item, int depth)
            {
                UnityEditor.IMGUI.Controls.TreeViewItem ret = new UnityEditor.IMGUI.Controls.TreeViewItem(idCounter, depth);
                item.internalTreeId = idCounter;
                idCounter++;
                ret.displayName = item.DisplayName;
                List<TreeViewItem> ch = item.GetChildren();
                foreach (TreeViewItem i in ch)
                {
                    UnityEditor.IMGUI.Controls.TreeViewItem r = constructItem(i, depth + 1);
                    ret.AddChild(r);
                }

                return ret;
            }

            protected override void DoubleClickedItem(int id)
            {
                TreeViewItem fnd = FindById(id);
                if (fnd == null)
                    return;

                if(OnDoubleClick != null)
                    OnDoubleClick(this, fnd.MachineName, fnd.DisplayName, fnd.internalTreeId);
            }

            protected override UnityEditor.IMGUI.Controls.TreeViewItem BuildRoot()
            {
                // The hidden root uses id -1 and depth -1, so no model item can share its id.
                UnityEditor.IMGUI.Controls.TreeViewItem root = new UnityEditor.IMGUI.Controls.TreeViewItem(-1, -1, "Root");
                idCounter = 0;
                foreach (TreeViewItem i in itemsRoot)
                {
                    UnityEditor.IMGUI.Controls.TreeViewItem r = constructItem(i, 0);
                    root.AddChild(r);
                }
                
                // The "(empty)" placeholder takes id 0, but with no model items FindById returns
                // null for it, so selecting it raises no event.
                if (itemsRoot.Count == 0)
                    root.AddChild(new UnityEditor.IMGUI.Controls.TreeViewItem(0, 0, "(empty)"));

                return root;
            }
            
            protected override bool CanMultiSelect(UnityEditor.IMGUI.Controls.TreeViewItem item)
            {
                // Only one row can be selected, so SelectionChanged reads just the first id.
                return false;
            }
            
            /// <summary>
            /// The search recurses only into a child list that FindByMachineName has confirmed
            /// holds the key, so each level searches its subtree again. If the key is absent, the
            /// selection is left as it was.
            /// </summary>
            public void SelectByMachineName(string key, List<TreeViewItem> list = null)
            {
                if (list == null)
                    list = itemsRoot;

                foreach (TreeViewItem i in list)
                {
                    // Only the first item with a matching name in depth-first order is selected,
                    // the same item that FindByMachineName gives.
                    if (i.MachineName == key)
                    {
                        SetSelection(new List<int>() { i.internalTreeId });
                        return;
                    }

                    List<TreeViewItem> ch = i.GetChildren();
                    if (ch != null && FindByMachineName(key, ch) != null)
                    {
                        SelectByMachineName(key, ch);
                        return;
                    }
                }
            }

            /// <summary>
            /// Searches depth-first and returns the first item with the id, or null when no model
            /// item has it.
            /// </summary>
            public TreeViewItem FindById(int internalId, List<TreeViewItem> list = null)
            {
                if (list == null)
                    list = itemsRoot;
                
                foreach (TreeViewItem i in list)
                {
                    if(i.internalTreeId == internalId)
                        return i;
                    
                    List<TreeViewItem> ch = i.GetChildren();
                    if (ch != null)
                    {
                        TreeViewItem tvi = FindById(internalId, ch);
                        if (tvi != null)
                            return tvi;
                    }
                }

                return null;
            }

            public TreeViewItem FindByMachineName(string name, List<TreeViewItem> list = null)
            {
                if (list == null)
                    list = itemsRoot;

                foreach (TreeViewItem i in list)
                {
                    if (i.MachineName == name)
                        return i;

                    List<TreeViewItem> ch = i.GetChildren();
                    if (ch != null)
                    {
                        TreeViewItem tvi = FindByMachineName(name, ch);
                        if (tvi != null)
                            return tvi;
                    }
                }

                return null;
            }

            protected override void SelectionChanged(IList<int> selectedIds)
            {
                // An empty selection, or an id with no model item, raises nothing.
                if (selectedIds.Count <= 0)
                    return;

                int key = selectedIds[0];
                TreeViewItem ki = FindById(key);
                if (ki == null)
                    return;

                if (OnSelectionChange != null)
                    OnSelectionChange(this, ki.MachineName, ki.DisplayName, ki.internalTreeId);
            }
        }

        public delegate void OnSelectionChangeHandler(object sender, string machineName, string displayName, int internalId);
        public event OnSelectionChangeHandler OnSelectionChange = null;

        public delegate void OnDoubleClickHandler(object sender, string machineName, string displayName, int internalId);
        public event OnDoubleClickHandler OnDoubleClick = null;

        private TView tView = null;
        /// <summary>
        /// This is updated by the selection handler and the Select methods; Refresh does not reset
        /// it.
        /// </summary>
        private TreeViewItem _lastSelected = null;
        public TreeViewItem SelectedItem
        {
            get
            {
                return _lastSelected;
            }
        }

        public TreeView()
        {
            tView = new TView(new TreeViewState());
            InheritedContent = new InheritedContentT(DrawInherited);

            tView.OnSelectionChange += TView_OnSelectionChange;
            tView.OnDoubleClick += TView_OnDoubleClick;
        }

        private void TView_OnDoubleClick(object sender, string machineName, string displayName, int internalId)
        {
            if (OnDoubleClick != null)
                OnDoubleClick(this, machineName, displayName, internalId);
        }

        private void TView_OnSelectionChange(object sender, string machineName, string displayName, int internalId)
        {
            _lastSelected = tView.FindById(internalId);
            if (OnSelectionChange != null)
                OnSelectionChange(this, machineName, displayName, internalId);
        }

        /// <summary>
        /// Reloading renumbers the ids, so the selection is cleared and subscribers get empty names
        /// and id -2, a value that no built item or root takes.
        /// </summary>
        public void Refresh()
        {
            tView.Reload();
            tView.SetSelection(new List<int>());
            if (OnSelectionChange != null)
                OnSelectionChange(this, "", "", -2);
        }

        public void CollapseAll()
        {
            tView.CollapseAll();
        }

        public void ExpandAll()
        {
            tView.ExpandAll();
        }

        public void SetExpanded(int internalId, bool expand)
        {
            tView.SetExpanded(internalId, expand);
        }

        public void SetExpanded(string machineName, bool expand)
        {
            // A machine name with no matching item changes nothing.
            TreeViewItem item = tView.FindByMachineName(machineName);
            if (item != null)
                tView.SetExpanded(item.internalTreeId, expand);
        }

        public void SelectByMychineName(string key)
        {
            tView.SelectByMachineName(key);
            // The selected item and the reported item come from separate searches; an unknown key
            // raises no event.
            _lastSelected = tView.FindByMachineName(key);
            if (OnSelectionChange != null && _lastSelected != null)
                OnSelectionChange(this, _lastSelected.MachineName, _lastSelected.DisplayName, _lastSelected.internalTreeId);
        }

        /// <summary>
        /// The id is not checked against the tree; the event is raised only when a model item has
        /// that id.
        /// </summary>
        public void SelectByInternalId(int id)
        {
            tView.SetSelection(new List<int> {id});
            _lastSelected = tView.FindById(id);
            if (OnSelectionChange != null && _lastSelected != null)
                OnSelectionChange(this, _lastSelected.MachineName, _lastSelected.DisplayName, _lastSelected.internalTreeId);
        }

        /// <summary>
        /// The caller's list is stored as is, so later edits to that list show up at the next
        /// rebuild.
        /// </summary>
        public void SetItems(List<TreeViewItem> rootItems)
        {
            tView.itemsRoot = rootItems;
            Refresh();
        }

        /// <summary>
        /// Takes the item out of the root list if it is there and detaches it from any parent; the
        /// view changes only after Refresh.
        /// </summary>
        public void RemoveItem(TreeViewItem item)
        {
            if (tView.itemsRoot.Contains(item))
                tView.itemsRoot.Remove(item);
            item.Parent = null;
        }

        public void Clear()
        {
            tView.itemsRoot.Clear();
        }

        public void AddItem(TreeViewItem item, TreeViewItem parent = null)
        {
            // Setting Parent first attaches the item under its parent in the model. With a parent
            // given, the item is taken out of the root list so it appears only under that parent.
            item.Parent = parent;
            if(parent == null)
                tView.itemsRoot.Add(item);
            else
                tView.itemsRoot.Remove(item);
        }

        private void DrawInherited()
        {
            // The tree is drawn at the panel's local origin, filling the panel's size.
            Rect r = new Rect(0, 0, Size.Width, Size.Height);
            tView.OnGUI(r);
        }
    }
}
