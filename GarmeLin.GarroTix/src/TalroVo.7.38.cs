/*
 * Rewrites a pattern instance XML document in place. Each public method is a separate conversion
 * step that works on the XmlDocument or nodes passed in and keeps no state of its own.
 * ReplaceUDPCondition turns conditions made only of a udp call into explicit comparisons with
 * K2BBoolean.True. AddEntityManager inserts a default entityManager element when none exists.
 * ConverParameters and UpdateTransactionNodeProperties pass parameter and transaction nodes to
 * inherited helpers, with AfterNavigationValue and AppendAttributeWithValue supporting the
 * transaction step. No method returns a new document; callers see the changes on the objects they
 * passed.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Gets RenameAttribute, FixObjectReferences, FixParameters, FixVariableBasedOnProperty and
    /// LogInstanceWarning from its base class; the methods here only choose which nodes and
    /// attribute names go to them.
    /// </summary>
    internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {

        /// <summary>
        /// Appends " = K2BBoolean.True" to conditions that consist only of a udp call, in one of
        /// two forms: Name.udp(...), where Name starts with a letter and has no whitespace before
        /// ".udp(", or a bare udp(...). Matching runs on the trimmed text, but the suffix is added
        /// to the untrimmed value, so "Trn.udp(&amp;Id) " becomes "Trn.udp(&amp;Id)  =
        /// K2BBoolean.True". A rewritten value ends in "True", not ")", so running the method again
        /// leaves it unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string x;

            // Each tab node read here is expected to carry a condition attribute; the same holds
            // for the action and actionInCombo loops below.
            foreach (XmlNode tabNode in instanceFile.SelectNodes("//tab"))
            {
                x = tabNode.Attributes["condition"].Value;
                x = x.Trim();
                // Matching is case-sensitive, so "x.UDP(a)" and "UDP(a)" are left as they are. The
                // second pattern only needs a leading "udp(" and a final ")". Thus "udp(&A) and
                // udp(&B)" also matches and gets the suffix after the whole expression, while
                // "udp(&A) and &B" does not.
                if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    tabNode.Attributes["condition"].Value = tabNode.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                    tabNode.Attributes["condition"].Value = tabNode.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            foreach (XmlNode actionNode in instanceFile.SelectNodes("//action"))
            {
                x = actionNode.Attributes["condition"].Value;
                x = x.Trim();
                if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            foreach (XmlNode actionNode in instanceFile.SelectNodes("//actionInCombo"))
            {
                x = actionNode.Attributes["condition"].Value;
                x = x.Trim();
                if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                    actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " = K2BBoolean.True";
            }

            // A modes node holds five separate condition attributes. Each is handled in its own
            // try, so when one is missing, its lookup throws, and the other four are still
            // converted.
            foreach (XmlNode modeNode in instanceFile.SelectNodes("//modes"))
            {
                try
                {
                    x = modeNode.Attributes["InsertCondition"].Value;
                    x = x.Trim();
                    if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        modeNode.Attributes["InsertCondition"].Value = modeNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                        modeNode.Attributes["InsertCondition"].Value = modeNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception) { }
                try
                {
                    x = modeNode.Attributes["UpdateCondition"].Value;
                    x = x.Trim();
                    if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        modeNode.Attributes["UpdateCondition"].Value = modeNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                        modeNode.Attributes["UpdateCondition"].Value = modeNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception) { }
                try
                {
                    x = modeNode.Attributes["DeleteCondition"].Value;
                    x = x.Trim();
                    if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        modeNode.Attributes["DeleteCondition"].Value = modeNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                        modeNode.Attributes["DeleteCondition"].Value = modeNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception) { }
                try
                {
                    x = modeNode.Attributes["DisplayCondition"].Value;
                    x = x.Trim();
                    if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        modeNode.Attributes["DisplayCondition"].Value = modeNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                        modeNode.Attributes["DisplayCondition"].Value = modeNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception) { }
                try
                {
                    x = modeNode.Attributes["ReportCondition"].Value;
                    x = x.Trim();
                    if (Regex.IsMatch(x, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
                        modeNode.Attributes["ReportCondition"].Value = modeNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    else if (Regex.IsMatch(x, @"^udp\(.*\)\s*$"))
                        modeNode.Attributes["ReportCondition"].Value = modeNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception) { }
            }

        }

        /// <summary>
        /// Adds a default entity manager under the instance element, built from the transaction
        /// name. It does nothing when any entityManager element already exists, so repeated calls
        /// add at most one. The document needs a transaction element with a name attribute and an
        /// instance element; the new element becomes the instance element's last child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
                return;

            string transactionName = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
            // Only the text after the first colon is kept, and then the last character is dropped:
            // "Trn:Customers" gives "Customers" and then "Customer". A name with nothing after the
            // colon leaves an empty string, and the Substring call below then throws
            // ArgumentOutOfRangeException.
            if (transactionName.Contains(':'))
            {
                transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
            }
            transactionName = transactionName.Substring(0, transactionName.Length - 1);

            XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");

            // The result is entityManager(name, backToWorkWith, masterPage, caption, description)
            // containing components containing general(name, code, description), with attributes
            // in the order they are appended. The empty namespace URI puts every new node in no
            // namespace.
            XmlNode defaultComponent = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute general_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            // The value is stored as the literal marker "<default>". On save the angle brackets
            // are escaped once, so the file holds "&lt;default&gt;".
            general_attr.Value = "<default>";
            XmlAttribute general_code_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            general_code_attr.Value = "General";
            XmlAttribute general_desc_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            general_desc_attr.Value = "General";
            defaultComponent.Attributes.Append(general_attr);
            defaultComponent.Attributes.Append(general_code_attr);
            defaultComponent.Attributes.Append(general_desc_attr);

            XmlNode entityMgrNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            components.AppendChild(defaultComponent);
            entityMgrNode.AppendChild(components);

            XmlAttribute entmgr_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            entmgr_attr.Value = "<default>";
            XmlAttribute entmgr_back_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            entmgr_back_attr.Value = "True";
            XmlAttribute entmgr_master_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            entmgr_master_attr.Value = "<default>";
            XmlAttribute entmgr_caption_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            // Caption and description both take the shortened transaction name.
            entmgr_caption_attr.Value = transactionName;
            XmlAttribute entmgr_description_attr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            entmgr_description_attr.Value = transactionName;
            entityMgrNode.Attributes.Append(entmgr_attr);
            entityMgrNode.Attributes.Append(entmgr_back_attr);
            entityMgrNode.Attributes.Append(entmgr_master_attr);
            entityMgrNode.Attributes.Append(entmgr_caption_attr);
            entityMgrNode.Attributes.Append(entmgr_description_attr);

            instanceNode.AppendChild(entityMgrNode);
        }

        /// <summary>
        /// The three calls differ only in the XPath, covering parameters under selection, tab and
        /// view elements, and all pass the same "name" and "basedOn" attribute names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// Creates the attribute through the node's owner document so it can be attached to that
        /// node. XmlAttributeCollection.Append removes an existing attribute of the same name
        /// first, so calling this for a name already present replaces its value and moves it to the
        /// end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute xn;
            xn = (XmlAttribute)currentNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, attributeName, "");
            xn.Value = attributeValue;
            currentNode.Attributes.Append(xn);
        }

        /// <summary>
        /// Maps two after-navigation settings case-insensitively: "Go To View" gives
        /// "EntityManager" and "continue in transaction" gives "Return to Caller". Any other value
        /// is returned unchanged, in its original casing. The attribute must exist on the node.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view") return "EntityManager";
            if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction") return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// Copies transaction settings from the instance element onto the transaction node. The
        /// instance's updateTransaction is rewritten in place first, so either old value ends up as
        /// "Apply ES Style" on both nodes. The two checks run in sequence, and after the first
        /// rewrite the second no longer matches, so only "Do not update" logs a warning. These
        /// comparisons are case-sensitive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            // FixObjectReferences is given the attribute name that RenameAttribute receives as its
            // target, so it runs after the rename.
            RenameAttribute(transactionNode, "name", "transaction");
            FixObjectReferences(transactionNode, "transaction", ObjClass.Transaction);
            // Values are read from the instance element after the rewrite above.
            // generateSlotsForFK is copied as is, and the three after-navigation values go through
            // AfterNavigationValue.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            FixParameters(transactionNode, "parameters");
        }
    }
}
