/*
 * Validates a web panel's link to its wizard main panel, decides whether the older multirow logic
 * is generated, and writes authorization lines around an object's start code.
 * ValidateWizardReferences reports problems to the supplied OutputMessages and returns false only
 * for errors that stop the check. The two security methods work as a pair.
 * AppendStartObjectSecurityCode opens an If/Else block, the caller appends the code to protect,
 * and AppendEndObjectSecurityCode closes it with EndIf. Both methods decide through HasSecurity,
 * so the If and EndIf only balance when the entity, transaction and activity names stay the same
 * between the two calls.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Text;

	using CodeClassifier;

	using LanviRa;
	using LanviRa.Resources;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.ComponentModel;
	using Artech.Common.Diagnostics;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework.Options;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Properties;
	using Artech.Common.Xml;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.Fields;
	using Jalnora.SELDAZO.Common.Grammar;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.Collections;
	using Jalnora.SELDAZO.Common.Helpers.Skins;
	using Jalnora.SELDAZO.Common.Entities.v1_3;
	using Jalnora.SELDAZO.Common.Collections.Caching;
	using Jalnora.SELDAZO.Common.Helpers.Calendar;
	using Jalnora.SELDAZO.Common.Helpers.Generators;
	using Jalnora.SELDAZO.Common.Helpers.ActionGroups;
	using Jalnora.SELDAZO.Common.Helpers.Dependencies;
	using Jalnora.SELDAZO.Common.Helpers.CodeGenerator;
	using Jalnora.SELDAZO.Common.Helpers.DataGenerators;
	using Jalnora.SELDAZO.Common.Helpers.GridActionGroups;
	using Jalnora.SELDAZO.Common.Helpers.DynamicGridActions;
	using Jalnora.SELDAZO.Common.Helpers.GridNoConfigOptions;
	using Jalnora.SELDAZO.Common.Helpers.WorkWithNoConfigOptions;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.UserControls;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.GridColumns;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.VariableHandlers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.UserEvents;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.DesignerFolders;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.DynamicComponents;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout.Controls.ButtonHelpers;

	using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Methods;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts.Themable;
	using Jalnora.SELDAZO.WebPanelBuilderGen.WizardNav;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutsUserControlGenerators;
	using System.Linq;

	// The attributes register this class as the "WebForm" designer node, captioned by its Title
	// property. They also declare the named variables, controls and methods that the node can add
	// to the object it generates. Some generated names contain {InternalName}, for example
	// "K2BFilterValuesSDT_{InternalName}".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Runtime, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Runtime, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Runtime, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Client, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Client, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Runtime, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Runtime, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Client, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Runtime, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Runtime, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Runtime, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Runtime, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Client, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Client, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Client, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Client, "LineSeparatorControlsList", true)]

	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Runtime, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Runtime, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Runtime, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Client, "ControlsList", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Runtime, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Runtime, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Runtime, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Runtime, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Runtime, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Runtime, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Runtime, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Runtime, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Runtime, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Runtime, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Runtime, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Runtime, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Runtime, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Runtime, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Runtime, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Runtime, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Runtime, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Runtime, "PopOverControlsItem", true)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Runtime, "WizardItemIndex", true)]

	[VariableDef("ActivityLogProperties")]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "PopOver_WC", true)]


	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "Section_CondConf_Dialog", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "LineSeparatorUserControl", true)]
	[MethodDef("StartPage", MethodType_Enum.Callable, MethodVisibilityType_Enum.Client, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Callable, MethodVisibilityType_Enum.Client, "'U_RefreshPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Wiring, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.Callable, MethodVisibilityType_Enum.Client, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Wiring, MethodVisibilityType_Enum.None, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Wiring, MethodVisibilityType_Enum.None, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Callable, MethodVisibilityType_Enum.Client, "'U_WizardConfirm'", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Wiring, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Wiring, default(MethodVisibilityType_Enum), "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Wiring, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Wiring, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]

	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "PopOver_Section", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "TableConditionalConfirm", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "I_ButtonConfirmYes", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Client, "ContextHelpUserControl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Returns false when the wizard main panel has no form layout, or when its WebFormNode has
		// no wizard assigned. Each of these errors adds two messages: one positioned at this
		// node's WizardMainPanel property and one with no position. If this panel is missing from
		// the wizard's related panels, the same pair is added as warnings and the method still
		// returns true.
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// Resolves the WizardMainPanel reference in the model of the object being edited.
			WebPanel wizardMainPanel = WizardMainPanel.GetObject(KBObject.Model) as WebPanel;
			FormDesignerPart formLayout = wizardMainPanel.Parts.Get<FormDesignerPart>();
			// Both checks are needed because the designer part can exist without a layout. Either
			// case means the main panel cannot hold a wizard definition.
			if (formLayout == null || formLayout.Layout == null)
			{
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_NoReferences", KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_WizardMainPanelReference", wizardMainPanel.Name.ToString(), "WizardMainPanel", KBObject.Name.ToString()), MessageLevel.Error));
				return false;
			}

			// A main panel laid out with another node type has no WizardNode to inspect, so the
			// reference is accepted without further checks.
			if (!(formLayout.LayoutNode is WebFormNode))
				return true;

			WebFormNode wizardMain = formLayout.LayoutNode as WebFormNode;

			if (wizardMain.WizardNode == null)
			{
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_WizardNotAssigned", KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_WizardMainPanelReference", wizardMainPanel.Name.ToString(), "WizardMainPanel", KBObject.Name.ToString()), MessageLevel.Error));
				return false;
			}
			// Membership is checked by WebPanel identity against the panels the wizard lists. A
			// panel that is not listed only produces warnings, so generation can go on.
			if (!wizardMain.WizardNode.GetWizardRelatedPanels().Contains(KBObject as WebPanel))
			{
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_WizardNotAssigned", KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KB.Current.Resources.GetMessage("M_Error_WizardMainPanelReference", wizardMainPanel.Name.ToString(), "WizardMainPanel", KBObject.Name.ToString()), MessageLevel.Warning));
			}
			return true;
		}

		// True when the UseDeprecatedMultirowLogic flag is set or the object lacks smooth UX. A
		// smooth-UX object with the flag off is the only case that gets the newer logic.
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return UseDeprecatedMultirowLogic || !this.HasSmoothUX();
		}

		// Any one non-empty name turns security on. For example, only ActivityName set to "Orders"
		// gives true. All three empty or null gives false, and then neither security method writes
		// anything.
		protected bool HasSecurity()
		{
			return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
		}

		// Writes the header of an If whose true branch handles an unauthorized caller: activity
		// log code followed by the K2BNotAuthorized call. It ends with "Else", so whatever the
		// caller writes next becomes the authorized branch. The block stays open until
		// AppendEndObjectSecurityCode is called.
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			string checkSecurityContextStatement;

			if (HasSecurity())
			{
				// Trace with EntityName "Customer", TransactionName "", StandardActivityType
				// Insert and ActivityName "". The emitted line is If
				// (K2BIsAuthorizedActivityName.Udp(!"Customer",!"",
				// K2BStandardActivityType.Insert, !"" , &PgmName) = False). The names are placed
				// between quotes as they stand.
				Commands.AddLine(sb, "If (K2BIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");

				// Builds the same authorization call as an expression with no "= False"
				// comparison. It is passed to AppendActivityLogCode together with the activity log
				// value, the default and configured log items, and KBObject.
				checkSecurityContextStatement = "K2BIsAuthorizedActivityName" + ".Udp" + "( !\"" + EntityName + "\", " + "!\"" + TransactionName + "\", " + "K2BStandardActivityType." + StandardActivityType + ", " + "!\"" + ActivityName + "\", " + "&PgmName" + ")";
				AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, checkSecurityContextStatement, sb);

				// The not-authorized call comes after the activity log code and still belongs to
				// the unauthorized branch. The following "Else" starts the branch that holds the
				// normal start code.
				Commands.AddLine(sb, "K2BNotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", \"" + ActivityName + "\", &PgmName)");
				Commands.AddLine(sb, "Else");
			}
		}

		// Closes the block opened by AppendStartObjectSecurityCode. Call it once after the
		// protected code, and only if the start method was called on the same node. Otherwise the
		// generated code gets an unmatched EndIf or an unclosed If.
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
				Commands.AddLine(sb, "EndIf");
		}
	}
}
