/*
 * Builds the abstract web form XML for this web panel node and returns it as a string.
 * GetAbstractWebForm clears two per-call lists, loads the base XML from the form part's model, and
 * runs a fixed sequence of update steps on the same XmlDocument. It then appends the strings held
 * in htmlFormSections and runs three cleanup passes before serializing.
 * UpdateHiddenItemsAbstractForm either removes the HiddenItems placeholder text block or replaces
 * it with a generated invisible table. That table holds the pop-over controls and, when needed, a
 * modal window.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Framework.Security.Permissions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AbstractForm;
using Jalnora.SELDAZO.Common.DependencyAnalysis;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Theming;
using Jalnora.SELDAZO.Common.Theming.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GenProvider;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Export;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenProvider;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponentNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.UITools.Controls;
using System.Collections.Generic;
using System.Linq;
using LanviRa.UITools.Controls.KeyValueControl;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Properties.Objects;
using LanviRa.Utils;
using Jalnora.GXplorer.Common.Components.Translations;
using System.Xml.Serialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // These attributes declare, by name, the variables, methods and controls tied to this node type,
  // each with its visibility settings.
  [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
  CaptionProperties = "Title")]
  [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
  [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
  [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
  [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
  [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
  [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
  [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
  [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
  [VariableDef("Guid")]
  [VariableDef("OutFile")]
  [VariableDef("ActivityLogProperties")]
  [VariableDef("ActivityLogProperty")]
  [VariableDef("Session")]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
  [MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Overridable, "'U_OpenPage'", false)]
  [MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Overridable, "'U_StartPage'", false)]
  [MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Overridable, "'U_RefreshPage'", false)]
  [MethodDef("Refresh", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "Refresh", false)]
  [MethodDef("Start", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "Start", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Overridable, "'U_WizardConfirm'", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
  [MethodDef("ConfirmYes", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "GlobalEvents.K2BT_ModalConfirmed", true)]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "GlobalEvents.K2BT_ModalCancelled", true)]
  [MethodDef("GlobalWizardConfirm", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
  [MethodDef("PopOverActivateComponent", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "PopOver_UC.ActivateComponent", true)]
  [MethodDef("PopOverClearComponent", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "PopOver_UC.ClearComponent", true)]
  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.OneWayPublic, MethodVisibilityType_Enum.NotOverridable, "K2BT_ModalWindow.OnClose", true)]
  [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
  [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
  [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
  [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
  [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
  [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
  [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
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
    IPopOverGenerator,
    IForm
  {
    // Requires the HiddenItems placeholder to be present in the document, and then either removes
    // it or swaps it for a generated container table.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
    {
      // Matches textblock elements at any depth whose controlName attribute is HiddenItems; the
      // same expression is reused below to locate the nodes to remove or replace.
      XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
      // An XmlDocument that has no placeholder makes generation fail with a
      // WebPanelDesignerException rather than silently skip the hidden items.
      if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
      {
        throw new WebPanelDesignerException("The abstract form does not contain the hidden items text block.");
      }
      // When nothing hidden has to be generated, the placeholder is dropped, so no empty text
      // block is left in the form.
      if (!ShouldGenerateHiddenItemsAbstractForm())
      {
        AbstractFormHelper.RemoveNodes(expression, xmlDocument);
        return;
      }
      StringBuilder sb = new StringBuilder();
      // Opens the container table with the node's control name for the container and an invisible
      // table class; the matching close tag is appended at the end, so everything added in between
      // must be well-formed rows.
      sb.Append(AbstractFormHelper.GetTableStart(this.GetSELDAZOControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
      if (this.ContainsPopOverControls())
      {
        // Pop-over markup comes first, so it sits ahead of the modal window row inside the
        // container.
        sb.Append(this.GetAbstractPopOverControls());
      }
      // The modal window is only needed when some scrollable dropdown control allows inserting new
      // items.
      if (ContainsSELDAZODynamiccomboControlWithAddItem())
      {
        sb.Append("<row><cell>");
        // The format string returned for the modal window is filled with two arguments: the
        // control name of the modal window and that of its web component.
        sb.AppendFormat(this.GetModalWindowAbstractFormat(), this.GetSELDAZOControlName("ModalWindow"), this.GetSELDAZOControlName("ModalWebComponent"));
        sb.Append("</cell></row>");
      }
      sb.Append("</table>");
      // The built string is parsed as a standalone document, so it must have the single table as
      // its root; malformed markup makes LoadXml throw an XmlException.
      XmlDocument xdoc = new XmlDocument();
      xdoc.LoadXml(sb.ToString());
      // A node parsed into another XmlDocument cannot be inserted here directly, so it is
      // deep-imported first, copying its whole subtree.
      XmlNode node = xmlDocument.ImportNode(xdoc.DocumentElement, true);
      // The imported table is handed to ReplaceNodes together with the same placeholder expression
      // used for the checks above.
      AbstractFormHelper.ReplaceNodes(expression, node, xmlDocument);
    }

    // Decides whether the hidden items table needs the modal window and web component pair.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ContainsSELDAZODynamiccomboControlWithAddItem()
    {
      // The cast is reached only after the Type check succeeds, because && short-circuits, so only
      // controls of that type are cast; if no ControlInfo elements are found, Any returns false.
      return this.SelectElements<ControlInfoNode>("//ControlInfo").Any(c => c.Type == ControlInfoType.LanviRaK2BDDOScrollable && ((LanviRaDDOScrollableControl)c).AllowInsert);
    }

    // Appends each collected HTML section string to the document root, in list order.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateHtmlFormSections(XmlDocument xmlDocument)
    {
      foreach (var htmlFormSection in htmlFormSections)
      {
        XmlDocument doc = new XmlDocument();
        // Each string is parsed on its own, so each must be well-formed XML with one root element,
        // or LoadXml throws.
        doc.LoadXml(htmlFormSection);
        XmlNode node = xmlDocument.ImportNode(doc.DocumentElement, true);

        // Sections become the last children of the root, after all content placed by the earlier
        // update steps.
        xmlDocument.DocumentElement.AppendChild(node);

      }
    }

    // Returns the finished abstract form XML; the order of the steps matters, because each step
    // edits the same XmlDocument in place.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      // Both lists are recreated on every call, so content from a previous generation does not
      // carry over into this one.
      NonDeletableTables = new List<string>();
      htmlFormSections = new List<string>();
      // The base XML comes from the form part's model, and every later step edits it in place.
      var xmlDocument = GetAbstractXML(webFormPart.Model);
      UpdateTitleAbstractForm(xmlDocument);
      UpdateErrorViewerAbstractForm(xmlDocument);
      UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
      // Needs the HiddenItems placeholder still present in the loaded XML; if it is missing, this
      // call throws and generation stops.
      UpdateHiddenItemsAbstractForm(xmlDocument);
      UpdateConditionalConfirmAbstractForm(xmlDocument);
      // Sections are appended only after the placeholder replacements, so they come last in the
      // root.
      UpdateHtmlFormSections(xmlDocument);
      // Cleanup runs after all content has been inserted, so it also acts on the generated tables;
      // cells are cleaned first, then empty rows, then redundant tables.
      CleanupDisposableCells(xmlDocument);
      CleanupEmptyRows(xmlDocument);
      CleanupRedundantTables(xmlDocument);
      // OuterXml serializes the whole document, including the root element, as the result.
      return xmlDocument.OuterXml;
    }
  }
}
