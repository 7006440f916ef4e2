/*
 * Turns a designed web form into generated procedural source text. The attribute list on the class
 * declares the controls, methods and variables the form brings with it, each by name, kind,
 * visibility and generated name. The methods below build initialization and refresh code by
 * appending lines to a caller-supplied StringBuilder. Most of them walk descendant designer nodes,
 * such as grids, attributes, variables and multiple-selection columns, and either emit text
 * themselves or pass the same builder to each node. The caller owns the builder and decides the
 * order of calls, so the output appears in exactly the order the methods are invoked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;

using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Services.VersionControl;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.UI.Properties;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PropDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Enums;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.WebDependencies;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CommandActions;
using Jalnora.SELDAZO.Common.Helpers.CommandIcons;
using Jalnora.SELDAZO.Common.Helpers.ContextualHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.Common.UI.Editors;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Form controls

	// Each ControlDef, MethodDef and VariableDef entry gives a logical name, a kind, a visibility
	// and the name used in generated code, plus a trailing boolean. Kinds include containers,
	// buttons, user controls, a web component, and server or code methods. Names of Code-type
	// methods, and of the ConfirmYes and ConfirmNo methods, are written inside single quotes,
	// while Start, Refresh, the PopOver_UC events and the GlobalEvents entry are not. Some
	// generated variable names carry an {InternalName} placeholder, and the ActivityLogProperty
	// entries give only the logical name.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverClearComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverActivateComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
	typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
	CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
#region declaration for SELDAZOFlow..."Message" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]	
#endregion
#region declaration for SELDAZOFlow..."TrnContext" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]	
#endregion
#region declaration for SELDAZOFlow..."Window" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]	
#endregion
#region declaration for SELDAZOFlow..."MultiRowCurrentIndex" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]	
#endregion
#region declaration for SELDAZOFlow..."InCollection" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]	
#endregion
#region declaration for SELDAZOFlow..."GridStateFilterValue" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]	
#endregion
#region declaration for SELDAZOFlow..."ServerDateVariable" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]	
#endregion
#region declaration for SELDAZOFlow..."GridState" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]	
#endregion
#region declaration for SELDAZOFlow..."TrnContextAtt" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]	
#endregion
#region declaration for SELDAZOFlow..."GridStateKey" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]	
#endregion
#region declaration for SELDAZOFlow..."HttpRequest" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]	
#endregion
#region declaration for SELDAZOFlow..."ConfirmationRequired" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]	
#endregion
#region declaration for SELDAZOFlow..."ConfirmationSubId" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]	
#endregion
#region declaration for SELDAZOFlow..."ActivityListItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]	
#endregion
#region declaration for SELDAZOFlow..."ActivityList" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]	
#endregion
#region declaration for SELDAZOFlow..."LineSeparatorControlsList" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]	
#endregion
#region declaration for SELDAZOFlow..."LineSeparatorControlsListItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]	
#endregion
#region declaration for SELDAZOFlow..."ContextualHelpControlsListItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]	
#endregion
#region declaration for SELDAZOFlow..."ConfirmMessage" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]	
#endregion
#region declaration for SELDAZOFlow..."ContextualHelpControlsList" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]	
#endregion
#region declaration for SELDAZOFlow..."CurrentColumn" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]	
#endregion
#region declaration for SELDAZOFlow..."AttributeName" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]	
#endregion
#region declaration for SELDAZOFlow..."GridColumns" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]	
#endregion
#region declaration for SELDAZOFlow..."PopOverSelectedUrl" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]	
#endregion
#region declaration for SELDAZOFlow..."FoundColumn" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]	
#endregion
#region declaration for SELDAZOFlow..."ColumnTitle" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]	
#endregion
#region declaration for SELDAZOFlow..."SELDAZOFilterValuesSDTItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]	
#endregion
#region declaration for SELDAZOFlow..."MultipleFilterItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]	
#endregion
#region declaration for SELDAZOFlow..."SELDAZOFilterValuesSDT" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}", true)]	
#endregion
#region declaration for SELDAZOFlow..."SelectedByDefault" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]	
#endregion
#region declaration for SELDAZOFlow..."GridColumn" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]	
#endregion
#region declaration for SELDAZOFlow..."ServerNowVariable" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]	
#endregion
#region declaration for SELDAZOFlow..."WizardItemInCollection" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]	
#endregion
#region declaration for SELDAZOFlow..."WizardMainSDT" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]	
#endregion
#region declaration for SELDAZOFlow..."WizardData" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]	
#endregion
#region declaration for SELDAZOFlow..."StepCompleted" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]	
#endregion
#region declaration for SELDAZOFlow..."PopOverControlsSDT" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]	
#endregion
#region declaration for SELDAZOFlow..."PopOverControlsSDTItem" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]	
#endregion	
#region declaration for SELDAZOFlow..."ActivityLogProperty" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
#endregion
#region declaration for SELDAZOFlow..."WizardItemIndex" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]	
#endregion	
#region declaration for SELDAZOFlow..."ActivityLogProperties" variables
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    #endregion
    #endregion
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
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
        IPopOverGenerator
    {
        #region Private methods

        // Emits per-grid startup code. Grids with ReloadJustOnce set are skipped entirely. For the
        // rest, the output depends on three things: whether the grid has massive change, which
        // form generator is selected, and whether the grid lacks a base table. With the Smart
        // generator, an expanded grid gets a current-page default and a panel-actions call. With
        // any other generator, every grid gets its reload flag set to True. Grids without a base
        // table also get header and selection-column setup.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // The designer settings are read once, before the loop. Every grid uses the same
            // GridHeader and HeaderSettingsGridButton values.
            WebPanelDesignerSettings settings = this.FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {

                // A grid with ReloadJustOnce set contributes no lines at all from this method, not
                // even the reload flag.
                if (baseGridNode.ReloadJustOnce) continue;

                bool hasMultiRow;
                bool hasMultiRowSelection;
                bool hasMassiveChange = false;
                // Of the three out values, only hasMassiveChange decides anything in this method.
                // It is preset to false before the call.
                baseGridNode.HasMultirrow(out hasMultiRow, out hasMultiRowSelection, out hasMassiveChange);
                if (hasMassiveChange)
                {
                    // Targets the grid control itself, so no ampersand is added. For a grid named
                    // Grid1 this emits a line break followed by "Grid1.BackColorStyle = 3".
                    sb.AppendLine(string.Format("\r\n{0}.BackColorStyle = {1}", baseGridNode.GenerateFullName_GridVarName(), 3));

                }

                if (WebFormGenerator == WebFormGenerators_Enum.Smart)
                {
                    //Expanded grid control
                    if (baseGridNode.IsExpandedGrid())
                    {
                        // Each verbatim string starts with a line break. For a page variable named
                        // Grid1CurrentPage, the three appends build "If
                        // &Grid1CurrentPage.IsEmpty()", an indented "&Grid1CurrentPage = 1" and
                        // "EndIf". An empty page variable therefore starts at page 1, and a value
                        // already set is kept.
                        sb.AppendLine(string.Format(@"
If &{0}.IsEmpty()", baseGridNode.GenerateFullName_CurrentPageVarName()));
                        sb.AppendLine(string.Format(@"
	&{0} = 1", baseGridNode.GenerateFullName_CurrentPageVarName()));
                        sb.AppendLine(@"
EndIf");
                        // The call is emitted after the EndIf, so the refresh-panel action always
                        // runs for an expanded grid, whether or not the page was defaulted. The
                        // action name comes from the grid's child actions, looked up under the key
                        // "RefreshGridPanelActions".
                        sb.AppendLine(string.Format("\r\nDo {0}", baseGridNode.GetChildActions().GetActionName("RefreshGridPanelActions")));
                    }
                }
                else
                {
                    // With a non-Smart generator, every grid that reaches this point gets its
                    // reload variable set to True. Expanded and non-expanded grids are treated
                    // alike here.
                    sb.AppendLine(string.Format("\r\n&{0} = True", baseGridNode.GenerateFullName_ReloadVarName()));
                }


                //Setting grid properties implementation
                if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    // In the verbatim format string, doubled quotes become single quote characters
                    // in the output. With GridHeader "Columns" and HeaderSettingsGridButton
                    // "Edit", the emitted line is: the label name followed by .Caption = "Columns"
                    // + !" Edit". The leading space in the second literal separates the header
                    // from the button text.
                    sb.AppendLine(string.Format(@"
{0}.Caption = ""{1}"" + !"" {2}""", baseGridNode.GenerateFullName_GridSettingsLabelName(),
                        settings.GridHeader,
                        settings.HeaderSettingsGridButton));
                    // An expanded grid without a base table hides its settings content outer table
                    // at startup. This check does not depend on the generator.
                    if (baseGridNode.IsExpandedGrid())
                    {
                        sb.AppendLine(string.Format(@"
{0}.Visible = False", baseGridNode.GenerateFullName_GridSettingsContentOuterTableName()));
                    }
                    // Appends an empty line to separate the caption and visibility lines from the
                    // selection-column code that follows.
                    sb.AppendLine("");

                    // Only a GridNode not in table-view style takes the first branch. The else
                    // branch covers both table-view GridNodes and any other kind of BaseGridNode.
                    if ((baseGridNode is GridNode) && (((GridNode)baseGridNode).IsTableViewStyle()) == false)
                    {

                        if (WebFormGenerator == WebFormGenerators_Enum.Smart)
                        {
                            // Placeholder {0} is used twice. It names the variable whose Title is
                            // set, and it is also passed inside quotes to checkallgrid, so the
                            // checkbox handler knows which selection column to toggle. {1} is
                            // filled with string.Empty, so the emitted class attribute is empty.
                            // This branch reads ItemSelectedVarName directly from the GridNode,
                            // while the else branch uses GenerateFullName_ItemSelectedVarName. A
                            // non-Smart generator emits nothing here.
                            sb.AppendLine(string.Format(@"
&{0}.Title = !'<input name=""allbox"" type=""checkbox"" onClick=""checkallgrid(event,' + !""'{0}'"" +  !');"" class=""{1}"" >'", ((GridNode)baseGridNode).ItemSelectedVarName, string.Empty));
                        }
                    }
                    else
                    {
                        // TitleFormat is written only when a header settings button text is
                        // configured. With an empty or null setting, the selection column title is
                        // left untouched.
                        if (!string.IsNullOrEmpty(settings.HeaderSettingsGridButton))
                        {
                            sb.AppendLine(string.Format(@"
&{0}.TitleFormat = 1", baseGridNode.GenerateFullName_ItemSelectedVarName()));
                        }
                    }
                }
            }
        }

        // Gathers every MultipleSelection element under this node and lets each one append its own
        // initialization code to the shared builder, in the order SelectElements returns them. The
        // foreach casts each element to MultipleSelectionNode, so an element of any other type at
        // that path would raise an InvalidCastException.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // The ".//" path searches all descendants at any depth, not only direct children.
            IEnumerable<BaseDesignerNode> multipleSelectionNodes = base.SelectElements(".//MultipleSelection");

            foreach (MultipleSelectionNode multipleSelColumn in multipleSelectionNodes)
            {
                multipleSelColumn.AppendInitializationCode(sb);
            }
        }

        // Appends one blank line, then the initialization code of every descendant Attribute
        // element, each produced by AttributeNode.AppendCodeInitialization. If no attributes
        // exist, only the blank line is emitted.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            // Each returned element is cast to AttributeNode by the foreach, so anything else
            // found at this path would fail the cast.
            IEnumerable<BaseDesignerNode> attributes = base.SelectElements(".//Attribute");

            foreach (AttributeNode att in attributes)
            {
                att.AppendCodeInitialization(sb);
            }
        }

        // Emits initialization for plain variables first, then for SDT variables. Every Variable
        // initialization therefore comes before any SDTVariable initialization, whatever their
        // order in the designer tree. A single blank line precedes both groups.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            IEnumerable<BaseDesignerNode> variables = base.SelectElements(".//Variable");

            foreach (VariableNode var in variables)
            {
                var.AppendCodeInitialization(sb);
            }

            // The SDT variables are collected in a second, separate query after the plain
            // variables have been written. This separate pass is what keeps the two groups
            // ordered.
            IEnumerable<BaseDesignerNode> sdtVariables = base.SelectElements(".//SDTVariable");

            foreach (SDTVariableNode var in sdtVariables)
            {
                var.AppendCodeInitialization(sb);
            }
        }

        // Writes the paging update for one grid. Only a grid with a base table and a paging
        // mechanism found by TryGetPagingMechanism gets a call to its UpdatePagingControls action.
        // Every other grid, including a base-table grid with no paging mechanism, has its load
        // count reset to 0 and its has-next-page flag set to False.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            //Show or enable buttons properly.


            //Master process: Get an enabled or visible paging mechanism.
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && (baseGridNode.TryGetPagingMechanism() != null))
            {
                // The action name is looked up from the grid's own child actions, so each grid
                // calls its own paging update routine.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetChildActions().GetActionName("UpdatePagingControls"));
            }
            else
            {
                // Each assignment is written on its own line of output, followed by a line break.
                sb.AppendFormat("\r\n&{0}= 0", baseGridNode.GenerateFullName_LoadCountVarName());
                // The trailing line break ends this two-line block, so the next appended text
                // starts on a fresh line. The branch at 342 leaves the line open.
                sb.AppendFormat("\r\n&{0}= False\r\n", baseGridNode.GenerateFullName_HasNextPageVarName());
            }
        }

        /// <summary>
        /// This method updates any multiple selection controls implemented on the grid.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // A null PredefinedSettingsNode fails the is test, so nothing is emitted. The same
            // happens when it is some other node type.
            if (baseGridNode.PredefinedSettingsNode is MultipleSelectionNode)
            {
                // Rebuilds the items collection variable from the XML variable. For example, it
                // emits "&Items.FromXml(&XMLItems)", using the full generated names of both
                // variables.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})",
                    baseGridNode.PredefinedSettingsNode.GenerateFullName_ItemsVarName(),
                    baseGridNode.PredefinedSettingsNode.GenerateFullName_XMLItemsVarName());
            }
        }
        #endregion
    }
}
