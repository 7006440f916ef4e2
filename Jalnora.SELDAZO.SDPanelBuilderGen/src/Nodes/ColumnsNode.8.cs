/*
 * Defines the "Columns" layout container, which lays out its child nodes side by side in one row.
 * Its Class and ResponsiveSizes properties live in the node's property bag. ResponsiveSizes
 * defaults to the value the ResponsiveSizesConverter builds from "[]". GetLayout puts every child
 * into a single row for SDLayoutHelper. GetRowsCells reports only the ColumnNode children's names
 * as that row.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{ 
			get 
			{
				// Uses the control name when set; an empty or null InternalName falls back to the
				// base caption.
				if (!string.IsNullOrEmpty(this.InternalName))
				{ 
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

        /// <summary>
        /// Stored under "Class"; its default comes from ControlClassDefaultResolver, and it appears
        /// under the Appearance category.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.PlaceholderPure)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValueAttribute("")]
		public ClassType Class
		{
			get { return this.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Both its default and its visibility are resolved with the "OnParentChange" key.
		/// </summary>
		[NodePropertyDefinition()] 
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{ 
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } 
			set { this.SetPropertyValue("ResponsiveSizes", value); } 
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Any property name other than "ResponsiveSizes" sets value to null and returns false,
			// so no default is supplied for it.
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
			// Returns true whatever the name, so this node hides none of its properties.
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
            // Parses the literal "[]" through the converter, producing a new value on every call.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

    #region Implement ISDLayoutGenerator

        public String GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // Wraps all children, of any node type, in one row, so three children A, B and C give
            // rows = [[A, B, C]].
            List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();

            List<BaseDesignerNode> row = new List<BaseDesignerNode>();
            row.AddRange(Children);
            rows.Add(row);

            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public  string[][] GetRowsCells()
        {
            string[][] cells;
            List<string> children = new List<string>();
            // Only ColumnNode children count, in child order; children Col1, another node, Col2
            // give [["Col1", "Col2"]], which can differ from the row GetLayout builds.
            foreach (ColumnNode column in Children.OfType<ColumnNode>())
            {
                children.Add(column.InternalName);
            }

            // Always returns exactly one row, which is empty when there are no ColumnNode
            // children.
            cells = new string[1][];
            cells[0] = children.ToArray();

            return cells;
        }

    #endregion

        public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19923;
		}
	}
}
