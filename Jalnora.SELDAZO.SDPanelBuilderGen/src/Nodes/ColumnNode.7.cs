/*
 * Represents one column in a panel layout. Its ResponsiveSizes value is kept in the node's
 * property bag, and when unset it takes the default that SDLayoutHelper computes for an attributes
 * section. The node offers commands that fill it with a grid or with attributes taken from a
 * transaction, an SDT or a data provider. Layout and row/cell output are handed to SDLayoutHelper,
 * and GetLayout expects the form's root element to be an SDForm.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Column", ControlType_Enum.NonVisual, ControlVisibilityType_Enum.ToDo, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // An unnamed column falls back to the base caption, so the designer never shows an
                // empty caption.
                if (string.IsNullOrEmpty(InternalName)) { return base.InternalCaption; }
                return InternalName;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Only "ResponsiveSizes" has a computed default, which returns true. Any other name
        /// returns false with a null value, leaving the caller to find the default some other way.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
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
            // Commands are yielded lazily in this order, and each enumeration builds new command
            // instances.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name is derived from the "Column" id, and the grid scroll heights come
            // from the root SDForm's map.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, ((this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
        }

        public string[][] GetRowsCells()
        {
            // The helper's result is cast to a jagged array of rows and cells.
            return (string[][])SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
