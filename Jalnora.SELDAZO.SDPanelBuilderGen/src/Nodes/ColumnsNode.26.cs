/*
 * Defines the designer node that groups column nodes side by side. It has a Class property and a
 * ResponsiveSizes property, and it reports every property as visible. ResponsiveSizes defaults to
 * whatever ResponsiveSizesConverter produces from the text "[]". GetLayout and GetRowsCells both
 * treat all children as one row, in child order, so the layout table and the row/cell map are
 * built from the same list of columns.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BaseGenerators;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Converters;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Model.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false,
		"LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Html, ControlVisibilityType_Enum.PureHtml, "Columns_{InternalName}")]
	public  	class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {

		/// <summary>
		/// Gets the node's caption. This caption is used by the designer elements to show a representative caption for this node.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// This uses the same fallback as ColumnNode: the base caption is shown until an
				// InternalName is set.
				return (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName);
			}
		}

		/// <summary>
		/// Gets or sets the node's Class.
		/// </summary>
		[DefaultValue("")]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Class)]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get
			{
				return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Gets or sets the node's ResponsiveSizes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only ResponsiveSizes gets a default here. Other names report false with a null
			// value. Unlike ColumnNode, the default does not depend on this node's children or
			// position.
			if (propertyName == "ResponsiveSizes")
			{			
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Determines the specified node's property visibility.
		/// </summary>
		/// <returns>
		/// Whether the node's property should be shown or not.
		/// </returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Returns true for every property name and bag, so this check never hides any property
			// of this node.
			return true;
		}

		#region Default Property Values

		ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// The default is obtained by running the converter on the literal "[]" rather than by
			// constructing ResponsiveSizes directly.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}
		#endregion

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The helper expects rows as a list of partitions. Exactly one partition is created
			// here and filled with all the children, so every column lands in the same row. Three
			// children give [[c1, c2, c3]]; no children give a single empty row.
			List<List<BaseDesignerNode>> columnsPartitions = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> columnsInsidePartition;
			columnsInsidePartition = new List<BaseDesignerNode>();
			columnsPartitions.Add(columnsInsidePartition);
			columnsInsidePartition.AddRange(Children);
			// The control name is derived from the "ColumnsControl" id, which matches the id in
			// the ControlDef attribute on this class.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), columnsPartitions, null);
		}

		public string[][] GetRowsCells()
		{
			// The result is a jagged array with exactly one row, mirroring the single partition
			// that GetLayout builds.
			string[][] res = new string[1][];
			List<string> controlId = new List<string>();

			// The foreach casts each child to ColumnNode, so every child must be a ColumnNode or
			// the loop throws InvalidCastException. Each cell is that column's InternalName in
			// child order; an unnamed column adds its null or empty name as is.
			foreach (ColumnNode column in Children)
			{
				controlId.Add(column.InternalName);
			}
			res[0] = controlId.ToArray();
			return res;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
