/*
 * A form designer tree view that keeps its own multi-node selection in place of the control's
 * single selection, paints selected nodes itself, and hands the selected nodes' attribute objects
 * to the editor as the current selection. Mouse and keyboard selection both go through
 * OnBeforeSelect, which always cancels the native select after updating SelectedNodes; code that
 * selects a node must go through SetSelectNode to be let through. Keyboard reordering, toolbox
 * drops and node drags become editor commands (AddTreeNode, ChangeNodeIndex, ChangeParent). Drag
 * feedback marks accepting nodes yellow and restores colours on drop or leave.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Services.ToolBox;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    internal class FormDesignerTreeViewControl : TreeView
    {
        /// <summary>
        /// Receives selection updates and runs every command this control issues.
        /// </summary>
        private readonly FormDesignerEditor _formDesignerEditor;
        /// <summary>
        /// Selection owned by this control; the ItemAdded and ItemRemoved handlers recolour nodes,
        /// so adding to or removing from it is what paints or unpaints a node.
        /// </summary>
        private readonly BaseCollection<K2BTreeNode> _selectedNodes;
        /// <summary>
        /// Last node picked with Shift while it was a sibling of the current selection.
        /// </summary>
        protected internal K2BTreeNode _lastNode;
        /// <summary>
        /// Anchor of a Shift range: reset to the clicked node on any selection without Shift, and
        /// set by a Shift selection only while still null.
        /// </summary>
        protected internal K2BTreeNode _firstNode;
        /// <summary>
        /// Node of the most recent selection that passed the Unknown-action check; keyboard
        /// navigation and the Enter menu start from it, and OnKeyDown does nothing while it is
        /// null.
        /// </summary>
        protected internal K2BTreeNode _lastSelectedNode;
        /// <summary>
        /// Lets the next BeforeSelect with TreeViewAction.Unknown through; OnBeforeSelect clears it
        /// as soon as that check passes.
        /// </summary>
        private bool m_forceSelection = false;

        public FormDesignerTreeViewControl(FormDesignerEditor formDesignerEditor)
        {
            this._formDesignerEditor = formDesignerEditor;
            DoubleBuffered = true;
            HideSelection = false;
            ShowLines = false;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();

            this._selectedNodes = new BaseCollection<K2BTreeNode>();
            this._selectedNodes.ItemRemoved += SelectedNodes_ItemRemoved;
            this._selectedNodes.ItemAdded += SelectedNodes_ItemAdded;
            
        }

        /// <summary>
        /// Assigning SelectedNode in code raises BeforeSelect with TreeViewAction.Unknown, which
        /// OnBeforeSelect cancels unless this flag is set first.
        /// </summary>
        internal void SetSelectNode(TreeNode value)
        {
            m_forceSelection = true;
            this.SelectedNode = value;
        }

        internal BaseCollection<K2BTreeNode> SelectedNodes
        {
            get { return this._selectedNodes; }
            // Replaces the contents rather than the collection object, so the colour handlers
            // attached in the constructor stay attached.
            set
            {
                this._selectedNodes.Clear();
                this._selectedNodes.AddRange(value);
            }
        }
        /// <summary>
        /// Selection is drawn only through node colours, because the native selection is always
        /// cancelled.
        /// </summary>
        void SelectedNodes_ItemAdded(object sender, CollectionItemEventArgs<K2BTreeNode> e)
        {
            e.Data.BackColor = SystemColors.Highlight;
            e.Data.ForeColor = SystemColors.HighlightText;
        }

        void SelectedNodes_ItemRemoved(object sender, CollectionItemEventArgs<K2BTreeNode> e)
        {
            e.Data.BackColor = this.BackColor;
            e.Data.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Reapplies the highlight after drag feedback has reset every node to the control's own
        /// colours.
        /// </summary>
        internal void PrintSelectedNodes()
        {
            foreach (K2BTreeNode treeNode in SelectedNodes)
            {
                treeNode.BackColor = SystemColors.Highlight;
                treeNode.ForeColor = SystemColors.HighlightText;
            }
        }

        private IEnumerable<BaseDesignerNodeAttributes> GetSelectedPropertiesObjects()
        {
            return GetSelectedElements().Select(baseDesignerNode => baseDesignerNode.Attributes);
        }

        internal IBaseCollection<BaseDesignerNode> GetSelectedElements()
        {
            return SelectedNodes.ConvertAll<BaseDesignerNode>(seldaZoTreeNode => seldaZoTreeNode.Data);
        }

        /// <summary>
        /// Passes the selected nodes' attribute objects and, as a second list, the part's KBObject
        /// to the editor; called after each selection change made in OnBeforeSelect.
        /// </summary>
        private void SetSelection()
        {

            _formDesignerEditor.SetSelection(GetSelectedPropertiesObjects().ToList(), new ArrayList { _formDesignerEditor.FormDesignerPart.KBObject });
        }

        /// <summary>
        /// Ctrl-click rule: with an empty selection any node may join; otherwise it may not if
        /// already selected or if it is an ancestor or descendant of a selected node. A false
        /// result makes OnBeforeSelect remove the node, which only changes anything when the node
        /// was selected. Example: with A selected, clicking A's child B returns false and B stays
        /// out.
        /// </summary>
        private bool CanAddToSelectedNodes(K2BTreeNode treeNode)
        {
            if (SelectedNodes.Count == 0)
                return true;

            if (SelectedNodes.Contains(treeNode))
                return false;

            foreach (K2BTreeNode selectedNode in SelectedNodes)
            {
                if (IsParent(selectedNode, treeNode) || (IsParent(treeNode, selectedNode)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the selection is empty or the node shares the first selected node's parent;
        /// two top-level nodes both have a null Parent and so count as siblings.
        /// </summary>
        private bool IsSiblingOfSelection(TreeNode treeNode)
        {
            if (SelectedNodes.Count == 0)
                return true;
            return SelectedNodes[0].Parent == treeNode.Parent;
        }

        /// <summary>
        /// Walks up from childNode until it meets parentNode or runs out of parents; a node counts
        /// as its own parent, so CanAddToSelectedNodes also rejects the node itself. Example: for A
        /// &gt; B &gt; C, IsParent(A, C) visits B, then A, and returns true, while IsParent(C, A)
        /// reaches null and returns false.
        /// </summary>
        private bool IsParent(TreeNode parentNode, TreeNode childNode)
        {
            if (parentNode == childNode)
                return true;
            TreeNode node = childNode;
            bool isParent = false;
            while ((!isParent) && (node != null))
            {
                node = node.Parent;
                isParent = (node == parentNode);
            }
            return isParent;
        }

        #region Override Events

        /// <summary>
        /// Every key is marked handled, so the TreeView's own keyboard handling is suppressed and
        /// all navigation goes through SetSelectNode.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled = true;
            if (this.SelectedNodes != null && _lastSelectedNode != null)
            {
                // KeyValue 13 is Enter; the menu opens at the bottom-left corner of the last
                // selected node, converted to screen coordinates.
                if (e.KeyValue == 13)
                {
                    if (SelectedNodes.Count > 0)
                        UIServices.Menu.ShowContextMenu(Package.Guid, "SELDAZOTreeNodeContextMenu", PointToScreen(new Point(_lastSelectedNode.Bounds.Left, _lastSelectedNode.Bounds.Bottom)), _formDesignerEditor);
                }
                else if (e.KeyValue == 40) //down arrow
                {
                    // Shift moves to the next sibling only, Ctrl moves a single selected node one
                    // place down, and no modifier moves to the next visible node, which may enter
                    // children or leave the parent. Modifiers are compared with ==, so Ctrl+Shift
                    // matches neither check and plain navigation runs.
                    bool ctrlKeyPressed = (ModifierKeys == Keys.Control);
                    if (ModifierKeys == Keys.Shift)
                    {
                        if (_lastSelectedNode.NextNode != null)
                            SetSelectNode(_lastSelectedNode.NextNode);
                    }
                    else if (ctrlKeyPressed)
                    {
                        if (_selectedNodes.Count == 1)
                        {

                            // Asks for the current index plus one; Exec runs only when QueryState
                            // returns true and leaves the state Enabled.
                            CommandData commandData = new CommandData(_lastSelectedNode.Data.Index + 1, _lastSelectedNode.Data);
                            CommandStatus commandStatus = new CommandStatus(CommandState.Enabled);
                            if (_formDesignerEditor.QueryState(CommandKeys.ChangeNodeIndex, commandData, ref commandStatus))
                            {
                                if (commandStatus.State == CommandState.Enabled)
                                    _formDesignerEditor.Exec(CommandKeys.ChangeNodeIndex, commandData);
                            }
                        }
                    }
                    else
                        if (_lastSelectedNode != null && _lastSelectedNode.NextVisibleNode != null)
                            SetSelectNode(_lastSelectedNode.NextVisibleNode);

                }
                else if (e.KeyValue == 38) //up arrow
                {
                    bool ctrlKeyPressed = (ModifierKeys == Keys.Control);
                    if (ModifierKeys == Keys.Shift)
                    {
                        if (_lastSelectedNode.PrevNode != null)
                            SetSelectNode(_lastSelectedNode.PrevNode);
                    }
                    else if (ctrlKeyPressed)
                    {
                        if (_selectedNodes.Count == 1)
                        {

                            // Mirror of the Ctrl+Down case with the index lowered by one.
                            CommandData commandData = new CommandData(_lastSelectedNode.Data.Index - 1, _lastSelectedNode.Data);
                            CommandStatus commandStatus = new CommandStatus(CommandState.Enabled);
                            if (_formDesignerEditor.QueryState(CommandKeys.ChangeNodeIndex, commandData, ref commandStatus))
                            {
                                if (commandStatus.State == CommandState.Enabled)
                                    _formDesignerEditor.Exec(CommandKeys.ChangeNodeIndex, commandData);
                            }
                        }
                    }
                    else
                        if (_lastSelectedNode != null && _lastSelectedNode.PrevVisibleNode != null)
                            SetSelectNode(_lastSelectedNode.PrevVisibleNode);
                }
                else if (e.KeyValue == 37) //left arrow
                {
                    bool ctrlKeyPressed = (ModifierKeys == Keys.Control);
                    bool shiftKeyPressed = (ModifierKeys == Keys.Shift);
                    // An expanded node is collapsed along with all its descendants; only an
                    // already collapsed node hands the selection to its parent, and not while
                    // Shift or Ctrl is held.
                    if (_lastSelectedNode.IsExpanded)
                        _lastSelectedNode.Collapse(true);
                    else if ((_lastSelectedNode.Parent != null) && (!shiftKeyPressed) && (!ctrlKeyPressed))
                        SetSelectNode(_lastSelectedNode.Parent);
                }
                else if (e.KeyValue == 39) //right arrow
                {
                    bool ctrlKeyPressed = (ModifierKeys == Keys.Control);
                    bool shiftKeyPressed = (ModifierKeys == Keys.Shift);
                    // A collapsed node is only expanded; pressing again on an expanded node that
                    // has children selects its first child.
                    if (!_lastSelectedNode.IsExpanded)
                        _lastSelectedNode.Expand();
                    else if (_lastSelectedNode.Nodes.Count > 0 && !ctrlKeyPressed && !shiftKeyPressed)
                    {
                        SetSelectNode(_lastSelectedNode.Nodes[0]);
                    }
                }
            }
        }

        /// <summary>
        /// A right-click on an unselected node first makes it the selection, forced through
        /// OnBeforeSelect so any Ctrl or Shift held still applies, then opens the context menu at
        /// the click point. A right-click inside the existing selection keeps it.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if ((e.Button == MouseButtons.Right) && (e.Node != null))
            {
                K2BTreeNode currentNode = e.Node as K2BTreeNode;
                if (!_selectedNodes.Contains(currentNode))
                {
                    this.m_forceSelection = true;
                    currentNode.TreeView.SelectedNode = currentNode;
                }

                UIServices.Menu.ShowContextMenu(Package.Guid, "SELDAZOTreeNodeContextMenu", e.Node.TreeView.PointToScreen(e.Location), _formDesignerEditor);
            }
        }

        /// <summary>
        /// Central selection logic: SelectedNode is cleared and every path ends with e.Cancel set,
        /// so SelectedNodes is the only selection state. Selections with an Unknown action are
        /// dropped unless SetSelectNode forced them.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            SelectedNode = null;
            if ((e.Action == TreeViewAction.Unknown) && (!this.m_forceSelection))
            {
                e.Cancel = true;
                return;
            }
            // The forcing flag covers one selection only.
            this.m_forceSelection = false;

            bool ctrlKeyPressed = (ModifierKeys == Keys.Control);
            bool shiftKeyPressed = (ModifierKeys == Keys.Shift);

            // Recorded before the mode checks, so even a Shift click that ends up selecting
            // nothing becomes the keyboard anchor.
            _lastSelectedNode = e.Node as K2BTreeNode;
            if (shiftKeyPressed)
            {
                if (IsSiblingOfSelection(e.Node))
                {
                    _lastNode = e.Node as K2BTreeNode;
                    if (_firstNode == null)
                        _firstNode = _lastNode;
                }
            }
            else
            {
                _firstNode = e.Node as K2BTreeNode;
            }

            // Ctrl toggles the clicked node in or out of the selection under the
            // CanAddToSelectedNodes rule.
            if (ctrlKeyPressed)
            {
                if (CanAddToSelectedNodes(e.Node as K2BTreeNode))
                    SelectedNodes.Add(e.Node as K2BTreeNode);
                else
                    SelectedNodes.Remove(e.Node as K2BTreeNode);
                SetSelection();

            }
            else if (shiftKeyPressed)
            {
                // Shift selects the run of siblings between the anchor and the clicked node, only
                // when both share a parent or both are top-level; otherwise the selection stays as
                // it was. The ends are swapped so the walk runs forward. Example: anchor at index
                // 4 and click at index 1 become 1..4, and four nodes are enqueued through
                // NextNode.
                Queue queue = new Queue();

                TreeNode firstNode = _firstNode;
                TreeNode lastNode = e.Node;

                if (((firstNode.Parent == null) && (lastNode.Parent == null))
                    ||
                    (firstNode.Parent != null && firstNode.Parent.Nodes.Contains(lastNode))
                    )
                {
                    int startIndex = firstNode.Index;
                    int endIndex = lastNode.Index;

                    if (endIndex < startIndex)
                    {
                        TreeNode tn = firstNode;
                        firstNode = lastNode;
                        lastNode = tn;
                        startIndex = firstNode.Index;
                        endIndex = lastNode.Index;
                    }

                    TreeNode node = firstNode;
                    for (int index = startIndex; index <= endIndex; ++index)
                    {
                        queue.Enqueue(node);
                        node = node.NextNode;
                    }
                    SelectedNodes.Clear();
                    SelectedNodes.AddRange(queue.Cast<K2BTreeNode>());
                    SetSelection();
                }
            }
            else
            {
                SelectedNodes.Clear();
                SelectedNodes.Add(e.Node as K2BTreeNode);
                SetSelection();
            }


            // Cancelling keeps the native TreeView selection empty; the highlight comes only from
            // the colour handlers.
            e.Cancel = true;
        }

        /// <summary>
        /// The drop point arrives in screen coordinates and is converted for HitTest. A toolbox
        /// item adds a node of its type under the target if QueryState enables AddTreeNode. A
        /// dragged node is reparented onto the target when Ctrl is held, or else reordered when it
        /// and the target are distinct siblings.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            Point screenPoint = new Point(drgevent.X, drgevent.Y);
            Point clientPoint = PointToClient(screenPoint);

            K2BTreeNode currentNode = HitTest(clientPoint).Node as K2BTreeNode;

            if (currentNode != null)
            {
                if (drgevent.Data.GetDataPresent(typeof(GxTreeFormDesignerToolboxItem)))
                {
                    GxTreeFormDesignerToolboxItem toolboxItem = (GxTreeFormDesignerToolboxItem)drgevent.Data.GetData(typeof(GxTreeFormDesignerToolboxItem));

                    CommandStatus commandStatus = new CommandStatus(CommandState.Unknown);
                    CommandData commandData = new CommandData(_formDesignerEditor, CommandData.CmdContextType.List, new object[] { toolboxItem.BaseDesignerNodeTypeInfo.Type, currentNode.Data });
                    _formDesignerEditor.QueryState(CommandKeys.AddTreeNode, commandData, ref commandStatus);

                    if (commandStatus.State == CommandState.Enabled)
                        _formDesignerEditor.Exec(CommandKeys.AddTreeNode, commandData);
                }
                else if (drgevent.Data.GetDataPresent(typeof(K2BTreeNode)))
                {
                    K2BTreeNode elementGroup = (K2BTreeNode)drgevent.Data.GetData(typeof(K2BTreeNode));

                    if ((drgevent.KeyState & 8) == 8) // CTRL key
                    {
                        _formDesignerEditor.Exec(CommandKeys.ChangeParent, new CommandData(elementGroup.Data, currentNode.Data));
                    }
                    else
                        if ((currentNode.Parent == elementGroup.Parent) && (currentNode != elementGroup))
                    {
                        // A drop nearer the bottom edge inserts after the target, otherwise before
                        // it; an index past the dragged node is then lowered by one, so it counts
                        // positions without the dragged node. Example: dragging index 1 onto the
                        // lower half of index 3 gives 4, adjusted to 3.
                        int newIndex = currentNode.Index;
                        Rectangle repBox = currentNode.Bounds;
                        if (Math.Abs(repBox.Bottom - clientPoint.Y) < Math.Abs(repBox.Top - clientPoint.Y))
                            newIndex = newIndex + 1;
                        if (newIndex > elementGroup.Index)
                            newIndex--;
                        _formDesignerEditor.Exec(CommandKeys.ChangeNodeIndex, new CommandData(newIndex, elementGroup.Data));
                    }
                }
            }

            // Limpiando coloreado de controles posibles para el drop.
            foreach (K2BTreeNode currentTreeNode in GetAllTreeViewNodes())
            {
                currentTreeNode.BackColor = this.BackColor;
                currentTreeNode.ForeColor = this.ForeColor;
            }

            // Repaints the selection that the loop above wiped.
            PrintSelectedNodes();
        }

        /// <summary>
        /// Marks yellow every node that can take the dragged item as a child: for a toolbox item by
        /// its node type, and for a dragged node by the type the generator manager gives for its
        /// data class, skipping its current parent. Selected nodes can be painted over here until
        /// OnDragLeave or OnDragDrop restores them.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);

            if (drgevent.Data.GetDataPresent(typeof(GxTreeFormDesignerToolboxItem)))
            {
                GxTreeFormDesignerToolboxItem toolboxItem = (GxTreeFormDesignerToolboxItem)drgevent.Data.GetData(typeof(GxTreeFormDesignerToolboxItem));

                foreach (K2BTreeNode currentTreeNode in GetAllTreeViewNodes())
                {
                    if (currentTreeNode.Data.SupportChildType(toolboxItem.BaseDesignerNodeTypeInfo.Type))
                    {
                        currentTreeNode.BackColor = Color.Yellow;
                        currentTreeNode.ForeColor = this.ForeColor;
                    }
                }
            }
            if (drgevent.Data.GetDataPresent(typeof(K2BTreeNode)))
            {
                K2BTreeNode elementGroup = (K2BTreeNode)drgevent.Data.GetData(typeof(K2BTreeNode));

                foreach (K2BTreeNode currentTreeNode in GetAllTreeViewNodes())
                {
                    if (elementGroup.Data.Parent != currentTreeNode.Data && currentTreeNode.Data.SupportChildType(elementGroup.Data.FormDesignerPart.GeneratorManager.GetNodeInfo(elementGroup.Data.GetType()).Type))
                    {
                        currentTreeNode.BackColor = Color.Yellow;
                        currentTreeNode.ForeColor = this.ForeColor;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the yellow marks from OnDragEnter and repaints the selection.
        /// </summary>
        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);

            // Limpiando coloreado de controles posibles para el drop.
            foreach (K2BTreeNode currentElementGroup in GetAllTreeViewNodes())
            {
                currentElementGroup.BackColor = this.BackColor;
                currentElementGroup.ForeColor = this.ForeColor;
            }
            PrintSelectedNodes();
        }

        /// <summary>
        /// Sets the drag effect at each pointer position by the same rules OnDragDrop applies: Copy
        /// for a toolbox item the target accepts, Move for a reparent or reorder that QueryState
        /// enables, None otherwise, including when the pointer is over no node.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            Point screenPoint = new Point(drgevent.X, drgevent.Y);
            Point clientPoint = PointToClient(screenPoint);

            K2BTreeNode currentNode = HitTest(clientPoint).Node as K2BTreeNode;

            if (currentNode != null)
            {
                if (drgevent.Data.GetDataPresent(typeof(GxTreeFormDesignerToolboxItem)))
                {
                    GxTreeFormDesignerToolboxItem toolboxItem = (GxTreeFormDesignerToolboxItem)drgevent.Data.GetData(typeof(GxTreeFormDesignerToolboxItem));

                    if (!currentNode.Data.SupportChildType(toolboxItem.BaseDesignerNodeTypeInfo.Type))
                        drgevent.Effect = DragDropEffects.None;
                    else
                        drgevent.Effect = DragDropEffects.Copy;
                }
                else if (drgevent.Data.GetDataPresent(typeof(K2BTreeNode)))
                {
                    K2BTreeNode elementGroup = (K2BTreeNode)drgevent.Data.GetData(typeof(K2BTreeNode));

                    if ((drgevent.KeyState & 8) == 8) // CTRL key
                    {
                        CommandData commandData = new CommandData(elementGroup.Data, currentNode.Data);

                        CommandStatus commandStatus = new CommandStatus(CommandState.Unknown);
                        _formDesignerEditor.QueryState(CommandKeys.ChangeParent, commandData, ref commandStatus);

                        if (commandStatus.State != CommandState.Enabled)
                            drgevent.Effect = DragDropEffects.None;
                        else
                            drgevent.Effect = DragDropEffects.Move;
                    }
                    else
                        if ((currentNode.Parent == elementGroup.Parent) && (currentNode != elementGroup))
                    {
                        // Same index calculation as in OnDragDrop; both copies must agree so the
                        // cursor matches what the drop does.
                        int newIndex = currentNode.Index;
                        Rectangle repBox = currentNode.Bounds;
                        if (Math.Abs(repBox.Bottom - clientPoint.Y) < Math.Abs(repBox.Top - clientPoint.Y))
                            newIndex = newIndex + 1;
                        if (newIndex > elementGroup.Index)
                            newIndex--;

                        CommandStatus commandStatus = new CommandStatus(CommandState.Unknown);
                        _formDesignerEditor.QueryState(CommandKeys.ChangeNodeIndex, new CommandData(newIndex, elementGroup.Data), ref commandStatus);

                        if (commandStatus.State == CommandState.Enabled)
                            drgevent.Effect = DragDropEffects.Move;
                        else
                            drgevent.Effect = DragDropEffects.None;
                    }
                    else
                        drgevent.Effect = DragDropEffects.None;
                }
                else
                    drgevent.Effect = DragDropEffects.None;
            }
            else
                drgevent.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Starts a drag carrying the node itself as data, which the K2BTreeNode branches of the
        /// drag handlers look for.
        /// </summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);

            if ((e.Item != null) && (e.Item is K2BTreeNode))
            {
                K2BTreeNode txpElementGroup = (K2BTreeNode)e.Item;
                DoDragDrop(txpElementGroup, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Pre-order list of every node, collapsed or not, used to recolour the whole tree.
        /// </summary>
        private IEnumerable<K2BTreeNode> GetAllTreeViewNodes()
        {
            List<K2BTreeNode> result = new List<K2BTreeNode>();
            foreach (K2BTreeNode treeNode in Nodes)
            {
                result.Add(treeNode);
                GetAllChildNodes(treeNode, result);
            }
            return result;
        }

        /// <summary>
        /// Recursive helper appending a node's descendants in pre-order to the shared list.
        /// </summary>
        private void GetAllChildNodes(K2BTreeNode treeNode, List<K2BTreeNode> result)
        {
            foreach (K2BTreeNode currentTreeNode in treeNode.Nodes)
            {
                result.Add(currentTreeNode);
                GetAllChildNodes(currentTreeNode, result);
            }
        }
        #endregion
    }
}
