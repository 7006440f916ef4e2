/*
 * Rewrites an imported pattern instance XML document in place. Condition attributes on tab,
 * action, actionInCombo and modes elements are scanned, and any condition that is only a udp(...)
 * call, bare or qualified, gets an explicit comparison appended. A default entityManager element,
 * named from the transaction element, is added when none exists. Update and navigation settings
 * are copied from the instance node onto the transaction element, mapping legacy values on the
 * way. All edits go straight into the XmlDocument or nodes passed in, so each call changes the
 * caller's document.
 */
using System;
using System.Collections;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Makes four passes over the whole document, one per element kind, and applies the same
        /// two-pattern test to every condition attribute it reads; a condition that does not match
        /// is left as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            IEnumerator xmlNodes;
            string value;
            // Every tab element must carry a condition attribute: when it is missing the indexer
            // gives null, reading Value throws, and the method stops after the finally block runs.
            xmlNodes = instanceFile.DocumentElement.SelectNodes("//tab").GetEnumerator();
            try
            {
                while (xmlNodes.MoveNext())
                {
                    XmlNode xmlNode = (XmlNode)xmlNodes.Current;
                    value = xmlNode.Attributes["condition"].Value;
                    // Trailing whitespace is trimmed only for the match, because both patterns are
                    // anchored at the end of the string.
                    value = value.TrimEnd();
                    // The first pattern takes a letter-started, space-free prefix ending in
                    // .udp(...), such as "Obj.udp(&A)". The second takes a bare call, such as
                    // "udp(&A)". "udp(&A) and &B" does not end with ")" and is left as is.
                    if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                    {
                        // The text is appended to the untrimmed attribute value, so "udp(&A) "
                        // becomes "udp(&A)  = K2BBoolean.True" with its trailing space kept.
                        xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                // Disposes the enumerator only if it implements IDisposable, as foreach would, and
                // does so even when a missing attribute ends the loop early.
                IDisposable disposable = xmlNodes as IDisposable;
                if (disposable != null) disposable.Dispose();
            }

            // Action elements get the same test, with the same need for a condition attribute on
            // each node.
            xmlNodes = instanceFile.DocumentElement.SelectNodes("//action").GetEnumerator();
            try
            {
                while (xmlNodes.MoveNext())
                {
                    XmlNode xmlNode = (XmlNode)xmlNodes.Current;
                    value = xmlNode.Attributes["condition"].Value;
                    value = value.TrimEnd();
                    if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                    {
                        xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                IDisposable disposable = xmlNodes as IDisposable;
                if (disposable != null) disposable.Dispose();
            }

            // actionInCombo elements go through the same pass, under the same rule.
            xmlNodes = instanceFile.DocumentElement.SelectNodes("//actionInCombo").GetEnumerator();
            try
            {
                while (xmlNodes.MoveNext())
                {
                    XmlNode xmlNode = (XmlNode)xmlNodes.Current;
                    value = xmlNode.Attributes["condition"].Value;
                    value = value.TrimEnd();
                    if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                    {
                        xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
            }
            finally
            {
                IDisposable disposable = xmlNodes as IDisposable;
                if (disposable != null) disposable.Dispose();
            }

            // A modes element holds up to five separate condition attributes, and each one is
            // checked on its own.
            xmlNodes = instanceFile.DocumentElement.SelectNodes("//modes").GetEnumerator();
            try
            {
                while (xmlNodes.MoveNext())
                {
                    XmlNode xmlNode = (XmlNode)xmlNodes.Current;
                    // Any exception while reading one attribute, most often a missing attribute,
                    // is swallowed, so the other four conditions on the same node are still
                    // processed.
                    try
                    {
                        value = xmlNode.Attributes["InsertCondition"].Value;
                        value = value.TrimEnd();
                        if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                        {
                            xmlNode.Attributes["InsertCondition"].Value = xmlNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        value = xmlNode.Attributes["UpdateCondition"].Value;
                        value = value.TrimEnd();
                        if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                        {
                            xmlNode.Attributes["UpdateCondition"].Value = xmlNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        value = xmlNode.Attributes["DeleteCondition"].Value;
                        value = value.TrimEnd();
                        if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                        {
                            xmlNode.Attributes["DeleteCondition"].Value = xmlNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        value = xmlNode.Attributes["DisplayCondition"].Value;
                        value = value.TrimEnd();
                        if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                        {
                            xmlNode.Attributes["DisplayCondition"].Value = xmlNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        value = xmlNode.Attributes["ReportCondition"].Value;
                        value = value.TrimEnd();
                        if (Regex.IsMatch(value, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(value, @"^udp\(.*\)\s*$"))
                        {
                            xmlNode.Attributes["ReportCondition"].Value = xmlNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                IDisposable disposable = xmlNodes as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
        }

        /// <summary>
        /// Builds an entityManager element, with a components/general child, and appends it to the
        /// instance element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string defaultName;
            // The method returns at once if any entityManager element exists anywhere, so a second
            // call adds nothing.
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
                return;

            // A transaction element with a name attribute must exist; otherwise a
            // NullReferenceException is thrown before anything is added.
            defaultName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
            // The text after the first ':' is kept, then its last character is dropped.
            // "abc:Customer)" becomes "Customer)" and then "Customer". With no ':' IndexOf gives
            // -1, so the whole string is kept. An empty remainder makes Remove(-1) throw.
            defaultName = defaultName.Substring(defaultName.IndexOf(':') + 1);
            defaultName = defaultName.Remove(defaultName.Length - 1);

            XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
            // The general element gets fixed name, code and description values, built as
            // empty-namespace nodes of the same document.
            XmlNode generalNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute nameAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            // The value is assigned as literal text, so the serializer escapes the angle brackets
            // when the document is saved.
            nameAtt.Value = "<default>";
            XmlAttribute codeAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            codeAtt.Value = "General";
            XmlAttribute descrAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            descrAtt.Value = "General";

            generalNode.Attributes.Append(nameAtt);
            generalNode.Attributes.Append(codeAtt);
            generalNode.Attributes.Append(descrAtt);

            XmlNode entityManagerNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode targetPattern = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");

            targetPattern.AppendChild(generalNode);
            entityManagerNode.AppendChild(targetPattern);

            // A new attribute node is created for entityManager, so the one already attached to
            // general stays with it.
            nameAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            nameAtt.Value = "<default>";
            XmlAttribute backToWorkWithAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            backToWorkWithAtt.Value = "True";

            XmlAttribute masterPageAtt = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            masterPageAtt.Value = "<default>";

            XmlAttribute caption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            // The caption and description both receive the derived transaction name.
            caption.Value = defaultName;

            XmlAttribute descr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            descr.Value = defaultName;

            entityManagerNode.Attributes.Append(nameAtt);
            entityManagerNode.Attributes.Append(backToWorkWithAtt);
            entityManagerNode.Attributes.Append(masterPageAtt);
            entityManagerNode.Attributes.Append(caption);
            entityManagerNode.Attributes.Append(descr);

            // The element goes under the first instance element found, after its existing
            // children.
            instanceNode.AppendChild(entityManagerNode);
        }

        /// <summary>
        /// Runs the same helper over parameters under selection, tab and view elements, passing
        /// "name" and "basedOn" each time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// XmlAttributeCollection.Append replaces an existing attribute of the same name, so this
        /// also overwrites an attribute already on the node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute att;
            att = currentNode.OwnerDocument.CreateAttribute(attributeName);
            att.Value = attributeValue;
            currentNode.Attributes.Append(att);
        }

        /// <summary>
        /// The comparison ignores case, so "Go To View" maps to "EntityManager". Values that are
        /// not mapped come back exactly as stored, casing included. A missing attribute throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view") return "EntityManager";
            if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction") return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Unlike AfterNavigationValue, these comparisons are exact and case-sensitive. Both
            // listed values end as "Apply ES Style", and any other value is kept.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            else if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                // Only the "Do not update" case logs a warning, since only there does the user's
                // setting change in meaning.
                LogInstanceWarning(transactionNode, @"Update transaction property changed from Do not update to Apply ES Style.");
            }

            this.RenameAttributeForElement(transactionNode, "name", "transaction");
            this.ChangeNameAndObject(transactionNode, "transaction", ObjClass.Transaction);
            // Runs after the rewrite above, so the transaction element receives the normalised
            // updateTransaction value, not the original one.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            // The three navigation settings pass through AfterNavigationValue, and each must exist
            // on instanceNode, as generateSlotsForFK must.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            this.MoveElement(transactionNode, "parameters");
        }
    }
}
