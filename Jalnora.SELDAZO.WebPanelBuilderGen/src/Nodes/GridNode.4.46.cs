/*
 * Builds lines of web panel source code, as plain text, for a grid node: initialization code that
 * fills a column collection for the grid filters control and an order collection for the order-by
 * control, the export event body with its argument list, and the handler run when the order-by
 * control changes. Names in the generated text come from GetFullyQualifiedName with keys such as
 * "GridColumn" or "OrderByUC". Each generator first checks a ShouldGenerate… or contains-filters
 * test and appends nothing or returns null when the feature is off. GenerateExportEvent builds its
 * call from GetExportParameters, which in turn extends GetReportBaseParameters, so argument order
 * is set there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.UI.CommonControls.MachineEditor;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.Objects.Conditions.Expressions;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.WebPanels;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Source;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.MachineEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelDev.Connectivity.VS;
using Jalnora.SELDAZO.WebPanelDev.Connectivity.VS.CSS;
using Jalnora.SELDAZO.WebPanelDev.Connectivity.VS.Template;
using Jalnora.SELDAZO.WebPanelDev.Connectivity.VS.TypeDescriptor;
using LanviRa.Resources;
using LanviRa.Utils.StringHelper;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Most keys passed to GetFullyQualifiedName below, such as GridColumns, GridOrder and
    // ExportControl's neighbours, are declared here with a name pattern built around
    // {InternalName}; keys like OrderedBy, CurrentPage and GridSettingsOrderedBy are used below
    // without appearing in these attributes.
    [ControlDef("GridFiltersUC", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.GeneratedBydNet, MethodVisibilityType_Enum.InternalNameOwnVisibleProperty, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.GeneratedBydNet, MethodVisibilityType_Enum.AlwaysVisible, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.GeneratedBydNet, MethodVisibilityType_Enum.InternalNameOwnVisibleProperty, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridOrder_{InternalName}", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.GeneratedBydNet, MethodVisibilityType_Enum.InternalNameOwnVisibleProperty, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InternalNameOwnVisibleProperty, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.GeneratedBydNet, MethodVisibilityType_Enum.InternalNameOwnVisibleProperty, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExportControl", ControlType_Enum.ControlWeb, ControlVisibilityType_Enum.InternalNameOwnVisibleProperty, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Generated, MethodVisibilityType_Enum.Disabled, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Generated, MethodVisibilityType_Enum.InternalNameOwnVisibleProperty, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Emits code that links the filters control to the grid and fills the GridColumns
		// collection with one entry per filterable column; nothing is appended when the grid has
		// no column filters.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (!this.GridContainsColumnFilters())
			{
				return;
			}
			sb.AppendLine(string.Concat(new string[]
			{
				this.GetFullyQualifiedName("GridFiltersUC"),
				".GridControlName = ",
				this.GetFullyQualifiedName("Grid"),
				".InternalName"
			}));
			sb.AppendLine("&" + this.GetFullyQualifiedName("GridColumns") + " = new()");
			// Counts only the columns kept by the filter below, so GridColumnIndex is the 1-based
			// position among kept columns: for columns [attribute with a condition filter,
			// variable, simple attribute] the variable gets 1 and the simple attribute 2.
			int i = 0;
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			// An attribute column is kept only if its type is simple and no ConditionFilterType
			// filter already targets that same column; variable columns are always kept, and any
			// other kind of child is dropped.
			using (IEnumerator<BaseDesignerNode> enumerator = base.GetChildByType<GridColumnsNode>().GetBaseDesignerChildren().Where(new Func<BaseDesignerNode, bool>(delegate (BaseDesignerNode gridColumn)
			{
				bool result;
				if (gridColumn is AttributeNode)
				{
					TypeDescriptor.AttributeInfo o_attrDescriptor = TypeDescriptor.GetAttributeInfo(gridColumn.TypeDescriptor.FullName);
					result = (o_attrDescriptor.IsSimpleTypeAttribute && !filtersNode.GetFilters().Any((FilterBase filter) => filter is ConditionFilterType && gridColumn.TypeDescriptor == ((ConditionFilterType)filter).Column));
				}
				else
				{
					result = (gridColumn is VariableNode);
				}
				return result;
			})).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// The cast relies on every kept column, an AttributeNode or VariableNode, also
					// being an IGridItem; one that is not would throw InvalidCastException here.
					IGridItem currentGridItem = (IGridItem)enumerator.Current;
					i++;
					// The single GridColumn variable is reset with new() for each column before
					// its fields are written and it is added to GridColumns.
					sb.AppendLine("&" + this.GetFullyQualifiedName("GridColumn") + " = new()");
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						this.GetFullyQualifiedName("GridColumn"),
						".ColumnFilterSectionInternalName = ",
						currentGridItem.GetFullyQualifiedName("ColumnFilterSectionsUC"),
						".InternalName"
					}));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetFullyQualifiedName("GridColumn"), i));
					// The right-hand side comes from
					// GetContainsActiveFilterDynamicAttributeOverride, given the filters node and
					// this column.
					string text = "&" + this.GetFullyQualifiedName("GridColumn") + ".ContainsActiveFilter = " + this.GetContainsActiveFilterDynamicAttributeOverride(filtersNode, currentGridItem);
					sb.AppendLine(text);
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						this.GetFullyQualifiedName("GridColumns"),
						".Add(&",
						this.GetFullyQualifiedName("GridColumn"),
						")"
					}));
				}
			}
		}

		// Emits code that links the order-by control to the grid and fills GridOrders with, per
		// orderable column, the positions of its ascending and descending order options; nothing
		// is appended when the control is not generated.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!this.ShouldGenerateOrderByUserControl())
			{
				return;
			}
			sb.AppendLine(this.GetFullyQualifiedName("OrderByUC") + ".GridControlName = " + this.GetFullyQualifiedName("Grid") + ".InternalName");
			sb.AppendLine("&" + this.GetFullyQualifiedName("GridOrders") + " = new()");
			int i = 0;
			// Unlike the filters code, this walks every column child and decides per column
			// whether it has order options.
			using (IEnumerator<BaseDesignerNode> enumerator = base.GetChildByType<GridColumnsNode>().GetBaseDesignerChildren().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BaseDesignerNode gridColumn = enumerator.Current;
					// -1 stands for "no order option in this direction" and is written into the
					// generated code as is.
					int ascendingColumnIndex = -1;
					int descendingColumnIndex = -1;
					AttributeNode gridColumnAttribute = gridColumn as AttributeNode;
					VariableNode gridColumnVariable = gridColumn as VariableNode;
					string gridColumnQualifiedName = null;
					// Attribute columns are matched by their subtype generation name, variables by
					// their fully qualified name and only when IsOrderable; any other column keeps
					// a null name and emits nothing.
					if (gridColumnAttribute != null)
					{
						gridColumnQualifiedName = gridColumnAttribute.GetSubtypeGenerationName();
					}
					else if (gridColumnVariable != null && gridColumnVariable.IsOrderable)
					{
						gridColumnQualifiedName = gridColumnVariable.GetFullyQualifiedName();
					}
					if (gridColumnQualifiedName != null)
					{
						// FindIndex gives zero-based positions in the GecyviLorptions list: for
						// options [A asc, B asc, A desc], column A gets ascending 0 and descending
						// 2, column B ascending 1 and descending -1.
						ascendingColumnIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption orderOption) => orderOption.Attribute == gridColumnQualifiedName && orderOption.Sequence == OrderOption.OrderSequence_Enum.Ascending);
						descendingColumnIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption orderOption) => orderOption.Attribute == gridColumnQualifiedName && orderOption.Sequence == OrderOption.OrderSequence_Enum.Descending);
					}
					// A column is written if either direction was found; i counts only written
					// entries, so a column after an unorderable one still gets the next number,
					// e.g. [unorderable X, A] gives A the GridColumnIndex 1.
					if (ascendingColumnIndex != -1 || descendingColumnIndex != -1)
					{
						i++;
						sb.AppendLine("&" + this.GetFullyQualifiedName("GridOrder") + " = new()");
						sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", this.GetFullyQualifiedName("GridOrder"), ascendingColumnIndex));
						sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", this.GetFullyQualifiedName("GridOrder"), descendingColumnIndex));
						sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetFullyQualifiedName("GridOrder"), i));
						sb.AppendLine("&" + this.GetFullyQualifiedName("GridOrders") + ".Add(&" + this.GetFullyQualifiedName("GridOrder") + ")");
					}
				}
			}
		}

		// Returns null when export is not generated; otherwise returns the call to the export
		// object, optionally wrapped in the export condition.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (!this.ShouldGenerateExport())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			bool conditionWritten = false;
			// When an export condition exists the whole block is wrapped in If … EndIf, and
			// conditionWritten remembers to close it at the end.
			if (this.ExportGenerator.ReportImpl.HasExportCondition)
			{
				sb.AppendLine("If " + this.ExportGenerator.ReportImpl.ExportCondition);
				conditionWritten = true;
			}
			// The called object's name is the owning web panel's object name followed by
			// GeneratedExportObjectName.
			string reportName = base.AncestorsWebPanelPartNode.ObjectName + this.GeneratedExportObjectName;
			sb.AppendLine(reportName + ".Call(" + this.GetExportParameters() + ")");
			// The same ExportParametersAreValid test in GetExportParameters adds the file name and
			// error message variables to the call, so this branch can open the file when a name
			// came back and show the message otherwise.
			if (!this.ExportGenerator.ReportImpl.ExportParametersAreValid)
			{
				sb.AppendLine("If &" + this.GetFullyQualifiedName("ExcelFileName") + " <> ''");
				sb.AppendLine("Link(&" + this.GetFullyQualifiedName("ExcelFileName") + ")");
				sb.AppendLine("Else");
				sb.AppendLine("msg(&" + this.GetFullyQualifiedName("ErrorMesasge") + ")");
				sb.AppendLine("EndIf");
			}
			// The closing EndIf of the condition goes last so the result handling above stays
			// inside it.
			if (conditionWritten)
			{
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Returns the comma-separated argument list for the export call: the base report
		// parameters, plus the file name and error message variables when ExportParametersAreValid
		// is false.
		public string GetExportParameters()
		{
			BaseCollection<string> exportArguments = this.GetReportBaseParameters();
			if (!this.ExportGenerator.ReportImpl.ExportParametersAreValid)
			{
				exportArguments.Add("&" + this.GetFullyQualifiedName("ExcelFileName"));
				exportArguments.Add("&" + this.GetFullyQualifiedName("ErrorMesasge"));
			}
			// With no arguments the result is an empty string, so the call is written as
			// Name.Call().
			if (exportArguments.Count <= 0)
			{
				return string.Empty;
			}
			// For example ["&Filter", "&Order"] becomes "&Filter, &Order".
			return string.Join(", ", exportArguments.ToArray());
		}

		// Collects arguments in a fixed order: filter attribute arguments, then the generic filter
		// variable, then the order variable; the list is empty when there is no filters node and
		// no order selection.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> exportArguments = new BaseCollection<string>();
			if (this.FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, exportArguments, false);
				if (this.FiltersNode.ShouldIncludeGenericFilter())
				{
					// The generic filter name gets an "&" prefix here, while OrderByVariableName
					// below is added without one.
					exportArguments.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}
			if (this.HasOrderSelection)
			{
				exportArguments.Add(this.OrderByVariableName);
			}
			return exportArguments;
		}

		// Returns the handler for the order-by control's change event, or null when that control
		// is not generated.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!this.ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// The value picked in the control is copied into OrderedBy before the grid is
			// refreshed, so the refresh uses the new order.
			sb.AppendLine("&" + this.GetFullyQualifiedName("OrderedBy") + " = &" + this.GetFullyQualifiedName("SelectedOrderBy"));
			// The grid settings copy of the order is written only when order selection exists and
			// the order-by UI is generated.
			if (this.HasOrderSelection && this.ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + this.GetFullyQualifiedName("GridSettingsOrderedBy") + " = &" + this.GetFullyQualifiedName("OrderedBy"));
			}
			BaseGridNode.GridType_Enum type = this.GridType;
			WebPanelDesignerSettings settings = base.AncestorsWebPanelPartNode.GetSettingsProperties<WebPanelDesignerSettings>();
			// For these grid types "GoToFirstPage" is done by setting CurrentPage to 1 and then
			// calling Refresh(); any other GridNavigation value just refreshes.
			if (type == BaseGridNode.GridType_Enum.Automatic || type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				if (string.Equals(settings.GridNavigation, "GoToFirstPage"))
				{
					sb.AppendLine("&" + this.GetFullyQualifiedName("CurrentPage") + " = 1");
					sb.AppendLine(this.GetFullyQualifiedName("Grid") + ".Refresh()");
				}
				else
				{
					sb.AppendLine(this.GetFullyQualifiedName("Grid") + ".Refresh()");
				}
			}
			else if (type == BaseGridNode.GridType_Enum.WithBaseTable || type == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// For WithBaseTable and SDTGrid the grid's own FirstPage() is used instead;
				// string.Equals is ordinal and case-sensitive, so only the exact text
				// "GoToFirstPage" selects it.
				if (string.Equals(settings.GridNavigation, "GoToFirstPage"))
				{
					sb.AppendLine(this.GetFullyQualifiedName("Grid") + ".FirstPage()");
				}
				else
				{
					sb.AppendLine(this.GetFullyQualifiedName("Grid") + ".Refresh()");
				}
			}
			else
			{
				// Any other grid type always just refreshes, whatever GridNavigation says.
				sb.AppendLine(this.GetFullyQualifiedName("Grid") + ".Refresh()");
			}
			return sb.ToString();
		}
	}
}
