/*
 * Represents one column in the panel designer. Its caption is its internal name, or the base
 * caption when that name is empty. Its ResponsiveSizes default comes from SDLayoutHelper's
 * attributes-section rule. It offers commands to add grids or attributes from a transaction, an
 * SDT or a data provider. Layout and row/cell queries are handed to SDLayoutHelper, with the node
 * itself passed in.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Column", ControlType_Enum.Hybrid, ControlVisibilityType_Enum.Hybrid, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue,
    IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Supplies a default only for "ResponsiveSizes", computed from this node's current state.
        /// Any other property name yields null and false, meaning this node offers no default for
        /// it.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            value = null;
            return false;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        { 

            // Yielded lazily in a fixed order: the three grid commands first, then the three
            // attribute commands, each group going transaction, SDT, data provider.
            yield return new CommandAddGridFromTransaction(); //1
            yield return new CommandAddGridFromSDT(); //2
            yield return new CommandAddGridFromDataProvider(); //3

            yield return new CommandAddAttributesFromTransaction(); //4
            yield return new CommandAddAttributesFromSDT(); //5
            yield return new CommandAddAttributesFromDataProvider(); //6

        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name comes from the "Column" control id. The trailing argument is passed
            // as null.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this,
                GetControlNameFromId("Column"), null);
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
