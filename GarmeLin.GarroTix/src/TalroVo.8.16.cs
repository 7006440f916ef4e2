/*
 * Rewrites an imported pattern instance, held in an XmlDocument, in place. ReplaceUDPCondition
 * appends " = SELDAZOBoolean.True" to conditions that are bare udp(...) calls on tab, action,
 * actionInCombo and modes nodes. AddEntityManager builds a default entityManager block under the
 * instance node. ConverParameters and UpdateTransactionNodeProperties pass their work to helpers
 * inherited from PatternImportHelper. The class keeps no fields, so every method works only on the
 * document or nodes handed to it, and AfterNavigationValue and AppendAttributeWithValue are the
 * pieces UpdateTransactionNodeProperties uses to copy instance settings onto the transaction node.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

using System.Xml;
namespace GarmeLin.GarroTix
{
    using System.Diagnostics.CodeAnalysis;
    using GarmeLin.SELDAZO.Actions;
    using Jalnora.Packages.Patterns.Custom;
    using Jalnora.Udm.Framework.Models;
    using Jalnora.Common.Helpers.Structure;

    /// <summary>
    /// FixVariableBasedOnProperty, LogInstanceWarning, SetAttributeValue, RenameNodes and
    /// RemoveCollection are not declared here and are reached through the PatternImportHelper base
    /// class.
    /// </summary>
    [SuppressMessage("critical", "CA5366:UseXmlReaderForXPathNavigator", Justification = "Pattern import process and not external user input.")]
    [SuppressMessage("critical", "CA5367:OnlyUseXmlUrlResolverWithXslTransform", Justification = "For now until we find way to work around this.")]
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Scans four node kinds in turn and tests each condition text against two patterns; a
        /// match gets the boolean comparison appended, so a call used as a condition becomes an
        /// explicit equality test, and non-matching text is left untouched.
        /// </summary>
        [SuppressMessage("csharpsquid", "S3776:CognitivComplexity should'n be exceeded", Justification = "Not applicable to ES pattern")]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string condition = "";
            // The first pattern matches a qualified call such as "obj.udp(a)", with no spaces
            // before ".udp(" and ending exactly in ")". The second matches a bare call such as
            // "udp(a)", optionally followed by trailing whitespace.
            string[] conditionExpressions = { "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$", "^udp\\(.*\\)\\s*$"};

            foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
            {
                // Tab nodes must carry a condition attribute; without one, Attributes["condition"]
                // yields null and reading Value throws, which ends the whole method.
                condition = node.Attributes["condition"].Value;
                // The lowered copy is used only for matching, so "Obj.Udp(X)" matches the first
                // pattern while the stored text keeps its case and becomes "Obj.Udp(X) =
                // SELDAZOBoolean.True".
                condition = condition.ToLower();
                
                // The continue keeps the suffix from being appended twice. A condition can only
                // gain " = SELDAZOBoolean.True" once per pass, but running this method again on
                // converted output appends nothing more because the text no longer ends in ")".
                if (Regex.IsMatch(condition, conditionExpressions[0]))
                {
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                    continue;
                }

                // Because trailing whitespace is allowed here, "udp(a)  " becomes "udp(a)   =
                // SELDAZOBoolean.True", spaces kept.
                if ( Regex.IsMatch(condition, conditionExpressions[1]))
                {
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                }
            }

            // Action and actionInCombo nodes follow the same rule as tabs, including the need for
            // a condition attribute on each node.
            foreach (XmlNode node in instanceFile.SelectNodes("//action"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.ToLower();

                if (Regex.IsMatch(condition, conditionExpressions[0]))
                {
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                    continue;
                }
                
                if (Regex.IsMatch(condition, conditionExpressions[1]))
                { 
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                }
            }

            condition = "";

            foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
            {
                condition = node.Attributes["condition"].Value;
                condition = condition.ToLower();

                if (Regex.IsMatch(condition, conditionExpressions[0]))
                {
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                    continue;
                }

                if (Regex.IsMatch(condition, conditionExpressions[1]))
                {
                    node.Attributes["condition"].Value = string.Concat(node.Attributes["condition"].Value, " = SELDAZOBoolean.True");
                }
            }

            condition = "";

            foreach (XmlNode node in instanceFile.SelectNodes("//modes"))
            {
                // A modes node may lack any of the five condition attributes; the null lookup then
                // throws inside this try and is swallowed, and since every attribute has its own
                // try, a missing InsertCondition does not skip UpdateCondition or the rest.
                try
                {
                    condition = node.Attributes["InsertCondition"].Value;
                    condition = condition.ToLower();

                    // Joining both patterns with || appends the suffix at most once even for text
                    // such as "udp(x).udp(y)", which matches both.
                    if (Regex.IsMatch(condition, conditionExpressions[0]) || Regex.IsMatch(condition, conditionExpressions[1]))
                    {
                        node.Attributes["InsertCondition"].Value = string.Concat(node.Attributes["InsertCondition"].Value, " = SELDAZOBoolean.True");
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["UpdateCondition"].Value;
                    condition = condition.ToLower();

                    if (Regex.IsMatch(condition, conditionExpressions[0]) || Regex.IsMatch(condition, conditionExpressions[1]))
                    {
                        node.Attributes["UpdateCondition"].Value = string.Concat(node.Attributes["UpdateCondition"].Value, " = SELDAZOBoolean.True");
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["DeleteCondition"].Value;
                    condition = condition.ToLower();

                    if (Regex.IsMatch(condition, conditionExpressions[0]) || Regex.IsMatch(condition, conditionExpressions[1]))
                    {
                        node.Attributes["DeleteCondition"].Value = string.Concat(node.Attributes["DeleteCondition"].Value, " = SELDAZOBoolean.True");
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["DisplayCondition"].Value;
                    condition = condition.ToLower();

                    if (Regex.IsMatch(condition, conditionExpressions[0]) || Regex.IsMatch(condition, conditionExpressions[1]))
                    {
                        node.Attributes["DisplayCondition"].Value = string.Concat(node.Attributes["DisplayCondition"].Value, " = SELDAZOBoolean.True");
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    condition = node.Attributes["ReportCondition"].Value;
                    condition = condition.ToLower();

                    if (Regex.IsMatch(condition, conditionExpressions[0]) || Regex.IsMatch(condition, conditionExpressions[1]))
                    {
                        node.Attributes["ReportCondition"].Value = string.Concat(node.Attributes["ReportCondition"].Value, " = SELDAZOBoolean.True");
                    }
                }
                catch (Exception)
                {
                }
            }
        }
   
        /// <summary>
        /// Returns at once if an entityManager element already exists anywhere, so repeated calls
        /// add no second block. Needs a transaction node with a name attribute and an instance
        /// node.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "instanceFile.SelectSingleNode(System.String)+14", Justification = "Everything is properly controlled.")]
		public void AddEntityManager(XmlDocument instanceFile)
        {
            if (instanceFile.SelectSingleNode("//entityManager") != null)
            {
                return;
            }

            var objName = instanceFile.SelectSingleNode("//transaction").Attributes["name"].Value;
            // Only the first colon counts: "ns:Customers" gives "Customers", and "a:b:c" gives
            // "b:c".
            if (objName.IndexOf(':') >= 0)
            {
                objName = objName.Substring(objName.IndexOf(':') + 1);
            }
            // Drops the final character, so "Customers" gives the caption "Customer"; a name that
            // is empty after the colon makes Substring throw.
            var app_name = objName.Substring(0, objName.Length - 1);

            // Selects the first instance node in document order; the finished entityManager is
            // appended as its last child.
            var genIns = instanceFile.SelectSingleNode("//instance");
            //Create and append the general section of the new form
            var general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            var nodeAttributeName = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            // The value holds the marker text itself. When the document is saved, the angle
            // brackets are escaped.
            nodeAttributeName.Value= "<default>";
            var nodeAttributeCode = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            nodeAttributeCode.Value = "General";
            var nodeAttributeDescription = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            nodeAttributeDescription.Value = "General";

            // CreateNode with XmlNodeType.Attribute returns an XmlAttribute, which is what makes
            // these casts valid.
            general.Attributes.Append((XmlAttribute)nodeAttributeName);
            general.Attributes.Append((XmlAttribute)nodeAttributeCode);
            general.Attributes.Append((XmlAttribute)nodeAttributeDescription);

            // Create and append the entityManager with all the required attributes
            var entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            var components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

            // Resulting shape: entityManager holds components, which holds general, with name,
            // code and description attributes on general.
            components.AppendChild(general);            
            entityManager.AppendChild(components);
            
            var nodeAttributeEM = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            nodeAttributeEM.Value= "<default>";
            // These five attributes are set only on the entityManager element; caption and
            // description both take the derived name.
            var nodeAttributeBtwe = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            nodeAttributeBtwe.Value= "True";
            var nodeAttributeMaster = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            nodeAttributeMaster.Value= "<default>";
            var nodeAttributeCaption = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            nodeAttributeCaption.Value= app_name;
            var nodeAttributeDescr = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            nodeAttributeDescr.Value= app_name;
            entityManager.Attributes.Append((XmlAttribute)nodeAttributeEM);
            entityManager.Attributes.Append((XmlAttribute)nodeAttributeBtwe);
            entityManager.Attributes.Append((XmlAttribute)nodeAttributeMaster);
            entityManager.Attributes.Append((XmlAttribute)nodeAttributeCaption);
            entityManager.Attributes.Append((XmlAttribute)nodeAttributeDescr);

            // Append the previous entityManager inside the instance file
            genIns.AppendChild(entityManager);
        }
        /// <summary>
        /// Runs the same inherited fix over parameters of selection, tab and view nodes, passing
        /// name and basedOn as the attribute names each time.
        /// </summary>
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// Creates the attribute through the node's owner document so it can join that node.
        /// XmlAttributeCollection.Append removes any existing attribute of the same name first, so
        /// this also overwrites a value.
        /// </summary>
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }
        
        /// <summary>
        /// Compares the trimmed value exactly and case-sensitively: " go to view " maps to
        /// "EntityManager" and "continue in transaction" to "Return to Caller", while "Go to view"
        /// or any other text comes back unchanged and untrimmed.
        /// </summary>
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (instanceNode.Attributes[property].Value.Trim().Equals("go to view"))
                return "EntityManager";
            if (instanceNode.Attributes[property].Value.Trim().Equals("continue in transaction"))
                return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Normalises updateTransaction on the instance node, then has the inherited helpers act on
        /// the transaction node, and finally copies five instance settings onto it. The instance
        /// node must have updateTransaction, generateSlotsForFK, afterInsert, afterUpdate and
        /// afterDelete, or a lookup returns null and throws.
        /// </summary>
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // The two mappings test different source values, so at most one of them fires, and
            // both leave "Apply ES Style".
            if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";                
            }
            if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                // Only the "Do not update" case is logged, because it overrides an explicit choice
                // to leave the transaction as it is.
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            SetAttributeValue(transactionNode, "name", "transaction");
            RenameNodes(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
            // Reads the value after the rewrite above, so the transaction node receives "Apply ES
            // Style" for both mapped inputs and any other value as it was.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            // The after-navigation values pass through AfterNavigationValue, so the phrases "go to
            // view" and "continue in transaction" arrive renamed.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            RemoveCollection(transactionNode, "parameters");
        }        
    }
}
