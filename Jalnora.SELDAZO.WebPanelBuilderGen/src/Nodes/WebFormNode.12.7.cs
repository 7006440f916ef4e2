/*
 * Adds helpers to the web form node that write lines of generated source text into a caller's
 * StringBuilder, and declares the methods, controls and variables the node provides. The
 * rows-per-page, line separator, attributes SDT and SDT-grid helpers each scan the node's child
 * elements and emit one or more lines per matching child, so the order of the calls sets the order
 * of the output. GetMethodParameters and KeepUserParameters answer per-method questions about
 * declared methods: which argument list to emit, and whether user-written parameters are kept. The
 * helpers write by appending and take no other state than the node's own properties and child
 * elements.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources.ToolMenu;
using LanviRa.Resources;
using LanviRa.Resources.Preview;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
// Begin Generated Region : Extended Usings

// End Generated Region : Extended Usings

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind "WebForm" with an icon from the Icons resource, its caption taken
    // from the Title property and its internal name hidden. The attributes after it declare what
    // the node contributes to the generated object: methods (events or resource members named in
    // Content), controls (user controls named in Content) and variables (with the emitted Name).
    // Each entry has a visibility and a UserModified flag, and some variable names carry an
    // {InternalName} placeholder. GetMethodParameters looks up two of the declared methods by the
    // names used here, so renaming an entry here means changing that method too.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties="Title",InternalNameVisible=false)]
	// Begin Generated Region : Class Decorations

	[MethodDefAttribute("ModalCancelledGlobalEvent", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="GlobalEvents.K2BT_ModalCancelled", UserModified = true)]

	[MethodDefAttribute("PopOverClearComponent", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="PopOver_UC.ClearComponent", UserModified = true)]

	[MethodDefAttribute("TransactionConfirmedGlobalEvent", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="GlobalEvents.K2BT_ModalConfirmed", UserModified = true)]

	[MethodDefAttribute("ModalWindowCloseEvent", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="K2BT_ModalWindow.OnClose", UserModified = true)]

	[ControlDefAttribute("ContextHelpUserControl", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="ContextHelpUserControl", UserModified = true)]

	[ControlDefAttribute("LineSeparatorUserControl", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="LineSeparatorUserControl", UserModified = true)]

	[ControlDefAttribute("ConditionalConfirmDialog", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="K2BT_ConfirmDialog", UserModified = true)]

	[MethodDefAttribute("PopOverActivateComponent", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="PopOver_UC.ActivateComponent", UserModified = true)]

	[MethodDefAttribute("ConfirmDialogCancel", VisibilityType = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Resource, Content="K2BT_ConfirmDialog.OnCancelClicked", UserModified = true)]

	[MethodDefAttribute("RefreshPage", VisibilityType = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, Content="'U_RefreshPage'", UserModified = false)]

	[MethodDefAttribute("ConfirmDialogOK", VisibilityType = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Resource, Content="K2BT_ConfirmDialog.OnOKClicked", UserModified = true)]

	[MethodDefAttribute("ConfirmNo", VisibilityType = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Resource, Content="'ConfirmNo'", UserModified = true)]

	[MethodDefAttribute("UserWizardConfirm", VisibilityType = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, Content="'U_WizardConfirm'", UserModified = true)]

	[MethodDefAttribute("GlobalWizardConfirm", VisibilityType = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Resource, Content="GlobalEvents.SELDAZO_WizardConfirm", UserModified = true)]

	[MethodDefAttribute("ConfirmYes", VisibilityType = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Resource, Content="'ConfirmYes'", UserModified = true)]

	[ControlDefAttribute("PopOverWebComponent", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="PopOver_WC", UserModified = true)]

	[ControlDefAttribute("ModalWindow", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="K2BT_ModalWindow", UserModified = true)]

	[ControlDefAttribute("ModalWebComponent", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="K2BT_ModalWindowComponent", UserModified = true)]

	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="Table_LineSeparator_ContextHelp_Container", UserModified = true)]

	[ControlDefAttribute("PopOverSection", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="PopOver_Section", UserModified = true)]

	[ControlDefAttribute("PopOverUserControlName", VisibilityType = ControlVisibilityType_Enum.Generated, Type = ControlType_Enum.UserControl, Content="PopOver_UC", UserModified = true)]

	[VariableDefAttribute("ServerDateVariable", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ServerDateVariable", UserModified = true)]

	[VariableDefAttribute("ServerNowVariable", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ServerNowVariable", UserModified = true)]

	[VariableDefAttribute("WizardData", VisibilityType = VariableVisibilityType_Enum.Generated, Name="WizardData", UserModified = true)]

	[VariableDefAttribute("GridStateFilterValue", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridStateFilterValue", UserModified = true)]

	[VariableDefAttribute("TrnContextAtt", VisibilityType = VariableVisibilityType_Enum.Generated, Name="TrnContextAtt", UserModified = false)]

	[VariableDefAttribute("GridStateKey", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridStateKey", UserModified = true)]

	[VariableDefAttribute("GridState", VisibilityType = VariableVisibilityType_Enum.Private, Name="GridState", UserModified = true)]

	[VariableDefAttribute("SavedGridView", VisibilityType = VariableVisibilityType_Enum.Generated, Name="SavedGridView", UserModified = true)]

	[VariableDefAttribute("ActivityLogProperties")]

	[VariableDefAttribute("ActivityLogProperty")]

	[MethodDefAttribute("Refresh", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="Refresh", UserModified = false)]

	[VariableDefAttribute("WizardItemIndex", VisibilityType = VariableVisibilityType_Enum.Generated, Name="WizardItemIndex", UserModified = true)]

	[VariableDefAttribute("StepCompleted", VisibilityType = VariableVisibilityType_Enum.Generated, Name="WizardStepCompleted", UserModified = true)]

	[VariableDefAttribute("WizardMainSDT", VisibilityType = VariableVisibilityType_Enum.Generated, Name="WizardMainSDT", UserModified = true)]

	[VariableDefAttribute("WizardItemInCollection", VisibilityType = VariableVisibilityType_Enum.Generated, Name="WizardItemInCollection", UserModified = true)]

	[VariableDefAttribute("TrnContext", VisibilityType = VariableVisibilityType_Enum.Generated, Name="TrnContext", UserModified = false)]

	[VariableDefAttribute("ConfirmMessage", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ConfirmMessage", UserModified = true)]

	[VariableDefAttribute("ContextualHelpControlsList", VisibilityType = VariableVisibilityType_Enum.Private, Name="ControlsList", UserModified = true)]

	[VariableDefAttribute("ContextualHelpControlsListItem", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ControlsListItem", UserModified = true)]

	[VariableDefAttribute("ConfirmationSubId", VisibilityType = VariableVisibilityType_Enum.Private, Name="ConfirmationSubId", UserModified = true)]

	[VariableDefAttribute("ActivityList", VisibilityType = VariableVisibilityType_Enum.Private, Name="ActivityList", UserModified = true)]

	[VariableDefAttribute("ActivityListItem", VisibilityType = VariableVisibilityType_Enum.Private, Name="ActivityListItem", UserModified = true)]

	[VariableDefAttribute("ConfirmationRequired", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ConfirmationRequired", UserModified = true)]

	[VariableDefAttribute("InCollection", VisibilityType = VariableVisibilityType_Enum.Private, Name="InCollection", UserModified = true)]

	[VariableDefAttribute("Window", VisibilityType = VariableVisibilityType_Enum.Generated, Name="Window", UserModified = false)]

	[VariableDefAttribute("Message", VisibilityType = VariableVisibilityType_Enum.Generated, Name="Message", UserModified = false)]

	[VariableDefAttribute("MultiRowCurrentIndex", VisibilityType = VariableVisibilityType_Enum.Private, Name="MultiRowCurrentIndex", UserModified = true)]

	[VariableDefAttribute("LineSeparatorControlsList", VisibilityType = VariableVisibilityType_Enum.Private, Name="LineSeparatorControlsList", UserModified = true)]

	[VariableDefAttribute("LineSeparatorControlsListItem", VisibilityType = VariableVisibilityType_Enum.Generated, Name="LineSeparatorControlsListItem", UserModified = true)]

	[VariableDefAttribute("HttpRequest", VisibilityType = VariableVisibilityType_Enum.Generated, Name="HttpRequest", UserModified = false)]

	[VariableDefAttribute("Guid")]

	[MethodDefAttribute("OpenPage", VisibilityType = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, Content="'U_OpenPage'", UserModified = false)]

	[MethodDefAttribute("StartPage", VisibilityType = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, Content="'U_StartPage'", UserModified = false)]

	[MethodDefAttribute("Start", VisibilityType = MethodVisibilityType_Enum.Generated, Type = MethodType_Enum.Resource, Content="Start", UserModified = false)]

	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VisibilityType = VariableVisibilityType_Enum.Generated, Name="SELDAZOFilterValuesSDTItem_{InternalName}", UserModified = true)]

	[VariableDefAttribute("MultipleFilterItem", VisibilityType = VariableVisibilityType_Enum.Generated, Name="MultipleFilterItem_{InternalName}", UserModified = true)]

	[VariableDefAttribute("SELDAZOFilterValuesSDT", VisibilityType = VariableVisibilityType_Enum.Generated, Name="SELDAZOFilterValuesSDT_{InternalName}", UserModified = true)]

	[VariableDefAttribute("ModalEventReturnValues", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ModalEventReturnValues", UserModified = true)]

	[VariableDefAttribute("ModalEventProgramName", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ModalEventProgramName", UserModified = true)]

	[VariableDefAttribute("SelectedByDefault", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridColumnSelectedByDefault", UserModified = true)]

	[VariableDefAttribute("GridConfiguration", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridConfiguration", UserModified = true)]

	[VariableDefAttribute("GridColumn", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridColumn", UserModified = true)]

	[VariableDefAttribute("CurrentColumn", VisibilityType = VariableVisibilityType_Enum.Generated, Name="CurrentColumn", UserModified = true)]

	[VariableDefAttribute("GridColumns", VisibilityType = VariableVisibilityType_Enum.Generated, Name="GridColumns", UserModified = true)]

	[VariableDefAttribute("ModalWindowOrigin", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ModalWindowOrigin", UserModified = true)]

	[VariableDefAttribute("PopOverSelectedUrl", VisibilityType = VariableVisibilityType_Enum.Generated, Name="PopOverSelectedUrl", UserModified = true)]

	[VariableDefAttribute("FoundColumn", VisibilityType = VariableVisibilityType_Enum.Generated, Name="FoundColumn", UserModified = true)]

	[VariableDefAttribute("AttributeName", VisibilityType = VariableVisibilityType_Enum.Generated, Name="AttributeName", UserModified = true)]

	[VariableDefAttribute("Session")]

	[VariableDefAttribute("OutFile")]

	[VariableDefAttribute("ColumnTitle", VisibilityType = VariableVisibilityType_Enum.Generated, Name="ColumnTitle", UserModified = true)]

	[VariableDefAttribute("PopOverControlsSDT", VisibilityType = VariableVisibilityType_Enum.Generated, Name="PopOverControls", UserModified = true)]

	[VariableDefAttribute("PopOverControlsSDTItem", VisibilityType = VariableVisibilityType_Enum.Generated, Name="PopOverControlsItem", UserModified = true)]

	// End Generated Region : Class Decorations
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
		// Begin Generated Region : Own Methods Implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            // Grids without ShowRowsPerPage emit nothing. For every other grid the block below
            // writes its lines in a fixed order: load call, fallback, settings copy, then the Rows
            // assignment.
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Begin Grid RowsPerPage Management
                if (grid.ShowRowsPerPage)
                {
                    // Emits a call that loads a saved rows-per-page value for this program and
                    // grid into the RowsPerPage variable and sets the loaded flag. For a grid
                    // named Grid1 with variables RpP and RpPLoaded the line is
                    // SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &RpP, &RpPLoaded).
                    sb.AppendLine(string.Concat("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"", grid.Grid, "\", &", grid.RowsPerPage, ", &", grid.RowsPerPageLoaded, ")"));
                    // When the load call reports no stored value, the next two lines give the
                    // variable the grid's primary value, so later lines never see it unset.
                    sb.AppendLine("If not &" + grid.RowsPerPageLoaded);
                    // RowsPerPagePrimaryValue is written as-is on the right-hand side. With
                    // variable RpP and primary value 10 this emits "&RpP = 10".
                    sb.AppendLine(string.Format("&{0} = {1}", grid.RowsPerPage, grid.RowsPerPagePrimaryValue));
                    sb.AppendLine("EndIf");
                    // The grid-settings variable is copied only after the load and the fallback
                    // have run, so it always mirrors the final resolved value. Moving this line
                    // above the If block would copy a value that may not have been loaded yet.
                    if (grid.ShowGridSettings && grid.GridSettingsShowRowsPerPage)
                    {
                        // Emits "&SettingsVar = &RpP", which seeds the settings dropdown with the
                        // current page size.
                        sb.AppendLine("&" + grid.GridSettingsRowsPerPage + " = &" + grid.RowsPerPage);
                    }
                    // The Rows assignment is emitted only for grids with a base table and SDT
                    // grids. Other grid types get the variable set but no Rows line.
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        // For grid Grid1 and variable RpP this emits "Grid1.Rows = &RpP", which
                        // applies the resolved page size to the grid.
                        sb.AppendLine(grid.Grid + ".Rows = &" + grid.RowsPerPage);
                    }
                }
            }
        }
		// Writes start-up code for line separators. Nothing is written unless the web form
		// generator is GXNetFramework.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            // For any other generator value the method returns without touching the builder.
            if (WebFormGenerator == WebFormGenerators_Enum.GXNetFramework)
            {
                // Selects every LineSeparator element with the "//LineSeparator" path. Each
                // element writes its own code through CodeStart into the same builder, in the
                // order the selection returns them.
                foreach (LineSeparatorNode item in SelectElements<LineSeparatorNode>("//LineSeparator"))
                {
                    // The builder is shared, so each separator's output follows the output of the
                    // one before it.
                    item.CodeStart(sb);
                }
            } 
        }
		// Writes a Do call for each Attributes element whose user routine must run on refresh. The
		// caller passes the refresh builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            // The ".//Attributes" path searches below this node, and each match is checked on its
            // own.
            foreach (AttributesNode attributes in SelectElements<AttributesNode>(".//Attributes"))
            {
                // Both conditions must hold. The user SDT load mode must be CallInAfterKey or
                // CallInLoad, and the routine name must not be the empty string. Any other load
                // mode, or an empty name, adds no line.
                if ((attributes.GetPropertyValue<AttributeUserSDTLoad_Enum>(AttributesSDT.PROP_USER_SDT_LOAD) == AttributeUserSDTLoad_Enum.CallInAfterKey || attributes.GetPropertyValue<AttributeUserSDTLoad_Enum>(AttributesSDT.PROP_USER_SDT_LOAD) == AttributeUserSDTLoad_Enum.CallInLoad) 
                    &&
                    attributes.GetAttribute<string>(AttributesSDT.PROP_USER_SDT_ROUTINE_NAME) != string.Empty)
                {
                    // For routine name LoadMySDT this emits "Do LoadMySDT".
                    sbRefresh.AppendLine("Do " + attributes.GetAttribute<string>(AttributesSDT.PROP_USER_SDT_ROUTINE_NAME));
                }
            }
        }
		// Writes refresh-time reload code for one grid. Only SDT-based grids are affected.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh,BaseGridNode baseGridNode)
        {
            // Skips grids that are not SDTGrid. It also skips grids whose reload option is
            // OnlyOnGridLoad, because they reload only when the grid loads and not on refresh.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid && baseGridNode.UserReloadSDT != BaseGridNode.ReloadUserOptions_Enum.OnlyOnGridLoad)
            {
                // The user's own load routine is called only when one is named. A null or empty
                // UserSDTLoad emits nothing here, but the reload processing below still runs.
                if (!String.IsNullOrEmpty(baseGridNode.UserSDTLoad))
                 {
                    // Emitted before the reload routine's output, so the user routine fills the
                    // SDT first. For UserSDTLoad LoadItems the line is "Do LoadItems".
                    sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
                 }
                // Lets the grid append its own SDT reload code to the same refresh builder, after
                // any user routine call.
                baseGridNode.ProcessGridSDTReloadRoutine(sbRefresh);
            }
        }

        // Returns the argument list to emit for a declared method, or null when the method takes
        // none from here. Only the two modal global events get parameters. The names compared must
        // match the MethodDef entries on the class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
			// Begin Generated Region: Generator Updatable - Webform Generator Comment Methods Overridden Methods Implementation for Generation Updating
			string methodName = method.Name;
			// The comparison is exact and case-sensitive on method.Name. A method with any other
			// name falls through to the null return at the end.
			if (methodName == "TransactionConfirmedGlobalEvent")
            {
                // Passes the program-name and return-values variables, each prefixed with "&" and
                // separated by ", ". With variable names PgmN and RetV the result is "&PgmN,
                // &RetV".
                return "&" + ModalEventProgramName + ", &" + ModalEventReturnValues;
            }
            else if (methodName == "ModalCancelledGlobalEvent")
            {
                // The cancelled event gets only the program-name variable, for example "&PgmN". It
                // has no return values.
                return "&" + ModalEventProgramName;
			}
			// End Generated Region: Generator Updatable - Webform Generator Comment Methods Overridden Methods Implementation for Generation Updating
                return null;
        }

        // Tells the caller whether parameters written by the user for a method should be kept.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Always false, whatever method is passed.
            return false;
        }
		// End Generated Region : Own Methods Implementation	
    }
}
