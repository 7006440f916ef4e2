/*
 * Defines a designer node that groups columns side by side, laying its children out as one
 * horizontal row. It carries a style class and a ResponsiveSizes property that starts as an empty
 * list. It produces layout markup through SDLayoutHelper and a single-row table of column names.
 * GetLayout and GetRowsCells read the same children but filter them differently, as traced below.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.UserControls;
using System.Xml;
using Artech.Common.Helpers.Strings;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomProperties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("ColumnsControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "Columns_{InternalName}", false)]
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// Its default comes from ControlClassDefaultResolver, and the declared default value is
        /// the empty string.
        /// </summary>
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.SDPanelClassType), Category("Appearance"), DefaultValue("")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Both the visibility and the default of this property are tied to the "OnParentChange"
        /// resolver key, while IsVisibleProperty below keeps it shown.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only the exact name "ResponsiveSizes" gets a default, the empty list built below; other
        /// names return null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (string.Equals(propertyName, "ResponsiveSizes"))
            {
                value = GenerateResponsiveSizesDefaultValue();
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Returns true for every property name, so this check hides no property of this node.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Parses the literal "[]" through the converter, giving a new empty size list on each
        /// call.
        /// </summary>
        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            List<List<BaseDesignerNode>> columns;
            List<BaseDesignerNode> columnChildren;

            // Wraps all children, of any node type, into one row, so the helper sees a single row
            // whose cells are the children in order.
            columns = new List<List<BaseDesignerNode>>();

            columnChildren = new List<BaseDesignerNode>();

            columnChildren.AddRange(this.Children);

            columns.Add(columnChildren);

            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes,s,layoutRoot,this.GetControlNameFromId("ColumnsControl"),columns,null,(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }
        /// <summary>
        /// Unlike GetLayout, only ColumnNode children count, keyed by InternalName. With children
        /// Column A, Column B and a non-column node X, this returns [["A","B"]], while GetLayout
        /// passes one row of A, B and X. With no column children, the single row is an empty array.
        /// </summary>
        public string[][] GetRowsCells()
        {
            string[][] rows = new string[1][];
            List<string> cells = new List<string>();

            foreach (ColumnNode column in Children.OfType<ColumnNode>())
            {
                cells.Add(column.InternalName);
            }

            rows[0] = cells.ToArray();
            return rows;
        }

        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
