/*
 * A designer node for a container that lays its children out side by side in one row. It carries a
 * Class property for styling and a ResponsiveSizes property whose default is parsed from the text
 * "[]". GetLayout passes all children to SDLayoutHelper as a single row. GetRowsCells reports one
 * row holding only the internal names of ColumnNode children, so other child types appear in the
 * layout but not in that grid. GetLayout relies on the designer root being an SDForm.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GridHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(global::LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Transient, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{

		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;
			}
		}

		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Responsive)]
		[Category("Appearance")]
		[DefaultValue("")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			// Only "ResponsiveSizes" gets a default. Any other name returns false with a null
			// value.
			if (propertyName == "ResponsiveSizes")
			{
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}

		/// <summary>
		/// Returns true for every property name, so no property of this node is hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// A fresh value is parsed on each call, so nodes never share one default instance.
		/// </summary>
		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// One row holding every child in Children order. For example, children A, B and C
			// produce [[A, B, C]], which is how this container keeps its columns side by side.
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(this.Children);
			rows.Add(row);
			// Unlike the Column node, this passes the rows it built explicitly and uses the
			// "ColumnsControl" id for the control name.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rows, null,
																(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			// The result always has exactly one row. For example, ColumnNode children "A" and "B"
			// plus one other node give [["A", "B"]]. With no columns it gives a single empty row.
			string[][] rows = new string[1][];
			List<string> row = new List<string>();
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				row.Add(column.InternalName);
			}
			rows[0] = row.ToArray();
			return rows;
		}

		public override int GetHelpPageId()
		{
			// A fixed help page number for this node type.
			return 19923;
    }
	}
}
