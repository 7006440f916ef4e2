/*
 * Converts an entity-manager XML node from an older pattern instance into the newer pattern layout
 * during import, working in place on the node and the level element it belongs to.
 * ConvertEntityManagerNode is the entry point: it tags the node with the instance name and
 * rewrites its caption and master page. It then compares the node's parameters with the primary
 * keys of the main transaction's levels to decide how parameters and tabs are handled. Each tab is
 * dispatched by type to conversion methods defined elsewhere in the class. It reads shared state
 * inherited from the import helper, namely currentModel and _mainTransactionObject.
 */
using System;
using System.Linq;

using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UIControls;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Metadata;
using Artech.Genexus.Common.Entities;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Helper partial for pattern import whose members here are used by the instance mappings.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        #region methods used by mappings

        /// <summary>
        /// True when the parameters exactly match the primary key of any level other than the root;
        /// stops at the first such level.
        /// </summary>
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            bool subordLevelFound = false;
            foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
            {
                // The root is skipped because an exact root match is handled by a separate branch
                // in ConvertEntityManagerNode.
                if (level != mainTransactionObject.Structure.Root &&
                    EntityManagerParametersEqualToLevel(entityManagerNode, level))
                {
                    subordLevelFound = true;
                    break;
                }
            }
            return subordLevelFound;
        }
        /// <summary>
        /// Tests set equality by name in two passes: every parameter must name a key attribute of
        /// the level, and every key attribute must be named by some parameter. Duplicates are not
        /// counted, so parameters A, A against key A give true, and no parameters against an empty
        /// key also give true.
        /// </summary>
        private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");

            foreach (XmlNode param in parameters)
            {
                XmlNode parameterNode = param;
                // Every parameter must carry a name attribute, otherwise reading Value on the null
                // result throws.
                var pkAttribute = transactionLevel.PrimaryKey.Find(pk => pk.Name == parameterNode.Attributes.GetNamedItem("name").Value);
                if (pkAttribute == null)
                {
                    return false;
                }
            }

            foreach (var pk in transactionLevel.PrimaryKey)
            {
                bool foundPKParamInLevel = false;
                foreach (XmlNode param in parameters)
                {
                    if (param.Attributes.GetNamedItem("name").Value == pk.Name)
                    {
                        foundPKParamInLevel = true;
                        break;
                    }
                }
                if (!foundPKParamInLevel)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// One-way test: true when every key attribute of the level is named by some parameter,
        /// extra parameters allowed. For key Id with parameters Id and Mode this gives true, while
        /// EntityManagerParametersEqualToLevel gives false.
        /// </summary>
        private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode, TransactionLevel transactionLevel)
        {
            XmlNodeList parameters = entityManagerNode.SelectNodes("parameters/parameter");
            foreach (var pk in transactionLevel.PrimaryKey)
            {
                bool foundPKParamInLevel = false;
                foreach (XmlNode param in parameters)
                {
                    if (param.Attributes.GetNamedItem("name").Value == pk.Name)
                    {
                        // Without a break the scan continues to the end, but the outcome is the
                        // same.
                        foundPKParamInLevel = true;
                    }
                }
                if (!foundPKParamInLevel)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Converts one entity-manager node in place: caption, master page and back-navigation
        /// value first, then the parameter classification, then each tab, and finally the cleanup
        /// of components and the general entry.
        /// </summary>
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute instanceNameNode =
                    entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceNameNode.Value = instanceName;
            entityManagerNode.Attributes.Append(instanceNameNode);

            // The caption is converted before it is read below, so the model lookup sees the
            // converted value.
            this.ConvertAttributeValue(entityManagerNode, "caption");
            this.ConvertMasterPageProperty(entityManagerNode);

            string caption = entityManagerNode.Attributes.GetNamedItem("caption").Value;
            // A caption that names a model attribute is moved to captionAtt and turned into an
            // attribute reference; any other caption becomes a literal captionValue. Either way
            // the original caption is emptied.
            if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, caption) != null)
            {
                XmlAttribute captionAttNode =
                        entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                captionAttNode.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                entityManagerNode.Attributes.Append(captionAttNode);
                entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;

                this.XmlElementValueConvertToAttribute(entityManagerNode, "captionAtt", ObjClass.Attribute);
            }
            else
            {
                XmlAttribute captionNode =
                        entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionNode.Value = entityManagerNode.Attributes.GetNamedItem("caption").Value;
                entityManagerNode.Attributes.Append(captionNode);
                entityManagerNode.Attributes.GetNamedItem("caption").Value = string.Empty;
            }

            this.XmlElementValueChangeAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

            Transaction mainTransactionObject = (Transaction)_mainTransactionObject;

            // isCurrLevelInEMH stays true only when the parameters exactly match the root key; the
            // subordinate branch and the mismatch branch both clear it.
            bool isCurrLevelInEMH = true;
            bool isKeyInEMGridTab = false;
            bool isComesFromSubordinatedNode = false;
            bool useParametersToCreateComponents = false;

            // Subordinate case, taken when the caller says so or when the parameters match a
            // non-root level key: tabs will inherit the parameters and the node is flagged to
            // build components from them.
            if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
            {
                isCurrLevelInEMH = false;
                isComesFromSubordinatedNode = true;
                useParametersToCreateComponents = true;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
            {
                // The log is written only when some root key attribute is missing from the
                // parameters. With root key Id, parameters Id and Mode log nothing, while
                // parameters Mode alone log both an instance error and a warning.
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    string searchValue = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, searchValue);
                    LogWarning(searchValue + "EntityManager: " + entityManagerNode.Attributes.GetNamedItem("name").Value);
                }
                isCurrLevelInEMH = false;
            }

            if (isCurrLevelInEMH)
            {
                // When the parameters are exactly the root key they are dropped, since they add
                // nothing to the current level.
                this.XmlElementRemoveAllChildNodes((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
            }

            if (useParametersToCreateComponents)
            {
                XmlAttribute useParametersNode =
                        entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersNode.Value = "True";
                entityManagerNode.Attributes.Append(useParametersNode);
            }

            foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
            {
                // In the subordinate case, a tab with no parameters of its own receives deep
                // copies of the entity manager's parameters, and a parameters element is created
                // when absent.
                if (isComesFromSubordinatedNode && tabNode.SelectNodes("parameters/parameter").Count == 0)
                {
                    XmlElement parametersNode = (XmlElement)tabNode.SelectSingleNode("parameters");
                    if (parametersNode == null)
                    {
                        parametersNode = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tabNode.AppendChild(parametersNode);
                    }

                    XmlNodeList parList = entityManagerNode.SelectNodes("parameters/parameter");
                    foreach (XmlNode par in parList)
                    {
                        parametersNode.AppendChild(par.CloneNode(true));
                    }
                }
                // Lower-casing makes the type match case-insensitive; a tab whose type is not
                // listed is left unconverted.
                switch (tabNode.Attributes.GetNamedItem("type").Value.ToLower())
                {
                    case "tabular":
                        // Or-ing with the previous value keeps the flag true once any tabular tab
                        // has reported it.
                        isKeyInEMGridTab =
                            ConvertTabularNode(levelElement, (XmlElement)tabNode, false, isKeyInEMGridTab) | isKeyInEMGridTab;
                        break;

                    case "grid":
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                        break;

                    // A default grid tab gets its default-grid conversion and then the same
                    // conversion as an ordinary grid tab.
                    case "defaultgrid":
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                        break;

                    case "userdefined":
                    case "referencedtab":
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                        break;
                }
            }
            this.XmlElementRemoveChildNodeIfEmpty((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

            // Makes sure a general component exists once all tabs have been converted.
            this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

            this.XmlElementRemoveChildNodeIfEmpty(entityManagerNode, "entityManager");
        }
        /// <summary>
        /// Appends a general element, with code and description General, under components when none
        /// exists. The components element must exist, otherwise AppendChild is called on null. The
        /// name is the level name plus General, so level Customer yields CustomerGeneral.
        /// </summary>
        public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
        {
            if (entityManagerNode.SelectSingleNode("components/general") == null)
            {
                XmlElement gnrleNdo = entityManagerNode.OwnerDocument.CreateElement("general");

                XmlAttribute code = entityManagerNode.OwnerDocument.CreateAttribute("code");
                XmlAttribute description = entityManagerNode.OwnerDocument.CreateAttribute("description");
                XmlAttribute name = entityManagerNode.OwnerDocument.CreateAttribute("name");

                code.Value = "General";
                description.Value = "General";
                name.Value = levelElement.Attributes.GetNamedItem("name").Value + "General";

                gnrleNdo.Attributes.Append(code);
                gnrleNdo.Attributes.Append(description);
                gnrleNdo.Attributes.Append(name);

                entityManagerNode.SelectSingleNode("components").AppendChild(gnrleNdo);
            }
        }
        /// <summary>
        /// Returns the generated name for the tab's transaction child, or an empty string when the
        /// tab has none.
        /// </summary>
        public string GetTabTransactionName(XmlElement tabElement)
        {
            XmlElement transactionNode = (XmlElement)tabElement.SelectSingleNode("transaction");
            if (transactionNode != null)
            {
                return GenerateTransactionName(transactionNode.Attributes.GetNamedItem("name").Value);
            }
            return "";
        }
        /// <summary>
        /// The transaction name is written as a plain attribute first, then converted into a
        /// transaction reference by the helper.
        /// </summary>
        public void SetRelatedTransactionInTab(XmlElement entityManagerTab, string transactionName)
        {
            XmlAttribute relatedTransactionNode = entityManagerTab.OwnerDocument.CreateAttribute("relatedTransaction");
            relatedTransactionNode.Value = transactionName;
            entityManagerTab.Attributes.Append(relatedTransactionNode);

            this.XmlElementValueConvertToAttribute(entityManagerTab, "relatedTransaction", ObjClass.Transaction);
        }
        /// <summary>
        /// Prefixes H to any explicit master page, so Main becomes HMain, while the placeholders
        /// default and none are kept. The masterPage attribute must be present.
        /// </summary>
        private void ConvertMasterPageProperty(XmlElement masterPageNode)
        {
            if (masterPageNode.Attributes.GetNamedItem("masterPage").Value != "<default>" &&
                masterPageNode.Attributes.GetNamedItem("masterPage").Value != "<none>")
            {
                masterPageNode.Attributes.GetNamedItem("masterPage").Value = "H" + masterPageNode.Attributes.GetNamedItem("masterPage").Value;
            }
        }
        #endregion
    }
}
