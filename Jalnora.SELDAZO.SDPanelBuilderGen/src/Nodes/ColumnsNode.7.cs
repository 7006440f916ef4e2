/*
 * Groups Column nodes side by side in a panel. Layout generation and the row/cell listing both
 * treat the node's children as a single row. ResponsiveSizes defaults to whatever
 * ResponsiveSizesConverter makes of the literal "[]". Class draws its default from
 * ControlClassDefaultResolver and is limited to panel class types. Every property reports itself
 * visible.
 */
using Jalnora.Common.Controls;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.NonVisual, ControlVisibilityType_Enum.ToDo, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                // An unnamed node falls back to the base caption, so the designer never shows an
                // empty caption.
                if (string.IsNullOrEmpty(InternalName)) { return base.InternalCaption; }
                return InternalName;
            }
        }

        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Panel)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ClassType Class
        {
            get
            {
                return base.GetPropertyValue<ClassType>("Class");
            }
            set
            {
                this.SetPropertyValue("Class", value);
            }

        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Only "ResponsiveSizes" gets a generated default. Other names return false with a
            // null value.
            if (propertyName == "ResponsiveSizes")
            {
                value = this.GenerateResponsiveSizesDefaultValue();
                return true;
            }
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Returns true for every property name and every bag, so no property of this node is
            // ever hidden.
            return true;
        }

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            var myRS = new ResponsiveSizesConverter();
            // A new converter is made on every call and parses this fixed text. The default
            // therefore does not depend on the node's children or parent.
            string defaultResponsiveSizes = "[]";
            return (ResponsiveSizes)myRS.ConvertFrom(defaultResponsiveSizes);
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Every child, of any type, goes into one row. For example, three children give a
            // single row of three cells. This differs from GetRowsCells, which keeps only
            // ColumnNode children.
            var rows = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> row = new List<BaseDesignerNode>();
            row.AddRange(this.Children);
            rows.Add(row);

            return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rows, null, ((this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
        }

        public string[][] GetRowsCells()
        {
            string[][] rows = new string[1][];
            List<string> cells = new List<string>();
            // Only ColumnNode children are listed, and other child types are skipped. For example,
            // columns named A and B give [["A","B"]]. With no columns the result is still one row,
            // but an empty one.
            foreach (ColumnNode node in this.Children.OfType<ColumnNode>())
            {
                cells.Add(node.InternalName);
            }
            rows[0] = cells.ToArray();

            return rows;
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19923;
        }
    }
}
