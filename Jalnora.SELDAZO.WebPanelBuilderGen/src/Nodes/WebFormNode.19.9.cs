/*
 * Generates source text for a web form's events and helper methods from the designer node tree.
 * Each public Generate method is tied by its attribute to an id declared above the class, and
 * returns either the body text or null when the form has nothing that needs it. The wizard helpers
 * pair Attributes nodes bound to a whole SDT with the referenced SDTs, so that their variables can
 * be copied into the wizard's main SDT. The pop-over generators forward to shared helpers. The
 * modal close and cancel generators emit code only when
 * ContainsSELDAZODynamiccomboControlWithAddItem reports such a control. Variable and control names
 * in the emitted text are looked up by id through GetVariableNameFromId rather than written
 * literally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.UI.Framework.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Structure;
using Jalnora.Udm.Framework.UI;
using Pattern = Jalnora.SELDAZO.Common.CodeParseHelper.Pattern;
using ControlType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef entry registers an id as its first argument, and
	// most give a name as their third. The Generate methods refer to these ids:
	// BaseDesignerNodeMethodImplementer("UserWizardConfirm") matches
	// MethodDef("UserWizardConfirm", ...), and GetVariableNameFromId is passed both variable ids
	// such as WizardMainSDT and control ids such as ModalWindow.
	[VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Internal, "AttributeName", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Internal, "PopOverControlsItem", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Internal, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Internal, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Internal, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("FoundColumn", VariableVisibilityType.Internal, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Internal, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Internal, "ModalEventProgramName", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Public, "Refresh")]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Public, "Start")]
	[MethodDef("RefreshPage", MethodType.UserMethod, MethodVisibilityType.Private, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType.UserMethod, MethodVisibilityType.Private, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType.UserMethod, MethodVisibilityType.Private, "'U_OpenPage'")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Internal, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Internal, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Protected, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Internal, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType.Internal, "Window")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Internal, "HttpRequest")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Internal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType.Internal, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Internal, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Internal, "ServerNowVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Internal, "TrnContextAtt")]
	[VariableDef("TrnContext", VariableVisibilityType.Internal, "TrnContext")]
	[VariableDef("Message", VariableVisibilityType.Internal, "Message")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Internal, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Internal, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Protected, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType.Container, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType.Container, ControlVisibilityType.Public, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Container, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Container, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]	
	[MethodDef("UserWizardConfirm", MethodType.UserMethod, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Public, "PopOver_UC.ClearComponent", true)]
	#region Confirm Controls
	[ControlDef("PopOverSection", ControlType.Container, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Container, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType.Container, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType.Container, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType.Container, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType.Container, ControlVisibilityType.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType.Container, ControlVisibilityType.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.Container, ControlVisibilityType.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.Container, ControlVisibilityType.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.Container, ControlVisibilityType.Public, "Section_CondConf_Dialog_Inner", true)]
	#endregion
	public partial class WebFormNode :
		BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		IForm
	{

		//--  Start Wizard Related --
		private Dictionary<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			// Maps each qualifying Attributes node to the referenced SDT that describes the same
			// SDT object; AppendPlanAttributesSDTWizardSDTSave consumes it.
			Dictionary<AttributesNode, ReferencedSDT> attributesWithSDT = new Dictionary<AttributesNode, ReferencedSDT>();

			// The ".//Attributes" path selects descendants of this node only, not the whole
			// document.
			foreach (AttributesNode attr in base.SelectElements(".//Attributes"))
			{
				// Nodes with no BasedOnSDT are skipped, and so are nodes whose BasedOnSDTLevel is
				// set; only nodes bound to an SDT with an empty level take part.
				if (attr.BasedOnSDT != null && String.IsNullOrEmpty(attr.BasedOnSDTLevel))
				{
					// The reference is resolved against the model of the form designer part; the
					// 'as' cast yields null when the resolved object is not an SDT.
					SDT attrSDT = attr.BasedOnSDT.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as SDT;
					// Find returns the first entry whose RelatedSDT equals the resolved SDT; an
					// attribute whose SDT has no entry in referencedSDTs is left out of the
					// result.
					ReferencedSDT referenceSDT = referencedSDTs.Find(delegate(ReferencedSDT sdt) { return sdt.RelatedSDT == attrSDT; });
					if (referenceSDT != null)
					{
						attributesWithSDT.Add(attr, referenceSDT);
					}
				}
			}
			// May be empty, in which case the caller appends nothing to the builder.
			return attributesWithSDT;
		}

		// Appends one assignment line per matched attribute into sb and returns nothing. Example:
		// if WizardMainSDT resolves to WizardMainSDT, ItemPath() returns ".Customer" and the
		// attribute's SDTVariable is CustomerSDT, the line is "&WizardMainSDT.Customer=
		// &CustomerSDT".
		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesWithSDT = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attr in attributesWithSDT.Keys)
			{
				// The left side is the main SDT name followed by the reference's item path; the
				// right side is the attribute's own SDT variable, resolved on the attribute node
				// rather than on the form.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesWithSDT[attr].ItemPath() + "= &" + attr.GetVariableNameFromId("SDTVariable"));
			}
		}

		// Supplies the default body of the U_WizardConfirm user method. The body holds only
		// comment lines that tell the developer what to write there; outside a wizard the method
		// returns null.
		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				// Every emitted line starts with "//", so the generated method body is only
				// comments; the names of StepCompleted and WizardMainSDT are filled in with their
				// resolved variable names.
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");

				return sb.ToString();
			}
			return null;
		}
		//--  Start PopOver Related --

		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			// Delegates to PopOverActivateComponent called on this node; the attribute binds the
			// text to the PopOver_UC.ActivateComponent event declared above.
			return this.PopOverActivateComponent();
		}

		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			// Same delegation pattern, feeding the PopOver_UC.ClearComponent event.
			return this.PopOverClearComponent();
		}

		//--  End PopOver Related --

		#region OnClose
		/// <summary>
		/// Returns the event K2BT_ModalWindow.OnClose
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ModalWindowCloseEvent")]
		public string GenerateModalOnCloseEvent()
		{
			// Only forms that contain such a control get an OnClose body; the others get null.
			if (ContainsSELDAZODynamiccomboControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();
				// The helper writes into sb, receiving the resolved names of the ModalWindow and
				// ModalWebComponent controls.
				GeneratedModalOnCloseEvent(sb, GetVariableNameFromId("ModalWindow"), GetVariableNameFromId("ModalWebComponent"));

				return sb.ToString();
			}
			return null;
		}
		#endregion
		#region ModalCancelled
		// Builds the body of the GlobalEvents.K2BT_ModalCancelled handler: a Do Case over the
		// bound HTML controls, each branch calling UREFRESHK2BDVARIABLECONTROLVALUE.
		[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			// Collects every bound HTML control that references a plain variable; each becomes one
			// Case branch of the generated Do Case. The list is built before the
			// ContainsSELDAZODynamiccomboControlWithAddItem check, so the generator returns null
			// when that check fails even if bound controls exist.
			List<VariableNode> SELDAZODynamiccomboControlWithAddItemVariables = SelectElements<ControlInfoNode>("//ControlInfo").Where
			(
				c => c.ControlType == Jalnora.Udm.Framework.ControlType.HTML &&
					 c.BoundControl &&
					c.ReferencedItem is VariableNode
			).Select(c => c.ReferencedItem as VariableNode).ToList();

			// Same filter as the list above, but for SDT variable nodes; a control that references
			// neither kind of node ends up in neither list.
			List<SDTVariableNode> SELDAZODynamiccomboControlWithAddItemSDTVariables = SelectElements<ControlInfoNode>("//ControlInfo").Where
			(
				c => c.ControlType == Jalnora.Udm.Framework.ControlType.HTML &&
					 c.BoundControl &&
					c.ReferencedItem is SDTVariableNode
			).Select(c => c.ReferencedItem as SDTVariableNode).ToList();

			if (ContainsSELDAZODynamiccomboControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();

				// Plain-variable branches come first, then SDT-variable branches, each in the
				// order the controls were selected.
				sb.AppendLine("Do Case");
				foreach (VariableNode variable in SELDAZODynamiccomboControlWithAddItemVariables)
				{
					// For a VariableNode with LocalName Country bound to column NewItem, this
					// emits "Case &Country.ControlValue == 'NewItem'", followed by an indented Do
					// line whose arguments are the node's parameter-name-only formula and 0.
					sb.AppendLine("Case &" + variable.LocalName + ".ControlValue == '" + variable.BoundControlColumn.Value + "'");
					sb.AppendLine("	Do UREFRESHK2BDVARIABLECONTROLVALUE with " + variable.GetParameterizableFormula(Pattern.ParameterNameOnly) + ",0");
				}
				foreach (SDTVariableNode variable in SELDAZODynamiccomboControlWithAddItemSDTVariables)
				{
					sb.AppendLine("Case &" + variable.LocalName + ".ControlValue == '" + variable.BoundControlColumn.Value + "'");
					// SDT branches pass 1 as the last argument. The first argument is the
					// grid-column expression followed by ".K2btcombo.comboitems." and the bound
					// column value.
					sb.AppendLine("	Do UREFRESHK2BDVARIABLECONTROLVALUE with " + variable.GetGridColumnToStrExpr() + ".K2btcombo.comboitems." + variable.BoundControlColumn.Value + ",1");
				}
				// When both lists are empty, the result is just "Do Case" followed by "EndCase".
				sb.AppendLine("EndCase");

				return sb.ToString();
			}
			return null;
		}
		#endregion
	}
}
