/*
 * Rewrites one instance's level nodes from an older pattern XML layout into a newer one, editing
 * the selection and view (entity manager) elements in place. ConvertLevelNode is the entry point:
 * it checks whether the level maps to a subordinated level's table, names both nodes, then passes
 * each to ConvertSelectionNode or ConvertEntityManagerNode. Transactions are looked up by name
 * and, failing that, by the name prefixed with "T". Shared state comes from the base helper: the
 * current model, the main transaction name and object, the old settings file, and the
 * obsoleteObjects list of web panels to be emptied.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Xml;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Packages.Patterns.Custom;
    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
		/// Method that checks if the current level is a subordinated level of the main transaction.
		/// </summary>
		/// <param name="levelName">Level name</param>
		/// <returns>Returns true if the level name matches the table of a subordinated level, false otherwise</returns>
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // main transaction
            Transaction mainTransaction = this.currentModel.Objects.Get<Transaction>(new QualifiedName(this.mainTransactionName));
            // If no transaction has the plain name, the lookup retries with a "T" prefix, so a
            // main transaction name "Customer" also finds "TCustomer".
            if (mainTransaction == null)
                mainTransaction = this.currentModel.Objects.Get<Transaction>(new QualifiedName("T" + this.mainTransactionName));

            // Only the levels directly under the root are checked, and the match is against each
            // level's associated table name, not the level name; the level named like the main
            // transaction is skipped.
            foreach (TransactionLevel level in mainTransaction.Structure.Root.Levels)
            {
                if (this.mainTransactionName != level.Name && level.AssociatedTable.Name == levelName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same plain-then-"T"-prefixed lookup as LevelNodeIsSuborLevel, but on the given
        /// name rather than the field, and returns null when neither name resolves.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction mainTransaction = this.currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
                mainTransaction = this.currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));

            return mainTransaction;
        }

        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
            // The level element must carry a "name" attribute; its value is compared both with
            // table names of subordinated levels and with the main transaction name.
            string levelName = levelNode.Attributes["name"].Value;
            bool isSubordLevel = false;

            if (this.LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                // The same warning is attached to whichever of the selection and view nodes exist,
                // so each can be kept or removed on its own.
                string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

                if (selectionNode != null)
                    this.LogInstanceWarning(selectionNode, warningMessage);

                if (viewNode != null)
                    this.LogInstanceWarning(viewNode, warningMessage);
            }

            // XmlAttributeCollection.Append replaces any attribute of the same name, so an
            // existing name is discarded and an empty one is created for the assignments below.
            if (viewNode != null)
                viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));

            if (selectionNode != null)
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

            // The main level keeps default names; every other level gets "H" plus a name derived
            // through the old settings file, so a derived selection name X becomes "HX".
            if (this.mainTransactionName == levelName)
            {
                if (viewNode != null)
                {
                    viewNode.Attributes["name"].Value = "<default>";

                    // add to a list of ocurrences that need to be set to empty to force regeneration after MPPostProcessor.
                    this.obsoleteObjects.Add(new KBObjectNameKey(this.currentModel, ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile.GetLev12CatImportsFulltablenameFomDocumentedName(levelName))));
                }

                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "<default>";
            }
            else
            {
                if (viewNode != null)
                    viewNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetLev12CatImportsFulltablenameFomDocumentedName(levelName);

                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetSelectionNameFromDocumentedName(levelName);
            }

            // Both conversions run after naming, so they see the new "name" values.
            if (selectionNode != null)
                this.ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);

            if (viewNode != null)
                this.ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
        }

        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            this.ConvertMasterPageProperty(selectionNode);

            // setting item to dissapear.
            XmlAttribute oldAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            oldAttribute.Value = instanceName;
            selectionNode.Attributes.Append(oldAttribute);

            // setting isMain value.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            // A default description is replaced by the level element's description, which the
            // caption step below may then reuse.
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // A quoted caption loses every quote character, not only the outer ones: 'Customers'
            // becomes Customers and "It's" becomes Its.
            if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\"")) // convert caption.
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty) // caption default value.
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            // check for workwithplus
            this.ConvertAllOccurrences(selectionNode, "workWith");
        }

        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute oldAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            oldAttribute.Value = instanceName;
            entityManagerNode.Attributes.Append(oldAttribute);

            this.ConvertStringProperty(entityManagerNode, "caption");
            this.ConvertMasterPageProperty(entityManagerNode);

            /* Normalizing Caption configuration: an attribute caption goes to captionAtt, any other to captionValue */
            if (this.currentModel.Objects.Get<Attribute>(new QualifiedName(entityManagerNode.Attributes["caption"].Value)) != null)
            {
                XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionAtt);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
                this.ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
            }
            else
            {
                XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionValue);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
            }

            this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

            Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;

            // Three outcomes: when subordinated (flagged by the caller or matching a non-root
            // level), parameters stay as they are, are copied into tabs, and the node is marked to
            // use them; when they match the root level, they are normalized; otherwise they are
            // left untouched.
            bool normalizeParameters = true;
            bool continueConversion = false;
            bool useParametersToCreateComponents = false;

            if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
            {
                normalizeParameters = false;
                continueConversion = true;
                useParametersToCreateComponents = true;
            }
            else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
            {
                // When the parameters match no level and do not contain the root level's primary
                // key, an error is attached to the node and a warning naming the entity manager is
                // logged, but conversion goes on.
                if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    string warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    this.LogInstanceError(entityManagerNode, warningMessage);
                    this.LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                }

                normalizeParameters = false;
            }

            if (normalizeParameters)
            {
                this.UpdateEntityManagerParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
            }

            if (useParametersToCreateComponents)
            {
                XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersAttribute.Value = "True";
                entityManagerNode.Attributes.Append(useParametersAttribute);
            }

            bool tabularConverted = false;
            foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
            {
                /* When the parameters of the EntityManager is not part of the Primary Key of the  Transaction creates the
                   parameters of the EntityManager in Component tab  */
                XmlNode tabNodeParameters;
                // Only in the subordinated case, and only for tabs with no parameter of their own,
                // the entity manager's parameters are deep-cloned into the tab, reusing its
                // parameters element or creating one.
                if (continueConversion && tab.SelectNodes("parameters/parameter").Count == 0)
                {
                    tabNodeParameters = tab.SelectSingleNode("parameters");
                    if (tabNodeParameters == null)
                    {
                        tabNodeParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tab.AppendChild(tabNodeParameters);
                    }

                    foreach (XmlNode tabParameterElement in entityManagerNode.SelectNodes("parameters/parameter"))
                    {
                        tabNodeParameters.AppendChild(tabParameterElement.Clone());
                    }
                }

                // The tab type is matched case-insensitively; a tab whose type matches no case is
                // left unconverted.
                switch (tab.Attributes["type"].Value.ToLower())
                {
                    case "tabular":
                        // The call runs first and its result is ORed with the running flag, so
                        // once a tabular tab converts the flag stays true; it is also passed in so
                        // later tabular tabs know an earlier one converted.
                        tabularConverted = this.ConvertTabularNode(levelElement, (XmlElement)tab, false, tabularConverted) || tabularConverted;
                        break;
                    case "grid":
                        this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                        break;
                    case "defaultgrid":
                        // A default grid gets its own conversion first, then the general grid
                        // conversion.
                        this.ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                        this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                        break;
                    case "userdefined":
                    case "referencedtab":
                        this.ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                        break;
                }
            }

            // Component occurrences are converted only after every tab has been processed, then a
            // general node is added if none was produced, and the entity manager occurrences are
            // converted last.
            this.ConvertAllOccurrences((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            this.ConvertAllOccurrences(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Returns true as soon as the parameters equal those of any level from GetLevels other
        /// than the root; a match on the root alone gives false.
        /// </summary>
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
            {
                if (transactionLevel != mainTransactionObject.Structure.Root && this.EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
