/*
 * Generates web form script text by appending lines to a StringBuilder that the caller owns.
 * Refresh code reloads SDT-backed attribute groups and SDT grids, and wizard code either reads the
 * wizard data at start or loads the wizard SDT from the form's fields. All wizard helpers find the
 * WizardMain element with a path query and do nothing, or return null, when there is none.
 * AppendWizardSDTLoad first gathers field and SDT lists, then passes them to append steps in a
 * fixed order, and that order is the order of the generated lines.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.MVC;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Core.Interop.Extended;
using Artech.Common.Helpers.Text;
using Artech.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Custom, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Custom, "InCollection")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Custom, "GridState")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Custom, "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Custom, "ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Custom, "ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Custom, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Custom, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlProperty, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlProperty, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible=false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "I_ButtonConfirmNo")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "ContextHelpUserControl")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "Section_CondConf_Dialog")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "PopOver_Section")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "Section_CondConf_Dialog_Inner")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "TableConditionalConfirm")]
	[MethodDef("RefreshPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'")]
	[MethodDef("OpenPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlProperty, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlProperty, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.Custom, "PopOver_WC")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines (System.Text.StringBuilder sbRefresh) {
			// Each descendant Attributes element is checked in turn, and at most one load call is
			// emitted for each.
			foreach (AttributesNode atts in this.SelectElements(".//Attributes"))
			{
				// Groups that already name an attributes SDT are skipped, and so are groups whose
				// ExternalInformation() is false. Only the remaining groups get a call.
				if (atts.AttributesSDTName != null)
					continue;
				if (!atts.ExternalInformation())
					continue;
				// The routine name comes from the node's UserSDTLoad key. The leading line break
				// puts each call on its own line after whatever the builder already holds.
				sbRefresh.AppendFormatLine("\r\nDo {0}", atts["UserSDTLoad"]);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines (StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Only SDT grids get reload code, and grids with InheritsType set are skipped, so
			// every other grid adds nothing to sbRefresh.
			if (baseGridNode.Type != BaseGridNode.GridType_Enum.SDTGrid)
				return;
			if (baseGridNode.InheritsType)
				return;
			// A blank line separates this grid's block from earlier generated code.
			sbRefresh.AppendLine();
			// The lines run in the generated Refresh in the order they are appended here: filter
			// values, filter summary, the load routine, order, show-more check, no-results
			// visibility and paging controls.
			if (baseGridNode.HasFilters)
				baseGridNode.AppendLoadFilterValues(sbRefresh);
			if (baseGridNode.ShowFilterSummary)
				sbRefresh.AppendFormatLine("Do {0}", baseGridNode["UpdateFilterSummary"]);
			sbRefresh.AppendFormatLine("Do {0}", baseGridNode["UserSDTLoad"]);
			// Order loading is emitted only when the grid has orders that the user can change. A
			// fixed order adds nothing.
			if (baseGridNode.HasOrders && !baseGridNode.IsOrderFixed)
				baseGridNode.AppendLoadOrder(sbRefresh);
			if (baseGridNode.ShowMore)
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendCheckShowMore(sbRefresh);
			}
			if (baseGridNode.HasNoResultsFoundTable)
			{
				// The no-results table is shown only on the first page when the SDT collection is
				// empty. For example, CurrentPage 1 with Count 0 shows it, while CurrentPage 2
				// with Count 0, or CurrentPage 1 with Count 3, hides it.
				sbRefresh.AppendFormatLine("If &{0} = 1 and &{1}.Count = 0", baseGridNode["CurrentPage"], baseGridNode["SDTVariable"]);
				sbRefresh.AppendFormatLine("{0}.Visible = True", baseGridNode["NoResultsFoundTableName"]);
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendFormatLine("{0}.Visible = False", baseGridNode["NoResultsFoundTableName"]);
				sbRefresh.AppendLine("EndIf");
			}
			// Paging controls are updated last, after the load and no-results lines.
			if (baseGridNode.Paging)
				sbRefresh.AppendFormatLine("Do {0}", baseGridNode["UpdatePagingControls"]);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameter string is supplied for any method definition, and the argument is not
			// read.
			return null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method definition, whatever is passed.
			return false;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			// When the form has no WizardMain element, no start code is written.
			WizardMainNode wizardNode = GetWizardMainNode();
			if (wizardNode != null)
				wizardNode.AppendStartCode(sb);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			// The path starts with // rather than the .// used for Attributes, which in
			// XPath-style paths matches from the document root rather than only below this node.
			return this.SelectElements("//WizardMain").Count;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			// The as cast yields null both when nothing matches and when the match is not a
			// WizardMainNode, so callers must check for null.
			return this["//WizardMain"] as WizardMainNode;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetWizardSDTVariableName()
		{
			// A form inside a wizard uses its own WizardMainSDT variable. Otherwise the name comes
			// from the WizardMain element's WizardSDT key, and null is returned when neither
			// applies.
			if (IsInsideWizard())
				return (string)this["WizardMainSDT"];
			if (GetWizardMainNode() != null)
				return (string)GetWizardMainNode()["WizardSDT"];
			return null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			// At step start, the WizardData JSON text is loaded into the WizardMainSDT variable,
			// producing a line such as &A.FromJSon(&B) with the resolved names. Outside a wizard
			// nothing is emitted.
			if (IsInsideWizard())
				sb.AppendFormatLine("&{0}.FromJSon(&{1})", this["WizardMainSDT"], this["WizardData"]);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// Fresh collections are created on each call and handed to GetWizardSDTFields. The
			// foreign-key column list goes on to both the plain-variable and layout-variable
			// steps, and the grid field list goes only to the grid step.
			BaseCollection<string> wizardMetadataFKColumns = new BaseCollection<string>();
			BaseCollection<string> wizardGridFields = new BaseCollection<string>();

			GetWizardSDTFields(wizardMetadataFKColumns, wizardGridFields);
			AppendPlainVariablesWizardSDTLoad(sb, wizardMetadataFKColumns);

			// GetAllReferencedSDTs receives two separate lists. referencedSDTs is shared by the
			// attribute and layout steps, and referencedGAMGrids is used only by the grid step.
			BaseCollection<ReferencedSDT> referencedSDTs = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> referencedGAMGrids = new BaseCollection<ReferencedSDT>();

			GetAllReferencedSDTs(referencedSDTs, referencedGAMGrids);

			// The steps run in a fixed order: plain variables, then attributes SDTs, then layout
			// variables, then grids. The generated load lines appear in that same order.
			AppendPlainAttributesSDTWizardSDTLoad(sb, referencedSDTs);
			AppendPlainLayoutVariablesWizardSDTLoad(sb, wizardMetadataFKColumns, referencedSDTs);
			AppendGridsVariablesWizardSDTLoad(sb, wizardGridFields, referencedGAMGrids);
		}
	}
}
