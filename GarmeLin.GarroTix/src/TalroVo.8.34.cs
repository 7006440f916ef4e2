/*
 * Converts a pattern instance XML document in place into a newer layout. AddEntityManager appends
 * an entityManager element to the first instance element. The other public methods rewrite
 * parameters, the transaction node and each level's selection and view nodes. Several members are
 * used here but not declared, such as currentModel, mainTransactionName, oldSettingsFile,
 * obsoleteObjects, LogInstanceWarning and RenameAttribute, so they come from PatternImportHelper.
 * LevelNodeIsSuborLevel and ConvertLevelNode rely on the inherited mainTransactionName field
 * already being set; AddEntityManager instead works from its own local of that name.
 */
using System;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Add the entity manager as a child of the pattern (CompInterface) node if it does not exist
        /// </summary>
        public void AddEntityManager(XmlDocument instanceFile)
        {
            // Returns early if an entityManager element exists anywhere in the document, so
            // calling this twice adds only one.
            if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) != null)
                return;
            // Reads the name of the first transaction element in the document; a missing element
            // or name attribute throws here.
            string mainTransactionName = instanceFile.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
            // Everything up to and including the first colon is dropped, then the last character
            // is cut, so "Module:Invoices" becomes "Invoices" and then "Invoice".
            if (mainTransactionName.IndexOf(':') >= 0)
                mainTransactionName = mainTransactionName.Substring(mainTransactionName.IndexOf(':')+1);
            mainTransactionName = mainTransactionName.Substring(0, mainTransactionName.Length - 1);
            // Despite the variable name, this selects instance elements, and only the first one
            // receives the new node.
            XmlNodeList transactionNodeList = instanceFile.SelectNodes("//instance");
            // general node
            XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute nameGeneralAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
            nameGeneralAttribute.Value = "<default>";
            XmlAttribute codeGeneralAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
            codeGeneralAttribute.Value = "General";
            XmlAttribute descriptionGeneralAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
            descriptionGeneralAttribute.Value = "General";
            generalNode.Attributes.Append(nameGeneralAttribute);
            generalNode.Attributes.Append(codeGeneralAttribute);
            generalNode.Attributes.Append(descriptionGeneralAttribute);
            // entity manager node
            XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            // InsertBefore with a null reference node appends the child as the last one.
            componentsNode.InsertBefore(generalNode, null);
            entityManagerNode.InsertBefore(componentsNode, null);
            // entity manager attributes
            XmlAttribute entityManagerNameAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
            entityManagerNameAttribute.Value = "<default>";
            XmlAttribute backToWorkWithEntityManagerAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
            backToWorkWithEntityManagerAttribute.Value = "True";
            XmlAttribute masterPageEntityManagerAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
            masterPageEntityManagerAttribute.Value = "<default>";
            XmlAttribute captionEntityManagerAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
            captionEntityManagerAttribute.Value = mainTransactionName;
            XmlAttribute descriptionEntityManagerAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
            descriptionEntityManagerAttribute.Value = mainTransactionName;
            entityManagerNode.Attributes.Append(entityManagerNameAttribute);
            entityManagerNode.Attributes.Append(backToWorkWithEntityManagerAttribute);
            entityManagerNode.Attributes.Append(masterPageEntityManagerAttribute);
            entityManagerNode.Attributes.Append(captionEntityManagerAttribute);
            entityManagerNode.Attributes.Append(descriptionEntityManagerAttribute);
            // The finished entityManager, holding components and general, is appended as the last
            // child of the first instance element.
            transactionNodeList[0].InsertBefore(entityManagerNode, null);
        }
        public void ConverParameters(XmlDocument instanceFile)
        {
            XmlElement instanceNode = instanceFile.DocumentElement;
            // Each path starts with "//", so it matches parameters anywhere in the document, not
            // only under instanceNode.
            FixVariableBasedOnProperty(instanceNode, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceNode, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceNode, "//view/parameters/parameter", "name", "basedOn");
        }
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute comes from the node's owning document; an attribute with the same name
            // already on the node is replaced by Append.
            XmlAttribute currentAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            currentAttribute.Value = attributeValue;
            currentNode.Attributes.Append(currentAttribute);
        }
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // Only the two old navigation phrases are mapped, compared case-insensitively; any
            // other value is returned with its original casing, and a missing attribute throws.
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
                return "EntityManager";
            if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
                return "Return to Caller";

            return instanceNode.Attributes[property].Value;
        }
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Both "Apply K2BWW Style" and "Do not update" become "Apply ES Style", but only the
            // second logs a warning; the comparisons are case-sensitive.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            else if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            // The rename must precede ProcessObjectReference, which reads the reference from the
            // new "transaction" attribute.
            RenameAttribute(transactionNode, "name", "transaction");
            ProcessObjectReference(transactionNode, "transaction", ObjClass.Transaction);
            // This copies the value already rewritten on instanceNode above, so the mapping must
            // run before it.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            ProcessObjectListReferences(transactionNode, "parameters");
        }
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // The lookup tries the plain name first and then the name with a leading "T"; if both
            // return null, reading transaction.Structure below throws.
            Transaction transaction = (Transaction)currentModel.Environment.GetReferenceOrTypeDefinition(new QualifiedName(mainTransactionName));
            if (transaction == null)
            {
                transaction = (Transaction)currentModel.Environment.GetReferenceOrTypeDefinition(new QualifiedName($"T{mainTransactionName}"));
            }
            // Levels are compared by name against the level name, and the level named like
            // the main transaction is skipped, so the main level is never reported as
            // subordinated.
            foreach (TransactionLevel level in transaction.Structure.Root.Levels)
            {
                if (mainTransactionName == level.Name)
                    continue;
                if (level.Name == levelName)
                {
                    return true;
                }
            }
            return false;
        }
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            // Same two-step lookup as LevelNodeIsSuborLevel, but driven by the parameter, which
            // shadows the inherited field.
            Transaction transaction = (Transaction)currentModel.Environment.GetReferenceOrTypeDefinition(new QualifiedName(mainTransactionName));
            if (transaction == null)
            {
                transaction = (Transaction)currentModel.Environment.GetReferenceOrTypeDefinition(new QualifiedName($"T{mainTransactionName}"));
            }
            return transaction;
        }
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = null;
            XmlElement viewElement = null;
            string levelName = null;
            bool isSubordinatedLevel = false;
            // Selection and view are looked up only as direct children of the level element;
            // either may be absent.
            selectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
            viewElement = levelNode.SelectSingleNode("view") as XmlElement;
            levelName = levelNode.Attributes["name"].Value;

            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordinatedLevel = true;
                // The same warning is attached to each of the selection and view nodes that exist.
                string message = $"Subordinated level found:{levelName}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                    LogInstanceWarning(selectionNode, message);
                if (viewElement != null)
                    LogInstanceWarning(viewElement, message);
            }

            if (viewElement != null)
                viewElement.Attributes.Append(viewElement.OwnerDocument.CreateAttribute("name"));
            if (selectionNode != null)
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

            if (mainTransactionName == levelName)
            {
                if (viewElement != null)
                {
                    viewElement.Attributes["name"].Value = "<default>";
                    // For the main level the view takes the default name, and the web panel
                    // derived from the old settings is recorded in obsoleteObjects.
                    obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(GetWebPanelName(oldSettingsFile, levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                if (viewElement != null)
                {
                    // A level named "Line" gets "H" followed by whatever GetWebPanelName returns
                    // for it.
                    viewElement.Attributes["name"].Value = "H" + GetWebPanelName(oldSettingsFile, levelName);
                }
                if (selectionNode != null)
                {
                    //our convention for selection
                    selectionNode.Attributes["name"].Value = "H" + GetElementNameWODots(oldSettingsFile, levelName);
                }
            }

            if (selectionNode != null)
            {
                // Names are set before these calls, so ConvertSelectionNode and
                // ConvertEntityManagerNode see the final name value.
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (viewElement != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, viewElement, isSubordinatedLevel, instanceName);
            }
        }
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFrom90InstanceName.Value = instanceName;
            // The instance name is stored on the selection node as ConvertedFrom90InstanceName.
            selectionNode.Attributes.Append(convertedFrom90InstanceName);
            // A false isMain, in any casing, becomes "<default>"; any other value is left as is.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                // A default description is replaced by the level's description before the caption
                // check, so an empty caption below picks up this inherited text.
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }
            // Quotes are stripped from the caption, so "'Orders'" becomes Orders. Because this is
            // an else-if chain, a caption made only of quotes ends up empty and is not filled from
            // the description.
            if (selectionNode.Attributes["caption"].Value.IndexOf("'") != -1 || selectionNode.Attributes["caption"].Value.IndexOf("\"") != -1)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }
            // Object references listed under the selection's workWith attribute are processed
            // last, after the attributes above are normalised.
            ProcessObjectListReferences(selectionNode, "workWith");
        }

    }
}
