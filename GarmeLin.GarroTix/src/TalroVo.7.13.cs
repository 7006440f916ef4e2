/*
 * Rewrites a pattern instance XML document during import, as a helper built on
 * PatternImportHelper. GlobalReplacement runs a fixed sequence of conversion steps on the same
 * XmlDocument, each editing it in place, so every step sees the changes of the steps before it. Of
 * the steps shown here, ConvertEventsAndSubs normalizes event and subroutine elements,
 * ReplaceUDPCondition turns bare udp(...) calls in tab, action, combo action and mode conditions
 * into comparisons with K2BBoolean.True, and RemoveLinesInAllConditions flattens multi-line
 * condition values. GlobalPreInstanceValidation is separate and only passes three XPath selections
 * to ValidateDomainProperty.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using GarmeLin.Genexus.Providers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Genexus.Common.Objects.Patterns;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects.Patterns;
using Artech.Genexus.Common.ConditionalRules;
using GarmeLin.Genexus;
using Artech.Architecture.BL.Framework.Base;
using Artech.Genexus.Common.Objects.Diagrams;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Types.ConditionalTypes;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.Genexus.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects.HostedResources;
using Artech.Genexus.Common.CodeEditor.LanguageTokens;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Items;
using System.Drawing.Design;
using Artech.Architecture.UI.Framework.UITypeConverters;
using Artech.Genexus.Common.Parts.XPZ;
using GarmeLin.Genexus.Common.GuidelinesHelpers;
using Artech.Genexus.Common.Parts.ConditionalParts;



namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Helper class for importing instances that uses this pattern
    /// </summary>
    class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Converts &lt;event&gt; to &lt;eventOrSub&gt; and normalizes subroutines.
        /// </summary>
        /// <param name="instanceFile"></param>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // The loop below selects only eventOrSub elements, so it depends on this call with the
            // //event path running first. Both XPath queries start with //, so they reach matching
            // nodes anywhere in the document.
            ChangeNodeName(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
            {
                // Subroutines are handled and then skipped with continue, so the NewControl.Click
                // rename below applies only to elements whose type is not Subroutine.
                if (eventOrSub.Attributes["type"].InnerText == "Subroutine")
                {
                    eventOrSub.Attributes["type"].InnerText = "Sub";
                    // Only one pair of enclosing single quotes is removed, and only when both ends
                    // have one: 'Refresh' becomes Refresh, while Refresh or 'Refresh stays
                    // unchanged.
                    if (eventOrSub.Attributes["name"].InnerText.StartsWith("'")
                        && eventOrSub.Attributes["name"].InnerText.EndsWith("'"))
                        eventOrSub.Attributes["name"].InnerText = eventOrSub.Attributes["name"].InnerText.Substring(1, eventOrSub.Attributes["name"].InnerText.Length - 2);
                    continue;
                }
                // The new name keeps its quotes, unlike the subroutine names stripped above, so an
                // event named NewControl.Click ends up named 'DoInsert' exactly.
                if (eventOrSub.Attributes["name"].InnerText == "NewControl.Click")
                    eventOrSub.Attributes["name"].InnerText = "'DoInsert'";
            }

        }


        /// <summary>
        /// Validates domain properties
        /// </summary>
        /// <param name="instanceFile"></param>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // Each call gets the document element and an XPath. Variable elements are taken only
            // under variables, while filterAttribute and attribute elements are taken at any
            // depth.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");

        }

        /// <summary>
        /// Applies all the conversions
        /// </summary>
        /// <param name="instanceFile"></param>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            
            // The steps run in this fixed order on one shared document. ConvertEventsAndSubs comes
            // before ReplaceUDPCondition, and RemoveLinesInAllConditions runs last, so it sees
            // condition elements as left by every earlier step.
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

        /// <summary>
        /// Remove lines in conditions
        /// </summary>
        /// <param name="instanceFile"></param>
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            // "condition" - Check whether the condition is different of null before replace
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
                if (condition.Attributes["value"] != null)
                    condition.Attributes["value"].InnerText = condition.Attributes["value"].InnerText.Replace("\r\n", " ");
        }

        /// <summary>
        /// Replace UDP Conditions
        /// </summary>
        /// <param name="instanceFile"></param>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // oldRegEx holds the trimmed condition text being tested, not a pattern. The two
            // patterns used below are case sensitive, so UDP(x) or Udp(x) is never matched.
            string oldRegEx = "";

            // Goes over all tabs.
            foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                // Matching uses the trimmed copy, but the suffix is appended to the untrimmed
                // attribute value, so surrounding whitespace in the original condition is kept.
                oldRegEx = tab.Attributes["condition"].Value;
                oldRegEx = oldRegEx.Trim();
                // Matches a whole condition that begins with an ASCII letter, has no whitespace
                // before .udp(, and ends with a closing parenthesis: Customer.udp(&Id) becomes
                // Customer.udp(&Id) = K2BBoolean.True. A condition with anything after the last
                // parenthesis, such as Customer.udp(&Id) and &X, does not match.
                if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    tab.Attributes["condition"].Value = tab.Attributes["condition"].Value + " = K2BBoolean.True";
                    continue;
                }

                // This is the second accepted form: a condition starting with udp( and ending with
                // ), for example udp(&Mode), which becomes udp(&Mode) = K2BBoolean.True. The
                // pattern's allowance for trailing whitespace never matters here, because the text
                // was trimmed.
                if (!Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    continue;

                // Once the suffix is added, the condition ends in True rather than ), so neither
                // pattern matches again and rerunning the method does not append it twice.
                tab.Attributes["condition"].Value = tab.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            //Goes over all actions
            foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("//action"))
            {

                // Actions get the same two checks as tabs. A condition that matches neither form,
                // such as &Mode = 'INS', is left untouched.
                oldRegEx = action.Attributes["condition"].Value;
                oldRegEx = oldRegEx.Trim();
                if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
                    continue;
                }

                if (!Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    continue;

                action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            oldRegEx = "";

            //Goes over all actions in combos
            foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                // Actions placed in combos get the same handling. They are selected separately
                // because they are actionInCombo elements rather than action elements.
                oldRegEx = action.Attributes["condition"].Value;
                oldRegEx = oldRegEx.Trim();
                if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
                    continue;
                }

                if (!Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    continue;

                action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            oldRegEx = "";

            //Goes over all modes
            foreach (XmlNode mode in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                // Each of the five mode condition attributes is handled in its own try block. If
                // one attribute throws, for example when a modes element lacks it and the
                // Attributes indexer returns null, only that attribute is skipped and the
                // remaining ones are still converted.
                try
                {
                    oldRegEx = mode.Attributes["InsertCondition"].Value;
                    oldRegEx = oldRegEx.Trim();

                    // Unlike the loops above, the two forms are combined with else if rather than
                    // continue, because the following attributes of the same mode still need
                    // checking.
                    if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";

                    }
                    else if (Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    {
                        mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e) { }
                try
                {
                    oldRegEx = mode.Attributes["UpdateCondition"].Value;
                    oldRegEx = oldRegEx.Trim();

                    if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";

                    }
                    else if (Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    {
                        mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e) { }
                try
                {
                    oldRegEx = mode.Attributes["DeleteCondition"].Value;
                    oldRegEx = oldRegEx.Trim();
                    if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    {
                        mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e) { }

                try
                {
                    oldRegEx = mode.Attributes["DisplayCondition"].Value;
                    oldRegEx = oldRegEx.Trim();
                    if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    {
                        mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e) { }
                try
                {
                    // ReportCondition is the last attribute checked. Any other condition
                    // attributes on a modes element are not changed by this method.
                    oldRegEx = mode.Attributes["ReportCondition"].Value;
                    oldRegEx = oldRegEx.Trim();
                    if (Regex.IsMatch(oldRegEx, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(oldRegEx, "^udp\\(.*\\)\\s*$"))
                    {
                        mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception e) { }
            }
        }
    }

}
