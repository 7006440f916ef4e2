/*
 * Builds the GeneXus-style source text of a web form's Start event, plus per-grid settings lines,
 * for the designer's root web form node. The class attributes register the node kind and declare
 * the events, user actions, hidden controls and variables that the generated code refers to.
 * GenerateStartEvent appends code lines into one StringBuilder through a fixed sequence of Append
 * helpers, so the order of those calls is the order of statements in the output. Which sequence
 * runs depends on whether IsMainWebForm accepts the part's root node. Grid settings lines come
 * from designer settings stored on the part.
 */
#region Using directives

using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Reflection;
using Artech.Core.UI;
using Artech.Core.UI.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers.Folders;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SD;
using Artech.Genexus.Common.Parts;

using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Standalone;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Document = Artech.Genexus.Common.Part;

using LanviRa.Resources;
using Artech.Common.Controls;
using Artech.Genexus.Common.Client;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list fixes the logical names that GetMethodName, GetControlName and
    // GetVariableName are called with below, such as "OpenPage", "StartPage",
    // "ConditionalConfirmDialog", "ModalWindow", "ModalWebComponent" and "HttpRequest". Renaming a
    // logical name here without changing those calls breaks the lookups. Some generated names
    // carry an {InternalName} token. CaptionProperties points the node caption at the Title
    // property.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), 
							InternalNameVisible = false, 
							CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.UserAction, MethodVisibilityType_Enum.HiddenMethodFromJulian, "'U_StartPage'", false)]
    [ControlDef("PopOverSection", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "PopOver_WC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWindow", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.ScreenOutput, ControlVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.UsedBySystem, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.UsedBySystem, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.UsedBySystem, "WizardData")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.UsedBySystem, "GridStateFilterValue")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.UsedBySystem, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.UsedBySystem, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.UsedByUser, "GridState")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.UsedBySystem, "SavedGridView")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.UsedBySystem, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.UsedBySystem, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.UsedBySystem, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.UsedBySystem, "WizardItemInCollection")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.UsedBySystem, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.UsedBySystem, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UsedByUser, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.UsedBySystem, "ControlsListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UsedByUser, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.UsedByUser, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.UsedByUser, "ActivityListItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.UsedBySystem, "ConfirmationRequired")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.UsedByUser, "InCollection")]
    [VariableDef("Window", VariableVisibilityType_Enum.UsedBySystem, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.UsedBySystem, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UsedByUser, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UsedByUser, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.UsedBySystem, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.UsedBySystem, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.UsedBySystem, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.UsedBySystem, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.UsedBySystem, "K2BFilterValuesSDT_{InternalName}")]
    
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.UsedBySystem, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.UsedBySystem, "GridColumn")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.UsedBySystem, "ModalWindowOrigin")]
    [MethodDef("OpenPage", MethodType_Enum.UserAction, MethodVisibilityType_Enum.HiddenMethodFromJulian, "'U_OpenPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.UsedBySystem, "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.UsedBySystem, "ModalEventProgramName")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.UsedBySystem, "GridConfiguration")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.UsedBySystem, "CurrentColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.UsedBySystem, "GridColumns")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.UsedBySystem, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.UsedBySystem, "FoundColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.UsedBySystem, "AttributeName")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.UsedBySystem, "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.UsedBySystem, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.UsedBySystem, "PopOverControlsItem")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.UserMethod, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserAction, MethodVisibilityType_Enum.HiddenMethodFromJulian, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.UserMethod, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.UserMethod, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.UserMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.UserMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserAction, MethodVisibilityType_Enum.HiddenMethodFromJulian, "'U_RefreshPage'", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
		#region Methods

		// Bound to the "Start" MethodDef above, and returns the whole event body as one string.
		// Layout-contributed Start code is written first and the dynamic layout standard code
		// last, whichever branch runs between them.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
            // The root node is cast with "as", so a root that is not a WebFormNode is passed as
            // null rather than throwing here.
            bool isMainForm = IsMainWebForm(this.Part.RootNode as WebFormNode);
			StringBuilder sb = new StringBuilder();

            // Runs before the main-form check, so layout code always leads the Start body.
            AppendEventCodeFromLayout(sb, "Start");
            if (isMainForm)
            {
                // Paired with AppendEndObjectSecurityCode further down this branch. Every line
                // appended between the two calls lands between their output in the generated
                // event.
                AppendStartObjectSecurityCode(sb);

                // The check uses the part's KBObject together with the RelatedObject and
                // RelatedWebPanel values read from the part's property bag. Related-object start
                // code is only added when that check passes.
                if (IsStartedFromRelatedObject(this.Part.KBObject, FormProperties.RelatedObject.GetValue((IPropertyBag)this.Part.Properties), FormProperties.RelatedWebPanel.GetValue((IPropertyBag)this.Part.Properties)))
                {
                    AppendRelatedObjectStartCode(sb, this.Part.KBObject);
                }

                AppendInitializeGridRowsPerPageCode(sb);
                // Wizard main and step start code are always appended on the main-form path. The
                // wizard SDT load is added only when IsInsideWizard reports that the form is
                // inside a wizard.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // Emits a call to the OpenPage user action after the wizard setup and before grid
                // initialization. Moving this line changes the order in which those statements run
                // in the generated event.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                sb.AppendLine();

                if (HasConditionalConfirm())
                {
                    // Emits a statement that hides the ConditionalConfirmDialog control at start,
                    // for example "<dialogName>.Visible=False". It is only written when
                    // HasConditionalConfirm is true.
                    sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                if (HasPopOverControls)
                {
                    AppendPopOverControlsCode(sb);
                }

                // The activity log start code is written after the pop-over code and just before
                // the security block is closed. It receives the node's activity-log class, value,
                // default items, items and object name.
                AppendActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sb);
                AppendEndObjectSecurityCode(sb);
                // Written after the security block closes, so the grid settings lines sit outside
                // it in the output.
                AppendGridSettingsInitializationCode(sb);

                if (ContainsK2BControlWithAddItem())
                {
                    // Modal window start code is only added when some K2B control with an add item
                    // exists. It is passed the generated names of the ModalWindow and
                    // ModalWebComponent controls.
                    AppendModalWindowStartCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                }
            }
            else
            {
                // Non-main forms always get confirm, grid, attribute, multiple-selection, variable
                // and standalone-action initialization, whatever the request method.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // Opens a generated If on the request's HTTP method, closed at the EndIf below.
                // Security, OpenPage, per-grid layout code and activity log then run only for
                // K2BHttpMethod.Get requests.
                sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.AppendLine("Do " + GetMethodName("OpenPage"));

                // Appends one block of grid layout start code for each grid that SelectGrids
                // yields. When there are no grids, nothing is added here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    AppendGridLayoutStartPtcCode(grid, sb);
                }

                AppendActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sb);
                AppendEndObjectSecurityCode(sb);
                sb.AppendLine("EndIf");
                // Placed after EndIf, so StartPage is called on every request, not only on GET
                // requests.
                sb.AppendLine("Do " + GetMethodName("StartPage"));
            }

            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        // Emits one block per grid from SelectGrids. The block has a blank line and a
        // BackColorStyle line, optionally followed by a line that hides the settings table and a
        // settings label caption. The settings object is read from the part through a cast to
        // FormDesignerPart, before any grid is visited.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            WebPanelDesignerSettings wSetting = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                // WebFormGenerator belongs to this node, not to the grid. When it is not WebPanel,
                // every iteration skips, and the method emits nothing at all.
                if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
                {
                    continue;
                }

                sb.AppendLine();
                sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));

                // The steps below only run when the grid hides its settings. Grids that show their
                // settings get only the blank line and the BackColorStyle line.
                if (!grid.HideGridSettings)
                {
                    continue;
                }

                sb.AppendLine(grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");

                // An empty or null tooltip skips the label caption, even when the grid asks for
                // the label. The caption value itself is not checked.
                if (string.IsNullOrEmpty(wSetting.ToolTip))
                {
                    continue;
                }

                if (!grid.ShowGridSettingsLabel)
                {
                    continue;
                }

                // Builds the label caption as a string expression from the setting values,
                // inserted as-is. For caption Settings and tooltip Configure, the output is:
                // <labelName>.Caption = "Settings" + !" Configure". The literal after the ! starts
                // with a space.
                sb.AppendLine(string.Concat(new string[]{grid.GetControlName("GridSettingsLabel"), ".Caption = \"", wSetting.Caption, "\" + !\" ", wSetting.ToolTip, "\""}));
            }
        }
        #endregion
    }
}
