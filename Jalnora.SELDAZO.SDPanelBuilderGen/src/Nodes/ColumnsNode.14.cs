using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.SDMultiPurposeControl, ControlVisibilityType_Enum.Code, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		#region Public Methods

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}


		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			// The value is stored in the property bag under the same name; its visibility and
			// default are re-resolved when the parent changes.
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// The stored value defaults to "", and ControlClassDefaultResolver supplies the effective
		/// class.
		/// </summary>
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.SDPanel)]
		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Only ResponsiveSizes has a computed default; any other name returns false with a
				// null value.
				case "ResponsiveSizes":
					value = GenerateResponsiveSizesDefaultValue();
					return true;
				default:
					value = null;
					return false;
			}
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or bag.
			return true;
		}
		#endregion

		#region Private Methods

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
			// A new converter parses "[]" on each call, so each default is its own empty
			// ResponsiveSizes.
			return (ResponsiveSizes)converter.ConvertFrom("[]");
		}
		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The outer list holds exactly one inner list, so every child lands in the same row,
			// in Children order.
			List<List<BaseDesignerNode>> columns = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> allControls = new List<BaseDesignerNode>();
			allControls.AddRange(this.Children);
			columns.Add(allControls);
			// The control name comes from the "ColumnsControl" id in ControlDef, and the scroll
			// height map comes from the root form cast to SDForm.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), columns, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			string[][] rows = new string[1][];
			List<string> cells = new List<string>();
			// The foreach casts each child to ColumnNode, so any other child type throws
			// InvalidCastException. With no children, the result is one empty row.
			foreach (ColumnNode column in this.Children)
			{
				cells.Add(column.InternalName);
			}
			rows[0] = cells.ToArray();
			return rows;
		}

	}
}
