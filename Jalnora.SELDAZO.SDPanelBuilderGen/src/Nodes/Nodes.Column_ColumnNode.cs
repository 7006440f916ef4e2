/*
 * Describes one column in the panel designer. It supplies a default for its ResponsiveSizes
 * property and offers commands that add grids or attribute sets from a transaction, a data
 * provider or an SDT. It also turns itself into layout output. Both the layout and the row/cell
 * queries pass this node itself to SDLayoutHelper, which does the actual work.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Xml;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Column", ControlType_Enum.None, ControlVisibilityType_Enum.Condition, "Column_{InternalName}", false)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Shows the InternalName when one is set. A null or empty name falls back to the base
        /// caption, so an unnamed column still gets a label.
        /// </summary>
        public override string InternalCaption { get { return (string.IsNullOrEmpty((string)InternalName) ? (string)base.InternalCaption : (string)InternalName ); } }

        #region node properties
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion node properties

        /// <summary>
        /// Only ResponsiveSizes has a computed default here, taken from the helper's
        /// attributes-section rule for this node. Any other property name sets value to null and
        /// returns false to signal that no default is provided.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    return false;
            }

            return true;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // This is an iterator, so each enumeration of GetCommands creates fresh command
            // instances. They are created lazily, as the caller walks the sequence, and always in
            // this fixed order.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name comes from the "Column" id. The root element is read as an SDForm
            // to obtain the grid scroll height map, so this expects the form designer's root
            // element to be an SDForm.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public string[][] GetRowsCells()
        {
            // Row and cell names for this column come entirely from SDLayoutHelper, which receives
            // the node itself.
            return SDLayoutHelper.GetRowsCells(this);
        }
        
        public override int  GetHelpPageId()
        {
 	        return 19990;
        }
    }
}
