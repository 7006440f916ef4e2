/*
 * Rewrites a pattern instance XML document in place as a chain of conversion steps, with every
 * step reading and editing the same XmlDocument. GlobalReplacement runs the steps in a fixed
 * order, so each step sees the edits of the ones before it. The event step renames its elements
 * and then normalizes subroutine names. The condition step flattens line breaks. The report step
 * copies paper settings onto the sibling modes element and tags the sibling attributes with a
 * UseIn value. GlobalPreInstanceValidation checks domain properties on three node sets.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Struct;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            // Each report's data is written to nodes under its parent, so it expects sibling modes
            // and attributes elements next to every report.
            XmlNodeList reports = instanceFile.SelectNodes("//report");
            foreach (XmlElement element in reports)
            {
                var paperTypeAttribute = element.OwnerDocument.CreateAttribute("paperType");
                var orientationAttribute = element.OwnerDocument.CreateAttribute("orientation");
                var modeElement = element.ParentNode.SelectSingleNode("modes");
                // XmlAttributeCollection.Append replaces an existing attribute of the same name,
                // so running this again overwrites paperType and orientation rather than
                // duplicating them.
                modeElement.Attributes.Append(paperTypeAttribute);
                modeElement.Attributes.Append(orientationAttribute);
                modeElement.Attributes["paperType"].Value = element.Attributes["paperType"].Value;
                modeElement.Attributes["orientation"].Value = element.Attributes["orientation"].Value;

                // When a report lists columns, every sibling attribute first gets UseIn set to
                // WorkWithAndExport. The match loop below relies on this, because it sets UseIn
                // without creating it.
                if (element.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportedAttribute in element.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        var useInAttribute = reportedAttribute.OwnerDocument.CreateAttribute("UseIn");
                        reportedAttribute.Attributes.Append(useInAttribute);
                        reportedAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in element.SelectNodes("reportAttribute"))
                {
                    bool attributeFound = false;
                    foreach (XmlNode attribute in element.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Only attributes that carry a noSkip attribute can match a report column.
                        // All others keep WorkWithAndExport.
                        if (attribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // Both names are normalized before the comparison: the report name goes
                        // through GetAttributeName, and the attribute name has its prefix stripped
                        // for currentModel.
                        if (GetAttributeName(reportAttribute.Attributes["name"].Value) == InternalNamingManager.GetNameWithoutPrefix(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            attributeFound = true;
                        }
                    }

                    // A report column with no match becomes a new attribute with UseIn set to
                    // Report. For example, with columns A and B and only a noSkip A present, A
                    // becomes All, B is added as Report, and the rest stay WorkWithAndExport.
                    if (!attributeFound)
                    {
                        var newAttribute = element.OwnerDocument.CreateElement("attribute");
                        element.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);

                        var attribute = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        attribute.Value = reportAttribute.Attributes["name"].Value;
                        var description = newAttribute.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes["description"].Value;
                        var useIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";

                        newAttribute.Attributes.Append(useIn);
                        newAttribute.Attributes.Append(attribute);
                        newAttribute.Attributes.Append(description);

                        // The appended element is passed to CheckObject with the attribute object
                        // class.
                        CheckObject(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            ChangeSelectors(instanceFile.DocumentElement, "//event", "eventOrSub");

            // Only eventOrSub elements are selected, so the ChangeSelectors call on event elements
            // must run first.
            XmlNodeList events = instanceFile.DocumentElement.SelectNodes("//eventOrSub");
            foreach (XmlElement eventElement in events)
            {
                if (eventElement.Attributes["type"].Value == "Subroutine")
                {
                    eventElement.Attributes["type"].Value = "Sub";
                    string name = eventElement.Attributes["name"].Value;
                    // The length check keeps a lone quote from counting as both ends, which would
                    // make Substring get a length of -1. For example, 'Refresh' becomes Refresh.
                    if (name.Length >= 2 && name.StartsWith("'") && name.EndsWith("'"))
                    {
                        eventElement.Attributes["name"].Value = name.Substring(1, name.Length - 2);
                    }
                }
                else if (eventElement.Attributes["name"].Value == "NewControl.Click")
                {
                    // The new name keeps its quotes, unlike the stripped subroutine names above.
                    eventElement.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The event conversion runs first, so every later step sees eventOrSub elements with
            // their type and names already rewritten.
            ConvertEventsAndSubs(instanceFile);
            {
                ReplaceEmptyValueParametersWithEmptyString(instanceFile);
            }           
            RemoveLinesInAllConditions(instanceFile);
            ReplaceTrnNodeWithK2BTrnNode(instanceFile);

            ConvertLink(instanceFile);
            
            ChangeVariableDefinition(instanceFile);

            ConvertAttributesAndVariables(instanceFile);
            
            ReplaceUDPCondition(instanceFile);

            ConvertSelectionViewAndTabsParameters(instanceFile);

            ConverParameters(instanceFile);

            ConvertActions(instanceFile);

            ConvertComponentSection(instanceFile);

            ConvertStandardActionPrintAndExcelToModes(instanceFile);

            AddEntityManager(instanceFile);

            ConvertFilters(instanceFile);

            ConvertReportAttributes(instanceFile);

            ConvertOrderAttributes(instanceFile);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            XmlNodeList conditions = instanceFile.SelectNodes("//condition");
            foreach (XmlNode condition in conditions)
            {
                if (condition.Attributes["value"] != null)
                {
                    // Only CRLF pairs become a space, and a lone LF is left as is. For example,
                    // "A\r\nB" becomes "A B". Conditions without a value attribute are skipped.
                    condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
                }
            }
        }
    }
}
