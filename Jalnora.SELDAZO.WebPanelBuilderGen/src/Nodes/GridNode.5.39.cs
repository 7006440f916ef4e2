/*
 * Generates event and subroutine source text for a grid node in a web panel designer. Both methods
 * build statements line by line in a StringBuilder, using the node's generated variable and
 * control names. Each returns null when the grid does not use the feature, so nothing is emitted.
 * The order-by handler chooses how to refresh the grid from the grid type and the designer's
 * GoToFirstPage setting. The column loader writes one collection entry for each column that can be
 * hidden at runtime.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Core.UI.Controls;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.BaseDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Standard;
using Jalnora.SELDAZO.ObjectDesigner.UI.Services;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common.Dialogs.References;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common.Dialogs.QTKWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EditorProp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.AppPatterns;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the events, subroutines, variables and user controls this grid contributes. Each
	// name is a template containing {InternalName}.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicImplementation, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Generation

		#region Event Generations

		// The key passed here is the same string as the OrderByUCClick MethodDef declared on the
		// class.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Returning null, rather than an empty string, means the handler body is not produced
			// when the order-by user control is not generated.
			if (!this.ShouldGenerateOrderByUserControl()) return null;

			StringBuilder sb = new StringBuilder();
			// Copies the selection into OrderedBy first. The optional settings copy below reads
			// OrderedBy, so it must come after this line.
			sb.AppendFormatWithNewLine("&{0} = &{1}", this.OrderedBy, this.SelectedOrderBy);

			if (this.HasDataProviderSelection() && this.ShouldGenerateOrderByUI())
			{
				// This happens only when the grid has a data provider selection and also shows
				// order-by UI. In that case the new order is also mirrored into the settings
				// variable.
				sb.AppendFormatWithNewLine("&{0} = &{1}", this.GridSettingsOrderedBy, this.OrderedBy);
			}

			var gridType = this.GridType;
			// This is a direct cast, so it throws InvalidCastException if the designer part is not
			// a FormDesignerPart.
			var settings = ((FormDesignerPart)this.GetDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>();

			// The unset enum value is grouped with the no-base-table and data-provider grids.
			// These go back to the first page by resetting the CurrentPage variable and then
			// refreshing. For example, with GoToFirstPage on, the output is "&<CurrentPage> = 1"
			// followed by "<Grid>.Refresh()".
			if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				if (settings.GoToFirstPage)
				{
					sb.AppendFormatWithNewLine("&{0} = 1", this.CurrentPage);
				}
				sb.AppendFormatWithNewLine("{0}.Refresh()", this.Grid);
			}
			else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
			{
				// For base-table and SDT grids, the grid's own FirstPage() call replaces Refresh()
				// instead of coming before it.
				if (settings.GoToFirstPage)
				{
					sb.AppendFormatWithNewLine("{0}.FirstPage()", this.Grid);
				}
				else
				{
					sb.AppendFormatWithNewLine("{0}.Refresh()", this.Grid);
				}
			}
			else
			{
				// Any other grid type only refreshes, whatever GoToFirstPage is set to.
				sb.AppendFormatWithNewLine("{0}.Refresh()", this.Grid);
			}
			// Each appended statement ends with its own line break, so the result can be joined
			// directly into the event body.
			return sb.ToString();
		}

		#endregion Event Generations

		#region SubroutineCode

		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// When runtime column selection is off, null is returned and no column-loading code is
			// generated.
			if (!this.AllowRuntimeColumnSelection) return null;

			StringBuilder sb = new StringBuilder();
			IEnumerable<AttributeNode> visibleColumns;
			IEnumerable<VariableNode> boundColumns;
			IEnumerable<SDTVariableNode> sdtColumns;
			// Splits the hideable columns into three groups: attributes, bound variables and SDT
			// variables. All three loops below emit the same five statements for each column. They
			// differ only in how AttributeName is written.
			this.GetHideableColumns(out visibleColumns, out boundColumns, out sdtColumns);
			// wf holds the designer part's Source as a WebFormNode.
			WebFormNode wf = this.GetDesignerPart().Source as WebFormNode;

			// The collection is recreated before filling, so each run starts from an empty list.
			// If all three groups are empty, this is the only line produced.
			sb.AppendFormatWithNewLine("&{0} = new()", this.GridColumns);

			foreach (AttributeNode column in visibleColumns)
			{
				// A fresh item is created for each column before its fields are set and it is
				// added.
				sb.AppendFormatWithNewLine("&{0} = new()", this.GridColumn);
				// Attributes use their bare name, with no prefix.
				sb.AppendFormatWithNewLine("&{0}.AttributeName = !\"{1}\"", this.GridColumn, column.Name);
				// The title comes from the attribute's label, read through Helper, not from its
				// name.
				sb.AppendFormatWithNewLine("&{0}.ColumnTitle = !\"{1}\"", this.GridColumn, Helper.GetAttributeLabel(column));
				sb.AppendFormatWithNewLine("&{0}.ShowAttribute = {1}", this.GridColumn, Helper.GetAttributeVisible(column));
				sb.AppendFormatWithNewLine("&{0}.Add(&{1})", this.GridColumns, this.GridColumn);
			}

			foreach (VariableNode column in boundColumns)
			{
				// A fresh item is created for each bound variable, in the same way as for
				// attributes.
				sb.AppendFormatWithNewLine("&{0} = new()", this.GridColumn);
				// Bound variables are written with an "&" prefix so they can be told apart from
				// attributes. For example, a variable named Total gives AttributeName = !"&Total".
				sb.AppendFormatWithNewLine("&{0}.AttributeName = !\"&{1}\"", this.GridColumn, column.Name);
				sb.AppendFormatWithNewLine("&{0}.ColumnTitle = !\"{1}\"", this.GridColumn, column.Description);
				sb.AppendFormatWithNewLine("&{0}.ShowAttribute = {1}", this.GridColumn, column.Visible);
				sb.AppendFormatWithNewLine("&{0}.Add(&{1})", this.GridColumns, this.GridColumn);
			}

			foreach (SDTVariableNode column in sdtColumns)
			{
				// A fresh item is created for each SDT variable, in the same way as for the other
				// groups.
				sb.AppendFormatWithNewLine("&{0} = new()", this.GridColumn);
				// SDT columns are written with an "SDT:" prefix. For example, a member named
				// Amount gives !"SDT:Amount".
				sb.AppendFormatWithNewLine("&{0}.AttributeName = !\"SDT:{1}\"", this.GridColumn, column.Name);
				sb.AppendFormatWithNewLine("&{0}.ColumnTitle = !\"{1}\"", this.GridColumn, column.Description);
				sb.AppendFormatWithNewLine("&{0}.ShowAttribute = {1}", this.GridColumn, column.Visible);
				sb.AppendFormatWithNewLine("&{0}.Add(&{1})", this.GridColumns, this.GridColumn);
			}
			// The order of the entries follows the group order: attributes first, then bound
			// variables, then SDT variables.
			return sb.ToString();
		}

		#endregion SubroutineCode

		#endregion Generation
	}
}
