/*
 * Upgrades an XML pattern-instance document in place. It appends " = K2BBoolean.True" to
 * conditions that consist only of a udp(...) call, and adds a default entityManager element when
 * none exists. It passes parameter nodes to an inherited helper, and copies properties from an
 * instance node onto a transaction element, rewriting some of their values. TalroVo declares no
 * fields, so its methods share state only through the XmlDocument and nodes passed in. Within
 * UpdateTransactionNodeProperties, updateTransaction is rewritten on the instance node before it
 * is copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Patterns.Common;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Collections;
using GarmeLin.K2B.Common.Concepts;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Inherits from PatternImportHelper, which supplies FixVariableBasedOnProperty,
    /// ConvertAttribute, ConvertFen, ConvertProperties and LogInstanceWarning used below.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        #region UDP conditions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string condition = string.Empty;

            // Every tab, action and actionInCombo node must carry a "condition" attribute. A
            // missing one makes the lookup null, and the NullReferenceException leaves the method,
            // because these three loops have no try/catch.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes(@"//tab"))
            {
                condition = node.Attributes["condition"].Value;
                // The trimmed copy is used only for the regex test, and the suffix is appended to
                // the stored untrimmed value, so " udp(X) " becomes " udp(X)  = K2BBoolean.True".
                condition = condition.Trim();

                // The first pattern needs the whole condition to be an ASCII letter, a run of
                // non-space characters, ".udp(", then an argument whose parentheses balance. Group
                // d is pushed on each "(" and popped on each ")", and (?(d)(?!)) fails if any stay
                // open. The second pattern accepts a condition starting directly with "udp(".
                // "Ctx.udp(F(1))" matches, while "udp(A) and B" does not, because text follows the
                // closing parenthesis.
                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
                else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
            }

            // Action nodes get the same two-pattern test and suffix as tabs.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes(@"//action"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.Trim();

                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
                else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
            }

            // actionInCombo nodes get the same two-pattern test and suffix as tabs.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes(@"//actionInCombo"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.Trim();

                if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
                else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                    node.Attributes["condition"].Value += " = K2BBoolean.True";
            }

            // A modes node may carry up to five condition attributes. Each is handled in its own
            // try, so a missing attribute, or any other exception, skips only that attribute and
            // the rest are still checked.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes(@"//modes"))
            {
                try
                {
                    condition = node.Attributes["InsertCondition"].Value;
                    condition = condition.Trim();

                    if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                        node.Attributes["InsertCondition"].Value += " = K2BBoolean.True";
                    else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                        node.Attributes["InsertCondition"].Value += " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["UpdateCondition"].Value;
                    condition = condition.Trim();

                    if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                        node.Attributes["UpdateCondition"].Value += " = K2BBoolean.True";
                    else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                        node.Attributes["UpdateCondition"].Value += " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["DeleteCondition"].Value;
                    condition = condition.Trim();

                    if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                        node.Attributes["DeleteCondition"].Value += " = K2BBoolean.True";
                    else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                        node.Attributes["DeleteCondition"].Value += " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["DisplayCondition"].Value;
                    condition = condition.Trim();

                    if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                        node.Attributes["DisplayCondition"].Value += " = K2BBoolean.True";
                    else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                        node.Attributes["DisplayCondition"].Value += " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["ReportCondition"].Value;
                    condition = condition.Trim();

                    if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)$"))
                        node.Attributes["ReportCondition"].Value += " = K2BBoolean.True";
                    else if (Regex.IsMatch(condition, @"^udp\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*$"))
                        node.Attributes["ReportCondition"].Value += " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region General properties

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string transactionName;
            // Runs only when no entityManager element exists anywhere in the document, so repeated
            // calls add at most one.
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
            {
                // Requires a transaction element with a name attribute; otherwise a
                // NullReferenceException is thrown before anything is added.
                transactionName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
                // For "a:Bcd", IndexOf gives 1, Substring leaves "Bcd", and Remove drops the last
                // character, giving "Bc". Without ':' IndexOf returns -1, so the whole string is
                // kept. "a:" leaves an empty string, and Remove(-1) then throws
                // ArgumentOutOfRangeException.
                transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
                transactionName = transactionName.Remove(transactionName.Length - 1);

                // The first instance element becomes the parent. If there is none, the final
                // AppendChild throws, and since nothing was attached yet the document stays
                // unchanged.
                XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

                // Builds a general component element in no namespace, which is nested under
                // components and then entityManager.
                XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
                XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                // The marker is set as plain text; XML serialization escapes it when saved.
                nameAttribute.Value = "<default>";
                XmlAttribute codeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                codeAttribute.Value = "General";
                XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                descriptionAttribute.Value = "General";

                generalNode.Attributes.Append(nameAttribute);
                generalNode.Attributes.Append(codeAttribute);
                generalNode.Attributes.Append(descriptionAttribute);


                // The new subtree is entityManager > components > general, assembled fully before
                // it is attached to the document.
                XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

                componentsNode.AppendChild(generalNode);

                entityManagerNode.AppendChild(componentsNode);

                XmlAttribute nameAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                nameAttribute2.Value = "<default>";
                XmlAttribute backToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
                backToWorkWithAttribute.Value = "True";
                XmlAttribute masterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
                masterPageAttribute.Value = "<default>";
                XmlAttribute captionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
                // Caption and description both receive the name derived above.
                captionAttribute.Value = transactionName;
                XmlAttribute descAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                descAttribute.Value = transactionName;

                entityManagerNode.Attributes.Append(nameAttribute2);
                entityManagerNode.Attributes.Append(backToWorkWithAttribute);
                entityManagerNode.Attributes.Append(masterPageAttribute);
                entityManagerNode.Attributes.Append(captionAttribute);
                entityManagerNode.Attributes.Append(descAttribute);

                // The entityManager element is added as the last child of the instance element.
                instanceNode.AppendChild(entityManagerNode);
            }
        }

        #endregion

        #region Parameters

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // The inherited helper is applied to parameters under selection, tab and view, each
            // time with "name" and "basedOn" as the attribute names.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        #endregion

        #region Transaction

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute is created from the node's owner document.
            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // calling this twice leaves one attribute holding the later value.
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // Lowercasing makes both tests case-insensitive, so "Go To View" yields
            // "EntityManager". "go to view" is checked first, so a value containing both phrases
            // also yields "EntityManager". Any other value is returned unchanged in its original
            // casing. A missing attribute throws NullReferenceException.
            if (instanceNode.Attributes[property].Value.ToLower().Contains("go to view"))
                return "EntityManager";
            else if (instanceNode.Attributes[property].Value.ToLower().Contains("continue in transaction"))
                return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Unlike AfterNavigationValue, these Contains checks are case-sensitive. Both phrases
            // become "Apply ES Style", only the "Do not update" case logs a warning, and other
            // values pass through. The rewrite changes instanceNode itself, and it must come
            // before the copy to transactionNode below.
            if (instanceNode.Attributes["updateTransaction"].Value.Contains("Apply K2BWW Style"))
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            else if (instanceNode.Attributes["updateTransaction"].Value.Contains("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES " +
                                                    "Style.");
            }

            // The inherited ConvertAttribute and ConvertFen calls run on transactionNode before
            // any of the attributes below are appended.
            ConvertAttribute(this, transactionNode, "name", "transaction");
            ConvertFen(this, transactionNode, "transaction", ObjClass.Transaction);

            // Copies the possibly rewritten updateTransaction value and, verbatim,
            // generateSlotsForFK. Both attributes must exist on instanceNode.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);

            // Each after-navigation value passes through AfterNavigationValue, so the phrases it
            // recognises are mapped and others are copied as they are.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

            // ConvertProperties runs last, with "parameters", after all the appended attributes
            // are in place.
            ConvertProperties(this, transactionNode, "parameters");
        }

        #endregion
    }
}
