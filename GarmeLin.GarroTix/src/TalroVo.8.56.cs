/*
 * Rewrites a pattern instance XmlDocument in place through separate public passes that a caller
 * runs on the same document. One pass appends " = K2BBoolean.True" to conditions that are a lone
 * udp call. Another inserts a default entityManager element when none exists. A third hands
 * parameter paths to an inherited helper. The last normalizes updateTransaction on an instance
 * node and copies it, with other remapped properties, onto a transaction element through the small
 * attribute and navigation helpers.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Derives from PatternImportHelper, from which LogInstanceWarning, RenameAttribute,
    /// FixKBObjectReference, FixVariableBasedOnProperty and AddDependenciesFromParameters are
    /// called; the class declares no fields.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Checks the condition attribute of every tab, action and actionInCombo element, and five
        /// condition attributes of every modes element. After trimming, a value must be a udp call
        /// ending in ")": either qualified, with a letter first and no spaces before ".udp(", or
        /// bare, starting with "udp(". The suffix is appended to the untrimmed original, so
        /// "Person.udp(&amp;Id)" becomes "Person.udp(&amp;Id) = K2BBoolean.True". That result no
        /// longer ends in ")", so a second run leaves it unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(System.Xml.XmlDocument instanceFile)
        {
            string visitCondition;
            visitCondition = "";
            #region ReplaceUDPConditionInTabConditions
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//tab"))
            {
                // Each tab, action and actionInCombo element is expected to carry a condition
                // attribute. For a missing one the indexer yields null, and since this read is not
                // inside a try block, the exception ends the whole pass.
                visitCondition = node.Attributes["condition"].Value;
                visitCondition = visitCondition.Trim();
                // Matching is case-sensitive, so "UDP(x)" is left alone. Trailing text after the
                // closing parenthesis, as in "udp(x) and &y", also prevents a match.
                if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            #endregion ReplaceUDPConditionInTabConditions
            #region ReplaceUDPConditionInActionConditions
            foreach (XmlNode actionNode in instanceFile.DocumentElement.SelectNodes("//action"))
            {
                visitCondition = actionNode.Attributes["condition"].Value;
                visitCondition = visitCondition.Trim();
                if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            visitCondition = "";
            #endregion ReplaceUDPConditionInActionConditions
            #region ReplaceUDPConditionInActionToCombo
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
            {
                visitCondition = node.Attributes["condition"].Value;
                visitCondition = visitCondition.Trim();
                if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            visitCondition = "";
            #endregion ReplaceUDPConditionInActionToCombo
            #region ReplaceUDPConditionInModeConditions
            // Each mode condition sits in its own try block, so a modes element lacking
            // DeleteCondition still has DisplayCondition and ReportCondition checked. The empty
            // catch discards the failure caused by the missing attribute.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//modes"))
            {
                try
                {
                    visitCondition = node.Attributes["InsertCondition"].Value;
                    visitCondition = visitCondition.Trim();
                    if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {

                }
                try
                {
                    visitCondition = node.Attributes["UpdateCondition"].Value;
                    visitCondition = visitCondition.Trim();
                    if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {

                }
                try
                {
                    visitCondition = node.Attributes["DeleteCondition"].Value;
                    visitCondition = visitCondition.Trim();
                    if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {

                }
                try
                {
                    visitCondition = node.Attributes["DisplayCondition"].Value;
                    visitCondition = visitCondition.Trim();
                    if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {

                }
                try
                {
                    visitCondition = node.Attributes["ReportCondition"].Value;
                    visitCondition = visitCondition.Trim();
                    if (System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || System.Text.RegularExpressions.Regex.IsMatch(visitCondition, "^udp\\(.*\\)\\s*$"))
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {

                }
            }
            #endregion ReplaceUDPConditionInModeConditions
        }

        /// <summary>
        /// Returns without changes if an entityManager element exists anywhere in the document.
        /// Otherwise it builds entityManager &gt; components &gt; general and appends it as the
        /// last child of the first instance element. The caption and description are taken from the
        /// first transaction element's name attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEntityManager(System.Xml.XmlDocument instanceFile)
        {
            //nothing to do when the instance already has an entity manager
            if (instanceFile.DocumentElement.SelectSingleNode("//entityManager") != null)
                return;
            string transactionName = instanceFile.DocumentElement.SelectSingleNode("//transaction").Attributes["name"].Value;
            // Keeps the text after the first colon, then drops the final character, so "T:Orders1"
            // gives "Orders1" and then "Orders". With no colon, IndexOf returns -1 and the whole
            // value is kept. A value whose only colon is its last character leaves an empty
            // string, and Remove(-1) throws.
            transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
            transactionName = transactionName.Remove(transactionName.Length - 1);
            //Generate default general node and subnodes
            XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            // Attributes are created with an empty namespace and appended in code order, which is
            // the order they are written out.
            XmlAttribute generalNamelAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
            // The value is stored unescaped, and XmlAttribute escapes the angle brackets on
            // save, so the serialized text reads back as "<default>".
            generalNamelAtt.Value = "<default>";
            XmlAttribute generalCodeAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
            generalCodeAtt.Value = "General";
            XmlAttribute generalDescAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
            generalDescAtt.Value = "General";
            generalNode.Attributes.Append(generalNamelAtt);
            generalNode.Attributes.Append(generalCodeAtt);
            generalNode.Attributes.Append(generalDescAtt);
            //Generate entity manager Node and subnodes
            XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            // The subtree is assembled while detached and joins the document only at the final
            // AppendChild.
            XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            componentsNode.AppendChild(generalNode);
            entityManagerNode.AppendChild(componentsNode);
            XmlAttribute entityManagerNameAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
            entityManagerNameAtt.Value = "<default>";
            XmlAttribute backToWorkWithAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
            backToWorkWithAtt.Value = "True";
            XmlAttribute entityMasterPageAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
            entityMasterPageAtt.Value = "<default>";
            XmlAttribute entityCaptionAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
            entityCaptionAtt.Value = transactionName;
            XmlAttribute entityDescAtt = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
            entityDescAtt.Value = transactionName;
            entityManagerNode.Attributes.Append(entityManagerNameAtt);
            entityManagerNode.Attributes.Append(backToWorkWithAtt);
            entityManagerNode.Attributes.Append(entityMasterPageAtt);
            entityManagerNode.Attributes.Append(entityCaptionAtt);
            entityManagerNode.Attributes.Append(entityDescAtt);
            // This is the first instance element; if there is none, SelectSingleNode returns null
            // and the append throws.
            XmlNode entityManagersNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
            entityManagersNode.AppendChild(entityManagerNode);
        }

        /// <summary>
        /// Calls the inherited FixVariableBasedOnProperty once for each of the selection, tab and
        /// view parameter paths, always with the document element and the name and basedOn
        /// attribute names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConverParameters(System.Xml.XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// Creating the attribute through OwnerDocument ties it to the node's own document.
        /// XmlAttributeCollection.Append replaces any attribute of the same name and places the new
        /// one at the end. currentNode must be an element, because Attributes is null for
        /// non-element nodes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute newAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            newAttribute.Value = attributeValue;
            currentNode.Attributes.Append(newAttribute);
        }

        /// <summary>
        /// Compares after ToLower, so "Go To View" maps to "EntityManager" and "Continue in
        /// transaction" maps to "Return to Caller". Any other value is returned as stored, keeping
        /// its case. A missing attribute makes the first access throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, String property)
        {
            if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
                return "EntityManager";
            else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
                return "Return to Caller";
            else
                return (string)instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Rewrites updateTransaction on the instance node itself before copying, so the
        /// transaction element receives the new value. Both "Do not update" and "Apply K2BWW Style"
        /// become "Apply ES Style", but only the first change logs a warning. These comparisons are
        /// exact and case-sensitive. The instance node must carry every attribute read below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(System.Xml.XmlNode instanceNode, System.Xml.XmlElement transactionNode)
        {
            if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            else if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            // FixKBObjectReference is given "transaction", the same name RenameAttribute receives
            // as its target, so these two calls keep this order.
            RenameAttribute(transactionNode, "name", "transaction");
            FixKBObjectReference(transactionNode, "transaction", ObjClass.Transaction);
            AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
            // Each after* value passes through AfterNavigationValue before it is appended.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            // Runs after every attribute of the transaction element has been set.
            AddDependenciesFromParameters(transactionNode, "parameters");
        }


    }

}
