/*
 * Defines the designer root node for a web panel form and checks that its settings are consistent.
 * The class attributes declare the variables, events and controls this node contributes to the
 * generated panel. IsVisibleProperty decides which properties the designer shows. Its choices
 * depend on the root node's form generator, on whether a wizard main panel is set, and on the
 * activity log settings. InternalValidateData checks the same settings. It adds warnings that let
 * validation continue and errors that stop it with a false result. The wizard checks run only
 * after the layout and multirow checks.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Helpers.Rules.Events;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.License;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Validation;
using Jalnora.SELDAZO.ObjectDesigner.GXKBObjects;
using Jalnora.SELDAZO.ObjectDesigner.GXKBObjects.Conversions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CodeParsing;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using SELDAZO.Packages;
using SELDAZO.Packages.Artifacts;
using SELDAZO.Packages.Steps;
using LanviRa.LanviRaAndEvolutions;
using SELDAZO.Packages.K2BCommonProperties;
using LanviRa.Resources;
// USING SECTION END - DO NOT REMOVE THIS LINE

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the name "WebForm" with "Title" as its caption property, and lists
	// the internal variables, methods and controls it declares, each with the name it gets in the
	// generated object. Several variable names contain an {InternalName} placeholder in their
	// pattern. The class is partial and implements many generator and designer interfaces, so its
	// other members live in other parts of the class.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext")]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message")]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "Refresh")]
	[MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "Start")]
	[MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.Predefined, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.Predefined, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.Predefined, "'U_OpenPage'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Predefined, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Node, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator
						  , IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Variables
		// VariablesRegion start - DO NOT REMOVE THIS LINE
		// VariablesRegion end - DO NOT REMOVE THIS LINE
		#endregion


		#region Internal Functions (BEGIN)
		// BodyInternals start - DO NOT REMOVE THIS LINE

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Exactly one of LayoutObject and ResponsiveLayoutObject is visible at a time. The
			// choice depends on whether the root node's WebFormGenerator is Default, and it reads
			// the root node's setting rather than this node's. ActivityLogDefaultItems and
			// ActivityLogItems share one condition, and any property name without a branch here
			// throws, so each property routed to this method needs its own case.
			if (propertyName == "LayoutObject")
				return (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
			else if (propertyName == "ResponsiveLayoutObject")
				return (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
			else if (propertyName == "WizardMainPanel")
				return WizardMainPanel != null;
		//Product Feature: Activity Log Ex
			else if (propertyName == "ActivityLogValue")
				return IsActivityLogAvailable(GetActivityLogProperty(propertyBag));
			else if (propertyName == "ActivityLogDefaultItems")
				return IsActivityLogEnabled(ActivityLogValue);
			else if (propertyName == "ActivityLogItems")
				return IsActivityLogEnabled(ActivityLogValue);
			else
				throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Messages.ErrorMessages.PropertyNotRecognized, propertyName, Name));
		}

		// Returns false only when an Error-level message has been added. Layout and multirow
		// problems are added as warnings and do not stop the later wizard checks.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The reference picked here follows the same rule as IsVisibleProperty: with the
			// Default generator the responsive layout is checked, otherwise the classic layout, so
			// only the property the user can see is validated.
			KBObjectReference layoutObjectReference;
			if (WebFormGenerator == WebFormGenerators_Enum.Default)
				layoutObjectReference = ResponsiveLayoutObject;
			else
				layoutObjectReference = LayoutObject;
			// A null reference means no layout was chosen, which is allowed and produces no
			// message.
			if (layoutObjectReference != null)
			{
				KBObject layoutobj;
				// The reference is resolved against the instance's model, and a null result is
				// skipped without any message.
				layoutobj = (KBObject)layoutObjectReference.Resolve(Instance.Model);
				if (layoutobj != null)
				{
					// The two warnings exclude each other. An object that is not a layout at all
					// gets only the first one, and the slot-layout type check runs only for
					// objects that are layouts. For example, a layout whose LanviRa_LayoutType is
					// anything other than SlotLayout gets the second warning.
					if (!layoutobj.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
						output.Add(new OutputError(string.Format(Messages.ErrorMessages.ObjectIsNotALayout, layoutobj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolsvendor.example/servlet/hwikibypageid?20802", Messages.ErrorMessages.LayoutHelpLinkDescription)));
					else if (layoutobj.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.SlotLayout)
						output.Add(new OutputError(string.Format(Messages.ErrorMessages.ObjectIsNotASlotLayout, layoutobj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolsvendor.example/servlet/hwikibypageid?20802", Messages.ErrorMessages.LayoutHelpLinkDescription)));
				}
			}

			// The deprecated multirow setting produces a warning that points to help on replacing
			// it, and validation carries on.
			if (UseDeprecatedMultirowLogic)
			{
				// Warning level keeps this from failing validation on its own.
				output.Add(new OutputError(Messages.ErrorMessages.DeprecatedMultirowLogic,
					MessageLevel.Warning,
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.toolsvendor.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
			}

			// More than one wizard node in the form is an error. For example, a count of 2 fails
			// here before any other wizard check runs, while 0 or 1 passes on.
			if (this.GetWizardNodesQuantity() > 1)
			{
				// This error carries no designer position, unlike the warnings above.
				output.Add(new OutputError(Messages.ErrorMessages.WizardMultipleUIOnlyMain, MessageLevel.Error));
				// Returning here skips the wizard main panel, responsive form and reference checks
				// below.
				return false;
			}

			// Without a wizard main panel the remaining checks do not apply, so the result is true
			// even if warnings were added above.
			if (WizardMainPanel == null)
				return true;

			// A wizard main panel needs the root node's web form to be responsive, and this is
			// checked on the root node rather than on this node.
			if (!IsResponsiveWebForm(Instance.RootNode as WebFormNode))
			{
				// This is Error level, so validation ends here with false.
				output.Add(new OutputError(Messages.ErrorMessages.WizardWithResponsiveDesigns, MessageLevel.Error));
				return false;
			}

			// A false result from the wizard reference check ends validation with false.
			if (!ValidateWizardReferences(output))
				return false;

			// The parm rule check below applies only when this node is inside a wizard, and any
			// other node with valid wizard references passes.
			if (!IsInsideWizard())
				return true;

			// For nodes inside a wizard, the overall result is whatever the parm rule slot
			// validation returns.
			return ValidateParmRuleInsideSlot(output);
		}

		// BodyInternals end - DO NOT REMOVE THIS LINE
		#endregion
	}
}
