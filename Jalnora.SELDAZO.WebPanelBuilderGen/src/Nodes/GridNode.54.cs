/*
 * Describes a web panel grid node: the class attributes declare the controls, variables and events
 * it contributes, with names templated on its InternalName, and the two overrides shape
 * grid-settings generation. ShouldGenerateGridSettings settles whether a settings section is
 * produced, checking the base rule, then the designer settings, then the target form's generator,
 * then runtime column selection. AppendGridContentSettingsAbstractForm writes the base settings
 * content first. When runtime column selection is on, it then appends one two-cell layout row per
 * hideable column: a header text block and the column's visibility variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Core;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Nodes.UI;
using Artech.Genexus.Common.Nodes.DataProviders;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// Each attribute pairs a key with a name pattern containing the {InternalName} placeholder, so
	// every grid node gets its own set of names. ExportEvent and SelectColumns are quoted, so
	// their names keep the quotes.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "Export_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "GridFiltersUC_{InternalName}", false)]	
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "GridTotalsUC_{InternalName}", false)]	
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Parameter, "GridTotal_{InternalName}", true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Parameter, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Parameter, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Parameter, "GridColumn_{InternalName}", true)]	
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "ColumnFilterSections_{InternalName}", false)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameter, "'Export_{InternalName}'", true)]	
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "K2BSelectColumns{InternalName}", false)]	
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameter, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ExplicitlyOrInternal, "'ToggleContentView_{InternalName}'", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Parameter, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Parameter, "GridOrder_{InternalName}", true)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Parameter, "OrderByUC_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Parameter, "SelectedOrderBy_{InternalName}", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameter, "OrderByUC_{InternalName}" + ".OrderByChanged", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Parameter, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Parameter, "ExcelFileName_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Implicit, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameter, "{InternalName}" + ".OnLineActivate", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Parameter, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The checks run in a fixed order and the first decisive one wins, so moving them changes
		// which rule dominates.
		public override bool ShouldGenerateGridSettings()
		{
			// The settings are read before the base check even though that check may return first.
			// The cast throws if Part is not a FormDesignerPart.
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// A true result from the base class forces generation, even when the designer setting
			// is off.
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			if (!settingsProperties.GenerateGridSettings)
			{
				return false;
			}
			// If the grid target is not a WebFormNode, the as-cast passes null. Any generator
			// other than None for the target form suppresses settings here.
			if (GenerateCodeForType(GetGridTarget() as WebFormNode) != WebFormGenerators_Enum.None)
			{
				return false;
			}
			// With the designer setting on and no target generator, settings are produced only
			// when users may choose columns at run time.
			return this.AllowRuntimeColumnSelection;
		}

		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// Base content is written first, so the column-selection rows always come after it in
			// the same StringBuilder.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (this.AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hidableAttributes;
				IEnumerable<VariableNode> hidableVariables;
				IEnumerable<SDTVariableNode> hidableSDTVariables;
				
				// The three out sets decide which columns get a row. A column that is not in its
				// matching set is skipped silently.
				GetHideableColumns(out hidableAttributes, out hidableVariables, out hidableSDTVariables);
				// The loop walks the columns node's children in order, so the rows follow the
				// grid's column order rather than the order of the hideable sets.
				foreach (var node in this.GetChildByType<GridColumnsNode>().Children)
				{
					// Each child is tested against all three node kinds with separate ifs. One
					// node can emit rows from more than one branch only if it matches several
					// kinds.
					if (node is AttributeNode && hidableAttributes.Contains(node as AttributeNode)) {
						AttributeNode att = node as AttributeNode;

						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						// Attribute columns label their header with the grid layout column
						// variable name, while variable columns further down use VariableName.
						sb.AppendLine(RT_Sel_Get_Block_Header(att.GetControlName("RunTimeSelectionTextBlock"), null, att.GetGridLayotColumnVariableName()));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());
					
						Dictionary<string, object> parms = new Dictionary<string, object>();

						// The label position is None because the first cell already shows the
						// header text; a label here would duplicate it.
						parms[ "labelPosition" ] = "None";

						// The IsVisibleVariable property holds the name of the visibility
						// variable, and it is bound in the second cell of the row.
						sb.AppendLine(WebLayoutHelper.Variable((string)att.GetPropertyValue("IsVisibleVariable"), null, att.GetGridLayotColumnVariableName(), null, parms));

						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
					if (node is VariableNode && hidableVariables.Contains(node as VariableNode)) {
						VariableNode variable = node as VariableNode;
						
						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						// The text block control key differs per node kind:
						// RunTimeSelectionTextBlock, VarRunTimeSelectorTextBlock and
						// RunTimeSelectorTextBlock. A rename must match the key used where those
						// controls are defined.
						sb.AppendLine(RT_Sel_Get_Block_Header(variable.GetControlName("VarRunTimeSelectorTextBlock"), null, variable.VariableName));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());

						Dictionary<string, object> parms = new Dictionary<string, object>();

						parms[ "labelPosition" ] = "None";

						sb.AppendLine(WebLayoutHelper.Variable((string)variable.GetPropertyValue("IsVisibleVariable"), null, variable.VariableName, null, parms));

						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
					if (node is SDTVariableNode && hidableSDTVariables.Contains(node as SDTVariableNode)) {
						SDTVariableNode sdtVariable = node as SDTVariableNode;

						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						sb.AppendLine(RT_Sel_Get_Block_Header(sdtVariable.GetControlName("RunTimeSelectorTextBlock"), null, sdtVariable.VariableName));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());

						Dictionary<string, object> parms = new Dictionary<string, object>();

						parms[ "labelPosition" ] = "None";

						// SDT variable columns read IsVisibleSDTVariable instead of
						// IsVisibleVariable for their visibility variable name.
						sb.AppendLine(WebLayoutHelper.Variable((string)sdtVariable.GetPropertyValue("IsVisibleSDTVariable"), null, sdtVariable.VariableName, null, parms));

						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
				} 
			}
		}
	}
}
