/*
 * Part of the web form root node: its attributes declare the generated variables, controls and
 * methods the form contributes, and its methods check the wizard reference and build the
 * authorization code for the start of the generated object. ValidateWizardReferences turns the
 * WizardMainPanel GUID into a web panel, requires that panel to have a FormDesignerPart, and warns
 * when that panel's wizard main node does not list this form's source among its related panels.
 * AppendStartObjectSecurityCode and AppendEndObjectSecurityCode work as a pair around the start
 * code. The first opens an If/Else block and the second writes the matching EndIf, and both do so
 * only when HasSecurity is true. ShouldGenerateDeprecatedMultirowLogic picks between the old and
 * current multirow logic.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Intellisense;
using Artech.Architecture.UI.Framework.Interop;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataStores;
using Jalnora.SELDAZO.Common.ExtensionData;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Widgets;
using Jalnora.SELDAZO.LiteralRepository;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.TabMenu;
using Jalnora.SELDAZO.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTML;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModalinizerGeneratorHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PreviewData;
using Jalnora.SELDAZO.WebPanelBuilderGen.RulesGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.CommonControls;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Rules;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute gives an internal name, a visibility
	// and the name or expression used in the generated object. Some variable names, such as
	// MultipleFilterItem_{InternalName} and SELDAZOFilterValuesSDT_{InternalName}, carry an
	// {InternalName} placeholder instead of a fixed suffix. Several MethodDef entries point at
	// user-control or global events, such as K2BT_ModalWindow.OnClose and
	// GlobalEvents.K2BT_ModalConfirmed. Others are quoted subroutine names, such as
	// 'U_WizardConfirm'. The attributes are listed in no particular order.
	[Generator.VariableDef(InternalNameAttribute.StepCompleted, Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[Generator.VariableDef(InternalNameAttribute.PopOverSelectedUrl, Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[Generator.VariableDef(InternalNameAttribute.FoundColumn, Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[Generator.VariableDef(InternalNameAttribute.PopOverControlsSDTItem, Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[Generator.VariableDef(InternalNameAttribute.ModalWindowOrigin, Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[Generator.VariableDef(InternalNameAttribute.MultipleFilterItem, Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[Generator.VariableDef(InternalNameAttribute.GridColumns, Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Title")]
	[Generator.VariableDef(InternalNameAttribute.ActivityLogProperties)]
	[Generator.VariableDef(InternalNameAttribute.CurrentColumn, Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[Generator.VariableDef(InternalNameAttribute.AttributeName, Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[Generator.VariableDef(InternalNameAttribute.WizardItemInCollection, Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[Generator.VariableDef(InternalNameAttribute.WizardItemIndex, Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[Generator.VariableDef(InternalNameAttribute.SavedGridView, Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[Generator.VariableDef(InternalNameAttribute.Session)]
	[Generator.VariableDef(InternalNameAttribute.ColumnTitle, Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[Generator.VariableDef(InternalNameAttribute.ActivityLogProperty)]
	[Generator.VariableDef(InternalNameAttribute.Guid)]
	[Generator.VariableDef(InternalNameAttribute.OutFile)]
	[Generator.VariableDef(InternalNameAttribute.SELDAZOFilterValuesSDTItem, Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Generator.VariableDef(InternalNameAttribute.WizardMainSDT, Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[Generator.ControlDef("ModalWebComponent", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[Generator.VariableDef(InternalNameAttribute.SelectedByDefault, Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[Generator.VariableDef(InternalNameAttribute.GridConfiguration, Generator.VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[Generator.VariableDef(InternalNameAttribute.SELDAZOFilterValuesSDT, Generator.VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Generator.VariableDef(InternalNameAttribute.GridColumn, Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[Generator.ControlDef("ModalWindow", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[MethodDef(InternalNameAttribute.TransactionConfirmedGlobalEvent, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef(InternalNameAttribute.ModalCancelledGlobalEvent, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef(InternalNameAttribute.PopOverClearComponent, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef(InternalNameAttribute.UserWizardConfirm, MethodType_Enum.String, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef(InternalNameAttribute.PopOverActivateComponent, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef(InternalNameAttribute.ModalWindowCloseEvent, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[Generator.VariableDef(InternalNameAttribute.ContextualHelpControlsList, Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Generator.VariableDef(InternalNameAttribute.ContextualHelpControlsListItem, Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[Generator.VariableDef(InternalNameAttribute.ConfirmMessage, Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[Generator.ControlDef("ConditionalConfirmDialog", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	[Generator.VariableDef(InternalNameAttribute.ConfirmationSubId, Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef(InternalNameAttribute.GlobalWizardConfirm, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Generator.VariableDef(InternalNameAttribute.ConfirmationRequired, Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef(InternalNameAttribute.OpenPage, MethodType_Enum.String, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[Generator.VariableDef(InternalNameAttribute.ActivityListItem, Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef(InternalNameAttribute.Refresh, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[Generator.VariableDef(InternalNameAttribute.ActivityList, Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef(InternalNameAttribute.StartPage, MethodType_Enum.String, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef(InternalNameAttribute.ConfirmNo, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef(InternalNameAttribute.ConfirmYes, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef(InternalNameAttribute.ConfirmDialogCancel, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef(InternalNameAttribute.RefreshPage, MethodType_Enum.String, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef(InternalNameAttribute.ConfirmDialogOK, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Generator.VariableDef(InternalNameAttribute.LineSeparatorControlsList, Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[Generator.ControlDef("PopOverWebComponent", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[MethodDef(InternalNameAttribute.Start, MethodType_Enum.SubroutineReference, MethodVisibilityType_Enum.Private, "Start", false)]
	[Generator.ControlDef("PopOverUserControlName", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[Generator.VariableDef(InternalNameAttribute.GridState, Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
	[Generator.ControlDef("PopOverSection", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[Generator.VariableDef(InternalNameAttribute.ModalEventProgramName, Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[Generator.VariableDef(InternalNameAttribute.WizardData, Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
	[Generator.VariableDef(InternalNameAttribute.ModalEventReturnValues, Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[Generator.VariableDef(InternalNameAttribute.ServerNowVariable, Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[Generator.VariableDef(InternalNameAttribute.GridStateFilterValue, Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[Generator.VariableDef(InternalNameAttribute.ServerDateVariable, Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[Generator.VariableDef(InternalNameAttribute.GridStateKey, Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[Generator.ControlDef("ContextHelpUserControl", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[Generator.VariableDef(InternalNameAttribute.HttpRequest, Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[Generator.ControlDef("LineSeparatorUserControl", Generator.ControlType_Enum.Container, Generator.ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[Generator.VariableDef(InternalNameAttribute.LineSeparatorControlsListItem, Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[Generator.VariableDef(InternalNameAttribute.MultiRowCurrentIndex, Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Generator.VariableDef(InternalNameAttribute.TrnContext, Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[Generator.VariableDef(InternalNameAttribute.TrnContextAtt, Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[Generator.VariableDef(InternalNameAttribute.Message, Generator.VariableVisibilityType_Enum.Private, "Message", false)]
	[Generator.VariableDef(InternalNameAttribute.InCollection, Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
	[Generator.VariableDef(InternalNameAttribute.Window, Generator.VariableVisibilityType_Enum.Private, "Window", false)]
	[Generator.VariableDef(InternalNameAttribute.PopOverControlsSDT, Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns false only in two cases: WizardMainPanel names an object that is not a web panel
		// in the default model, or that panel has no FormDesignerPart; each case adds an error to
		// output. Every other path returns true, including an empty WizardMainPanel, a form part
		// whose root is not a WebFormNode, and the case where only a warning was added. Callers
		// can therefore treat true as "no blocking error", not as "no messages".
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool ValidateWizardReferences(OutputMessages output)
		{
			WebPanel wizardWebPanel;
			FormDesignerPart webFormDesignerPart = null;
			WebFormNode wizardMainWebFormNode = null;

			if (!string.IsNullOrEmpty(WizardMainPanel))
			{
				// new Guid throws a FormatException when WizardMainPanel is not in GUID form, and
				// nothing in this method catches it. FromGuid followed by "as WebPanel" gives null
				// both for a missing object and for an object of another type, so both end up in
				// the same error branch.
				wizardWebPanel = (KBObject.FromGuid(KnowledgeBase.DefaultModel, new Guid(WizardMainPanel)) as WebPanel);
				if (wizardWebPanel == null)
				{
					// The FormDesignerPosition ties the error to this node's WizardMainPanel
					// property, so the message points at the property that holds the bad
					// reference. Returning here skips all further checks.
					output.Add(new OutputError(MessagesGetter.GetMessage(Messages.Property__0__references_a_non_existing_object__1_, Name, WizardMainPanel), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
					return false;
				}
				else
				{
					webFormDesignerPart = wizardWebPanel.Parts.Get<FormDesignerPart>();
					if (webFormDesignerPart != null)
					{
						// When FromPart does not yield a WebFormNode, the reference is accepted
						// with no message, and the method falls through to return true.
						wizardMainWebFormNode = webFormDesignerPart.FromPart() as WebFormNode;
						if (wizardMainWebFormNode != null)
						{
							// The referenced panel must have a wizard main node, and that node's
							// related panels must contain this node's source web panel. Either
							// failure only adds a Warning, with no position and no early return,
							// so the reference still counts as valid. GetWizardMainNode is called
							// twice, so a non-null result on the first call is what guards the
							// second.
							if (wizardMainWebFormNode.GetWizardMainNode() == null || !wizardMainWebFormNode.GetWizardMainNode().GetWizardRelatedPanels().Contains(this.Source as WebPanel))
							{
								output.Add(new OutputError(MessagesGetter.GetMessage(Messages.Invalid_0_wizard_main_panel_bad_reference_to_other_panel, wizardWebPanel.Name, "WizardMainPanel", Name), MessageLevel.Warning));
							}
						}
					}
					else
					{
						// A web panel without a FormDesignerPart cannot be a wizard main form, so
						// this is an Error tied to the WizardMainPanel property and validation
						// stops.
						output.Add(new OutputError(MessagesGetter.GetMessage(Messages.Property__0__references_the_panel__1__which_is_not_a_Web_form, Name, wizardWebPanel.Name), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
						return false;
					}
				}
			}
			return true;
		}
		// True when the deprecated flag is set or the form lacks smooth UX. For example, with
		// UseDeprecatedMultirowLogic false and HasSmoothUX() true, it returns false, so the
		// current multirow logic is used. With the flag false but no smooth UX, it returns true
		// anyway.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
		}
		// Security code is generated when any of ActivityName, TransactionName or EntityName is
		// non-empty. For example, only TransactionName set to a value and the other two empty or
		// null gives true. All three empty gives false, and then both security helpers write
		// nothing.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected bool HasSecurity()
		{
			return ((!(String.IsNullOrEmpty((ActivityName)))) || (!(String.IsNullOrEmpty((TransactionName))))) || (!(String.IsNullOrEmpty((EntityName))));
		}
		// Appends the opening half of a guard around the object's start code: an If that tests the
		// authorization call against False, the activity log code, a SELDAZONotAuthorized call,
		// and then Else. Whatever the caller appends next lands in the Else branch, so it runs
		// only for authorized users. AppendEndObjectSecurityCode must follow to close the block.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
			{
				string securityCode;
				// The names go in as !"..." literals, and StandardActivityType becomes a member of
				// SELDAZOStandardActivityType. &PgmName is passed last. The values are
				// concatenated as they are, with no escaping.
				SBAppendLine(sb, "If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
				// The same authorization call without the surrounding If. It is passed to the
				// activity log generator so the log code can use the exact call expression. It
				// differs from the If condition only in spacing.
				securityCode = "SELDAZOIsAuthorizedActivityName.Udp" + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
				// The activity log code is written inside the not-authorized branch, before the
				// SELDAZONotAuthorized call, using the node's activity log class, value and item
				// settings and its Source object.
				LayoutNodes.LayoutNode.GenerateObjectActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Source, securityCode, sb);
				SBAppendLine(sb, "SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
				// The Else is left open on purpose; the authorized start code goes after it, and
				// AppendEndObjectSecurityCode closes the block.
				SBAppendLine(sb, "Else");
			}
		}
		// Writes the EndIf that closes the block opened by AppendStartObjectSecurityCode. It
		// checks the same HasSecurity condition, so the If and EndIf stay balanced only if
		// ActivityName, TransactionName and EntityName do not change between the two calls.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
			{
				SBAppendLine(sb, "EndIf");
			}
		}
	}
}
