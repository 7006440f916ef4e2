/*
 * Rewrites one entity manager element of a pattern instance document in place, moving its caption,
 * master page, parameters and tabs into a newer layout. ConvertEntityManagerNode drives the work.
 * It tags the node with the instance name and reclassifies the caption. It then compares the
 * parameter names with the primary keys of the main transaction, taken from the inherited
 * _mainTransactionObject, to decide whether the parameters are dropped, kept, or copied into tabs.
 * Each tab then goes to a converter chosen by its type; after that, "tabs" is renamed
 * "components", a general component is added if missing, and the node itself is renamed
 * "entityManager".
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on members inherited from PatternImportHelper, such as currentModel,
    /// _mainTransactionObject, the loggers and the tab and node converters called below.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Mutates entityManagerNode in place. isSubordLevel forces the copy-to-tabs path whatever
        /// the parameters are. The element needs caption and masterPage attributes, and each tab
        /// needs a type attribute, because these are read without null checks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {            
            XmlAttribute instanceNameAtt;
            string message;
            XmlAttribute captionAtt;
            XmlAttribute captionValueAtt;
            Transaction mainTransaction;
            bool isEntityManagerParametersEqualToLevel = false;
            bool copyParametersToTabs = false;
            bool useParametersToCreateComponents = false;
            bool hasGeneralTab = false;
            XmlAttribute useParametersToCreateComponentAtt;

            // Records the instance name on the node as ConvertedFrom90InstanceName before any
            // other attribute is changed.
            instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceNameAtt.Value = instanceName;
            entityManagerNode.Attributes.Append(instanceNameAtt);

            ConvertTextProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);                

            if (entityManagerNode != null)
            {
                // The caption is read after ConvertTextProperty has run on it. If the value names
                // an attribute in currentModel, it moves to captionAtt and is passed on as an
                // attribute reference; otherwise it moves to captionValue as plain text. In both
                // cases caption itself is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                    HandleExternalWBPReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    captionValueAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValueAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValueAtt);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                }

                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                // The cast requires the inherited main transaction object to be a Transaction.
                mainTransaction = (Transaction)_mainTransactionObject;
                // Starts as true so that, when neither branch below clears it, the parameters
                // exactly match the root level key and are removed.
                isEntityManagerParametersEqualToLevel = true;

                // There are three outcomes. Parameters matching a subordinate level's key, or any
                // call for a subordinate level, are kept and copied into tabs. Parameters
                // differing from the root key are kept, and are also logged if they lack a root
                // key attribute. Parameters equal to the root key are dropped. Example with root
                // key {A} and no subordinate key matching: {A} is removed, {A, B} is kept
                // silently, and {B} is kept and logged.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
                {
                    isEntityManagerParametersEqualToLevel = false;
                    copyParametersToTabs = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
                    {
                        message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, message);
                        // The warning repeats the message with the entity manager's name appended,
                        // so a name attribute is needed here.
                        LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    isEntityManagerParametersEqualToLevel = false;
                }

                if (isEntityManagerParametersEqualToLevel)
                {
                    // Reached only when the parameter names equal the root key set, so the whole
                    // parameters element is removed.
                    RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParametersToCreateComponents)
                {
                    // This flag is set only on the subordinate path, together with copying the
                    // parameters into tabs.
                    useParametersToCreateComponentAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersToCreateComponentAtt.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersToCreateComponentAtt);
                }

                hasGeneralTab = false;

                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Only tabs with no parameter elements of their own receive copies, so
                    // explicit tab parameters win. A missing parameters element is created first.
                    if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode parametersNode = (XmlNode)tabNode.SelectSingleNode("parameters");

                        if (parametersNode == null)
                        {
                            parametersNode = (XmlNode)entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(parametersNode);
                        }

                        foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            // Clone makes a deep copy, so each tab gets its own parameter elements
                            // while the originals stay under the entity manager.
                            parametersNode.AppendChild(parameterNode.Clone());
                        }
                    }

                    // The type is matched case-insensitively through ToLower. A type outside the
                    // five listed is left unconverted.
                    if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
                    {
                        // The OR keeps hasGeneralTab true once any tabular tab reports true.
                        // Because ConvertTabularNode is the left operand of a non-short-circuit
                        // OR, it still runs for every tabular tab.
                        hasGeneralTab = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, hasGeneralTab) | hasGeneralTab;
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
                    {
                        // A defaultgrid tab goes through both the default-grid and the grid
                        // converter, in that order.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined"
                        || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }

            // Order matters here. GenerateGeneralNodeIfNotGenerated looks under "components", so
            // the rename must come first, and the node itself is renamed last.
            RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RenameNode(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Check if EntityManager parameters are equal to any subordinated Level
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            // Returns true at the first non-root level whose key equals the parameter set. The
            // root is skipped because the caller tests it separately.
            foreach (TransactionLevel levelIterator in mainTransactionObject.Structure.GetLevels())
            {
                if (levelIterator == mainTransactionObject.Structure.Root)
                {
                    continue;
                }

                if (EntityManagerParametersEqualToLevel(entityManagerNode, levelIterator))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if EntityManager parameters are equal to Level
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters;

            // This is set equality by name in both directions: every parameter must be a key
            // attribute, and every key attribute must appear among the parameters. Duplicates do
            // not matter, so parameters {A, A} equal key {A}. With no parameters, the result is
            // true only for an empty key.
            parameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode parameterNode in parameters)
            {
                XmlNode currentParameter = parameterNode;

                if (transactionLevel.PrimaryKey.Find(x => x.Name == currentParameter.Attributes["name"].Value) == null)
                {
                    return false;
                }
            }

            foreach (TransactionAttribute attInfo in transactionLevel.PrimaryKey)
            {
                bool attExists = false;
                foreach (XmlNode ElementNode in parameters)
                {
                    if (ElementNode.Attributes["name"].Value == attInfo.Name)
                    {
                        attExists = true;
                    }
                }
                if (!attExists) return false;
            }
            return true;
        }

        /// <summary>
        /// Check if EntityManager parameters containsall the transaction Keys
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters;

            // Checks only the superset direction, so extra parameters are allowed: {A, B} contains
            // key {A}, while {B} does not. An empty key always passes.
            parameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (TransactionAttribute attInfo in transactionLevel.PrimaryKey)
            {
                bool attExists = false;
                foreach (XmlNode ElementNode in parameters)
                {
                    if (ElementNode.Attributes["name"].Value == attInfo.Name)
                    {
                        attExists = true;
                    }
                }
                if (!attExists) return false;
            }
            return true;
        }

        /// <summary>
        /// Prefixes the master page name with "H" unless it is one of the two placeholder values,
        /// so "Main" becomes "HMain". Running it twice would prefix again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes["masterPage"].Value != "<default>"
                && masterPageNode.Attributes["masterPage"].Value != "<none>")
            {
                masterPageNode.Attributes["masterPage"].Value = "H" + masterPageNode.Attributes["masterPage"].Value;
            }
        }

        /// <summary>
        /// Adds a general element only when none exists under "components". Its code and
        /// description are "General", and its name is built from the level name, so level "Order"
        /// gives "OrderGeneral". A "components" child must exist to append to.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            XmlElement generalNode;
            XmlAttribute visibleAtt;
            XmlAttribute descriptionAtt;
            XmlAttribute nameAtt;

            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                generalNode = entityManagerNode.OwnerDocument.CreateElement("general");
                visibleAtt = entityManagerNode.OwnerDocument.CreateAttribute("code");
                descriptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("description");
                nameAtt = entityManagerNode.OwnerDocument.CreateAttribute("name");

                visibleAtt.Value = "General";
                descriptionAtt.Value = "General";
                nameAtt.Value = levelElement.Attributes["name"].Value + "General";

                generalNode.Attributes.Append(visibleAtt);
                generalNode.Attributes.Append(descriptionAtt);
                generalNode.Attributes.Append(nameAtt);
                entityManagerNode.SelectSingleNode("components").AppendChild(generalNode);
            }
        }

        /// <summary>
        /// Returns the name of the tab's transaction child, passed through CompleteNodeNameField,
        /// or an empty string when the tab has no transaction child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionNode != null)
            {
                return CompleteNodeNameField(transactionNode.Attributes["name"].Value);
            }

            return "";
        }

        /// <summary>
        /// Stores transactionName on the tab as relatedTransaction, then passes that attribute to
        /// HandleExternalWBPReference as a transaction reference. Append replaces any existing
        /// attribute of the same name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, String transactionName)
        {
            XmlAttribute relatedTransactionAtt;

            relatedTransactionAtt = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedTransactionAtt.Value = transactionName;
            entityManagerTab.Attributes.Append(relatedTransactionAtt);
            HandleExternalWBPReference(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
    }
}
