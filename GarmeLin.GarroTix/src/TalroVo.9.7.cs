/*
 * Converts one level element of a pattern instance's XML into the newer selection/view layout,
 * updating the document in place. ConvertLevelNode is the entry point: it finds the level's
 * selection and view children, checks whether the level is subordinated in the main transaction,
 * and renames both children. It then passes the selection to ConvertSelectionNode and the view to
 * ConvertEntityManagerNode. The entity manager step picks how parameters are handled by comparing
 * them with the main transaction's levels, then converts each tab by its type. The methods read
 * the fields currentModel, mainTransactionName, _mainTransactionObject and oldSettingsFile, which
 * must be set before any of them runs.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when levelName matches a level directly under the main transaction's root,
        /// ignoring a child level that has the main transaction's own name. Deeper levels are not
        /// checked. Example: with main transaction "Customer" and root child levels "Customer" and
        /// "Address", "Address" gives true and "Customer" gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction firstLevelTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (firstLevelTransaction == null)
            {
                // A fallback lookup with a "T" prefix, the same lookup GetTransactionObject does.
                firstLevelTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            foreach (TransactionLevel mainTransactionLevel in firstLevelTransaction.Structure.Root.Levels)
            {
                if (mainTransactionName == mainTransactionLevel.Name)
                {
                    continue;
                }
                if (mainTransactionLevel.Name == levelName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the transaction named by the argument, not the field of the same name, and
        /// retries with a "T" prefix. It returns null if neither name exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction returnObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (returnObject == null)
            {
                returnObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            return returnObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");

            // The level element must carry a name attribute; that name is matched against
            // transaction level names and the old settings.
            string tabName = levelNode.Attributes["name"].Value;
            bool subordinatedLevelFound = false;

            if (this.LevelNodeIsSuborLevel(tabName))
            {
                subordinatedLevelFound = true;
                // The same warning goes on both child nodes, so it shows wherever the user looks.
                string warningMessage = "Subordinated level found:" + tabName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    this.LogInstanceWarning(selectionNode, warningMessage);
                }
                if (viewNode != null)
                {
                    this.LogInstanceWarning(viewNode, warningMessage);
                }
            }

            if (viewNode != null)
            {
                // Appending a new attribute replaces any existing "name" attribute, so each child
                // has an empty name that the branches below can set.
                viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // The main transaction's own level takes the "<default>" names, and the web panel its
            // old view generated is queued as obsolete. Any other level gets "H" plus its old
            // name, e.g. old view name "ViewInvoice" becomes "HViewInvoice".
            if (this.mainTransactionName == tabName)
            {
                if (viewNode != null)
                {
                    viewNode.Attributes["name"].Value = "<default>";
                    this.obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile.GetViewName(tabName))));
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
                    viewNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetViewName(tabName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetSelectionName(tabName);
                }
            }

            // These conversions run after renaming, so they see the new name values.
            if (selectionNode != null)
            {
                this.ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (viewNode != null)
            {
                this.ConvertEntityManagerNode(instanceNode, levelNode, viewNode, subordinatedLevelFound, instanceName);
            }
        }

        /// <summary>
        /// Tags the selection with the source instance name and fills defaults for it. The node
        /// must already have isMain, description and caption attributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            this.ConvertMasterPageProperty(selectionNode);

            XmlAttribute instanceAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceAttribute.Value = instanceName;
            selectionNode.Attributes.Append(instanceAttribute);

            // The comparison ignores case, so "False" is also reset. "true" is left as it is.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                // The description is copied before the caption is checked, so an empty caption
                // below picks up this inherited description.
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            XmlAttribute captionAttribute = selectionNode.Attributes["caption"];
            // Quotes are removed, not escaped: "'Customers'" becomes "Customers". Only a caption
            // that has no quotes and is empty falls back to the description.
            if (captionAttribute.Value.Contains("'") || captionAttribute.Value.Contains("\""))
            {
                captionAttribute.Value = captionAttribute.Value.Replace("'", "");
                captionAttribute.Value = captionAttribute.Value.Replace("\"", "");
            }
            else if (captionAttribute.Value == string.Empty)
            {
                captionAttribute.Value = selectionNode.Attributes["description"].Value;
            }

            this.ControlComponentsConvertUtility(selectionNode, "workWith");
        }

        /// <summary>
        /// Converts a view into an entity manager. It splits the caption, then picks one of three
        /// parameter modes. Subordinated: parameters are copied into tabs that have none. Root-key:
        /// parameters are converted. Otherwise an error is logged if a parameter is outside the
        /// root primary key. Each tab is then dispatched by type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute instanceAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceAttribute.Value = instanceName;
            entityManagerNode.Attributes.Append(instanceAttribute);

            this.ConvertTextAttribute(entityManagerNode, "caption");
            this.ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // If the caption text names an attribute in the model, it moves to captionAtt and
                // becomes an object reference. Otherwise it moves to captionValue as plain text.
                // Either way caption is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                    this.ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValueAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValueAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValueAtt);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }

                this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                Transaction mainLevel = (Transaction)this._mainTransactionObject;

                bool parametersNeedsToBeConverted = true;
                bool getParamatersFromSubordinatedGrid = false;
                bool useParametersToCreateComponents = false;

                // Subordinated mode applies when the caller flagged the level, or when the
                // parameters match any non-root level of the main transaction.
                if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainLevel))
                {
                    parametersNeedsToBeConverted = false;
                    getParamatersFromSubordinatedGrid = true;
                    useParametersToCreateComponents = true;
                }
                else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, mainLevel.Structure.Root))
                {
                    if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainLevel.Structure.Root))
                    {
                        string error = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        this.LogInstanceError(entityManagerNode, error);
                        this.LogWarning(error + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    parametersNeedsToBeConverted = false;
                }

                if (parametersNeedsToBeConverted)
                {
                    this.ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParametersToCreateComponents)
                {
                    XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersAtt.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersAtt);
                }

                bool tabularTabConverted = false;
                foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Only in subordinated mode, and only for tabs with no parameter elements, are
                    // the entity manager's parameters cloned in. The parameters container is
                    // created when it is missing. Cloning leaves the originals in place for the
                    // other tabs.
                    if (getParamatersFromSubordinatedGrid && tab.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode parameters = tab.SelectSingleNode("parameters");
                        if (parameters == null)
                        {
                            parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tab.AppendChild(parameters);
                        }
                        foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            parameters.AppendChild(parameter.Clone());
                        }
                    }

                    // Tab types are matched without case. A type outside these five is left
                    // unconverted.
                    if (tab.Attributes["type"].Value.ToLower() == "tabular")
                    {
                        // The bitwise OR keeps the flag true once any tabular tab has converted,
                        // and each call receives the flag's current value.
                        tabularTabConverted = this.ConvertTabularNode(levelElement, (XmlElement)tab, false, tabularTabConverted) | tabularTabConverted;
                    }
                    else if (tab.Attributes["type"].Value.ToLower() == "grid")
                    {
                        this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tab.Attributes["type"].Value.ToLower() == "defaultgrid")
                    {
                        // A default grid is converted as a default grid first and then as an
                        // ordinary grid.
                        this.ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                        this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tab.Attributes["type"].Value.ToLower() == "userdefined" || tab.Attributes["type"].Value.ToLower() == "referencedtab")
                    {
                        this.ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                    }
                }
            }

            // These steps run after every tab is processed, so they see the converted tabs.
            this.ControlComponentsConvertUtility((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            this.ControlComponentsConvertUtility(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Returns true at the first level, other than the root, whose levels match the entity
        /// manager's parameters. The root is skipped by reference comparison, so a match against
        /// the root alone gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
            {
                if (level == mainTransactionObject.Structure.Root)
                {
                    continue;
                }
                if (this.EntityManagerParametersEqualToLevel(entityManagerNode, level))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
