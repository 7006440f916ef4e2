/*
 * Generates event and subroutine code as text lines in StringBuilders for a grid node in a web
 * panel designer. The class attributes declare the hidden controls, variables and methods a grid
 * carries, and each name is built from a template holding the node's {InternalName}. The grid
 * start code fills a collection of per-column order entries for the order-by user control. The
 * OrderByUCClick handler copies the selected order and then refreshes or repages the grid. The
 * LoadAvailableColumns handler lists the hideable columns for runtime selection, and both handlers
 * return null in place of code when their feature is off.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridProperties;
using Jalnora.SELDAZO.ObjectDesigner.Messages;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework.Dependencies;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Customization;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.UDC;
using Artech.Genexus.Common.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ItemProperties;
using Artech.Udm.Framework.WebServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ToolsUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each template's {InternalName} is filled per grid node; the first argument, such as
	/// "OrderByUC", is the same string used below as a key into VariablesMapping or in
	/// BaseDesignerNodeMethodImplementer.
	/// </summary>
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HiddenInParent, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region GridStart event code.

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base grid start code is always emitted first, whether or not order-by code
			// follows it.
			base.AppendGridStartEventCode(sb);
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}
			sb.AppendLine();
			// Binds the order-by control to the grid by the grid's internal name, then starts an
			// empty orders collection that the loop fills.
			sb.AppendFormatLine("{0}.GridControlName = {1}.InternalName", VariablesMapping["OrderByUC"], VariablesMapping["Grid"]);
			sb.AppendFormatLine("&{0} = new()", GetGridOrdersAttribute());
			// Counts only the columns that get an entry, not every grid column. Example: column A
			// has no order options and column B has ascending at 0 and descending at 1; only B
			// gets an entry, with AscendingOrder 0, DescendingOrder 1 and GridColumnIndex 1.
			int gridColumIndex = 0;

			foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
			{
				int ascIndex = -1;
				int orderIndex = -1;
				if (column is AttributeNode att)
				{
					// Order options are matched to the column by name, ignoring case. FindIndex
					// gives the position in GecyviLorptions(), or -1 when the column has no
					// ascending entry.
					ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(oo => string.Equals(oo.AttributeName, att.Name, StringComparison.InvariantCultureIgnoreCase) && oo.Ascending);
					// The second lookup finds the descending option for the same column, so
					// orderIndex holds the descending position.
					orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(oo => string.Equals(oo.AttributeName, att.Name, StringComparison.InvariantCultureIgnoreCase) && !oo.Ascending);
				}
				else if (column is VariableNode var && var.IsSortable)
				{
					// Variable columns take part only when marked sortable. An unsortable variable
					// keeps both indexes at -1 and is skipped below, and so is any column that is
					// neither an attribute nor a variable.
					ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(oo => string.Equals(oo.AttributeName, var.Name, StringComparison.InvariantCultureIgnoreCase) && oo.Ascending);
					orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(oo => string.Equals(oo.AttributeName, var.Name, StringComparison.InvariantCultureIgnoreCase) && !oo.Ascending);
				}

				// A column matching only one direction still gets an entry, with -1 for the
				// missing direction.
				if (ascIndex == -1 && orderIndex == -1)
				{
					continue;
				}
				gridColumIndex++;
				// One GridOrder variable is reset, filled and added for each entry, so each new()
				// must come before its fields are set.
				sb.AppendFormatLine("&{0} = new()", GetGridOrderAttribute());
				sb.AppendFormatLine("&{0}.AscendingOrder = {1}", GetGridOrderAttribute(), ascIndex);
				sb.AppendFormatLine("&{0}.DescendingOrder = {1}", GetGridOrderAttribute(), orderIndex);
				sb.AppendFormatLine("&{0}.GridColumnIndex = {1}", GetGridOrderAttribute(), gridColumIndex);
				sb.AppendLine($"&{GetGridOrdersAttribute()}.Add(&{GetGridOrderAttribute()})");
			}
		}
		#endregion

		#region OrderByUCClick Event Code

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// With no order-by control there is no handler, so null is returned instead of code
			// text.
			if (!ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// The order chosen in the control becomes the grid's ordered-by value. When grid
			// settings and order UI are both on, it is also stored in the grid settings value.
			sb.AppendFormatLine("&{0} = &{1}", OrderedByAttribute, GetSelectedOrderByVarName());

			if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
			{
				sb.AppendFormatLine("&{0} = &{1}", GetGridSettingsOrderedByAttribute(), OrderedByAttribute);
			}

			GridType_Enum gridType = GridType;
#pragma warning disable 612
			// The cast assumes Part is a FormDesignerPart and throws InvalidCastException
			// otherwise. Warning 612 (use of an obsolete member) is suppressed around this block.
			WebPanelDesignerSettings panelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// For these three types, a GoToFirstPage setting (matched case-insensitively) sets the
			// current-page variable to 1 before the Refresh, and Refresh is emitted either way.
			if (gridType == GridType_Enum.Automatic || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				if (string.Equals(panelSettings.SetFilterToFirstPage, "GoToFirstPage", StringComparison.OrdinalIgnoreCase))
				{
					sb.AppendFormatLine("&{0} = 1", CurrentPageVarName);
				}
				sb.AppendFormatLine("{0}.Refresh()", VariablesMapping["Grid"]);
			}
			else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
				string.Equals(panelSettings.SetFilterToFirstPage, "GoToFirstPage", StringComparison.OrdinalIgnoreCase))
			{
				// WithBaseTable and SDTGrid grids use FirstPage() instead of Refresh. Without the
				// setting, they fall through to the else branch.
				sb.AppendFormatLine("{0}.FirstPage()", VariablesMapping["Grid"]);
			}
			else
			{
				// Reached by WithBaseTable or SDTGrid without GoToFirstPage, and by any other grid
				// type: only a Refresh is emitted.
				sb.AppendFormatLine("{0}.Refresh()", VariablesMapping["Grid"]);
			}
#pragma warning restore 612

			return sb.ToString();
		}
		#endregion

		#region LoadAvailableColumns Event Code

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// When runtime column selection is off, no handler text is generated.
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormatLine("&{0} = new()", GetGridColumnsAttribute());

			// GetHideableColumns splits the hideable columns into attributes, plain variables and
			// SDT variables, and the output lists them in that order.
			GetHideableColumns(out var hideableAttributes, out var variables, out var sdtVariables);
			foreach (var hideableAttribute in hideableAttributes)
			{
				// Each column reuses one GridColumn variable, which is reset, filled and then
				// added to the GridColumns collection created above.
				sb.AppendFormatLine("&{0} = new()", GetGridColumnAttribute());
				// Attributes use their bare KBObject name and are titled by Name. Variables prefix
				// "&" and SDT variables prefix "SDT:", and both take their title from TextTitle.
				// This lets the three groups be told apart by the AttributeName prefix. Values are
				// inserted directly into !"..." literals.
				sb.AppendFormatLine("&{0}.AttributeName = !\"{1}\"", GetGridColumnAttribute(), hideableAttribute.GetPropertyValueString(Properties.KBObject.Name));
				sb.AppendFormatLine("&{0}.ColumnTitle = !\"{1}\"", GetGridColumnAttribute(), hideableAttribute.Name);
				sb.AppendFormatLine("&{0}.ShowAttribute = {1}", GetGridColumnAttribute(), hideableAttribute.GetHideableColumnPropertyValue());
				sb.AppendLine($"&{GetGridColumnsAttribute()}.Add(&{GetGridColumnAttribute()})");
			}
			foreach(var variable in variables)
			{
				sb.AppendFormatLine("&{0} = new()", GetGridColumnAttribute());
				sb.AppendFormatLine("&{0}.AttributeName = !\"&{1}\"", GetGridColumnAttribute(), variable.GetPropertyValueString(Properties.KBObject.Name));
				sb.AppendFormatLine("&{0}.ColumnTitle = !\"{1}\"", GetGridColumnAttribute(), variable.GetPropertyValueString(Properties.TX.TextTitle));
				sb.AppendFormatLine("&{0}.ShowAttribute = {1}", GetGridColumnAttribute(), variable.GetHideableColumnPropertyValue());
				sb.AppendLine($"&{GetGridColumnsAttribute()}.Add(&{GetGridColumnAttribute()})");
			}
			foreach(var sdtVariable in sdtVariables)
			{
				sb.AppendFormatLine("&{0} = new()", GetGridColumnAttribute());
				sb.AppendFormatLine("&{0}.AttributeName = !\"SDT:{1}\"", GetGridColumnAttribute(), sdtVariable.GetPropertyValueString(Properties.KBObject.Name));
				sb.AppendFormatLine("&{0}.ColumnTitle = !\"{1}\"", GetGridColumnAttribute(), sdtVariable.GetPropertyValueString(Properties.TX.TextTitle));
				sb.AppendFormatLine("&{0}.ShowAttribute = {1}", GetGridColumnAttribute(), sdtVariable.GetHideableColumnPropertyValue());
				sb.AppendLine($"&{GetGridColumnsAttribute()}.Add(&{GetGridColumnAttribute()})");
			}

			return sb.ToString();
		}

		#endregion
	}
}
