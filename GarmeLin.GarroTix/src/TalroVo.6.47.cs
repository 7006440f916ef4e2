/*
 * Rewrites an imported pattern instance XML document in place into the form this pattern expects.
 * GlobalPreInstanceValidation checks the domain properties of variables, filter attributes and
 * attributes, and GlobalReplacement then runs a fixed sequence of conversion steps on the same
 * document. Report settings are moved onto the sibling modes node, and report attributes are
 * merged into the attributes list. Subroutine events become Subs, and line breaks in condition
 * values are flattened. Each step changes the shared XmlDocument, so later steps see the results
 * of earlier ones.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Xml;
    using System.Xml.XPath;

    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Expressions;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Packages.Patterns.Custom;
    using System.Linq;

    /// <remarks>
    /// This class contains utils methods to help transforming 
    /// properties from K2B to GarroTix. 
    /// </remarks>
    internal class TalroVo : PatternImportHelper
    {
        /// <remarks>
        /// Convert Report Attributes
        /// </remarks>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            // Each report's parent must have a modes child and an attributes child, and the report
            // must carry paperType and orientation, or the lookups below throw
            // NullReferenceException.
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                //Add orientation and paper properties
                XmlAttribute paperType = instanceFile.CreateAttribute("paperType");
                XmlAttribute paperOrientation = instanceFile.CreateAttribute("orientation");
                // XmlAttributeCollection.Append replaces any existing attribute of the same name,
                // so a modes node that already has paperType or orientation ends up with only the
                // copied value.
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperOrientation);

                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
                // Rows get UseIn only when the report lists at least one reportAttribute, and the
                // matching loop below only runs in that case, so row.Attributes["UseIn"] is never
                // read before it is set.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportAttributeRow in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute reportAttUseIn = instanceFile.CreateAttribute("UseIn");
                        reportAttributeRow.Attributes.Append(reportAttUseIn);
                        reportAttributeRow.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                // Rows without a noSkip attribute and rows whose entity acronym differs from the
                // report attribute's are skipped. Every remaining row is marked "All" because the
                // attribute is used both in the grid and in the report.
                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool isAdded = false;
                    foreach (XmlNode row in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (row.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        if (GetEntityAcronym(reportAttribute.Attributes["name"].Value) != GetEntityAcronym(row.Attributes["attribute"].Value, currentModel))
                        {
                            continue;
                        }
                        row.Attributes["UseIn"].Value = "All";
                        isAdded = true;
                    }
                    // With no matching row, a new row marked "Report" is appended, so the
                    // attribute is used only by the report.
                    if (isAdded == false)
                    {
                        XmlElement attributesReportRow = instanceFile.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(attributesReportRow);
                        XmlAttribute name = instanceFile.CreateAttribute("attribute");
                        name.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute description = instanceFile.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute useInAttributes = instanceFile.CreateAttribute("UseIn");
                        useInAttributes.Value = "Report";
                        attributesReportRow.Attributes.Append(useInAttributes);
                        attributesReportRow.Attributes.Append(name);
                        attributesReportRow.Attributes.Append(description);
                        // Any conditions under the new row are converted by this step, since the
                        // row is added after the earlier condition conversions in
                        // GlobalReplacement have run.
                        ConvertAndMergeConditionsPre(attributesReportRow, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <remarks>
        /// Convert Subroutine event to Sub. 
        /// </remarks>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // The event nodes must be renamed to eventOrSub before the loop, which selects only
            // eventOrSub nodes.
            this.ConvertConditionsPre(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["type"].Value == "Subroutine")
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    // Enclosing quotes are stripped, e.g. "'Refresh'" (length 9) becomes
                    // Substring(1, 7) = "Refresh". A name of a single quote character passes both
                    // tests and makes Substring throw ArgumentOutOfRangeException.
                    if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
                    {
                        eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
                    }
                }
                else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    // The new name keeps its quotes, unlike the names of converted Subs.
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <remarks>
        /// Detect domain errors in Master Elements
        /// </remarks>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // The three XPaths are checked separately, so a node matched by more than one path is
            // validated once for each path.
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <remarks>
        /// Global replacement of Master Elements
        /// </remarks>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // Order matters because each step works on the output of the steps before it.
            // RemoveLinesInAllConditions runs last so that conditions created by any earlier step
            // are also flattened.
            this.ReplaceTrnNodeWithK2BTrnNode(instanceFile);
            this.ReplaceEmptyValueParametersWithEmptyString(instanceFile);
            this.ChangeVariableDefinition(instanceFile);
            this.ConvertStandardActionPrintAndExcelToModes(instanceFile);
            this.ConvertLink(instanceFile);
            this.ConvertSelectionViewAndTabsParameters(instanceFile);
            this.ConvertAttributesAndVariables(instanceFile);
            this.ConvertOrderAttributes(instanceFile);
            this.ConvertFilters(instanceFile);
            this.ConvertActions(instanceFile);
            this.ConvertComponentSection(instanceFile);
            this.ConvertReportAttributes(instanceFile);
            this.ConvertEventsAndSubs(instanceFile);
            this.ReplaceUDPCondition(instanceFile);
            this.AddEntityManager(instanceFile);
            this.ConverParameters(instanceFile);
            this.RemoveLinesInAllConditions(instanceFile);
        }

        /// <remarks>
        /// Replaces END LINES with blank spaces in all conditions
        /// </remarks>
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            // The search covers condition nodes at any depth in the document.
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                if (condition.Attributes["value"] == null)
                {
                    continue;
                }
                // Only "\r\n" pairs are replaced, so "A = 1\r\nAND B" becomes "A = 1 AND B", while
                // a lone "\n" or "\r" is left unchanged.
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
