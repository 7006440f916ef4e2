/*
 * Represents a container that lays its ColumnNode children side by side in one row. GetLayout
 * wraps all children into a single row and passes it, with ResponsiveSizes, to SDLayoutHelper.
 * GetRowsCells returns one row whose cells are the children's internal names. ResponsiveSizes
 * defaults to the value parsed from "[]" and is reported visible for every property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.ReadWrite, "Columns_{InternalName}")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		#region Common

		public override string InternalCaption
		{
			get
			{ 
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Restricted to control classes by BaseClassTypeAttribute. It declares an empty-string
		/// default, and ControlClassDefaultResolver resolves the actual default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Control)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Both the default value and the visibility are resolved under the "OnParentChange" key.
		/// The default itself comes from GetDefaultValue below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Implementation of INodeGetDefaultValue

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = GenerateResponsiveSizesDefaultValue();
					return true;
			}

			value = null;
			return false;
		}

		#endregion

		#region Implementation of INodeIsVisibleProperty

		/// <summary>
		/// Returns true for any property name, so this node hides none of its properties.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#endregion

		#region Private Methods

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// Parses the literal "[]" through ResponsiveSizesConverter. The cast requires that the
			// converter return a ResponsiveSizes.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		#endregion

		#region ISDLayoutGenerator interface implementation

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// All children share one row, so three children give rows = [[c1, c2, c3]], a single
			// horizontal band.
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(Children);
			rows.Add(row);
			// The control name is derived from "ColumnsControl", the id declared in ControlDef.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows);
		}

		#endregion
		
		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// There is always exactly one row. With no children, that row is an empty array.
			string[][] rowsCells = new string[1][];
			List<string> cells = new List<string>();
			foreach (BaseDesignerNode child in Children)
			{
				// This direct cast requires every child to be a ColumnNode; any other child type
				// throws InvalidCastException.
				ColumnNode column = (ColumnNode)child;
				cells.Add(column.InternalName);
			}
			rowsCells[0] = cells.ToArray();
			return rowsCells;
		}

		#endregion

		#region Overrides of BaseDesignerNode

		public override int GetHelpPageId()
		{
            return 19923;
        }
		
		#endregion
	}
}
