/*
 * Describes a column layout node in the panel designer tree. Its ResponsiveSizes property is read
 * from and written to the node's property bag, and its default value comes from SDLayoutHelper
 * through GetDefaultValue. The node builds its layout and its row and cell names by passing itself
 * to SDLayoutHelper. It also offers six commands that add grids or attributes from a transaction,
 * a data provider or an SDT.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Column", ControlType_Enum.Layout, ControlVisibilityType_Enum.Child, "Column_{InternalName}", false)]
    [NodeDefinition("Column",
        false,
        "LanviRa.Resources.Icons, Column",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = Jalnora.SELDAZO.ObjectDesigner.DescriptionType.ControlName,
        CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
        /// <summary>
        /// Uses InternalName as the caption when it is set and falls back to the base caption when
        /// it is null or empty. For example, a node named "Col1" shows "Col1", and an unnamed node
        /// shows the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }

                return InternalName;
            }
        }

        /// <summary>
        /// The value is kept in the property bag under the key "ResponsiveSizes". When no value has
        /// been set, GetDefaultValue below supplies it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Overriden methods
        /// <summary>
        /// Only "ResponsiveSizes" gets a default. Any other name sets value to null and returns
        /// false, which tells the caller that no default was supplied.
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

        /// <summary>
        /// Yields new command instances lazily and in a fixed order, so each enumeration creates
        /// six fresh objects.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// The control name is built from the "Column" id. The root element must be an SDForm;
        /// otherwise the as-cast gives null and the GetGridScrollHeightMap call throws.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
#endregion
    }
}
