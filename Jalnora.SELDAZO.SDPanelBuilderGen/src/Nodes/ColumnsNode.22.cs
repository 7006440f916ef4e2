/*
 * Describes a designer node for a columns container whose children are laid out side by side in a
 * single row. Its responsive-sizes property defaults to an empty set parsed from text, and it
 * reports every property as visible. Layout generation puts all children into one row and passes
 * that row to the shared layout helper. The row/cell grid is one row that lists the internal names
 * of the children.
 */
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Structures.Collections;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption { get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        #region public properties

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WebControl)]
        [DefaultValue("")]
        [DefaultResolver(typeof(Jalnora.Elderen.Common.Resolvers.ControlClassDefaultResolver))]
        [Category("Appearance")]
        public ClassType Class
        {
            get => GetPropertyValue<ClassType>("Class");
            set => SetPropertyValue("Class", value);
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            set => SetPropertyValue("ResponsiveSizes", value);
        }

        #endregion

        #region Property Get Default Value & IsVisible

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = GenerateResponsiveSizesDefaultValue();
                return true;
            }
            value = null;
            return false;
        }

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // The default is built by parsing the text "[]" with the responsive-sizes converter,
            // which gives an empty set of sizes.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // No property is hidden for this node, whatever name or property bag is passed.
            return true;
        }

        #endregion

        #region Public methods

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // All children go into one row in their current order; for example, three children
            // give one row of three cells, never several rows.
            List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> row = new List<BaseDesignerNode>();
            row.AddRange(Children);
            rows.Add(row);
            // The control name comes from the "ColumnsControl" id, which matches the ControlDef
            // attribute on this class.
            return Helpers.SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows);
        }

        public string[][] GetRowsCells()
        {
            string[][] cells = new string[1][];
            List<string> lsCells = new List<string>();
            // The loop casts each child to ColumnNode, so every child must be a column node;
            // children named A and B give a single row {"A", "B"}.
            foreach (ColumnNode node in Children)
                lsCells.Add(node.InternalName);
            cells[0] = lsCells.ToArray();
            return cells;
        }

        public override int GetHelpPageId()
        {
            return 19923;
        }
        #endregion
    }
}
