/*
 * Rewrites a pattern instance XML document in place, renaming, moving and adding elements and
 * attributes. GlobalReplacement is the entry point: it runs the conversion steps in a fixed order
 * on one shared XmlDocument, so each step sees the edits made by the steps before it. The shown
 * steps rename component sections and their parameters, copy report paper settings and report
 * attributes onto the sibling modes and attributes elements, turn events into eventOrSub nodes,
 * and flatten line breaks in condition values. Path helpers inherited from PatternImportHelper do
 * most node edits, and currentModel is read when comparing attribute names.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no fields of its own; every method works only on the document passed in plus inherited
    /// helpers and currentModel.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            // These three calls still select the old parameter and parameters names, so they must
            // run before the node renames on the next two lines.
            RenameAttributesValuesFromPath(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttributeFromPath(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameNodeFromPath(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameNodeFromPath(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            AddAttributeFromPath(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttributeFromPath(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            // Runs before the type-based renames at the end of this method, so it reaches every
            // componentSection regardless of its later name.
            AddAttributeFromPath(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

            // Both loops pass the literal name componentSection, so they must also come before the
            // renames below.
            foreach (XmlElement webComponentProperty in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(webComponentProperty, "componentSection");
            }

            foreach (XmlElement formNode in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(formNode, "componentSection");
            }

            // Only componentSection nodes under formSection with a matching type are renamed;
            // others keep their name.
            RenameNodeFromPath(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameNodeFromPath(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// For each report, copies its paperType and orientation onto the sibling modes element,
        /// then merges reportAttribute children into the sibling attributes list. Every report must
        /// have both attributes and a modes sibling, or the lookups throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement reportNode in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = reportNode.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = reportNode.OwnerDocument.CreateAttribute("orientation");
                reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                reportNode.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportNode.Attributes["paperType"].Value;
                reportNode.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportNode.Attributes["orientation"].Value;
                // When any reportAttribute exists, every existing attribute first gets UseIn, so
                // the assignment inside the next loop always finds one.
                if (reportNode.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attribute in reportNode.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(useIn);
                        attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                // Each reportAttribute either upgrades matching entries to All or, with no match,
                // adds a new attribute marked Report.
                foreach (XmlElement repAttribute in reportNode.SelectNodes("reportAttribute"))
                {
                    bool contained = false;
                    foreach (XmlNode attribute in reportNode.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Only entries carrying noSkip are compared; the rest can never become
                        // All.
                        if (attribute.Attributes["noSkip"] == null)
                            continue;
                        // Compares the report name against the qualified name resolved with
                        // currentModel; every matching entry is updated, not just the first.
                        if (!GetAttributeName(repAttribute.Attributes["name"].Value).Equals(GetQualifiedAttributeName(attribute.Attributes["attribute"].Value, currentModel)))
                            continue;
                        attribute.Attributes["UseIn"].Value = "All";
                        contained = true;
                    }
                    if (!contained)
                    {
                        XmlElement newAttribute = reportNode.OwnerDocument.CreateElement("attribute");
                        reportNode.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
                        XmlAttribute natt = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        natt.Value = repAttribute.Attributes["name"].Value;
                        XmlAttribute ndesc = newAttribute.OwnerDocument.CreateAttribute("description");
                        ndesc.Value = repAttribute.Attributes["description"].Value;
                        XmlAttribute nuse = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        nuse.Value = "Report";
                        newAttribute.Attributes.Append(nuse);
                        newAttribute.Attributes.Append(natt);
                        newAttribute.Attributes.Append(ndesc);
                        // Because the new element lacks noSkip, a later reportAttribute with the
                        // same name does not match it and appends another entry.
                        AddAttributeFromPath(newAttribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// After renaming every event to eventOrSub, Subroutine entries become Sub and lose one
        /// pair of surrounding quotes, for example 'Refresh' becomes Refresh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            RenameNodeFromPath(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement element in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                if (element.Attributes["type"].Value.Equals("Subroutine"))
                {
                    element.Attributes["type"].Value = "Sub";
                    if (element.Attributes["name"].Value.StartsWith("'") && element.Attributes["name"].Value.EndsWith("'"))
                        element.Attributes["name"].Value = element.Attributes["name"].Value.Substring(1, element.Attributes["name"].Value.Length - 2);
                    // Skips the NewControl.Click check, so only non-subroutine entries can be
                    // renamed to 'DoInsert'.
                    continue;
                }
                if (element.Attributes["name"].Value.Equals("NewControl.Click"))
                {
                    element.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Checks the domain property at three paths: variables, filter attributes, and any
        /// attribute element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// The steps mutate one document in sequence; moving a step can change which names and
        /// paths later steps still find.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
            RemoveLinesInAllConditions(instanceFile);
        }

        /// <summary>
        /// Replaces only CRLF pairs with a space, so "a\r\nb" becomes "a b" while a bare "\n"
        /// stays; conditions without a value attribute are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode cond in instanceFile.SelectNodes("//condition"))
            {
                if (cond.Attributes["value"] == null) 
                    continue;
                cond.Attributes["value"].Value = cond.Attributes["value"].Value
                    .Replace("\r\n", " ");
            }
        }
    }
}
