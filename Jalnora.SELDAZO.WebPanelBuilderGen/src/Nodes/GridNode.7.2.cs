/*
 * Generates code fragments for a designer grid node. The class attributes declare the helper
 * variables, controls, events and subroutines that the grid needs. Their names are templates
 * containing {InternalName}. Each method marked as an implementer returns the body text for one of
 * those declared methods, or null when its feature is off or there is nothing to emit. The column
 * show/hide body reads variable names from the enclosing WebFormNode. The OnLineActivate event and
 * subroutine share one condition, so the event's Do and the subroutine it calls are generated
 * together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Strategies;

using Artech.Udm.Framework.Model;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.GXplorer.Common;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Logger;
using Jalnora.SELDAZO.Common.SDT;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.Common.Graph;

using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Action;
using Jalnora.SELDAZO.ObjectDesigner.Tagging;
using Jalnora.SELDAZO.ObjectDesigner.Resource;

using LanviRa.Utils;

using Attr = Jalnora.SELDAZO.ObjectDesigner.Generator.AttributeDefAttribute;
using AttrType = Jalnora.SELDAZO.ObjectDesigner.Generator.AttributeType_Enum;
using AttrVisibility = Jalnora.SELDAZO.ObjectDesigner.Generator.AttributeVisibilityType_Enum;
using Method = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVis = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using Control = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;
using ControlType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ControlVis = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using Variable = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;
using VariableType = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableType_Enum;
using VariableVis = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// Every technical variable, control and method name below embeds the grid's internal name
	// through the {InternalName} placeholder, so two grids on one panel get distinct names.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]

	[Variable("GridMetadataColumnGroup", VariableVis.Technical, "GridMetadataColumnGroup_{InternalName}", true)]
	[Variable("GridMetadataActionGroup", VariableVis.Technical, "GridMetadataActionGroup_{InternalName}", true)]
	[Variable("GridOrders", VariableVis.Technical, "GridOrders_{InternalName}", true)]
	[Variable("GridMetadataColumn", VariableVis.Technical, "GridMetadataColumn_{InternalName}", true)]
	[Variable("GridOrder", VariableVis.Technical, "GridOrder_{InternalName}", true)]
	[Variable("GridMetadata", VariableVis.Technical, "GridMetadata_{InternalName}", true)]
	[Variable("SelectedColumnOrder", VariableVis.Technical, "SelectedColumnOrder_{InternalName}", true)]
	[Variable("SelectedOrderBy", VariableVis.Technical, "SelectedOrderBy_{InternalName}", true)]
	[Variable("FreezeColumnTitles", VariableVis.Technical, "FreezeColumnTitles_{InternalName}", true)]
	[Variable("ExcelFileName", VariableVis.Technical, "ExcelFileName_{InternalName}", true)]
    [Variable("ErrorMesasge", VariableVis.Technical, "ExcelErr_{InternalName}", true)]
    [Control("ColumnFilterSections", ControlType.Container, ControlVis.Technical, "ColumnFilterSections_{InternalName}", false)]
	[Control("SelectColumns", ControlType.Container, ControlVis.Technical, "SELDAZOSelectColumns{InternalName}", false)]
	[Control("FreezeColumnTitlesControlContainer", ControlType.Container, ControlVis.Technical, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[Control("ExtendedGridUC", ControlType.Container, ControlVis.Technical, "ExtendedGridUC_{InternalName}", false)]
	[Control("OrderByUC", ControlType.Container, ControlVis.Technical, "ExtendedGridUC_{InternalName}", false)]
	[Control("ExportToCsvControl", ControlType.Container, ControlVis.Technical, "ExportToCsv_{InternalName}", false)]
	[Control("ExportControl", ControlType.Container, ControlVis.Technical, "Export_{InternalName}", false)]
	[Control("ImportFromCsvCtl", ControlType.Container, ControlVis.Technical, "ImportFromCsvControl_{InternalName}", false)]

	[Method("OnLineActivateEvent", MethodType.Event, MethodVis.Technical, "{InternalName}.OnLineActivate", true)]
	[Method("OnLineActivateSubroutine", MethodType.Subroutine, MethodVis.PublicNoInitialTab, "'U_OnLineActivate({InternalName})'", true)]
	[Method("ColumnOrderChanged", MethodType.Event, MethodVis.Technical, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[Method("OrderByUCClick", MethodType.Event, MethodVis.Technical, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[Method("ExportEvent", MethodType.Event, MethodVis.Technical, "'Export_{InternalName}'", true)]
	[Method("ExportToCsvEvent", MethodType.Event, MethodVis.Technical, "'ExportToCsv_{InternalName}'", true)]
	[Method("ImportFromCsv", MethodType.Event, MethodVis.Technical, "'ImportFromCsv_{InternalName}'", true)]
	[Method("HideShowColumns", MethodType.Subroutine, MethodVis.Technical, "'E_HideShowColumns({InternalName})'", true)]
	[Method("SelectColumns", MethodType.Event, MethodVis.Technical, "'E_SelectColumns({InternalName})'", true)]
	[Method("ApplyGridConfiguration", MethodType.Subroutine, MethodVis.Technical, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[Method("ApplyFreezeColumnTitles", MethodType.Subroutine, MethodVis.Technical, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator {

		#region Method Implementers 
		// Builds code that first makes every column visible and then hides those whose saved
		// configuration says ShowAttribute = False. Nothing is emitted unless runtime column
		// selection is enabled and ShouldGenerateRuntimeColumnSelection reports columns to handle.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			// This early exit skips the column lookup entirely when runtime column selection is
			// disabled.
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			IEnumerable<AttributeNode> attributes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVariables;
			// The three out sequences are read only on the true branch.
			if (ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdtVariables))
			{
				// caseStatementIn collects the whole result in order: visibility resets, the save
				// call, then the loop that holds the Case branches.
				StringBuilder caseStatementIn = new StringBuilder();
				// The method needs a WebFormNode ancestor, because the GridColumn and
				// GridConfiguration variable names are read from it for the save call and the
				// loop, even when no columns are listed.
				WebFormNode webform = FindParentByType(typeof(WebFormNode)) as WebFormNode;
				caseStatementIn.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// caseStatementOut gathers one Case branch per column, and these are later nested
				// inside the generated Do Case.
				StringBuilder caseStatementOut = new StringBuilder();

				foreach (AttributeNode att in attributes)
				{
					// The control name is the attribute's name property joined to the grid name.
					// For example, Cust on grid Grid1 gives Cust + Grid1 = CustGrid1.Visible =
					// true.
					caseStatementIn.AppendLine(att.GetPropertyValueStr(AttributePropertyDefinitionNames.HASH_ATTPROP_ATTNAME) + this.InternalName + ".Visible = true");
					// When GenerateRuntime is set, each visibility change also updates that
					// column's IsVisibleVariable, so the flag and the control stay in step.
					if (this.GenerateRuntime)
					{
						caseStatementIn.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = true");
					}
					// The Case key is the attribute's Name, compared with the AttributeName stored
					// for each saved column.
					caseStatementOut.AppendLine("Case &" + webform.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"" + att.Name + "\"");
					caseStatementOut.AppendLine(att.GetPropertyValueStr(AttributePropertyDefinitionNames.HASH_ATTPROP_ATTNAME) + this.InternalName + ".Visible = False");
					if (this.GenerateRuntime)
					{
						caseStatementOut.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = false");
					}
				}

				foreach (VariableNode vNode in variables)
				{
					caseStatementIn.AppendLine("&" + vNode.Variable + ".Visible = true");
					if (this.GenerateRuntime)
					{
						caseStatementIn.AppendLine("&" + vNode.GetPropertyValueStr("IsVisibleVariable") + " = true");
					}
					// Variable columns are keyed with a leading &, as in "&Total", so they cannot
					// match an attribute column of the same name.
					caseStatementOut.AppendLine("Case &" + webform.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"&" + vNode.Name + "\"");
					caseStatementOut.AppendLine("&" + vNode.Variable + ".Visible = False");
					if (this.GenerateRuntime)
					{
						caseStatementOut.AppendLine("&" + vNode.GetPropertyValueStr("IsVisibleVariable") + " = false");
					}
				}

				// This explicit enumerator inside using behaves like a foreach: it is disposed
				// even if an AppendLine throws.
				IEnumerator<SDTVariableNode> enumSDTVar = sdtVariables.GetEnumerator();
				using (enumSDTVar)
				{
					while (enumSDTVar.MoveNext())
					{
						SDTVariableNode sdtVar = enumSDTVar.Current;
						// The SDT column's Variable value is written as-is, with no & prepended,
						// unlike the VariableNode case above.
						caseStatementIn.AppendLine(sdtVar.Variable + ".Visible = true");
						if (this.GenerateRuntime)
						{
							caseStatementIn.AppendLine("&" + sdtVar.GetPropertyValueStr("IsVisibleSDTVariable") + " = true");
						}
						// SDT columns are keyed with an "SDT:" prefix, keeping them apart from
						// attribute and & keys.
						caseStatementOut.AppendLine("Case &" + webform.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"SDT:" + sdtVar.Name + "\"");
						caseStatementOut.AppendLine(sdtVar.Variable + ".Visible = False");
						if (this.GenerateRuntime)
						{
							caseStatementOut.AppendLine("&" + sdtVar.GetPropertyValueStr("IsVisibleSDTVariable") + " = false");
						}
					}
				}

				// The save call comes after every column has been made visible and before the
				// hiding loop, which reads the same configuration variable that the save call
				// receives.
				caseStatementIn.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webform.GetPropertyValueStr("GridConfiguration") + ", false)");
				caseStatementIn.AppendLine("For &" + webform.GetPropertyValueStr("GridColumn") + " in &" + webform.GetPropertyValueStr("GridConfiguration") + ".GridColumns");
				caseStatementIn.AppendLine("If &" + webform.GetPropertyValueStr("GridColumn") + ".ShowAttribute = False");
				caseStatementIn.AppendLine("Do Case");
				// The Case branches built above are inserted here, so only saved columns with
				// ShowAttribute False reach a branch that hides them.
				caseStatementIn.AppendLine(caseStatementOut.ToString());
				caseStatementIn.AppendLine("EndCase");
				caseStatementIn.AppendLine("EndIf");
				caseStatementIn.AppendLine("EndFor");
				return caseStatementIn.ToString();
			}
			// Reached when column selection is enabled but there are no columns to generate.
			return null;
		}

		// Emits the popup call only when column selection is allowed, GenerateRuntime is off and
		// ShouldGenerateAllowRuntimeColumnSelection agrees. The popup receives the program name
		// and this grid's name, and a refresh follows it.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue() && !this.GenerateRuntime && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder retBuilder = new StringBuilder();
				retBuilder.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
				retBuilder.AppendLine("refresh");
				return retBuilder.ToString();
			}
			return null;
		}

		// Returns an empty string rather than null when enabled, so the subroutine is declared
		// with an empty body. It uses the same condition as the event below, so the event's Do
		// never names a subroutine that was not generated.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				// The subroutine name is looked up by its key instead of being written here, so it
				// follows the Method attribute's name template for this grid.
				return "Do " + GetMethodName("OnLineActivateSubroutine");
			}
			// With selection or the OnLineActivate option off, no event is produced.
			return null;
		}
		#endregion
	}
}
