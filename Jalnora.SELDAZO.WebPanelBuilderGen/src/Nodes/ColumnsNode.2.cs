/*
 * Models a designer node that places its ColumnNode children side by side in a single table row
 * and renders that layout as web form markup. Its settings live in the node's attribute bag.
 * ContentDistribution does two jobs: it picks the layout GetAbstractWebForm builds (responsive
 * percentages or flex flow), and it picks the Theme default in GetDefaultValue. GetWebForm instead
 * emits a plain table using CellSpacing and CellPadding, which the designer hides when the root
 * web form's generator is WebComponent. GetRowsCells reports the children's internal names as one
 * row.
 */
#region Imported types

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Messages = LanviRa.Resources.Messages;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region NodeDefinition

	[NodeDefinition("Columns", false, "Columns", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

	#endregion NodeDefinition

	#region ControlDef

	[ControlDef("MainColumnsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AsAttribute, "{InternalName}", true, new string[] { "{InternalName}_MainColumnsTable" })]

	#endregion ControlDef

	#region IconDef

	[IconDef("Columns")]

	#endregion IconDef

	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		
		// Stored through its property definition in Attributes; GetAbstractWebForm uses it to
		// choose the layout, and GetDefaultValue uses it to choose the default Theme class.
		public ColumnsContentDistribution ContentDistribution
		{
			get
			{
				return PropertyDefinitions.ColumnsContentDistributionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.ColumnsContentDistributionProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		// Only the percentages layout reads this, passing it to BeginResponsiveTable; the flow
		// layout ignores it.
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return PropertyDefinitions.ColumnsResponsiveSizesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.ColumnsResponsiveSizesProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		#region 'Theme' property

		// GetDefaultValue supplies the default for "Theme": "Table" under PercentagesDistribution
		// and "K2BT_HorizontalFlowContainer" under any other distribution.
		[BaseDesignerNodeDefaultValueResolver(nameof(ResponsiveSizes))]
		[NodePropertyDefinition(), Category("Appearance"), Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		public ClassType Theme
		{
			get
			{
				return GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		#endregion 'Theme' property

		#region 'CellPadding' property
		// Shown in the designer only when IsVisibleProperty allows it, that is, when the root web
		// form is not generated as a WebComponent.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true), Category("Appearance")]
		[global::System.ComponentModel.DefaultValue(1)]
		public int CellPadding
		{
			get
			{
				return base.GetPropertyValue<int>("CellPadding");
			}
			set
			{
				this.SetPropertyValue("CellPadding", value);
			}
		}
		#endregion 'CellPadding' property

		#region 'CellSpacing' property
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true), Category("Appearance")]
		[global::System.ComponentModel.DefaultValue(2)]
		public int CellSpacing
		{
			get
			{
				return base.GetPropertyValue<int>("CellSpacing");
			}
			set
			{
				this.SetPropertyValue("CellSpacing", value);
			}
		}
		#endregion 'CellSpacing' property

		/// <summary>
		///             Returns whether a property is visible or not
		///             </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only these two names have a resolver here, and any other name throws below. A
			// visible resolver added to another property needs its own branch here.
			if (propertyName == "CellPadding" || propertyName == "CellSpacing")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebComponent;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Gets a property default value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starting at null makes the method return false for every property except Theme.
			value = null;

			// For example, with FlowDistribution the value becomes "K2BT_HorizontalFlowContainer"
			// and the method returns true.
			if (propertyName == "Theme")
				value = this.ContentDistribution == ColumnsContentDistribution.PercentagesDistribution ? "Table" : "K2BT_HorizontalFlowContainer";
			return value != null;
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty internal name falls back to the base caption.
				if (!string.IsNullOrEmpty(this.InternalName))
				{
					return InternalName;
				}

				return base.InternalCaption;
			}
		}

		public override string ImageName
		{
			get
			{
				return "Columns";
			}
		}

		// Always returns exactly one row with one cell per ColumnNode child, in child order,
		// holding that child's internal name. Other child types are skipped, and with no columns
		// the row is an empty array rather than null.
		public string[][] GetRowsCells()
		{
			string[][] cells = new string[1][];
			List<string> column = new List<string>();

			using (IEnumerator<ColumnNode> iter = Children.OfType<ColumnNode>().GetEnumerator())
			{
				while (iter.MoveNext())
				{
					ColumnNode columnNode = iter.Current;
					column.Add(columnNode.InternalName);
				}
			}

			cells[0] = column.ToArray();

			return cells; 
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme yields an empty class string. Spacing is passed before padding.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, CellSpacing, CellPadding));
			sb.Append("<TR>");
			// The row contents come from WebFormHelper, written between the row tags appended
			// around it.
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
			sb.Append("</TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return sb.ToString();
		}

		// Any distribution other than the two handled values throws rather than producing markup.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			ColumnsContentDistribution contentDistribution = this.ContentDistribution;
			if (contentDistribution == ColumnsContentDistribution.PercentagesDistribution)
			{
				return this.GetWebFormForColumnsPercentagesDistribution(webFormPart);
			}
			else if (contentDistribution == ColumnsContentDistribution.FlowDistribution)
			{
				return this.GetWebFormForFlowDistribution(webFormPart);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format("Cannot get web form for content distribution {0}", this.ContentDistribution));
			}
		}

		// The flex table takes its name from the "MainColumnsTable" control id declared on the
		// class and stretches its items. Each ColumnNode child's own abstract form is wrapped in a
		// separate cell of one row.
		private string GetWebFormForFlowDistribution(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId("MainColumnsTable"), Theme != null ? Theme.ToString() : string.Empty, Jalnora.Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum.Stretch, null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(column.GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		// Builds the same row-of-cells structure as the flow layout. The difference is that it
		// opens a responsive table sized by ResponsiveSizes instead of a flex table.
		private string GetWebFormForColumnsPercentagesDistribution(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainColumnsTable"), Theme != null ? Theme.ToString() : string.Empty));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(column.GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			return sb.ToString();
		}

        // Returns a fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
			return 19923;
		}
    }
}
