/*
 * Validates the designer's web-form root node before generation. It checks that the configured
 * layout object is marked as a layout and is of the standard layout type, warns when deprecated
 * multi-row logic is on, and enforces the wizard rules. The class attributes declare the form and
 * web-panel events, variables and controls this node can generate. InternalValidateData adds its
 * findings to the shared OutputMessages. Warnings let validation continue, but each error returns
 * false at once. For a panel in a wizard, validation passes through ValidateWizardReferences and
 * then ValidateParmRuleInsideSlot, which fails when the slot and its parent web panel declare a
 * parm rule.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.Constants;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // Registers the node under the name "WebForm" with an icon taken from the LanviRa resources.
   // Its internal name stays hidden, and its caption comes from the Title property.
   [NodeDefinition(
        "WebForm",
        false,
        "LanviRa.Resources.Icons, WebPanel",
        typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.WebPanel, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.WebPanel, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.WebPanel, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.WebPanel, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "Refresh", false)]

    [VariableDef("TrnContext", visibility: VariableVisibilityType_Enum.Private, name: "TrnContext", generateAlways: false)]
    [VariableDef("TrnContextAtt", visibility: VariableVisibilityType_Enum.Private, name: "TrnContextAtt", generateAlways: false)]
    [VariableDef("Window", visibility: VariableVisibilityType_Enum.Private, name: "Window", generateAlways: false)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("Message", visibility: VariableVisibilityType_Enum.Private, name: "Message", generateAlways: false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]

    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, generateAlways: true, name: "LineSeparatorControlsList")]
    [VariableDef("HttpRequest", visibility: VariableVisibilityType_Enum.Private, name: "HttpRequest", generateAlways: false)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, generateAlways: true, name: "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]

    [VariableDef("ModalWindowOrigin", visibility: VariableVisibilityType_Enum.Private, generateAlways: true, name: "ModalWindowOrigin")]
    [VariableDef("ModalEventProgramName", visibility: VariableVisibilityType_Enum.Private, generateAlways: true, name: "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", visibility: VariableVisibilityType_Enum.Private, generateAlways: true, name: "ModalEventReturnValues")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "PopOver_UC")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [ControlDef("PopOverSection", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "PopOver_Section")]

    [ControlDef("ModalWindow", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Base, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // Returns false only on an error. Warnings are added to output, and the checks carry on
        // past them.
        protected override bool InternalValidateData(OutputMessages output)
        {
			// Picks ResponsiveLayoutObject when the responsive layout generator is selected and
			// LayoutObject for any other generator, so only the layout that will be used gets
			// checked.
			KBObjectReference layoutReference = WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayoutGenerator ? ResponsiveLayoutObject : LayoutObject;
			
			// A null reference means no layout is set, and every layout check is skipped.
			if (layoutReference != null)
			{
				// Resolves the reference within this object's model. If it resolves to null, the
				// check is skipped without any message.
				KBObject layoutObject = layoutReference.GetObject(KBObject.Model);

				if (layoutObject != null)
				{
					// The else-if chain means an object not flagged as a layout gets only this
					// warning, and its layout type is never examined.
					if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
					{
						// The message is formatted with the object's name and points both to this
						// node in the form designer and to a help page.
						output.Add(new OutputError(string.Format(MessagesGetter.GetMessage(Messages.msgResponsiveLayout), layoutObject.Name),
							MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this),
									new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", WikiFormMessage) }));
					}
					else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.StandardLayout)
					{
						output.Add(new OutputError(string.Format(MessagesGetter.GetMessage(Messages.msgWizardLayoutIncorrectType), layoutObject.Name),
							MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this),
									new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", WikiFormMessage) }));
					}
				}
			}

			// This is only a warning, so a panel using the deprecated multi-row logic still passes
			// validation.
			if (UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(MessagesGetter.GetMessage(Messages.msgWizardInMultirow),
					MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this),
							new UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this") }));
			}

			// A count of two or more wizard nodes is an error, and returning here skips every
			// wizard check below. A count of zero or one continues.
			if (GetWizardNodesQuantity() > 1)
			{
				output.Add(new OutputError(MessagesGetter.GetMessage(Messages.msgJustOnWizard), MessageLevel.Error));
				return false;
			}

			// A non-null WizardMainPanel marks this panel as part of a wizard. Without one,
			// validation ends successfully below.
			if (WizardMainPanel != null)
			{
				// The root node of this node's KBObject, cast to WebFormNode, must be accepted by
				// WizardManager as a wizard main panel.
				if (!WizardManager.IsWizardMainPanel(PanelTools.GetRootNode(KBObject) as WebFormNode))
				{
					output.Add(new OutputError(MessagesGetter.GetMessage(Messages.msgWizardMainPanelNotValid), MessageLevel.Error));
					return false;
				}

				// ValidateWizardReferences adds its own messages. Its false result is passed on
				// without adding another error.
				if (!ValidateWizardReferences(output))
				{
					return false;
				}

				// A wizard panel that is not inside a wizard has nothing more to check, so the
				// slot parm-rule check runs only for panels inside one.
				if (!IsInsideWizard())
				{
					return true;
				}

				// The slot check's result becomes the result of the whole validation.
				return ValidateParmRuleInsideSlot(output);
			}
			return true;
		}

        // Fails with a single error when the parent web panel and this object's slot, taken
        // together, contain a parm rule.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            // Reads the rule source of the parent, which must be a WebPanel for the Rules access
            // to succeed.
            string parmRules = (PanelTools.GetParent(KBObject) as WebPanel).Rules.Source;
            // Puts the slot's parm rule text ahead of the parent's rules, so a single HasParmRule
            // call covers both sources.
            parmRules = PanelTools.GetParmRule(PanelTools.GetSlot(KBObject)) + parmRules;

            if (PanelTools.HasParmRule(parmRules))
            {
				// The error names the parent by its qualified name and links to a help page, with
				// no designer position.
				output.Add(new OutputError(string.Format(MessagesGetter.GetMessage(Messages.msgParmRuleInsideSlot), PanelTools.GetParent(KBObject).QualifiedName.ToString()),
						MessageLevel.Error, new IPosition[] { new UrlPosition("http://wiki.example/servlet/wiki?21515", WikiFormMessage) }));
				return false;
            }

            // Neither the slot nor the parent declares a parm rule, so the panel is valid here.
            return true;
        }
    }
}
