/*
 * Represents a container of columns in the panel designer and lays its children out as a
 * single-row table with one cell per child. It exposes a Class appearance property and a
 * ResponsiveSizes property. ResponsiveSizes defaults to the value converted from the literal "[]",
 * and every property is reported visible. GetLayout and GetRowsCells both walk Children in order,
 * so the cell order in the layout matches the names returned by GetRowsCells.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.Hybrid, ControlVisibilityType_Enum.Hybrid, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {

        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        [NodePropertyDefinition, DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.Control)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // "ResponsiveSizes" is the only property with a default here. Every other name yields
            // null and false.
            if (propertyName == "ResponsiveSizes")
            {
                value = GenerateResponsiveSizesDefaultValue();
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Returns true for any property name and bag, so this node never hides a property on its
        /// own.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Builds the default by running the string "[]" through ResponsiveSizesConverter and
        /// casting the result.
        /// </summary>
        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // Responsive Sizes
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Collection of rows
            List<List<BaseDesignerNode>> rowsCollection;
            List<BaseDesignerNode> currentRow;
            rowsCollection = new List<List<BaseDesignerNode>>();
            currentRow = new List<BaseDesignerNode>();

            // Every child goes into the same row in child order. However many columns exist, the
            // table has one row and never wraps.
            currentRow.AddRange(Children);
            
            rowsCollection.Add(currentRow);

            // The control name is derived from the "ColumnsControl" id, matching the ControlDef on
            // this class. The last argument is null.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rowsCollection, null);
        }



        public string[][] GetRowsCells()
        {
            //This is a table with one row and one cell for each column
            string[][] cellsArray = null;

            cellsArray = new string[1][];
            List<string> oListCol;
            oListCol = new List<string>();
            // Each child is cast to ColumnNode, so a child of any other type throws
            // InvalidCastException here.
            foreach (ColumnNode oColumn in Children)
            {
                oListCol.Add(oColumn.InternalName);
            }
            // For example, children named A, B and C give [["A","B","C"]], while no children give
            // a single empty row [[]].
            cellsArray[0] = oListCol.ToArray();

            return cellsArray;

        }

        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
