/*
 * Supplies the generated source for several events and methods that the web form root node
 * declares in its class attributes. Each body is matched to its declaration through the key given
 * in its BaseDesignerNodeMethodImplementerAttribute. The three modal handlers produce text only
 * when ContainsSELDAZOControlWithAddItem is true, and the wizard handler only when IsInsideWizard
 * is true; otherwise they return null. The confirmed and cancelled handlers scan the node's
 * ControlInfo elements, keep those that pass InsertVisitor.IsNullFormFunction, and put one case
 * per kept variable, then per kept SDT variable, into a single Do Case block. The two popover
 * handlers pass the node to PopoverGenerator and return its text directly.
 */
using System;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using LanviRa;
using WebStyleUtils = Jalnora.SELDAZO.ObjectDesigner.Helpers.WebStyleUtils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Xml;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.ValidationRules;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.HTMLFormProcessorHelper;
using Jalnora.SELDAZO.Common.UDM;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebFormNode

	// The first string of each MethodDef is the key that an implementer method repeats in its
	// BaseDesignerNodeMethodImplementerAttribute, so the pairing rests on the two strings being
	// equal; for example "ModalWindowCloseEvent" here is paired with GenerateModalOnCloseEvent
	// below. In the same way, the ControlDef and VariableDef keys are the strings this class
	// passes to GetControl and GetVariableFullName, such as "ModalWindow" or "StepCompleted".
	[NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible=false)]
	[MethodDef("Start", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal,
		NamedCode = "Start", HasNewLine = false)]
	[MethodDef("Refresh", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal,
		NamedCode = "Refresh", HasNewLine = false)]
	[MethodDef("StartPage", type = MethodType_Enum.NamedMethod, Visibility = MethodVisibilityType_Enum.Public, NamedCode = "'U_StartPage'", HasNewLine = false)]
	[MethodDef("RefreshPage", type = MethodType_Enum.NamedMethod, Visibility = MethodVisibilityType_Enum.Public, NamedCode = "'U_RefreshPage'", HasNewLine = false)]
	[MethodDef("OpenPage", type = MethodType_Enum.NamedMethod, Visibility = MethodVisibilityType_Enum.Public, NamedCode = "'U_OpenPage'", HasNewLine = false)]
	[MethodDef("UserWizardConfirm", type = MethodType_Enum.NamedMethod, Visibility = MethodVisibilityType_Enum.Public, NamedCode = "'U_WizardConfirm'")]
	[MethodDef("ConfirmDialogOK", type = MethodType_Enum.GlobalMethod, NamedCode = "K2BT_ConfirmDialog.OnOKClicked", ForcedGeneration = true)]
	[MethodDef("ConfirmDialogCancel", type = MethodType_Enum.GlobalMethod, NamedCode = "K2BT_ConfirmDialog.OnCancelClicked", ForcedGeneration = true)]
	[MethodDef("ConfirmYes", type = MethodType_Enum.GlobalMethod, NamedCode = "'ConfirmYes'", ForcedGeneration = true)]
	[MethodDef("ConfirmNo", type = MethodType_Enum.GlobalMethod, NamedCode = "'ConfirmNo'", ForcedGeneration = true)]
	[MethodDef("GlobalWizardConfirm", type = MethodType_Enum.GlobalMethod, NamedCode = "GlobalEvents.SELDAZO_WizardConfirm", ForcedGeneration = true)]
	[MethodDef("TransactionConfirmedGlobalEvent", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal, NamedCode = "GlobalEvents.K2BT_ModalConfirmed", HasNewLine = true, ForcedGeneration = true)]
	[MethodDef("ModalCancelledGlobalEvent", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal, NamedCode = "GlobalEvents.K2BT_ModalCancelled", HasNewLine = true, ForcedGeneration = true)]
	[MethodDef("ModalWindowCloseEvent", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal, NamedCode = "K2BT_ModalWindow.OnClose", HasNewLine = true, ForcedGeneration = true)]
	[MethodDef("PopOverActivateComponent", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal, NamedCode = "PopOver_UC.ActivateComponent", HasNewLine = true, ForcedGeneration = true)]
	[MethodDef("PopOverClearComponent", type = MethodType_Enum.GlobalMethod, Visibility = MethodVisibilityType_Enum.Internal, NamedCode = "PopOver_UC.ClearComponent", HasNewLine = true, ForcedGeneration = true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "K2BT_ConfirmDialog", ForceGeneration = true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "PopOver_WC", ForceGeneration = true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "PopOver_UC", ForceGeneration = true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "K2BT_ModalWindow", ForceGeneration = true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "K2BT_ModalWindowComponent", ForceGeneration = true)]
	
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "LineSeparatorUserControl", ForceGeneration = true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "ContextHelpUserControl", ForceGeneration = true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "PopOver_Section", ForceGeneration = true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Name = "Table_LineSeparator_ContextHelp_Container", ForceGeneration = true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, Name = "SELDAZOFilterValuesSDTItem_{InternalName}", ForceGeneration = true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, Name = "MultipleFilterItem_{InternalName}", ForceGeneration = true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, Name = "SELDAZOFilterValuesSDT_{InternalName}", ForceGeneration = true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, Name = "ModalWindowOrigin", ForceGeneration = true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, Name = "ModalEventProgramName", ForceGeneration = true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, Name = "ModalEventReturnValues", ForceGeneration = true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, Name = "Window", ForceGeneration = false)]
	[VariableDef("ActivityList", Name = "ActivityList", ForceGeneration = true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, Name = "TrnContext", ForceGeneration = false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, Name = "Message", ForceGeneration = false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, Name = "TrnContextAtt", ForceGeneration = false)]
	[VariableDef("GridState", Name = "GridState", ForceGeneration = true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, Name = "GridStateKey", ForceGeneration = true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, Name = "SavedGridView", ForceGeneration = true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, Name = "GridStateFilterValue", ForceGeneration = true)]
	[VariableDef("LineSeparatorControlsList", Name = "LineSeparatorControlsList", ForceGeneration = true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, Name = "LineSeparatorControlsListItem", ForceGeneration = true)]
	[VariableDef("ContextualHelpControlsList", Name = "ControlsList", ForceGeneration = true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, Name = "ControlsListItem", ForceGeneration = true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, Name = "PopOverControls", ForceGeneration = true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, Name = "PopOverControlsItem", ForceGeneration = true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, Name = "PopOverSelectedUrl", ForceGeneration = true)]
	[VariableDef("ActivityListItem", Name = "ActivityListItem", ForceGeneration = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, Name = "GridColumns", ForceGeneration = true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, Name = "CurrentColumn", ForceGeneration = true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, Name = "FoundColumn", ForceGeneration = true)]
	[VariableDef("ConfirmationSubId", Name = "ConfirmationSubId", ForceGeneration = true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, Name = "ConfirmationRequired", ForceGeneration = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, Name = "GridColumn", ForceGeneration = true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, Name = "ColumnTitle", ForceGeneration = true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, Name = "GridColumnSelectedByDefault", ForceGeneration = true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, Name = "GridConfiguration", ForceGeneration = true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, Name = "WizardStepCompleted", ForceGeneration = true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", Name = "MultiRowCurrentIndex", ForceGeneration = true)]
	[VariableDef("InCollection", Name = "InCollection", ForceGeneration = true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, Name = "WizardItemIndex", ForceGeneration = true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, Name = "WizardItemInCollection", ForceGeneration = true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, Name = "WizardMainSDT", ForceGeneration = true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, Name = "WizardData", ForceGeneration = true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, Name = "ServerNowVariable", ForceGeneration = true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, Name = "ServerDateVariable", ForceGeneration = true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, Name = "ConfirmMessage", ForceGeneration = true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, Name = "AttributeName", ForceGeneration = true)]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest")]
	[VariableDef("Session")]


	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, IPopOverGenerator, IForm
	{
		#region Public Implementation

		[BaseDesignerNodeMethodImplementerAttribute("ModalWindowCloseEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateModalOnCloseEvent()
		{
			// Same guard as the confirmed and cancelled handlers, so the three modal events either
			// all produce text or all return null for a given node.
			if (ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();

				// One line is built from the "ModalWindow" control, its CLOSE member, the
				// "ModalWebComponent" control and its CLOSE member, in that order. The control
				// names are resolved from the ControlDef keys rather than written literally.
				sb.AppendNewLine(GetControl("ModalWindow"), SELDAZOControlTypes.Events_Methods.CLOSE, GetControl("ModalWebComponent"), SELDAZOControlTypes.Events_Methods.CLOSE);

				return sb.ToString();
			}

			// Null, not an empty string, is the result when the node has no add-item control.
			return null;
		}

		/// <summary>
		/// Although the method name says transaction, it fills the "ModalCancelledGlobalEvent"
		/// declaration. GenerateCancelledCase writes each branch.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("ModalCancelledGlobalEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			// Without an add-item control, no cancelled-event block is built at all, not even an
			// empty Do Case.
			if (ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();

				// Every branch goes into one Do Case block. If no ControlInfo matches, the result
				// is just the Do Case and EndCase lines with nothing between them.
				sb.AppendLine("Do Case");
				// The //ControlInfo path selects ControlInfo elements at any depth under the node.
				// An element is kept when IsNullFormFunction accepts it and its item value is a
				// VariableNode, and that value is then cast for GenerateCancelledCase.
				foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => InsertVisitor.IsNullFormFunction(c) && InsertVisitor.GetControlInfoItemValue(c) is VariableNode).Select(c => InsertVisitor.GetControlInfoItemValue(c) as VariableNode))
					GenerateCancelledCase(variable, sb);
				// A second pass over the same elements handles SDT variables, so their branches
				// come after the plain-variable branches. For example, two plain variables and one
				// SDT variable give three cases in that order.
				foreach (SDTVariableNode sdtVariable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => InsertVisitor.IsNullFormFunction(c) && InsertVisitor.GetControlInfoItemValue(c) is SDTVariableNode).Select(c => InsertVisitor.GetControlInfoItemValue(c) as SDTVariableNode))
					GenerateCancelledCase(sdtVariable, sb);
				sb.AppendLine("EndCase");

                return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Mirror of the cancelled handler, with the same two selections in the same order, but
		/// GenerateConfirmedCase writes each branch. Keeping the two selections alike makes the
		/// confirmed and cancelled blocks cover the same controls.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("TransactionConfirmedGlobalEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			// The guard matches the cancelled handler, so both blocks appear together or neither
			// does.
			if (ContainsSELDAZOControlWithAddItem())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Do Case");
				// Plain variables are handled first; a control is kept only when
				// IsNullFormFunction accepts it and its item value is a VariableNode.
				foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => InsertVisitor.IsNullFormFunction(c) && InsertVisitor.GetControlInfoItemValue(c) is VariableNode).Select(c => InsertVisitor.GetControlInfoItemValue(c) as VariableNode))
					GenerateConfirmedCase(variable, sb);
				// SDT variable branches follow the plain ones, as in the cancelled block.
				foreach (SDTVariableNode sdtVariable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => InsertVisitor.IsNullFormFunction(c) && InsertVisitor.GetControlInfoItemValue(c) is SDTVariableNode).Select(c => InsertVisitor.GetControlInfoItemValue(c) as SDTVariableNode))
					GenerateConfirmedCase(sdtVariable, sb);
				sb.AppendLine("EndCase");

				return sb.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserWizardConfirm")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserWizardConfirm()
		{
			// Only a form inside a wizard gets the user-facing confirm method; elsewhere the
			// result is null.
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();

				// The body consists only of comment lines in the generated code, leaving a place
				// for the user's own step validation.
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				// The variable names come from the "StepCompleted" and "WizardMainSDT" VariableDef
				// keys rather than being written literally, and the & prefix is added here. The
				// comment text therefore follows any change to the declared names.
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableFullName("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableFullName("WizardMainSDT") + " variable.");

				return sb.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("PopOverActivateComponent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GeneratePopOverActivateComponent()
		{
			// All popover activation text comes from PopoverGenerator, which receives this whole
			// node; nothing is added around its result.
			return PopoverGenerator.GeneratePopoverScriptGeneric(this);
		}

		[BaseDesignerNodeMethodImplementerAttribute("PopOverClearComponent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GeneratePopOverClearComponent()
		{
			// Same delegation for clearing the popover component: whatever PopoverGenerator
			// returns, including null, is passed straight back.
			return PopoverGenerator.GeneratePopOverClearComponentEvent(this);
		}

		#endregion
	}

	#endregion
}
