/*
 * Emits generator source text for the WebFormNode root into StringBuilders. The emitted parts are
 * grid rows-per-page initialisation, line-separator user-control start code, refresh-time update
 * calls for attribute SDTs and grids, and wizard start code. Each method walks child nodes through
 * SelectGrids, SelectElements or SelectNode and reads their string properties with
 * GetPropertyValueStr. It joins those values with "&" variable prefixes, "Do" calls and
 * If/Else/EndIf lines, so the output is only as complete as the properties read. None of the
 * methods keeps state between calls; they only append to the builder they are given.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.CodeDom;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using System.Web;
using Jalnora.Elderen.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.ComponentModel.Design;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.RulesNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes register the variables, methods and controls the generated form
    // uses, each as a key, a visibility type and a generated name; names containing {InternalName}
    // carry that placeholder in the name string.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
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
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // Writes one rows-per-page initialisation block per grid returned by SelectGrids, in that
        // order; with no grids nothing is appended.
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // Every grid gets this line first, whatever its type; with GridSettingsRowsPerPage
                // "GS" and RowsPerPage "RPP" it reads "&GS = &RPP".
                sb.AppendLine(string.Concat("&", baseGridNode.GetPropertyValueStr("GridSettingsRowsPerPage"), " = &", baseGridNode.GetPropertyValueStr("RowsPerPage")));
                // The grid type picks exactly one follow-up: base-table grids set the grid's Rows,
                // SDT grids call a loader, and other grids branch on ResponsiveClass.
                if (baseGridNode.NodeDefinition.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendLine(baseGridNode.GetPropertyValueStr("Grid") + ".Rows = &" + baseGridNode.GetPropertyValueStr("RowsPerPage"));
                }
                else if (baseGridNode.NodeDefinition.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Passes &PgmName, the grid name inside quotes after "!", and the RowsPerPage
                    // and RowsPerPageLoaded variables; the grid name is written as text, not as an
                    // "&" variable.
                    sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + (baseGridNode.GetPropertyValueStr("Grid") as string) + "\", &" + baseGridNode.GetPropertyValueStr("RowsPerPage") + ", &" + baseGridNode.GetPropertyValueStr("RowsPerPageLoaded") + ")");
                }
                else if (baseGridNode.GetPropertyValueStr("ResponsiveClass") == "")
                {
                    // Non-responsive grids of other types get the default written without an "&"
                    // prefix, so with RowsPerPage "RPP" and a default of "10" the line is "&RPP =
                    // 10".
                    sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetPropertyValueStr("RowsPerPage"), baseGridNode.GetPropertyValueStr("RowsPerPageDefaultValue")));
                }
                else
                {
                    // Responsive grids load rows per page only while the loaded flag is false; the
                    // If and its EndIf are written together here, so this block is balanced on its
                    // own.
                    sb.AppendLine("If not &" + baseGridNode.GetPropertyValueStr("RowsPerPageLoaded"));
                    sb.AppendLine("SELDAZOLoadRowsPerPageResp.Call( \"" + baseGridNode.GetPropertyValueStr("GridSettingsRowsPerPage") + "\" , &" + baseGridNode.GetPropertyValueStr("RowsPerPage") + ", &" + baseGridNode.GetPropertyValueStr("ActivityLogHandleRowsPerPageResp") + ", &" + baseGridNode.GetPropertyValueStr("RepeatingAttributes") + " )");
                    sb.AppendLine("EndIf");
                }
            }
            
        }

        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            
            // The condition always holds because of "|| true", so every LineSeparator node
            // contributes start code whatever WebFormGenerator is.
            if ((WebFormGenerator != WebFormGenerators_Enum.LWGeneVariation) || true)
            {
                // "//LineSeparator" selects by absolute path, so separators anywhere in the
                // document are included, in the order SelectElements yields them.
                foreach(LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
                {
                    lineSeparatorNode.AppendLineSeparatorUserControlStart(sb);
                }
            }
            
        }

        // Appends a "Do" call to the SDT load routine of each dynamic Attributes node that names a
        // user SDT; the ".//" path limits the search to nodes below this one.
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            
            foreach (AttributesNode node in this.SelectElements(".//Attributes"))
            {
                // Attributes nodes with no User_SDT have no load routine to call, so they add
                // nothing.
                if (node.GetPropertyValueStr("User_SDT") == String.Empty)
                    continue;

                // The comparison is against the enum name "False" and is case-sensitive, so a
                // stored "false" would not be skipped here.
                if (node.GetPropertyValueStr("IsDynamic") == BaseGridNode.YesNo_Enum.False.ToString())
                    continue ;

                // The CRLF comes before the call, unlike AppendLine, so each entry starts a new
                // line and the builder is left without a trailing line break.
                sbRefresh.AppendFormat("\r\nDo {0}", node.GetPropertyValueStr("UserSDTLoad"));
            }
            
        }

        // Appends the refresh-time steps for one grid; only base-table and SDT grids get the full
        // sequence, in the order filter summary, paging, export, dynamic preferences, custom code.
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            
            if ((baseGridNode.NodeDefinition.GridType == BaseGridNode.GridType_Enum.WithBaseTable) || baseGridNode.NodeDefinition.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Property flags in this method are compared with the exact lowercase "true"; any
                // other text, including "True", counts as off.
                if (baseGridNode.GetPropertyValueStr("ShowNoResultsFoundTable") == "true")
                {
                    // Only base-table grids emit the no-results toggle; an SDT grid with the flag
                    // set writes nothing for it.
                    if (baseGridNode.NodeDefinition.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        // The no-results table becomes visible only on page 1 with an empty SDT
                        // collection; on page 2 with no rows, or on page 1 with rows, the Else
                        // branch hides it.
                        sbRefresh.AppendLine("If &" + baseGridNode.GetPropertyValueStr("CurrentPage") + " = 1 and &" + baseGridNode.GetPropertyValueStr("SDTVariable") + ".Count = 0");

                        sbRefresh.AppendLine((string)(baseGridNode.GetPropertyValueStr("NoResultsFoundTableName") + ".Visible = True"));
                        sbRefresh.AppendLine("Else");
                        sbRefresh.AppendLine((string)(baseGridNode.GetPropertyValueStr("NoResultsFoundTableName") + ".Visible = False"));
                        sbRefresh.AppendLine("EndIf");
                    }


                }

                if (baseGridNode.GetPropertyValueStr("ActivateUpdateFilterSummary") == "true")
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.GetPropertyValueStr("UpdateFilterSummary"));
                }



                if (baseGridNode.GetPropertyValueStr("ActivateUpdatePagingControls") == "true")
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.GetPropertyValueStr("UpdatePagingControls"));
                }


                // HTMLExportStyle picks the export code: "Icon" goes to the text-file helper,
                // "Multi" to the singular helper, and "No option" writes nothing. Any other value
                // writes a plain "Do" of the grid's HTMLExport routine.
                if (baseGridNode.NodeDefinition.HTMLExportStyle == "Icon")
                {
                    AppendHTMLExportTextFile(baseGridNode, sbRefresh);
                }
                else if (baseGridNode.NodeDefinition.HTMLExportStyle == "Multi")
                {
                    AppendHTMLExportSingular(baseGridNode, sbRefresh);
                }
                else if (baseGridNode.NodeDefinition.HTMLExportStyle == "No option")
                {
                }
                else
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.GetPropertyValueStr("HTMLExport"));
                }
               
                // This flag is read as a boolean, unlike the "true" string comparisons above.
                if (baseGridNode.GetPropertyValueBool("DynamicComponentsPrefs"))
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.GetPropertyValueStr("DynamicComponentsSaveData"));
                }

                if (baseGridNode.GetPropertyValueBool("ActivateCustomCodeAfterConnection"))
                {
                    // The routine name is fixed text, the same for every grid that has this flag
                    // set.
                    sbRefresh.AppendLine("Do " + "UserCustomCodeAfterDataConnection");
                }


            }
            else
                if (baseGridNode.GetPropertyValueStr("ResponsiveClass") != "")
                {
                    sbRefresh.AppendLine("EndIf");
                }
            
        }
        // Returns null for every method definition, whatever method is passed.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            
            return null;
            
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            
            return false;
            
        }

        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // A form without a WizardMain node gets no wizard start code.
            WizardMainNode wizardMainNode = GetWizardMainNode();
            
            if (wizardMainNode != null)
            {
                wizardMainNode.AppendWizardMainStart(sb);
            }
            
        }
        internal int GetWizardNodesQuantity()
        {
            
            // Counts WizardMain nodes anywhere in the document, since the path is absolute; zero
            // means the form has no wizard.
            return base.SelectElements("//WizardMain").Count();
            
        }
        internal WizardMainNode GetWizardMainNode()
        {
            
            // The "as" cast yields null both when no node matches and when the match is not a
            // WizardMainNode, so callers must check for null as AppendWizardMainStartCode does.
            return this.SelectNode("//WizardMain") as WizardMainNode;
            
        }
    }
}
