/*
 * Converts the level elements of a pattern instance's XML into a newer layout, using the model and
 * state held in fields inherited from the base import helper (current model, main transaction
 * name, old settings map, obsolete-object list). ConvertLevelNode is the entry point: it finds the
 * level's "selection" and "view" children, warns when the level is subordinated, and names both
 * nodes. It then hands the selection to ConvertSelectionNode, which produces a "workWith" node. It
 * hands the view to ConvertEntityManagerNode, which produces an "entityManager" node. Each
 * converter edits attributes first and renames its node last.
 */
using System;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when levelName matches a level directly under the transaction's root
        /// and differs from the main transaction name. The transaction is looked up by name,
        /// retrying with a "T" prefix. For example, main "Invoice" with child level "Line" gives
        /// true for "Line".
        /// </summary>
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

            if (mainTransactionObject == null)
            {
                mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
            }

            foreach (TransactionLevel parametersLevel in mainTransactionObject.Structure.Root.Levels)
            {
                if (levelName.Equals(parametersLevel.Name) && !mainTransactionName.Equals(parametersLevel.Name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same two-step lookup as above, driven by the parameter, which hides the field of the
        /// same name. Returns null when neither the plain nor the "T"-prefixed name exists in the
        /// model.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction transaction = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

            if (transaction == null)
            {
                transaction = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
            }

            return transaction;
        }

        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
            // The level element is expected to carry a "name" attribute; that value selects the
            // subordination check, the main-level branch and the oldSettingsFile entry.
            string levelName = levelNode.Attributes.GetNamedItem("name").Value;
            bool isSubordLevel = false;
            string warningText;

            // The warning is attached to each node that exists so that either converted part shows
            // it. The flag is later passed to the view conversion.
            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                warningText = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, warningText);
                }
                if (viewNode != null)
                {
                    LogInstanceWarning(viewNode, warningText);
                }
            }

            // Appending an attribute whose name already exists replaces the old one, so after
            // these lines GetNamedItem("name") is an empty attribute ready to be set below.
            if (viewNode != null)
            {
                viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // The main level keeps the default names, and its old web panel, found through
            // oldSettingsFile, is queued in obsoleteObjects. Other levels get "H" plus the old
            // name, e.g. an old name "WWLine" becomes "HWWLine".
            if (mainTransactionName == levelName)
            {
                if (viewNode != null)
                {
                    viewNode.Attributes.GetNamedItem("name").Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile[levelName])));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes.GetNamedItem("name").Value = "<default>";
                }
            }
            else
            {
                if (viewNode != null)
                {
                    viewNode.Attributes.GetNamedItem("name").Value = "H" + oldSettingsFile[levelName];
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes.GetNamedItem("name").Value = "H" + oldSettingsFile[levelName];
                }
            }

            // These run after naming, so the converters see the new "name" attributes; both also
            // receive instanceName for tagging.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (viewNode != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
            }
        }

        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            // Tags the node with the source instance name so the converted part can be traced back
            // to it.
            ConvertMasterPageProperty(selectionNode);

            XmlAttribute selectionPartId = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            selectionPartId.Value = instanceName;
            selectionNode.Attributes.Append(selectionPartId);

            // Any casing of "false" collapses to "<default>"; other values are left as they are.
            if (selectionNode.Attributes.GetNamedItem("isMain").Value.ToLower() == "false")
            {
                selectionNode.Attributes.GetNamedItem("isMain").Value = "<default>";
            }

            // A default description is replaced by the level's own description. The empty-caption
            // fallback below relies on this already having been done.
            if (selectionNode.Attributes.GetNamedItem("description").Value == "<default>")
            {
                selectionNode.Attributes.GetNamedItem("description").Value = levelElement.Attributes.GetNamedItem("description").Value;
            }

            XmlNode caption = selectionNode.Attributes.GetNamedItem("caption");
            // Only a caption that starts with a quote is stripped, and then every single and
            // double quote in it is removed: 'Customers' becomes Customers.
            if (caption.Value.StartsWith("'") || caption.Value.StartsWith("\""))
            {
                caption.Value = caption.Value.Replace("'", "");
                caption.Value = caption.Value.Replace("\"", "");
            }
            else if (caption.Value == string.Empty)
            {
                caption.Value = selectionNode.Attributes.GetNamedItem("description").Value;
            }

            // Renaming is the last step, after all attribute edits on the node.
            RenameNode(selectionNode, "workWith");
        }

        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute panelPartId = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            panelPartId.Value = instanceName;
            entityManagerNode.Attributes.Append(panelPartId);

            // The caption is converted before being tested as an attribute name, so the lookup
            // sees the converted text.
            ConvertStringProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // If the caption names a model attribute, it moves to "captionAtt" and becomes an
                // Attribute reference. Otherwise it moves to "captionValue". Either way "caption"
                // is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes.GetNamedItem("caption").Value) != null)
                {
                    XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAttribute.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                    entityManagerNode.Attributes.Append(captionAttribute);
                    entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
                    ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
                }

                RenameProperty(entityManagerNode, "backToSelection", "backToWorkWith");

                // Decides how parameters are treated. On a subordinated level, or when the
                // parameters match a non-root level, the node is not main and tabs receive copies
                // of the parameters. Otherwise, parameters that do not match the root level also
                // mark the node as not main, and an error is logged if they lack the root's key.
                Transaction transactionObject = (Transaction)_mainTransactionObject;
                bool isMainTransaction = true;
                bool addParametersToTabs = false;
                bool useParameters = false;

                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transactionObject))
                {
                    isMainTransaction = false;
                    addParametersToTabs = true;
                    useParameters = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transactionObject.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transactionObject.Structure.Root))
                    {
                        string warningText = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, warningText);
                        LogWarning(warningText + "EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
                    }
                    isMainTransaction = false;
                }

                // Only the main-transaction case converts the entity manager's own "parameters"
                // node.
                if (isMainTransaction)
                {
                    ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParameters)
                {
                    XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersToCreateComponents.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersToCreateComponents);
                }

                bool tabularConverted = false;
                // Handles each tab in document order. A tab with no parameter elements receives
                // deep clones of the entity manager's parameters, and its "parameters" element is
                // created if absent.
                foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    if (addParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode tabParameters = tab.SelectSingleNode("parameters");
                        if (tabParameters == null)
                        {
                            tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tab.AppendChild(tabParameters);
                        }
                        foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            tabParameters.AppendChild(parameter.Clone());
                        }
                    }

                    // The type match is case-insensitive through ToLower; tabs of other types are
                    // left unconverted.
                    string tabType = tab.Attributes.GetNamedItem("type").Value.ToLower();
                    if (tabType == "tabular")
                    {
                        // The OR keeps the flag true once any tabular tab converts, and the
                        // current flag is passed into each later call.
                        tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tab, false, tabularConverted) | tabularConverted;
                    }
                    else if (tabType == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tabType == "defaultgrid")
                    {
                        // A default grid tab first gets its default conversion and then goes
                        // through the normal grid conversion.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                        ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tabType == "userdefined" || tabType == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                    }
                }
            }

            // The tabs container is renamed to "components" before the general node is generated,
            // and the entity manager itself is renamed last.
            RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RenameNode(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Tries every level except the root and returns true on the first whose key matches the
        /// entity manager's parameters; false if none does.
        /// </summary>
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
            {
                if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
