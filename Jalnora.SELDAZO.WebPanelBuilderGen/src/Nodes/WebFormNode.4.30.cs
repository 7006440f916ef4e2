/*
 * Builds the generated source text of the form's Start event, appending each fragment of event
 * code to a single StringBuilder. GenerateStartEvent first copies any matching Start code from the
 * layout object, then takes one of two sequences depending on whether the root node is a
 * WebFormNode, and finishes with the dynamic layout code. The private helpers each add one piece,
 * such as grid settings, pop-over controls, attribute sections or layout event code. Control,
 * variable and method names come from lookups on keys declared in the class attributes.
 */
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes declare the keys that the code below
    // passes to GetControlName, GetVariableName and GetMethodName, such as
    // "TableConditionalConfirm", "HttpRequest", "OpenPage" and "StartPage"; a key used there needs
    // its declaration here.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
        CaptionProperties = "Title"
   )]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.NotSet, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NotSet, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.NotSet, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ObjectScope, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ObjectScope, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotSet, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotSet, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotSet, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotSet, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NotSet, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ObjectScope, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ObjectScope, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ObjectScope, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotSet, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotSet, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ObjectScope, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotSet, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotSet, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ObjectScope, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ObjectScope, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotSet, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NotSet, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotSet, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotSet, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NotSet, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NotSet, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotSet, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NotSet, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.UserControlSubScope, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.UserControlSubScope, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotSet, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NotSet, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NotSet, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotSet, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NotSet, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.NotSet, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotSet, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotSet, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotSet, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotSet, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotSet, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotSet, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.UserControlSubScope, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.UserControlSubScope, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebObject_Button, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IWebFormGenerator,
        IVariablesGenerator,
        IMethodsGenerator,
        IRulesGenerator,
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
        /// <summary>
        /// Returns the generated source code corresponding to the start event of the form
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The as-cast gives null for any other root type, so only a WebFormNode root takes the
            // first branch; every other root gets the sequence wrapped in an HTTP method check.
            bool isNewForm = (this.GetRoot() as WebFormNode) != null;
            StringBuilder sb = new StringBuilder();
            // Layout code is appended before everything else, so it precedes the security and
            // initialization code in both branches.
            AppendEventCodeFromLayout(sb, "Start");

            if (isNewForm)
            {
                // Everything appended between here and AppendEndObjectSecurityCode ends up between
                // the security start and end fragments, so these two calls must stay paired and in
                // this order.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard SDT load is emitted only for nodes inside a wizard, and it comes
                // after the wizard main and step start code.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }
                // No line break is appended after the OpenPage call here.
                sb.Append("Do " + this.GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // This line break is the only separator before the Visible=False statement below,
                // which is appended with no leading break of its own.
                sb.AppendLine();
                if (HasConditionalConfirm())
                {
                    sb.Append(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                if (this.HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }
                // The activity log code is written before the security end fragment, so it falls
                // inside the secured block in both branches.
                ActivityLogHelper.WriteActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetContext(), sb);
                AppendEndObjectSecurityCode(sb);
                AppendGridSettingsInitializationCode(sb);
            }
            else
            {
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // The generated If opens a block that contains the security start, OpenPage, the
                // per-grid start code, the activity log and the security end, so these run only
                // for GET requests; the EndIf is appended just before the StartPage call.
                sb.Append(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", this.GetVariableName("HttpRequest")));
                AppendStartObjectSecurityCode(sb);
                sb.Append(string.Format("\r\n\tDo {0}", this.GetMethodName("OpenPage")));
                // Each grid appends its own start code inside the GET block, in the order
                // SelectGrids returns the grids.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendStartEventCode(sb);
                }
                ActivityLogHelper.WriteActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetContext(), sb);
                AppendEndObjectSecurityCode(sb);
                sb.Append("\r\nEndIf");
                // StartPage comes after the EndIf, so the generated code calls it on every request
                // method, not only GET.
                sb.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
            }

            // The dynamic layout code for "Start" is appended last, after either branch.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        // Emits per-grid display settings, but only when the form generator is HTML; for any other
        // generator the loop skips every grid and adds nothing. Each grid gets BackColorStyle = 3.
        // Grids with settings also get their settings outer table hidden and, when a results label
        // is configured and the grid shows it, a caption assignment.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // The direct cast throws InvalidCastException if Part is not a FormDesignerPart; the
            // settings are read once and shared by all grids.
            WebPanelDesignerSettings gridSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.HTML) continue;
                sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", grid.MakePrivateWebObjectName("Grid"), 3));
                // Grids without settings keep only the BackColorStyle line.
                if (!grid.HasGridSettings) continue;
                sb.Append("\r\n" + grid.MakePrivateWebObjectName("GridSettingsContentOuterTable") + ".Visible = False");
                // Only GridLabelOfResults is checked for emptiness; an empty GridCaption still
                // yields an empty quoted literal.
                if (!string.IsNullOrEmpty(gridSettings.GridLabelOfResults) && grid.ShowGridSettingsLabel)
                {
                    // With caption Results and label found, the text appended is Caption =
                    // "Results" + !" found", so the label follows the caption after a space in a
                    // second, !-prefixed literal.
                    sb.Append("\r\n" + grid.MakePrivateWebObjectName("GridSettingsLabel") + ".Caption = \"" + gridSettings.GridCaption + "\" + !\" " + gridSettings.GridLabelOfResults + "\"");
                }
            }
        }

        // Delegates to the StringBuilder extension, passing this node and false; it is called only
        // when HasPopOverControls returns true.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            sb.AppendPopOverControlsCode(this, false);
        }

        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The "//Attributes" selector gathers Attributes elements from the whole tree, not
            // only direct children.
            var attributesNodes = SelectElements("//Attributes");
            // The foreach casts each selected element to AttributesNode, so an element of another
            // type would throw InvalidCastException.
            foreach (AttributesNode attributesNode in attributesNodes)
            {
                attributesNode.InitializeCollectionsLabelAndColumns(sb);
            }
        }

        // Copies into sb the code of the layout object's event whose dotted id equals methodId,
        // for example "Start". When there is no layout object, or its events source is blank, only
        // the grid-related layout code is appended.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            if (GetLayoutObject() != null)
            {
                // GetLayoutObject is called twice, once for the null check and once here.
                string eventsSource = GetLayoutObject().GetContext().Parts.Get<EventsPart>().Source;
                // A source of only whitespace counts as empty, so nothing is parsed.
                if (!string.IsNullOrEmpty(eventsSource.Trim()))
                {
                    // FirstOrDefault keeps only the first MethodCode with a matching DottedId;
                    // later events with the same id are ignored, and no match gives null.
                    MethodCode methodCode = CodeFragment.GetParsedEventLines(eventsSource)
                        .FirstOrDefault(code => (code is MethodCode) && ((code as MethodCode).DottedId == methodId)) as MethodCode;

                    if (methodCode != null)
                    {
                        AppendUnconditionalEventCodeFromLayout(sb, methodCode);
                    }
                }
            }

            // This runs whether or not a layout object or a matching event was found.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }
    }
}
