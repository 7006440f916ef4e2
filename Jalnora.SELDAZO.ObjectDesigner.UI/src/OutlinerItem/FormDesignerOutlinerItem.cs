/*
 * A tree of outliner items that mirrors a tree of designer nodes and stays in step with it through
 * the nodes' events. Each item subscribes to its own node. Adds and removals update the item's own
 * child list. Index changes and reparenting update the parent item's list, and reparenting finds
 * the new parent's item by searching down from the editor's selection root. Child lists are kept
 * in the same order as the nodes, so a node's Index is used directly as a list position. Most
 * changes then reload the outliner.
 */
using System;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using LanviRa.Utils.UI.Icons;
using LanviRa.Utils;
using System.Drawing;
using LanviRa.Resources;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.OutlinerItem
{
	internal class FormDesignerOutlinerItem : IOutlinerItem
	{
		/// <summary>
		/// Holds one item per child node, in the same order as the node's children, which the event
		/// handlers rely on when they use indexes.
		/// </summary>
		private readonly BaseCollection<IOutlinerItem> _outlinerItems;
		private readonly BaseDesignerNode _dataNode;
		private readonly FormDesignerEditor _editor;
        /// <summary>
        /// Null for the root item.
        /// </summary>
        private readonly FormDesignerOutlinerItem _parent;


        internal FormDesignerOutlinerItem(BaseDesignerNode baseDesignerNode, FormDesignerEditor editor, FormDesignerOutlinerItem parent)
		{
			_editor = editor;
            _parent = parent;
			_dataNode = baseDesignerNode;
		   
			// Handlers are attached before the children are built. They are detached when the node
			// moves to another parent and a new item replaces this one.
			_dataNode.OnAddNode += DataNode_OnAddNode;
			_dataNode.OnRemoveNode += DataNode_OnRemoveNode;
			_dataNode.OnIndexChange += DataNode_OnIndexChange;
			_dataNode.AfterParentChange += DataNode_AfterParentChange;
			_dataNode.BeforeParentChange += DataNode_BeforeParentChange;
			_outlinerItems = new BaseCollection<IOutlinerItem>();

			// The constructor recurses, so building the root item builds the whole subtree.
			foreach (BaseDesignerNode child in baseDesignerNode.Children)
			{
				_outlinerItems.Add(new FormDesignerOutlinerItem(child, _editor, this));
			}
		}

		internal FormDesignerOutlinerItem Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// This runs on the moved node's own item. The new item is inserted, at the node's new
		/// index, into the list of the new parent's item, found from the outliner's root item.
		/// </summary>
		private void DataNode_AfterParentChange(object sender, OnParentChangeArgs e)
		{
			//Insert new DataNode
			FormDesignerOutlinerItem newParent = ((FormDesignerOutlinerItem)_editor.OutlinerSelectionResolver.SelectionRoot).Find(e.NewParentNode);
            // The new item is built fresh, so it builds its own subtree and attaches new handlers.
            // Detach then unsubscribes this item and all its descendants, so the old items no
            // longer react to the node's events.
            newParent._outlinerItems.Insert(e.Node.Index, new FormDesignerOutlinerItem(e.Node, _editor, newParent));
            Detach();

            e.Node.Attributes.ResetProperty("OnParentChange");
		}

		private void DataNode_BeforeParentChange(object sender, OnParentChangeArgs e)
		{
            // Runs on the moving node's own item and removes it from the old parent item's list,
            // using the node's index in its old parent as the list position.
            this.Parent._outlinerItems.RemoveAt(e.Node.Index);
			UIServices.Outliner.Reload(_editor);
			
		}
		private void DataNode_OnIndexChange(object sender, OnIndexChangeArgs e)
		{
			// Index changes are handled by the moved node's item and applied to its parent's list.
			// NewIndex is used after the removal: with [A,B,C], OldIndex 0 and NewIndex 2, A is
			// removed to give [B,C] and then inserted at 2 to give [B,C,A].
			var child = Parent._outlinerItems[e.OldIndex];
            Parent._outlinerItems.RemoveAt(e.OldIndex);
            Parent._outlinerItems.Insert(e.NewIndex, child);
            //Reload outliner to change the node order
			UIServices.Outliner.Reload(_editor);
		}
		private void DataNode_OnAddNode(object sender, OnAddNodeArgs e)
		{
			// Runs on the parent's item, and the new child item is placed at the index the node
			// was added at.
			_outlinerItems.Insert(e.Index, new FormDesignerOutlinerItem(e.NewNode, _editor, this));
			e.ParentNode.Attributes.ResetProperty("OnAddOrRemoveNode");
            e.NewNode.Attributes.ResetProperty("OnParentChange");
		}

		private void DataNode_OnRemoveNode(object sender, OnRemoveNodeArgs e)
		{
            // A negative index means there is no position to remove, so nothing changes and the
            // outliner is not reloaded.
            if (e.Index < 0)
                return;

            _outlinerItems.RemoveAt(e.Index);
            //Reload outliner to change the node order
            UIServices.Outliner.Reload(_editor);
            e.ParentNode.Attributes.ResetProperty("OnAddOrRemoveNode");
		}

		internal BaseDesignerNode DataNode
		{
			get { return _dataNode; }
		}

		private FormDesignerOutlinerItem Find(BaseDesignerNode node)
		{
			// Depth-first preorder search by reference equality, starting at this item. It returns
			// null when the node is not in this subtree.
			if (_dataNode == node)
				return this;
			foreach (FormDesignerOutlinerItem child in _outlinerItems)
			{
				FormDesignerOutlinerItem found = child.Find(node);
				if (found != null)
					return found;
			}
			return null;
		}

		private void Detach()
		{
			_dataNode.OnAddNode -= DataNode_OnAddNode;
			_dataNode.OnRemoveNode -= DataNode_OnRemoveNode;
			_dataNode.OnIndexChange -= DataNode_OnIndexChange;
			_dataNode.AfterParentChange -= DataNode_AfterParentChange;
			_dataNode.BeforeParentChange -= DataNode_BeforeParentChange;
			// Unsubscribes the whole subtree so that none of its items still react after being
			// replaced.
			foreach (IOutlinerItem child in _outlinerItems)
			{
				((FormDesignerOutlinerItem)child).Detach();
			}
		}

		#region IOutlinerItem Members

		public IOutlinerItem[] Children
		{
			get { return _outlinerItems.ToArray(); }
		}

		public bool HasChildren
		{
			get { return (_outlinerItems != null) && (_outlinerItems.Count > 0); }
		}

		public Image Image
		{
			get {  
				return IconResolver.GetIconImage(_dataNode.ImageName); }
		}
		
		public void OnMouseEnter()
		{
			_editor.OnDocumentOutlinerNodeMouseEnter(this);
		}

		public void OnMouseLeave()
		{
			_editor.OnDocumentOutlinerNodeMouseLeave(this);

		}

		public void OnSelect()
		{
			_editor.OnDocumentOutlinerNodeSelect(this);
		}

		public String Text
		{
			get { return _dataNode.Name; }
		}
		#endregion
	}
}
