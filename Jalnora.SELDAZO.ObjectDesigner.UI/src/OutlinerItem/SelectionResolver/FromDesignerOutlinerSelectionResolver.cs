using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.OutlinerItem.SelectionResolver
{
    internal class FromDesignerOutlinerSelectionResolver : IOutlinerSelectionResolver
    {
        private readonly FormDesignerEditor _formDesignerEditor;
        private readonly FormDesignerOutlinerItem _rootItem;

        public FromDesignerOutlinerSelectionResolver(FormDesignerEditor formDesignerEditor)
        {
            // Building the root item here builds the entire item tree for the editor's root
            // element and attaches its event handlers.
            _formDesignerEditor = formDesignerEditor;
            _rootItem = new FormDesignerOutlinerItem(_formDesignerEditor.FormDesignerPart.RootElement, _formDesignerEditor, null);
        }

        #region IOutlinerSelectionResolver Members

        /// <summary>
        /// An item is selected when any of the editor's selected objects is its node's Attributes
        /// object, compared by reference. Items of any other type are never selected.
        /// </summary>
        public bool IsSelected(IOutlinerItem item)
        {
            if (item is FormDesignerOutlinerItem)
            {
                foreach (Object selected in _formDesignerEditor.SelectedObjects)
                {
                    if (selected == ((FormDesignerOutlinerItem)item).DataNode.Attributes)
                        return true;
                }
            }
            return false;
        }

        public bool ItemInSelectionPath(int nDeep, IOutlinerItem item)
        {
            //Return true if the item is on "Selected element path"
            if ((item == null) || (!(item is FormDesignerOutlinerItem)))
                return false;

            // Depth 0 matches every designer item.
            if (nDeep == 0)
                return true;

            BaseDesignerNodeAttributes selectedNode = _formDesignerEditor.SelectedObject as BaseDesignerNodeAttributes;
            if (selectedNode != null)
            {
                // Builds the path from the selected node up to the root, then reverses it so that
                // index 0 is the root.
                List<BaseDesignerNode> pathNode = new List<BaseDesignerNode>();
                BaseDesignerNode actualNode = selectedNode.Node;
                while (actualNode != null)
                {
                    pathNode.Add(actualNode);
                    actualNode = actualNode.Parent;
                }

                pathNode.Reverse();
                // Only the first nDeep+1 path entries are checked, and never more than the path
                // holds. With the path [Root, Form, Group, Field] and nDeep 2, indexes 0 to 2 are
                // checked, so Root, Form and Group match but Field does not. When the selected
                // object is not a node's attributes, nothing matches.
                for (int i = 0; i <= Math.Min(pathNode.Count - 1, nDeep); i++)
                {
                    if (pathNode[i] == ((FormDesignerOutlinerItem)item).DataNode)
                        return true;
                }
            }
            return false;
        }

        public int SelectionCount
        {
            get { return _formDesignerEditor.SelectedObjects.Count; }
        }

        public IOutlinerItem SelectionRoot
        {
            // FormDesignerOutlinerItem casts this back to its own type to search for a reparented
            // node's new parent.
            get { return _rootItem; }
        }
        #endregion
    }
}
