/*
 * Rewrites one level element of a pattern instance XML in place, giving its "selection" child the
 * name and shape of a workWith node and its "view" child the name and shape of an entityManager
 * node. ConvertLevelNode is the entry point: it asks LevelNodeIsSuborLevel whether the level is a
 * subordinate level of the main transaction, names both children, and then hands each one to
 * ConvertSelectionNode or ConvertEntityManagerNode. The entity manager path classifies its
 * parameters against the transaction's levels and converts each tab by its type. All methods rely
 * on state shared through the base class: currentModel, mainTransactionName,
 * _mainTransactionObject, oldSettingsFile and obsoleteObjects.
 */
using System;
using System.Linq;
using Artech.Common.Helpers.Indentation;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Attributes;
using GarmeLin.K2B.Common.Structure;
using Artech.Packages.Patterns;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Common.Categories;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.GXplorer.Common;
using Artech.Architecture.Language.Service;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.SDO;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Language.Expressions.GX.Nodes;
using Artech.Architecture.Language.Compile;
using GarmeLin.K2B.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Types;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when a direct child of the transaction's first level has a name equal
        /// to levelName after leading '&amp;' characters are stripped, and that name differs from
        /// mainTransactionName; deeper levels are not scanned.
        /// </summary>
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

            if (mainTransactionObject == null)
            {
                // Falls back to the transaction name with a "T" prefix when the plain name finds
                // no object in the model.
                mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
            }
            foreach (TransactionLevel level in mainTransactionObject.Levels.FirstOrDefault().Levels)
            {
                if (mainTransactionName != level.Name && level.Name.TrimStart('&').Equals(levelName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same two-step lookup as LevelNodeIsSuborLevel, but takes the name as a
        /// parameter that hides the field; the result is null when neither name is found.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {

            Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

            if (mainTransactionObject == null)
            {
                mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
            }
            return mainTransactionObject;
        }

        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            string levelName;
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            levelName = levelNode.Attributes["name"].Value;
            bool isSubordLevel = false;
            // The level is flagged as subordinate, and the same warning is attached to both
            // children so the user can decide per node whether to keep it.
            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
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
                // Adding a fresh "name" attribute replaces any existing one of that name, so the
                // assignments below always write into an empty, present attribute.
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // Only the main level gets "<default>", and its old view web panel is queued as
            // obsolete; every other level gets "H" in front of the old object name, so an old name
            // X becomes HX.
            if (mainTransactionName == levelName)
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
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
                    entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
                }
            }

            // The children are converted only after they are named, because
            // ConvertEntityManagerNode reads the "name" attribute in its warning text.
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
        /// Tags the node with the instance name, replaces an isMain of "false" with
        /// "&lt;default&gt;", and fills a default description from the level. The description is
        /// set before the caption, so an empty caption can inherit a description that was just
        /// copied from the level.
        /// </summary>
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);

            XmlAttribute xmlAttb = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            xmlAttb.Value = instanceName;
            selectionNode.Attributes.Append(xmlAttb);

            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // Remove the quotes where possible
            if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
            {
                // Every quote character is removed, not only the outer ones, so 'Customer's list'
                // becomes Customers list.
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            //Change selection to work with
            RenameElement(selectionNode, "workWith");
        }

        /// <summary>
        /// Tags the node, converts its caption and master page, classifies its parameters, converts
        /// each tab, then renames tabs to components and the node to entityManager.
        /// </summary>
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            bool isEntityMainObject;
            bool generalNodeCreated;
            bool addParametersToTabs;
            bool useParametersToCreateComponents;
            string warningMessage;
            //EntityManager node attributes
            XmlAttribute xmlAttb;
            XmlAttribute captionNode;
            XmlAttribute captionValue;
            XmlAttribute useParametersAtt;

            xmlAttb = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            xmlAttb.Value = instanceName;
            entityManagerNode.Attributes.Append(xmlAttb);
            // The caption expression is converted first, so the attribute lookup below sees the
            // converted text.
            ConvertExpressionProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            //Convert captions
            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
            {
                // When the caption names a model attribute, it moves to captionAtt and is marked
                // conditional on that attribute; otherwise it moves to captionValue. In both cases
                // caption is left empty.
                captionNode = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                captionNode.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionNode);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
                MarkConditionalProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
            }
            else
            {
                captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionValue);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
            }

            RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

            // Uses the transaction cached in the base class rather than the name lookup used by
            // LevelNodeIsSuborLevel.
            Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
            isEntityMainObject = true;
            addParametersToTabs = false;
            useParametersToCreateComponents = false;
            // There are three outcomes. Subordinate parameters make the node non-main and copy its
            // parameters into tabs. Parameters that differ from the first level make it non-main,
            // and an error is also logged when they are not contained in that level's key.
            // Otherwise the node is main and its parameters are converted.
            if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
            {
                isEntityMainObject = false;
                addParametersToTabs = true;
                useParametersToCreateComponents = true;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Levels.FirstOrDefault()))
            {
                // Check if entity manager have parameters that does not belong to level primary key.
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Levels.FirstOrDefault()))
                {
                    // The error is logged on the node, and a general warning carries the entity
                    // manager's name so it can be found outside the instance.
                    warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, warningMessage);
                    LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                }
                isEntityMainObject = false;
            }

            if (isEntityMainObject)
            {
                ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
            }

            if (useParametersToCreateComponents)
            {
                useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersAtt.Value = "True";
                // This flag is stored as an attribute only in the subordinate case.
                entityManagerNode.Attributes.Append(useParametersAtt);
            }

            // The flag starts false and becomes true once any tabular tab reports creating the
            // general node; later tabular tabs receive the current value.
            generalNodeCreated = false;
            foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
            {
                //Before we add components to our subordLevel entityManager we should add parameters from subordinated param that are not in selected level
                //Ex: Params Customer, Date and CustomerLoans from parent level. We should add ToDate to our Subordinado(CustomerLoans) EntityManager tab
                if (addParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
                {
                    // Only tabs with no parameter elements get copies. An existing empty
                    // parameters element is reused, or a new one is created; each entity manager
                    // parameter is deep-cloned so the tab's copy is separate from the original.
                    XmlNode existingParams = tab.SelectSingleNode("parameters");
                    if (existingParams == null)
                    {
                        existingParams = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tab.AppendChild(existingParams);
                    }
                    foreach (XmlNode curr in entityManagerNode.SelectNodes("parameters/parameter"))
                    {
                        existingParams.AppendChild(curr.CloneNode(true));
                    }
                }
                // The type is compared case-insensitively. A defaultgrid tab gets default-grid
                // conversion and then grid conversion, userdefined and referencedtab share one
                // conversion, and other types are left as they are.
                if (tab.Attributes["type"].Value.ToLower() == "tabular")
                {
                    generalNodeCreated = ConvertTabularNode(levelElement, (XmlElement)tab, false, generalNodeCreated) || generalNodeCreated;
                }
                else if (tab.Attributes["type"].Value.ToLower() == ("grid"))
                {
                    ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                }
                else if (tab.Attributes["type"].Value.ToLower() == ("defaultgrid"))
                {
                    ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                    ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                }
                else if ((tab.Attributes["type"].Value.ToLower() == ("userdefined")) || (tab.Attributes["type"].Value.ToLower() == ("referencedtab")))
                {
                    ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                }
            }
            // Renaming happens after the loop, because the loop selects by the "tabs/tab" path;
            // the node itself is renamed last, after the general node is generated.
            RenameElement(entityManagerNode.SelectSingleNode("tabs") as XmlElement, "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RenameElement(entityManagerNode, "entityManager");
        }
    }
}
