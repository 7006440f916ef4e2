/*
 * Rewrites a pattern instance XML document in place so that an older instance format fits the
 * layout used at import. ReplaceUDPCondition appends " = K2BBoolean.True" to condition attributes
 * that begin with "udp". AddEntityManager inserts an entityManager element when the document has
 * none. ConverParameters hands three parameter paths to the inherited FixVariableBasedOnProperty.
 * UpdateTransactionNodeProperties copies transaction settings from the instance node onto a
 * transaction element, with AppendAttributeWithValue and AfterNavigationValue as helpers, and then
 * overwrites the instance's updateTransaction value, so a second call on the same node takes a
 * different branch.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Objects;
using Artech.Genexus.Common;
using System.Xml;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceUDPCondition(XmlDocument instanceFile)
        {
            string propertyValue;
            // Handles actions nested under any actionInCombo element; each such action is assumed
            // to carry a condition attribute, because there is no try block here.
            foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
            {
                foreach (XmlNode node2 in node.SelectNodes("action"))
                {
                    propertyValue = node2.Attributes["condition"].Value;
                    // The test is case-insensitive and ignores leading spaces, so "  UDPIsAdmin"
                    // matches and becomes "  UDPIsAdmin = K2BBoolean.True", keeping its original
                    // spacing.
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node2.Attributes["condition"].Value = node2.Attributes["condition"].Value + " = K2BBoolean.True";
                    }
                }
                propertyValue = "";
            }
            // This search also reaches the actions already handled above; they now contain
            // "K2BBoolean", so the suffix is not appended a second time.
            foreach (XmlNode node in instanceFile.SelectNodes("//action"))
            {
                propertyValue = node.Attributes["condition"].Value;
                if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                {
                    node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
                }

                propertyValue = "";

            }

            foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
            {
                // Each of the five condition attributes has its own try block, so a tab that lacks
                // InsertCondition still has its UpdateCondition and later attributes processed.
                try
                {
                    propertyValue = node.Attributes["InsertCondition"].Value;
                    if (propertyValue!="")
                    {
                        // Trimming only changes the local copy; the value written back below is
                        // built from the untrimmed attribute.
                        propertyValue = propertyValue.Trim();
                    }
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                        
                    }
                 }
                catch (Exception)
                {
                    
                }
                try
                {
                    // Same rule as InsertCondition, applied to UpdateCondition.
                    propertyValue = node.Attributes["UpdateCondition"].Value;
                    if (propertyValue != "")
                    {
                        propertyValue = propertyValue.Trim();
                    }
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                       
                    }
                }
                catch (Exception)
                {
                   
                }
                try
                {
                    // Same rule, applied to DeleteCondition.
                    propertyValue = node.Attributes["DeleteCondition"].Value;
                    if (propertyValue != "")
                    {
                        propertyValue = propertyValue.Trim();
                    }
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                        
                    }
                }
                catch (Exception)
                {
                    
                }
                try
                {
                    // Same rule, applied to DisplayCondition.
                    propertyValue = node.Attributes["DisplayCondition"].Value;
                    if (propertyValue != "")
                    {
                        propertyValue = propertyValue.Trim();
                    }
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                        
                    }
                }
                catch (Exception)
                {

                }
                try
                {
                    // Same rule, applied to ReportCondition.
                    propertyValue = node.Attributes["ReportCondition"].Value;
                    if (propertyValue != "")
                    {
                        propertyValue = propertyValue.Trim();
                    }
                    if (propertyValue.Trim().ToLower().StartsWith("udp") && !propertyValue.Contains("K2BBoolean"))
                    {
                        node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                        
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            // Only runs when no entityManager element exists anywhere, so calling this again
            // leaves the document unchanged.
            if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager"))==null)
            {
                // Requires the first instance element to have a descriptor with a name child; the
                // caption and description are derived from its text.
                string objectName = instanceFile.SelectSingleNode("//instance").SelectSingleNode("descriptor").SelectSingleNode("name").InnerText;
                // Drops a prefix up to the first colon when that colon is not at position 0, so
                // "Module:Customer_BC" becomes "Customer_BC".
                if (objectName.IndexOf(':')>0)
                {
                    objectName=objectName.Substring(objectName.IndexOf(':')+1);                
                }
                // Strips a trailing "_BC", so "Customer_BC" becomes "Customer"; a name that is
                // exactly "_BC" ends up empty.
                if (objectName.Length>2 && objectName.EndsWith("_BC"))
                {
                    objectName=objectName.Substring(0,objectName.Length-3);
                }
                // The new element goes under the first instance element, the same one whose
                // descriptor supplied the name.
                XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
                XmlElement generalNode = instanceFile.CreateElement("general");
                // The value is given unescaped. SetAttribute escapes it when the document is
                // written.
                generalNode.SetAttribute("name", "<default>");
                generalNode.SetAttribute("code", "General");
                generalNode.SetAttribute("description", "General");
                // Builds entityManager, then components, then general, with the general component
                // named like the manager.
                XmlElement entityManagerNode = instanceFile.CreateElement("entityManager");
                XmlElement componentsNode = instanceFile.CreateElement("components");
                componentsNode.AppendChild(generalNode);
                entityManagerNode.AppendChild(componentsNode);
                entityManagerNode.SetAttribute("name", "<default>");
                entityManagerNode.SetAttribute("backToWorkWith", "True");
                entityManagerNode.SetAttribute("masterPage", "<default>");
                entityManagerNode.SetAttribute("caption", objectName);
                entityManagerNode.SetAttribute("description", objectName);
                instanceNode.AppendChild(entityManagerNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // Each call targets parameters under one parent kind (selection, tab, view) and passes
            // the attribute names "name" and "basedOn" to the inherited helper.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }        

        // Appends attribute with its value to the given node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // An empty value adds no attribute at all, so the callers below skip settings that are
            // blank on the instance node.
            if (attributeValue != "")
            {
                XmlAttribute xmlAtt = currentNode.OwnerDocument.CreateAttribute(attributeName);
                xmlAtt.Value = attributeValue;
                currentNode.Attributes.Append(xmlAtt);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // Matching is case-insensitive and trimmed: " Go To View" yields "EntityManager" and
            // "continue in transaction" yields "Return to Caller".
            if (((string)instanceNode.Attributes[property].Value).ToLower().Trim().Equals("go to view"))
            {
                return "EntityManager";
            }
            else if (((string)instanceNode.Attributes[property].Value).ToLower().Trim().Equals("continue in transaction"))
            {
                return "Return to Caller";
            }
            // Any other value is returned as stored, without trimming; the attribute must exist,
            // or the indexer gives null.
            return instanceNode.Attributes[property].Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Exact, case-sensitive comparison; "apply k2bww style" would fall through to the
            // later steps without copying any settings.
            if (((String)instanceNode.Attributes["updateTransaction"].Value).Equals("Apply K2BWW Style"))
            {
                // Each value is copied only when it is non-empty. The three navigation values are
                // mapped through AfterNavigationValue first.
                AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
                AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
                AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
                AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
                SetPropertyValue(this, transactionNode, "name", "transaction");
                // objectBindingsId is not declared in this class; it comes from the base helper.
                SetPropertyValue(this, transactionNode, "parameters", objectBindingsId);                
            }
            else if (((string)instanceNode.Attributes["updateTransaction"].Value).Equals("Do not update"))
            {
                SetPropertyValue(this, transactionNode, "name", "transaction");
                // The warning text names the value that the last line of this method writes.
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            // Records the original updateTransaction value on the transaction element. This must
            // come before the next line, which overwrites the instance's value.
            AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
            instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";             
        }
    }
}
