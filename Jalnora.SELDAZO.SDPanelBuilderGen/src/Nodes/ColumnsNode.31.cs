/*
 * Defines a designer node that lays its child column nodes out side by side in one row. GetLayout
 * puts all children, in child order, into a single row and hands that one-row list to
 * SDLayoutHelper, with a control name built from the "ColumnsControl" id. GetRowsCells reports the
 * same single row as the children's InternalName values. Class and ResponsiveSizes live in the
 * node's property bag. When ResponsiveSizes has no stored value, GetDefaultValue supplies an empty
 * value parsed from "[]".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Patterns.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Utils;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.NOCODE, ControlVisibilityType_Enum.PREVIEW_AS_FORM, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Uses InternalName as the caption when it is set; a null or empty name falls back to
        /// base.InternalCaption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseClassType(BaseClassTypesEnum.Control)]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// The key string "ResponsiveSizes" must match the case label in GetDefaultValue, otherwise
        /// the empty default is not supplied.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only "ResponsiveSizes" gets a default here, built by
        /// GenerateResponsiveSizesDefaultValue; every other property name sets value to null and
        /// returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = GenerateResponsiveSizesDefaultValue();
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Returns true for every property name and bag, so this check never hides a property of
        /// this node.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Parses the text "[]" through ResponsiveSizesConverter, so a new, empty ResponsiveSizes
        /// instance is built on every call instead of a shared one being returned.
        /// </summary>
        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The helper expects rows of nodes; here exactly one row holds every child in child
            // order. For example, three Column children become one row of three entries.
            List<List<BaseDesignerNode>> controlColumns = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> row = new List<BaseDesignerNode>();
            row.AddRange(Children);

            controlColumns.Add(row);

            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), controlColumns);
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            string[][] rowArray = new string[1][];
            List<string> columnArray = new List<string>();

            // The foreach casts each child to ColumnNode, so every child must be a ColumnNode or
            // the loop throws InvalidCastException. With no children, the single row ends up as an
            // empty array.
            foreach (ColumnNode column in Children)
            {
                columnArray.Add(column.InternalName);
            }

            // Only row 0 exists, matching the single row built in GetLayout. For example, children
            // named A and B give [["A","B"]].
            int i = 0;
            rowArray[i] = columnArray.ToArray();

            return rowArray;
        }

        #endregion

        #region Public methods

        public override int GetHelpPageId()
        {
            return 19923;
        }

        #endregion
    }
}
