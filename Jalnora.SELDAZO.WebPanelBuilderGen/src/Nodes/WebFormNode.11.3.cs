/*
 * Builds the generated source text for a web form's Start event, plus the action-group visibility
 * lines used when the form refreshes. Every helper appends to one shared StringBuilder in a fixed
 * sequence, so the order of the calls is the order of the emitted statements. The path depends on
 * whether the node's parent is itself a WebFormNode. In that case the body is framed by the object
 * security start and end code, with OpenPage called inside that frame. Otherwise the opening of
 * the page is wrapped in an If on the request's HTTP method, and StartPage is called after it.
 * Both paths finish with the dynamic layout code for "Start".
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Preferences;
using Artech.Core.UI.Framework.Preferences.Folder;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Logging;
using Artech.Common.Properties;
using Artech.Common.Properties.Analysis;
using Artech.Common.Properties.Descriptor;
using Artech.Common.Properties.Error;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Services;

using Ext = Artech.Udm.Framework.UdmEntityExtensions;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorEx;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Workspaces;

using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorEx;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // The first argument of each VariableDef, ControlDef and MethodDef is the key that this class
  // later passes to ClassName. For example, ClassName(this, "ModalWindow") and ClassName(this,
  // "HttpRequest") match the ModalWindow control and the HttpRequest variable declared here.
  // Renaming a key here without renaming it at its ClassName call sites breaks that lookup.
  [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
  [VariableDef("ActivityLogProperties")]
  [VariableDef("ActivityLogProperty")]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Readable, "ActivityListItem", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.Readable, "ActivityList", true)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Readable, "MultiRowCurrentIndex", true)]
  [VariableDef("Guid")]
  [VariableDef("Session")]
  [VariableDef("InCollection", VariableVisibilityType_Enum.Readable, "InCollection", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Readable, "ControlsList", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Readable, "LineSeparatorControlsList", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
  [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
  [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
  [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
  [VariableDef("OutFile")]
  [VariableDef("GridState", VariableVisibilityType_Enum.Readable, "GridState", true)]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
  [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
  [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Readable, "ConfirmationSubId", true)]

  [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "K2BT_ConfirmDialog", true)]
  [ControlDef("LineSeparatorUserControl", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "LineSeparatorUserControl", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "Table_LineSeparator_ContextHelp_Container", true)]
  [ControlDef("PopOverUserControlName", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "PopOver_UC", true)]
  [ControlDef("PopOverSection", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "PopOver_Section", true)]
  [ControlDef("PopOverWebComponent", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "PopOver_WC", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "ContextHelpUserControl", true)]
  [ControlDef("ModalWebComponent", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "K2BT_ModalWindowComponent", true)]
  [ControlDef("ModalWindow", ControlType_Enum.Readable, ControlVisibilityType_Enum.Readable, "K2BT_ModalWindow", true)]
  #region CodeParseHelper
  [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
  [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
  [MethodDef("OpenPage", MethodType_Enum.ActionUserControl, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
  [MethodDef("StartPage", MethodType_Enum.ActionUserControl, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
  [MethodDef("RefreshPage", MethodType_Enum.ActionUserControl, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.ActionUserControl, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
  [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
  [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
  [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
  [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
  #endregion
  public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
  {
    // Appends one "Do" line per action group that lies outside every grid, so each of those groups
    // has its visibility update invoked from the refresh code being built in sbRefresh.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
    {
      // Only the OpenSourceGrids generator gets these lines; for any other generator, sbRefresh is
      // left unchanged.
      if (WebFormGenerator == WebFormGenerators_Enum.OpenSourceGrids)
      {
        // ".//ActionGroup" matches action groups at any depth below this node. Groups nested
        // inside a BaseGridNode are skipped, so only form-level groups are included.
        foreach (ActionGroupNode group in SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
        {
          // For a form with two top-level action groups, two lines are emitted, each of the form
          // "Do " followed by that group's UpdateVisibility name.
          sbRefresh.AppendLineIndent("Do " + ClassName(group, "UpdateVisibility"));
        }
      }
    }

    // Links this generator to the "Start" method declared by the MethodDef attribute on the class,
    // and returns the complete Start event body as a string.
    [BaseDesignerNodeMethodImplementer("Start")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GenerateStartEvent()
    {
      StringBuilder result = new StringBuilder();

      // Code written for the Start event in the layout is appended first, so it runs before any of
      // the generated initialization below.
      AppendEventCodeFromLayout(result, "Start");

      // The node is treated as a slave only when its direct parent is another WebFormNode; a null
      // parent or any other parent type takes the else branch.
      bool isSlave = (Parent as WebFormNode) != null;
      if (isSlave)
      {
        AppendStartObjectSecurityCode(result);

        // The external-module check uses the form's ReferencedObject and MasterPage property
        // values read from its KB object. The extra start code is emitted only when that check
        // returns true.
        if (WebServerNode.IsExternalModule(Element.Module, WebFormProperties.ReferencedObject.GetValue(Element.KBObject), WebFormProperties.MasterPage.GetValue(Element.KBObject)))
        {
          WebServerNode.AppendExternalModuleStartCode(result, Element.Module);
        }

        // Rows-per-page initialization and the wizard main-step and step start code are all
        // emitted before the wizard SDT is loaded and before OpenPage is called.
        AppendInitializeGridRowsPerPageCode(result);
        AppendWizardMainStartCode(result);
        AppendWizardStepStartCode(result);

        // The wizard SDT load is added only when this form sits inside a wizard; the wizard start
        // code above is appended unconditionally.
        if (IsInsideWizard())
        {
          AppendWizardSDTLoad(result);
        }

        // OpenPage is called after the wizard setup and before grid, standalone-action and
        // attached-file initialization. The user's page code therefore runs with wizard data
        // already loaded.
        result.AppendLineIndent("Do " + ClassName(this, "OpenPage"));

        AppendStartEventGridInitializationCode(result);
        AppendStandaloneActionStartEventInitializationCode(result);
        AppendAttachFilesInitialization(result);

        #region Conditional Confirm
        // When the form has a conditional confirm, its dialog control is hidden at start.
        if (HasConditionalConfirm())
        {
          result.AppendLineIndent(ClassName(this, "ConditionalConfirmDialog") + ".Visible=False");
        }
        #endregion

        AppendLineSeparatorUserControlStartCode(result);
        AppendAttributesSectionsInitializationCode(result);

        // PopOver control code is emitted only if PopOverHelper finds at least one PopOver on this
        // form.
        if (PopOverHelper.HasPopOvers(this))
        {
          AppendPopOverControlsCode(result);
        }

        #region Save information in audit logs
        // The activity log insert sits before AppendEndObjectSecurityCode, inside the security
        // frame, in the same way as in the other branch.
        ActivityLogGenerator.InsertActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, result);
        #endregion

        AppendEndObjectSecurityCode(result);
        AppendGridSettingsInitializationCode(result);

        // The modal window is initialized with the modal web component only when the form contains
        // a K2B control that has an add-item feature.
        if (ContainsK2BControlWithAddItem())
        {
          result.AppendLineIndent(ClassName(this, "ModalWindow") + ".Initialize(" + ClassName(this, "ModalWebComponent") + ")");
        }
      }
      else
      {
        // In the non-slave path, confirm, grid, attribute, multiple-selection, variable and
        // standalone-action initialization are emitted before the If, so they run for every
        // request method.
        InitializeConditionalConfirm(result);
        CodeGridsInitialization(result);
        CodeAttributesInitialization(result);
        AppendMultipleSelectionInitializationCode(result);
        CodeVariablesInitialization(result);
        AppendStandaloneActionStartEventInitializationCode(result);

        // This If is closed by the EndIf appended below. The security check, OpenPage, grid
        // initialization and activity log between them run only when the request method is Get.
        result.AppendLineIndent("If &" + ClassName(this, "HttpRequest") + ".Method = K2BHttpMethod.Get");
        AppendStartObjectSecurityCode(result);
        result.AppendLineIndent("Do " + ClassName(this, "OpenPage"));

        // Each grid returned by SelectGrids adds its own initialization code, in selection order,
        // inside the Get-only block.
        foreach (BaseGridNode grid in SelectGrids())
        {
          grid.AppendGridInitializationCode(result);
        }

        #region Save information in audit logs
        ActivityLogGenerator.InsertActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, result);
        #endregion

        AppendEndObjectSecurityCode(result);
        result.AppendLineIndent("EndIf");

        #region Call 'StartPage' event
        // StartPage is called after the EndIf, so it runs for every request method and not only
        // for Get.
        result.AppendLineIndent("Do " + ClassName(this, "StartPage"));
        #endregion
      }

      // Both branches end with the dynamic layout standard code for "Start", which is appended
      // after all the generated Start logic.
      AppendDynamicLayoutStandardCode(result, "Start");

      return result.ToString();
    }
  }
}
