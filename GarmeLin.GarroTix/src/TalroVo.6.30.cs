/*
 * Rewrites a pattern instance XML document in place through a fixed sequence of conversion passes,
 * and separately validates domain properties before that. GlobalReplacement is the entry point for
 * conversion: it calls each pass in order on the same document, so every pass sees the edits of
 * the ones before it. Each pass selects nodes with an absolute XPath ("//name"), walks them with
 * an explicit enumerator and edits attribute values or element names. The root-node,
 * element-renaming and domain-validation helpers are inherited from the base class rather than
 * defined here.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Renames every event element to eventOrSub before selecting, so the selection on the next
        /// lines finds the renamed elements; swapping the two steps would select nothing. Every
        /// eventOrSub element must carry type and name attributes, otherwise reading .Value throws
        /// and the loop stops.
        /// </summary>
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            //change events section
            ChangeElement(GetInstanceRootNode(instanceFile), "//event", "eventOrSub");
    
            //get all events or subs
            IEnumerator enumerator = GetInstanceRootNode(instanceFile).SelectNodes("//eventOrSub").GetEnumerator();
    
            // Loop over each event or sub
            try
            {
                // Only attribute values change inside the loop, never the element set, so the node
                // list stays valid while it is walked.
                while (enumerator.MoveNext())
                {
                    XmlElement eventElement = (XmlElement) enumerator.Current;

                    // Subroutines are converted to subs
                    if (eventElement.Attributes["type"].Value == "Subroutine")
                    {
                        // A quoted subroutine name loses its outer single quotes only when both
                        // ends are quotes: "'Refresh'" has length 9, so Substring(1, 7) gives
                        // "Refresh"; "'Refresh" is left as is.
                        eventElement.Attributes["type"].Value = "Sub";

                        // Remove the quotes from the sub name
                        if (eventElement.Attributes["name"].Value.StartsWith("'") && eventElement.Attributes["name"].Value.EndsWith("'"))
                        {
                            eventElement.Attributes["name"].Value = eventElement.Attributes["name"].Value.Substring(1, eventElement.Attributes["name"].Value.Length - 2);
                        }
                        // Subs skip the NewControl check below, so a sub with that name is not
                        // renamed.
                        continue;
                    }

                    // The new button created after the conversion have the name as 'NewControl'
                    if (eventElement.Attributes["name"].Value == "NewControl.Click")
                    {
                        // The replacement keeps its own single quotes, unlike sub names, which
                        // have theirs removed above.
                        eventElement.Attributes["name"].Value = "'DoInsert'";
                    }
                }
            }
            finally
            {
                // Disposes the enumerator if it supports it, the same cleanup a foreach loop
                // performs.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Each XPath starts with "//", which XPath evaluates from the document root, so the three
        /// checks cover the whole document whatever node GetInstanceRootNode returns.
        /// </summary>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // Validate Domain Property of the variables
            ValidateDomainProperty((XmlElement)GetInstanceRootNode(instanceFile), "//variables/variable");

            // Validate domain property in the "filterAttribute" tag
            ValidateDomainProperty((XmlElement) GetInstanceRootNode(instanceFile), "//filterAttribute");

            // Validate domain property in the "attribute" tag
            ValidateDomainProperty((XmlElement) GetInstanceRootNode(instanceFile), "//attribute");
        }

        /// <summary>
        /// Passes run strictly in this order on one shared document; ConvertEventsAndSubs runs
        /// after the action and component conversions, and condition flattening runs last so it
        /// applies to conditions as every earlier pass left them.
        /// </summary>
        public void GlobalReplacement(XmlDocument instanceFile)
        {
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
            // Runs last, after ReplaceUDPCondition has appended its comparisons, so the final
            // condition values are the ones flattened.
            RemoveLinesInAllConditions(instanceFile);
        }

        // This method removes all the lines in all conditions.
        public void RemoveLinesInAllConditions (XmlDocument instanceFile)
        {
            // Selects from the document itself rather than the instance root; with an absolute
            // "//condition" path the scope is the same.
            IEnumerator enumerator = instanceFile.SelectNodes("//condition").GetEnumerator();

            try
            {
                // Loop over each condition
                while (enumerator.MoveNext())
                {
                    // Conditions without a value attribute are skipped. Only the two-character
                    // CRLF pair is replaced, one space per pair: "a\r\nb" becomes "a b", while a
                    // lone "\n" or "\r" stays.
                    XmlNode conditionElement = (XmlNode)enumerator.Current;

                    // If doesn' have content, it's not possible to remove lines.
                    if (conditionElement.Attributes["value"] == null)
                        continue;

                    //Replace all carriage returns with space.
                    conditionElement.Attributes["value"].Value = Regex.Replace(conditionElement.Attributes["value"].Value, @"\r\n",  " ");
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Makes bare udp calls usable as boolean conditions by appending " = K2BBoolean.True". It
        /// scans four element kinds in turn: action, modes, tab and actionInCombo. Only the modes
        /// pass tolerates missing attributes; in the other three a missing condition attribute
        /// throws, which ends the method and leaves the later passes unrun.
        /// </summary>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // One scratch variable holds the trimmed copy used for matching in every pass.
            string strCondition = "";

            // Replace conditions that are only udp...
            IEnumerator enumerator = GetInstanceRootNode(instanceFile).SelectNodes("//action").GetEnumerator();

            try
            {
                // Loop over each action
                while (enumerator.MoveNext())
                {
                    XmlNode element = (XmlNode)enumerator.Current;

                    // The trimmed copy is only used for matching; the append below goes onto the
                    // original, untrimmed value.
                    strCondition = element.Attributes["condition"].Value;
                    strCondition = strCondition.Trim();

                    // The first pattern accepts a qualified call starting with an ASCII letter and
                    // containing no whitespace before ".udp(", for example "Customer.udp(&Id)" or
                    // "A.B.udp(x)". The second accepts an unqualified "udp(...)". Matching is
                    // case-sensitive, so "UDP(x)" is left alone.
                    if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        // For an original value "  Customer.udp(&Id) " the result is "
                        // Customer.udp(&Id)  = K2BBoolean.True", with the surrounding whitespace
                        // kept.
                        element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                    {
                        element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            strCondition = "";

            // Replace conditions that are only udp...
            enumerator = GetInstanceRootNode(instanceFile).SelectNodes("//modes").GetEnumerator();

            // Each modes element may carry up to five condition attributes. Each is handled in its
            // own try block, so a missing attribute skips only that one and the others are still
            // processed.
            try
            {
                // Loop over each modes element
                while (enumerator.MoveNext())
                {
                    XmlNode changeProperty = (XmlNode)enumerator.Current;

                    // replace insert
                    try
                    {
                        // A missing InsertCondition makes Attributes[...] return null, and the
                        // .Value access throws; the empty catch then moves on to UpdateCondition.
                        strCondition = changeProperty.Attributes["InsertCondition"].Value;
                        strCondition = strCondition.Trim();
                        if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        {
                            changeProperty.Attributes["InsertCondition"].Value = changeProperty.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                        }
                        else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                        {
                            changeProperty.Attributes["InsertCondition"].Value = changeProperty.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                        }

                    } catch (Exception) {}


                    // replace update
                    try
                    {
                        // Same test and append as the insert case, applied to UpdateCondition.
                        strCondition = changeProperty.Attributes["UpdateCondition"].Value;
                        strCondition = strCondition.Trim();
                        if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        {
                            changeProperty.Attributes["UpdateCondition"].Value = changeProperty.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                        }
                        else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                        {
                            changeProperty.Attributes["UpdateCondition"].Value = changeProperty.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                        }

                    } catch (Exception) {}

                    // replace delete
                    try
                    {
                        // Same handling for DeleteCondition; the result of each attribute is
                        // independent of the others.
                        strCondition = changeProperty.Attributes["DeleteCondition"].Value;
                        strCondition = strCondition.Trim();
                        if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        {
                            changeProperty.Attributes["DeleteCondition"].Value = changeProperty.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                        }
                        else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                        {
                            changeProperty.Attributes["DeleteCondition"].Value = changeProperty.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                        }

                    } catch (Exception) {}

                    // replace display
                    try
                    {
                        // Same handling for DisplayCondition.
                        strCondition = changeProperty.Attributes["DisplayCondition"].Value;
                        strCondition = strCondition.Trim();
                        if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        {
                            changeProperty.Attributes["DisplayCondition"].Value = changeProperty.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                        }
                        else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                        {
                            changeProperty.Attributes["DisplayCondition"].Value = changeProperty.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                        }
                    } catch (Exception) {}

                    // replace report
                    try
                    {
                        // Same handling for ReportCondition, the last of the five attributes
                        // checked on each modes element.
                        strCondition = changeProperty.Attributes["ReportCondition"].Value;
                        strCondition = strCondition.Trim();
                        if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        {
                            changeProperty.Attributes["ReportCondition"].Value = changeProperty.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                        }
                        else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                        {
                            changeProperty.Attributes["ReportCondition"].Value = changeProperty.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                        }
                    } catch (Exception) {}
                }
            }
            finally
            {
                // Each pass disposes its own enumerator before the variable is reused for the next
                // selection.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // Replace conditions that are only udp...
            enumerator = GetInstanceRootNode(instanceFile).SelectNodes("//tab").GetEnumerator();

            try
            {
                // Loop over each tab
                while (enumerator.MoveNext())
                {
                    // Unlike the modes pass, there is no catch here, so every tab must have a
                    // condition attribute.
                    XmlNode changeProperty = (XmlNode)enumerator.Current;

                    strCondition = changeProperty.Attributes["condition"].Value;
                    strCondition = strCondition.Trim();
                    if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        changeProperty.Attributes["condition"].Value = changeProperty.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                    {
                        changeProperty.Attributes["condition"].Value = changeProperty.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            strCondition = "";

            // Replace conditions that are only udp...
            enumerator = GetInstanceRootNode(instanceFile).SelectNodes("//actionInCombo").GetEnumerator();

            try
            {
                // Loop over each action in combo
                while (enumerator.MoveNext())
                {
                    // The actionInCombo pass repeats the action logic; a missing condition
                    // attribute throws out of the whole method.
                    XmlNode element = (XmlNode)enumerator.Current;

                    // The value is trimmed only for matching, as in the other passes, so leading
                    // or trailing spaces do not block a match.
                    strCondition = element.Attributes["condition"].Value;
                    strCondition = strCondition.Trim();
                    if (Regex.IsMatch(strCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(strCondition, @"^udp\(.*\)\s*$"))
                    {
                        element.Attributes["condition"].Value = element.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
