/*
 * Builds generated source text for a web form node and finds its wizard parts, writing into
 * StringBuilders that the caller passes in and owns. Each Append or Code method looks up elements
 * in the node's own tree, through SelectGrids, SelectElements or SelectElement, and reads their
 * Properties values to build text. Properties usually hold variable or control names, and the
 * emitted text puts "&" before variable names. Lines are appended in the order the methods are
 * called, and every If written here is closed by its own EndIf inside the same method, so callers
 * can chain these methods freely. The wizard helpers return the first WizardMain element, or null,
 * and the name of the wizard SDT variable for the current context.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Designer.Actions;
using Jalnora.Architecture.UI.Framework.Exceptions;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.Architecture.UI.Framework.Helper.DirtyDependencies;
using Jalnora.Architecture.UI.Framework.Helper.ParallelModels;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.UI;
using Jalnora.Core.UI.LinksExplorer;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Entities;
using Jalnora.Elderen.Common.Entities.Panels;
using Jalnora.Elderen.Common.Enums;
using Jalnora.Elderen.Common.Exceptions;
using Jalnora.Elderen.Common.Layout;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts.Visual;
using Jalnora.Elderen.Common.Parts.Layout;
using Jalnora.Elderen.Common.Parts.Transaction;
using Jalnora.Elderen.Common.Parts.Properties;
using Jalnora.Elderen.Common.Parts.WebForm;
using Jalnora.Elderen.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Contextual;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeWriters;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ObjectsExplorer;
using Jalnora.SELDAZO.Packages.Editors.UI.DependenciesReport;
using Jalnora.SELDAZO.WebPanelBuilderGen.AuxForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using LanviRa;
using System.ComponentModel.Design;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes that follow register, under a key name, the controls, methods and
    // variables known to the form, each with a visibility setting and a generated name. Some of
    // those generated names carry an {InternalName} placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
#region Controls definition
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Server, ControlVisibilityType_Enum.AllForms, "PopOver_UC", true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.ClientOnly, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.ClientOnly, "PopOver_UC.ActivateComponent", true)]
#endregion
#region Methods definition
    [CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Service, CodeParseHelper.MethodVisibilityType_Enum.UserOnly, "'U_StartPage'", false)]
    [CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Service, CodeParseHelper.MethodVisibilityType_Enum.UserOnly, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Service, CodeParseHelper.MethodVisibilityType_Enum.UserOnly, "'U_RefreshPage'", false)]
    [CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Service, CodeParseHelper.MethodVisibilityType_Enum.UserOnly, "'U_WizardConfirm'", true)]
    [CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.Elderen10OrNext, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.ClientOnly, "Refresh", false)]
    [CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.ClientOnly, "Start", false)]
    [CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.Elderen10OrNext, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Client, CodeParseHelper.MethodVisibilityType_Enum.Elderen10OrNext, "'ConfirmNo'", true)]
#endregion
#region Variables definition
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.UserOnly, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.UserOnly, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.UserOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.UserOnly, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.UserOnly, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.All, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.UserOnly, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.UserOnly, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.UserOnly, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.UserOnly, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.UserOnly, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.UserOnly, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.All, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.All, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.All, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.All, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.UserOnly, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.All, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.All, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.UserOnly, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.All, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.UserOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.UserOnly, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.UserOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.UserOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.UserOnly, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.UserOnly, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.UserOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.UserOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.UserOnly, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.UserOnly, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.UserOnly, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.UserOnly, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.UserOnly, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.UserOnly, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.UserOnly, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.UserOnly, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.UserOnly, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.UserOnly, "PopOverSelectedUrl", true)]
#endregion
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
        IForm
    {
        #region LifeCycle

        // Emits one guarded block per grid returned by SelectGrids whose RowsPerPageLoaded and
        // RowsPerPage property values differ. For example, with RowsPerPageLoaded "GridRowsLoaded"
        // and grid "Grid1", a non-SDT grid's block opens with "If not &GridRowsLoaded", then has
        // the SELDAZOLoadRowsPerPage call and the optional settings copy, and it ends with the
        // assignment at 174 and "EndIf".
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // When both properties name the same variable, ignoring case, this grid gets no
                // page-size code at all.
                if (!StringUtil.EqualsIgnoreCase((string)gridNode.Properties["RowsPerPageLoaded"].Value, ((string)gridNode.Properties["RowsPerPage"].Value)))
                {
                    sb.AppendLine("If not &" + gridNode.Properties["RowsPerPageLoaded"].Value);//Avoid to execute the Load after the rows per page has been set by the user

                    if (gridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        // For grids other than SDT grids, the rows per page come from
                        // SELDAZOLoadRowsPerPage. It is given the program name, the grid name and
                        // both variables, so it can fill the page size and the loaded flag that
                        // the guard above tests.
                        sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.Properties["Grid"].Value + "\", &" + gridNode.Properties["RowsPerPage"].Value + ", &" + gridNode.Properties["RowsPerPageLoaded"].Value + ")");
                    }
                    else
                    {
						// SDT grids make no load call: the grid control's Rows is set straight
						// from the page size variable, as in "Grid1.Rows = &GridRows".
						sb.AppendLine(gridNode.Properties["Grid"].Value + ".Rows = " + "&" + gridNode.Properties["RowsPerPage"].Value);
                    }

                    // Only grids that remember their page size in the database get this copy. It
                    // comes after the load or Rows line, so it copies the value those lines
                    // produced into the GridSettingsRowsPerPage variable.
                    if (gridNode.RememberPageSizeInDB)
                    {
                        sb.AppendLine("&" + gridNode.Properties["GridSettingsRowsPerPage"].Value + " = " + "&" + gridNode.Properties["RowsPerPage"].Value);
                    }

                    sb.AppendLine("&{0} = {1}".KeepFormat(gridNode.Properties["RowsPerPage"].Value, gridNode.RowsPerPage));
                    // Closes the If written at 154, so each grid's block is balanced no matter
                    // which branches above were taken.
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Writes nothing when the form's generator is Filter. Otherwise it passes every
        // LineSeparator element found anywhere under the root ("//" path), in the order
        // SelectElements returns them, to AppendLineSeparatorUserControlCode, which writes into
        // the same builder.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(System.Text.StringBuilder sb)
        {
            if (WebFormGenerator != WebFormGenerators_Enum.Filter)
            {
                foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
                {
                    AppendLineSeparatorUserControlCode(lineSeparatorNode, sb);
                }
            }
        }

        // Adds refresh code for one grid, and only when it is an SDT grid; any other grid type
        // leaves sbRefresh unchanged. With automatic refresh, the emitted code tests whether the
        // user is on the first page with an empty SDT. If so, it updates the filter summary and
        // shows the "no results" table; if not, it hides that table and updates the paging
        // controls. Without automatic refresh, a single call to the user's own SDT load routine is
        // written instead.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CodeUpdateSDTRoutines(System.Text.StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                if (baseGridNode.AutomaticRefreshGrid)
                {
                    // Example: CurrentPage "GridCurrentPage" and SDTVariable "Items" give "If
                    // &GridCurrentPage = 1 and &Items.Count = 0". The empty-result case is only
                    // met on page 1, so an empty later page goes to the Else branch and still gets
                    // its paging controls updated.
                    sbRefresh.AppendLine("If &" + baseGridNode.Properties["CurrentPage"].Value + " = 1 and &" + baseGridNode.Properties["SDTVariable"].Value + ".Count = 0");
                    // Emitted ahead of the Visible line, so the filter summary is refreshed before
                    // the empty-result table is shown.
                    UpdateFilterSummaryCallSDT(baseGridNode, sbRefresh);
                    sbRefresh.AppendLine(baseGridNode.Properties["NoResultsFoundTableName"].Value + ".Visible = True");
                    sbRefresh.AppendLine("Else");
                    sbRefresh.AppendLine(baseGridNode.Properties["NoResultsFoundTableName"].Value + ".Visible = False");
                    UpdatePagingControlsCallSDT(baseGridNode, sbRefresh);
                    sbRefresh.AppendLine("EndIf");
                    // Written after EndIf, so the page-size options are updated whether or not the
                    // grid turned out empty.
                    UpdatePageSizeOptionsCallSDT(baseGridNode, sbRefresh);
                }
                else
                {
                    // Emits "Do " followed by the UserSDTLoad value as it stands. The value is not
                    // checked here, unlike in CodeUpdateAttributesSDTRoutines.
                    sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
                }
            }
        }
        
        // Adds one "Do" call for each Attributes element below this node (".//" is relative to the
        // node) that has a user SDT load routine. Elements with no routine are skipped, so a form
        // with none leaves sbRefresh unchanged.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(System.Text.StringBuilder sbRefresh)
        {
            foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
            {
                // Only null is skipped: an empty string still produces a bare "Do " line.
                if (attributesNode.UserSDTLoad != null)
                {
                    // The line break is written before each call, not after it as AppendLine does
                    // elsewhere. Each call therefore starts on a new line even if sbRefresh did
                    // not end with a line break, and the builder is left without a trailing line
                    // break.
                    sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.UserSDTLoad);
                }
            }
        }
        #endregion

        #region Wizard

        // Appends the wizard's client confirm code when the form holds a WizardMain element; with
        // no wizard, nothing is appended. Only the first wizard found by GetWizardMainNode is
        // used, even if GetWizardNodesQuantity reports more than one.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizard = GetWizardMainNode();
            if (wizard != null)
            {
                wizard.AppendClientConfirmCode(sb);
            }
        }

        // Returns false for every method definition; the argument is not read.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(CodeParseHelper.MethodDefAttribute method)
        {
            bool keep = false;
            return keep;
        }

        // Returns null for every method definition; the argument is not read.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        // Counts WizardMain elements anywhere in the node tree ("//" path). Callers can use it to
        // tell zero, one or several wizards apart, which GetWizardMainNode alone cannot do.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            return SelectElements("//WizardMain").Count;
        }

        // Returns the first WizardMain element found anywhere in the tree. The "as" cast gives
        // null both when there is none and when the element found is not a WizardMainNode, so
        // callers must check for null, as AppendWizardMainStartCode and GetWizardSDTVariableName
        // do.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            WizardMainNode value = SelectElement("//WizardMain") as WizardMainNode;
            return value;
        }

        // Picks the wizard SDT variable name by context. Inside a wizard, it is the value of the
        // variable registered as WizardMainSDT. Otherwise it is the WizardSDT property of this
        // form's own wizard main node. If neither applies, it returns null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName()
        {
            // This test comes first, so a form inside a wizard always uses the WizardMainSDT
            // variable, even if it also contains a WizardMain element of its own.
            if (IsInsideWizard())
            {
                return (string)Expression.Variable("WizardMainSDT").Value;
            }
            else
            {
                if (GetWizardMainNode() != null)
                {
                    // GetWizardMainNode is called a second time here, so the tree is searched
                    // twice. The cast to string assumes the WizardSDT property holds a string or
                    // null.
                    return (string)this.GetWizardMainNode().Properties["WizardSDT"].Value;
                }
            }
            return null;
        }
        #endregion

    }
}
