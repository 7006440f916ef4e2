/*
 * Upgrades a pattern instance XML document in place, in independent public steps that keep no
 * fields and share only the XmlDocument they are given. Conditions that are nothing but a udp call
 * get an explicit comparison appended, a default entityManager subtree is added when none exists,
 * and parameter elements go through an inherited helper. The transaction element gets its
 * properties copied from the instance node, with old values mapped to new ones.
 * UpdateTransactionNodeProperties builds on AppendAttributeWithValue and AfterNavigationValue, and
 * also calls helpers inherited from PatternImportHelper.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Packages.Patterns.Custom;

using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state of its own, so every method works only on the nodes passed to it and on
    /// helpers from the base class.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        #region Modify On 11.4

        /// <summary>
        /// Appends " = SELDAZOBoolean.True" to conditions that consist only of a UDP call.
        /// </summary>
        /// <param name="instanceFile"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            // validates new udps and converts them
            string instanceFileString;
            // Visits every modes element at any depth and checks five condition attributes, each
            // in its own try, so a failure on one attribute does not stop the others.
            foreach (XmlNode node in instanceFile.SelectNodes("//modes"))
            {
                instanceFileString = "";
                try
                {
                    // Indexing a missing attribute gives null, and reading its Value throws; the
                    // empty catch then skips that attribute only.
                    instanceFileString = node.Attributes["InsertCondition"].Value;
                    instanceFileString = instanceFileString.Trim();
                    // The trimmed text must be either a name starting with a letter followed by
                    // .udp(...) at the very end, or a bare udp(...). For example, "Foo.Bar.udp(x)"
                    // matches because \S* also takes dots, while "x.udp(y) = 1" does not because
                    // it does not end in ")".
                    if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                    {
                        // Appends to the untrimmed stored value. After the append the text ends in
                        // "True" instead of ")", so it no longer matches, and running the method
                        // twice does not append a second time.
                        node.Attributes["InsertCondition"].Value += " = SELDAZOBoolean.True";
                    }
                }
                catch { }
                try
                {
                    instanceFileString = node.Attributes["UpdateCondition"].Value;
                    instanceFileString = instanceFileString.Trim();
                    if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["UpdateCondition"].Value += " = SELDAZOBoolean.True";
                    }
                }
                catch { }
                try
                {
                    instanceFileString = node.Attributes["DeleteCondition"].Value;
                    instanceFileString = instanceFileString.Trim();
                    if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["DeleteCondition"].Value += " = SELDAZOBoolean.True";
                    }
                }
                catch { }
                try
                {
                    instanceFileString = node.Attributes["DisplayCondition"].Value;
                    instanceFileString = instanceFileString.Trim();
                    if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["DisplayCondition"].Value += " = SELDAZOBoolean.True";
                    }
                }
                catch { }
                try
                {
                    instanceFileString = node.Attributes["ReportCondition"].Value;
                    instanceFileString = instanceFileString.Trim();
                    if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                    {
                        node.Attributes["ReportCondition"].Value += " = SELDAZOBoolean.True";
                    }
                }
                catch { }
            }
            // Uses the same test on the condition attribute, with no try around it, so an
            // actionInCombo element without condition ends the method with an exception.
            foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
            {
                instanceFileString = "";
                instanceFileString = node.Attributes["condition"].Value;
                instanceFileString = instanceFileString.Trim();
                if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                {
                    node.Attributes["condition"].Value += " = SELDAZOBoolean.True";
                }
            }
            // The name test is exact, so this selects only action elements and not the
            // actionInCombo elements already handled above.
            foreach (XmlNode node in instanceFile.SelectNodes("//action"))
            {
                instanceFileString = "";
                instanceFileString = node.Attributes["condition"].Value;
                instanceFileString = instanceFileString.Trim();
                if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                {
                    node.Attributes["condition"].Value += " = SELDAZOBoolean.True";
                }
            }
            // The last pass covers tab elements under the same rule: a missing condition attribute
            // throws instead of being skipped.
            foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
            {
                instanceFileString = "";
                instanceFileString = node.Attributes["condition"].Value;
                instanceFileString = instanceFileString.Trim();
                if (Regex.IsMatch(instanceFileString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(instanceFileString, @"^udp\(.*\)\s*$"))
                {
                    node.Attributes["condition"].Value += " = SELDAZOBoolean.True";
                }
            }

        }
        #endregion
        
        /// <summary>
        /// If not there, adds an Entity Manager
        /// </summary>
        /// <param name="instanceFile"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string name;
            // If any entityManager exists anywhere in the document, the method changes nothing, so
            // calling it again has no effect.
            if (instanceFile.SelectSingleNode(String.Format("//{0}", "entityManager")) != null)
            {
                return;
            }

            // Reads the first transaction element in document order. If there is none, or it has
            // no name attribute, this line throws.
            name = instanceFile.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
            // Drops everything up to and including the first ':'. IndexOf returns -1 when there is
            // no colon, and -1 + 1 = 0 keeps the whole string.
            name = name.Substring(name.IndexOf(':') + 1);
            // Drops the last character. For "a:Bcd>" the two steps give "Bcd>" and then "Bcd". If
            // nothing is left after the colon, Remove(-1) throws.
            name = name.Remove(name.Length - 1);

            // Builds the single general component that goes under components, with attributes
            // created in no namespace.
            XmlNode instanceGeneralNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute instanceGeneralNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            instanceGeneralNameAttribute.Value = "&lt;default&gt;";
            XmlAttribute instanceGeneralCodeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            instanceGeneralCodeAttribute.Value = "General";
            XmlAttribute instanceGeneralDescAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            instanceGeneralDescAttribute.Value = "General";
            instanceGeneralNode.Attributes.Append(instanceGeneralNameAttribute);
            instanceGeneralNode.Attributes.Append(instanceGeneralCodeAttribute);
            instanceGeneralNode.Attributes.Append(instanceGeneralDescAttribute);

            // The new subtree is entityManager > components > general. It is built fully before
            // being attached to the document.
            XmlNode instanceEntityManagerNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode instanceComponentsNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            instanceComponentsNode.AppendChild(instanceGeneralNode);
            instanceEntityManagerNode.AppendChild(instanceComponentsNode);

            XmlAttribute instanceEntityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            instanceEntityManagerNameAttribute.Value = "&lt;default&gt;";
            XmlAttribute instanceEntityManagerBackAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            instanceEntityManagerBackAttribute.Value = "True";
            XmlAttribute instanceEntityManagerMPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            instanceEntityManagerMPageAttribute.Value = "&lt;default&gt;";
            XmlAttribute instanceEntityManagerCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            // The caption and the description both take the name derived from the transaction
            // above.
            instanceEntityManagerCaptionAttribute.Value = name;
            XmlAttribute instanceEntityManagerDescAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            instanceEntityManagerDescAttribute.Value = name;
            instanceEntityManagerNode.Attributes.Append(instanceEntityManagerNameAttribute);
            instanceEntityManagerNode.Attributes.Append(instanceEntityManagerBackAttribute);
            instanceEntityManagerNode.Attributes.Append(instanceEntityManagerMPageAttribute);
            instanceEntityManagerNode.Attributes.Append(instanceEntityManagerCaptionAttribute);
            instanceEntityManagerNode.Attributes.Append(instanceEntityManagerDescAttribute);

            // Attaches the subtree under the first instance element found. If the document has
            // none, this throws and nothing is added.
            XmlNode instanceRootNode = instanceFile.SelectSingleNode("//instance");
            instanceRootNode.AppendChild(instanceEntityManagerNode);

        }

        /// <summary>
        /// Converts selection, tab and view parameters with basedOn = "Attribute"
        /// </summary>
        /// <param name="instanceFile"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // Calls the same inherited helper three times with the same attribute names, changing
            // only the XPath: selection, tab and view parameters.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");

        }

        /// <summary>
        /// Appends a new attribute to a node.
        /// </summary>
        /// <param name="currentNode">Node where to append the attribute.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="attributeValue">Value of the attribute.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute workWithStyle;
            // Reuses the existing attribute when there is one, so its value is overwritten instead
            // of a second copy being made.
            if (currentNode.Attributes[attributeName] == null)
            {
                workWithStyle = (XmlAttribute)currentNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, attributeName, "");
            }
            else
            {
                workWithStyle = (XmlAttribute)currentNode.Attributes[attributeName];
            }
            workWithStyle.Value = attributeValue;
            // XmlAttributeCollection.Append replaces any attribute of the same name, so the node
            // ends up with exactly one attribute of that name either way.
            currentNode.Attributes.Append(workWithStyle);
        }

        /// <summary>
        /// Returns the value of the afterUpdate, afterInsert or afterDelete property according to the new K2BWW style.
        /// </summary>
        /// <param name="instanceNode"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // ToLower makes these two checks ignore case, so "Go To View" also maps to
            // "EntityManager". A missing attribute makes this line throw.
            if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
            {
                return "EntityManager";
            }
            if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
            {
                return "Return to Caller";
            }
            // Any other value is returned unchanged, keeping its original casing.
            return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Updates the <code>transactionNode</code> properties according to changes between versions.
        /// </summary>
        /// <param name="instanceNode">Node that defines the desired values for <code>transactionNode</code> properties.</param>
        /// <param name="transactionNode">Node that will be updated.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // K2BWW Style
            if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
            {
                // Unlike AfterNavigationValue, these checks are case-sensitive. The value is
                // rewritten on instanceNode itself, which the caller will also see.
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            // Runs after the first check, but "Apply ES Style" never equals "Do not update", so at
            // most one branch changes the value. Only this branch logs a warning.
            if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            // Both inherited helpers run before the properties are copied below, and each gets the
            // transaction element.
            RenameAttribute(transactionNode, "name", "transaction");
            ImportWorkWithForObject(transactionNode, "transaction", Genexus.Common.ObjClass.Transaction);

            // Must follow the mapping above, because it copies the value already rewritten on
            // instanceNode. Each of the five instance attributes has to exist, or this block
            // throws.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            // The three navigation properties go through AfterNavigationValue, so the old labels
            // arrive on the transaction element already mapped.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

            // The last step passes the transaction element and "parameters" to an inherited
            // helper, after all attributes have been set.
            WorkWithSaveParameter(transactionNode, "parameters");

        }
    }
}
