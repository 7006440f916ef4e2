/*
 * Rewrites a pattern instance's EntityManager XML node, in place, into the entityManager layout.
 * ConvertEntityManagerNode records the source instance name, moves the caption into either an
 * attribute reference or a plain value, and prefixes the master page name. It then compares the
 * node's parameters with the primary keys of the main transaction's levels to decide whether to
 * convert them, copy them into tabs or leave them, and sends each tab to the converter for its
 * type. Last, it renames tabs to components, adds a general component when none exists, and
 * renames the node, in that order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;


namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region EntityManager
        /// <summary>
        /// Mutates entityManagerNode and its children; levelElement goes to every tab converter and
        /// supplies the name of the generated general component.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute nameAtt;
            // The main object is used as a Transaction; its root and subordinate levels decide
            // below how parameters are handled.
            Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;

            // Appending through the attribute collection replaces any existing attribute with the
            // same name, so repeated conversion keeps one ConvertedFrom90InstanceName.
            nameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            nameAtt.Value = instanceName;
            entityManagerNode.Attributes.Append(nameAtt);

            this.ConvertTextAttribute(entityManagerNode, "caption");

            ConvertMasterPageProperty(entityManagerNode);

            // The node must carry a caption attribute. If its value names an attribute in
            // currentModel it becomes an object reference in captionAtt; otherwise the text moves
            // to captionValue. In both branches caption is emptied afterwards.
            if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, entityManagerNode.Attributes["caption"].Value) != null)
            {
                XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionAtt);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
                // Runs only after captionAtt holds the copied name, because it converts whatever
                // value that attribute holds.
                this.ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
            }
            else
            {
                XmlAttribute captionValueAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionValueAtt.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionValueAtt);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
            }

            //Convert backToSelection/backToWorkWith property (simple rename)
            this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

            // Defaults for a root-level manager whose parameters exactly match the root key:
            // convert them and do not push them into tabs.
            bool convertParameters = true;
            bool useParameters = false;
            bool useParametersToCreateComponents = false;

            // Subordinate case: parameters stay unconverted, are copied into tabs that have none,
            // and the node is flagged to build components from them.
            if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
            {
                convertParameters = false;
                useParameters = true;
                useParametersToCreateComponents = true;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
            {
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, message);
                    // Reads the name attribute, so a manager without one fails here.
                    LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                }
                convertParameters = false;
            }

            // With no parameters element, SelectSingleNode yields null and the cast passes null
            // on.
            if (convertParameters)
                this.ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

            if (useParametersToCreateComponents)
            {
                XmlAttribute useParametersToCreateComponentsAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersToCreateComponentsAtt.Value = "True";
                entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
            }

            // Once any tabular conversion reports true, the flag stays true; it is also passed
            // back into each later ConvertTabularNode call.
            bool usechanges = false;

            foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
            {
                // A tab with at least one parameter of its own keeps it; only empty tabs inherit
                // the manager's parameters.
                if (useParameters && tabNode.SelectNodes("parameters/parameter").Count == 0)
                {
                    XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
                    if (tabParameters == null)
                    {
                        tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tabNode.AppendChild(tabParameters);
                    }

                    foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                    {
                        // Cloning is needed because a node can have one parent; appending the
                        // original would move it out of the manager's parameter list.
                        tabParameters.AppendChild(parameterNode.Clone());
                    }
                }

                // Type is compared lowercased, so "Grid" and "grid" match; a tab of any other type
                // is left unconverted, and a missing type attribute throws.
                if (string.Equals(tabNode.Attributes["type"].Value.ToLower(), "tabular"))
                {
                    usechanges = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, usechanges) | usechanges;
                }
                else if (string.Equals(tabNode.Attributes["type"].Value.ToLower(), "grid"))
                {
                    ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                }
                else if (string.Equals(tabNode.Attributes["type"].Value.ToLower(), "defaultgrid"))
                {
                    // Default grid tabs get the default-grid step first and then the same grid
                    // conversion as plain grid tabs.
                    ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                    ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                }
                else if (string.Equals(tabNode.Attributes["type"].Value.ToLower(), "userdefined") ||
                         string.Equals(tabNode.Attributes["type"].Value.ToLower(), "referencedtab"))
                {
                    ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                }
            }
            this.RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

            // Must follow the rename above, because it looks for components/general and appends to
            // components.
            this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            this.RenameElement(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Function that evaluates if EntityManager paramters are equal to the primary key of a subordinated level. 
        /// </summary>
        /// <param name="entityManagerNode">Entity manager node that contains tab parameters to evaluate.</param>
        /// <param name="mainTransactionObject">Transaction whose levels are evaluated.</param>
        /// <returns>True if EntityManager parameters are equal to a subordinated level primary key. False in other case.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            // GetLevels includes the root, which is skipped here; the first subordinate level
            // whose key matches returns true.
            foreach (TransactionLevel tl in mainTransactionObject.Structure.GetLevels())
            {
                if (tl != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, tl))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Function that evaluates if EntityManager paramters is equal to level primary key. 
        /// </summary>
        /// <param name="entityManagerNode">Entity manager node that contains tab parameters to evaluate.</param>
        /// <param name="transactionLevel">Transaction level object.</param>
        /// <returns>True if EntityManager parameters are equal to level primary key. False in other case.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            // Tests set equality of names in both directions with case-sensitive comparison.
            // Example with key {A, B}: parameters {A, B} give true, {A} fails the second loop, {A,
            // C} fails the first. Duplicates such as {A, A} against key {A} still give true.
            XmlNodeList entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode node in entityManagerParameters)
            {
                // Any parameter name absent from the level's key ends the test at once.
                if (transactionLevel.PrimaryKey.Find(item => String.Equals(node.Attributes["name"].Value, item.Name)) == null)
                {
                    return false;
                }
            }

            foreach (TransactionAttribute attr in transactionLevel.PrimaryKey)
            {
                bool pkAttrFound = false;

                foreach (XmlNode node in entityManagerParameters)
                {
                    if (String.Equals(node.Attributes["name"].Value, attr.Name))
                    {
                        pkAttrFound = true;
                        break;
                    }
                }

                if (!pkAttrFound)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Function that evaluates if EntityManager paramters contains level primary key. 
        /// </summary>
        /// <param name="entityManagerNode">Entity manager node that contains tab parameters to evaluate.</param>
        /// <param name="transactionLevel">Transaction level object.</param>
        /// <returns>True if EntityManager parameters contains level primary key. False in other case.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            // One-way test: each key attribute must appear among the parameters, extra parameters
            // are allowed, and an empty key gives true.
            XmlNodeList entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute attr in transactionLevel.PrimaryKey)
            {
                bool pkAttrFound = false;

                foreach (XmlNode node in entityManagerParameters)
                {
                    if (String.Equals(node.Attributes["name"].Value, attr.Name))
                    {
                        pkAttrFound = true;
                        break;
                    }
                }

                if (!pkAttrFound)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Example: "Main" becomes "HMain"; the node must carry a masterPage attribute.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            // "<default>" and "<none>" are kept as they are
            if (!String.Equals(masterPageNode.Attributes["masterPage"].Value, "<default>") &&
                !String.Equals(masterPageNode.Attributes["masterPage"].Value, "<none>"))
            {
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
            }
        }

        /// <summary>
        /// Adds a general component only when one is absent, so calling it twice adds one. Its name
        /// is the level name plus "General", e.g. level "Customer" gives "CustomerGeneral". A
        /// components element must already exist.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            XmlAttribute codeAttribute;
            XmlElement generalGroup;
            XmlAttribute nameAttribute;
            XmlAttribute generalDescriptionAtt;

            generalGroup = null;
            if (entityManagerNode.SelectSingleNode("components/general") == null) // if there's not a generated general element
            {
                generalGroup = entityManagerNode.OwnerDocument.CreateElement("general");
                codeAttribute = entityManagerNode.OwnerDocument.CreateAttribute("code");
                generalDescriptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("description");
                nameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("name");

                codeAttribute.Value = "General";
                generalDescriptionAtt.Value = "General";
                nameAttribute.Value = levelElement.Attributes["name"].Value + "General";

                generalGroup.Attributes.Append(codeAttribute);
                generalGroup.Attributes.Append(generalDescriptionAtt);
                generalGroup.Attributes.Append(nameAttribute);
                entityManagerNode.SelectSingleNode("components").AppendChild(generalGroup);
            }

        }

        /// <summary>
        /// Returns the converted name of the tab's transaction child, or an empty string when the
        /// tab has no transaction element.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");

            if (transactionNode != null)
                return this.ConvertTransactionName(transactionNode.Attributes["name"].Value);
            else
                return "";
        }

        /// <summary>
        /// Stores the name first, then converts it into an object reference to a Transaction; an
        /// existing relatedTransaction attribute is replaced by the append.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransaction = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");

            relatedTransaction.Value = transactionName;
            entityManagerTab.Attributes.Append(relatedTransaction);
            this.ConvertObjectReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }

        #endregion
    }
}
