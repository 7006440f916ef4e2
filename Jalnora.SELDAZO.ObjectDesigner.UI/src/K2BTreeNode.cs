/*
 * Wraps each designer node in a Windows Forms tree item whose caption, icon and warning state
 * follow the node. The item listens to the node's property changes when its node definition names
 * caption or image properties, and it refreshes text, icon and validity on each change. LoadNode
 * builds a whole subtree recursively. The move and remove methods change the designer model first
 * and then mirror that change in the tree. The help methods use the node's help page id.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UI
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using UDM;
    using System.Diagnostics;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Artech.Common.Properties;

    /// <summary>
    /// Tree node that represents a BaseDesignerNode
    /// </summary>
    internal class K2BTreeNode : TreeNode
    {
        private readonly BaseDesignerNode _Node;

        /// <summary>
        /// Creates a Node.
        /// </summary>
        /// <param name="node">node</param>
        public K2BTreeNode(BaseDesignerNode node, FormDesignerTreeView formDesignerTreeView)
            : base(node.InternalCaption, formDesignerTreeView.TreeView.ImageList.Images.IndexOfKey(node.ImageName), formDesignerTreeView.TreeView.ImageList.Images.IndexOfKey(node.ImageName))
        {
            _Node = node;
            if (!string.IsNullOrEmpty(_Node.FormDesignerPart.GeneratorManager.GetNodeInfo(Data.GetType()).NodeDefinitionAttribute.CaptionProperties) ||
                !string.IsNullOrEmpty(_Node.FormDesignerPart.GeneratorManager.GetNodeInfo(Data.GetType()).NodeDefinitionAttribute.ImageProperties))
            {
                Data.Attributes.PropertyValueChanged += Attributes_PropertyValueChanged;
            }

            if (_Node is IValidateNode && !(_Node as IValidateNode).IsValid())
            {
                this.StateImageKey = FormDesignerTreeView.WARNING_ICON;
            }
            else
            {
                this.StateImageKey = string.Empty;
            }
        }

        /// <summary>
        /// Runs on every property change of the node. Caption and image are updated only when the
        /// changed property is one the node definition declares for them and the shown value
        /// differs. Validity is rechecked on every change, whichever property changed.
        /// </summary>
        private void Attributes_PropertyValueChanged(object sender, PropertyValueChangedArgs e)
        {
            if (Data.FormDesignerPart.GeneratorManager.GetNodeInfo(Data.GetType()).NodeDefinitionAttribute.IsCaptionProperty(e.Name) &&
                this.Text != Data.InternalCaption)
            {
                this.Text = Data.InternalCaption;
            }

            if (Data.FormDesignerPart.GeneratorManager.GetNodeInfo(Data.GetType()).NodeDefinitionAttribute.IsImageProperty(e.Name))
            {
                var imageIndex = TreeView.ImageList.Images.IndexOfKey(Data.ImageName);
                if (this.ImageIndex != imageIndex)
                {
                    this.SelectedImageIndex = TreeView.ImageList.Images.IndexOfKey(Data.ImageName);
                    this.ImageIndex = TreeView.ImageList.Images.IndexOfKey(Data.ImageName);
                }
            }

            if (_Node is IValidateNode && !(_Node as IValidateNode).IsValid())
            {
                StateImageKey = FormDesignerTreeView.WARNING_ICON;

            }
            else
            {
                if (StateImageKey != string.Empty) StateImageKey = string.Empty;
            }
        }


        public static K2BTreeNode LoadNode(BaseDesignerNode baseDesignerNode, FormDesignerTreeView formDesignerTreeView)
        {
            K2BTreeNode node = new K2BTreeNode(baseDesignerNode, formDesignerTreeView);

            foreach (BaseDesignerNode subNode in baseDesignerNode.Children)
            {
                node.Nodes.Add(LoadNode(subNode, formDesignerTreeView));
            }
            return node;

        }

		/// <summary>
		/// Gets the data for this K2BTreeNode.
		/// </summary>
		public BaseDesignerNode Data => _Node;

		/// <summary>
		/// Gets de parent if it is a K2BTreeNode
		/// </summary>
		public K2BTreeNode K2BParent
        {
            get { return this.Parent as K2BTreeNode; }
        }

        internal void RemoveChild(K2BTreeNode child)
        {
            Data.RemoveChild(child.Data);
            this.Nodes.Remove(child);

        }

        /// <summary>
        /// Does nothing for a root item or when the item is already at the index. The parent is
        /// read before Remove because a removed item no longer has a parent.
        /// </summary>
        internal void MoveToIndex(int index)
        {
            if ((Parent != null) && (Index != index))
            {
                Data.MoveToIndex(index);
                K2BTreeNode nodeParent = K2BParent;
                Parent.Nodes.Remove(this);
                nodeParent.Nodes.Insert(index, this);
            }
        }

        internal void MoveToParent(K2BTreeNode parentNode)
        {
            // The designer model decides the new position and returns it, so the tree item is
            // inserted where the model placed the child.
            int index = Data.MoveToParent(parentNode.Data);
            Parent.Nodes.Remove(this);
            parentNode.Nodes.Insert(index, this);
        }

        /// <summary>
        /// Builds the help address by putting the page id in the query string.
        /// </summary>
        private string GetHelpPage(int PageId)
        {
            return $"http://wiki.example/docs/servlet/hwikibypageid?{PageId}";
        }

        public void OpenHelpPageIfAvailable()
        {
            if (!HasHelpPage())
                throw new System.Exception(Messages.NoHelpAvailableForThisNode);

            int HelpPageId = Data.GetHelpPageId();
            Process.Start(GetHelpPage(HelpPageId));
        }

        public bool HasHelpPage()
        {
            // A help page id of -1 means the node has no help page.
            return (Data.GetHelpPageId() != -1);
        }
    }



}
