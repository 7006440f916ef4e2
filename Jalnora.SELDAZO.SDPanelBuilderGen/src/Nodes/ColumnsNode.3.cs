/*
 * Describes a design-time "Columns" container node whose settings are read from and written to the
 * node's property bag. When asked for a default, the node supplies one only for ResponsiveSizes,
 * which starts as an empty value. It reports every property as visible. Its layout code lays all
 * children side by side as the cells of a single row inside one table. GetRowsCells gives the same
 * one-row shape, listing only the column children by name.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.SDPanelBuilderGen;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.Types;

	using Artech.Common.Properties;



	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Resolvers;
	[ControlDef("ColumnsControl", ControlType_Enum.Template, ControlVisibilityType_Enum.DesignTimeOnly, "Columns_{InternalName}", false)]
	[NodeDefinition("Columns", false, "Columns", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		#region Overridden methods

		public override string InternalCaption
		{ 
			get 
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// node still shows a caption.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; 
			} 
		}

		/// <summary>
		/// Class type of Columns.
		/// </summary> 
		[BaseClassType(BaseClassTypesEnum.ContainerControl)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Appearance")]
		public ClassType Class 
		{ 
			// Both accessors use the key "Class" in the property bag, so the key must stay in step
			// with the declared property name.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Property ResponsiveSizes
		/// </summary> 
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{ 
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default, built fresh and returned with true; any other
		/// name sets value to null and returns false.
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or bag.
			return true;
		}

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // Converting the text "[]" gives an empty ResponsiveSizes value rather than null.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Gives a single-row layout where each child, in order, is one cell, so three children
			// give one row of three cells.
			List<List<BaseDesignerNode>> layout = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> rowsCells = new List<BaseDesignerNode>();
			rowsCells.AddRange(this.Children);
			layout.Add(rowsCells);

			StringBuilder sb = new StringBuilder();
			// Begin, content and end must be appended in this order, and the table and its content
			// share the name built from "ColumnsControl".
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ColumnsControl"), Class, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.GetTableContentForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), layout, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			sb.Append(SDLayoutHelper.EndTable());
			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Gets the ID of the help page associated with this node.
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			return 19923;
		}

		public string[][] GetRowsCells()
		{
			string[][] rows = new string[1][];
			List<string> rowsCells = new List<string>();
			// Unlike GetLayout, only ColumnNode children are listed; any other child is skipped.
			foreach(ColumnNode col in this.Children.OfType<ColumnNode>())
			{
				rowsCells.Add(col.InternalName);
			}
			// Exactly one row is returned; with no ColumnNode children it is an empty array.
			rows[0] = rowsCells.ToArray();
			
			return rows;
		}
	}
}
