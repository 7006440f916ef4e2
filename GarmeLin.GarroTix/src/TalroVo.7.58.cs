/*
 * Rewrites a pattern instance XML document in place. One pass finds condition attributes that
 * consist only of a udp call and makes them explicit boolean comparisons. Another pass inserts a
 * default entityManager element, with captions taken from the transaction name, when the document
 * has none. Parameter basedOn fixes and transaction-node work hand off to helpers inherited from
 * PatternImportHelper, and instance attributes are mapped onto the transaction element. No state
 * is kept between calls; each method works only on the nodes it is given.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Inherits FixVariableBasedOnProperty, GetName, FixObjectReference, FixParameters and
    /// LogInstanceWarning from PatternImportHelper and calls them directly.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Appends " = K2BBoolean.True" to conditions that consist only of a udp call.
        /// </summary>
        /// <param name="instanceFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            //tab action property
            string conditionText = "";

            // Every tab node must carry a condition attribute. Without one, the indexer yields
            // null and reading Value throws, because this loop has no try block, unlike the modes
            // loop below.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                conditionText = node.Attributes["condition"].Value;
                conditionText = conditionText.Trim();
                // The test runs on the trimmed text, but the appended result is built from the
                // original value, so surrounding spaces are kept. The first pattern needs a
                // leading letter, then non-space characters up to ".udp(", and a final ")". For
                // example, "Trn.udp(&Id)" becomes "Trn.udp(&Id) = K2BBoolean.True". "Trn.udp(&Id)
                // = 1" is left alone because it does not end in ")". The second pattern catches a
                // bare "udp(...)".
                if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";

            }

            //selection action property
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//action"))
            {
                // Same rule as for tab conditions, applied to every action element. Here too a
                // missing condition attribute makes the method throw.
                conditionText = node.Attributes["condition"].Value;
                conditionText = conditionText.Trim();

                if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            //selection comboAction property
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                // Same rule again for actionInCombo elements, with the same requirement that the
                // condition attribute exists.
                conditionText = node.Attributes["condition"].Value;
                conditionText = conditionText.Trim();

                if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            //view modes ativeWhen properties
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                // Each of the five mode attributes has its own try block. A missing attribute
                // throws NullReferenceException, which is swallowed, and the next attribute is
                // still processed.
                try
                {
                    conditionText = node.Attributes["InsertCondition"].Value;
                    conditionText = conditionText.Trim();

                    if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    conditionText = node.Attributes["UpdateCondition"].Value;
                    conditionText = conditionText.Trim();

                    if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    conditionText = node.Attributes["DeleteCondition"].Value;
                    conditionText = conditionText.Trim();

                    if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    conditionText = node.Attributes["DisplayCondition"].Value;
                    conditionText = conditionText.Trim();

                    if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    conditionText = node.Attributes["ReportCondition"].Value;
                    conditionText = conditionText.Trim();

                    if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }


            }
        }

        /// <summary>
        /// Adds an entityManager node with default values when the instance has none.
        /// </summary>
        /// <param name="instanceFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string transactionName;

            // Returns early when an entityManager element already exists anywhere in the document.
            // Calling the method twice therefore adds only one.
            if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) != null)
                return;

            //Defining transaction.
            transactionName = (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction"))).Attributes["name"].Value;
            // Keeps the text after the first colon. For "X:Customer]" this leaves "Customer]", and
            // the next line drops the last character to give "Customer". With no colon, IndexOf
            // returns -1, so the whole string is kept. A transaction element with a name attribute
            // must exist, or this lookup throws.
            transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
            // Removes the final character whatever it is. If the remainder is empty, Remove(-1)
            // throws ArgumentOutOfRangeException.
            transactionName = transactionName.Remove(transactionName.Length - 1);

            // The new element is appended as the last child of the first instance element found.
            // If there is none, the AppendChild call at the end throws and nothing is inserted.
            XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

            //adding general tag to instance xml.
            XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            // CreateNode with XmlNodeType.Attribute returns an XmlNode, so the cast is needed to
            // reach the attribute-specific API.
            XmlAttribute generalName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            // The string is stored in the attribute exactly as written; the XML writer escapes the
            // angle brackets when the document is saved.
            generalName.Value = "<default>";
            XmlAttribute generalCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            generalCode.Value = "General";
            XmlAttribute generalDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            generalDescription.Value = "General";
            generalNode.Attributes.Append(generalName);
            generalNode.Attributes.Append(generalCode);
            generalNode.Attributes.Append(generalDescription);

            //adding entityManager node for XML instance.
            XmlNode tmpEntityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            // Builds the nesting entityManager > components > general before any entityManager
            // attributes are set.
            XmlNode tmpComponentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            tmpComponentsNode.AppendChild(generalNode);
            tmpEntityManagerNode.AppendChild(tmpComponentsNode);

            //Adding default values.
            XmlAttribute name = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            name.Value = "<default>";
            XmlAttribute backToWW = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            backToWW.Value = "True";
            XmlAttribute masterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            masterPage.Value = "<default>";
            XmlAttribute caption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            // Caption and description both use the transaction name derived above, such as
            // "Customer".
            caption.Value = transactionName;
            XmlAttribute description = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            description.Value = transactionName;

            tmpEntityManagerNode.Attributes.Append(name);
            tmpEntityManagerNode.Attributes.Append(backToWW);
            tmpEntityManagerNode.Attributes.Append(masterPage);
            tmpEntityManagerNode.Attributes.Append(caption);
            tmpEntityManagerNode.Attributes.Append(description);

            // The element is attached only after it is fully built, so a failure earlier in the
            // method leaves the document unchanged.
            instanceNode.AppendChild(tmpEntityManagerNode);
        }

        /// <summary>
        /// Fixes the basedOn property of selection, tab and view parameters.
        /// </summary>
        /// <param name="instanceFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // The same base helper is applied to parameters under selection, tab and view
            // elements. The name and basedOn attribute names are passed through unchanged.
            base.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            base.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            base.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute is created through the node's own document so it can be appended to
            // that node. XmlAttributeCollection.Append replaces any existing attribute with the
            // same name rather than adding a duplicate.
            XmlAttribute appendedAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            appendedAttribute.Value = attributeValue;
            currentNode.Attributes.Append(appendedAttribute);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // The comparison is case-insensitive. "Go To View" maps to "EntityManager" and
            // "Continue in Transaction" maps to "Return to Caller". Any other value is returned
            // unchanged with its original casing. A missing attribute throws.
            if (Convert.ToString(instanceNode.Attributes[property].Value).ToLower().Equals("go to view"))
                return "EntityManager";
            else if (Convert.ToString(instanceNode.Attributes[property].Value).ToLower().Equals("continue in transaction"))
                return "Return to Caller";
            return (String)instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// This method updates transaction-related properties. An "update" value of "Apply K2BWW Style" or
        /// "Do not update" is changed to "Apply ES Style"; for "Do not update" an instance warning is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Both checks run in sequence and are case-sensitive. Once the first has rewritten the
            // value to "Apply ES Style", the second cannot match, so only a "Do not update" value
            // logs a warning.
            if (Convert.ToString(instanceNode.Attributes["updateTransaction"].Value).Equals("Apply K2BWW Style"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            if (Convert.ToString(instanceNode.Attributes["updateTransaction"].Value).Equals("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            GetName(transactionNode, "name", "transaction");
            FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);

            // Copies the value after the rewrites above, so the instance node and the transaction
            // element end up with the same updateTransaction value.
            AppendAttributeWithValue(transactionNode, "updateTransaction", (String)instanceNode.Attributes["updateTransaction"].Value);

            // Copied verbatim. The instance node must have a generateSlotsForFK attribute, or this
            // throws.
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (String)instanceNode.Attributes["generateSlotsForFK"].Value);

            // Each navigation attribute passes through AfterNavigationValue, so the transaction
            // element receives the mapped names rather than the original ones.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

            FixParameters(transactionNode, "parameters");
        }
    }
}
