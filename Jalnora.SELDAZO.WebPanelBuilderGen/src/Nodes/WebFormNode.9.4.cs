/*
 * Assembles GeneXus-style event source text for a generated web form, appending every piece to a
 * StringBuilder that the caller passes in and owns. Event code for a given method id is taken from
 * the layout object's Events part, stripped of its conditional blocks, and then followed by the
 * matching code from each grid node. Code from dynamic layout content is wrapped in start and end
 * marker lines. Start-event initialization assigns the server date and time variables and then
 * lets each grid emit its filter attribute values. Because all of these methods write into the
 * same builder, the order of the calls sets the order of the generated text.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.UDM;
using Jalnora.Architecture.Common.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa_Resources;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Categories;
using Jalnora.SELDAZO.Common.Framework;
using LanviRa.Packages.Editors.UI.Services;
using Jalnora.Common.Framework.Help;
using Jalnora.SELDAZO.Common.Wizard;
using Jalnora.Common.Framework.Help.Provider;
using Jalnora.Common.Framework.Help.Tooltip;
using Jalnora.Udm.Framework.Rules.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Packages.Grid;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attribute;
using Jalnora.SELDAZO.Common.Language;

using LanviRa.PackagesUtils;
using LanviRa.Usercontrols;
using Jalnora.SELDAZO.Common.Translations;
using Jalnora.Genexus.Common.ComplexDataTypes;
using LanviRa.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Forms;
using Jalnora.Genexus.Common.Forms.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.StaticResources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Maps the "WebForm" element.
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "PopOver_Section", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "K2BT_ModalWindow", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoWrapVisible, "K2BT_ConfirmDialog", true)]
    
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Window", VariableVisibilityType_Enum.Invisible, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Invisible, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Invisible, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Invisible, "PopOverSelectedUrl", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Invisible, "AttributeName", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Invisible, "CurrentColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Invisible, "ColumnTitle", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Invisible, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Invisible, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Invisible, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Invisible, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Invisible, "GridConfiguration", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Invisible, "MultipleFilterItem_{InternalName}", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Invisible, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Invisible, "WizardData", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Invisible, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Invisible, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Invisible, "ModalEventReturnValues", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Invisible, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Invisible, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Invisible, "WizardMainSDT", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Invisible, "ServerDateVariable", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Invisible, "ServerNowVariable", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Invisible, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Invisible, "SavedGridView", true)]


    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Invisible, "GridStateKey", true)]
    [VariableDef("Guid")]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Invisible, "ControlsListItem", true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Invisible, "HttpRequest", false)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Invisible, "LineSeparatorControlsListItem", true)]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Invisible, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Invisible, "ConfirmationRequired", true)]

    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]

    [VariableDef("Session")]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]

    [VariableDef("OutFile")]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Invisible, "TrnContext", false)]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Invisible, "TrnContextAtt", false)]

    [VariableDef("Message", VariableVisibilityType_Enum.Invisible, "Message", false)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]

    [CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NoWrapVisible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]

    [CodeParseHelper.MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
    [CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]

    [CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "GlobalEvents.K2BT_ModalCancelled", true)]

    [CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "PopOver_UC.ActivateComponent", true)]
    [CodeParseHelper.MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "K2BT_ModalWindow.OnClose", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.NoWrapVisible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.NoWrapVisible, "K2BT_ConfirmDialog.OnOKClicked", true)]

    [CodeParseHelper.MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "Start", false)]
    [CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "Refresh", false)]

    [CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.NoWrapVisible, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.NoWrapVisible, "'ConfirmNo'", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
    {

        // Emits initialization code for attribute sections by letting each Attributes node write
        // its own text into sb. Nothing is appended when no such node exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Read as XPath, "//Attributes" matches elements at any depth from the document root.
            // The ".//LayoutContent" path used further down only matches elements below this node.
            foreach (AttributesNode attributesNode in base.SelectElements<AttributesNode>("//Attributes"))
            {
                // Each node appends directly to the shared builder, so the output follows the
                // order in which SelectElements returns the nodes.
                attributesNode.GetAttributesFormGenerateInitializationValue(sb);
            }
        }

        // Combines two sources for one method id: the unconditional part of the layout's matching
        // event, then whatever each grid contributes for the same id. Grid code is appended even
        // when there is no layout object or no matching method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId) 
        {             
            // Assigned only inside the layout branch; the grid step below does not use it.
            string eventCode;                       
           
            // With no layout object, the layout step is skipped and only grid-related code is
            // emitted.
            if (GetLayoutObject() != null)
            {                
                // Reads the full event source of the layout's knowledge base object, the text that
                // is parsed into method fragments below.
                eventCode = GetLayoutObject().KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source; 
                // Whitespace-only source skips parsing. For example, a source of "   " trims to
                // "", so the layout adds nothing while the grids are still processed.
                if(!string.IsNullOrEmpty(eventCode.Trim())) 
                {
                    // Only MethodCode fragments whose Id equals methodId qualify. If several
                    // match, the first one wins; if none match, FirstOrDefault returns null and
                    // the as-cast yields null as well.
                    MethodCode currentMethod = CodeFragment.GetParsedEventLines(eventCode).FirstOrDefault(x => x is MethodCode && ((MethodCode) x).Id == methodId) as MethodCode;
                    // When no event in the layout carries this id, the layout step contributes
                    // nothing.
                    if (currentMethod != null)
                    {
                        // Passes the parsed method, so the next step works on its processed code
                        // rather than on the raw source.
                        AppendUnconditionalEventCodeFromLayout(sb, currentMethod);
                    }
                }
            }
            
            // Runs after the layout code in every case, so grid event code always follows it in
            // sb.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);            
        }

        // Gives every grid returned by SelectGrids a chance to append its own event code for
        // methodId. With no grids, nothing is added.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Grids are visited in SelectGrids order, and their output lands in sb in that same
            // order.
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // Each grid decides itself whether it has code for methodId; this loop adds no
                // filtering of its own.
                gridNode.AppendEventCodeFromLayout(sb, methodId);
            }
        }

        // Keeps only the unconditional part of a layout event. Sections opened by "//+
        // If.<condition>" and closed by "//-" are removed before the remainder is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod) 
        {            
            // The parser works on the method's FinalEventCodeInternal text, and the removals below
            // are applied to that copy.
            BasicParser p = new BasicParser(currentMethod.FinalEventCodeInternal);                        

            // Each call passes an opening marker and the shared closing marker "//-". The five
            // fixed conditions cover grid and filter variants, whose code is produced elsewhere,
            // such as by the grid nodes.
            p.RemoveBlock(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            p.RemoveBlock(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            p.RemoveBlock(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            p.RemoveBlock(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });            
            p.RemoveBlock(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // One more removal is made per action region of the layout. A region named "Top", for
            // example, yields the marker "//+ If.Top.Visible".
            foreach (string control in GetLayoutObject().AvailableActionsRegions)
            {               
                // The marker is built by concatenation, so the region name must match the text
                // inside the layout exactly for its block to be removed.
                p.RemoveBlock(new string[] { "//+ If." + control + ".Visible" }, new string[] { "//-" });                
            }
                                          
            // Whatever survives all the removals is the code that gets emitted.
            string code = p.ToString();

            // An event made up entirely of conditional blocks leaves an empty string and adds no
            // blank line to sb.
            if (!string.IsNullOrEmpty(code))
            {
                sb.AppendLine(code);
            }
        }

        // For each LayoutContent node below this one, appends that content's code for eventId
        // between a start marker line and an end marker line. Both lines name the layout,
        // qualified by this object's name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // Reused for each layout content node in the loop.
            string code;

            // The relative path ".//" limits the search to layout content under this node, not to
            // the whole document.
            foreach (LayoutContentNode layoutContentNode in base.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                // Each layout content node supplies its own code for the event id.
                code = layoutContentNode.GetEventCode(eventId);

                // Whitespace-only code is skipped, so a layout that has nothing for this event
                // leaves no empty marker pair.
                if (string.IsNullOrEmpty(code.Trim()))
                {
                    // Moves on to the next layout content node without touching sb.
                    continue;
                }

                // Called before each emitted block, so the indentation fix is applied to the
                // builder as it stands at that point.
                CodeParseHelper.FixIndentation(sb);
                // The start marker uses the same "//+" opening style as the conditional blocks
                // handled above, followed by the qualified layout name.
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", LayoutHelper.GetQualifiedName(layoutContentNode.LayoutName, KBObject.Name)));
                // The layout's code is inserted exactly as returned, between the two marker lines.
                sb.AppendLine(code);
                // The end marker repeats the qualified name, so each block can be matched to its
                // start line.
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", LayoutHelper.GetQualifiedName(layoutContentNode.LayoutName, KBObject.Name)));
            }
        }

        // Produces the Start-event initialization. It assigns the server date only when a semantic
        // date range filter is present, always assigns the current date-time, and then appends
        // each grid's filter attribute code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // When no semantic date range filter is included, no current-date line is generated,
            // even though the variable may still be declared.
            if (this.IncludesSemanticDateRangeFilter())
            {
                // base["ServerDateVariable"] is the name given to the variable in this node, not
                // the VariableDef key. If it is named "Today", the line becomes "&Today =
                // SELDAZOGetCurrentDate.Udp()".
                sb.AppendLine(string.Format("&{0} = SELDAZOGetCurrentDate.Udp()", base["ServerDateVariable"]));                
            }

            // Emitted unconditionally. If the variable is named "Now", the line reads "&Now =
            // SELDAZOGetCurrentDateTime.Udp()".
            sb.AppendLine(string.Format("&{0} = SELDAZOGetCurrentDateTime.Udp()", base["ServerNowVariable"]));

            // Grid lines are appended after both assignments, so in the output they come after the
            // server date and time variables are set.
            foreach (BaseGridNode node in this.SelectGrids())
            {
                // Each grid writes its own filter attribute assignments into the same builder.
                node.GridSetFilterAttributeValue(sb);
            }
        }
    }

    
}
