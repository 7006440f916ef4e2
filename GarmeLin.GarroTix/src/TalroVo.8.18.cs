/*
 * Rewrites an older pattern instance XML document into a newer layout, changing nodes in place.
 * AddEntityManager adds a default entityManager element when none exists.
 * UpdateTransactionNodeProperties copies and remaps instance-level settings onto the transaction
 * element. ConvertLevelNode asks LevelNodeIsSuborLevel whether a level maps to a child level of
 * the main transaction, names its selection and view nodes, then passes them to
 * ConvertSelectionNode and ConvertEntityManagerNode. The methods share class state: they read
 * currentModel, mainTransactionName, mainTransactionInKBName and oldSettingsFile, and add to
 * obsoleteObjects.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        public void AddEntityManager(XmlDocument instanceFile)
        {
            // Returning early when any entityManager element exists means repeated calls never add
            // a second one.
            if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
                return;

            // Requires a transaction element with a name attribute. The name keeps the text after
            // the first colon and drops its final character, so "a:Customer]" becomes "Customer".
            // Without a colon, IndexOf gives -1, so the whole string is kept and only its last
            // character is cut.
            string transactionName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
            transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
            transactionName = transactionName.Remove(transactionName.Length - 1);

            // The new element goes under the first instance element found anywhere in the
            // document.
            XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

            XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
            XmlAttribute generalName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            generalName.Value = "<default>";
            XmlAttribute generalCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
            generalCode.Value = "General";
            XmlAttribute generalDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            generalDescription.Value = "General";
            generalNode.Attributes.Append(generalName);
            generalNode.Attributes.Append(generalCode);
            generalNode.Attributes.Append(generalDescription);

            // The general component is nested as entityManager, then components, then general.
            XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
            XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
            componentsNode.AppendChild(generalNode);
            entityManagerNode.AppendChild(componentsNode);

            // Name and masterPage use "<default>". Caption and description both take the trimmed
            // transaction name.
            XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
            nameAttribute.Value = "<default>";
            XmlAttribute backToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
            backToWorkWithAttribute.Value = "True";
            XmlAttribute masterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
            masterPageAttribute.Value = "<default>";
            XmlAttribute captionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
            captionAttribute.Value = transactionName;
            XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
            descriptionAttribute.Value = transactionName;
            entityManagerNode.Attributes.Append(nameAttribute);
            entityManagerNode.Attributes.Append(backToWorkWithAttribute);
            entityManagerNode.Attributes.Append(masterPageAttribute);
            entityManagerNode.Attributes.Append(captionAttribute);
            entityManagerNode.Attributes.Append(descriptionAttribute);

            instanceNode.AppendChild(entityManagerNode);
        }

        public void ConverParameters(XmlDocument instanceFile)
        {
            // Each XPath matches parameter elements under selection, tab or view nodes anywhere in
            // the document, with the same attribute names passed each time.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // Creating through OwnerDocument keeps the attribute in the node's document.
            // XmlAttributeCollection.Append replaces an attribute of the same name, so two calls
            // with one name leave one attribute.
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }

        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // Matching ignores case, so "Go To View" also becomes "EntityManager". Any other value
            // is returned unchanged, with its case kept. The attribute must exist on the node.
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
                return "EntityManager";
            if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
                return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }

        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // These rewrites change the instance node itself and must run before updateTransaction
            // is copied below. Both old settings end as "Apply ES Style", but only the "Do not
            // update" case logs a warning.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";

            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }

            // The override just below indexes the "transaction" attribute, so it depends on this
            // rename having run first.
            RenameAttribute(transactionNode, "name", "transaction");
            // When the transaction has a different name in the model, that name replaces the one
            // from the file before the reference is fixed.
            if (mainTransactionInKBName != mainTransactionName)
                transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
            FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);

            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            // The three navigation settings go through AfterNavigationValue, so old wording is
            // mapped to the new values.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            FixParametersProperty(transactionNode, "parameters");
        }

        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // Lookup tries the plain name, then the name with a "T" prefix, as
            // GetTransactionObject also does.
            Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (transaction == null)
                transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

            // Only the root's direct levels are checked. A level counts when its name differs from
            // the main transaction and its table name equals levelName. For example, with main
            // "Invoice", a level "Line" on table "Line" and levelName "Line", the method returns
            // true.
            foreach (TransactionLevel level in transaction.Structure.Root.Levels)
            {
                if (mainTransactionName != level.Name && level.AssociatedTable.Name == levelName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The parameter shadows the field of the same name, so the lookup uses the argument.
        /// Returns null when neither name is found.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (transaction == null)
                transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            return transaction;
        }

        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.Attributes["name"].Value;
            bool isSubordinated = false;

            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordinated = true;
                string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                // The warning is attached to each node present, so a level with both selection and
                // view logs it twice.
                if (selectionNode != null)
                    LogInstanceWarning(selectionNode, message);
                if (viewNode != null)
                    LogInstanceWarning(viewNode, message);
            }

            // The empty name attribute is added first so the assignments below can find it through
            // the indexer.
            if (viewNode != null)
                viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
            if (selectionNode != null)
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

            // The main level gets "<default>" names, and its old view web panel is queued as
            // obsolete. Other levels take their old names from oldSettingsFile with an "H" prefix,
            // so an old view name "X" becomes "HX".
            if (mainTransactionName == levelName)
            {
                if (viewNode != null)
                {
                    viewNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
                }
                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "<default>";
            }
            else
            {
                if (viewNode != null)
                    viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
            }

            // Selection is converted before view. The view step receives the isSubordinated flag
            // set above.
            if (selectionNode != null)
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            if (viewNode != null)
                ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinated, instanceName);
        }

        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);

            // Records the source instance name on the converted node.
            XmlAttribute convertedFromAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFromAttribute.Value = instanceName;
            selectionNode.Attributes.Append(convertedFromAttribute);

            // The comparison ignores case, so "False" also becomes "<default>", while "true" is
            // kept.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
                selectionNode.Attributes["isMain"].Value = "<default>";

            // The description is resolved before the caption so that an empty caption falls back
            // to the level's description rather than to "<default>".
            if (selectionNode.Attributes["description"].Value == "<default>")
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

            // Quotes are stripped, so "Bob's" becomes "Bobs". The empty-caption fallback sits in
            // the else branch, so a caption made only of quotes ends up empty.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            // The workWith attribute is not kept on the converted selection node.
            RemoveAttribute(selectionNode, "workWith");
        }
    }
}
