/*
 * Checks a basic wizard's layout XML, which passes only when some ucw element's custom properties
 * name the K2BWizardSteps control. The controls to look for are held in two static lists that the
 * constructor hands to the base class through its fields. A single eagerly built instance is
 * shared through GetInstance.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class ResponsiveBasicWizardLayoutValidator : BaseLayoutValidator
    {
        private static List<ControlToFindInLayout> _container = new List<ControlToFindInLayout>
        {
        };

        /// <summary>
        /// Static field initializers run in text order, so this list exists before the instance
        /// field below runs the constructor; moving instance above it would assign null to
        /// _atomicItems.
        /// </summary>
        private static List<ControlToFindInLayout> _atomic = new List<ControlToFindInLayout>
        {
            ControlToFindRWDTextBlock("Attributes"),
            ControlToFindRWDTextBlock("Description"),
            ControlToFindRWDTextBlock("WizardStepComponent"),
            ControlToFindRWDButton("Previous"),
            ControlToFindRWDButton("Next"),
            ControlToFindRWDButton("Finish"),
            ControlToFindRWDTable("TableMainWizard")
        };

        private ResponsiveBasicWizardLayoutValidator()
        {
            _atomicItems = _atomic;
            _containerItems = _container;
        }

        private static readonly ResponsiveBasicWizardLayoutValidator instance = new ResponsiveBasicWizardLayoutValidator();

        public static ResponsiveBasicWizardLayoutValidator GetInstance()
        {
            return instance;
        }

        protected override bool ValidateLayoutRelated(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
        {
            foreach (XmlNode ucwNode in xmlDocumentWebForm.SelectNodes("//ucw"))
            {
                // Elements without the custom properties attribute are skipped.
                XmlAttribute customPropertiesAttribute = ucwNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute != null)
                {
                    string customPropertiesAttributeValue = customPropertiesAttribute.Value;
                    XmlDocument xmlDocument = new XmlDocument();
                    // The attribute value is itself XML; malformed content makes LoadXml throw,
                    // and the exception leaves this method.
                    xmlDocument.LoadXml(customPropertiesAttributeValue);
                    // Only the first Property whose Name is ControlName is read for each element,
                    // and its sibling Value must equal K2BWizardSteps exactly.
                    XmlNode controlNameNode = xmlDocument.SelectSingleNode("//Property/Name[text()='ControlName']");
                    if (controlNameNode != null)
                    {
                        if (controlNameNode.ParentNode.SelectSingleNode("./Value") != null && controlNameNode.ParentNode.SelectSingleNode("./Value").InnerText == "K2BWizardSteps")
                        {
                            // The first match ends the scan with success and adds no message.
                            return true;
                        }
                    }
                }
            }
            // Reached when there are no ucw elements or none of them matches; the error names the
            // control and the web panel.
            outputMessages.Add(new OutputError(string.Format(Messages.LayoutError_UserControlNotFound, "K2BWizardSteps", webPanel.Name)));

            return false;
        }
    }
}
