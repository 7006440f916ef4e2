/*
 * Rewrites an imported pattern instance XML document in place. GlobalReplacement runs a fixed
 * chain of conversions over the whole document, and three of them are defined here: report
 * attributes, events and subroutines, and line breaks in conditions. GlobalPreInstanceValidation
 * checks domain properties on variables, filter attributes and attributes. Each conversion selects
 * nodes by XPath and edits attributes or renames elements, so each step sees the edits made by the
 * steps before it.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Architecture.Common.Services;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using GarmeLin.SELDAZO.Common;
using System.Windows.Forms;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Editors;
using Jalnora.Elderen.Common.Procedure;
using Jalnora.Architecture.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;

namespace GarmeLin.GarroTix
{
    #region General
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            // For each report element, its paperType and orientation are copied onto the sibling
            // modes element, and its reportAttribute children are merged into the sibling
            // attributes list. The parent must have modes and attributes children, and the report
            // must carry paperType and orientation, because none of these lookups is checked for
            // null.
            foreach (XmlElement node in instanceFile.SelectNodes("//report"))
            {
                XmlAttribute paperTypeAtt = node.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientationAtt = node.OwnerDocument.CreateAttribute("orientation");

                // add paperType and orientation attributes to the level modes
                node.ParentNode.SelectSingleNode("modes").Attributes.Append(paperTypeAtt);
                node.ParentNode.SelectSingleNode("modes").Attributes.Append(orientationAtt);

                // The values are set only after the attributes have been appended, so the indexer
                // lookups on modes find them.
                node.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = node.Attributes["paperType"].Value;
                node.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = node.Attributes["orientation"].Value;

                // Existing attributes get UseIn only when the report has at least one
                // reportAttribute. That is also the only case in which the loop below runs, so the
                // UseIn read there is always present.
                if (node.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode nodeAtt in node.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInAtt = nodeAtt.OwnerDocument.CreateAttribute("UseIn");
                        nodeAtt.Attributes.Append(useInAtt);
                        nodeAtt.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportNode in node.SelectNodes("reportAttribute"))
                {
                    bool attFound = false;
                    foreach (XmlNode attNode in node.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // A match needs the noSkip attribute and equal names after GetAppliedName
                        // on the report side and GetAttributeFullName with currentModel on the
                        // attribute side. The loop does not stop at the first match, so every
                        // matching attribute is marked All.
                        if (attNode.Attributes["noSkip"] != null && this.GetAppliedName(reportNode.Attributes["name"].Value) == GetAttributeFullName(attNode.Attributes["attribute"].Value, currentModel))
                        {
                            attNode.Attributes["UseIn"].Value = "All";
                            attFound = true;
                        }
                    }
                    // When nothing matches, a new attribute element is appended with UseIn set to
                    // Report and the report entry's name and description, then passed to
                    // GetAppliedObject as an Attribute. The new element has no noSkip attribute,
                    // so later reportAttribute entries never match it.
                    if (!attFound)
                    {
                        //reportAttribute not found in node attributes, so add it
                        XmlElement item = (XmlElement)node.OwnerDocument.CreateElement("attribute");
                        node.ParentNode.SelectSingleNode("attributes").AppendChild(item);

                        XmlAttribute att = (XmlAttribute)item.OwnerDocument.CreateAttribute("attribute");
                        att.Value = reportNode.Attributes["name"].Value;
                        XmlAttribute desc = (XmlAttribute)item.OwnerDocument.CreateAttribute("description");
                        desc.Value = reportNode.Attributes["description"].Value;
                        XmlAttribute useIn = (XmlAttribute)item.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";

                        item.Attributes.Append(useIn);
                        item.Attributes.Append(att);
                        item.Attributes.Append(desc);

                        this.GetAppliedObject(item, "attribute", ObjClass.Attribute);
                    }

                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(System.Xml.XmlDocument instanceFile)
        {
            // The rename must come first because the loop below selects only eventOrSub elements.
            this.RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement node in instanceFile.SelectNodes("//eventOrSub"))
            {
                // Subroutine becomes Sub, and a name wrapped in single quotes loses them: 'Calc'
                // has length 6, and Substring(1, 4) gives Calc. Any other entry named
                // NewControl.Click is renamed to 'DoInsert', keeping the quotes.
                if (node.Attributes["type"].Value == "Subroutine")
                {
                    node.Attributes["type"].Value = "Sub";
                    if (node.Attributes["name"].Value.StartsWith("'") && node.Attributes["name"].Value.EndsWith("'")) node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1, node.Attributes["name"].Value.Length - 2);
                }
                else if (node.Attributes["name"].Value == "NewControl.Click") node.Attributes["name"].Value = "'DoInsert'";
            }
        }
        /// <summary>
        /// Three independent domain property checks, each over every node matching its XPath from
        /// the document root.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(System.Xml.XmlDocument instanceFile)
        {

            { this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable"); }

            { this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute"); }

            { this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute"); }

        }
        /// <summary>
        /// The steps run in this order against the same document. Running
        /// RemoveLinesInAllConditions last means it flattens every condition left after the earlier
        /// edits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalReplacement(System.Xml.XmlDocument instanceFile)
        {
            { this.ReplaceTrnNodeWithSELDAZOTrnNode(instanceFile); }

            { this.ReplaceEmptyValueParametersWithEmptyString(instanceFile); }

            { this.ChangeVariableDefinition(instanceFile); }

            { this.ConvertStandardActionPrintAndExcelToModes(instanceFile); }

            { this.ConvertLink(instanceFile); }

            { this.ConvertSelectionViewAndTabsParameters(instanceFile); }

            { this.ConvertAttributesAndVariables(instanceFile); }

            { this.ConvertOrderAttributes(instanceFile); }

            { this.ConvertFilters(instanceFile); }

            { this.ConvertActions(instanceFile); }

            { this.ConvertComponentSection(instanceFile); }

            { this.ConvertReportAttributes(instanceFile); }

            { this.ConvertEventsAndSubs(instanceFile); }

            { this.ReplaceUDPCondition(instanceFile); }

            { this.AddEntityManager(instanceFile); }

            { this.ConverParameters(instanceFile); }

            { this.RemoveLinesInAllConditions(instanceFile); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(System.Xml.XmlDocument instanceFile)
        {
            // Only the CRLF pair is replaced, so a lone \n or \r stays. For example, "A = 1\r\nand
            // B = 2" becomes "A = 1 and B = 2". Conditions without a value attribute are skipped.
            foreach (XmlNode node in instanceFile.SelectNodes("//condition"))
            {
                if (node.Attributes["value"] != null)
                    node.Attributes["value"].Value = node.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
    #endregion
}
