/*
 * Builds the generated code text for a web form node: the class attributes declare the variables,
 * controls and methods the node registers, and the methods append statements such as Do calls,
 * Visible assignments and If/Else blocks to a caller's StringBuilder. Grid refresh code takes one
 * of two shapes: SDT grids get paging, filter and tooltip updates, while other grids wrap their
 * load routine in an empty-result check. Wizard helpers look up the first WizardMain node and
 * either restore the wizard SDT from JSON or emit its initialization. AppendWizardSDTLoad first
 * gathers field collections from the form, then hands them to its append helpers in a fixed order.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Options;
using Artech.Common.Framework.TaskList;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Escher;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Transaction.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.NodeHelp;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.UDM.Framework;
using Artech.Udm.Framework;
using LanviRa.ExportImportHelper;
using LanviRa.ExportImportHelper.Helpers;
using LanviRa.ExportImportHelper.Storages;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.ActivityLogs;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a key with a separate name string, and the two can differ, as with
	// ContextualHelpControlsList and ControlsList, or SelectedByDefault and
	// GridColumnSelectedByDefault.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.DontRegisterInRules, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.DontRegisterInRules, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.DontRegisterInRules, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DontRegisterInRules, "TrnContextAtt", false)]

	// Control table
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "TableConditionalConfirm", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "PopOver_Section", true)]

	// Method
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.DontRegisterInRules, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.DontRegisterInRules, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Builder, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.DontRegisterInRules, "'U_OpenPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Builder, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

	//PopOver
	[ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.HeaderAndBody, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Builder, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Builder, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]

	//Wizard
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Builder, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.DontRegisterInRules ,"'U_WizardConfirm'",true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DontRegisterInRules, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DontRegisterInRules, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DontRegisterInRules, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.DontRegisterInRules, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DontRegisterInRules , "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DontRegisterInRules, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DontRegisterInRules, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.DontRegisterInRules, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DontRegisterInRules, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DontRegisterInRules, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DontRegisterInRules, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DontRegisterInRules, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DontRegisterInRules, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DontRegisterInRules, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.DontRegisterInRules, "CurrentColumn", true)]
	[VariableDef("GridColumn",VariableVisibilityType_Enum.DontRegisterInRules, "GridColumn", true)]

	[MethodDef("Start", MethodType_Enum.Builder, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Builder, MethodVisibilityType_Enum.Private, "Refresh", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DontRegisterInRules, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.DontRegisterInRules, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.DontRegisterInRules, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.DontRegisterInRules, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DontRegisterInRules, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.DontRegisterInRules, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DontRegisterInRules, "WizardItemIndex", true)]

	//Wizard
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DontRegisterInRules, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DontRegisterInRules, "WizardItemInCollection", true)]

	//PopOver
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DontRegisterInRules, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DontRegisterInRules, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DontRegisterInRules, "PopOverSelectedUrl", true)]
	//Export/Import
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : 
		BaseDesignerRootNode, 
		IVariablesGenerator, 
		IMethodsGenerator, 
		IWebFormGenerator, 
		IRulesGenerator, 
		IGetCommands, 
		INodeGetDefaultValue, 
		IAbstractWebFormGenerator, 
		ISelectWebFormGenerator, 
		INodeIsVisibleProperty,
		WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, 
		IDynamicVariablesGenerator,
		ILanviRaPreview,
		Common.Helpers.PopOver.IPopOverGenerator,
		Common.IForm
	{
		#region Variables generation

		#region CodeUpdateAttributesSDTRoutines
		// Walks every Attributes node below this one that names a UserSDTLoad routine, and adds a
		// call to that routine to the refresh code.
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode loadAttributes in base.SelectElements(".//Attributes"))
			{
				if (loadAttributes.UserSDTLoad != null)
				{
					// The template is read through this node, not through the Attributes node in
					// the loop, so every iteration gets the same result.
					KeyValuePair<int, int>[] arrayTemplate = GetDataSourceArrayTemplate();
					if (arrayTemplate != null)
					{
						// Only a single-entry template adds the call; a null template, or one with
						// zero or several entries, adds nothing.
						if (arrayTemplate.Length == 1)
						{
							// The call is written with a leading line break rather than a trailing
							// one, so each Do statement starts on its own line even if the builder
							// did not end with a newline.
							sbRefresh.AppendFormat("\r\nDo {0}", loadAttributes.UserSDTLoad);
						}
					}
				}
			}
		}
		#endregion CodeUpdateAttributesSDTRoutines

		#region CodeUpdateSDTRoutines
		// Appends the refresh statements for one grid, choosing the shape by grid type; nothing at
		// all is written when this node's parent is a GridColumnsNode.
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (!(base.GetParent() is GridColumnsNode))
			{
				// For SDT grids, each refresh starts by hiding the no-results table, then
				// optionally adds the filter summary and paging routines, the page size combo
				// update and the column tooltip update, in that order.
				if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
				{
					if (baseGridNode.NoResultsFoundTableName != null)
					{
						// A null table name means the grid has no no-results table, so no Visible
						// statement is emitted for it.
						sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
					}

					if (this.HasFiltersNode(baseGridNode))
					{
						sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
					}

					if (this.HasSupportedPageControlNode(baseGridNode))
					{
						sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls);
					}

					UpdatePageSizeCombo(baseGridNode, sbRefresh);

					if (HasColumnTooltips(baseGridNode))
					{
						UpdateColumnTooltips(baseGridNode, sbRefresh);
					}
				}
				else
				{
					// ShouldAddIfElseCode is called here and again for the EndIf below, and both
					// calls must return the same answer or the generated If block is left
					// unbalanced.
					if (ShouldAddIfElseCode(baseGridNode))
					{
						// For example, with CurrentPage "Page" and SDTVariable "List", this writes
						// "If &Page = 1 and &List.Count = 0", so the empty-result branch only runs
						// on the first page when the collection is empty.
						sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
						if (baseGridNode.NoResultsFoundTableName != null)
						{
							// When both conditions hold, the no-results table is shown; the load
							// routine then sits in the Else branch, so it runs only when the list
							// is not an empty first page.
							sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
						}
						sbRefresh.AppendLine("Else");
					}
					// Without the If/Else wrapper, the load routine is called on every refresh.
					sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
					if (ShouldAddIfElseCode(baseGridNode))
					{
						sbRefresh.AppendLine("EndIf");
					}
				}
			}
		}
		#endregion CodeUpdateSDTRoutines

		// Returns null for every method definition, so this node supplies no parameter text.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits the wizard's variable initialization only when the form contains a WizardMain
		// node; otherwise the builder is left unchanged.
		void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendWizardMainVariableInit(sb);
			}
		}

		// The path begins with // rather than the .// used in CodeUpdateAttributesSDTRoutines, so
		// in XPath terms it counts every WizardMain node in the whole tree, not just those below
		// this node.
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count;
		}

		internal WizardMainNode GetWizardMainNode()
		{
			// Yields the first WizardMain match, and null when there is none or when that first
			// match is not a WizardMainNode.
			return this.SelectElements("//WizardMain").FirstOrDefault() as WizardMainNode;
		}

		// Inside a wizard step, the step's own WizardMainSDT variable is used; otherwise the main
		// node's WizardSDT is used, and null is returned when the form has no wizard.
		private string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
				return WizardMainSDT;
			else if (GetWizardMainNode() != null)
				return GetWizardMainNode().WizardSDT;
			else
				return null;
		}

		// Only inside a wizard step, emits a statement that refills the wizard SDT from the JSON
		// held in the WizardData variable, so each step starts from the data passed to it.
		void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (IsInsideWizard())
				sb.AppendLine("&" + WizardMainSDT + ".FromJSon(&" + this.WizardData + ")");
		}

		// Writes the load code for the wizard SDT in three groups: plain variables, attributes
		// together with layout variables, and grids.
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// Variables
			BaseCollection<string> AttributesCollection = new BaseCollection<string>();
			// Grid variables are collected separately here so that they are written only in the
			// grid step at the end.
			BaseCollection<string> gridVariables = new BaseCollection<string>();
			// GetWizardSDTFields fills both collections, and they must be filled before any of the
			// append calls below read them.
			GetWizardSDTFields(AttributesCollection, gridVariables);
			AppendPlainVariablesWizardSDTLoad(sb, AttributesCollection);

			// Attributes
			BaseCollection<ReferencedSDT> fieldsCollection = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> listOfReferencedSDTnames = new BaseCollection<ReferencedSDT>();
			// Fills both the field list and the list of referenced SDT names; the grid step at the
			// end needs the names list.
			GetAllReferencedSDTs(fieldsCollection, listOfReferencedSDTnames);
			AppendPlainAttributesSDTWizardSDTLoad(sb, fieldsCollection);
			// This step reads both the variable collection and the field collection, so it has to
			// come after both gathering calls.
			AppendPlainLayoutVariablesWizardSDTLoad(sb, AttributesCollection, fieldsCollection);

			// Grids
			AppendGridsVariablesWizardSDTLoad(sb, gridVariables, listOfReferencedSDTnames);
		}
	}
	#endregion Variables generation
}
