/*
 * Rewrites a pattern instance XML document in place while it is imported, turning older element
 * and attribute layouts into the shape the pattern now reads. GlobalReplacement runs a fixed chain
 * of conversion passes over one XmlDocument, and each pass changes the tree that later passes
 * read. GlobalPreInstanceValidation is a separate entry point that checks domain properties on
 * variables, filter attributes and attributes. The report pass copies paper settings onto the
 * sibling modes node and merges report columns into the sibling attributes list, tagging each
 * entry with a UseIn value.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Common.Referencers;
using System.Xml;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects.Patterns;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Framework.Naming;
using Artech.Architecture.Common.Descriptors.Properties;
using Artech.Architecture.Common.Descriptors;
namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Converts the report attributes.
        /// </summary>
        /// <param name="instanceFile">The instance file.</param>
        public void ConvertReportAttributes(System.Xml.XmlDocument instanceFile)
        {
            // Each report element must have a parent with a modes child, and the report must carry
            // paperType and orientation attributes; if either is missing, the lines below throw
            // NullReferenceException.
            foreach (XmlElement element in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = element.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = element.OwnerDocument.CreateAttribute("orientation");

                // XmlAttributeCollection.Append replaces any attribute of the same name, so modes
                // ends up with one paperType and one orientation even if they were already there.
                element.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                element.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

                element.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = element.Attributes["paperType"].Value;
                element.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = element.Attributes["orientation"].Value;

                // If the report lists any columns, every work-with attribute first gets
                // UseIn="WorkWithAndExport". This also ensures UseIn exists before the matching
                // loop below overwrites it.
                if (element.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attributes in element.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInAttribute = attributes.OwnerDocument.CreateAttribute("UseIn");
                        attributes.Attributes.Append(useInAttribute);
                        attributes.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttributesInfo in element.SelectNodes("reportAttribute"))
                {
                    bool attIsInWP = false;
                    // Only work-with attributes that have a noSkip attribute can match. The report
                    // name, with its component part removed, is compared with the work-with name
                    // as renamed for currentModel.
                    foreach (XmlNode wpAttribute in element.ParentNode.SelectNodes("attributes/attribute"))
                    {

                        if (wpAttribute.Attributes["noSkip"] != null &&
                                 RemoveComponentFromName(reportAttributesInfo.Attributes["name"].Value) == RenameAttribute(wpAttribute.Attributes["attribute"].Value, currentModel))
                        {
                            // A column used by both the work-with and the report moves from
                            // "WorkWithAndExport" to "All".
                            wpAttribute.Attributes["UseIn"].Value = "All";
                            attIsInWP = true;
                        }
                    }
                    // A report column with no match in the work-with is added as a new attribute
                    // entry marked UseIn="Report". It keeps the report's name and description.
                    if (!attIsInWP)
                    {
                        XmlElement addAttriute = element.OwnerDocument.CreateElement("attribute");
                        element.ParentNode.SelectSingleNode("attributes").AppendChild(addAttriute);
                        XmlAttribute attributeName = addAttriute.OwnerDocument.CreateAttribute("attribute");
                        attributeName.Value = reportAttributesInfo.Attributes["name"].Value;
                        XmlAttribute description = addAttriute.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttributesInfo.Attributes["description"].Value;
                        XmlAttribute useIn = addAttriute.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";

                        addAttriute.Attributes.Append(useIn);
                        addAttriute.Attributes.Append(attributeName);
                        addAttriute.Attributes.Append(description);

                        AddSemicolon(addAttriute, "attribute", ObjClass.Attribute);
                    }

                }
            }
        }

        /// <summary>
        /// Converts the events and subs.
        /// </summary>
        /// <param name="instanceFile">The instance file.</param>
        public void ConvertEventsAndSubs(System.Xml.XmlDocument instanceFile)
        {
            // The loop below selects eventOrSub elements, so this call must run first.
            AddSemicolon(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventSurSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventSurSub.Attributes["type"].Value == "Subroutine")
                {
                    eventSurSub.Attributes["type"].Value = "Sub";
                    // Only subroutine names quoted at both ends lose their quotes. For example,
                    // "'Refresh'" becomes "Refresh" and the type becomes "Sub".
                    if (eventSurSub.Attributes["name"].Value.StartsWith("'") && eventSurSub.Attributes["name"].Value.EndsWith("'"))
                    {
                        eventSurSub.Attributes["name"].Value = eventSurSub.Attributes["name"].Value.Substring(1, eventSurSub.Attributes["name"].Value.Length - 2);
                    }
                }
                else if (eventSurSub.Attributes["name"].Value == "NewControl.Click")
                {
                    // The NewControl click event becomes the quoted user event 'DoInsert'. Its
                    // type is left unchanged.
                    eventSurSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Globals the pre instance validation.
        /// </summary>
        /// <param name="instanceFile">The instance file.</param>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // "//attribute" matches attribute elements anywhere in the document, not only those
            // under an attributes list.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// Globals the replacement.
        /// </summary>
        /// <param name="instanceFile">The instance file.</param>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // All passes change the same document in sequence, so reordering them changes what
            // each later pass finds. RemoveLinesInAllConditions runs last, so it also flattens
            // conditions written by earlier passes.
            ReplaceTrnNodeWithK2BTrnNode(instanceFile);
            ReplaceEmptyValueParametersWithEmptyString(instanceFile);
            ChangeVariableDefinition(instanceFile);
            ConvertStandardActionPrintAndExcelToModes(instanceFile);
            ConvertLink(instanceFile);
            ConvertSelectionViewAndTabsParameters(instanceFile);
            ConvertAttributesAndVariables(instanceFile);
            ConvertOrderAttributes(instanceFile);
            ConvertFilters(instanceFile);
            ConvertActions(instanceFile);
            ConvertComponentSection(instanceFile);
            ConvertReportAttributes(instanceFile);
            ConvertEventsAndSubs(instanceFile);
            ReplaceUDPCondition(instanceFile);
            AddEntityManager(instanceFile);
            ConverParameters(instanceFile);
            RemoveLinesInAllConditions(instanceFile);
        }

        public void RemoveLinesInAllConditions(System.Xml.XmlDocument instanceFile)
        {
            // Conditions without a value attribute are skipped. Each CRLF pair becomes one space,
            // so "A = 1\r\nand B = 2" becomes "A = 1 and B = 2". A lone \n or \r is left as it is.
            foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
            {
                if (conditionNode.Attributes["value"] == null)
                {
                    continue;
                }
                conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
