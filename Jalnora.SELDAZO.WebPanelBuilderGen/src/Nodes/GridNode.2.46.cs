/*
 * Defines the designer node for a grid and the part of its generation that handles runtime column
 * visibility. The class attributes declare the methods, variables and controls tied to one grid,
 * each named from a pattern that embeds the grid's internal name. ShouldGenerateGridSettings
 * decides whether grid settings are produced at all, adding a column-maintenance case on top of
 * the base class's decision. AppendGridContentSettingsAbstractForm extends the base settings form
 * with one visibility selector per hideable column. Both overrides depend on
 * AllowRuntimeColumnSelection, so turning it off removes the extra settings case and the selectors
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Artech.Genexus.Common.Parts.SDTExpansion;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Artech.Genexus.Common.Expansion;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern below contains the {InternalName} token, so each generated method,
	// variable and control name includes this grid's internal name; for example, the GridOrder
	// variable is named from "GridOrder_{InternalName}".
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.DeclarationAndCall, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", useInternalName: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", useInternalName: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.DeclarationAndCall, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", useInternalName: true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", useInternalName: true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", useInternalName: true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", useInternalName: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", toBeIncluded: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", toBeIncluded: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", toBeIncluded: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", toBeIncluded: true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", toBeIncluded: true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", toBeIncluded: true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", toBeIncluded: true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", toBeIncluded: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", useInternalName: true)]
	[ControlDef("OrderByUC", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", toBeIncluded: true)]
	[ControlDef("ExportControl", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns true whenever the base class does; otherwise it needs all three of these: the
		// IncludeColumnsMaintenance setting, a root web form generator equal to the enum's default
		// value, and AllowRuntimeColumnSelection.
		public override bool ShouldGenerateGridSettings()
		{
			// The settings are read before the base check, and the cast requires Part to be a
			// FormDesignerPart even on the path where the base result alone decides.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The base check comes first, so a base result of true is returned even when column
			// maintenance is switched off.
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			if (!webPanelDesignerSettings.IncludeColumnsMaintenance)
			{
				return false;
			}
			// Any generator value other than the enum default stops the column-maintenance case
			// here.
			if ((Part.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
			{
				return false;
			}
			return AllowRuntimeColumnSelection;
		}

		// Writes the base settings content first, then, only when runtime column selection is
		// allowed, appends one column group per hideable column to the same builder.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (!AllowRuntimeColumnSelection)
			{
				return;
			}
			IEnumerable<AttributeNode> visibleHeadingAttributes;
			IEnumerable<VariableNode> visibleHeadingVariables;
			IEnumerable<SDTVariableNode> visibleHeadingSDTVariables;
			// The three sequences come back together and are only tested with Contains below, so
			// which columns appear is decided by GetHideableColumns while their order follows the
			// grid's columns.
			GetHideableColumns(out visibleHeadingAttributes, out visibleHeadingVariables, out visibleHeadingSDTVariables);
			// Iterating the columns node's children, rather than the hideable sets, keeps the
			// selectors in the same order as the grid's columns.
			foreach (BaseDesignerNode e in GetChildByType<GridColumnsNode>().Children)
			{
				// Each column group holds two rows: a heading cell with the column's full caption,
				// then the control bound to the column's visibility variable.
				if (e is AttributeNode attributeNode && visibleHeadingAttributes.Contains(attributeNode))
				{
					sb.AppendTrimmed(WebLayoutHelper.VarStartColumnGroup());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					// The cell class passed here differs from the ones used in the variable and
					// SDT branches below.
					sb.AppendTrimmed(WebLayoutHelper.VarHeadingCell(WebLayoutHelper.GetFormCellClasses(attributeNode, "RunTimeSelectionTextBlock"), null, attributeNode.GetAttributeFullCaption()));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					Dictionary<string, object> dictionary5 = new Dictionary<string, object>();
					// The bound variable's own label is suppressed because the caption is already
					// shown in the heading row just above.
					dictionary5.Add("labelPosition", "None");
					// The visibility variable's name is taken from the node's IsVisibleVariable
					// property and cast to string.
					sb.AppendTrimmed(WebLayoutHelper.Variable((string)attributeNode.GetProperty("IsVisibleVariable"), null, attributeNode.GetAttributeFullCaption(), null, dictionary5));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarEndColumnGroup());
				}
				// Variable columns get the same two-row structure as attribute columns, using the
				// variable's full caption.
				if (e is VariableNode variables && visibleHeadingVariables.Contains(variables))
				{
					sb.AppendTrimmed(WebLayoutHelper.VarStartColumnGroup());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					sb.AppendTrimmed(WebLayoutHelper.VarHeadingCell(WebLayoutHelper.GetFormCellClasses(variables, "VarRunTimeSelectorTextBlock"), null, variables.GetVariableFullCaption()));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
					dictionary2.Add("labelPosition", "None");
					// Like the attribute branch, this one reads the IsVisibleVariable property to
					// find the variable that controls visibility.
					sb.AppendTrimmed(WebLayoutHelper.Variable((string)variables.GetProperty("IsVisibleVariable"), null, variables.GetVariableFullCaption(), null, dictionary2));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarEndColumnGroup());
				}
				// SDT member columns follow the same layout, using their SDT full caption.
				if (e is SDTVariableNode sdtNode && visibleHeadingSDTVariables.Contains(sdtNode))
				{
					sb.AppendTrimmed(WebLayoutHelper.VarStartColumnGroup());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					sb.AppendTrimmed(WebLayoutHelper.VarHeadingCell(WebLayoutHelper.GetFormCellClasses(sdtNode, "RunTimeSelectorTextBlock"), null, sdtNode.GetSDTFullCaption()));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarStartRow());
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("labelPosition", "None");
					// SDT columns read their visibility variable from IsVisibleSDTVariable instead
					// of IsVisibleVariable.
					sb.AppendTrimmed(WebLayoutHelper.Variable((string)sdtNode.GetProperty("IsVisibleSDTVariable"), null, sdtNode.GetSDTFullCaption(), null, dictionary));
					sb.AppendTrimmed(WebLayoutHelper.VarEndRow());
					sb.AppendTrimmed(WebLayoutHelper.VarEndColumnGroup());
				}
			}
		}
	}
}
