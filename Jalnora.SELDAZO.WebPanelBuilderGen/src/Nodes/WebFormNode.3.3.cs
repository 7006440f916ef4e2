/*
 * Declares, through attributes, the variables, controls, events and subroutines of the web-panel
 * root node. It also implements two pieces of that node: which of its properties the designer
 * shows, and how its data is validated. IsVisibleProperty ties the two layout references to the
 * selected form generator, and the activity log lists to the current activity log value.
 * InternalValidateData checks the layout reference that matches the generator and reports
 * deprecated multirow logic as warnings. It then applies the wizard rules, which stop at the first
 * error found.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	#region Usings

	using System;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using SELDAZO.Packages;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
	#endregion
	
	#region node definition
	// The attribute list registers the node and declares each variable, control and method by name
	// and visibility. Only the two filter-values variables and MultipleFilterItem carry an
	// {InternalName} token in their names; every other name is fixed.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", 
		typeof(LanviRa.Resources.Icons), InternalNameVisible=false,
		CaptionProperties="Title"
	)]
	#region variables
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]

	// Controls gerenerated by the nodes:
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	
	// Other variables:
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Session")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("OutFile")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	#endregion
    #region methods
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", 
		MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", 
		MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", 
		MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", 
		MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent",
		MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	#endregion
    #endregion
	public partial class WebFormNode : BaseDesignerRootNode , IVariablesGenerator,IMethodsGenerator,IWebFormGenerator , IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
				#region INodeIsVisibleProperty Members
		// Answers whether the designer should show a given property of this node. Each supported
		// property name has its own case. The property bag is read only when deciding the
		// ActivityLogValue case.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(String propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Matching is by exact property name, so any new property whose visibility must be
			// controlled needs a case here.
			switch(propertyName)
			{
				
				// LayoutObject and ResponsiveLayoutObject are mutually exclusive, so exactly one
				// of them is visible. For example, with ResponsiveGenerator selected, LayoutObject
				// returns false and ResponsiveLayoutObject returns true.
				case "LayoutObject":
					return WebFormGenerator != WebFormGenerators_Enum.ResponsiveGenerator;
				case "ResponsiveLayoutObject":
					return WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator;
				// The wizard main panel property appears only when a panel is already assigned, so
				// it cannot be picked from an empty state here.
				case "WizardMainPanel":
					return this.WizardMainPanel != null;
				
                // ActivityLogItems and ActivityLogDefaultItems use the same helper on the current
                // ActivityLogValue. They therefore appear and hide together whenever that value
                // changes.
                case "ActivityLogItems":
                     return SELDAZO.Packages.ActivityLog.ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
				// Visibility of the value itself comes from IsActivityLogOptionEnabled. That
				// decision depends on the property bag rather than on this node's fields.
				case "ActivityLogValue":
					 return IsActivityLogOptionEnabled(propertyBag);
				case "ActivityLogDefaultItems":
					 return SELDAZO.Packages.ActivityLog.ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
				// Any other name throws instead of returning false. Asking about an unlisted
				// property is therefore a failure, not a hidden property.
				default :
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format("The {0} parameter does not exist at WebFormNode. Called from: {1}.", propertyName, this.ToString()));	
			}
		}
		#endregion
		#region Validation

		// Adds warnings and errors to output and returns false only when one of the wizard checks
		// fails. Layout and deprecated-multirow problems are added as warnings, and on their own
		// they still let validation return true.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Starts from the classic layout reference and swaps in the responsive one when that
			// generator is selected. This way validation checks the same reference that
			// IsVisibleProperty exposes in the designer.
			Jalnora.Architecture.Common.Objects.KBObjectReference layoutObject = LayoutObject;
			if (WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
			{
				layoutObject = ResponsiveLayoutObject;
			}

			// A null reference, or one that does not resolve to an object in the model, skips the
			// layout checks entirely and adds no message.
			if (layoutObject != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject layout = (Jalnora.Architecture.Common.Objects.KBObject)KPUtils.GetLayoutFromReference(layoutObject, Instance.Model);
				if (layout != null)
				{
					// The two warnings exclude each other because of the else-if. An object not
					// flagged as a layout gets the first warning, and only a real layout whose
					// LanviRa_LayoutType is not WebPanel gets the second.
					if (!((Jalnora.Common.Properties.PropertiesObject)layout).GetPropertyValue<bool>(SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
					{
						// Each message carries two positions: one that locates this node in the
						// form designer and one link position for further reading.
						output.Add(new OutputError(
							string.Format(NodeMessagesConstants.INVALID_LAYOUT_CHOSEN, layout.Name),
							MessageLevel.Warning,
							new IPosition[] {
								new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this),
								new Jalnora.Common.Location.UrlPosition(
									"http://wiki.example/servlet/hwikibypageid?20802",
									LocalizableMessagesConstants.LEARN_MORE) }));
					}
					else if (((Jalnora.Common.Properties.PropertiesObject)layout).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.WebPanel)
					{
						output.Add(new OutputError(
							string.Format(NodeMessagesConstants.INVALID_LAYOUT_TYPE_CHOSEN, layout.Name),
							MessageLevel.Warning,
							new IPosition[] {
								new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this),
								new Jalnora.Common.Location.UrlPosition(
									"http://wiki.example/servlet/hwikibypageid?20802",
									LocalizableMessagesConstants.LEARN_MORE) }));
					}
				}
			}

			// The deprecated multirow flag only adds a warning, and validation goes on to the
			// wizard checks.
			if (UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(
					Jalnora.SELDAZO.ObjectDesigner.MessagesConstants.DEPRECATED_MULTIROW_LAYOUTERROR_1,
					MessageLevel.Warning,
					new IPosition[] {
						new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this),
						new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this") }));
			}

			// Finding more than one wizard node is an error that ends validation at once, before
			// any wizard-panel rule is checked.
			if (GetWizardNodesQuantity() > 1)
			{
				output.Add(new OutputError(Jalnora.SELDAZO.ObjectDesigner.MessagesConstants.ERROR_ONE_WIZARD_ALLOWED, MessageLevel.Error));
				return false;
			}

			// Without a wizard main panel, the remaining wizard rules do not apply, and any
			// warnings added above still leave the result true.
			if (WizardMainPanel == null)
				return true;

			// A wizard main panel is accepted only while the deprecated multirow logic is on. This
			// flag is read from the instance's root node, not from this node.
			if (!(Instance.RootNode as WebFormNode).UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(Jalnora.SELDAZO.ObjectDesigner.MessagesConstants.NON_RECURRING_MULTIPANEL_WIZARD_ISNT_SUPPORTED, MessageLevel.Error));
				return false;
			}

			// Reference problems are reported by ValidateWizardReferences itself. Here its failure
			// just stops validation with false.
			if (!ValidateWizardReferences(output))
				return false;
			// When this form is inside a wizard, the parm rule check for the slot decides the
			// final result.
			if (IsInsideWizard())
			{
				return ValidateParmRuleInsideSlot(output);
			}
			// Reached only when a wizard main panel is set, the root node uses deprecated multirow
			// logic, the references are valid and the form is not inside a wizard.
			return true;
		}

		#endregion
	}
}
