/*
 * Generates settings content for a grid node in a web panel designer, where runtime column
 * selection can add a visibility toggle for each hideable column. ShouldGenerateGridSettings
 * decides whether a settings section is produced at all, and AppendGridContentSettingsAbstractForm
 * writes that section's markup into a shared StringBuilder after the base class has written its
 * own part. The class-level attributes declare the controls, variables, events and subroutines
 * that belong to each grid instance, with names built from templates keyed on the grid's
 * InternalName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region GridGen

	// Each template's {InternalName} placeholder is replaced by the node's internal name, so a
	// grid named Grid1 yields a control named GridFiltersUC_Grid1. Two grids in one panel
	// therefore get distinct members, provided their internal names differ.
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "GridFiltersUC_{InternalName}", false)]

	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "GridTotalsUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "ColumnFilterSections_{InternalName}", false)]

	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Content, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Content, "ExcelFileName_{InternalName}", true)]

	[VariableDef("GridTotal", VariableVisibilityType_Enum.Content, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Content, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Content, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Content, "GridColumn_{InternalName}", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Content, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Metadata, "'ToggleContentView_{InternalName}'", true)]

	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "Export_{InternalName}", false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Content, "'E_SelectColumns({InternalName})'", true)]

	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "K2BSelectColumns{InternalName}", false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Content, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Content, "OrderByUC_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Content, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Content, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Content, "GridOrders_{InternalName}", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Content, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Content, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Decides whether the grid settings section is generated, extending the base decision
		// without narrowing it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)base.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// When the base class already requires settings, the result is true regardless of
			// layout, web behavior or column selection.
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}

			// Beyond the base case, settings are only added for adaptive layouts.
			if (!settings.AdaptiveLayout)
			{
				return false;
			}

			// Only panels whose web behavior is exactly Web qualify; any other generator value
			// yields false here.
			if ((base.DesignerPart.Part as WebFormNode).WebBehavior != WebFormGenerators_Enum.Web)
			{
				return false;
			}

			// With adaptive layout and Web behavior both present, the column-selection flag alone
			// decides; for example, adaptive Web with AllowRuntimeColumnSelection false returns
			// false.
			return AllowRuntimeColumnSelection;
		}

		// Appends the settings form content, with the base content first and the per-column
		// visibility rows after it in the same builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			// Without runtime column selection the output is exactly what the base class wrote.
			if (!AllowRuntimeColumnSelection)
			{
				return;
			}

			IEnumerable<AttributeNode> attributeNodes;
			IEnumerable<VariableNode> variableNodes;
			IEnumerable<SDTVariableNode> sdtVariableNodes;
			// Three separate lists of hideable columns are filled, one per column node kind, and
			// each child below is checked against the list for its own kind.
			GetHideableColumns(out attributeNodes, out variableNodes, out sdtVariableNodes);

			// Rows are emitted in the order of the grid's column children, not in the order of the
			// hideable lists. Columns that appear in no list produce no row.
			foreach (BaseDesignerNode childNode in this.GetChildByType<GridColumnsNode>().Children)
			{
				// Each row has two cells: a text block captioned with the column description, then
				// the column's visibility variable.
				if (childNode is AttributeNode && attributeNodes.Contains(childNode as AttributeNode))
				{
					AttributeNode attributeNode = childNode as AttributeNode;

					sb.Append(WebLayoutHelper.BeginRow());
					sb.Append(WebLayoutHelper.BeginCell());
					sb.Append(WebLayoutHelper.TextBlock(attributeNode.GetControlName("RunTimeSelectionTextBlock"), null, attributeNode.Description));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					// The label position is set to None because the caption text block in the
					// first cell already serves as the label.
					Dictionary<string, object> htmlPropertiesAttribute = new Dictionary<string, object>();
					htmlPropertiesAttribute["labelPosition"] = "None";

					sb.Append(WebLayoutHelper.Variable(attributeNode.GetVariableName("IsVisibleVariable"), null,
						attributeNode.Description, null, htmlPropertiesAttribute));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.EndRow());
				}

				// Variable columns follow the same row layout but use a different control-name key
				// for their text block, so their generated control names stay distinct from
				// attribute columns.
				if (childNode is VariableNode && variableNodes.Contains(childNode as VariableNode))
				{
					VariableNode variableNode = childNode as VariableNode;

					sb.Append(WebLayoutHelper.BeginRow());
					sb.Append(WebLayoutHelper.BeginCell());
					sb.Append(WebLayoutHelper.TextBlock(variableNode.GetControlName("VarRunTimeSelectorTextBlock"), null, variableNode.Description));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> htmlPropertiesVariable = new Dictionary<string, object>();
					htmlPropertiesVariable["labelPosition"] = "None";

					sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableName("IsVisibleVariable"), null,
						variableNode.Description, null, htmlPropertiesVariable));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.EndRow());
				}

				// SDT variable columns use their own text block key and a separate
				// visibility-variable key, IsVisibleSDTVariable, instead of IsVisibleVariable.
				if (childNode is SDTVariableNode && sdtVariableNodes.Contains(childNode as SDTVariableNode))
				{
					SDTVariableNode variableNode = childNode as SDTVariableNode;

					sb.Append(WebLayoutHelper.BeginRow());
					sb.Append(WebLayoutHelper.BeginCell());
					sb.Append(WebLayoutHelper.TextBlock(variableNode.GetControlName("RunTimeSelectorTextBlock"), null, variableNode.Description));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> htmlPropertiesVariable = new Dictionary<string, object>();
					htmlPropertiesVariable["labelPosition"] = "None";

					// The visibility variable is bound by the name the node derives from this key,
					// so the key must match the one used when that variable is declared.
					sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableName("IsVisibleSDTVariable"), null,
						variableNode.Description, null, htmlPropertiesVariable));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.EndRow());
				}
			}
		}
	}
	#endregion
}
