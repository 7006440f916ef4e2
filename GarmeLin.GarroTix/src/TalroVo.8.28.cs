/*
 * Rewrites a pattern instance XML document in place, one public step per method, with no state
 * kept between calls. ReplaceUDPCondition appends " = SELDAZOBoolean.True" to conditions that are
 * a bare udp call. AddEntityManager inserts a default entityManager block when the document has
 * none, and ConverParameters hands three groups of parameter nodes to an inherited helper.
 * UpdateTransactionNodeProperties translates settings read from the instance node and copies them
 * onto the transaction element, using AfterNavigationValue to map navigation choices and
 * AppendAttributeWithValue to add each attribute. Every method changes the nodes it is given
 * directly; none builds or returns a new document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Transactions;
using Jalnora.Architecture.Common.Objects;
using System.Text.RegularExpressions;
using Jalnora.Packages.Patterns.Objects;
using System.Globalization;
using GarmeLin.SELDAZO.Common;
using Jalnora.Architecture.Common.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Declares no fields, so each method works only on the XML passed to it. The unqualified calls
    /// such as RenameAttribute, FixPropertyValue and LogInstanceWarning resolve to members
    /// inherited through PatternImportHelper.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Looks for udp conditions in the condition attribute of tab, action and actionInCombo
        /// elements, and in five condition attributes of modes elements, all found at any depth.
        /// </summary>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string condition;
            condition = "";
            // Here the condition attribute is read with no try block around it, so each tab,
            // action and actionInCombo node is expected to carry one.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.Trim();
                // The value is tested after Trim against two patterns: the whole value is a
                // udp(...) call, or it starts with a letter, runs on without blanks and ends in a
                // .udp(...) call. "udp(IsAdmin)" and "Customer.udp(CanEdit)" match; "not
                // udp(IsAdmin)" and "Customer .udp(CanEdit)" do not, because a blank breaks the
                // \S* run.
                if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    // The original untrimmed value gets the suffix, so any leading spaces stay.
                    // For example, "udp(IsAdmin)" becomes "udp(IsAdmin) = SELDAZOBoolean.True".
                    // Running this twice on the same document appends the suffix only once,
                    // because the first result no longer ends in ")".
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = SELDAZOBoolean.True";
                }
            }

            // Same test and suffix as the tab loop, applied to action elements.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//action"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = SELDAZOBoolean.True";
                }
            }

            condition = "";
            // Same test and suffix again, applied to actionInCombo elements.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.Trim();
                if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                {
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = SELDAZOBoolean.True";
                }
            }

            // A modes element can hold up to five conditions: Insert, Update, Delete, Display and
            // Report. Each has its own try block. If one of them is absent, its lookup yields null
            // and the read throws, so only that condition is skipped and the rest are still
            // checked.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                try
                {
                    condition = node.Attributes["InsertCondition"].Value;
                    condition = condition.Trim();
                    if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = SELDAZOBoolean.True";
                    }
                }
                catch (Exception)
                {

                }
                try
                {
                    condition = node.Attributes["UpdateCondition"].Value;
                    condition = condition.Trim();
                    if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = SELDAZOBoolean.True";
                    }
                }
                catch (Exception)
                {

                }
                try
                {
                    condition = node.Attributes["DeleteCondition"].Value;
                    condition = condition.Trim();
                    if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = SELDAZOBoolean.True";
                    }
                }
                catch (Exception)
                {

                }
                try
                {
                    condition = node.Attributes["DisplayCondition"].Value;
                    condition = condition.Trim();
                    if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = SELDAZOBoolean.True";
                    }
                }
                catch (Exception)
                {

                }
                try
                {
                    condition = node.Attributes["ReportCondition"].Value;
                    condition = condition.Trim();
                    if (Regex.IsMatch(condition, @"^udp\(.*\)\s*$") || Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    {
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = SELDAZOBoolean.True";
                    }
                }
                catch (Exception)
                {

                }
            }
        }    

        /// <summary>
        /// Works only when no entityManager element exists anywhere, so a second call changes
        /// nothing. It needs a transaction element with a name attribute and an instance element,
        /// and it appends the new block to the first instance element in document order.
        /// </summary>
        public void AddEntityManager(XmlDocument instanceFile)
        {

            string prefixLessSearchTag;
            if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
            {
                // Get transaction name.
                prefixLessSearchTag = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
                // Keeps what follows the first colon. With no colon, IndexOf returns -1, so
                // Substring(0) keeps the whole name. For example, "A:Invoice9" becomes "Invoice9"
                // here and "Invoice" on the next line.
                prefixLessSearchTag = prefixLessSearchTag.Substring(prefixLessSearchTag.IndexOf(':') + 1);
                // Drops the last character. The name needs at least one character after its first
                // colon, because an empty remainder makes Length - 1 equal -1 and Remove throws.
                prefixLessSearchTag = prefixLessSearchTag.Remove(prefixLessSearchTag.Length - 1);

                XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

                // The general component is the only child of components, which in turn is the only
                // child of the new entityManager element.
                XmlNode generalNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");

                XmlAttribute generalNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                // The value is stored exactly as written. The XML writer escapes the angle
                // brackets when saving, so reading the file back gives "<default>".
                generalNameAttribute.Value = "<default>";
                XmlAttribute generalCodeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                generalCodeAttribute.Value = "General";
                XmlAttribute generalDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                generalDescriptionAttribute.Value = "General";

                generalNode.Attributes.Append(generalNameAttribute);
                generalNode.Attributes.Append(generalCodeAttribute);
                generalNode.Attributes.Append(generalDescriptionAttribute);

                // The new elements are given an empty namespace, the same as the attributes
                // created around them.
                XmlNode entityManagerNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");

                XmlNode componentsNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                componentsNode.AppendChild(generalNode);
                entityManagerNode.AppendChild(componentsNode);

                // entityManager.
                XmlAttribute entityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                entityManagerNameAttribute.Value = "<default>";
                XmlAttribute entityManagerBackToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
                entityManagerBackToWorkWithAttribute.Value = "True";
                XmlAttribute entityManagerMasterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
                entityManagerMasterPageAttribute.Value = "<default>";

                // Caption and description both receive the stripped transaction name, "Invoice" in
                // the example above.
                XmlAttribute entityManagerCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
                entityManagerCaptionAttribute.Value = prefixLessSearchTag;
                XmlAttribute entityManagerDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                entityManagerDescriptionAttribute.Value = prefixLessSearchTag;
                entityManagerNode.Attributes.Append(entityManagerNameAttribute);
                entityManagerNode.Attributes.Append(entityManagerBackToWorkWithAttribute);
                entityManagerNode.Attributes.Append(entityManagerMasterPageAttribute);
                entityManagerNode.Attributes.Append(entityManagerCaptionAttribute);
                entityManagerNode.Attributes.Append(entityManagerDescriptionAttribute);

                // Appending puts entityManager after every existing child of the instance element.
                instanceNode.AppendChild(entityManagerNode);
            }
        }

        /// <summary>
        /// Passes the same attribute pair, "name" and "basedOn", to the inherited helper for
        /// parameter elements under selection, tab and view at any depth.
        /// </summary>
        public void ConverParameters(XmlDocument instanceFile)
        {
            // Convert Selection Parameters.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            // Convert Tab Parameters.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            // Convert View Parameters.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// The attribute is created through the node's owner document, so it belongs to the same
        /// document. XmlAttributeCollection.Append replaces any attribute with the same name and
        /// moves it to the end, so repeated calls leave one attribute holding the last value.
        /// </summary>
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute sourceAttribute;
            sourceAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            sourceAttribute.Value = attributeValue;

            currentNode.Attributes.Append(sourceAttribute);
        }

        /// <summary>
        /// Compares the lowercased value, so "Go To View" maps to "EntityManager" and "Continue in
        /// Transaction" maps to "Return to Caller". Any other value, such as "Stay", comes back
        /// unchanged with its original casing. The named attribute must exist on instanceNode.
        /// </summary>
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (((string)instanceNode.Attributes[property].Value).ToLower(CultureInfo.CurrentCulture) == "go to view")
            {
                return "EntityManager";
            }
            if (((string)instanceNode.Attributes[property].Value).ToLower(CultureInfo.CurrentCulture) ==
                "continue in transaction")
            {
                return "Return to Caller";
            }
            return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// The instance's updateTransaction value is rewritten before it is copied, so the
        /// transaction element receives the translated value. Both comparisons are exact and
        /// case-sensitive.
        /// </summary>
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // "Apply K2BWW Style" is switched silently. "Do not update" is also switched, and a
            // warning is logged against the transaction element. Any other value passes through
            // untouched.
            if (((string)instanceNode.Attributes["updateTransaction"].Value).Equals("Apply K2BWW Style"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            if (((string)instanceNode.Attributes["updateTransaction"].Value).Equals("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            // FixPropertyValue is given "transaction", the target name of the RenameAttribute call
            // just before it, so the two calls stay in this order.
            RenameAttribute(transactionNode, "name", "transaction");
            FixPropertyValue(transactionNode, "transaction", ObjClass.Transaction);
            // generateSlotsForFK is copied verbatim, while the three after* values go through
            // AfterNavigationValue. Because Append replaces same-named attributes, any existing
            // values of these five on transactionNode are overwritten.
            this.AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
            this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
            this.AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            this.AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            this.AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            // The parameters attribute of the transaction element is handed to the inherited
            // helper last, after the other attributes are in place.
            FixPropertiesValueBasedOnReference(transactionNode, "parameters");

        }
    }
}
