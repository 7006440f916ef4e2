/*
 * Builds the source text of the generated Start event for a web form node, along with the helpers
 * that write its grid settings, pop-over and attributes-section parts. GenerateStartEvent appends
 * fragments to one StringBuilder in a fixed order and ends with EndSub, so the returned string is
 * a whole event body. Several fragments open an If that a later step closes under the same
 * condition, so the calls must keep their order. The class attributes declare the variables,
 * controls and events the generated code refers to, keyed by the names the generator methods look
 * up.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.Genexus;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Attributes;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Reflection;
using LanviRaUtils.String;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Objects;
using Jalnora.Udm.Framework;
#region RunManagement
using Jalnora.Architecture.Common.Packages;
#endregion RunManagement
using AN = Jalnora.SELDAZO.WebPanelBuilderGen.Resources.AttributeNames;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a lookup key with the name used in
    // generated code. For example, GenerateStartEvent resolves the key HttpRequest through
    // GetVariableName. Names such as SELDAZOFilterValuesSDT_{InternalName} carry a placeholder, so
    // each node gets its own variable.
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]

    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_Section")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]

    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_UC")]

    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
    
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]

    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]

    [VariableDef("ActivityLogProperties")]

    [VariableDef("ActivityLogProperty")]

    [VariableDef("Guid")]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]

    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]

    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]

    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]

    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]

    [VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection")]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]

    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]

    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]

    [VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem")]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]

    [VariableDef("Session")]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]

    [VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId")]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]

    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]

    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]

    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]

    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]

    [VariableDef("OutFile")]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]

    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]

    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]

    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]

    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]

    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]

    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'",false)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose")]

    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed")]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled")]

    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]

    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]

    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // The attribute ties this method to the Start event declared by MethodDef("Start") on the
        // class, so its string becomes that event's body.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Start")]
        public string GenerateStartEvent()
        {
            // Declared outside the branches because both paths below assign it, and either path
            // may be the one that returns.
            StringBuilder sb;
            // Only a form with no dynamic combo that has an add item can take the short path. It
            // writes the layout's own Start code, the conditional-confirm setup and the activity
            // log call, and then returns.
            if (!this.ContainsSELDAZODynamiccomboControlWithAddItem())
            {
                sb = new StringBuilder();

                AppendEventCodeFromLayout(sb, "Start");

                // The early return needs both this condition and the one above. If either fails,
                // control falls through to the full generation below.
                if (this.IsAncestorOfType(this.Part.Root) != null)
                {
                    InitializeConditionalConfirm(sb);
                    LogActivityMethodCallCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GenerateActivityLogMethodCall(), sb);
                    // The short path closes the event itself because it returns before the shared
                    // EndSub at the end.
                    sb.AppendLine("EndSub");
                    return sb.ToString();
                }
            }

            // A fresh builder is created here, so nothing appended in the branch above appears in
            // the output of this path.
            sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Start");


            // Wizard pages load the wizard SDT before the main wizard start code. The EndIf and
            // AppendWizardMainEndCode further down pair with this code only when the generator is
            // not Moby.
            if (this.IsInsideWizard())
            {
                AppendWizardSDTLoad(sb);
                AppendWizardMainStartCode(sb);
            }

            if (this.IsStandaloneAction())
            {
                AppendStandaloneActionStartEventInitializationCode(sb);
            }

            // Opens the object-security section. The matching EndIf is written further down under
            // the same ExistObjectSecurityForGridLayout test, so everything in between runs inside
            // it.
            if (this.ExistObjectSecurityForGridLayout())
            {
                AppendStartObjectSecurityCode(sb);
            }

            AppendInitializeGridRowsPerPageCode(sb);

            // Writes code only for forms generated for Moby. The loop further down skips every
            // grid when the generator is Moby, so for each grid only one of the two places writes
            // these settings.
            AppendGridSettingsInitializationCode(sb);

            CodeVariablesInitialization(sb);

            // Grid initialization runs for every form, inside the security block opened above
            // when one exists.
            CodeGridsInitialization(sb);

            AppendLineSeparatorUserControlStartCode(sb);

            AppendMultipleSelectionInitializationCode(sb);

            // Wizard pages get no per-grid settings here. Grids bound to a LoadOnCoachMark
            // variable are also skipped.
            if (!this.IsInsideWizard())
            {
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    if (grid.HasVariableAs(AN.Variable.LoadOnCoachMark) ||
                        WebFormGenerator == WebFormGenerators_Enum.Moby)
                    {
                        continue;
                    }

                    // A grid without a Visible variable gets its settings only on the first GET
                    // request, so postbacks keep whatever the user changed. The matching "EndIf"
                    // follows the grid settings.
                    if (!grid.HasVariableAs(AN.Variable.Visible))
                    {
                        sb.AppendWithNewLine("If &" + this.GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
                    }


                    // Casting the enum to int writes its numeric value into the generated
                    // assignment, not its member name.
                    sb.AppendWithNewLine(string.Format("{0}.BackColorStyle = {1}", grid.GetUniqueControlIdVariable("Grid"), (int)(WebPanelDesignerSettings.GridsDefaultRowBackgroundStyle)));

                    // The settings come from the owning FormDesignerPart and are read again for
                    // each grid. They do not depend on the grid.
                    WebPanelDesignerSettings webPanelDesignerSettingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    if (webPanelDesignerSettingsProperties.HideNoRecordsNoDataMessage)
                    {
                        // With CustomNoDataMessage "No data" and IconNoDataMessage "fa-info", this
                        // writes a caption assignment ending in = "No data" + !" fa-info". The
                        // space after !" comes from the literal here.
                        sb.AppendWithNewLine(AppendVariableAssignment(grid.GetUniqueControlIdVariable("GridSettingsLabel"), ".Caption") + " = \"" + webPanelDesignerSettingsProperties.CustomNoDataMessage + "\" + !\" " + webPanelDesignerSettingsProperties.IconNoDataMessage + "\"");
                    }

                    // Initialize the grid settings outer table as not visible
                    sb.AppendWithNewLine(AppendObjectPropertyAssignment(grid.GetUniqueControlIdVariable("GridSettingsContentOuterTable"), "Visible") + " = False");

                    // Must test the same condition as the opening If above, or the generated
                    // If/EndIf pairs would not balance for this grid.
                    if (!grid.HasVariableAs(AN.Variable.Visible))
                    {
                        sb.AppendWithNewLine("EndIf");
                    }
                }
            }

            // Moby output gets no wizard step code and no wizard EndIf, even on wizard pages.
            if (WebFormGenerator != WebFormGenerators_Enum.Moby)
            {
                this.AppendWizardStepStartCode(sb);

                if (this.IsInsideWizard())
                {
                    sb.AppendWithNewLine("EndIf");
                }

                this.AppendWizardMainEndCode(sb);
            }

            // Closes the object-security section opened near the top. It is skipped exactly when
            // that section was not opened.
            if (this.ExistObjectSecurityForGridLayout())
            {
                sb.AppendWithNewLine("EndIf");
            }

            this.AppendPopOverControlsCode(sb);

            // The wizard confirm control starts hidden on a wizard, and on a non-wizard page that
            // has a conditional confirm. Moby output never gets this line.
            if (WebFormGenerator != WebFormGenerators_Enum.Moby && (this.IsAWizard() || (!this.IsInsideWizard() && HasConditionalConfirm())))
            {
                sb.AppendWithNewLine(AppendObjectPropertyAssignment(this.GetUniqueControlIdVariable(WebPanelDesignerSettings.WizardConfirmSettingName), "Visible") + " = False");
            }

            this.AppendAttributesSectionsInitializationCode(sb);

            if (this.HasConditionalConfirm())
            {
                this.AppendConditionalConfirmLoadCode(sb);
            }

            // This tests the security setting of the form cast from AncestorOfType(this.Root), not
            // of this node. The modal window confirmation setup and the second activity log call
            // depend on that form.
            if (((WebFormNode)this.AncestorOfType(this.Root)).ExistObjectSecurityForGridLayout())
            {
                GenerateModalWindowTransactionConfirmationControlInitializationCode(sb, "ModalWindow", "ModalWebComponent");
                LogActivityMethodCallCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GenerateActivityLogMethodCall(), sb);
            }

            // Called on every full-generation path regardless of the security test above.
            this.AppendEndObjectSecurityCode(sb);

            // The short path and this path both finish with EndSub, so callers always receive a
            // closed event body.
            sb.AppendLine("EndSub");
            return sb.ToString();
        }

        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // The whole method writes nothing unless the form is generated for Moby. In that case
            // the per-grid loop in GenerateStartEvent skips every grid.
            if (this.IsGeneratedForMoby())
            {
                WebPanelDesignerSettings webPanelDesignerSettingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    // Grids bound to a LoadOnCoachMark variable or to a Visible variable get no
                    // settings here. This differs from the other loop, which still writes settings
                    // for Visible-bound grids, only without the GET guard.
                    if (grid.HasVariableAs(AN.Variable.LoadOnCoachMark))
                    {
                        continue;
                    }

                    if (grid.HasVariableAs(AN.Variable.Visible))
                    {
                        continue;
                    }

                    // Uses the literal variable name "HttpRequest" rather than the resolved name
                    // used in the other loop; its "EndIf" follows the grid settings.
                    sb.AppendWithNewLine("If &HttpRequest.Method = SELDAZOHttpMethod.Get");

                    // Writes the same default row style, no-data caption and hidden outer table as
                    // the non-Moby loop. Both copies must be changed together to keep the two
                    // outputs alike.
                    sb.AppendWithNewLine(string.Format("{0}.BackColorStyle = {1}", grid.GetUniqueControlIdVariable("Grid"), (int)(WebPanelDesignerSettings.GridsDefaultRowBackgroundStyle)));

                    if (webPanelDesignerSettingsProperties.HideNoRecordsNoDataMessage)
                    {
                        sb.AppendWithNewLine(AppendVariableAssignment(grid.GetUniqueControlIdVariable("GridSettingsLabel"), ".Caption") + " = \"" + webPanelDesignerSettingsProperties.CustomNoDataMessage + "\" + !\" " + webPanelDesignerSettingsProperties.IconNoDataMessage + "\"");
                    }

                    // Initialize the grid settings outer table as not visible
                    sb.AppendWithNewLine(AppendObjectPropertyAssignment(grid.GetUniqueControlIdVariable("GridSettingsContentOuterTable"), "Visible") + " = False");

                    // Written unconditionally because every grid that reaches this point opened
                    // the GET If above.
                    sb.AppendWithNewLine("EndIf");
                }
            }
        }

        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // Delegates to the shared pop-over initialization, passing this node as the form the
            // pop-over code is generated for.
            AppendPopOverEventInitializationCode(sb, this, false);
        }

        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The //Attributes selector picks every Attributes element under this node. Their
            // delayed-load code is appended in the order the selection returns them. Each match is
            // cast to AttributesNode by the foreach.
            foreach (AttributesNode node in this.SelectElements("//Attributes"))
            {
                AttributesSectionDelayedLoadCode(node, sb);
            }
        }
    }
}
