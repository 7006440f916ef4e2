/*
 * Describes one column in a panel designer and turns it into layout output. The caption is
 * InternalName, or the base caption when that name is empty. ResponsiveSizes is kept in the node's
 * property bag, gets its default from SDLayoutHelper, and is read back when GetLayout builds the
 * table. The node offers six commands that add grids or attributes from transactions, data
 * providers or SDTs. Building the layout and listing rows and cells are both left to
 * SDLayoutHelper.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.Resources;
    using System.Xml;

    using Artech.Architecture.Common.Services;
    using Artech.Common.Datasources;
    using Artech.Common.Model;
    using Artech.Common.Model.Types;
    using Artech.Common.Properties;
    using Artech.Common.Services;
    using Artech.Genexus.Common.CustomTypes;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Artech.Packages.Patterns;
    using LanviRa.Resources;

    [NodeDefinition(
        "Column",
        false,
        @"LanviRa.Resources.Icons, Column",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName"
    )]
    [ControlDef(
        "Column",
        ControlType_Enum.SingleControlCSClass,
        ControlVisibilityType_Enum.AlwaysVisible,
        @"Column_{InternalName}",
        false
    )]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed
                // column still shows a caption.
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                return base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            // The "ResponsiveSizes" key must match the name checked in GetDefaultValue, or no
            // computed default is supplied.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only ResponsiveSizes gets a computed default here. Any other name returns false with
            // a null value, so this node supplies nothing for it.
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// This is an iterator, so each enumeration creates new command objects. They come in a
        /// fixed order: grid commands (transaction, data provider, SDT), then attribute commands
        /// (transaction, SDT, data provider).
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();

            yield return new CommandAddGridFromDataProvider();

            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();

            yield return new CommandAddAttributesFromSDT();

            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The form's RootElement must be an SDForm. Otherwise the as-cast gives null and
            // reading the scroll height map throws a NullReferenceException.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            // The helper builds the row and cell name grid from this node's own structure.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
