/*
 * Rewrites an XML pattern instance in place before import. GlobalPreInstanceValidation checks the
 * domain property on variable, filter-attribute and attribute nodes, and GlobalReplacement runs a
 * fixed sequence of conversions over the same XmlDocument. Every step edits that shared document,
 * so each one sees the document as the steps before it left it. The conversions shown here move
 * report paper settings and report attributes into the enclosing level, rename event nodes to
 * eventOrSub and tidy subroutine names, and turn line breaks in condition values into spaces.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Model;
using LanviRa.Utils;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Filters;
using System.Xml.XPath;
using Artech.Architecture.Common.Helpers.Api;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        #region Global Replacements

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // The XPath expressions start with //, so each call searches the whole document, not
            // just the direct children of the root.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The calls run in this order, and each one changes the shared document that the next
            // one reads.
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
            // Because this runs last, it also covers condition values that the earlier steps leave
            // in the document.
            RemoveLinesInAllConditions(instanceFile);
        }

        /// <summary>
        /// Moves the paper type and orientation of each report to its modes and adds the report attributes to the attribute list.
        /// </summary>
        /// <param name="instanceFile"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement reportNode in instanceFile.DocumentElement.SelectNodes(@"//report"))
            {
                // The report's parent is treated as the level, so it must have a modes child, and
                // the report must carry paperType and orientation; otherwise SelectSingleNode or
                // the attribute lookup returns null and the following lines throw.
                XmlNode levelNode = reportNode.ParentNode;
                XmlAttribute paperType = (XmlAttribute)reportNode.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = (XmlAttribute)reportNode.OwnerDocument.CreateAttribute("orientation");
                // XmlAttributeCollection.Append replaces any existing attribute with the same
                // name, so values already on modes are overwritten rather than duplicated.
                levelNode.SelectSingleNode(@"modes").Attributes.Append(paperType);
                levelNode.SelectSingleNode(@"modes").Attributes.Append(orientation);
                levelNode.SelectSingleNode(@"modes").Attributes["paperType"].Value = reportNode.Attributes["paperType"].Value;
                levelNode.SelectSingleNode(@"modes").Attributes["orientation"].Value = reportNode.Attributes["orientation"].Value;

                // When the report lists any attribute, every attribute already on the level is
                // first marked WorkWithAndExport. For example, with level attributes A and B and
                // report attributes B and C, A stays WorkWithAndExport, B becomes All if it has
                // noSkip, and C is appended with UseIn Report.
                if (reportNode.SelectNodes(@"reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportAttribute in levelNode.SelectNodes(@"attributes/attribute"))
                    {
                        XmlAttribute useIn = (XmlAttribute)reportAttribute.OwnerDocument.CreateAttribute("UseIn");
                        reportAttribute.Attributes.Append(useIn);
                        reportAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in reportNode.SelectNodes(@"reportAttribute"))
                {
                    bool found = false;
                    foreach (XmlNode currAttribute in levelNode.SelectNodes(@"attributes/attribute"))
                    {
                        // Only level attributes that carry noSkip can match. If a report attribute
                        // matches only attributes without noSkip, it is appended as a new Report
                        // attribute.
                        if (currAttribute.Attributes["noSkip"] == null)
                            continue;
                        // The report name is passed through GetKeyInRefCase and compared with the
                        // attribute's name as resolved against currentModel.
                        if (!NamesAreEquals(this.GetKeyInRefCase(reportAttribute.Attributes["name"].Value), GetAttributeNameInModel(currAttribute.Attributes["attribute"].Value, currentModel)))
                            continue;
                        // The loop does not stop at the first match, so every matching attribute
                        // is set to All.
                        currAttribute.Attributes["UseIn"].Value = @"All";
                        found = true;
                    }

                    if (!found)
                    {
                        // The new element goes at the end of the level's attributes list, with
                        // UseIn, attribute and description appended in that order.
                        XmlElement newAttribute = (XmlElement)reportNode.OwnerDocument.CreateElement("attribute");
                        levelNode.SelectSingleNode(@"attributes").AppendChild(newAttribute);
                        XmlAttribute attributeAttr = (XmlAttribute)newAttribute.OwnerDocument.CreateAttribute("attribute");
                        attributeAttr.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute descriptionAttr = (XmlAttribute)newAttribute.OwnerDocument.CreateAttribute("description");
                        descriptionAttr.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute UseInAttr = (XmlAttribute)newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        UseInAttr.Value = "Report";
                        newAttribute.Attributes.Append(UseInAttr);
                        newAttribute.Attributes.Append(attributeAttr);
                        newAttribute.Attributes.Append(descriptionAttr);
                        UpdateAttributeNode(newAttribute, "attribute", Genexus.Common.ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Renames event nodes to eventOrSub and adjusts the names and types of subroutines and the insert event.
        /// </summary>
        /// <param name="instanceFile"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            ReplaceNode(instanceFile.DocumentElement, @"//event", "eventOrSub");

            // This loop covers both the nodes renamed just above and any eventOrSub nodes that
            // were already present.
            foreach (XmlElement eventorSubNode in instanceFile.DocumentElement.SelectNodes(@"//eventOrSub"))
            {
                if (NamesAreEquals(eventorSubNode.Attributes["type"].Value, @"Subroutine"))
                {
                    eventorSubNode.Attributes["type"].Value = @"Sub";
                    // A quoted subroutine name loses its outer quotes. For example, 'LoadGrid' (10
                    // characters) becomes Substring(1, 8), which is LoadGrid.
                    if (eventorSubNode.Attributes["name"].Value.EndsWith("'") && eventorSubNode.Attributes["name"].Value.StartsWith("'"))
                        eventorSubNode.Attributes["name"].Value = eventorSubNode.Attributes["name"].Value.Substring(1, (eventorSubNode.Attributes["name"].Value.Length - 2));
                }
                else if (NamesAreEquals(eventorSubNode.Attributes["name"].Value, @"NewControl.Click"))
                {
                    // Only the name is changed here, and it keeps the quotes. The type attribute
                    // of this event stays as it was.
                    eventorSubNode.Attributes["name"].Value = @"'DoInsert'";
                }
            }
        }

        #region Filtros

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode conditionNode in instanceFile.SelectNodes(@"//condition"))
            {
                if (conditionNode.Attributes["value"] == null)
                    continue;
                // Only CRLF pairs are replaced, each with one space, so "A = 1\r\nand B = 2"
                // becomes "A = 1 and B = 2". A lone \n or \r is left as it is.
                conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }

        #endregion Filtros

        #endregion

    }
}
