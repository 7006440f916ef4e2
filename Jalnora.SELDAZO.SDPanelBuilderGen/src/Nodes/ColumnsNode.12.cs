/*
 * Defines a designer node that lays its children out side by side as one table row. GetLayout puts
 * every child into a single row and passes it to SDLayoutHelper, together with the node's
 * responsive sizes and the root form's grid scroll height map. GetRowsCells reports one row that
 * names only the ColumnNode children. Responsive sizes default to the value the converter gives
 * for an empty list, and every property is reported as visible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Common.Helpers.UndoRedo;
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
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

	[ControlDef("ColumnsControl", ControlType_Enum.IsTypeNone, ControlVisibilityType_Enum.IsHidden, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		/// <summary>
		/// When InternalName is null or empty, the caption falls back to the base caption.
		/// </summary>
		public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			set => SetPropertyValue("ResponsiveSizes", value);
		}

		/// <summary>
		/// The default comes from ControlClassDefaultResolver, with an empty-string DefaultValue
		/// and the Grid base class type.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		public ClassType Class
		{
			get => this.GetPropertyValue<ClassType>("Class");
			set => this.SetPropertyValue("Class", value);
		}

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
		/// <summary>
		/// Returns true for every property name, ResponsiveSizes included.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// Parses the literal "[]" through ResponsiveSizesConverter, so each call gives a new
			// value built from an empty list.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			List<List<BaseDesignerNode>> rows;

			// Every child goes into one row, in child order and whatever its node type. For
			// example, three children give one row of three cells.
			rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> columns = new List<BaseDesignerNode>();
			columns.AddRange(this.Children);

			rows.Add(columns);

			return SDLayoutHelper.GetTableForLayoutSizeFromRows(
				ResponsiveSizes,
				s,
				layoutRoot,
				this.GetControlNameFromId("ColumnsControl"),
				rows,
				extraClass: null,
				(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			string[][] rowsCells;

			List<string> cells = new List<string>();

			// Only ColumnNode children are named here, while GetLayout takes all children. For
			// example, children Column A, a grid and Column B give [[A, B]].
			foreach (ColumnNode columnNode in this.Children.OfType<ColumnNode>())
			{
				cells.Add(columnNode.InternalName);
			}

			// Always exactly one row, and it is empty when there are no ColumnNode children.
			rowsCells = new string[1][]
			{
				cells.ToArray()
			};

			return rowsCells;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
