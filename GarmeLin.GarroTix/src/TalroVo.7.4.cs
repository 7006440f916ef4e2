/*
 * Rewrites a pattern instance XML document in place by running a fixed sequence of conversions
 * over its nodes and attributes, and checks domain properties before an instance is processed.
 * GlobalReplacement passes the same XmlDocument through each step in turn, so every step sees the
 * output of the steps before it. The udp-condition rewrite runs after events, actions and filters
 * are converted, and stripping line breaks from condition values comes last.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        #region Global Replace Methods

        /// <summary>
        /// Global replacements applied to all instances.
        /// </summary>
        /// <param name="instanceFile">XML reprensenting the pattern instance pattern.</param>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // Convert TRN
            ReplaceTrnNodeWithK2BTrnNode(instanceFile);
            // Parameters
            ReplaceEmptyValueParametersWithEmptyString(instanceFile);
            ChangeVariableDefinition(instanceFile);
            // Standard actions
            ConvertStandardActionPrintAndExcelToModes(instanceFile);
            //Link
            ConvertLink(instanceFile);
            ConvertSelectionViewAndTabsParameters(instanceFile);
            ConvertAttributesAndVariables(instanceFile);
            //Order Attributes
            ConvertOrderAttributes(instanceFile);
            //FiltersConvertion
            ConvertFilters(instanceFile);
            ConvertActions(instanceFile);
            //ComponentSection
            ConvertComponentSection(instanceFile);
            //Report Atts
            ConvertReportAttributes(instanceFile);
            // Events and Subs
            ConvertEventsAndSubs(instanceFile);
            // Conditions using udp are converted to explicit comparisons
            ReplaceUDPCondition(instanceFile);
            // Entity Manager
            AddEntityManager(instanceFile);
            //Parameters
            ConverParameters(instanceFile);
            // Conditions
            RemoveLinesInAllConditions(instanceFile);
        }
        #endregion

        /// <summary>
        /// Renames event nodes to eventOrSub.
        /// Subroutine -> Sub, removing the quotes around its name.
        /// NewControl.Click -> 'DoInsert'
        /// </summary>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // Renaming comes first so that the descendant XPath below matches every converted
            // event anywhere in the document.
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement xmlElem in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                // The attribute indexer returns null when an attribute is absent, so every event
                // needs both "type" and "name" attributes or this throws NullReferenceException.
                if (xmlElem.Attributes["type"].Value == "Subroutine")
                {
                    xmlElem.Attributes["type"].Value = "Sub";
                    string name = xmlElem.Attributes["name"].Value;
                    // Only names quoted at both ends are stripped: "'MySub'" becomes "MySub",
                    // while "MySub" is left unchanged.
                    if (name.StartsWith("'") && name.EndsWith("'"))
                    {
                        xmlElem.Attributes["name"].Value = name.Substring(1, name.Length - 2);
                    }
                    // Skipping ahead keeps subroutines out of the NewControl.Click check below.
                    continue;
                }
                if (xmlElem.Attributes["name"].Value == "NewControl.Click")
                {
                    // Unlike subroutine names, this new name keeps its surrounding quotes.
                    xmlElem.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Replaces line breaks in condition values with spaces.
        /// </summary>
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                if (condition.Attributes["value"] != null)
                {
                    // Only "\r\n" pairs are replaced, so "A\r\nB" becomes "A B", while a lone "\n"
                    // or "\r" stays as it is. Conditions without a value attribute are skipped.
                    condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
                }
            }
        }

        /// <summary>
        /// Conditions written as a udp call are compared with K2BBoolean.True.
        /// </summary>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                AppendTrueToUdpCondition(tab, "condition");
            }
            foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("//action"))
            {
                AppendTrueToUdpCondition(action, "condition");
            }
            foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                AppendTrueToUdpCondition(action, "condition");
            }
            foreach (XmlNode modes in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                // A modes node may lack some of these attributes. The helper then throws on the
                // null attribute, and the empty catch skips just that attribute. The tab and
                // action loops above have no catch, so a missing "condition" attribute there ends
                // the whole replacement with an exception.
                foreach (string attributeName in new[] { "InsertCondition", "UpdateCondition", "DeleteCondition", "DisplayCondition", "ReportCondition" })
                {
                    try
                    {
                        AppendTrueToUdpCondition(modes, attributeName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void AppendTrueToUdpCondition(XmlNode node, string attributeName)
        {
            // The trimmed copy is used only for matching; the appended text goes onto the
            // original, untrimmed value.
            string condition = node.Attributes[attributeName].Value.Trim();
            // "Customer.udp(&Id)" matches the first pattern: it starts with a letter, has no
            // whitespace before ".udp(" and ends with ")". It becomes "Customer.udp(&Id) =
            // K2BBoolean.True". "udp(&Id)" matches the second pattern. "&X.udp(1)" matches
            // neither, because it starts with "&".
            if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
            {
                node.Attributes[attributeName].Value = node.Attributes[attributeName].Value + " = K2BBoolean.True";
            }
        }

        #region Pre Instance Validation
        /// <summary>
        /// Global validations applied to all instances.
        /// </summary>
        /// <param name="instanceFile">XML reprensenting the pattern instance pattern.</param>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            XmlElement instance = instanceFile.DocumentElement;
            // Variables, filter attributes and attributes are each checked by a separate
            // descendant XPath search from the root element.
            ValidateDomainProperty(instance, "//variables/variable");
            ValidateDomainProperty(instance, "//filterAttribute");
            ValidateDomainProperty(instance, "//attribute");
        }
        #endregion

    }

}
