/*
 * Builds the abstract web form XML for the desktop web part of a web panel node.
 * GetAbstractWebForm loads the node's abstract XML from the part's model and passes that one
 * XmlDocument through a fixed sequence of update and cleanup steps, then returns it serialized.
 * The hidden-items step either removes a required placeholder textblock or replaces it with a
 * generated invisible table. That table holds pop-over controls and modal window controls only
 * when the node needs them. HTML form sections collected in an instance list are appended to the
 * document root near the end. The static NonDeletableTables list and the sections list are both
 * reset at the start of each call, so later steps see only what the current call has added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Artech.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.UI.Package;
using Artech.Genexus.Common.Parts;
using Artech.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Http;
using Jalnora.SELDAZO.Common.WebAPI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Exception;
using Jalnora.SELDAZO.Packages.Editors.Editors;

using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.Exception;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ModalWindow.Generator.Nodes;
using Jalnora.SELDAZO.Common.Helpers.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGenerator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Core.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.DefinitionTable;
using Jalnora.SELDAZO.Common.WebAPI.Dandelion.LayoutEngine.Components.Metadata;

using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // The class-level attributes declare the variables, controls and methods the node contributes,
   // each by name with a visibility and a generated name. Some generated names carry an
   // {InternalName} placeholder, and the hidden-items code below resolves the ModalWindow,
   // ModalWebComponent and Table_LineSeparator_ContextHelp_Container control names declared here.
   [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
   [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
   [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
   [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
   [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
   [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
   [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
   [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
   [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
   [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
   [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
   [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
   [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
   [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
   [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
   [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
   [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
   [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
   [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
   [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
   [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
   [VariableDef("ActivityLogProperties")]
   [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
   [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
   [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
   [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
   [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
   [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
   [VariableDef("Session")]
   [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
   [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
   [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
   [VariableDef("ActivityLogProperty")]
   [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
   [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
   [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
   [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
   [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
   [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
   [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
   [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
   [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
   [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
   [VariableDef("Guid")]
   [VariableDef("OutFile")]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
   [ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
   [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
   [ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
   [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
   [ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
   [ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
   [ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
   [ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
   [ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

   [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
   [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
   [MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
   [MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
   [MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
   [MethodDef("ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
   [MethodDef("ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
   [MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
   [MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
   [MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
   [MethodDef("OpenPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
   [MethodDef("StartPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
   [MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "Refresh", false)]
   [MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "Start", false)]
   [MethodDef("RefreshPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
   [MethodDef("UserWizardConfirm", MethodType_Enum.Protected, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
   public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
         IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
         ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
   {

      /// <summary>
      /// Generate the Desktop Web part
      /// </summary>
      /// <param name="webFormPart"></param>
      /// <returns></returns>
      public string GetAbstractWebForm(WebFormPart webFormPart)
      {
         // NonDeletableTables is static, so it is shared by every WebFormNode instance; assigning
         // a new empty list discards entries left by any earlier form generation before the steps
         // below run.
         WebFormNode.NonDeletableTables = new List<string>();
         //Initialize the list to control the html form sections
         this.htmlFormSections = new List<string>();

         // Each later step receives this same document and returns nothing, so their changes
         // accumulate on it, and only its OuterXml is returned.
         XmlDocument abstractDocument = this.GetAbstractXML(webFormPart.Model);

         UpdateTitleAbstractForm(abstractDocument);

         UpdateErrorViewerAbstractForm(abstractDocument);

         // This is the only step that also receives the web form part.
         UpdateChildrenContentAbstractForm(abstractDocument, webFormPart);

         // Throws WebPanelDesignerException when the document has no HiddenItems textblock
         // placeholder.
         UpdateHiddenItemsAbstractForm(abstractDocument);

         UpdateConditionalConfirmAbstractForm(abstractDocument);

         // Appends whatever sections were put in htmlFormSections since the reset above; it runs
         // before the cleanup steps, so those steps also see the appended sections.
         UpdateHtmlFormSections(abstractDocument);

         // The three cleanup steps run last, after every insertion, so they work on the finished
         // structure including hidden items and appended form sections.
         CleanupDisposableCells(abstractDocument);

         CleanupEmptyRows(abstractDocument);

         CleanupRedundantTables(abstractDocument);

         return abstractDocument.OuterXml;
      }

      /// <summary>
      /// Updates the hidden items.
      /// </summary>
      /// <param name="xmlDocument">The XML document.</param>
      private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
      {
         // Matches every textblock whose controlName attribute is exactly HiddenItems; the
         // expression object comes from a cache, but only its source string is passed to
         // SelectNodes and the node helpers.
         XPathExpression expression = GetCachedXPathExpression("//textblock[@controlName=\"HiddenItems\"]");

         // The placeholder is required even when nothing will be generated: a form without it
         // fails here before ShouldGenerateHiddenItemsAbstractForm is consulted.
         if (xmlDocument.SelectNodes(expression.Expression).Count == 0)
         {
            throw new WebPanelDesignerException(Resources.HiddenItemsNotFound);
         }

         if (!ShouldGenerateHiddenItemsAbstractForm())
         {
            // When hidden items are not wanted the placeholder nodes are removed instead of left
            // in the form, and no table is built.
            RemoveNodes(expression, xmlDocument);
            return;
         }

         // The fragment is assembled as text and must be well-formed XML with a single root, since
         // LoadXml parses it below; the start tag added next and TableEndLiteral form that root.
         // With neither condition below true, the result is just an empty invisible table that
         // still replaces the placeholder.
         StringBuilder sb = new StringBuilder();
         // The table takes the resolved name of the declared
         // Table_LineSeparator_ContextHelp_Container control and the LanviRaTable_Invisible class.
         sb.Append(GetTableStartTag(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

         if (this.HasTabControlAddingComponents)
         {
            // Pop-over controls are added only for nodes whose HasTabControlAddingComponents is
            // true.
            sb.Append(GetAbstractPopOverControls());
         }

         // True only if some ControlInfo element is an attribute, trace-buttons or multi-picture
         // control that also has AddItemEnabled set; any other control type with add items enabled
         // does not count.
         if (this.ContainsSELDAZOControlWithAddItem())
         {
            sb.Append(DivHiddenComponentsLiteral);
            // ModalWindowsControlsTemplate is filled with two arguments, the resolved ModalWindow
            // name first and the ModalWebComponent name second, so the template's placeholders
            // must keep that order; both controls sit inside the same hidden div.
            sb.AppendFormat(ModalWindowsControlsTemplate, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
            sb.Append(DivHiddenComponentsEndLiteral);
         }

         // Closes the root opened by the table start tag; without it the fragment is not
         // well-formed and LoadXml throws.
         sb.Append(TableEndLiteral);

         XmlDocument docHidden = new XmlDocument();
         // Throws XmlException if the assembled text is malformed, for example if a literal or
         // template leaves an element unclosed.
         docHidden.LoadXml(sb.ToString());

         // ImportNode with deep set to true copies the whole fragment into xmlDocument's context,
         // because a node owned by docHidden cannot be inserted into xmlDocument directly.
         XmlNode hiddenNode = xmlDocument.ImportNode(docHidden.DocumentElement, true);
         // The imported table is handed to ReplaceNodes together with the same HiddenItems
         // expression that was checked above.
         ReplaceNodes(expression, hiddenNode, xmlDocument);
      }

      /// <summary>
      /// Updates the html form sections.
      /// </summary>
      /// <param name="xmlDocument">The XML document.</param>
      private void UpdateHtmlFormSections(XmlDocument xmlDocument)
      {
         // Sections are appended in list order; an empty list leaves the document unchanged.
         foreach (string htmlFormSection in this.htmlFormSections)
         {
            XmlDocument docForm = new XmlDocument();
            // Each section string is parsed as its own document, so each must be well-formed XML
            // with exactly one root element, or LoadXml throws.
            docForm.LoadXml(htmlFormSection);

            XmlNode childNode = xmlDocument.ImportNode(docForm.DocumentElement, true);
            // Each section becomes the last child of the root element, after all content already
            // there, not at a placeholder position.
            xmlDocument.DocumentElement.AppendChild(childNode);
         }
      }

      /// <summary>
      /// Determines whether [contains seldazo control with add item].
      /// </summary>
      /// <returns>
      /// 	<c>true</c> if [contains seldazo control with add item]; otherwise, <c>false</c>.
      /// </returns>
      private bool ContainsSELDAZOControlWithAddItem()
      {
         /*
          * For the LanviRa controls we need to detect certain controls where we should generate the hidden controls.
          * I this case we must detect those controls containing for buttons Add items:
          * - KBAttributeNode
          * - TraceButtons
          * - MultiPicture
          * */
         return this.SelectElements<ControlInfoNode>("//ControlInfo").
            Any(c =>
               (c.ControlType == StandardNames.ControlType.BC_ATTRIBUTE ||
               c.ControlType == StandardNames.ControlType.BC_TRACEBUTTONS ||
               c.ControlType == StandardNames.ControlType.BC_MULTIPICTURE) &&
               c.AddItemEnabled
               );
      }

   }
}
