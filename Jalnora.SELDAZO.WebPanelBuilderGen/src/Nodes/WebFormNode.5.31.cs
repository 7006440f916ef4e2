/*
 * Generates source text into StringBuilders for a web form's refresh and start code. It emits
 * calls that reload SDT data for attribute groups and SDT grids, and it emits wizard load code.
 * The methods write lines such as "Do", "If/Else/EndIf" and "FromJSon" calls, filling in names
 * they get from Get and GetExtraVariable. The wizard helpers find the first WizardMain element,
 * and the SDT variable name they use depends on whether the form sits inside a wizard.
 * AppendWizardSDTLoad fills new collections with fields and referenced SDTs, then passes them to
 * helper methods in a fixed order. Two interface methods return fixed defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	/// <summary>
	/// Web Panel node definition
	/// </summary>
	[VariableDef("Message", VariableVisibilityType_Enum.ServerLocal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ServerLocal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ServerLocal, "Window", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ServerLocal, "TrnContextAtt", false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ServerLocal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ServerLocal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ServerLocal, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ServerLocal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ServerLocal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ServerLocal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("RefreshPage", MethodType_Enum.IndirectCall, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ServerLocal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ServerLocal, "HttpRequest", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.IndirectCall, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.IndirectCall, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ServerLocal, "ControlsListItem", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ServerLocal, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ServerLocal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ServerLocal, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ServerLocal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ServerLocal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ServerLocal, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ServerLocal, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ServerLocal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ServerLocal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ServerLocal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ServerLocal, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ServerLocal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ServerLocal, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ServerLocal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ServerLocal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ServerLocal, "WizardItemInCollection", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ServerLocal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ServerLocal, "PopOverControlsItem", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.IndirectCall, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ServerLocal, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends one "Do <UserSDTLoad>" call for each Attributes descendant that has a UserSDT
		// and a non-empty SDTList. Each call begins with CRLF, so successive calls land on
		// separate lines after any text already in sbRefresh. For example, with two Attributes
		// nodes, one whose UserSDT is null and one whose SDTList holds three entries, exactly one
		// Do line is added.
		[MethodImpl(MethodImplOptions.NoInlining)]void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attrNode in SelectElements(".//Attributes"))
			{
				// A node with no user SDT is skipped before its SDTList is read, so SDTList is
				// only checked on nodes that have a user SDT.
				if (attrNode.UserSDT == null)
				{
					continue;
				}
				if (attrNode.SDTList.Any())
				{
					sbRefresh.AppendFormat("\r\nDo {0}", attrNode.Get("UserSDTLoad"));
				}
			}
		}

		// Emits the refresh code for one grid, but only for an SDT grid whose data is not loaded
		// by the user; every other grid adds nothing, not even the leading blank line. The
		// appended pieces come in this order: save selection, filter summary, the UserSDTLoad
		// call, delete code, the no-results toggle, then paging. The no-results check reads the
		// SDT's Count, so it has to follow the load call.
		[MethodImpl(MethodImplOptions.NoInlining)]void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
				return;

			if (baseGridNode.IsLoadedByUser)
				return;

			sbRefresh.AppendLine();

			// Selection code goes in before the load call, so it is emitted ahead of the line that
			// refills the SDT.
			if (baseGridNode.AllowSelection)
			{
				baseGridNode.AppendSaveSelectionCode(sbRefresh);
			}

			if (baseGridNode.AllowFilter)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.Get("UpdateFilterSummary"));
			}

			sbRefresh.AppendLine("Do " + baseGridNode.Get("UserSDTLoad"));

			// Delete code is added only when deletion is allowed and OnDeleteEvent is false.
			if (baseGridNode.AllowDelete && !baseGridNode.OnDeleteEvent)
			{
				baseGridNode.AppendDeleteCode(sbRefresh);
			}

			// The visibility block is written when either flag is set, but the extra blank line
			// before it appears only when ShowNoResultsFoundMessage is true.
			if (baseGridNode.ShowNoResultsFoundMessage || baseGridNode.OnEmptyResultEvent)
			{
				if (baseGridNode.ShowNoResultsFoundMessage)
				{
					sbRefresh.AppendLine();
				}
				// The no-results table is shown only on the first page with zero rows. For
				// example, page 1 with Count 0 makes it visible, while page 2 with Count 0 or page
				// 1 with Count 5 hides it.
				sbRefresh.AppendLine("If &" + (string)baseGridNode.Get("CurrentPage") + " = 1 and &" + (string)baseGridNode.Get("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.Get("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.Get("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}

			// Paging controls are updated last, after the load and the visibility toggle.
			if (baseGridNode.AllowPaging)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.Get("UpdatePagingControls"));
			}
		}

		// Returns null for every method, so this node supplies no parameter text.
		[MethodImpl(MethodImplOptions.NoInlining)]public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
			
		}

		// Always returns false, whatever method is passed.
		[MethodImpl(MethodImplOptions.NoInlining)]public bool KeepUserParameters(MethodDefAttribute method)
		{
			bool result = false;
			return result;
		}

		// Passes start-code generation to the first WizardMain element. When there is none,
		// nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMain = GetWizardMainNode();
			if (wizardMain != null)
			{
				wizardMain.AppendWizardMainStartCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]internal int GetWizardNodesQuantity()
		{
			// The pattern is "//WizardMain", with no leading dot, unlike the ".//Attributes"
			// search above. Count walks the whole sequence.
			IEnumerable<BaseDesignerNode> multiSelElements = SelectElements("//WizardMain");
			return multiSelElements.Count<BaseDesignerNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]internal WizardMainNode GetWizardMainNode()
		{
			// The "as" cast gives null both when no element matches and when the match is not a
			// WizardMainNode, so callers cannot tell these two cases apart.
			WizardMainNode wizardMain = SelectFirstElement("//WizardMain") as WizardMainNode;
			return wizardMain;
		}

		// Resolves the name in priority order. Inside a wizard it uses the WizardMainSDT extra
		// variable. Otherwise it uses the WizardMain node's WizardSDT value. With neither, it
		// returns null, which callers must handle.
		[MethodImpl(MethodImplOptions.NoInlining)]string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
			{
				return (string)GetExtraVariable("WizardMainSDT");
			}
			if (GetWizardMainNode() != null)
			{
				// GetWizardMainNode runs its search again here instead of reusing the result from
				// the check above.
				return (string)GetWizardMainNode().Get("WizardSDT");
			}
			else
			{
				return null;
			}
		}
		
		// Outside a wizard, nothing is emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (IsInsideWizard())
			{
				// Emits a line that fills the wizard SDT from the serialized wizard data. For
				// example, if the extra variables resolve to "WizardMainSDT" and "WizardData", the
				// line reads "&WizardMainSDT.FromJSon(&WizardData)".
				sb.AppendLine("&" + (string)GetExtraVariable("WizardMainSDT") + ".FromJSon(&" + (string)GetExtraVariable("WizardData") + ")");
			}
		}

		// Builds the wizard SDT load code in four appends. First come plain variables, then
		// attributes from the step-referenced SDTs, then layout variables that combine the plain
		// variables with those step SDTs, and last the grid fields with the SDTs referenced by the
		// wizard.
		[MethodImpl(MethodImplOptions.NoInlining)]internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			BaseCollection<string> plainVariables;
			BaseCollection<string> gridFields;

			BaseCollection<ReferencedSDT> referencedSDTSteps;
			BaseCollection<ReferencedSDT> referencedSDTWizard;

			plainVariables = new BaseCollection<string>();
			gridFields = new BaseCollection<string>();

			// GetWizardSDTFields fills both new collections in place. The plain variables are used
			// twice below, and the grid fields are used only in the final grid append.
			GetWizardSDTFields(plainVariables, gridFields);
			AppendPlainVariablesWizardSDTLoad(sb, plainVariables);

			referencedSDTSteps = new BaseCollection<ReferencedSDT>();
			referencedSDTWizard = new BaseCollection<ReferencedSDT>();

			// This call fills both collections as well. The step-referenced SDTs feed the two
			// plain appends, and the wizard-referenced SDTs are used only for grids.
			GetAllReferencedSDTs(referencedSDTSteps, referencedSDTWizard);

			AppendPlainAttributesSDTWizardSDTLoad(sb, referencedSDTSteps);
			AppendPlainLayoutVariablesWizardSDTLoad(sb, plainVariables, referencedSDTSteps);

			AppendGridsVariablesWizardSDTLoad(sb, gridFields, referencedSDTWizard);
		}
	}
}
