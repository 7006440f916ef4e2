/*
 * Defines a columns container node that lays out all of its children side by side as one row. Its
 * ResponsiveSizes default is parsed from the text "[]", and every one of its properties is
 * reported visible. GetLayout passes a single row holding every child, in child order, to
 * SDLayoutHelper together with the form's grid scroll height map. GetRowsCells returns the same
 * one-row shape as child internal names, so both views list the columns in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties.Tools;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.ErrorList;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Consts;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Auto, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        /// <summary>
        /// Uses the internal name when one is set; a null or empty name falls back to the base
        /// caption.
        /// </summary>
        public override string InternalCaption { get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        #region Properties
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.SDPanel)]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Both the default and the visibility of this property are re-resolved when the node's
        /// parent changes; visibility is answered by IsVisibleProperty below.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region Default Values

        /// <summary>
        /// Answers only for ResponsiveSizes, returning true with the parsed default; any other
        /// property name returns false and leaves value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = GenerateResponsiveSizesDefaultValue();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion

        #region Visibility
        /// <summary>
        /// Ignores both arguments, so every property, ResponsiveSizes included, is reported
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isVisible = true;
            return isVisible;
        }

        #endregion
        #region Responsive Sizes

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // Parses the text "[]" through ResponsiveSizesConverter and casts the result directly
            // to ResponsiveSizes.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        #endregion

        #region Layout
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Builds a one-row table: every child becomes a cell of row 0 in its current order, so
            // three columns give one row of three cells.
            List<List<BaseDesignerNode>> rowsCells = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> row;

            row = new List<BaseDesignerNode>();
            row.AddRange(this.Children);
            rowsCells.Add(row);

            // The root element must be an SDForm, since the as-cast yields null otherwise and the
            // GetGridScrollHeightMap call then throws NullReferenceException.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rowsCells, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            // Always exactly one row, matching GetLayout; with no children that row is an empty
            // array.
            string[][] rowsCells = new string[1][];
            List<string> row;

            row = new List<string>();

            // The foreach casts each child to ColumnNode, so a child of any other type throws
            // InvalidCastException.
            foreach (ColumnNode child in this.Children)
            {
            	row.Add(child.InternalName);
            }
            
            rowsCells[0] = row.ToArray();

            return rowsCells;
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
