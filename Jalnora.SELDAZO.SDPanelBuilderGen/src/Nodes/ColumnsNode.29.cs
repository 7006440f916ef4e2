/*
 * Describes a Columns container whose children are laid out side by side as one row. GetLayout
 * passes all child nodes to SDLayoutHelper as a single row, and GetRowsCells returns the same row
 * as the children's internal names. It also exposes a style Class property with an empty default.
 * Every property is reported visible, and ResponsiveSizes defaults to the converter's result for
 * "[]".
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.IAR;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	[ControlDef("ColumnsControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Container, "Columns_{InternalName}", false)]
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{
			get {
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		} 

		[BaseClassType(BaseClassTypesEnum.Web)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(nameof(Class)); }
			set { SetPropertyValue(nameof(Class), value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					// Only ResponsiveSizes gets a default, built by the converter; all other
					// property names give null and return false.
					value = this.GenerateResponsiveSizesDefaultValue();
					break;
				default:
					value = null;
					return false;
			}
			return true;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible, whatever its name or the bag's contents.
			return true;
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue() {
			// The string "[]" goes through ResponsiveSizesConverter, so the default is whatever
			// that converter builds from it, cast to ResponsiveSizes.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// All children go into one row in their current order; for example, children A, B and
			// C give rows [[A, B, C]], and no children give one empty row.
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(Children);
			rows.Add(row);
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows, null);
		}

		public string[][] GetRowsCells()
		{
			string[][] rows = new string[1][];
			List<string> row = new List<string>();
			// The foreach casts each child to ColumnNode, so a child of any other type throws
			// InvalidCastException. Names keep child order, so columns named A, B and C give
			// [["A", "B", "C"]].
			foreach (ColumnNode n in Children)
			{
				row.Add(n.InternalName);
			}
			rows[0] = row.ToArray();
			return rows;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
