/*
 * Post-processes the XML document of a generated web form and declares, through class attributes,
 * the methods, controls and variables the form generator knows for this node.
 * CleanupRedundantTables repeatedly collapses layout tables that add nothing: it drops empty ones
 * and replaces single-content ones with their content, but leaves tables listed in
 * NonDeletableTables or carrying styling, responsive or slot attributes. UpdateTitleAbstractForm
 * and UpdateErrorViewerAbstractForm then adjust the Title textblock and the SELDAZOErrorViewer
 * element based on the node's Title and NeedErrorView members, throwing a
 * WebPanelDesignerException when the element they expect is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Each MethodDef, ControlDef and VariableDef pairs an internal key with a kind (for methods and
  // controls), a visibility and the name used in the generated object. A few VariableDef entries
  // give only the key. The MultipleFilterItem and SELDAZOFilterValuesSDT entries carry an
  // {InternalName} token inside their generated names.
  [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
  [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
  [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
  [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
  [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
  [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
  [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
  [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
  [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

  [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
  [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
  [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
  [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
  [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
  [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
  [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]

  [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
  [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
  [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
  [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
  [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
  [VariableDef("Guid")]
  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
  [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
  [VariableDef("Session")]
  [VariableDef("OutFile")]

  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private ,"ServerDateVariable", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
  [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public ,"ControlsList", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
  [VariableDef("ActivityLogProperties")]
  [VariableDef("ActivityLogProperty")]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
  [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
  public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
                              IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                              ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
  {
    // Works as a fixed-point loop: each pass scans candidate tables in document order, makes at
    // most one change, and then starts over. It must restart because removing or replacing a node
    // alters the tree that the current SelectNodes result was built from. Each change removes one
    // table element, so the loop ends once a full pass finds nothing to remove.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
    {
      bool hasRedundantTable = false;
      // The protected names are copied to an array once, so every pass checks against the same
      // set.
      string[] nonDeletableTables = GetNonDeletableTables();
      do
      {
        // Reset at the start of each pass; the loop repeats only if this pass changed the
        // document.
        hasRedundantTable = false;
        // Only tables whose parent is not an item, group, grid or layout element are candidates;
        // tables directly under those elements are never touched here.
        foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
        {
          // A table whose controlName is in the protected list is kept, even if it is empty.
          XmlAttribute controlName = table.Attributes["controlName"];
          if (controlName != null && nonDeletableTables.Contains(controlName.Value))
            continue;
          // Any class attribute counts as meaningful styling, so the table is kept whatever the
          // attribute's value.
          if (table.Attributes["class"] != null)
            continue;
          XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
          // An absent responsiveSizes attribute or the literal "[]" both mean no responsive
          // sizing; any other value keeps the table.
          if (responsiveSizes != null && responsiveSizes.Value != "[]")
            continue;
          // Tables bound to a container slot are kept, because removing them would lose the slot.
          if (table.Attributes["containerSlotName"] != null)
            continue;

          XmlNodeList childNodes;
          // The count of nodes matched by NON_TABLE_XPATH_EXPRESSION decides the case: zero means
          // remove, one means replace, and two or more means keep.
          childNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
          // An empty table is still kept when any nested table carries a protected controlName, so
          // that protected inner tables survive.
          if (childNodes.Count == 0 &&
              !nonDeletableTables.Any(name => table.SelectNodes(".//table").Cast<XmlNode>().Any(inner => inner.Attributes["controlName"]?.Value == name)))
          {
            // Breaks right after the removal so the next pass queries the modified document from
            // scratch.
            table.ParentNode.RemoveChild(table);
            hasRedundantTable = true;
            break;
          }
          // Same protected-descendant guard as above, applied before unwrapping.
          if (childNodes.Count == 1 &&
              !nonDeletableTables.Any(name => table.SelectNodes(".//table").Cast<XmlNode>().Any(inner => inner.Attributes["controlName"]?.Value == name)))
          {
            XmlNode singleChild = childNodes[0];
            // ReplaceChild moves singleChild out of its current position and puts it where the
            // table was. For example, if the single match is a textblock, that textblock takes the
            // table's place and the table disappears. The former parent may then qualify on a
            // later pass.
            table.ParentNode.ReplaceChild(singleChild, table);
            hasRedundantTable = true;
            break;
          }
        }
      } while (hasRedundantTable);
    }
    // Read and write access to the list of table controlNames that the cleanup must never remove.
    // The list is read once per CleanupRedundantTables call.
    public List<string> NonDeletableTables { [MethodImpl(MethodImplOptions.NoInlining)]get { return _ndt; } [MethodImpl(MethodImplOptions.NoInlining)]set { _ndt = value; } }
    // Returns an array copy of NonDeletableTables, so changes to the list during a cleanup run do
    // not affect that run.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string[] GetNonDeletableTables() => NonDeletableTables.ToArray();
    // Syncs the Title textblock with the node's Title. An empty or null Title removes every Title
    // textblock. Otherwise the first match gets its caption set, and the absence of any match is
    // treated as a critical error.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
    {
      // The compiled expression is used only through its Expression string.
      XPathExpression titleExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
      if (string.IsNullOrEmpty(Title))
      {
        // ToList takes a snapshot of the matches before any removal, so deleting nodes does not
        // disturb the iteration.
        foreach (XmlNode titleNode in xmlDocument.SelectNodes(titleExpression.Expression).Cast<XmlNode>().ToList())
          titleNode.ParentNode.RemoveChild(titleNode);
        return;
      }

      // Only the first Title textblock in document order is updated; any further matches keep
      // their caption.
      XmlNode title = xmlDocument.SelectSingleNode(titleExpression.Expression);
      if (title == null)
        throw new WebPanelDesignerException(Resources.GetString("RuleUpdateAbstractForm_CriticalErrorMessage"));

      // The matched textblock must carry a caption attribute for this assignment to work.
      title.Attributes["caption"].Value = Title;
    }
    // When NeedErrorView is true the error viewer stays. Otherwise every SELDAZOErrorViewer
    // element is removed, and the form must contain at least one.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
    {
      if (NeedErrorView)
        return;

      XPathExpression errorViewerExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
      XmlNodeList errorViewers = xmlDocument.SelectNodes(errorViewerExpression.Expression);
      // A form without the expected error viewer raises the same critical-error message that the
      // title update uses.
      if (errorViewers.Count == 0)
        throw new WebPanelDesignerException(Resources.GetString("RuleUpdateAbstractForm_CriticalErrorMessage"));

      // The snapshot via ToList lets each matched error viewer be detached from its parent while
      // the loop iterates.
      foreach (XmlNode errorViewer in errorViewers.Cast<XmlNode>().ToList())
        errorViewer.ParentNode.RemoveChild(errorViewer);
    }
  }
}
