/*
 * Rewrites a pattern instance XML document in place into a new layout. It adds an entityManager
 * element when the document has none, moves instance-level settings onto the transaction element,
 * and turns each level's selection and view children into workWith and entity manager nodes. Level
 * handling relies on the class member mainTransactionName and on the transaction found under that
 * name in the current model. A plain name is tried first, then the same name prefixed with "T".
 * Warnings are logged against the nodes whose values were changed or that need a user decision.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            // The whole method is skipped when an entityManager element exists anywhere in the
            // document, so calling it twice adds only one entityManager.
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
            {
                // This local shadows the class member of the same name, so this method leaves that
                // member unchanged. If the document has no transaction element, SelectSingleNode
                // returns null and this line throws.
                string mainTransactionName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
                // Keeps the text after the last colon and then drops its final character. For
                // example, "x:Customer)" becomes "Customer)" and then "Customer". With no colon,
                // LastIndexOf gives -1 and the whole value is kept. A value ending in a colon
                // leaves an empty string, and the Remove call on the next line then throws.
                mainTransactionName = mainTransactionName.Substring(mainTransactionName.LastIndexOf(':') + 1);
                mainTransactionName = mainTransactionName.Remove(mainTransactionName.Length - 1);

                // Only the first instance element in the document receives the new entityManager.
                XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

                XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", string.Empty);

                XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", string.Empty);
                // The value is assigned as plain text; the serializer escapes the angle brackets,
                // matching the "<default>" written by the level conversions below.
                nameAttribute.Value = "<default>";

                XmlAttribute codeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", string.Empty);
                codeAttribute.Value = "General";

                XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", string.Empty);
                descriptionAttribute.Value = "General";

                generalNode.Attributes.Append(nameAttribute);
                generalNode.Attributes.Append(codeAttribute);
                generalNode.Attributes.Append(descriptionAttribute);

                // The structure built here is entityManager > components > general. The caption
                // and description come from the transaction name derived above.
                XmlNode entityMannagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", string.Empty);
                XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", string.Empty);
                componentsNode.AppendChild(generalNode);
                entityMannagerNode.AppendChild(componentsNode);

                XmlAttribute entityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", string.Empty);
                entityManagerNameAttribute.Value = "<default>";

                XmlAttribute backToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", string.Empty);
                backToWorkWithAttribute.Value = "True";

                XmlAttribute masterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", string.Empty);
                masterPageAttribute.Value = "<default>";

                XmlAttribute entityManagerCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", string.Empty);
                entityManagerCaptionAttribute.Value = mainTransactionName;

                XmlAttribute entityManagerDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", string.Empty);
                entityManagerDescriptionAttribute.Value = mainTransactionName;

                entityMannagerNode.Attributes.Append(entityManagerNameAttribute);
                entityMannagerNode.Attributes.Append(backToWorkWithAttribute);
                entityMannagerNode.Attributes.Append(masterPageAttribute);
                entityMannagerNode.Attributes.Append(entityManagerCaptionAttribute);
                entityMannagerNode.Attributes.Append(entityManagerDescriptionAttribute);

                // The entityManager element is appended as the last child of instance, after any
                // existing children.
                instanceNode.AppendChild(entityMannagerNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // The same fix is applied to parameter elements under selection, tab and view. Each
            // call passes "name" and "basedOn" as the attribute names.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute is created through the node's owner document so that it belongs to the
            // same document. XmlAttributeCollection.Append replaces any existing attribute with
            // the same name, so this also overwrites a value.
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // The comparison ignores case through ToLower. "Go To View" maps to "EntityManager"
            // and "continue in transaction" maps to "Return to Caller". Any other value is
            // returned with its original casing. A missing attribute makes this line throw.
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
            {
                return "EntityManager";
            }
            else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
            {
                return "Return to Caller";
            }

            return instanceNode.Attributes[property].Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // The instance attribute is rewritten before it is copied. Either matching value ends
            // up as "Apply ES Style" on the transaction element. Other values pass through
            // unchanged.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }

            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                // Only the "Do not update" case is logged, because that change alters behaviour.
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            // The rename must come before ConvertObjectReference, which reads the attribute under
            // its new name "transaction".
            RenameAttribute(transactionNode, "name", "transaction");
            ConvertObjectReference(transactionNode, "transaction", ObjClass.Transaction);

            // This reads the value rewritten above, not the one originally in the document.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);

            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);

            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));

            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));

            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

            ConvertParametersNode(transactionNode, "parameters");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // Repeats the lookup in GetTransactionObject, using the class member rather than a
            // parameter. If neither name is found, mainTransaction stays null and the Structure
            // access below throws.
            Transaction mainTransaction = (Transaction)currentModel.GetByName<KBObject>(new QualifiedName(mainTransactionName));

            if (mainTransaction == null)
            {
                mainTransaction = (Transaction)currentModel.GetByName<KBObject>(new QualifiedName("T" + mainTransactionName));
            }

            // Only the levels directly under the root level are examined, not deeper descendants.
            using (IEnumerator<TransactionLevel> transactionLevelEnumerator = mainTransaction.Structure.Root.Levels.GetEnumerator())
            {
                while (transactionLevelEnumerator.MoveNext())
                {
                    TransactionLevel transactionLevel = transactionLevelEnumerator.Current;
                    // A level named like the main transaction is skipped, so the main level never
                    // counts as subordinated.
                    if (mainTransactionName != transactionLevel.Name)
                    {
                        // Only the stored description is trimmed. The match against levelName is
                        // exact and case-sensitive, and the first match returns true.
                        if (transactionLevel.Description.Trim() == levelName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            // The mainTransactionName parameter shadows the class member. Unlike
            // LevelNodeIsSuborLevel, this method returns null instead of throwing when neither
            // name exists.
            Transaction mainTransaction = (Transaction)currentModel.GetByName<KBObject>(new QualifiedName(mainTransactionName));

            if (mainTransaction == null)
            {
                mainTransaction = (Transaction)currentModel.GetByName<KBObject>(new QualifiedName("T" + mainTransactionName));
            }

            return mainTransaction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            // Only the first selection child and the first view child of the level are used;
            // either may be absent.
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.Attributes["name"].Value;
            bool entityManagerCreated = false;

            if (LevelNodeIsSuborLevel(levelName))
            {
                // For subordinated levels, this flag is passed on to ConvertEntityManagerNode. A
                // warning is placed on each node that exists so the user can decide whether to
                // keep it.
                entityManagerCreated = true;
                string notRelevantLevelmsg = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, notRelevantLevelmsg);
                }
                if (viewNode != null)
                {
                    LogInstanceWarning(viewNode, notRelevantLevelmsg);
                }
            }

            if (viewNode != null)
            {
                // An empty name attribute is appended so it can be filled below. Append replaces
                // any existing name attribute, so an earlier value is discarded.
                viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
            }

            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // For the main level, both nodes get "<default>". The old view web panel is recorded
            // as obsolete, but only when a view node exists.
            if (mainTransactionName == levelName)
            {
                if (viewNode != null)
                {
                    viewNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                if (viewNode != null)
                {
                    // Other levels get "H" followed by the object names that oldSettingsFile gives
                    // for that level.
                    viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
                }
            }

            // Selection is converted before view. Both conversions run after the name attributes
            // have been set.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (viewNode != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, viewNode, entityManagerCreated, instanceName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode,
            string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);

            XmlAttribute convertedInstanceAttribute =
                selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedInstanceAttribute.Value = instanceName;
            selectionNode.Attributes.Append(convertedInstanceAttribute);

            // Only "false", in any casing, is replaced. "true" and other values stay as they are.
            // A missing isMain attribute makes this line throw.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            // The description is resolved before the caption, so an empty caption below picks up
            // the level's description rather than "<default>".
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // Both single and double quotes are removed. Because of the else-if, a caption that
            // becomes empty after stripping (for example "'") stays empty and does not fall back
            // to the description.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value =
                    selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value =
                    selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            // The rename is the last step because the steps above look up the selection node's
            // attributes before it becomes workWith.
            RenameNode(selectionNode, "workWith");
        }
    }
}
