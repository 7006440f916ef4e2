/*
 * Builds the abstract XML form of a web panel node. GetAbstractWebForm loads the model's abstract
 * XML and runs a fixed sequence of update steps over it, then cleanup passes, and returns the
 * document's outer XML. The update steps locate placeholder textblock elements by their
 * controlName attribute. Each one either empties its placeholder or parses a generated markup
 * string into a separate XmlDocument and appends an imported copy of it. NonDeletableTables and
 * htmlFormSections are shared fields that are reset at the start of every build, and
 * UpdateHtmlFormSections consumes whatever htmlFormSections holds by the time it runs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Controls;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Env;
using Artech.Common.Helpers.Structure;
using Artech.Core.UI.Texts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ConditionalConfirm;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ABS;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.HTML;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef attribute pairs a key used by the designer with
    // the name that appears in generated code. Names such as "K2BFilterValuesSDT_{InternalName}"
    // carry an {InternalName} placeholder, so the generated name varies per instance, while quoted
    // values such as "'U_StartPage'" keep their quotes as part of the name.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.UserActionMethod, MethodVisibilityType_Enum.PublicVisible, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserActionMethod, MethodVisibilityType_Enum.PublicVisible, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserActionMethod, MethodVisibilityType_Enum.PublicVisible, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserActionMethod, MethodVisibilityType_Enum.PublicVisible, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Runtime, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Runtime, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Runtime, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Runtime, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Runtime, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Runtime, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Runtime, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Runtime, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Runtime, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Runtime, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Runtime, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Runtime, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Runtime, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Runtime, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Runtime, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Runtime, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Runtime, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Runtime, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Runtime, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Runtime, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Runtime, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Runtime, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Runtime, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Runtime, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Runtime, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Runtime, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Runtime, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Runtime, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Runtime, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Runtime, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Runtime, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Runtime, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region Membership

        // Fills or empties the "ConditionalConfirm" textblock. Because RemoveAll on an element
        // also strips its attributes, including controlName, the placeholder can no longer be
        // found after being emptied, so this must run at most once per document.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            // This markup is also generated inside ShouldGenerateHiddenItemsAbstractForm, so a
            // single build produces it twice; an empty or null result means no conditional
            // confirmation is needed.
            string sbTableConditionalConfirmHtml = GenerateConditionalConfirmHiddenAbstractForm();
            // The existence check comes before any change, so a missing placeholder throws
            // WebPanelDesignerException and leaves the document untouched.
            XPathExpression xPathHiddenItems = XmlUtility.GetXPathExpression("//textblock[@controlName=\"ConditionalConfirm\"]");
            if (xmlDocument.SelectSingleNode(xPathHiddenItems.Expression) == null)
            {
                throw new WebPanelDesignerException(Resources.ControlNotGenerated);
            }
            // An empty result clears the placeholder entirely instead of leaving an empty
            // textblock behind.
            if (string.IsNullOrEmpty(sbTableConditionalConfirmHtml))
            {
                xmlDocument.SelectSingleNode(xPathHiddenItems.Expression).RemoveAll();
            }
            else
            {
                // The markup is parsed as XML, so it must be well formed with a single root;
                // otherwise LoadXml throws XmlException.
                XmlDocument xmlDocument2 = new XmlDocument();
                xmlDocument2.LoadXml(sbTableConditionalConfirmHtml);
                // ImportNode with deep set to true copies the fragment into the target document's
                // ownership; appending a node owned by xmlDocument2 directly would throw.
                XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
                xmlDocument.SelectSingleNode(xPathHiddenItems.Expression).AppendChild(xmlNode);
            }
        }

        // The || operators short-circuit, so once line separators are needed, neither the popover
        // check nor the conditional-confirm generation is evaluated.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            // Line separators, popover controls or a conditional confirmation each require the
            // hidden container.
            return ShouldGenerateLineSeparatorUserControl() ||
              ShouldGeneratePopOverControlsComponents() ||
              !string.IsNullOrEmpty(GenerateConditionalConfirmHiddenAbstractForm());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // This lookup follows the same pattern as the conditional-confirm step, but it targets
            // the "HiddenItems" textblock, and it runs first in GetAbstractWebForm.
            XPathExpression xPathHiddenItems = XmlUtility.GetXPathExpression("//textblock[@controlName=\"HiddenItems\"]");
            if (xmlDocument.SelectSingleNode(xPathHiddenItems.Expression) == null)
            {
                throw new WebPanelDesignerException(Resources.ControlNotGenerated);
            }
            // When nothing needs hiding, the placeholder is cleared and returns early, so the
            // container and the confirmation table are not generated at all.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                xmlDocument.SelectSingleNode(xPathHiddenItems.Expression).RemoveAll();
                return;
            }
            var sbHiddenControlsListHtml = new StringBuilder();
            // The container is written first with its class set to LanviRaTable_Invisible, so
            // every hidden control that follows is placed inside a table that is never shown.
            sbHiddenControlsListHtml.Append(
              WebPanelNodeUtility.ChangeClassName(GetItem("Table_LineSeparator_ContextHelp_Container"),
              "LanviRaTable_Invisible"));
            // The pieces are appended in a fixed order: line separator, then popover controls,
            // then the confirmation table. Each optional piece is added only when its own check is
            // true, even though any one check alone opens the container.
            if (ShouldGenerateLineSeparatorUserControl())
            {
                sbHiddenControlsListHtml.Append(GenerateLineSeparatorHiddenAbstractForm());
            }
            if (ShouldGeneratePopOverControlsComponents())
            {
                sbHiddenControlsListHtml.Append(GetAbstractPopOverControls());
            }
            // The confirmation table is appended unconditionally. For example, a form that needs
            // only a line separator still gets GenConfirmHiddenTable output inside the hidden
            // container.
            sbHiddenControlsListHtml.Append(GenConfirmHiddenTable());
            XmlDocument xmlDocument2 = new XmlDocument();
            // LoadXml accepts exactly one root element, so the concatenated pieces must together
            // form a single well-formed element; only that root, DocumentElement, is imported.
            xmlDocument2.LoadXml(sbHiddenControlsListHtml.ToString());
            XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
            xmlDocument.SelectSingleNode(xPathHiddenItems.Expression).AppendChild(xmlNode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            // Each collected section is parsed and imported on its own and inserted in list order
            // through InsertItemNodeFromXML, starting from the document element. An empty list
            // leaves the document unchanged.
            foreach (var htmlSection in htmlFormSections)
            {
                XmlDocument xmlDocument2 = new XmlDocument();
                xmlDocument2.LoadXml(htmlSection);
                XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
                InsertItemNodeFromXML(xmlDocument.DocumentElement, xmlNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            XmlDocument xmlDocument = null;
            // Both lists are recreated on every call, so tables or sections recorded during a
            // previous build cannot leak into this one.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            // Every later step edits this document in place; the steps share no other return
            // values.
            xmlDocument = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            // Hidden items run before the conditional confirm step. Both placeholders must be
            // present in the abstract XML, otherwise the build stops with ControlNotGenerated.
            UpdateHiddenItemsAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            // This runs after the children step so that it sees every section added to
            // htmlFormSections earlier in the build.
            UpdateHtmlFormSections(xmlDocument);
            // The cleanup passes run last, so they operate on the document only after every
            // placeholder has been filled or emptied.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);
            return xmlDocument.OuterXml.ToString();
        }
        #endregion
    }
}
