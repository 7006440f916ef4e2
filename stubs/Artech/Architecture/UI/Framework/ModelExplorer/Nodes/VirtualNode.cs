// Stand-in for the host IDE SDK: a tree node with no object behind it (e.g. a preferences node); its children come from ReloadNodes.
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.UI.Framework.Controls;

namespace Artech.Architecture.UI.Framework.ModelExplorer.Nodes
{
    public class VirtualNode : IModelTreeNode
    {
        private List<IModelTreeNode> m_nodes;

        protected VirtualNode() { }

        public VirtualNode(string text, Icon icon, Icon selectedIcon, bool hasChildren)
        {
            Text = text;
            Icon = icon;
            SelectedIcon = selectedIcon;
            HasChildren = hasChildren;
        }

        public string Text { get; protected set; }
        public Icon Icon { get; protected set; }
        public Icon SelectedIcon { get; protected set; }
        public bool HasChildren { get; protected set; }

        /// <summary>The object shown (e.g. in the property grid) when the node is selected.</summary>
        public virtual object Data => null;

        /// <summary>What is saved when the node's changes are saved (null: nothing).</summary>
        public virtual ISaveableNodeData DataToSave => null;

        /// <summary>The context menu of the node: the package and key of the menu; false when it has none.</summary>
        public virtual bool GetContextMenu(out Guid package, out string key)
        {
            package = Guid.Empty;
            key = null;
            return false;
        }

        /// <summary>The child nodes, loaded by ReloadNodes on first use.</summary>
        public IList<IModelTreeNode> Nodes
        {
            get
            {
                if (m_nodes == null)
                {
                    m_nodes = new List<IModelTreeNode>();
                    if (HasChildren)
                        ReloadNodes(m_nodes);
                }
                return m_nodes;
            }
        }

        protected virtual void ReloadNodes(List<IModelTreeNode> nodes) { }
    }
}
