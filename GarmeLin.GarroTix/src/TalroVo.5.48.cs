/*
 * Converts a pattern instance XML document in place from an older layout to a newer one.
 * GlobalReplacement is the entry point: it runs a fixed chain of conversion steps on the same
 * document, so each step sees the changes made by the steps before it. Report settings are moved
 * onto the report's sibling modes node, and report attributes are merged into the sibling
 * attribute list. Event nodes are renamed and subroutine names normalized, and condition values
 * are flattened to one line. GlobalPreInstanceValidation separately runs domain-property
 * validation over three XPath selections.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ConvertReportAttributes(System.Xml.XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                // The report's parent is expected to hold both a modes child and an attributes
                // child, and every lookup below goes through it.
                XmlNode level = report.ParentNode;

                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");

                // paperType and orientation are copied from the report onto modes, so the page
                // settings end up on the parent level instead of the report.
                level.SelectSingleNode("modes").Attributes.Append(paperType);
                level.SelectSingleNode("modes").Attributes.Append(orientation);
                level.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                level.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

                // When the report lists any report attributes, every existing level attribute
                // first defaults to UseIn WorkWithAndExport. The matching loop below can then
                // raise a match to All. If there are no report attributes, UseIn is left
                // untouched.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attribute in level.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(useIn);
                        attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool found = false;

                    // Matching does not stop at the first hit, so every level attribute that
                    // matches the same report attribute is set to All.
                    foreach (XmlNode attribute in level.SelectNodes("attributes/attribute"))
                    {
                        // Only level attributes that carry a noSkip attribute are considered for
                        // matching.
                        if (attribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // The two names are compared after GetReferenceName and GetAttributeName
                        // are applied, the latter using currentModel, rather than by comparing the
                        // raw attribute values.
                        if (GetReferenceName(reportAttribute.Attributes["name"].Value) != GetAttributeName(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            continue;
                        }

                        attribute.Attributes["UseIn"].Value = "All";
                        found = true;
                    }

                    // A report attribute with no match becomes a new attribute limited to UseIn
                    // Report. For example, a report-only column gets its own entry, while a column
                    // already listed becomes All.
                    if (!found)
                    {
                        XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
                        level.SelectSingleNode("attributes").AppendChild(newAttribute);

                        XmlAttribute nameAttribute = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        nameAttribute.Value = reportAttribute.Attributes["name"].Value;

                        XmlAttribute descriptionAttribute = newAttribute.OwnerDocument.CreateAttribute("description");
                        descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;

                        XmlAttribute useInAttribute = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        useInAttribute.Value = "Report";

                        newAttribute.Attributes.Append(useInAttribute);
                        newAttribute.Attributes.Append(nameAttribute);
                        newAttribute.Attributes.Append(descriptionAttribute);
                        // The new element is passed to ImportReference as an attribute reference,
                        // after its name, description and UseIn have been filled in.
                        ImportReference(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ConvertEventsAndSubs(System.Xml.XmlDocument instanceFile)
        {
            // The loop selects by the new name, so it covers renamed event nodes and any
            // eventOrSub nodes that already existed.
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventNode in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (eventNode.Attributes["type"].Value == "Subroutine")
                {
                    eventNode.Attributes["type"].Value = "Sub";

                    string name = eventNode.Attributes["name"].Value;
                    // Strips the surrounding quotes from subroutine names, e.g. 'Refresh' becomes
                    // Refresh.
                    if (name.EndsWith("'") && name.StartsWith("'"))
                    {
                        eventNode.Attributes["name"].Value = name.Substring(1, name.Length - 2);
                    }
                }
                else if (eventNode.Attributes["name"].Value == "NewControl.Click")
                {
                    // Non-subroutine handlers for NewControl.Click are renamed to the quoted
                    // 'DoInsert'.
                    eventNode.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void GlobalPreInstanceValidation(System.Xml.XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");

            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");

            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void GlobalReplacement(System.Xml.XmlDocument instanceFile)
        {
            // Each step mutates the shared document, so the order determines what later steps
            // find.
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

            // Runs last, so it covers condition values as left by every earlier step.
            RemoveLinesInAllConditions(instanceFile);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void RemoveLinesInAllConditions(System.Xml.XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are skipped.
                if (condition.Attributes["value"] == null)
                {
                    continue;
                }

                // Only CRLF pairs are replaced, e.g. "A\r\nB" becomes "A B". A lone "\n" is kept.
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
