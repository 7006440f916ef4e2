/*
 * A toolbox entry for one designer node type. It takes its name and icon from that type's node
 * definition attribute and offers itself as drag data.
 */
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils.UI.Icons;
using System.Drawing;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Services.ToolBox
{

    public class GxTreeFormDesignerToolboxItem : IToolboxItem
    {
        public BaseDesignerNodeTypeInfo BaseDesignerNodeTypeInfo { get; }

        public GxTreeFormDesignerToolboxItem(BaseDesignerNodeTypeInfo nodeTypeInfo)
        {
            BaseDesignerNodeTypeInfo = nodeTypeInfo;
        }

        #region IDragDrop Members

        public object DragDataObject
        {
            get
            {
                // Each read creates a new DataObject that wraps this item, so a drop target
                // receives the item and through it the node type information.
                return new DataObject(this);
            }
        }

        #endregion

        #region IToolboxItem Members

        public Icon Image
        {
            get
            {   Icon myIcon = IconResolver.GetIcon(this.BaseDesignerNodeTypeInfo.NodeDefinitionAttribute.IconName);                
                return myIcon;                
            }
        }

        public string Name
        {
            get
            {
                return BaseDesignerNodeTypeInfo.NodeDefinitionAttribute.Name;
            }
        }

        public ToolBoxAction Select()
        {
            // Selecting the item always returns Restore.
            return ToolBoxAction.Restore;
        }
        #endregion
    }
}
