/*
 * Part of the web-form designer node. Its attributes list the variable, control and method
 * definitions the node carries. The members here check the wizard main-panel reference and wrap
 * generated event code in an authorization guard. ValidateWizardReferences resolves the named main
 * panel in the knowledge base, checks that its designer is rooted in a WizardMainNode and that it
 * lists this panel back, and reports the first failed step to the output before returning false.
 * AppendStartObjectSecurityCode and AppendEndObjectSecurityCode both test HasSecurity, so together
 * they open and close one If…Else…EndIf block around whatever the caller writes between them.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Structure.OrderedDictionary;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Descriptors;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Parts.UIControls;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Json;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.FirstClassObjects.Base;
using Jalnora.SELDAZO.ObjectDesigner.FirstClassObjects.SdtParser;
using Jalnora.SELDAZO.ObjectDesigner.FirstClassObjects.VariableType;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Genexus.API;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Encoding;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.ResolvedProperties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using LanviRa.TableFormatting;
using LanviRa.Utils;
using LanviRaUtils.Extensions;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.Templates.XmlParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.CDG;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Attributes;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode.ConfirmationDialogDataBuilder;
using Jalnora.SELDAZO.ObjectDesigner.FirstClassObjects;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Session")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "PopOver_Section", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "ContextHelpUserControl", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, @"K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Forced, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, @"K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Method that validate references between web panels, if there is any error returns false.
        /// </summary>
        private bool ValidateWizardReferences(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // Assigned only inside the non-empty branch, and every later use in that branch comes
            // after the assignment.
            Jalnora.Genexus.Common.Objects.WebPanel formNodeWebPanel;

            // A null or empty WizardMainPanel skips every lookup and goes straight to the error in
            // the else branch, since there is no name to resolve.
            if (!string.IsNullOrEmpty(WizardMainPanel))
            {
                // The name is parsed as a qualified name with this node's ObjectType and looked up
                // in the active module only; the as cast turns both a missing object and an object
                // of another type into null, so both cases end at the same error below.
                formNodeWebPanel = KnowledgeBase.GetObjectByName(KnowledgeBase.ActiveModule, Jalnora.Architecture.Common.Objects.KBObjectQualifiedName.Parse(WizardMainPanel, ObjectType)) as Jalnora.Genexus.Common.Objects.WebPanel;

                if (formNodeWebPanel == null)
                {
                    // The first message identifies this node by its Guid and the second names the
                    // panel to check; the position makes the error point at the WIZARDMAINPANEL
                    // property of this node's designer. Returning at once keeps the later steps
                    // from dereferencing null.
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.CantFindWizardMainPanel, Guid.ToString()), String.Format(Messages.CheckWizardMainPanel, WizardMainPanel, Guid.ToString()), FormDesignerPosition.GetStandardFormDesignerPosition(this, FormDesignerPosition.WIZARDMAINPANEL)));

                    return false; //No validation is needed, it returns false because there is an error on the references.
                }

                // A web panel can exist without a form-designer part, so a null result is reported
                // as its own error rather than being dereferenced.
                var formNodeDesignerPart = formNodeWebPanel.Parts.Get<FormDesignerPart>();

                if (formNodeDesignerPart == null)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.CheckWizardMainPanel, WizardMainPanel, Guid.ToString()), String.Format(Messages.WizardMainPanelHasNoDesigner, WizardMainPanel, Guid.ToString()), FormDesignerPosition.GetStandardFormDesignerPosition(this, FormDesignerPosition.WIZARDMAINPANEL)));
                    return false; //No validation is needed, it returns false because there is an error on the references.
                }
                else if (!(formNodeDesignerPart.ParentStructureNode is WizardMainNode))
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.WizardMainPanelDesignerIsNotWizard, WizardMainPanel, Guid.ToString()),
                                                                        String.Format(Messages.WizardMainPanelDesignerFormTemplateChanged, WizardMainPanel, Guid.ToString()), FormDesignerPosition.GetStandardFormDesignerPosition(this, FormDesignerPosition.WIZARDMAINPANEL)));
                    return false;//No validation is needed, it returns false because there is an error on the references.
                }
                else
                {
                    // The reference must also hold in reverse: the main panel's related-panel list
                    // has to contain this node's own web panel. The cast cannot fail here because
                    // the branch above has already ruled out any other root type.
                    if (((WizardMainNode)formNodeDesignerPart.ParentStructureNode).GetWizardRelatedPanels().Contains(this.KBObject as Jalnora.Genexus.Common.Objects.WebPanel) == false)
                    {
                        // CantFindWizardMainPanel is reused as the headline, and the detail
                        // message about the related web panel is what tells this case apart from
                        // the missing-panel one.
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.CantFindWizardMainPanel, Guid.ToString()),
                                                                            String.Format(Messages.CheckWizardMainPanelRelatedWebPanel, WizardMainPanel, Guid.ToString()), FormDesignerPosition.GetStandardFormDesignerPosition(this, FormDesignerPosition.WIZARDMAINPANEL)));

                      return false; //No validation is needed, it returns false because there is an error on the references.
                    }
                }
            }
            else
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.WizardMainPanelReferenceIsEmpty, Guid.ToString()), String.Format(Messages.SetWizardMainPanel, Guid.ToString()), FormDesignerPosition.GetStandardFormDesignerPosition(this, FormDesignerPosition.WIZARDMAINPANEL)));

                return false; //No validation is needed, it returns false because there is an error on the references.
            }

            // Reached only when the name is set, resolves to a web panel, has a wizard designer
            // and lists this panel; nothing is added to output in that case.
            return true;
        }

        // True when UseDeprecatedMultirowLogic forces the older logic, or when HasSmoothUX reports
        // false. For example, the flag false with no smooth UX still yields true; only the flag
        // false together with smooth UX yields false.
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return this.UseDeprecatedMultirowLogic || (this.HasSmoothUX() == false);
        }

        // Any one of the three names being non-empty turns security on. For example, only
        // EntityName set to Customer is enough, and the other two names are then emitted as empty
        // strings in the generated calls.
        protected bool HasSecurity()
        {
            return !String.IsNullOrEmpty(ActivityName)
                || !String.IsNullOrEmpty(TransactionName)
                || !String.IsNullOrEmpty(EntityName);
        }

        // Writes the opening of a guard into sb: an If that tests the authorization call for
        // False, then the logging and not-authorized call for the denied branch, then Else. The
        // authorized code is left for the caller to write next. Must be paired with
        // AppendEndObjectSecurityCode on the same sb. Both depend on HasSecurity, so the three
        // names must not change between the two calls, or the If will lack its EndIf or an EndIf
        // will appear alone.
        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            string getObjectType;

            if (HasSecurity())
            {
                // The three names go into !"…" literals, StandardActivityType is written as a
                // member of SELDAZOStandardActivityType, and &PgmName is passed last. With
                // EntityName Customer and the other names empty, this emits If
                // (SELDAZOIsAuthorizedActivityName.Udp(!"Customer",!"",
                // SELDAZOStandardActivityType.X, !"" , &PgmName) = False), where X is the
                // StandardActivityType value.
                sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");

                // Not written to sb here: the same argument list is wrapped in the method named by
                // SecurityHelper._GET_SELDAZO_OBJECT_TYPE_METHOD_NAME. It is handed to AppendLog
                // as a ready-made expression, together with the activity-log settings and
                // Language.
                getObjectType = SecurityHelper._GET_SELDAZO_OBJECT_TYPE_METHOD_NAME + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";

                // Called after the If line and before the not-authorized call, so whatever
                // AppendLog writes lands inside the denied branch, ahead of that call.
                AppendLog(sb, ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Language, getObjectType);

                // Receives the same arguments as the authorization check, so the denied branch
                // reports exactly the entity, transaction, activity type and activity that were
                // tested.
                sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");

                // Else leaves the block open; code the caller appends afterwards runs only when
                // the authorization check does not return False.
                sb.AppendLine("Else");
            }
        }

        // Closes the block opened by AppendStartObjectSecurityCode. With no security name set,
        // neither method writes anything, so the caller's code is emitted without a guard.
        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                sb.AppendLine("EndIf");
            }
        }
    }
}
