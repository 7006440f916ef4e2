/*
 * Builds the designer node for a web panel grid, whose class attributes declare the controls,
 * variables and events it generates, each named by a pattern containing {InternalName}.
 * ShouldGenerateGridSettings decides whether grid settings are produced. It defers first to the
 * base class, then checks the designer settings, the root form's generator and runtime column
 * selection. When column selection is on, AppendGridContentSettingsAbstractForm extends the base
 * settings form with one row per hideable column. Each row pairs a caption with the variable that
 * controls that column's visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using LanviRa.Resources;

using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Run, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Run, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Run, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Run, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Run, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Run, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Run, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Include, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Run, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Run, "OrderByUC_{InternalName}.OrderByChanged", true)]

    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Run, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Run, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Run, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadOnly, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Run, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Run, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Run, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns true at once if the base class already needs grid settings. Otherwise every
		// later check must pass, and the first one that fails returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateGridSettings()
		{
			if (base.ShouldGenerateGridSettings())
				return true;

			// The direct cast assumes Part is a FormDesignerPart; any other part type throws
			// InvalidCastException instead of returning false.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// A missing settings object is treated the same as RefreshObject being off.
			if (settings == null || !settings.RefreshObject)
				return false;

			// The as-cast turns a root that is not a WebFormNode into null, which returns false
			// just like a form using a non-Default generator.
			WebFormNode parentForm = Part.RootNode as WebFormNode;
			if (parentForm == null || parentForm.WebFormGenerator != WebFormGenerators_Enum.Default) {
				return false;
			}

			// Beyond what the base requires, runtime column selection is the only feature that
			// switches grid settings on.
			if (this.AllowRuntimeColumnSelection)
				return true;
			else
				return false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The base content is appended first, so the column-selection rows follow it in the
            // same builder.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> hideableColumnAtts;
                IEnumerable<VariableNode> hideableColumnVars;
                IEnumerable<SDTVariableNode> hideableColumnSDTVars;
                // Returns one set per column kind; the loop below uses them only to test
                // membership.
                GetHideableColumns(out hideableColumnAtts, out hideableColumnVars, out hideableColumnSDTVars);

				// The loop walks the GridColumnsNode children rather than the hideable sets, so
				// rows come out in the designer's column order and non-hideable columns are
				// skipped.
				foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
				{
					// Each row has two cells: a text block captioned from the column, then the
					// column's visibility variable. labelPosition None keeps the variable from
					// drawing a second label next to the caption.
					if (child is AttributeNode && hideableColumnAtts.Contains(child as AttributeNode))
					{
						AttributeNode attExColumn = child as AttributeNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.TextBlock(attExColumn.GetPropertyValue<string>("RunTimeSelectionTextBlock"), null, attExColumn.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> attProperties = new Dictionary<string, object>();
						attProperties["labelPosition"] = "None";
						// The property is read untyped and cast to string, so a value of another
						// type throws InvalidCastException, while a null passes through.
						sb.Append(WebLayoutHelper.Variable((string)attExColumn.GetPropertyValue("IsVisibleVariable"), null, attExColumn.Name, null, attProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					// These are separate ifs rather than else-ifs, so every type test runs for
					// each child.
					if (child is VariableNode && hideableColumnVars.Contains(child as VariableNode))
					{
						VariableNode varExColumn = child as VariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						// Variable columns take their caption from VarRunTimeSelectorTextBlock and
						// their control name from VariableName, where attribute columns use Name.
						sb.Append(WebLayoutHelper.TextBlock(varExColumn.GetPropertyValue<string>("VarRunTimeSelectorTextBlock"), null, varExColumn.VariableName));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> varProperties = new Dictionary<string, object>();
						varProperties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable((string)varExColumn.GetPropertyValue("IsVisibleVariable"), null, varExColumn.VariableName, null, varProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					// SDT variable columns read their own property names, RunTimeSelectorTextBlock
					// and IsVisibleSDTVariable, so renaming a property on one column kind does not
					// carry over to the others.
					if (child is SDTVariableNode && hideableColumnSDTVars.Contains(child as SDTVariableNode))
					{
						SDTVariableNode sdtVarExColumn = child as SDTVariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.TextBlock(sdtVarExColumn.GetPropertyValue<string>("RunTimeSelectorTextBlock"), null, sdtVarExColumn.VariableName));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						Dictionary<string, object> sdtVarProperties = new Dictionary<string, object>();
						// A fresh dictionary is built for each row, so the properties of one
						// variable cell never leak into another.
						sdtVarProperties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable((string)sdtVarExColumn.GetPropertyValue("IsVisibleSDTVariable"), null, sdtVarExColumn.VariableName, null, sdtVarProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
				}
			}
		}
	}
}
