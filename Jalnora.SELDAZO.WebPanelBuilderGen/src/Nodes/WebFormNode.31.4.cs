/*
 * Declares, through attributes on a partial root designer node, the controls, variables and
 * methods a web form contributes, and implements a few of its interface members.
 * GetRelatedTransactions builds a list of referenced structures from three sources in a fixed
 * order, funnelling each candidate through AddRelatedSDT. AddRelatedSDT skips entries with no SDT
 * or with an SDT already listed, and substitutes the activity-specific record when one exists.
 * GetGridThatImplements lazily filters descendant layout content down to grid implementers. The
 * pop-over members append variable definitions to the node's Variables collection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.SQLPattern;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities.Infrastructure;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LanviRa.Resources;

	// The attributes below form the node's declarative contract. Every ControlDef here passes
	// ControlVisibilityType_Enum.Never, and most VariableDef and MethodDef entries pair a key with
	// a visibility and a target name. Several names are quoted, such as "'U_OpenPage'", while
	// others are dotted, such as "K2BT_ModalWindow.OnClose". A few VariableDef entries give only a
	// key, and the filter-value names embed the literal token {InternalName}. Some keys differ
	// from their target names, for example StepCompleted maps to "WizardStepCompleted" and
	// ContextualHelpControlsList maps to "ControlsList", so lookups must use the key rather than
	// the emitted name.
	[NodeDefinition("WebForm", InternalNameVisible = false, Icon = typeof(Icons), IconImageName = "WebPanel", CaptionProperties = "Title")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "K2BT_ConfirmDialog")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "PopOver_UC")]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "K2BT_ModalWindow")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "K2BT_ModalWindowComponent")]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]

	// Object methods

	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "Refresh", false)]

	//Event methods

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Events, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Events, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Events, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Events, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Events, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Events, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]

	//PopOver lists
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Private Methods
		// An iterator, so nothing is queried until the caller enumerates the result. Each new
		// enumeration re-runs the descendant query against the node's current children.
		private IEnumerable<LayoutContentNode> GetGridThatImplements()
		{
			// The ".//LayoutContent" path selects LayoutContent elements at any depth below this
			// node, not just direct children.
			foreach (LayoutContentNode layoutContent in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				// Only content whose ImplementsGrid check passes is yielded. If no descendant
				// qualifies, the sequence is simply empty rather than null.
				if (layoutContent.ImplementsGrid())
					yield return layoutContent;
			}
			yield break;
		}
		#endregion

		#region IForm Members

		// Returns the related structures without duplicate SDTs. Sources are added in this order:
		// each related transaction followed by the forms whose parent is that transaction's SDT,
		// then the modal references, then the records of the activity's root structure. The first
		// occurrence of an SDT wins, so this order decides which record survives. For example, if
		// transaction T has child form F, and F also appears among the modal references, the list
		// ends up [T, F] and the later copy of F is dropped.
		public IEnumerable<ReferencedSDT> GetRelatedTransactions()
		{
			List<ReferencedSDT> relatedSDTs = new List<ReferencedSDT>();

			IEnumerable<ReferencedSDT> relatedTrnData = ReadTransactionData_RelatedReferences();

			foreach (ReferencedSDT relatedTrn in relatedTrnData)
			{
				// The transaction itself is added before its children, so it precedes them in the
				// result.
				AddRelatedSDT(relatedSDTs, relatedTrn, this.ActivityStructureKbObject);
				// Looks up the structures whose parent is this transaction's SDT within the
				// activity structure. Each one goes through the same dedup-and-substitute path as
				// the transaction.
				IEnumerable<ReferencedSDT> enumerableForms = ReferencedSDT.ReadAllRelatedSDT_FromParent(ActivityStructureKbObject, relatedTrn.SDT);
				foreach (ReferencedSDT form in enumerableForms)
					AddRelatedSDT(relatedSDTs, form, this.ActivityStructureKbObject);
			}
			// Modal-related references come after every transaction and its forms. Any SDT already
			// reached through a transaction is therefore skipped here.
			foreach (ReferencedSDT relatedRef in ReadReingForModalSDTs())
				AddRelatedSDT(relatedSDTs, relatedRef, this.ActivityStructureKbObject);
			// Final pass over every record under the root structure for the current KB version id.
			// This fills in SDTs that no earlier source reached.
			foreach (ReferencedSDT ctx in ReferencedSDT.ReadByRootStructure(this.ActivityStructureKbObject, this.KBVersion.Id))
			{
				// Applies the same no-SDT and already-present test that AddRelatedSDT uses,
				// comparing SDT values with ==.
				if (ctx.SDT != null && !relatedSDTs.Any(refSDT => refSDT.SDT == ctx.SDT))
					AddRelatedSDT(relatedSDTs, ctx, this.ActivityStructureKbObject);
			}
			// The concrete List is returned through the IEnumerable signature, so callers receive
			// the fully built collection rather than a deferred sequence.
			return relatedSDTs;
		}
		// Appends relatedSDT unless its SDT is null or already present. Each call scans the whole
		// list, so the cost of building the list grows quadratically with the number of
		// candidates.
		private void AddRelatedSDT(List<ReferencedSDT> relatedSDTs, ReferencedSDT relatedSDT, KBObject activity)
		{
			if (relatedSDT.SDT != null && !relatedSDTs.Any(refSDT => refSDT.SDT == relatedSDT.SDT))
			{
				// Prefers the record tied to the given activity and SDT. When the lookup returns
				// null, the incoming candidate is stored instead. Either way, at most one entry is
				// added per call.
				ReferencedSDT fromActivity = ReferencedSDT.ReadByRootStructureAndRelatedSDT(activity, relatedSDT.SDT);
				// The stored entry may be a different object from the relatedSDT argument. Callers
				// should read back the list rather than keep the instance they passed in.
				relatedSDTs.Add(fromActivity != null ? fromActivity : relatedSDT);
			}
		}
		#endregion

		#region IPopOverGenerator Members
		// Adds the definition keyed by LanviRaVariables.PopOverControlsSDT. The class-level
		// VariableDef attribute maps the PopOverControlsSDT key to the variable name
		// "PopOverControls".
		public void AddPopOverControlsSDT()
		{
            
            // A new VariableDef is built and added on every call. Nothing here checks whether an
            // entry with the same key is already in Variables.
            this.Variables.Add(new VariableDef(WebPanelBuilderGenWinFormsAPI.LanviRaVariables.PopOverControlsSDT));

		}
		// Companion to AddPopOverControlsSDT for the item variable. The class-level attribute maps
		// PopOverControlsSDTItem to "PopOverControlsItem".
		public void AddPopOverControlsSDTItemVar()
		{
            
            // Like the list variable, each call appends a fresh definition without checking what
            // Variables already holds.
            this.Variables.Add(new VariableDef(WebPanelBuilderGenWinFormsAPI.LanviRaVariables.PopOverControlsSDTItem));
            
            
		}
		#endregion
	}
}
