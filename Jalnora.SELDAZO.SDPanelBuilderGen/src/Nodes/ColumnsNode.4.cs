/*
 * Describes a container that lays out all of its children side by side in one row. GetLayout wraps
 * every child in one row and hands it, with ResponsiveSizes, to SDLayoutHelper. GetRowsCells
 * reports the same single row, but only with the names of ColumnNode children. ResponsiveSizes and
 * Class are stored in the node's property bag. ResponsiveSizes defaults to an empty list parsed
 * from "[]", and every property reports itself as visible.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Resources;
    using System.Xml;

    using Artech.Common.Properties;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Resolvers;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using LanviRa.Resources;

    [NodeDefinition(
        "Columns",
        false,
        @"LanviRa.Resources.Icons, Columns",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName"
    )]
    [ControlDef(
        "ColumnsControl",
        ControlType_Enum.SingleControlCSClass,
        ControlVisibilityType_Enum.AlwaysVisible,
        @"Columns_{InternalName}",
        false
    )]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Class is tagged with the HiddenTable base class type and an empty default. Its actual
        /// default comes from ControlClassDefaultResolver.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.HiddenTable)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The default is built fresh by parsing "[]", so a new Columns node starts with no
            // responsive size entries.
            if (propertyName == "ResponsiveSizes")
            {
                value = this.GenerateResponsiveSizesDefaultValue();
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// This returns true for every property name whatever the bag holds, so this node never
        /// hides a property.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // ResponsiveSizesConverter parses the text "[]", which gives an empty ResponsiveSizes
            // value.
            return (ResponsiveSizes)(new ResponsiveSizesConverter()).ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Every child goes into a single row in its current order, whatever its node type. For
            // example, children A and B give the rows [[A, B]].
            List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> row = new List<BaseDesignerNode>();
            row.AddRange(this.Children);
            rows.Add(row);

            // The control name comes from the "ColumnsControl" id, matching the ControlDef. As in
            // ColumnNode, RootElement must be an SDForm, or the as-cast gives null and the call
            // throws.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rows, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            // The result always has exactly one row. For example, ColumnNode children named ColA
            // and ColB give [["ColA", "ColB"]]. With no ColumnNode children, that row is an empty
            // array, not null.
            string[][] retRowsCells = new string[1][];

            List<string> row = new List<string>();
            // OfType skips children that are not ColumnNode, so those still appear in GetLayout
            // but not in these names.
            foreach (ColumnNode child in this.Children.OfType<ColumnNode>())
            {
                row.Add(child.InternalName);
            }
            retRowsCells[0] = row.ToArray();

            return retRowsCells;
        }

        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
