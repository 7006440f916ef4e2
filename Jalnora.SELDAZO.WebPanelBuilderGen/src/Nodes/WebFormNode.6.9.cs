/*
 * Part of the WebFormNode designer node that builds event source text for the generated web panel
 * by appending lines to a StringBuilder supplied by the caller. Form-level code comes from two
 * places: the Events part of the associated layout object, where only the named method is used and
 * its conditional sections are stripped, and the LayoutContent child nodes, whose code is wrapped
 * in start and end marker comments. After the form-level text, each grid returned by SelectGrids
 * adds its own event or Start initialization code. Nothing is returned and no fields are written,
 * so the order of calls decides the order of the generated lines.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Common.Framework.Library;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BusinessComponent;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPartGenerator.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.UI.Framework.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.Common.ActionParsers;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.CommandCodeGen;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.Web;
using System.CodeDom;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.SessionState;
using Jalnora.SELDAZO.Common.Services;
using LanviRa.Utils.Helpers.Filters;
using Jalnora.SELDAZO.CommandsLibrary;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Generator.WebPanels;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.Helpers.LayoutManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeTemplates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite;
using Jalnora.SELDAZO.Common.Helpers.LayoutObject;
using LanviRa.Utils.Helpers.AadHelper;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.Utils.Helpers.TextBlock;
using LanviRa.Utils.Helpers.SocialBar;
using LanviRa.Utils.Services;
using LanviRa.Controls;
using LanviRa.Utils.Helpers.HTML;
using LanviRa.Utils.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Nodes

    // The attributes on this class declare the controls, methods and variables the node
    // contributes to the generated object, each under a MethodName or VariableName with a
    // GeneratorKey. The ControlDef entries are all UserControlAlways controls visible in interface
    // and implementation. The MethodDef entries mix WebInternal subroutines, whose keys are quoted
    // names such as 'U_RefreshPage', with Native events keyed to control or global events. Start,
    // Refresh and the three page subroutines set IsDuplicable = false. The VariableDef entries
    // mark which variables are sent to the client; TrnContext, Window, Message and HttpRequest set
    // SendToClient = false. The three filter variables contain an {InternalName} placeholder in
    // their generator keys.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef(MethodName = "ContextHelpUserControl", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "ContextHelpUserControl")]
    [ControlDef(MethodName = "LineSeparatorUserControl", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "LineSeparatorUserControl")]
    [ControlDef(MethodName = "ConditionalConfirmDialog", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "K2BT_ConfirmDialog")]
    [ControlDef(MethodName = "PopOverWebComponent", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "PopOver_WC")]
    [ControlDef(MethodName = "ModalWindow", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "K2BT_ModalWindow")]
    [ControlDef(MethodName = "ModalWebComponent", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "K2BT_ModalWindowComponent")]
    [ControlDef(MethodName = "Table_LineSeparator_ContextHelp_Container", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef(MethodName = "PopOverSection", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "PopOver_Section")]
    [ControlDef(MethodName = "PopOverUserControlName", ControlTypeValue = ControlType_Enum.UserControlAlways, ControlVisibility = ControlVisibilityType_Enum.InterfaceAndImplementation, ControlName = "PopOver_UC")]

    [MethodDef(MethodName = "RefreshPage", Type = MethodType_Enum.WebInternal, VisibilityType = MethodVisibilityType_Enum.Interface, GeneratorKey = "'U_RefreshPage'", IsDuplicable = false)]
    [MethodDef(MethodName = "StartPage", Type = MethodType_Enum.WebInternal, VisibilityType = MethodVisibilityType_Enum.Interface, GeneratorKey = "'U_StartPage'", IsDuplicable = false)]
    [MethodDef(MethodName = "OpenPage", Type = MethodType_Enum.WebInternal, VisibilityType = MethodVisibilityType_Enum.Interface, GeneratorKey = "'U_OpenPage'", IsDuplicable = false)]

    [MethodDef(MethodName = "ConfirmDialogCancel", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.InterfaceAndImplementation, GeneratorKey = "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef(MethodName = "ConfirmDialogOK", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.InterfaceAndImplementation, GeneratorKey = "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef(MethodName = "ConfirmNo", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.InterfaceAndImplementation, GeneratorKey = "'ConfirmNo'")]

    [MethodDef(MethodName = "UserWizardConfirm", Type = MethodType_Enum.WebInternal, VisibilityType = MethodVisibilityType_Enum.Interface, GeneratorKey = "'U_WizardConfirm'")]
    [MethodDef(MethodName = "GlobalWizardConfirm", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.InterfaceAndImplementation, GeneratorKey = "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef(MethodName = "ConfirmYes", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.InterfaceAndImplementation, GeneratorKey = "'ConfirmYes'")]

    [MethodDef(MethodName = "ModalWindowCloseEvent", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "K2BT_ModalWindow.OnClose")]
    [MethodDef(MethodName = "TransactionConfirmedGlobalEvent", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef(MethodName = "ModalCancelledGlobalEvent", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef(MethodName = "PopOverActivateComponent", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "PopOver_UC.ActivateComponent")]
    [MethodDef(MethodName = "PopOverClearComponent", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "PopOver_UC.ClearComponent")]

    [MethodDef(MethodName = "Start", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "Start", IsDuplicable = false)]
    [MethodDef(MethodName = "Refresh", Type = MethodType_Enum.Native, VisibilityType = MethodVisibilityType_Enum.Implementation, GeneratorKey = "Refresh", IsDuplicable = false)]

    [VariableDef(VariableName = "ServerNowVariable", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ServerNowVariable", SendToClient = true)]
    [VariableDef(VariableName = "ServerDateVariable", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ServerDateVariable", SendToClient = true)]
    [VariableDef(VariableName = "WizardData", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "WizardData", SendToClient = true)]
    [VariableDef(VariableName = "GridStateFilterValue", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridStateFilterValue", SendToClient = true)]
    [VariableDef(VariableName = "ActivityLogProperties")]
    [VariableDef(VariableName = "ActivityLogProperty")]
    [VariableDef(VariableName = "WizardItemIndex", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "WizardItemIndex", SendToClient = true)]
    [VariableDef(VariableName = "StepCompleted", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "WizardStepCompleted", SendToClient = true)]
    [VariableDef(VariableName = "WizardMainSDT", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "WizardMainSDT", SendToClient = true)]
    [VariableDef(VariableName = "WizardItemInCollection", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "WizardItemInCollection", SendToClient = true)]
    [VariableDef(VariableName = "TrnContext", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "TrnContext", SendToClient = false)]
    [VariableDef(VariableName = "TrnContextAtt", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "TrnContextAtt", SendToClient = false)]
    [VariableDef(VariableName = "ConfirmMessage", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ConfirmMessage", SendToClient = true)]
    [VariableDef(VariableName = "ContextualHelpControlsList", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "ControlsList", SendToClient = true)]
    [VariableDef(VariableName = "ContextualHelpControlsListItem", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ControlsListItem", SendToClient = true)]
    [VariableDef(VariableName = "ConfirmationSubId", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "ConfirmationSubId", SendToClient = true)]
    [VariableDef(VariableName = "ActivityList", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "ActivityList", SendToClient = true)]
    [VariableDef(VariableName = "ActivityListItem", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "ActivityListItem", SendToClient = true)]
    [VariableDef(VariableName = "ConfirmationRequired", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ConfirmationRequired", SendToClient = true)]
    [VariableDef(VariableName = "InCollection", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "InCollection", SendToClient = true)]
    [VariableDef(VariableName = "Window", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "Window", SendToClient = false)]
    [VariableDef(VariableName = "Message", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "Message", SendToClient = false)]
    [VariableDef(VariableName = "MultiRowCurrentIndex", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "MultiRowCurrentIndex", SendToClient = true)]
    [VariableDef(VariableName = "GridStateKey", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridStateKey", SendToClient = true)]
    [VariableDef(VariableName = "LineSeparatorControlsList", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "LineSeparatorControlsList", SendToClient = true)]
    [VariableDef(VariableName = "GridState", VisibilityType = VariableVisibilityType_Enum.StaticVariable, GeneratorKey = "GridState", SendToClient = true)]
    [VariableDef(VariableName = "LineSeparatorControlsListItem", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "LineSeparatorControlsListItem", SendToClient = true)]

    [VariableDef(VariableName = "SavedGridView", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "SavedGridView", SendToClient = true)]
    [VariableDef(VariableName = "HttpRequest", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "HttpRequest", SendToClient = false)]
    [VariableDef(VariableName = "Session")]
    [VariableDef(VariableName = "Guid")]
    [VariableDef(VariableName = "OutFile")]

    [VariableDef(VariableName = "SELDAZOFilterValuesSDTItem", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "SELDAZOFilterValuesSDTItem_{InternalName}", SendToClient = true)]
    [VariableDef(VariableName = "MultipleFilterItem", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "MultipleFilterItem_{InternalName}", SendToClient = true)]
    [VariableDef(VariableName = "SELDAZOFilterValuesSDT", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "SELDAZOFilterValuesSDT_{InternalName}", SendToClient = true)]

    [VariableDef(VariableName = "GridColumn", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridColumn", SendToClient = true)]
    [VariableDef(VariableName = "SelectedByDefault", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridColumnSelectedByDefault", SendToClient = true)]

    [VariableDef(VariableName = "ColumnTitle", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ColumnTitle", SendToClient = true)]
    [VariableDef(VariableName = "AttributeName", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "AttributeName", SendToClient = true)]
    [VariableDef(VariableName = "CurrentColumn", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "CurrentColumn", SendToClient = true)]
    [VariableDef(VariableName = "GridConfiguration", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridConfiguration", SendToClient = true)]
    [VariableDef(VariableName = "GridColumns", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "GridColumns", SendToClient = true)]
    [VariableDef(VariableName = "FoundColumn", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "FoundColumn", SendToClient = true)]
    [VariableDef(VariableName = "ModalWindowOrigin", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ModalWindowOrigin", SendToClient = true)]
    [VariableDef(VariableName = "ModalEventReturnValues", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ModalEventReturnValues", SendToClient = true)]
    [VariableDef(VariableName = "ModalEventProgramName", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "ModalEventProgramName", SendToClient = true)]
    [VariableDef(VariableName = "PopOverControlsSDT", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "PopOverControls", SendToClient = true)]
    [VariableDef(VariableName = "PopOverControlsSDTItem", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "PopOverControlsItem", SendToClient = true)]

    [VariableDef(VariableName = "PopOverSelectedUrl", VisibilityType = VariableVisibilityType_Enum.WorkingStorage, GeneratorKey = "PopOverSelectedUrl", SendToClient = true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, PopOver.IPopOverGenerator, IForm
    {
        #region Layout Code Generation

        // Lets every element matched by "//Attributes" append its own initialization code, in the
        // order SelectElements returns them; with no matches the builder is left unchanged.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode attributesNode in SelectElements<AttributesNode>("//Attributes"))
                attributesNode.AppendInitializationCode(sb);
        }

        // Emits the layout's code for one event, followed by the grids' code for the same event.
        // The form-level part runs only when a layout object exists, its Events source is not
        // blank, and that source holds a method whose name equals methodId.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            var layoutObject = GetLayoutObject();
            // With no layout object, the form-level layout code is skipped, but the grid step at
            // the end still runs.
            if (layoutObject != null)
            {
                // Reads the full Events part source of the layout's knowledge base object, which
                // may define several methods; only one of them is used below.
                string layoutEvents = layoutObject.KBObject.Parts.Get<EventsPart>().Source;
                // A source that is only whitespace counts as empty, so the parser is never given
                // blank text.
                if (!string.IsNullOrEmpty(layoutEvents.Trim()))
                {
                    // The source is split into fragments and the first MethodCode whose Name
                    // equals methodId is taken. The comparison uses string ==, so it is ordinal
                    // and case-sensitive: "Refresh" does not match "refresh". If two methods share
                    // the name, the later one is ignored.
                    var currentMethod = CodeFragment.GetParsedEventLines(layoutEvents)
                        .FirstOrDefault(fragment => fragment is MethodCode method && method.Name == methodId) as MethodCode;
                    // When no method matches, nothing from the layout's Events part is appended
                    // for this event.
                    if (currentMethod != null)
                        AppendUnconditionalEventCodeFromLayout(sb, currentMethod);
                }
            }
            // Runs on every path, including when no layout object or matching method exists, so
            // grid code always comes after any form-level code for the same methodId.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        // Passes the same builder and event id to each grid in turn, so each grid decides for
        // itself what layout code it contributes; with no grids nothing is appended.
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            foreach (BaseGridNode grid in SelectGrids())
                grid.AppendEventCodeFromLayout(sb, methodId);
        }

        // Reduces a layout method to the code that does not depend on grids, filters or action
        // regions, then appends what remains. It is only called from inside the non-null branch of
        // AppendEventCodeFromLayout, which it relies on when it calls GetLayoutObject() again
        // below.
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser works on a copy of the method body text held by BasicParser. Each
            // RemoveSections call below pairs one start marker with the "//-" end marker, so a
            // block such as "//+ If.Filters" ... "//-" is dropped from that text.
            var parser = new BasicParser(currentMethod.Code);
            // The five fixed markers cover grid sections and the filter variants: any filters,
            // combined filters, only the detailed filter, and only the generic filter. None of
            // these blocks reaches the form-level output.
            parser.RemoveSections(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            parser.RemoveSections(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            parser.RemoveSections(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            parser.RemoveSections(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            parser.RemoveSections(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // Each actions region the layout advertises has its own condition tag from
            // GetActionsRegionConditionTag, and those blocks are removed too. This loop calls
            // GetLayoutObject() again without a null check, so it depends on the caller having
            // already seen a non-null layout object.
            foreach (string actionsRegion in GetLayoutObject().AvailableActionsRegions)
                parser.RemoveSections(new string[] { GetActionsRegionConditionTag(actionsRegion) }, new string[] { "//-" });

            // parser.Text is the body after all removals. If everything was inside conditional
            // sections, the result is empty and no line, not even a blank one, is appended.
            string code = parser.Text;
            if (!string.IsNullOrEmpty(code))
                sb.AppendLine(code);
        }

        // Appends the code that each LayoutContent node below this node supplies for eventId.
        // Every non-blank piece is preceded by an empty line and wrapped in a pair of marker
        // comments naming its layout, so the generated event shows where each block came from.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // Nodes are handled in the order SelectElements returns them; a LayoutContent node
            // with no code for the event adds nothing at all, not even the blank separator line.
            foreach (LayoutContentNode layoutContentNode in SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                string code = layoutContentNode.GetEventCode(eventId);
                if (string.IsNullOrEmpty(code.Trim()))
                    continue;

                // The layout's display name is resolved against the model of this node's knowledge
                // base object and is used only in the marker lines.
                string layoutName = layoutContentNode.Layout.GetName(KBObject.Model);
                sb.AppendLine();
                // For a layout whose name resolves to Header, the block reads: an empty line, "//+
                // Code inherited form layout Header start", the code, then "//- Code inherited
                // form layout Header end". The wording inside the markers must stay as it is
                // wherever other code searches for these exact strings.
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
                sb.AppendLine(code);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
            }
        }

        // Builds the Start-event initialization for grids. When a semantic date range filter is
        // present, it first emits two assignments that fill the server date and date-time
        // variables; then each grid appends its own Start initialization code.
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // Without a semantic date range filter, the two server date lines are omitted and only
            // the grid code is produced.
            if (IncludesSemanticDateRangeFilter())
            {
                // The variable names come from VariableGenerator for this node, so they match the
                // ServerDateVariable and ServerNowVariable entries declared above, both with
                // SendToClient = true. For example, if ServerDateVariable resolves to ServerDate,
                // the emitted line is "&ServerDate = SELDAZOGetCurrentDate.Udp()".
                sb.AppendLine("&" + VariableGenerator.GetVariableName(this, "ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLine("&" + VariableGenerator.GetVariableName(this, "ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }

            // Grid code is appended after the date assignments, so in the generated Start event
            // both variables are already set when the grid initialization lines run.
            foreach (BaseGridNode grid in SelectGrids())
                grid.AppendStartEventInitializationCode(sb);
        }

        #endregion
    }
    #endregion
}
