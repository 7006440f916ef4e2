/*
 * Rewrites a pattern instance XML document in place so that its older layout fits the form this
 * importer expects. GlobalReplacement is the entry point: it runs a fixed chain of conversions
 * over one shared XmlDocument, and each step sees the edits made by the steps before it. The steps
 * defined here copy report settings onto the sibling modes element and mark which attributes are
 * used in the report. They also turn event elements into eventOrSub entries and collapse line
 * breaks in condition values.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Resources;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts.WebForm.Runtime;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.ObjectDesigner;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                // XmlAttributeCollection.Append replaces any attribute with the same name, so an
                // existing paperType or orientation on modes is overwritten rather than
                // duplicated.
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

                // Runs before the matching loop below, which writes UseIn without creating it, so
                // every existing attribute must already carry UseIn by then.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attributeNode in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useIn = attributeNode.OwnerDocument.CreateAttribute("UseIn");
                        attributeNode.Attributes.Append(useIn);
                        attributeNode.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    foreach (XmlNode attributeNode in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (attributeNode.Attributes["noSkip"] == null)
                            continue;
                        // A match promotes the attribute from WorkWithAndExport to All. Several
                        // matching nodes can all be promoted.
                        if (GetAttributeName(reportAttribute.Attributes["name"].Value) == ResolveAttributeName(attributeNode.Attributes["attribute"].Value, currentModel))
                        {
                            attributeNode.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }

                    // A report attribute with no matching list attribute is added as a new
                    // attribute used only in the Report. ConvertObjectReference then processes its
                    // attribute value.
                    if (!found)
                    {
                        XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
                        XmlAttribute attributeName = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        attributeName.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute description = newAttribute.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute useIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";
                        newAttribute.Attributes.Append(useIn);
                        newAttribute.Attributes.Append(attributeName);
                        newAttribute.Attributes.Append(description);
                        ConvertObjectReference(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // Every event element is renamed to eventOrSub before the loop, so the loop below sees
            // both former events and any existing eventOrSub nodes.
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["type"].Value == "Subroutine")
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    string name = eventOrSub.Attributes["name"].Value;
                    // Strips one pair of enclosing quotes from subroutine names, for example
                    // 'Load' (six characters) becomes Substring(1, 4) = Load. Names that are not
                    // quoted on both ends stay unchanged.
                    if (name.StartsWith("'") && name.EndsWith("'"))
                        eventOrSub.Attributes["name"].Value = name.Substring(1, name.Length - 2);
                }
                else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    // Only non-subroutine entries reach this branch. The click event of NewControl
                    // becomes the quoted 'DoInsert' name.
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // Variables, filter attributes and attributes are each checked with
            // ValidateDomainProperty, matched anywhere in the document by the descendant XPath.
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
        }

        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The order matters because each conversion edits the same document: report attribute
            // and event conversion run after the earlier steps have reshaped it.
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
            // Runs last, so condition values produced by any earlier step are also flattened.
            RemoveLinesInAllConditions(instanceFile);
        }

        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are left alone. Only CRLF pairs are
                // replaced, for example "A\r\nB" becomes "A B", while a lone "\n" remains.
                if (node.Attributes["value"] != null)
                    node.Attributes["value"].Value = node.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
