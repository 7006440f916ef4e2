/*
 * Validates a WebForm designer node before generation, mainly whether its setup can take part in a
 * wizard flow. InternalValidateData resolves the layout object that the node points to and checks
 * that object's properties. It then checks how many wizard nodes the design has, and whether a
 * wizard main panel is set and supported. It ends with ValidateParmRuleInsideSlot when the node
 * sits inside a wizard. Every check writes into the shared OutputMessages, and some checks also
 * stop the sequence by returning false.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Windows.Forms;
	using LanviRa.Resources;
	using LanviRa.Utils.Constants;
	using LanviRa.Utils.Helpers;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers;
	using Artech.Common.Location;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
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
	using SELDAZOCommonProperties = global::SELDAZO.Packages.SELDAZOCommonProperties;

	// Root designer node for a web form, carrying the variables, controls and methods listed in
	// the attributes above; in this partial class it only adds the validation of the form's layout
	// and wizard settings.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Output, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Output, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Output, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Output, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Output, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Output, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Output, "ControlsList", true)]
	[MethodDef("Refresh", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[MethodDef("Start", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "Start", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[VariableDef("Session")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Output, "LineSeparatorControlsList", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Web, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
		IPopOverGenerator, IForm
	{
		// Runs the checks in a fixed order and returns whether validation may go on. The layout
		// and deprecated-logic checks only add errors and never return, so several errors can pile
		// up in one pass. The result depends only on the later wizard checks, so the method can
		// return true while errors are already in output. Reordering the early exits would change
		// which messages a user sees together.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference rootObject;
			KBObject webPanel;

			// The generator setting picks which reference to check. If WebFormGenerator holds its
			// enum's default value, ResponsiveLayoutObject is used; any other value uses
			// LayoutObject. Either reference may be null, and then the whole layout check is
			// skipped.
			rootObject = WebFormGenerator == default(WebFormGenerators_Enum) ? ResponsiveLayoutObject : LayoutObject;
			if (rootObject != null)
			{
				// Resolves the reference against the parent interactive object's model. A null
				// result skips both property checks without adding a message.
				webPanel = (KBObject)rootObject.GetObject(this.ParentInteractiveObject.Model);
				if (webPanel != null)
				{
					// The two property checks exclude each other, so at most one layout error
					// comes from this object. A layout type other than Wizard is only examined
					// once the IsLayout flag is set.
					if (!webPanel.GetPropertyValue<bool>(SELDAZOCommonProperties.PropertiesConstants.IsLayout))
					{
						output.Add(new OutputError(string.Format(MsgErrors.WebFormHasMultiRowLayoutPropertyDisabled, webPanel.Name), MessageLevel.Error,
							new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?20802", LanviRaMessages.LeyLinkErrorMsgGoWiki)));
					}
					else if (webPanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
					{
						output.Add(new OutputError(string.Format(MsgRules.WebFormHasMultiRowLayoutTypePropertyDifferentFromWizard, webPanel.Name), MessageLevel.Error,
							new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?20802", LanviRaMessages.LeyLinkErrorMsgGoWiki)));
					}
				}
			}

			// Adds an error but does not return, so the wizard checks below still run on the same
			// pass.
			if (this.UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(MsgRules.EmptyRootPanelRuleShouldHaveWebFormGeneratorSetAsWizard, MessageLevel.Error,
					new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
			}

			// Two or more wizard nodes end validation at once with false, even though the message
			// is only a Warning. With a count of 0 or 1 the checks go on.
			if (this.GetWizardNodesQuantity() > 1)
			{
				output.Add(new OutputError(MsgRules.EmptyRootPanelRuleShouldBetheOnlyWizardNode, MessageLevel.Warning));
				return false;
			}

			// Without a wizard main panel there is nothing wizard-specific left to check, and the
			// method returns true whatever was added above.
			if (WizardMainPanel == null)
				return true;

			// The check runs on the design's root node, not on this node. The as-cast passes null
			// when the root is not a WebFormNode.
			if (!supportsWizardLayout(this.ParentInteractiveObject.RootNode as WebFormNode))
			{
				output.Add(new OutputError(MsgRules.WebFormDoesNotSupportWizardLayout, MessageLevel.Warning));
				return false;
			}

			// A false result from the reference check ends validation here without adding a
			// message in this method.
			if (!ValidateWizardReferences(output))
				return false;

			// The parm-rule restriction applies only to nodes inside a wizard; other nodes pass at
			// this point.
			if (!IsInsideWizard())
				return true;

			return ValidateParmRuleInsideSlot(output);
		}

		// Rejects any parm rule found in the combined rule text, adding a warning and returning
		// false; otherwise returns true. The code expects the KB object to be a WebPanel: if it is
		// not, the as-cast gives null and reading Rules throws a NullReferenceException.
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			string rule;

			rule = (this.ParentInteractiveObject.KBObject as WebPanel).Rules.Source;

			// The designer's own rules are put in front of the web panel's rules, so one search
			// covers both sources. Where the match lies makes no difference, since only its
			// presence is tested.
			rule = this.ParentInteractiveObject.Rules.Source + rule;

			// A non-null result from Extract means the text contains "parm(" with a later ";". For
			// example, rules reading "parm(in:&Id);" produce a match, so the warning is added and
			// the method returns false. Text with no "parm(" produces no match and the method
			// returns true.
			if (new BasicParser(rule).Extract(new string[] { "parm(" }, new string[] { ";" }, 0, true) != null)
			{
				// The message names the web panel by its qualified name so the user can find the
				// object whose rules must drop the parm rule.
				output.Add(new OutputError(string.Format(MsgRules.ParmRangeNotSupported, this.ParentInteractiveObject.KBObject.QualifiedName.ToString()),
					MessageLevel.Warning, new UrlPosition("http://wiki.vendor.example/wiki/servlet/wiki?21515", LanviRaMessages.LeyLinkErrorMsgGoWiki)));
				// Returning false here makes InternalValidateData return false as well, because
				// this check is its last step.
				return false;
			}

			return true;
		}
	}
}
