/*
 * Builds the source text for a web form's Start event. Class attributes declare the variables,
 * methods and controls that the generated code refers to by name. GenerateStartEvent first copies
 * any Start code written in the layout. It then takes one of two paths, depending on whether the
 * layout's top-level object is a WebFormNode, and finishes with the dynamic layout standard code.
 * The private helpers each append one block to a shared StringBuilder, so their call order is the
 * order of statements in the generated event.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Keys such as OpenPage, StartPage, HttpRequest and TableConditionalConfirm are the ones
    // GenerateStartEvent passes to GetName when it writes statements. Names containing
    // {InternalName}, such as MultipleFilterItem_{InternalName}, carry that placeholder in the
    // declared runtime name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.RunTime, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.RunTime, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.RunTime, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Declaration, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Declaration, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.RunTime, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.RunTime, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.RunTime, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.RunTime, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.RunTime, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Declaration, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Declaration, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Declaration, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.RunTime, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.RunTime, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Declaration, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RunTime, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.RunTime, "HttpRequest", false)]
    // Declaration property variable used for LineSeparatorControlsList.
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Declaration, "LineSeparatorControlsList", true)]

    // Contextual Help
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Declaration, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RunTime, "ControlsListItem", true)]

    // -- SELDAZOWizards
    [VariableDef("WizardData", VariableVisibilityType_Enum.RunTime, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.RunTime, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.RunTime, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.RunTime, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.RunTime, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.RunTime, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.RunTime, "GridColumn", true)]

    [MethodDef("Start", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.RunTime, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RunTime, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RunTime, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.RunTime, "FoundColumn", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.RunTime, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.RunTime, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.RunTime, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.RunTime, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.RunTime, "WizardItemInCollection", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.RunTime, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.RunTime, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.RunTime, "PopOverSelectedUrl", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.RunTime, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        Jalnora.SELDAZO.Common.IForm
    {
        // Builds and returns the Start event body; the attribute ties this method to the Start
        // method declared on the class.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("Start")]
        public String GenerateStartEvent()
        {
            // Holds the layout's top-level node only when it is a WebFormNode, otherwise null;
            // this decides which of the two code paths below is written.
            var topLevelObject = Utility.AsNullable(ModelConversionUtiities.GetTopLevelObjectNode(this.GetLayoutObject()), objectNode => objectNode as WebFormNode);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Layout-authored Start code comes first, ahead of every generated statement on either
            // path.
            AppendEventCodeFromLayout(sb, "Start");

            if (topLevelObject != null)
            {
                // Opens the security block that AppendEndObjectSecurityCode closes near the end of
                // this branch, after the activity log.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard SDT load is emitted only when the form sits inside a wizard, and
                // always after both wizard start blocks.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }
                // OpenPage is called after security and wizard setup and before grid and
                // standalone action initialization; the AppendLine below ends that group.
                sb.Append($"Do {GetName("OpenPage")}");
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                sb.AppendLine();
                // Hides the conditional-confirm table at start, but only when the form has a
                // conditional confirm.
                if (HasConditionalConfirm())
                {
                    sb.Append($"{this.GetName("TableConditionalConfirm")}.Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                // Pop-over control code is written only when AppendDynamicLayoutCode returns true;
                // the call itself is made every time this path runs.
                if (this.AppendDynamicLayoutCode())
                {
                    AppendPopOverControlsCode(sb);
                }

                // Activity log code sits between the start and end security blocks in both
                // branches.
                ActivityLogClass.AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, sb);

                AppendEndObjectSecurityCode(sb);
                // Grid display settings are the last statements of this branch, after the security
                // block is closed.
                AppendGridSettingsInitializationCode(sb);
            }
            else
            {
                // On this path the conditional confirm, grids, attributes, multiple selection and
                // variables are initialized unconditionally, before any request check.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Opens a generated If so that security, OpenPage, row-count settings and the
                // activity log run only for GET requests; the EndIf written below closes it.
                sb.Append($"\r\nIf &{GetName("HttpRequest")}.Method = SELDAZOHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.Append($"\r\n\tDo {this.GetName("OpenPage")}");
                // Writes one initial row-count setting per grid returned by SelectGrids, inside
                // the GET block.
                foreach (BaseGridNode item in this.SelectGrids())
                {
                    AppendNumberOfRowInitialSettingCode(sb, item);
                }

                ActivityLogClass.AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, sb);

                AppendEndObjectSecurityCode(sb);
                sb.Append("\r\nEndIf");
                // StartPage is written after the EndIf, so it is called for every request method,
                // not only GET.
                sb.AppendFormat("\r\nDo {0}", GetName("StartPage"));
            }

            // Both branches end with the dynamic layout standard code for Start before the
            // accumulated text is returned.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        // Writes per-grid display settings, reading the grid-settings label caption and suffix
        // from the designer settings of this node's part.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // The part must be a FormDesignerPart, since the cast is direct.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode grid in SelectGrids())
            {
                // The generator check does not depend on the grid, so unless WebFormGenerator is
                // Default every grid is skipped and nothing is written.
                if (WebFormGenerator != WebFormGenerators_Enum.Default)
                    continue;

                // Each grid reaching this step gets a BackColorStyle assignment with the value 3.
                sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", grid.GetName("Grid"), 3));

                // The following steps apply only to grids whose settings are hidden; for those the
                // outer settings table is made invisible.
                if (!grid.GridSettingsHidden)
                    continue;

                sb.Append("\r\n" + grid.GetName("GridSettingsContentOuterTable") + ".Visible = False");

                // The label caption is set only when the suffix is non-empty and the grid shows
                // its label; both checks are needed.
                if (string.IsNullOrEmpty(settings.GridSettingsLabelSuffix))
                    continue;

                if (!grid.ShowGridSettingsLabel)
                    continue;

                // Example: with caption Settings and suffix (x), the text written is the label
                // name followed by .Caption = "Settings" + !" (x)", so the suffix follows the
                // caption after one space.
                sb.Append("\r\n" + grid.GetName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsLabelCaption + "\" + !\" " + settings.GridSettingsLabelSuffix + "\"");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // Delegates to the shared pop-over helper, passing this node and false.
            PopOverHelper.AppendPopOverControlsCode(sb, this, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Every node matched by //Attributes is cast directly to AttributesNode and appends
            // its own initialization, in the order the selection returns them.
            foreach (BaseDesignerNode node in SelectElements("//Attributes"))
            {
                ((AttributesNode)node).AppendInitializationCode(sb);
            }
        }
    }
}
