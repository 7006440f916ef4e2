/*
 * Rewrites a pattern instance XML document in place during import, with every method here changing
 * the passed XmlDocument directly. GlobalReplacement is the entry point and runs a fixed chain of
 * conversions. The chain includes the three shown here: moving report settings and report
 * attributes onto the report's sibling elements, renaming subroutines and events, and turning CRLF
 * line breaks in condition values into spaces. Name comparison, logging and node extension come
 * from the PatternImportHelper base, along with the currentModel member read during attribute
 * matching.
 */
using System;
using System.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
    class TalroVo: PatternImportHelper
    {
        #region ConvertReportAttributes

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            // The "//report" query finds reports at any depth, and each report's parent must have
            // a modes child and an attributes element, or the selects below return null.
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {

                var paperType = report.OwnerDocument.CreateAttribute("paperType");
                var orientation = report.OwnerDocument.CreateAttribute("orientation");

                // If modes already has an attribute with the same name, Append replaces it, so
                // running this twice keeps one copy. The report must carry both paperType and
                // orientation, or reading their Value throws.
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

                // This loop gives every existing entry a UseIn attribute before the matching loop
                // runs. The matching loop only runs when this count is above zero, so setting
                // UseIn there never hits a missing attribute.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        var useInAttribute = attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(useInAttribute);
                        attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    foreach (XmlNode docAttribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Entries without noSkip are left out of matching, so they keep
                        // WorkWithAndExport even if their name matches a report attribute.
                        if (docAttribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // Both names go through RemoveObjPrefix before comparing, the document
                        // side with currentModel. The loop does not stop on a hit, so every
                        // matching entry becomes All.
                        if (RemoveObjPrefix(reportAttribute.Attributes["name"].Value) == RemoveObjPrefix(docAttribute.Attributes["attribute"].Value, currentModel))
                        {
                            docAttribute.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }
                    // A report attribute with no match becomes a new entry at the end of the
                    // attributes list, with UseIn set to Report. It copies name and description,
                    // so the reportAttribute needs both.
                    if (!found)
                    {
                        var attribute = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(attribute);
                        var attributeNameAttr = attribute.OwnerDocument.CreateAttribute("attribute");
                        attributeNameAttr.Value = reportAttribute.Attributes["name"].Value;
                        var descriptionAttr = attribute.OwnerDocument.CreateAttribute("description");
                        descriptionAttr.Value = reportAttribute.Attributes["description"].Value;
                        var useInAttr = attribute.OwnerDocument.CreateAttribute("UseIn");
                        useInAttr.Value = "Report";

                        // The append order sets the serialized attribute order: UseIn, attribute,
                        // then description.
                        attribute.Attributes.Append(useInAttr);
                        attribute.Attributes.Append(attributeNameAttr);
                        attribute.Attributes.Append(descriptionAttr);
                        LogImportation(attribute, "attribute", global::Jalnora.Genexus.Common.ObjClass.Attribute);
                    }
                }
            }
        }

        #endregion

        #region ConvertEventsAndSubs

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            XmlNodeList events;
            // The loop below selects eventOrSub elements rather than event elements, so it relies
            // on this call running first.
            ExtendXmlNodeAttribute(instanceFile.DocumentElement, "//event", "eventOrSub");
            events = instanceFile.DocumentElement.SelectNodes("//eventOrSub");

            foreach (XmlElement evt in events)
            {
                if (evt.Attributes["type"].Value == "Subroutine")
                {
                    evt.Attributes["type"].Value = "Sub";
                    // Surrounding quotes are stripped only when present at both ends: 'Refresh'
                    // becomes Refresh, while 'Refresh stays unchanged.
                    if (evt.Attributes["name"].Value.StartsWith("'") && evt.Attributes["name"].Value.EndsWith("'"))
                    {
                        evt.Attributes["name"].Value = evt.Attributes["name"].Value.Substring(1, evt.Attributes["name"].Value.Length - 2);
                    }
                }
                else
                {
                    // Only the exact name NewControl.Click is renamed, and it gets a quoted
                    // 'DoInsert'. Other non-subroutine names keep their value and type.
                    if (evt.Attributes["name"].Value.Equals("NewControl.Click"))
                    {
                        evt.Attributes["name"].Value = "'DoInsert'";
                    }
                }
            }
        }

        #endregion

        #region GlobalPreInstanceValidation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");

            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");

            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }
        #endregion

        #region GlobalReplacement

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The order matters for later steps. ConvertReportAttributes reads attributes after
            // the earlier conversions have run, and RemoveLinesInAllConditions runs last so it
            // also sees conditions written by any earlier step.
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

        #endregion

        #region RemoveLinesInAllConditions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are skipped instead of throwing.
                if (condition.Attributes["value"] == null)
                {
                    continue;
                }

                // Only the CRLF pair is replaced, so "A > 1\r\nand B" becomes "A > 1 and B", but a
                // lone \n stays.
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }

        #endregion

    }
}
