/*
 * Fills marker elements in an abstract-form XML document for a web form node with markup produced
 * by the node and its children. UpdateChildrenContentAbstractForm rebuilds the content table from
 * the children's own abstract-form output. UpdateConditionalConfirmAbstractForm rebuilds the
 * conditional confirm text block, and UpdateHiddenItemsAbstractForm rebuilds the hidden items text
 * block from several generated fragments. Each update finds its marker by a controlName XPath
 * built with XmlUtilities, writes the new content, then calls XmlUtilities.RemoveAttribute on that
 * marker. A missing content table or hidden items block throws WebPanelDesignerException, while a
 * missing conditional confirm block is skipped.
 */
using System;
using System.Text;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  #region Node Defintion

  #region Control Definitions
  // Each ControlDef pairs a key with a generated name. The methods below look controls up by these
  // keys, for example GetControl("ConditionalConfirmDialog") and
  // GetControl("Table_LineSeparator_ContextHelp_Container"), so renaming a key here breaks those
  // lookups.
  [ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "Table_LineSeparator_ContextHelp_Container", true)]
  [ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "ContextHelpUserControl", true)]
  [ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "LineSeparatorUserControl", true)]
  [ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "PopOver_UC", true)]
  [ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "PopOver_Section", true)]
  [ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "PopOver_WC", true)]
  [ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "K2BT_ConfirmDialog", true)]
  [ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "K2BT_ModalWindowComponent", true)]
  [ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generated, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated_Public, "K2BT_ModalWindow", true)]
  #endregion

  #region Variable Definitions
  [VariableDef("InCollection", VariableVisibilityType_Enum.User, "InCollection", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Automatic, "ControlsListItem", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.User, "ControlsList", true)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.User, "ConfirmationSubId", true)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Automatic, "ConfirmationRequired", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.User, "ActivityList", true)]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.User, "ActivityListItem", true)]
  [VariableDef("ActivityLogProperty")]
  [VariableDef("ActivityLogProperties")]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Automatic, "ConfirmMessage", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Automatic, "ServerDateVariable", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Automatic, "ServerNowVariable", true)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Automatic, "TrnContext", false)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Automatic, "TrnContextAtt", false)]
  [VariableDef("WizardData", VariableVisibilityType_Enum.Automatic, "WizardData", true)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Automatic, "GridStateKey", true)]
  [VariableDef("GridState", VariableVisibilityType_Enum.User, "GridState", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Automatic, "GridStateFilterValue", true)]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Automatic, "SavedGridView", true)]
  [VariableDef("Guid")]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Automatic, "PopOverSelectedUrl", true)]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.User, "MultiRowCurrentIndex", true)]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Automatic, "WizardStepCompleted", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Automatic, "WizardItemIndex", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Automatic, "WizardMainSDT", true)]
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Automatic, "WizardItemInCollection", true)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Automatic, "HttpRequest", false)]
  [VariableDef("Session")]
  [VariableDef("OutFile")]

  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Automatic, "GridConfiguration", true)]

  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Automatic, "FoundColumn", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Automatic, "GridColumnSelectedByDefault", true)]

  [VariableDef("AttributeName", VariableVisibilityType_Enum.Automatic, "AttributeName", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Automatic, "CurrentColumn", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Automatic, "GridColumns", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Automatic, "GridColumn", true)]

  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Automatic, "ModalEventReturnValues", true)]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Automatic, "ModalEventProgramName", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Automatic, "ColumnTitle", true)]
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Automatic, "ModalWindowOrigin", true)]

  [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Automatic, "SELDAZOFilterValuesSDT_{InternalName}", true)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Automatic, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Automatic, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Automatic, "PopOverControls", true)]
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Automatic, "PopOverControlsItem", true)]

  [VariableDef("Window", VariableVisibilityType_Enum.Automatic, "Window", false)]
  [VariableDef("Message", VariableVisibilityType_Enum.Automatic, "Message", false)]

  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.User, "LineSeparatorControlsList", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Automatic, "LineSeparatorControlsListItem", true)]
  #endregion

  #region Method Definitions
  [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User_Public, "'U_StartPage'", false)]
  [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User_Public, "'U_RefreshPage'", false)]
  [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User_Public, "'U_OpenPage'", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User_Public, "'U_WizardConfirm'", true)]
  [MethodDef("Refresh", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "Refresh", false)]
  [MethodDef("Start", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "Start", false)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
  [MethodDef("PopOverClearComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "PopOver_UC.ClearComponent", true)]
  [MethodDef("PopOverActivateComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "PopOver_UC.ActivateComponent", true)]

  [MethodDef("ConfirmYes", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Private, "'ConfirmYes'", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Private, "'ConfirmNo'", true)]

  [MethodDef("GlobalWizardConfirm", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]

  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "K2BT_ModalWindow.OnClose", createSecurityCheck: true)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "GlobalEvents.K2BT_ModalConfirmed", createSecurityCheck: true)]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Generated, MethodVisibilityType_Enum.Generated_Public, "GlobalEvents.K2BT_ModalCancelled", createSecurityCheck: true)]
  #endregion

  [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
  public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IVariablesDefinitionGenerator, IRulesGenerator, IAbstractWebFormGenerator, ISelectWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

  #endregion

  {
    // Replaces the whole inner content of the ContentTable element with the concatenated
    // abstract-form output of this node's direct children. webFormPart is handed on unchanged to
    // each child's GenerateContentAbstractForm.
    private void UpdateChildrenContentAbstractForm(System.Xml.XmlDocument xmlDocument, WebFormPart webFormPart)
    {
      // The expression matches a table element anywhere in the document whose controlName
      // attribute is ContentTable, and SelectSingleNode returns only the first such table.
      var childContentXPathExpression = XmlUtilities.BuildXPath("//table[@controlName=\"ContentTable\"]");
      System.Xml.XmlNode xmlNode = xmlDocument.SelectSingleNode(childContentXPathExpression.Expression);
      // Without the content table there is nowhere to put the children's markup, so generation
      // stops with a resource message instead of silently dropping child content.
      if (xmlNode == null)
      {
        throw new WebPanelDesignerException(Resources.WPFGenWebFormPartMissing);
      }

      StringBuilder childrenContent = new StringBuilder();

      // Children keep their designer order in the output. Children that do not implement
      // IAbstractWebFormGenerator contribute nothing, and each contributing child's fragment is
      // followed by a newline.
      foreach (BaseDesignerNode child in this.Children)
      {
        if (child is IAbstractWebFormGenerator)
        {
          childrenContent.Append((child as IAbstractWebFormGenerator).GenerateContentAbstractForm(webFormPart));
          childrenContent.Append(Environment.NewLine);
        }
      }

      // Setting InnerXml parses the combined string and replaces any existing content of the
      // table. If no child contributes, the table ends up empty, and if a fragment is not
      // well-formed XML the XmlException from the parse propagates.
      xmlNode.InnerXml = childrenContent.ToString();
      // Called only after the content is written, with the same XPath expression used to find the
      // node.
      XmlUtilities.RemoveAttribute(childContentXPathExpression, xmlNode, xmlDocument);
    }

    // Returns the hidden-item markup of the ConditionalConfirmDialog control, or null when the
    // node has no conditional confirm. Callers treat null as no content: the conditional confirm
    // update checks with IsNullOrEmpty, and StringBuilder.Append adds nothing for a null string.
    private string GenerateConditionalConfirmHiddenAbstractForm() 
    {
      if (HasConditionalConfirm())
      {
        var control = GetControl("ConditionalConfirmDialog");
        StringBuilder stBuilder = new StringBuilder();
        // The node casts itself to SELDAZOControlInterop to reuse the shared hidden-item
        // generator, passing no web part and only the dialog control.
        stBuilder.Append(((SELDAZOControlInterop)this).GenerateHiddenItemAbstractForm(webPart: null, control: control));
        return stBuilder.ToString();
      }
      return null;
    }

    // Rebuilds the ConditionalConfirm text block, if the template has one, using the markup from
    // GenerateConditionalConfirmHiddenAbstractForm.
    private void UpdateConditionalConfirmAbstractForm(System.Xml.XmlDocument xmlDocument)
    {
      string hiddenItemContent = GenerateConditionalConfirmHiddenAbstractForm();

      var conditionalConfirmXPathExpression = XmlUtilities.BuildXPath("//textblock[@controlName=\"ConditionalConfirm\"]");
      System.Xml.XmlDocument newConditionalConfirmTextBlock = new System.Xml.XmlDocument();

      // A template without a ConditionalConfirm text block is left untouched, unlike the hidden
      // items block, which is required.
      if (xmlDocument.SelectNodes(conditionalConfirmXPathExpression.Expression).Count > 0)
      {
        // When there is no conditional confirm, newConditionalConfirmTextBlock stays an empty
        // document, but it is still passed to CreateXmlElement and the marker attribute is still
        // removed.
        if (!string.IsNullOrEmpty(hiddenItemContent))
        {
          newConditionalConfirmTextBlock.InnerXml = hiddenItemContent;
        }

        System.Xml.XmlNode conditionalConfirmObject = XmlUtilities.CreateXmlElement(
          xmlDocument, newConditionalConfirmTextBlock, true);

        XmlUtilities.RemoveAttribute(conditionalConfirmXPathExpression, conditionalConfirmObject, xmlDocument);
      }
      else
      {
        return;
      }
    }

    // Hidden items are needed when the node has a conditional confirm or contains a SELDAZO
    // control with add item; any other case produces an empty hidden items block.
    private bool ShouldGenerateHiddenItemsAbstractForm()
    {
      return HasConditionalConfirm() || ContainsSELDAZOControlWithAddItem();
    }

    // Requires a HiddenItems text block and rebuilds it from a hidden input followed by the
    // conditional confirm, pop-over, modal window and pop-over controls fragments.
    private void UpdateHiddenItemsAbstractForm(System.Xml.XmlDocument xmlDocument)
    {
      var bulletDescriptionXPathExpression = XmlUtilities.BuildXPath("//textblock[@controlName=\"HiddenItems\"]");
      // Only the first matching text block is used as the target, even when the count check below
      // finds several.
      System.Xml.XmlNode hiddenItemsTextBlockXPathValue = xmlDocument.SelectSingleNode(bulletDescriptionXPathExpression.Expression);
      System.Xml.XmlDocument bulletDescriptionDoc = new System.Xml.XmlDocument();

      // The check runs before any content is generated, so a template without the block fails
      // early with its own resource message.
      if (xmlDocument.SelectNodes(bulletDescriptionXPathExpression.Expression).Count <= 0)
      {
        throw new WebPanelDesignerException(Resources.WPFGenTextBlockHiddenItemsMissing);
      }

      // When this returns false, bulletDescriptionDoc stays empty and is still passed on, so the
      // existing block is processed with no generated content.
      if (ShouldGenerateHiddenItemsAbstractForm())
      {
        StringBuilder strBuilder = new StringBuilder();

        // The hidden input's id is the InternalName of the
        // Table_LineSeparator_ContextHelp_Container control, and its class is
        // LanviRaTable_Invisible. Its value starts empty.
        strBuilder.Append(string.Format("<input type=\"hidden\" value=\"\" id=\"{0}\" class=\"LanviRaTable_Invisible\" />",
          GetControl("Table_LineSeparator_ContextHelp_Container").InternalName));
        // Fragments are joined in a fixed order and separated by newlines. A fragment that returns
        // null, such as the conditional confirm one when there is no dialog, adds nothing, but its
        // following newline is still appended.
        strBuilder.Append(Environment.NewLine);
        strBuilder.Append(this.GenerateConditionalConfirmHiddenAbstractForm());
        strBuilder.Append(Environment.NewLine);
        strBuilder.Append(GeneratePopOverHiddenItemAbstractForm());
        strBuilder.Append(Environment.NewLine);
        strBuilder.Append(GenerateModalWindowAbstractForm());
        strBuilder.Append(Environment.NewLine);
        strBuilder.Append(GetAbstractPopOverControls());

        // The joined string is parsed as XML here, so every fragment must produce well-formed
        // markup or the parse throws.
        bulletDescriptionDoc.InnerXml = strBuilder.ToString();
      }

      // Uses the fully qualified LayoutNodes.XmlUtilities and passes the node found earlier as the
      // target, so the generated document is applied to the first HiddenItems text block.
      Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.XmlUtilities.CreateXmlElement(
        xmlDocument, bulletDescriptionDoc, true, hiddenItemsTextBlockXPathValue, true);

      // Marker attribute removal comes last and uses the same node and XPath that CreateXmlElement
      // just worked on.
      XmlUtilities.RemoveAttribute(bulletDescriptionXPathExpression, hiddenItemsTextBlockXPathValue, xmlDocument);
    }
  }
}
