/*
 * Rewrites a pattern instance XmlDocument during import: report paper settings, report columns,
 * event and subroutine entries, and condition text. GlobalReplacement drives the conversion by
 * calling its steps in a fixed sequence on the same document, so each step sees the edits made by
 * the steps before it. GlobalPreInstanceValidation is a separate entry point that runs
 * domain-property checks over variable, filter attribute and attribute nodes.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.Attributes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Collections;
using Artech.Packages.Patterns.UI.Parts;
using Artech.Architecture.UI.Framework.UserControls;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Attributes;
using Artech.Packages.Patterns.UI.Parts.Export;
using Artech.Udm.Framework.Attributes;
using System.Xml.Serialization;
using Artech.Common.Diagnostics;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Events;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
      

        /// <summary>
        /// For each report element, copies its paper type and orientation onto the sibling modes
        /// element and merges its reportAttribute entries into the sibling grid attributes list
        /// through a UseIn value. The report's parent must have modes and attributes children, and
        /// the report must carry paperType and orientation; otherwise the indexers return null and
        /// these lines throw.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.SelectNodes("//report"))
            {
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                // XmlAttributeCollection.Append replaces an attribute that has the same name, so a
                // modes element that already has paperType or orientation gets them overwritten
                // rather than duplicated.
                report.ParentNode["modes"].Attributes.Append(paperType);
                report.ParentNode["modes"].Attributes.Append(orientation);
                report.ParentNode["modes"].Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode["modes"].Attributes["orientation"].Value = report.Attributes["orientation"].Value;
                // Every grid attribute first gets WorkWithAndExport. The loop below then raises
                // matching entries to All and adds unmatched report columns as Report entries, so
                // a grid column that is not in the report keeps WorkWithAndExport.
                if (report.SelectNodes("reportAttribute").Count > 0)//sets UseIn to WorkWithAndExport in all Grid Attributes
                {
                    foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute UseIn = attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(UseIn);
                        attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                foreach(XmlElement reportAttribute in report.SelectNodes("reportAttribute")) 
                {
                    bool found = false;
                    foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))//this foreach converts all attributes in reportAttribute to UseIn All in Grid Attributes
                    {
                        // Only grid attributes that carry noSkip can be matched, and the others
                        // keep WorkWithAndExport. A report column whose only matches lack noSkip
                        // is added again as a new Report entry.
                        if (attribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }

                        // Both names go through namespace helpers, so they are compared in the
                        // same form. For example, a report column CustomerName that matches a
                        // noSkip grid attribute CustomerName sets that entry's UseIn to All.
                        if (GetNameWithNamespaceFunc(reportAttribute.Attributes["name"].Value) == AddNameSpaceTo(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        // For example, a report column Total with no matching grid attribute
                        // becomes a new attribute element with attribute Total, the column's
                        // description and UseIn Report, appended to the grid attributes list.
                        XmlElement element = report.OwnerDocument.CreateElement("attribute");//this if converts all reportAttributes that didn't appear on Grid Attributes to Grid Attributes with UseIn Report
                        report.ParentNode["attributes"].AppendChild(element);
                        XmlAttribute attributeAttribute = element.OwnerDocument.CreateAttribute("attribute");
                        attributeAttribute.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute descriptionAttribute = element.OwnerDocument.CreateAttribute("description");
                        descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute useInAttribute = element.OwnerDocument.CreateAttribute("UseIn");
                        useInAttribute.Value = "Report";
                        element.Attributes.Append(useInAttribute);
                        element.Attributes.Append(attributeAttribute);
                        element.Attributes.Append(descriptionAttribute);
                        ReplaceInstanceElement(element, "attribute", ObjClass.Attribute);

                    }
                }
            }
        }
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            AddNamespaceToNodesWithRefAttribute(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventOrSub in instanceFile.SelectNodes("//eventOrSub"))
            {
                // Subroutines get the type Sub and lose one pair of surrounding single quotes, so
                // 'Refresh' becomes Refresh. The continue keeps them out of the NewControl.Click
                // rename below.
                if (eventOrSub.Attributes["type"].Value == "Subroutine")//Changes type definition
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
                    {
                        eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
                    }
                    continue;
                }
                // Only the exact name NewControl.Click matches, and it is renamed to the quoted
                // name 'DoInsert'; other events keep their names and types.
                if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }
        //This function replaces requested things XmlInstance, converting it to attributes or variables that are inside the structure
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The steps run in this order on one document, and each sees the previous steps'
            // edits. ConvertReportAttributes runs after ConvertAttributesAndVariables,
            // ConvertOrderAttributes and ConvertFilters, and RemoveLinesInAllConditions runs last,
            // so it flattens condition values as the earlier steps left them.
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

        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                if (condition.Attributes["value"] == null)
                {
                    continue;
                }
                // Only CRLF pairs are replaced, so "A = 1\r\nand B = 2" becomes "A = 1 and B = 2"
                // while a lone \n stays. Conditions without a value attribute were skipped above.
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }

        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // Runs three separate passes. The //attribute path matches attribute elements at any
            // depth, including the entries of the grid attributes lists.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }
    }
}
