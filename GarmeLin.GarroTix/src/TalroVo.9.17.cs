/*
 * Converts one level element of a pattern instance XML document to a newer layout, rewriting the
 * level's "selection" and "view" (entity manager) children in place. ConvertLevelNode is the entry
 * point: it asks LevelNodeIsSuborLevel whether the level is subordinated, names both child nodes,
 * then hands them to ConvertSelectionNode and ConvertEntityManagerNode in that order. The methods
 * share inherited state: currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects and
 * _mainTransactionObject. Transactions are looked up by name, and then by the same name prefixed
 * with "T".
 */
using System;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // The lookup tries the plain name first and the "T"-prefixed name second, so
            // "Customer" is tried before "TCustomer".
            Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (transaction == null)
                transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            bool result = false;
            // Only the Levels collection of the root level is scanned; the result stays false when
            // none matches.
            foreach (TransactionLevel level in ((TransactionLevel)transaction.Structure.Root).Levels)
            {
                // A level whose name equals mainTransactionName is skipped, so the main level
                // never counts as subordinated.
                if (mainTransactionName == level.Name)
                    continue;
                // The compare uses the name of the level's Attribute, not level.Name, and is
                // ordinal and case-sensitive.
                if (string.Equals(level.Attribute.Name, levelName))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same two-step lookup as LevelNodeIsSuborLevel, but with the parameter, which
        /// hides the inherited field of the same name; the result is null when neither name is
        /// found.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction trn = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (trn == null)
                trn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            return trn;
        }

        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.Attributes["name"].Value;
            bool isSubordLevel = false;
            if (LevelNodeIsSuborLevel(levelName))
            {
                // In this section: the level is a subord level
                isSubordLevel = true;
                // The warning goes on both child nodes so that the user decides per node whether
                // to keep it.
                string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, warningMessage);
                }
                if (entityManagerNode != null)
                {
                    LogInstanceWarning(entityManagerNode, warningMessage);
                }
            }
            if (entityManagerNode != null)
            {
                // XmlAttributeCollection.Append replaces an existing attribute of the same name,
                // so any old "name" becomes empty here. The attribute then exists for the indexer
                // assignments below.
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }
            // For the main level both nodes are named "<default>", and the old entity manager web
            // panel is registered in obsoleteObjects.
            if (mainTransactionName == levelName)
            {
                //In this section: the level is the main level
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetEntityManagerName(levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                if (entityManagerNode != null)
                {
                    // Other levels get "H" plus the old name from the settings file, for example
                    // "CustomerView" becomes "HCustomerView".
                    entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetEntityManagerName(levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
                }
            }
            // The conversions run after naming because ConvertEntityManagerNode reads the "name"
            // attribute when it logs an error.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (entityManagerNode != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, isSubordLevel, instanceName);
            }
        }

        /// <summary>
        /// Expects "isMain", "description" and "caption" attributes on the selection node and
        /// "description" on the level element.
        /// </summary>
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute selectInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            selectInstanceName.Value = instanceName;
            selectionNode.Attributes.Append(selectInstanceName);
            // A case-insensitive "false" becomes "<default>"; any other value is left as it is.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            // A "<default>" description takes the level's own description, which an empty caption
            // below may then inherit.
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }
            // Quotes are stripped rather than escaped, so 'Customers' becomes Customers. The
            // empty-caption fallback applies only when the caption held no quotes.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }
            // The workWith nodes are converted last, after every attribute of the selection node
            // is final.
            ConvertWorkWithNodes(selectionNode, "workWith");
        }

        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            // Records the instance name that the node came from, as for selection nodes.
            XmlAttribute entityManagerInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            entityManagerInstanceName.Value = instanceName;
            entityManagerNode.Attributes.Append(entityManagerInstanceName);
            // The caption is normalized before it is split into captionAtt or captionValue below.
            NormalizeParametersInControlProperty(this, entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);
            if (entityManagerNode != null)
            {
                // When the caption text names an existing attribute in the model, it moves to
                // "captionAtt" and becomes an attribute reference. Otherwise it moves to
                // "captionValue". In both cases "caption" is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                    ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }
                RenameProperty(entityManagerNode, "backToSelection", "backToWorkWith");
                Transaction main_transaction = (Transaction)_mainTransactionObject;
                // By default the parameters are cleared. A subordinated level, or parameters
                // matching a subordinated level, keeps them, copies them into tabs and marks the
                // node. Parameters that differ from the root level's are kept, and an error is
                // logged if they lack the root's primary key. Parameters equal to the root level's
                // are cleared.
                bool removeParameters = true;
                bool copyParametersToTabs = false;
                bool useParametersToCreateComponents = false;
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, main_transaction))
                {
                    removeParameters = false;
                    copyParametersToTabs = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)main_transaction.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)main_transaction.Structure.Root))
                    {
                        string errorMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, errorMessage);
                        // The same message is also logged as a general warning, with the node's
                        // name appended so it can be traced.
                        LogWarning(errorMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    removeParameters = false;
                }
                if (removeParameters)
                {
                    ClearParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }
                if (useParametersToCreateComponents)
                {
                    // Marks the node for component creation from its parameters; the marker is
                    // added only on the subordinated path.
                    XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersAttribute.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersAttribute);
                }
                bool hasSomeComponentTab = false;
                // Each tab under "tabs" is visited; parameter copying happens before the
                // type-specific conversion, so the converters see the copied parameters.
                foreach (XmlNode instance in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Only tabs with no parameter of their own receive clones of every entity
                    // manager parameter, and a "parameters" container is created when it is
                    // missing.
                    if (copyParametersToTabs && instance.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode parameters = instance.SelectSingleNode("parameters");
                        if (parameters == null)
                        {
                            parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            instance.AppendChild(parameters);
                        }
                        foreach (XmlNode entityManagerParameter in entityManagerNode.SelectNodes("parameters/parameter"))
                            parameters.AppendChild(entityManagerParameter.Clone());
                    }
                    // Each tab needs a "type" child; the type text is compared in lowercase, and
                    // tabs of any other type are left unchanged.
                    if (instance.SelectSingleNode("type").InnerText.ToLower().Equals("tabular"))
                    {
                        // Once a tabular conversion returns true, the flag stays true, and its
                        // current value is passed into each later call.
                        hasSomeComponentTab = ConvertTabularNode(levelElement, (XmlElement)instance, false, hasSomeComponentTab) || hasSomeComponentTab;
                    }
                    else if (instance.SelectSingleNode("type").InnerText.ToLower().Equals("grid"))
                    {
                        ConvertGridTab(levelElement, (XmlElement)instance, entityManagerNode);
                    }
                    else if (instance.SelectSingleNode("type").InnerText.ToLower().Equals("defaultgrid"))
                    {
                        // A "defaultgrid" tab first gets default-grid conversion and then the same
                        // grid conversion as a "grid" tab.
                        ConvertDefaultGridTab(levelElement, (XmlElement)instance);
                        ConvertGridTab(levelElement, (XmlElement)instance, entityManagerNode);
                    }
                    else if (instance.SelectSingleNode("type").InnerText.ToLower().Equals("userdefined") || instance.SelectSingleNode("type").InnerText.ToLower().Equals("referencedtab"))
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)instance);
                    }
                }
            }
            // After the tabs, the components of the "tabs" element are converted, a general node
            // is generated if absent, and the entityManager nodes are converted last.
            ConvertWorkWithNodes((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            ConvertWorkWithNodes(entityManagerNode, "entityManager");
        }
    }
}
