/*
 * Defines a hidden, generic container that lays out its child column nodes side by side as a
 * single table row. Its Class and ResponsiveSizes values are kept in the node's property bag. When
 * ResponsiveSizes has no value, GetDefaultValue supplies one parsed from the text "[]". GetLayout
 * and GetRowsCells both walk Children in order: the first builds layout markup through
 * SDLayoutHelper and the second lists child names. The order of the children therefore sets the
 * column order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, ControlVisibilityType_Enum.Hidden, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		/// <summary>
		/// Shows the internal name when set, otherwise the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		#region Designer properties

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.Panel)]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]

		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}

			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}


		#endregion 
		/// <summary>
		/// Only ResponsiveSizes has a default here; any other name returns false with a null value.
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

		/// <summary>
		/// Every property is reported visible, whatever its name or the bag's contents.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// A new value is built on each call by running the literal "[]" through
		/// ResponsiveSizesConverter.
		/// </summary>
		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// All children go into one row of a one-row table, so each child becomes a cell beside
			// the others; no background padding delegate is passed.
			List<List<BaseDesignerNode>> tableData;
			tableData = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(Children);
			tableData.Add(row);
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), tableData, null as SDLayoutHelper.GetLayoutBackgroundPadding, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}
		/// <summary>
		/// Returns one row holding each child's InternalName in child order. With children named A,
		/// B and C the result is [["A","B","C"]]; with no children it is a single empty row.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] ret;
			List<string> columnsRow;
			ret = new string[1][];
			columnsRow = new List<string>();
			// The foreach casts each child to ColumnNode, so every child must be a ColumnNode for
			// this loop to complete.
			foreach(ColumnNode columnNode in this.Children)
			{
				columnsRow.Add(columnNode.InternalName);
			}
			ret[0] = columnsRow.ToArray();
			return ret;
		}


		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
