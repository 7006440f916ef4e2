/*
 * Rewrites a pattern instance XML document in place while it is imported.
 * GlobalPreInstanceValidation runs a domain-property check over three XPath scopes.
 * GlobalReplacement runs a fixed chain of conversion steps on the same XmlDocument, so each step
 * sees the edits made by the steps before it. Among those steps, event nodes are renamed and
 * subroutine names unquoted, carriage-return line breaks in condition values are flattened, and
 * conditions that are a bare udp call get an explicit comparison appended.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Enums;
using Jalnora.SELDAZO.Utils;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Errors;
using GarmeLin.K2B.Common;
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// The loop selects //eventOrSub, so it only finds the nodes produced by the RenameNodes
        /// call. Every eventOrSub needs "type" and "name" attributes, or the attribute access
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

            foreach (XmlElement event_sub in instanceFile.SelectNodes("//eventOrSub"))
            {
                if (event_sub.Attributes["type"].Value == "Subroutine")
                {
                    // Subroutines are retyped to "Sub" and lose one pair of surrounding single
                    // quotes, for example 'Calc' becomes Calc. Names without both quotes are left
                    // as they are.
                    event_sub.Attributes["type"].Value = "Sub";
                    String name = event_sub.Attributes["name"].Value;
                    if (name.StartsWith("'") && name.EndsWith("'"))
                    {
                        event_sub.Attributes["name"].Value = name.Substring(1, name.Length - 2);
                    }
                }
                else if (event_sub.Attributes["name"].Value.Contains("NewControl.Click"))
                {
                    // Non-subroutine entries whose name contains NewControl.Click are renamed to
                    // the quoted form 'DoInsert'. This is the opposite of the unquoting applied to
                    // subroutines.
                    event_sub.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {

            // The same validation is applied to every attribute, every variable under variables,
            // and every filterAttribute node in the document.
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");

            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");

            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {

            // The steps share one mutable document and run in this order. ConvertEventsAndSubs and
            // ReplaceUDPCondition come late, so they act on values already rewritten by the
            // earlier conversions.
            ConvertAttributesAndVariables(instanceFile);
            ConvertSelectionViewAndTabsParameters(instanceFile);
            ConvertStandardActionPrintAndExcelToModes(instanceFile);
            ReplaceEmptyValueParametersWithEmptyString(instanceFile);

            ConverParameters(instanceFile);          

            ConvertLink(instanceFile);
            ConvertReportAttributes(instanceFile);
            ConvertOrderAttributes(instanceFile);
            ConvertActions(instanceFile);   
            RemoveLinesInAllConditions(instanceFile);

            ConvertFilters(instanceFile);
            ConvertComponentSection(instanceFile);

            ChangeVariableDefinition(instanceFile);
            ConvertEventsAndSubs(instanceFile);
            AddEntityManager(instanceFile);

            ReplaceTrnNodeWithK2BTrnNode(instanceFile);

            ReplaceUDPCondition(instanceFile);



        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode attribute in instanceFile.SelectNodes("//condition"))
            {
                // Condition elements without a value attribute are skipped rather than treated as
                // empty.
                if (attribute.Attributes["value"] == null)
                    continue;


                // Only CRLF pairs are replaced, so "a\r\nand b" becomes "a and b". A lone "\n" or
                // "\r" stays in the value.
                attribute.Attributes["value"].Value = attribute.Attributes["value"].Value.Replace("\r\n", " ");

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // This holds a trimmed copy used only for matching. The append goes onto the untrimmed
            // original, so " udp(T) " becomes " udp(T)  = K2BBoolean.True". The appended text no
            // longer ends in ")", so none of the patterns match it again and a second run adds
            // nothing.
            String maybeUdpCondition = "";
            foreach (XmlNode actionInCombo in instanceFile.SelectNodes("//actionInCombo"))
            {
                // The actionInCombo, modes and action loops read "condition" without a guard. A
                // node lacking that attribute throws out of the whole method.
                String condition = actionInCombo.Attributes["condition"].Value;
                maybeUdpCondition = condition.Trim();
                // This is a balancing-group pattern: it accepts udp( ... ) only when the inner
                // parentheses nest evenly and the final ")" closes the first "(". So "udp(a(b))"
                // matches, but "udp(a) and udp(b)" does not, because the ")" after "a" empties the
                // stack and the rest cannot be consumed.
                if (Regex.Match(maybeUdpCondition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$").Success)
                {
                    actionInCombo.Attributes["condition"].Value = condition + " = K2BBoolean.True";

                }   
                else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                {
                    // The qualified form needs a leading letter, then no whitespace up to ".udp(",
                    // and a final ")". For example "Trn.udp(x)" matches, but "&V.udp(x)" or "Trn
                    // .udp(x)" do not.
                    actionInCombo.Attributes["condition"].Value = condition + " = K2BBoolean.True";
                }
            }

            maybeUdpCondition = "";
            foreach (XmlNode modes in instanceFile.SelectNodes("//modes"))
            {
                String condition = modes.Attributes["condition"].Value;
                maybeUdpCondition = condition.Trim();
                // Both branches append the same text, so their order only decides which pattern is
                // tried first. The else-if ensures at most one append per node.
                if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                {
                    modes.Attributes["condition"].Value = condition + " = K2BBoolean.True";

                }
                else if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                {
                    // Unlike the actionInCombo check, this greedy form does not count parentheses.
                    // "udp(a) and udp(b)" matches here because ".*" runs through to the last ")".
                    modes.Attributes["condition"].Value = condition + " = K2BBoolean.True";
                }
            }

            maybeUdpCondition = "";
            foreach (XmlNode action in instanceFile.SelectNodes("//action"))
            {                
                String condition = action.Attributes["condition"].Value;
                maybeUdpCondition = condition.Trim();
                // Actions use the same two loose patterns as modes, only tested in the opposite
                // order.
                if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                {
                    action.Attributes["condition"].Value = condition + " = K2BBoolean.True";
                    
                }
                else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                {
                    action.Attributes["condition"].Value = condition + " = K2BBoolean.True";
                    
                }
            }

            maybeUdpCondition = "";
            foreach (XmlNode tab in instanceFile.SelectNodes("//tab"))
            {
          
                // Each of the five tab conditions sits in its own try block. A tab lacking
                // InsertCondition throws on the attribute access, the empty catch discards it, and
                // the remaining conditions are still processed.
                try
                {
                    String condition = tab.Attributes["InsertCondition"].Value;
                    maybeUdpCondition = condition.Trim();
                    if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                    {
                        tab.Attributes["InsertCondition"].Value = condition + " = K2BBoolean.True";

                    }
                    else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                    {
                        tab.Attributes["InsertCondition"].Value = condition + " = K2BBoolean.True";

                    }
                }
                catch (Exception)
                {

                }
                // UpdateCondition follows the same rules as InsertCondition, independently of
                // whether that attribute existed.
                try
                {
                    String condition = tab.Attributes["UpdateCondition"].Value;
                    maybeUdpCondition = condition.Trim();
                    if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                    {
                        tab.Attributes["UpdateCondition"].Value = condition + " = K2BBoolean.True";

                    }
                    else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                    {
                        tab.Attributes["UpdateCondition"].Value = condition + " = K2BBoolean.True";

                    }
                }
                catch (Exception)
                {

                }
                // DeleteCondition is handled the same way; any exception inside the block is
                // swallowed, not only a missing attribute.
                try
                {
                    String condition = tab.Attributes["DeleteCondition"].Value;
                    maybeUdpCondition = condition.Trim();
                    if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                    {
                        tab.Attributes["DeleteCondition"].Value = condition + " = K2BBoolean.True";

                    }
                    else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                    {
                        tab.Attributes["DeleteCondition"].Value = condition + " = K2BBoolean.True";

                    }
                }
                catch (Exception)
                {

                }
                // DisplayCondition uses the loose udp pattern, so unbalanced or multi-call text
                // starting with "udp(" and ending in ")" is also rewritten.
                try
                {
                    String condition = tab.Attributes["DisplayCondition"].Value;
                    maybeUdpCondition = condition.Trim();
                    if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                    {
                        tab.Attributes["DisplayCondition"].Value = condition + " = K2BBoolean.True";

                    }
                    else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                    {
                        tab.Attributes["DisplayCondition"].Value = condition + " = K2BBoolean.True";

                    }
                }
                catch (Exception)
                {

                }
                // ReportCondition is the last tab attribute checked. Any other tab attributes are
                // never examined.
                try
                {
                    String condition = tab.Attributes["ReportCondition"].Value;
                    maybeUdpCondition = condition.Trim();
                    if (Regex.Match(maybeUdpCondition, @"^udp\(.*\)\s*$").Success)
                    {
                        tab.Attributes["ReportCondition"].Value = condition + " = K2BBoolean.True";

                    }
                    else if (Regex.Match(maybeUdpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$").Success)
                    {
                        tab.Attributes["ReportCondition"].Value = condition + " = K2BBoolean.True";

                    }
                }
                catch (Exception)
                {

                }
            }
        }
        
        
    }
}
