/*
 * Rewrites a pattern instance XML document in place so it can be imported, by renaming and
 * requoting event and subroutine entries, validating domain properties, and chaining many
 * conversion steps. The only shared state is the XmlDocument passed to each method: every step
 * mutates it, and later steps see the earlier changes. GlobalReplacement fixes the order of those
 * steps. ReplaceUDPCondition appends an explicit comparison with K2BBoolean.True to conditions
 * that consist of a single udp call. RemoveLinesInAllConditions then flattens condition values
 * onto one line.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using GarmeLin.K2B;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.Nodes;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.ResourceAccessor;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Patterns;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Artech.Packages.Genexus.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics.Clients;
using Artech.Packages.Patterns.Customizations;

using Artech.Packages.Genexus;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Services;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Architecture.Common.Categories;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds the instance-import hooks, each taking the whole pattern instance document and editing
    /// it in place.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Convert Events and Subs names, from 'EventName' -> EventName
        /// </summary>
        /// <param name="instanceFile">Pattern instance XML</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // The loop below queries only eventOrSub elements, so this call must run before the
            // query.
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eventOrSub in instanceFile.SelectNodes("//eventOrSub"))
            {
                // Each eventOrSub element is expected to carry both type and name attributes; the
                // code has no null check on these indexers.
                if (eventOrSub.Attributes["type"].InnerText == "Subroutine")
                {
                    eventOrSub.Attributes["type"].InnerXml = "Sub";
                    // Only a name wrapped in single quotes on both ends is unquoted. For example,
                    // 'Load' becomes Load, while Load or 'Load is left unchanged.
                    if (eventOrSub.Attributes["name"].InnerText.StartsWith("'") && eventOrSub.Attributes["name"].InnerText.EndsWith("'"))
                    {
                        eventOrSub.Attributes["name"].InnerXml = eventOrSub.Attributes["name"].InnerText.Substring(1, eventOrSub.Attributes["name"].InnerText.Length - 2);
                    }
                }
                else if (eventOrSub.Attributes["name"].InnerText == "NewControl.Click")
                {
                    // This branch is reached only by non-Subroutine entries. Unlike subroutine
                    // names, the replacement keeps its quotes, so the event NewControl.Click
                    // becomes the sub-style call 'DoInsert'.
                    eventOrSub.Attributes["name"].InnerXml = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Validate components' domains
        /// </summary>
        /// <param name="instanceFile">Pattern instance XML</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // The three XPath queries select variable elements under any variables element, plus
            // every filterAttribute and attribute element anywhere in the document.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// Apply replacements across the instance as needed
        /// </summary>
        /// <param name="instanceFile">Pattern instance XML</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The steps run in this exact order on the same document, so each one works on the
            // output of the ones before it.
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
            // Events and subs are renamed after the action and component conversions and before
            // the UDP condition rewrite.
            ConvertEventsAndSubs(instanceFile);
            ReplaceUDPCondition(instanceFile);
            AddEntityManager(instanceFile);
            ConverParameters(instanceFile);
            // Runs last, so condition values produced or changed by any earlier step are also
            // flattened.
            RemoveLinesInAllConditions(instanceFile);
        }

        /// <summary>
        /// Remove all the lines in all the conditions of the instance
        /// </summary>
        /// <param name="instanceFile">Pattern instance XML</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("//condition"))
            {
                // Condition elements without a value attribute are skipped.
                if (node.Attributes["value"] != null)
                {
                    // Only CRLF pairs are replaced, and a lone \n or \r is kept. For example, "A =
                    // 1\r\nand B = 2" becomes "A = 1 and B = 2".
                    node.Attributes["value"].InnerText = node.Attributes["value"].InnerText.Replace("\r\n", " ");
                }
            }
        }

        /// <summary>
        /// Compare conditions that are a UDP call with K2BBoolean.True
        /// </summary>
        /// <param name="instanceFile">Pattern instance XML</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // One variable is reused by all four passes; each pass overwrites it before testing.
            string condition = "";
            //Take condition in tabs
            foreach (XmlNode modeCondition in instanceFile.SelectNodes("//tab"))
            {
                // The value is trimmed only for the regex test, while the append below uses the
                // untrimmed text. Every tab element must have a condition attribute, because this
                // pass has no try block.
                condition = modeCondition.Attributes["condition"].InnerText.Trim();
                // The first pattern matches a letter, a run of non-space characters, then ".udp("
                // and a final ")", as in "Customer.udp(&Id)". That value becomes
                // "Customer.udp(&Id) = K2BBoolean.True". The second pattern matches a condition
                // starting with "udp(". Matching is case-sensitive, so UDP( does not match. An
                // already converted value ends in "True", not ")", so running the pass twice
                // appends nothing more.
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    modeCondition.Attributes["condition"].InnerText = modeCondition.Attributes["condition"].InnerText + " = K2BBoolean.True";
                }
            }

            //Take condition in action node
            foreach (XmlNode modeCondition in instanceFile.SelectNodes("//action"))
            {
                // Same test and append for action elements, which likewise must all carry a
                // condition attribute.
                condition = modeCondition.Attributes["condition"].InnerText.Trim();
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    modeCondition.Attributes["condition"].InnerText = modeCondition.Attributes["condition"].InnerText + " = K2BBoolean.True";
                }
            }

            //Take condition in actionInComboCondition node
            condition = "";
            // Same rewrite for actionInCombo elements.
            foreach (XmlNode modeCondition in instanceFile.SelectNodes("//actionInCombo"))
            {
                condition = modeCondition.Attributes["condition"].InnerText.Trim();
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    modeCondition.Attributes["condition"].InnerText = modeCondition.Attributes["condition"].InnerText + " = K2BBoolean.True";
                }
            }

            //Take condition in the modes
            condition = "";
            // A modes element holds five separate condition attributes, each checked on its own.
            foreach (XmlNode modeCondition in instanceFile.SelectNodes("//modes"))
            {
                // Each attribute gets its own try block. If an attribute is absent, the indexer
                // returns null and the access throws, which skips only that attribute while the
                // remaining ones are still processed.
                try
                {
                    condition = modeCondition.Attributes["InsertCondition"].InnerText.Trim();
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        modeCondition.Attributes["InsertCondition"].InnerText = modeCondition.Attributes["InsertCondition"].InnerText + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                // UpdateCondition is handled independently of InsertCondition, as described above.
                try
                {
                    condition = modeCondition.Attributes["UpdateCondition"].InnerText.Trim();
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        modeCondition.Attributes["UpdateCondition"].InnerText = modeCondition.Attributes["UpdateCondition"].InnerText + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    condition = modeCondition.Attributes["DeleteCondition"].InnerText.Trim();
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        modeCondition.Attributes["DeleteCondition"].InnerText = modeCondition.Attributes["DeleteCondition"].InnerText + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    condition = modeCondition.Attributes["DisplayCondition"].InnerText.Trim();
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        modeCondition.Attributes["DisplayCondition"].InnerText = modeCondition.Attributes["DisplayCondition"].InnerText + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
                try
                {
                    // ReportCondition is the last of the five; for example, "udp(&Mode)" becomes
                    // "udp(&Mode) = K2BBoolean.True".
                    condition = modeCondition.Attributes["ReportCondition"].InnerText.Trim();
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        modeCondition.Attributes["ReportCondition"].InnerText = modeCondition.Attributes["ReportCondition"].InnerText + " = K2BBoolean.True";
                    }
                }
                catch (Exception) { }
            }

        }
    }
}
