/*
 * Builds the abstract web form XML for a WebFormPart. It loads the model's abstract XML into one
 * XmlDocument and passes that document through a fixed sequence of update steps that rewrite
 * placeholders. It then appends the collected HTML form sections, runs cleanup passes and returns
 * the resulting markup. The instance lists NonDeletableTables and htmlFormSections are shared
 * state that is reset at the start of every call.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
// --------------------------------------------------------------------------------------------------
// Description: WebFormNode component declaration file.
// --------------------------------------------------------------------------------------------------
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            bool result;
            result = ShouldGenerateLineSeparatorUserControl() || PopOverHelper.ShouldGeneratePopOverControls(this);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression hiddenItemsXPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

            // The abstract layout must contain the HiddenItems textblock placeholder; when there
            // is no match, generation stops with a designer exception.
            if (xmlDocument.SelectNodes(hiddenItemsXPathExpression.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Messages.PELRETECLayoutNotContainHiddenItems);
            }

            // When neither control is needed, the placeholder is dropped. Past this point at least
            // one section below is appended, provided both checks give the same answer when called
            // again.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveNode(hiddenItemsXPathExpression, xmlDocument);
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();
            // The invisible table wraps both optional parts. The string therefore has a single
            // root element, which LoadXml requires, even when both parts are appended.
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

            if (ShouldGenerateLineSeparatorUserControl())
            {
                stringBuilder.Append(GenerateLineSeparatorHiddenAbstractForm());
            }

            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                stringBuilder.Append(GetAbstractPopOverControls());
            }

            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

            XmlDocument hiddenItemsXmlDocument = new XmlDocument();
            hiddenItemsXmlDocument.LoadXml(stringBuilder.ToString());
            // The parsed table belongs to a separate document, so it is deep-copied into the
            // target document before it takes the placeholder's place.
            XmlNode container = xmlDocument.ImportNode(hiddenItemsXmlDocument.DocumentElement, true);
            ReplaceNode(hiddenItemsXPathExpression, container, xmlDocument);
        }

        // The list that AddHTMLFormSection fills and UpdateHtmlFormSections reads;
        // GetAbstractWebForm resets it on every call.
        private List<string> htmlFormSections = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            XmlDocument htmlFormTableSectionDocument;
            XmlNode htmlFormTableSectionNode;
            foreach (string htmlFormSection in htmlFormSections)
            {
                htmlFormTableSectionDocument = new XmlDocument();
                // Each entry must be well-formed XML with one root, or LoadXml throws. Entries are
                // appended in list order as the last children of the root element.
                htmlFormTableSectionDocument.LoadXml(htmlFormSection);
                htmlFormTableSectionNode = xmlDocument.ImportNode(htmlFormTableSectionDocument.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(htmlFormTableSectionNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            XmlDocument xmlDocumentAbstractForm;

            // The lists are recreated so that tables and sections from an earlier call on the same
            // instance do not carry over.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            xmlDocumentAbstractForm = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(xmlDocumentAbstractForm);
            UpdateErrorViewerAbstractForm(xmlDocumentAbstractForm);
            UpdateChildrenContentAbstractForm(xmlDocumentAbstractForm, webFormPart);
            UpdateHiddenItemsAbstractForm(xmlDocumentAbstractForm);
            UpdateConditionalConfirmAbstractForm(xmlDocumentAbstractForm);
            // This runs after all update steps, so any section they recorded is included before
            // cleanup.
            UpdateHtmlFormSections(xmlDocumentAbstractForm);
            // The cleanup passes come last so they see the document after every replacement,
            // removal and appended section.
            CleanupDisposableCells(xmlDocumentAbstractForm);
            CleanupEmptyRows(xmlDocumentAbstractForm);
            CleanupRedundantTables(xmlDocumentAbstractForm);
            return xmlDocumentAbstractForm.OuterXml;
        }
    }
}
