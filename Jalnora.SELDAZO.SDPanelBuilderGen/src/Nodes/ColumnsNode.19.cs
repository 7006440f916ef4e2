/*
 * Designer node for a Columns control, which lays out its child column nodes side by side. Both
 * layout and row/cell output treat every child as one cell of a single row, so three children give
 * one row of three cells. ResponsiveSizes defaults to an empty list. SDLayoutHelper builds the
 * table, using the grid scroll height map of the form's root SDForm.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml;
	using System.Linq;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Helpers.UDM;
	using Artech.Common.Properties;
	using Artech.UdmFramework;
	using Artech.Udm.Framework;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;

	using LanviRa.Resources;
	using LanviRa.XPathUtils;
	using LanviRa.UIUtils;

	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

	//--------------------------------------------------------

	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.grid, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NoVisible, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		/// <summary>
		/// Uses InternalName as the caption when it has text; a null or empty name falls back to
		/// the base caption.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : this.InternalName; } }
		
		[NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseClassType((BaseClassTypesEnum)5)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { base.SetPropertyValue("Class", value); }
        }
		
		/// <summary>
		/// Visibility and default are re-evaluated when the parent changes; the default comes from
		/// GetDefaultValue below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default here; any other name returns false with a null
		/// value.
		/// </summary>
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
		/// Every property of this node is reported visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			//We pass an empty array as value for the property which is exactly what we want for the default value.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The helper expects a list of rows; here there is always exactly one row holding all
			// children in their order.
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> rowCells = null;

			//For each column (cell)
			rowCells = new List<BaseDesignerNode>();
			rowCells.AddRange(this.Children);
			rows.Add(rowCells);

			// The form's root element must be an SDForm, otherwise the as-cast yields null and
			// this call throws.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes,
				s,
				layoutRoot,
				this.GetControlNameFromId("ColumnsControl"),
				rows,
				null,
				(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()
				);
		}

		/// <summary>
		/// Matches GetLayout's shape: children A and B give [["A","B"]]; with no children the
		/// single row is empty, not null.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] result = null;
			List<string> rowCells;

			{
				//For each column (cell)
				rowCells = new List<string>();

				// The foreach casts each child to ColumnNode, so a child of any other type throws
				// InvalidCastException.
				foreach (ColumnNode cell in this.Children)
				{
					rowCells.Add(cell.InternalName);
				}
				result = new string[1][];
				result[0] = rowCells.ToArray();
			}
			return result;
		}

		public override int GetHelpPageId()
		{
			return ((int)19923);
		}
	}
}
