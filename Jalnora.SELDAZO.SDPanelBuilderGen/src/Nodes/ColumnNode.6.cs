/*
 * Defines the designer node for a single column section of a panel layout. The node shows its
 * internal name as its caption when one is set. It computes the default for its ResponsiveSizes
 * property on request. It offers a fixed set of commands for filling the column. It hands both
 * layout generation and row/cell naming to SDLayoutHelper, passing itself and the form's grid
 * scroll height map.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Column",
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Section,
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.FromParamsOrDefault,
        "Column_{InternalName}")]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed
                // column still shows a label.
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        public bool GetDefaultValue(string propertyName, Common.Properties.IPropertyBag properties, out object value)
        {
            // Only ResponsiveSizes has a computed default, taken from the helper for attribute
            // sections and evaluated against this column; any other name returns false with a null
            // value, meaning no default is supplied here.
            if(propertyName == "ResponsiveSizes")
            {
                value = Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The commands are yielded lazily in this order: grids from a transaction, data
            // provider or SDT, then attributes from a transaction, SDT or data provider.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The table depends on the current ResponsiveSizes and the requested layout size, and
            // the control name is derived from the "Column" id. The root element must be an
            // SDForm, because a null result from the as-cast would fail on the scroll height map
            // call.
            return Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return Helpers.SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }

    }
}
