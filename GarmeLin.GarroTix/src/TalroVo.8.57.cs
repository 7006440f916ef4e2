/*
 * Upgrades a pattern instance XML document in place, one concern per public method. Conditions
 * that are bare UDP calls get an explicit " = K2BBoolean.True" comparison. An entityManager block
 * is created when none exists. Parameter nodes go to an inherited fixer. Transaction settings are
 * copied from an instance node onto a transaction element, with old values mapped to new ones. No
 * fields are shared, so all state lives in the XML passed in, and only
 * UpdateTransactionNodeProperties calls other methods of this class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// FixVariableBasedOnProperty, LogInstanceWarning, AddAttributeWithDefaultValue,
    /// GenerateNodeFromObject and ManageParametersNode are called here but come from
    /// PatternImportHelper.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// After leading whitespace is trimmed, a value matches either as a letter-led token ending
        /// in ".udp(...)" with nothing after the last ")", or as "udp(...)" with optional trailing
        /// whitespace. The suffix is appended to the untrimmed original. For example,
        /// "Customer.udp(&amp;Id)" becomes "Customer.udp(&amp;Id) = K2BBoolean.True", and a second
        /// run leaves it alone because it no longer ends in ")".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string str = null;
            str = "";
            // There is no try block here, so a tab without a condition attribute gets null from
            // the indexer and the .Value read throws, leaving earlier nodes already changed.
            foreach (XmlNode xmlNode1 in instanceFile.SelectNodes("//tab"))
            {
                str = xmlNode1.Attributes["condition"].Value;
                str = str.TrimStart();
                // \S* allows no spaces and the first character must be an ASCII letter, so
                // "&Obj.udp(x)" and "a and B.udp(x)" stay unchanged, as does a qualified call
                // followed by trailing spaces. Matching is case-sensitive, so "UDP(" is never
                // rewritten.
                if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            // Action nodes get the same rewrite, and each must carry a condition attribute.
            foreach (XmlNode xmlNode1 in instanceFile.SelectNodes("//action"))
            {
                str = xmlNode1.Attributes["condition"].Value;
                str = str.TrimStart();
                if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            str = "";
            foreach (XmlNode xmlNode1 in instanceFile.SelectNodes("//actionInCombo"))
            {
                str = xmlNode1.Attributes["condition"].Value;
                str = str.TrimStart();
                if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
                else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                    xmlNode1.Attributes["condition"].Value = xmlNode1.Attributes["condition"].Value + " = K2BBoolean.True";
            }
            str = "";
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//modes"))
            {
                // Each mode attribute has its own try block, so a modes element missing
                // UpdateCondition still has its Delete, Display and Report conditions processed.
                try
                {
                    str = xmlNode.Attributes["InsertCondition"].Value;
                    str = str.TrimStart();
                    if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        xmlNode.Attributes["InsertCondition"].Value = xmlNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                        xmlNode.Attributes["InsertCondition"].Value = xmlNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
                try
                {
                    str = xmlNode.Attributes["UpdateCondition"].Value;
                    str = str.TrimStart();
                    if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        xmlNode.Attributes["UpdateCondition"].Value = xmlNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                        xmlNode.Attributes["UpdateCondition"].Value = xmlNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
                try
                {
                    str = xmlNode.Attributes["DeleteCondition"].Value;
                    str = str.TrimStart();
                    if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        xmlNode.Attributes["DeleteCondition"].Value = xmlNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                        xmlNode.Attributes["DeleteCondition"].Value = xmlNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
                try
                {
                    str = xmlNode.Attributes["DisplayCondition"].Value;
                    str = str.TrimStart();
                    if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        xmlNode.Attributes["DisplayCondition"].Value = xmlNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                        xmlNode.Attributes["DisplayCondition"].Value = xmlNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
                try
                {
                    str = xmlNode.Attributes["ReportCondition"].Value;
                    str = str.TrimStart();
                    if (System.Text.RegularExpressions.Regex.IsMatch(str, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                        xmlNode.Attributes["ReportCondition"].Value = xmlNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    else if (System.Text.RegularExpressions.Regex.IsMatch(str, "^udp\\(.*\\)\\s*$"))
                        xmlNode.Attributes["ReportCondition"].Value = xmlNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs only when no entityManager exists anywhere, so repeated calls add one block at
        /// most.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string N = null;
            if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
            {
                // Caption text is the first transaction name after its first ':' with the last
                // character dropped, so "x:Customer]" gives "Customer". With no ':', IndexOf
                // returns -1 and only the last character goes. An empty remainder makes Remove(-1)
                // throw.
                N = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
                N = N.Substring(N.IndexOf(':') + 1);
                N = N.Remove(N.Length - 1);
                // The block goes last under the first instance element in document order, and
                // AppendChild throws if there is none.
                XmlNode newChild1 = instanceFile.SelectSingleNode("//instance");
                XmlElement xmlElement = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
                XmlAttribute attribute1 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                // The value is set through the DOM, so it is escaped when saved and reads back
                // as "<default>".
                attribute1.Value = "<default>";
                XmlAttribute attribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                attribute2.Value = "General";
                XmlAttribute attribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                attribute3.Value = "General";
                xmlElement.Attributes.Append(attribute1);
                xmlElement.Attributes.Append(attribute2);
                xmlElement.Attributes.Append(attribute3);
                // The structure is entityManager > components > general, where general has name
                // "<default>" and code and description "General".
                XmlElement newChild2 = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                XmlElement newChild3 = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                newChild3.AppendChild(xmlElement);
                newChild2.AppendChild(newChild3);
                // entityManager gets name and masterPage "<default>", backToWorkWith "True", and
                // the trimmed transaction name as both caption and description.
                XmlAttribute attribute4 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                attribute4.Value = "<default>";
                XmlAttribute attribute5 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
                attribute5.Value = "True";
                XmlAttribute attribute6 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
                attribute6.Value = "<default>";
                XmlAttribute attribute7 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
                attribute7.Value = N;
                XmlAttribute attribute8 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                attribute8.Value = N;
                newChild2.Attributes.Append(attribute4);
                newChild2.Attributes.Append(attribute5);
                newChild2.Attributes.Append(attribute6);
                newChild2.Attributes.Append(attribute7);
                newChild2.Attributes.Append(attribute8);
                newChild1.AppendChild(newChild2);
            }
        }

        /// <summary>
        /// The document element is the context node, and "name" and "basedOn" are passed as the
        /// attribute names for all three parameter paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        /// <summary>
        /// The attribute comes from the node's owner document so it can be attached.
        /// XmlAttributeCollection.Append replaces a same-named attribute, so a value set earlier
        /// under that name is overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }

        /// <summary>
        /// The comparison uses the lowercased value, so "Go To View" maps to "EntityManager" and
        /// "Continue in Transaction" to "Return to Caller". Any other value keeps its original
        /// casing, and a missing attribute throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            string str = null;
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
                str = "EntityManager";
            else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
                str = "Return to Caller";
            return str != null ? str : instanceNode.Attributes[property].Value;
        }

        /// <summary>
        /// updateTransaction is normalised first and written back onto the instance node, so the
        /// later copy carries "Apply ES Style" and a second call logs nothing. Matching is exact
        /// and case-sensitive. Only "Do not update" logs a warning, against the transaction
        /// element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            AddAttributeWithDefaultValue(transactionNode, "name", "transaction");
            GenerateNodeFromObject(transactionNode, "transaction", ObjClass.Transaction);
            // generateSlotsForFK and the three after* attributes must exist on the instance node,
            // or the .Value reads throw after the inherited helpers have already run.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
            ManageParametersNode(transactionNode, "parameters");
        }
    }
}
