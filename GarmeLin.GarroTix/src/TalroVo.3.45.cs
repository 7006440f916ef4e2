/*
 * Rewrites a pattern instance XML document in place during an import. GlobalReplacement runs a
 * fixed series of conversion steps on one XmlDocument, and each step sees the changes made by the
 * steps before it. ConvertReportAttributes moves report settings and report attributes onto the
 * nodes next to each report. ConvertEventsAndSubs renames and normalizes events, and
 * RemoveLinesInAllConditions runs last to flatten condition text. GlobalPreInstanceValidation is a
 * separate entry point that checks domain properties. Helpers such as GetAttributeKey and
 * ReferencesOverloads, and the currentModel field, are inherited from PatternImportHelper.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Clients;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Validation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.GX;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                // The report's paperType and orientation are copied onto its sibling modes
                // element. The attributes are created empty, appended, and then given the values
                // read from the report.
                var paperType = report.OwnerDocument.CreateAttribute("paperType");
                var orientation = report.OwnerDocument.CreateAttribute("orientation");
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
                // Every existing attribute is tagged WorkWithAndExport before any matching is
                // done. This guarantees that UseIn exists when a match later sets it to All.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        var newAttr = attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(newAttr);
                        attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    var coincidence = false;
                    // Attributes without a noSkip attribute are never matched. Every match is set
                    // to All, not just the first one.
                    foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (attribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // The report attribute's key is compared with the attribute's own value
                        // joined to currentModel.
                        if (GetAttributeKey(reportAttribute.Attributes["name"].Value) == attribute.Attributes["attribute"].Value + currentModel)
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            coincidence = true;
                        }
                    }
                    if (!coincidence)
                    {
                        // When no existing attribute matches, a new attribute element marked UseIn
                        // Report is added, carrying the report attribute's name and description.
                        // ReferencesOverloads is then called on its attribute value.
                        var newAttribute = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
                        var name = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        name.Value = reportAttribute.Attributes["name"].Value;
                        var description = newAttribute.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes["description"].Value;
                        var useIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";
                        // The append order sets the attribute order in the output: UseIn, then
                        // attribute, then description.
                        newAttribute.Attributes.Append(useIn);
                        newAttribute.Attributes.Append(name);
                        newAttribute.Attributes.Append(description);
                        ReferencesOverloads(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // The elements must be renamed before the loop, because the loop selects eventOrSub
            // nodes.
            RenameElements(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["type"].Value == "Subroutine")
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    // Subroutine names lose their surrounding quotes, so 'Refresh' becomes
                    // Refresh. A name with a quote at only one end is left unchanged.
                    if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
                    {
                        eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
                    }
                }
                else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
                {
                    // The NewControl.Click event becomes the quoted name 'DoInsert'. This branch
                    // is checked only for elements whose type is not Subroutine.
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // The same domain check is applied to variables, filter attributes and every attribute
            // element anywhere in the document.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The order matters because later steps select nodes that earlier steps create or
            // rename. For example, ConvertEventsAndSubs depends on its own rename, and
            // RemoveLinesInAllConditions runs last so that it also covers conditions added
            // earlier.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are skipped.
                if (condition.Attributes["value"] != null)
                {
                    // Only CRLF pairs are replaced, so "A = 1\r\nand B = 2" becomes "A = 1 and B =
                    // 2", while a lone \n is kept.
                    condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
                }
            }
        }
    }
}
