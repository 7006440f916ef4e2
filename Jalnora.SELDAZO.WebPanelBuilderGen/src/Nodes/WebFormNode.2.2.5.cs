/*
 * Builds the web form markup for the object. It takes the XML template stored in
 * LayoutObject.FormData under the object's full name and then either fills or removes a series of
 * DIV sections selected by id: title, error viewer, conditional confirmation dialog, grid
 * placeholder, generated data area and hidden items. Every step edits the same webFormTemplate
 * document in turn. Sections whose ids end in "Delete" are removed when unused, and their
 * counterparts without that suffix receive the new content. Child nodes supply the data area
 * through their own GetWebForm calls, and the finished document is returned as its outer XML.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;

    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Artech.Common.Helpers;
    using Genexus.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Properties;

    partial class WebFormNode : BaseDesignerRootNode
    {
        /// <summary>
        /// Fails fast with WebPanelDesignerException when the layout data is absent or has the
        /// wrong type, before any section is touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            XmlDocument webFormTemplate = null;
            StringBuilder stringBuilder = null;

            XmlDocument dataSection = null;
            XmlDocument titleSection = null;
            XmlDocument errorViewerContainer = null;

            XmlDocument hiddenItemsContainerSection = null;
            XmlDocument confirmSection = null;

            WebPanelDesignerSettings settings = null;
            StringBuilder confirmBuilder = null;
            Dictionary<string, object> dictionary = null;

            if (this.LayoutObject == null)
            {
                throw new WebPanelDesignerException("Unexpected error generating WebPartForm, LayoutPart not initialized");
            }

            object formData = this.LayoutObject.FormData[this.ObjectIFullName];
            if (formData == null)
            {
                throw new WebPanelDesignerException("Unexpected error generating WebPartForm, LayoutPart not initialized");
            }
            // A string in FormData means the layout stored plain text rather than a parsed
            // document, which the error message reports as a version mismatch.
            if (formData is string)
            {
                throw new WebPanelDesignerException("Unexpected error managing layout styles, you could be using the wrong version of K2BCore");
            }

            webFormTemplate = (XmlDocument)formData;

            // An empty or null Title removes the whole title container rather than adding an empty
            // text block.
            if (string.IsNullOrEmpty(Title))
            {
                XPathExpression.Compile("//DIV[@id=\"K2BSection_TitleContainerDelete\"]").RemoveDocumentElement(webFormTemplate);
            }
            else
            {
                titleSection = new XmlDocument();
                titleSection.LoadXml(Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                XPathExpression.Compile("//DIV[@id=\"K2BSection_TitleContainer\"]").AppendChildDocumentElement(titleSection, webFormTemplate, true);
            }

            //Error Viewer
            if (NeedErrorView)
            {
                errorViewerContainer = new XmlDocument();
                errorViewerContainer.LoadXml(Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                XPathExpression.Compile("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]").AppendChildDocumentElement(errorViewerContainer, webFormTemplate, true);
            }
            else
            {
                XPathExpression.Compile("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]").RemoveDocumentElement(webFormTemplate);
            }

            //Confirm Management
            if (this.HasConditionalConfirm())
            {
                settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                confirmBuilder = new StringBuilder();

                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Table(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                confirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The subscription id variable is rendered hidden; dictionary is then replaced so
                // that only the message variable gets ReadOnly.
                Dictionary<string, object> visibleDictionary = new Dictionary<string, object> { { "visible", false } };
                dictionary = visibleDictionary;

                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Variable((string)this.GetProperty("ConfirmationSubId"), string.Empty, null, dictionary));

                dictionary = new Dictionary<string, object> { { "ReadOnly", true } };

                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Group("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Group("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Variable((string)this.GetProperty("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dictionary));

                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Group("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // The control name "I_ButtonConfirmYes" matches the generated name in the
                // ButtonConfirmYes ControlDef, and the click binds to the method name resolved for
                // ConfirmYes.
                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Control("I_ButtonConfirmYes", settings.ConfirmationMissingInputsButtonControlType,
                    settings.ConfirmationMissingInputsButtonDependency,
                    this.GetMethodName("ConfirmYes")));

                confirmBuilder.Append(Genexus.Common.Helpers.WebForm.Control("I_ButtonConfirmNo", settings.MissingInputsScreenCancelButtonControlType,
                    settings.MissingInputsScreenCancelButtonDependency, this.GetMethodName("ConfirmNo")));

                // These three closing tags end the three Group calls above, which stay open so the
                // message and the buttons nest inside them.
                confirmBuilder.Append("</div>");
                confirmBuilder.Append("</div>");
                confirmBuilder.Append("</div>");

                // Closes the cell and row opened right after the Table call, then the table
                // itself, giving the string a single root.
                confirmBuilder.Append("</TD></TR>");
                confirmBuilder.Append("</TABLE>");

                confirmSection = new XmlDocument();
                confirmSection.LoadXml(confirmBuilder.ToString());
                XPathExpression.Compile("//DIV[@id=\"K2BSection_ConditionalConfirm\"]").AppendChildDocumentElement(confirmSection, webFormTemplate, false);
            }
            else
            {
                // When there is no conditional confirm, the section is removed so the layout shows
                // no empty dialog area.
                XPathExpression.Compile("//DIV[@id=\"K2BSection_ConditionalConfirm\"]").RemoveDocumentElement(webFormTemplate);
            }

            // The grid container marks a compatible layout; its absence stops generation, and when
            // present it is removed because the generated data goes into K2BSection_DataGen
            // instead.
            if (webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException("Layout error, no K2BDataContainer class found, you may be using an incompatible K2B Layout Designer version ");
            }
            XPathExpression.Compile("//DIV[@id=\"K2BSection_AllGridContainer\"]").RemoveDocumentElement(webFormTemplate);

            stringBuilder = new StringBuilder();
            // The wrapper div gives LoadXml one root element even when children return several
            // elements or nothing; with no generating children the result is "<div></div>".
            stringBuilder.Append("<div>");

            foreach (BaseDesignerNode node in this.Children)
            {
                // Children that do not implement IWebFormGenerator contribute no markup, and the
                // order of Children sets the order of the output.
                if (node is IWebFormGenerator)
                {
                    stringBuilder.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }

            stringBuilder.Append("</div>");

            dataSection = new XmlDocument();
            dataSection.LoadXml(stringBuilder.ToString());
            XPathExpression.Compile("//DIV[@id=\"K2BSection_DataGen\"]").AppendChildDocumentElement(dataSection, webFormTemplate, false);

            stringBuilder = new StringBuilder();
            hiddenItemsContainerSection = new XmlDocument();
            stringBuilder.Append("<div>");

            // Counts Variable and SDTVariable nodes whose ContextualHelpValue is not empty. For
            // example, one matching Variable and no SDTVariable gives 1 + 0 = 1, so the help
            // control is added exactly once however many variables match.
            Jalnora.Common.Collections.IBaseCollection<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> header = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            Jalnora.Common.Collections.IBaseCollection<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> sdtHeader = this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            if ((CollectionUtils.Count(header) + CollectionUtils.Count(sdtHeader)) > 0)
            {
                stringBuilder.Append(Genexus.Common.Helpers.WebForm.UserControl("I_ContextualHelpUserContol", this.GetProperty("ContextualHelpControlsList")));
            }

            stringBuilder.Append("</div>");

            // The hidden items section is appended even when it holds only the empty wrapper div.
            hiddenItemsContainerSection.LoadXml(stringBuilder.ToString());
            XPathExpression.Compile("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]").AppendChildDocumentElement(hiddenItemsContainerSection, webFormTemplate, false);

            // Returns the serialized template with all section edits applied.
            return webFormTemplate.OuterXml;
        }

    }

}
