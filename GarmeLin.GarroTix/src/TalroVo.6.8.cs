/*
 * Rewrites a pattern instance XML document in place into a new layout. GlobalReplacement runs a
 * fixed chain of conversion steps on the same document, each working on what the previous one
 * left. ConvertReportAttributes copies report settings onto the sibling modes element and merges
 * report attributes into the attributes list, marking each attribute's UseIn. ConvertEventsAndSubs
 * renames event elements and normalizes subroutine names. GlobalPreInstanceValidation is a
 * separate pass that checks the domain property on variables, filter attributes and attributes.
 */
using System;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Proxy;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Common.Collections;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Each report node's parent must have modes and attributes children, and the report must
        /// carry paperType and orientation, or the lookups below throw.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            XmlNodeList reportNodeXMLs = instanceFile.DocumentElement.SelectNodes("//report");
            foreach (XmlElement reportNode in reportNodeXMLs)
            {
                XmlAttribute paperTypeAttr = reportNode.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientationAttr = reportNode.OwnerDocument.CreateAttribute("orientation");

                // Appending an attribute whose name already exists on modes replaces the old one,
                // so repeated runs do not duplicate it.
                reportNode.ParentNode["modes"].Attributes.Append(paperTypeAttr);
                reportNode.ParentNode["modes"].Attributes.Append(orientationAttr);

                reportNode.ParentNode["modes"].Attributes["paperType"].Value = reportNode.Attributes["paperType"].Value;
                reportNode.ParentNode["modes"].Attributes["orientation"].Value = reportNode.Attributes["orientation"].Value;

                // Once a report lists any report attribute, every existing attribute defaults to
                // WorkWithAndExport. This also guarantees UseIn exists before the match loop below
                // overwrites it.
                if (reportNode.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attributes in reportNode.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInAttr = attributes.OwnerDocument.CreateAttribute("UseIn");
                        attributes.Attributes.Append(useInAttr);
                        attributes.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttr in reportNode.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    // Only attributes carrying noSkip can be matched. Names are compared after
                    // normalizing both sides with the helpers, using currentModel for the
                    // attribute side.
                    foreach (XmlNode attribute in reportNode.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (attribute.Attributes["noSkip"] == null)
                            continue;
                        if (GetReportAttributeName(reportAttr.Attributes["name"].Value) == GetAttributeName(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            // An attribute shown both on screen and in the report is widened to
                            // All.
                            attribute.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }

                    // A report attribute with no matching attribute is added as a new report-only
                    // attribute, copying its name and description.
                    if (!found)
                    {
                        XmlElement newAttribute = (XmlElement)reportNode.OwnerDocument.CreateElement("attribute");
                        reportNode.ParentNode["attributes"].AppendChild(newAttribute);

                        XmlAttribute nameAttribute = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        nameAttribute.Value = reportAttr.Attributes["name"].Value;

                        XmlAttribute descriptionAttribute = newAttribute.OwnerDocument.CreateAttribute("description");
                        descriptionAttribute.Value = reportAttr.Attributes["description"].Value;

                        XmlAttribute useInAttribute = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        useInAttribute.Value = "Report";
                        newAttribute.Attributes.Append(useInAttribute);
                        newAttribute.Attributes.Append(nameAttribute);
                        newAttribute.Attributes.Append(descriptionAttribute);
                        // Registers the new element's attribute reference with ObjClass.Attribute
                        // through the shared helper.
                        SetActionException(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // Renaming first lets the loop below select the elements under their new name.
            ConvertCustomElementName(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["type"].Value == "Subroutine")
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
                    {
                        // Strips the enclosing quotes, for example 'Refresh' becomes Refresh via
                        // Substring(1, Length - 2).
                        eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
                    }
                }
                else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Runs the same domain check on three node sets: variables under variables,
        /// filterAttribute nodes, and every attribute node.
        /// </summary>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// Steps run in this order on one shared document. ConvertReportAttributes follows
        /// ConvertAttributesAndVariables, so it sees the attributes that step has left in place.
        /// </summary>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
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
            // Runs last, so it also flattens condition values produced by the earlier steps.
            RemoveLinesInAllConditions(instanceFile);
        }

        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are skipped.
                if (conditionNode.Attributes["value"] == null)
                    continue;
                // Only CRLF pairs are replaced, for example "A = 1\r\nAND B = 2" becomes "A = 1
                // AND B = 2". A lone \n stays as it is.
                conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
