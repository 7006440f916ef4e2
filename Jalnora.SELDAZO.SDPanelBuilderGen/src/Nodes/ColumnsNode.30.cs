/*
 * Models a container of columns as a designer node. It gives a class property, a responsive-sizes
 * property and a caption that falls back like a column's. Layout treats every child as one cell of
 * a single row. GetRowsCells reads the children as ColumnNode and returns their internal names as
 * that same single row. The ResponsiveSizes default is built fresh from the text "[]". Every
 * property is reported as visible.
 */
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Framework.Properties;
using Artech.Genexus.Common.Resolvers;
using System.Drawing.Design;
using Artech.Common.Framework.Properties.Editors;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Errors;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.AlwaysHidden, "Columns_{InternalName}")]

	public class ColumnsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
		, Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue
				, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
	{

		public override string InternalCaption
		{
			get
			{
				// If InternalName is null or empty, the base caption is used instead.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}


                /// <summary>
                /// The default is an empty string, and ControlClassDefaultResolver resolves it. The
                /// property is grouped under the Appearance category.
                /// </summary>
                [NodePropertyDefinition()]
				[BaseClassType(BaseClassTypesEnum.SDPanel)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

        /// <summary>
        /// Both the default-value resolver and the visibility resolver are keyed to
        /// "OnParentChange".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only this property name is handled. For any other name the method returns false and
            // sets value to null.
            if (propertyName == "ResponsiveSizes")
            {
                value = GenerateResponsiveSizesDefaultValue();
                return true;
            }
            value = null;
            return false;
        }
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The result is true for every property name, whatever the bag holds.
            return true;
        }

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // A new value is parsed on each call, so nodes never share one ResponsiveSizes
            // instance.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // All children go into one row, in child order. For example, three children become one
            // row of three cells. No children gives one empty row.
            List<List<BaseDesignerNode>> rowsCells = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> cells = new List<BaseDesignerNode>();
            cells.AddRange(Children);
            rowsCells.Add(cells);
            // The rows-based helper is used here, not the per-node helper that ColumnNode uses.
            // The control name comes from the "ColumnsControl" id.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rowsCells, null);
        }

        public string[][] GetRowsCells()
        {
            string[][] rowsCells = new string[1][];
            List<string> cells = new List<string>();
            // The loop casts each child to ColumnNode. A child of any other type throws
            // InvalidCastException.
            foreach (ColumnNode column in Children)
            {
                cells.Add(column.InternalName);
            }
            // Columns named A and B give [["A","B"]], which matches the single row that GetLayout
            // builds.
            rowsCells[0] = cells.ToArray();
            return rowsCells;
        }

        public override int GetHelpPageId()
		{
			// A fixed help page id, different from the one ColumnNode returns.
			return 19923;
		}
	}
}
