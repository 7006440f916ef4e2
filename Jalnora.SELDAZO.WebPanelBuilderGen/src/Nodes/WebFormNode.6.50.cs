/*
 * Builds the GeneXus-style source text of the web panel's Start event for the WebForm node by
 * appending fragments to one StringBuilder. GenerateStartEvent first copies any Start code found
 * in the layout object's events part, then follows either a wizard-step sequence or a standard
 * sequence, and finally appends dynamic layout standard code. Layout Start code is split into
 * unconditional lines and grid-related lines. The grid-related lines are marked templates that are
 * repeated once per grid, with that grid's property placeholders replaced through PropertyReplace.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Printing.UnitTest;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.IO;
using Artech.Common.Objects;
using Artech.Common.Properties;

using Artech.Architecture.Common.Services;

using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;

using Artech.Core.UI;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.UserControls;

using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.DataTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Intellisense;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Resources;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.UI;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using TextType = LanviRa.Resources.TextType; 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names declared here, such as OpenPage, StartPage, HttpRequest and
	// TableConditionalConfirm, are the same keys GenerateStartEvent passes to GetPropertyValue
	// when it writes Do calls and control references. In the ConfirmNo and ConfirmYes entries,
	// GenerateLinesAfter carries a {0} placeholder.
	[NodeDefinition(NodeName = "WebForm", InternalNameVisible = false, ResourcesType = typeof(LanviRa.Resources.Icons), ResourcePropertyName = "WebPanel", CaptionProperties = "Title", IsVisible = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
	[MethodDef("Refresh", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "Refresh")]
	[MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_OpenPage'", UseMain=false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[MethodDef("Start", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "Start")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Fixed, PartName = "Section_CondConf_Dialog")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Fixed, PartName = "Section_CondConf_Dialog_Inner")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WSButton, ControlVisibilityType_Enum.Fixed, PartName = "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WSButton, ControlVisibilityType_Enum.Fixed, PartName = "I_ButtonConfirmNo")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Fixed, PartName = "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Fixed, PartName = "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Fixed, PartName = "ContextHelpUserControl", PropertiesObjectName = "ContextHelpUserControl")]
	[MethodDef("ConfirmNo", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'ConfirmNo'", GenerateLinesAfter = "If {0} = ConfirmationRequired(subid: ConfirmationSubId)")]
	[MethodDef("ConfirmYes", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'ConfirmYes'", GenerateLinesAfter = "If {0} = ConfirmationRequired(subid: ConfirmationSubId)")]
	[MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_StartPage'", UseMain=false)]
	[MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", UseMain=false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Fixed, Description = "Buttons, Message, Icon", PartName = "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Fixed, PartName = "LineSeparatorUserControl")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", ResourceKBObjectUDP = "WizardUserCaptionConfPartName")]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode
		, IVariablesGenerator
		, IMethodsGenerator
		, IWebFormGenerator
		, IRulesGenerator
		, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
		, INodeGetDefaultValue
		, IAbstractWebFormGenerator
		, ISelectWebFormGenerator
		, INodeIsVisibleProperty
		, ILanviRaPreview
        ,Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor
        ,IDynamicVariablesGenerator
	{
        [BaseDesignerNodeMethodImplementer("Start")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateStartEvent()
        {
            // The root's parent is passed with an as-cast, so IsWizardStepForm receives null
            // whenever that parent is not a WebFormNode.
            bool isWizardStep = IsWizardStepForm(Root.Parent as WebFormNode);
            StringBuilder stringBuilder = new StringBuilder();

            // Layout-defined Start code is appended before anything else, so in both branches it
            // precedes the generated initialization code.
            AppendEventCodeFromLayout(stringBuilder, "Start");

            if (isWizardStep)
            {
                AppendMainObjectSecurityCode(stringBuilder);
                AppendInitializeGridRowsPerPageCode(stringBuilder);
                AppendWizardMainStartCode(stringBuilder);
                AppendWizardStepStartCode(stringBuilder);
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(stringBuilder);
                }
                // In the wizard branch the OpenPage call is emitted unconditionally and after the
                // wizard SDT load, while the standard branch emits it only inside the GET-request
                // block.
                stringBuilder.AppendLine("Do " + GetPropertyValue("OpenPage"));
                AppendStartEventGridInitializationCode(stringBuilder);
                AppendStandaloneActionStartEventInitializationCode(stringBuilder);
                AppendContextHelpStartCode(stringBuilder);
                if (HasConditionalConfirm())
                {
                    // The conditional confirmation table starts hidden and is emitted only when
                    // the form has a conditional confirm; the standard branch handles this through
                    // InitializeConditionalConfirm instead.
                    stringBuilder.AppendLine(GetPropertyValue("TableConditionalConfirm") + ".Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(stringBuilder);
                AppendAttributesSectionsInitializationCode(stringBuilder);
            }
            else
            {
                InitializeConditionalConfirm(stringBuilder);
                CodeGridsInitialization(stringBuilder);
                CodeAttributesInitialization(stringBuilder);
                AppendMultipleSelectionInitializationCode(stringBuilder);
                CodeVariablesInitialization(stringBuilder);
                AppendStandaloneActionStartEventInitializationCode(stringBuilder);
                // The security check, OpenPage and every grid-state load are wrapped in an If on
                // the HTTP method being Get, so they run only on GET requests. StartPage is
                // written after the EndIf, so it runs on every request.
                stringBuilder.AppendLine($"\r\nIf &{GetPropertyValue("HttpRequest")}.Method = K2BHttpMethod.Get");
                AppendMainObjectSecurityCode(stringBuilder);
                // The tab indents the Do inside the If block, and the empty AppendLine ends that
                // line so each grid-state fragment starts on a fresh line.
                stringBuilder.AppendFormat("\r\n\tDo {0}", GetPropertyValue("OpenPage"));
                stringBuilder.AppendLine("");
                // Each grid gets its own grid-state load inside the same If block, so with no
                // grids the block holds only the security code and OpenPage.
                foreach (var item in SelectGrids())
                {
                    AppendGridLoadGridState(item, stringBuilder);
                }
                // This closes the If opened for GET requests; no newline follows, because the next
                // AppendFormat begins with its own line break.
                stringBuilder.Append("\r\nEndIf");
                stringBuilder.AppendFormat("\r\nDo {0}", GetPropertyValue("StartPage"));
            }
            // Dynamic layout code for Start is appended last in both branches, after all generated
            // initialization.
            AppendDynamicLayoutStandardCode(stringBuilder, "Start");
            return stringBuilder.ToString();
        }

        // Appends initialization for every element selected by the //Attributes path. The foreach
        // casts each selected element to AttributesNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode item in SelectElements("//Attributes"))
            {
                AppendAttributesSectionInitializationCode(item, sb);
            }
        }

        // Copies the Start (or other methodId) event from the layout's events part. It does so
        // only when the layout web panel has LanviRa_LayoutTypeHasEventsCode set and its events
        // source is not blank; otherwise nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // The layout's KBObject is cast directly to WebPanel, so a layout object of another
            // type raises InvalidCastException.
            WebPanel webpanel = (WebPanel)GetLayoutObject().KBObject;
            if (webpanel.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                string userCustomEventCode = webpanel.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;
                if (!string.IsNullOrEmpty(userCustomEventCode.Trim()))
                {

                    // The events source is parsed into code fragments, and only the first
                    // MethodCode whose MethodName equals methodId is used. For example, with
                    // methodId "Start", a later second Start block is ignored.
                    if (CodeFragment.GetParsedEventLines(userCustomEventCode).FirstOrDefault(cf => cf is MethodCode mcode && mcode.MethodName == methodId) is MethodCode methodCode)
                    {

                        // Unconditional lines are written before the per-grid template lines, so
                        // layout code that applies regardless of grids always precedes
                        // grid-specific code.
                        AppendUnconditionalEventCodeFromLayout(sb, methodCode);

                        AppendGridRelatedEventCodeFromLayout(sb, methodCode);
                    }
                }
            }
        }

        // Expands grid-related template lines from the layout method once per grid. Grid lines are
        // always emitted, filter lines only for grids with filters, a filter-layout fragment per
        // grid when supported, and action-region fragments when the grid owns actions.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            IEnumerable<BaseGridNode> grids = SelectGrids();
            // With no grids, the method returns before parsing, so none of the grid or filter
            // templates are emitted.
            if(grids.IsEmpty())
            { return; }
            else
            {
                // Lines between a "//+ If.Grid" marker and "//-" are collected once and reused for
                // each grid. The following call does the same for "//+ If.Filters" blocks.
                string[] ss = new BasicParser(currentMethod.ToString()).GetCustomMethodLines(new string[] { "//+ If.Grid" }, new string[] { "//-" });
                string[] filteredlines = new BasicParser(currentMethod.ToString()).GetCustomMethodLines(new string[] { "//+ If.Filters" }, new string[] { "//-" });
                foreach (BaseGridNode grid in grids)
                {
                    foreach (string s in ss)
                    {
                        // PropertyReplace substitutes the current grid's own values into the
                        // shared template. With two grids and three If.Grid lines, six lines are
                        // appended.
                        sb.AppendLine(grid.PropertyReplace(s));
                    }
                    if (grid.GetChildByType<FiltersNode>() is FiltersNode filters)
                    {
                        // If.Filters lines are emitted only when the grid has a Filters child
                        // holding at least one filter.
                        if(filters.Filters.Any())
                        {
                            foreach (string ss1 in filteredlines)
                            {
                                sb.AppendLine(grid.PropertyReplace(ss1));
                            }
                        }
                        // This check does not depend on the filter count, so a grid with an empty
                        // Filters node still gets its filter-layout fragment when the layout
                        // supports filter layouts.
                        if (GetLayoutObject().IsFiltersLayoutSupported())
                        {
                            // Each filter layout maps to one hierarchical property key, read with
                            // the current method text. Any layout not listed falls to default and
                            // appends nothing.
                            switch (filters.GetFilterLayout())
                            {
                                case FilterLayoutEnum.Combined:
                                    string combined = (string)TryGetHierarchicalProperty("CombinedFilters", currentMethod.ToString());
                                    sb.AppendLine(grid.PropertyReplace(combined));
                                    break;
                                case FilterLayoutEnum.OnlyGeneric:
                                    string onlyGeneric = (string)TryGetHierarchicalProperty("OnlyGenericFilter", currentMethod.ToString());
                                    sb.AppendLine(grid.PropertyReplace(onlyGeneric));
                                    break;
                                case FilterLayoutEnum.OnlyDetailed:
                                    string onlyDetailed = (string)TryGetHierarchicalProperty("OnlyDetailedFilter", currentMethod.ToString());
                                    sb.AppendLine(grid.PropertyReplace(onlyDetailed));
                                    break;
                                default:break;
                            }
                        }
                    }
                    if (grid.GetChildByType<ActionsNode>() is ActionsNode actions)
                    {
                        // The region loop appends one fragment per available region, keyed by the
                        // region name with its localizable postfix.
                        foreach (var region in GetLayoutObject().AvailableActionsRegions)
                        {
                            // The check passes only if some Action under the grid's Actions node
                            // has an Action property whose Parent is this same grid instance,
                            // compared by reference. Because the check does not use the region,
                            // either every region's fragment is appended for this grid or none is.
                            if (actions.SelectElements(".//Action")
                                       .Any(a => ReferenceEquals(((Action)a.Properties.GetProperty("Action").GetValue()).Parent, grid)))
                            {
                                string actionPerRecord = (string)TryGetHierarchicalProperty(region.AppendLocalizablePostfix(), currentMethod.ToString());
                                sb.AppendLine(grid.PropertyReplace(actionPerRecord));
                            }
                        }
                    }
                }
                return;
            }
        }
	}
}
