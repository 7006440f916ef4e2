/*
 * Describes a container that lays out its child columns side by side in a single row. GetLayout
 * puts every child into one row list and lets SDLayoutHelper build the table for the requested
 * layout size. GetRowsCells reports that same single row as the children's internal names. Class
 * and ResponsiveSizes live in the node's property bag, and every property is reported as visible.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Resolvers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.None, ControlVisibilityType_Enum.Condition, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        /// <summary>
        /// Uses the same fallback as a single column: an empty or null InternalName shows the base
        /// caption instead.
        /// </summary>
        public override string InternalCaption { get { return (string.IsNullOrEmpty((string)InternalName) ? (string)base.InternalCaption : (string)InternalName ); } }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.ClientContainerControl)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// ResponsiveSizes is the only property given a default here. Other names set value to null
        /// and return false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = GenerateResponsiveSizesDefaultValue();
                    break;
                default:
                    value = null;
                    return false;
        }
            return true;
        }

        /// <summary>
        /// Returns true for every property name, so the property bag never hides any of this node's
        /// properties.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Builds the default by passing the literal "[]" through ResponsiveSizesConverter instead
        /// of constructing a ResponsiveSizes directly.
        /// </summary>
        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            return (ResponsiveSizes) new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The helper expects a list of rows, each a list of nodes. Wrapping all children in
            // one inner list produces a single row whose cells are the children in their current
            // order; for example, three children give one row of three cells.
            List<List<BaseDesignerNode>> columns = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> columnNodes;

            columnNodes = new List<BaseDesignerNode>();
            columnNodes.AddRange((IEnumerable<BaseDesignerNode>)this.Children);
            columns.Add(columnNodes);

            // The control name comes from the "ColumnsControl" id. Like the column node, this
            // reads the root element as an SDForm to get the grid scroll height map.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), columns, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public string[][] GetRowsCells()
        {
            string[][] rowCells = null;
            List<string> colsCells;

            // Always exactly one row, matching the single row that GetLayout builds.
            rowCells = new string[1][];

            colsCells = new List<string>();
            
            // The foreach casts each child to ColumnNode, so a child of any other type throws
            // InvalidCastException here. With no children, the single row becomes an empty array.
            foreach (ColumnNode column in this.Children)
            {
                colsCells.Add((string)column.InternalName);
            }

            rowCells[0] = colsCells.ToArray();

            return rowCells;
        }
        
        public override int  GetHelpPageId()
        {
 	        return 19923;
        }
    }
}
