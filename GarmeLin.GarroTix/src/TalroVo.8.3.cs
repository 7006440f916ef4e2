/*
 * Rewrites a pattern instance XML document in place during import. ReplaceUDPCondition finds
 * condition attributes on tab, action, actionInCombo and modes elements whose trimmed text is a
 * bare udp call, and appends an explicit comparison with K2BBoolean.True. AddEntityManager builds
 * an entityManager element with a single general component under the instance node, but only when
 * the document has none, and takes its caption from the transaction name. ConverParameters hands
 * the parameter nodes of selection, tab and view to FixVariableBasedOnProperty, and the last two
 * methods are small attribute helpers. The methods share no state beyond the document passed to
 * each call.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string condition;
            // Every tab must carry a condition attribute: without one the indexer yields null,
            // .Value throws, and the whole method stops, because only the modes loop catches
            // errors.
            foreach (XmlNode currentNode in instanceFile.SelectNodes("//tab"))
            {
                condition = currentNode.Attributes["condition"].Value;
                // The trimmed copy is used only for matching; the suffix is appended to the raw
                // attribute value, so its spacing and brackets are kept.
                condition = TrimWhitespacesAndBrackets(condition);
                // The first pattern takes a letter-led token ending in ".udp(...)", for example
                // "Trn.udp(&Id)". The second takes "udp(&Id)" with optional trailing spaces. "not
                // Trn.udp(1)" fails, because a space comes before ".udp", and "Trn.udp(1) and x"
                // fails, because it does not end with ')'.
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    // For example, "Trn.udp(&Id)" becomes "Trn.udp(&Id) = K2BBoolean.True".
                    currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            foreach (XmlNode currentNode3 in instanceFile.SelectNodes("//action"))
            {
                condition = currentNode3.Attributes["condition"].Value;
                condition = TrimWhitespacesAndBrackets(condition);
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    currentNode3.Attributes["condition"].Value = currentNode3.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            foreach (XmlNode currentNode4 in instanceFile.SelectNodes("//actionInCombo"))
            {
                condition = currentNode4.Attributes["condition"].Value;
                condition = TrimWhitespacesAndBrackets(condition);
                if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                {
                    currentNode4.Attributes["condition"].Value = currentNode4.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            // Each of the five mode attributes sits in its own try, so a missing attribute skips
            // only that attribute. Any other exception raised while matching it is also swallowed
            // silently.
            foreach (XmlNode currentNode5 in instanceFile.SelectNodes("//modes"))
            {
                try
                {
                    condition = currentNode5.Attributes["InsertCondition"].Value;
                    condition = TrimWhitespacesAndBrackets(condition);
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        currentNode5.Attributes["InsertCondition"].Value = currentNode5.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    condition = currentNode5.Attributes["UpdateCondition"].Value;
                    condition = TrimWhitespacesAndBrackets(condition);
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        currentNode5.Attributes["UpdateCondition"].Value = currentNode5.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    condition = currentNode5.Attributes["DeleteCondition"].Value;
                    condition = TrimWhitespacesAndBrackets(condition);
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        currentNode5.Attributes["DeleteCondition"].Value = currentNode5.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    condition = currentNode5.Attributes["DisplayCondition"].Value;
                    condition = TrimWhitespacesAndBrackets(condition);
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        currentNode5.Attributes["DisplayCondition"].Value = currentNode5.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    condition = currentNode5.Attributes["ReportCondition"].Value;
                    condition = TrimWhitespacesAndBrackets(condition);
                    if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
                    {
                        currentNode5.Attributes["ReportCondition"].Value = currentNode5.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string transactionName = "";
            // "//" makes the search start at the document root, so an entityManager anywhere in
            // the file stops the whole addition.
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
            {
                // A transaction element with a name attribute is required here; if it is missing,
                // a null is dereferenced and the method throws before anything is added.
                transactionName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
                // Keeps the text after the first ':' and then drops the final character:
                // "x:Customer;" gives "Customer;" and then "Customer". With no colon, IndexOf
                // returns -1, so the whole string is kept. If nothing follows the colon,
                // Remove(-1) throws ArgumentOutOfRangeException.
                transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
                transactionName = transactionName.Remove(transactionName.Length - 1);

                // The instance node is looked up before anything is built, but it is used only by
                // the final AppendChild; if it is absent, that call throws after the new nodes
                // were created but never attached.
                XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
                // An empty namespace URI puts the new elements and attributes in no namespace.
                XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
                XmlAttribute nameAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
                // The value is stored as this literal text; XmlAttribute escapes it again on save,
                // so it is written as "&amp;lt;default&amp;gt;".
                nameAttribute.Value = "&lt;default&gt;";
                XmlAttribute codeAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
                codeAttribute.Value = "General";
                XmlAttribute descriptionAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
                descriptionAttribute.Value = "General";
                generalNode.Attributes.Append(nameAttribute);
                generalNode.Attributes.Append(codeAttribute);
                generalNode.Attributes.Append(descriptionAttribute);
                // Resulting shape: entityManager(name, backToWorkWith, masterPage, caption,
                // description) containing components, which contains general(name, code,
                // description).
                XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                componentsNode.AppendChild(generalNode);
                entityManagerNode.AppendChild(componentsNode);

                // The entity manager gets its own attribute objects, even where the literal text
                // matches the general component's.
                XmlAttribute entityManagerNameAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
                entityManagerNameAttribute.Value = "&lt;default&gt;";
                XmlAttribute backToWorkWithAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
                backToWorkWithAttribute.Value = "True";
                XmlAttribute masterPageAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
                masterPageAttribute.Value = "&lt;default&gt;";
                XmlAttribute captionAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
                // Caption and description both take the shortened transaction name, for example
                // "Customer".
                captionAttribute.Value = transactionName;
                XmlAttribute descriptionFormAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
                descriptionFormAttribute.Value = transactionName;
                entityManagerNode.Attributes.Append(entityManagerNameAttribute);
                entityManagerNode.Attributes.Append(backToWorkWithAttribute);
                entityManagerNode.Attributes.Append(masterPageAttribute);
                entityManagerNode.Attributes.Append(captionAttribute);
                entityManagerNode.Attributes.Append(descriptionFormAttribute);
                // The new element becomes the last child of the instance node, after any existing
                // children.
                instanceNode.AppendChild(entityManagerNode);
            }
        }
        
        public void ConverParameters(XmlDocument instanceFile)
        {
            // All three calls pass the same attribute names, "name" and "basedOn"; only the
            // parameter location differs. Because each path starts with "//", it matches
            // throughout the document, not just under the root element.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute is created by the node's owner document so that it can be attached to
            // this node. Appending one whose name is already present replaces the old attribute
            // instead of duplicating it.
            XmlAttribute xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            xmlAttribute.Value = attributeValue;
            currentNode.Attributes.Append(xmlAttribute);
        }

        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // The comparison ignores case via ToLower, so "Go To View" maps to "EntityManager" and
            // "Continue in Transaction" to "Return to Caller". Any other value is returned
            // unchanged, with its original casing. A missing attribute makes the indexer return
            // null and .Value throw.
            if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
            {
                return "EntityManager";
            }
            else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
            {
                return "Return to Caller";
            }
            else
            {
                return instanceNode.Attributes[property].Value;
            }
        }
    }
}
