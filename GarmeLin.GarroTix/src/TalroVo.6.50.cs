/*
 * Upgrades a pattern instance XML document in place by rewriting older elements and attributes
 * into the forms the rest of the import expects. GlobalReplacement is the entry point that runs
 * the conversions in a fixed order, including the report and event conversions defined here. It
 * ends by flattening multi-line conditions. The class builds on PatternImportHelper, whose helper
 * methods and currentModel field the conversions call.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
    class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Moves each report's paper settings onto its modes child and merges its reportAttribute
        /// columns into the attributes list, marking each entry with a UseIn value.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement reportElement in instanceFile.SelectNodes("//report"))
            {
                XmlAttribute paperTypeAttribute = reportElement.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientationAttribute = reportElement.OwnerDocument.CreateAttribute("orientation");

                // Appending an attribute whose name is already present replaces the old one. Each
                // report must have a modes child and its own paperType and orientation attributes,
                // or these lines throw.
                reportElement.SelectSingleNode("modes").Attributes.Append(paperTypeAttribute);
                reportElement.SelectSingleNode("modes").Attributes.Append(orientationAttribute);
                reportElement.SelectSingleNode("modes").Attributes["paperType"].Value = reportElement.Attributes["paperType"].Value;
                reportElement.SelectSingleNode("modes").Attributes["orientation"].Value = reportElement.Attributes["orientation"].Value;

                // UseIn is created on every listed attribute only when report columns exist. The
                // matching loop below runs only in that case, so its write to UseIn always finds
                // the attribute.
                if (reportElement.SelectNodes("reportAttribute").Count > 0)
                {
                    // All exportable attributes should be changed for WorkWithAndExport 
                    foreach (XmlNode node in reportElement.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute("UseIn");
                        node.Attributes.Append(newAttribute);
                        node.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                // Change all existing report attributes to Report Modes
                foreach (XmlElement existingColumn in reportElement.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    foreach (XmlNode attribute in reportElement.SelectNodes("attributes/attribute"))
                    {
                        // An entry matches when it has a noSkip attribute and its attribute name,
                        // resolved against currentModel, equals the converted column name. There
                        // is no break, so every matching entry becomes All.
                        if (attribute.Attributes["noSkip"] != null && ConvertParameterValue(existingColumn.Attributes["name"].Value) == GetAttributeName(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }
                    // A column with no matching entry is added as a new attribute element with
                    // UseIn set to Report, carrying the column's name and description, and is then
                    // passed to CreateObjectInArray.
                    if (!found)
                    {
                        XmlElement newAttributeElement = reportElement.OwnerDocument.CreateElement("attribute");
                        reportElement.SelectSingleNode("attributes").AppendChild(newAttributeElement);
                        XmlAttribute attributeAttribute = newAttributeElement.OwnerDocument.CreateAttribute("attribute");
                        attributeAttribute.Value = existingColumn.Attributes["name"].Value;

                        XmlAttribute descriptionAttribute = newAttributeElement.OwnerDocument.CreateAttribute("description");
                        descriptionAttribute.Value = existingColumn.Attributes["description"].Value;

                        XmlAttribute useInAttribute = newAttributeElement.OwnerDocument.CreateAttribute("UseIn");
                        useInAttribute.Value = "Report";
                        newAttributeElement.Attributes.Append(useInAttribute);
                        newAttributeElement.Attributes.Append(attributeAttribute);
                        newAttributeElement.Attributes.Append(descriptionAttribute);

                        CreateObjectInArray(newAttributeElement, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Normalises event and subroutine declarations after making sure plain event nodes also
        /// carry the eventOrSub form.
        /// </summary>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // Old non standard events didn't have the 'eventOrSub' attribute, we add it to the XML to be handled later
            AddOptionalEventToXml(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                // Check if the Event is of type Subroutine, it must be changed to Sub
                if (eventOrSub.Attributes["type"].Value == "Subroutine")
                {
                    eventOrSub.Attributes["type"].Value = "Sub";

                    // Remove the quotes around the name of subs
                    if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
                        eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
                }
                else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    // Unlike the unquoted sub names above, this replacement keeps its surrounding
                    // quotes.
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Applies the same domain property check to variables, to filter attributes, and to every
        /// attribute element anywhere in the document.
        /// </summary>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// The order matters: for example, ConvertReportAttributes expects the report nodes still
        /// in the older layout.
        /// </summary>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            ReplaceTrnNodeWithSELDAZOTrnNode(instanceFile);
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

            // Conditions are written in several lines and the gridPane doesn't recognize the new lines in the conditions
            RemoveLinesInAllConditions(instanceFile);
        }

        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            // Only the two-character CR+LF sequence is replaced, and a lone LF stays as it is; for
            // example, "A = 1\r\nand B = 2" becomes "A = 1 and B = 2".
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                // Condition elements without a value attribute are skipped rather than failing.
                if (condition.Attributes["value"] == null)
                    continue;
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
