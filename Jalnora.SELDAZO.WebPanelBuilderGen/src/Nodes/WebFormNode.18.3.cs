/*
 * Generates source text for the web form's events and subroutines, one method per slot declared by
 * the MethodDef attributes on the class. Each public generator carries a
 * BaseDesignerNodeMethodImplementer attribute whose id matches one of those MethodDef ids. The
 * wizard-confirm, modal-close, modal-cancelled and transaction-confirmed generators return null
 * when their feature is absent, while the pop-over generators pass the whole node to
 * PopOverHelper. The two private helpers pair SDT-based Attributes nodes with referenced SDTs and
 * write assignment lines into the WizardMainSDT variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in these attributes are the keys the methods below resolve:
	// GetVariableNameFromId("StepCompleted") or GetControlNameFromId("ModalWindow") look them up
	// here, and every BaseDesignerNodeMethodImplementer id, such as "UserWizardConfirm", matches a
	// MethodDef id in this list.
	[VariableDef("StepCompleted", VariableVisibilityType.MethodScope, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.MethodScope, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.MethodScope, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.MethodScope, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.MethodScope, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.MethodScope, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.MethodScope, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType.MethodScope, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.MethodScope, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.MethodScope, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.MethodScope, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.MethodScope, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType.MethodScope, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.MethodScope, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.MethodScope, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType.Control, ControlVisibilityType.Global, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.MethodScope, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.MethodScope, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.MethodScope, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.MethodScope, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType.Control, ControlVisibilityType.Global, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Extensible, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Extensible, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Extensible, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.User, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Extensible, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Extensible, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Global, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.MethodScope, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.MethodScope, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Control, ControlVisibilityType.Global, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Global, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.MethodScope, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.User, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Global, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Extensible, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType.Global, "ActivityList", true)]
	[MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.User, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Internal, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.User, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Global, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType.Control, ControlVisibilityType.Global, "PopOver_WC", true)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Extensible, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType.Control, ControlVisibilityType.Global, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType.Global, "GridState", true)]
	[ControlDef("PopOverSection", ControlType.Control, ControlVisibilityType.Global, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.MethodScope, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType.MethodScope, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.MethodScope, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.MethodScope, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.MethodScope, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.MethodScope, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.MethodScope, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Control, ControlVisibilityType.Global, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Control, ControlVisibilityType.Global, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.MethodScope, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType.Control, ControlVisibilityType.Global, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.MethodScope, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Global, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType.MethodScope, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.MethodScope, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.MethodScope, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.Global, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.MethodScope, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.MethodScope, "PopOverControls", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Scans every Attributes node under this one. It keeps each node that is based on a whole
		// SDT, with no level, and whose SDT appears among the given references. The result maps
		// that node to its matching reference, and is empty when no node qualifies or the
		// collection has no match.
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> relatedAttributes = new Dictionary<AttributesNode, ReferencedSDT>();
			foreach (AttributesNode attributesNode in SelectElements<AttributesNode>(".//Attributes"))
			{
				// Nodes bound to a level inside an SDT are skipped, so only nodes based on an
				// entire SDT can be paired with a reference.
				if (attributesNode.BasedOnSDT != null && String.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
				{
					// The SDT is resolved through the KB model of the form designer part, so the
					// comparison on the next line is between KB objects from that same model.
					SDT relatedSDT = attributesNode.BasedOnSDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
					// A null result means this SDT is not in the passed references, and the node
					// is left out of the map.
					ReferencedSDT referencedSDT = referencedSDTs.Find(r => r.SDT == relatedSDT);
					if (referencedSDT != null)
						relatedAttributes.Add(attributesNode, referencedSDT);
				}
			}
			// Each Attributes node is a key at most once, because Add would throw on a repeated
			// key.
			return relatedAttributes;
		}

		// Writes one assignment line per node-to-SDT pair from GetAttributesSDTWizardRelated. The
		// left side is the form's WizardMainSDT variable followed by the reference's ItemPath().
		// The right side is the SDTVariable name resolved on that Attributes node. For example, if
		// ItemPath() returned ".Customer" and the node's SDT variable were named CustomerSDT, the
		// line would be "&WizardMainSDT.Customer= &CustomerSDT".
		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> relatedAttributes = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attributesNode in relatedAttributes.Keys)
			{
				// Two different nodes resolve the names: the WizardMainSDT name comes from this
				// form, and the SDTVariable name comes from each Attributes node.
				sb.AppendLine(String.Concat("&", GetVariableNameFromId("WizardMainSDT"), relatedAttributes[attributesNode].ItemPath(), "= &", attributesNode.GetVariableNameFromId("SDTVariable")));
			}
		}

		// Outside a wizard this returns null. Inside one it returns a body made only of "//"
		// comment lines, which tell the user how to fill the subroutine.
		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			if (this.IsInsideWizard())
			{
				StringBuilder wizardConfirmBlock = new StringBuilder();
				wizardConfirmBlock.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				// The variable names are resolved by id rather than written literally, so the
				// guidance names the same variables the generator declares.
				wizardConfirmBlock.AppendLine(String.Concat("// Use this method to validate the step's contents, set the &", this.GetVariableNameFromId("StepCompleted"), " value to False if the user should stay in this step."));
				wizardConfirmBlock.AppendLine(String.Concat("// This method can also be used to load data onto the &", this.GetVariableNameFromId("WizardMainSDT"), " variable."));
				return wizardConfirmBlock.ToString();
			}
			return null;
		}

		// Passes the whole form node to PopOverHelper, which builds the text for the
		// activate-component event.
		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			return PopOverHelper.GeneratePopOverActivateComponent(this);
		}

		// Passes the form node to PopOverHelper for the clear-component event, in the same way as
		// the activate event above.
		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			return PopOverHelper.GeneratePopOverClearComponent(this);
		}

		// The close event is generated only when the form has a control with add item. The
		// ModalWindow and ModalWebComponent ids are resolved to their control names before they
		// are handed to AppendModalOnCloseEvent.
		[BaseDesignerNodeMethodImplementer("ModalWindowCloseEvent")]
		public string GenerateModalOnCloseEvent()
		{
			if (ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				AppendModalOnCloseEvent(sb, GetControlNameFromId("ModalWindow"), GetControlNameFromId("ModalWebComponent"));
				return sb.ToString();
			}
			return null;
		}

		// Builds one Do Case block with a case for each ControlInfo that is inside a transaction.
		// Cases for plain VariableNode values come first, then cases for SDTVariableNode values.
		// For example, two plain variables and one SDT variable give three cases, in that order.
		[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			if(ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				// The "//ControlInfo" path is searched from the root, unlike the ".//Attributes"
				// path above, which starts at this node. The Where filter has already checked the
				// type, so the "as" cast cannot yield null here.
				foreach (VariableNode transactionVar in SelectElements<ControlInfoNode>("//ControlInfo").
					Where(c => c.IsInTransaction && c.TransactionPropertyValue is VariableNode).
					Select(c => c.TransactionPropertyValue as VariableNode))
				{
					AppendCancelledCase(transactionVar, sb);
				}

				// This second pass keeps the SDT-variable cases after the plain-variable ones in
				// the generated text.
				foreach (SDTVariableNode items in SelectElements<ControlInfoNode>("//ControlInfo").
					Where(c => c.IsInTransaction && c.TransactionPropertyValue is SDTVariableNode).
					Select(c => c.TransactionPropertyValue as SDTVariableNode))
				{
					AppendCancelledCase(items, sb);
				}

				// EndCase is written even when no control matches, so the result is then an empty
				// "Do Case" / "EndCase" pair rather than null.
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		// Mirrors the cancelled event, with the same gate, the same two queries in the same order
		// and AppendConfirmedCase for each case. As a result, both global events list their cases
		// in matching sequence.
		[BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			if(ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				foreach (VariableNode transactionVar in SelectElements<ControlInfoNode>("//ControlInfo").
					Where(c => c.IsInTransaction && c.TransactionPropertyValue is VariableNode).
					Select(c => c.TransactionPropertyValue as VariableNode))
				{
					// Plain variables are handled here, and the loop below handles SDT variables,
					// just as in the cancelled event.
					AppendConfirmedCase(transactionVar, sb);
				}

				foreach (SDTVariableNode items in SelectElements<ControlInfoNode>("//ControlInfo").
					Where(c => c.IsInTransaction && c.TransactionPropertyValue is SDTVariableNode).
					Select(c => c.TransactionPropertyValue as SDTVariableNode))
				{
					AppendConfirmedCase(items, sb);
				}

				// As in the cancelled event, the block is closed even when it has no cases.
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}
	}
}
