/*
 * Rewrites one level of a pattern instance's XML into "selection" and "view" (entity manager)
 * nodes, editing the XML in place. ConvertLevelNode is the entry point. It uses
 * LevelNodeIsSuborLevel to check whether the level is subordinated to the main transaction, names
 * each child node from oldSettingsFile, and then passes the nodes to ConvertSelectionNode and
 * ConvertEntityManagerNode. The entity manager step checks its parameters against the main
 * transaction's root level before it converts each tab by type. The methods share currentModel,
 * mainTransactionName, _mainTransactionObject, oldSettingsFile and obsoleteObjects.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the main transaction can be found and a root level named like the
        /// main transaction has a subordinated transaction whose name equals levelName. A
        /// transaction that cannot be found by either name gives false.
        /// </summary>
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransaction = Jalnora.Architecture.Common.Services.ModelManagerEx.GetKBObject(this.currentModel, new QualifiedName(this.mainTransactionName)) as Transaction;

            if (mainTransaction == null)
            {
                // If the plain name finds no transaction, the lookup is retried with a "T" prefix,
                // so "Order" falls back to "TOrder"; GetTransactionObject uses the same fallback.
                string trnPrefix = @"T" + mainTransactionName;
                mainTransaction = Jalnora.Architecture.Common.Services.ModelManagerEx.GetKBObject(this.currentModel, new QualifiedName(trnPrefix)) as Transaction;
            }

            if (mainTransaction != null)
            {
                // The enumerator is walked by hand and disposed in finally, which behaves like a
                // foreach. The early return still disposes it.
                IEnumerator<TransactionLevel> enumerator = mainTransaction.Structure.Root.Levels.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        TransactionLevel item = enumerator.Current;

                        if (item.Subord != null && item.Subord.TransactionName.Equals(levelName) && item.Name.Equals(mainTransactionName))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }

            }

            return false;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so lookups use the caller's name. The
        /// result is a direct cast, and it stays null when neither name is found.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction trn;

            trn = (Transaction)currentModel.GetKBObject(new QualifiedName(mainTransactionName));

            if (trn == null)
            {
                trn = (Transaction)currentModel.GetKBObject(new QualifiedName("T" + mainTransactionName));
            }

            return trn;
        }

        /// <summary>
        /// Both child nodes are optional; every step below checks for null, so a level with only a
        /// selection or only a view is converted partly.
        /// </summary>
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = (string)levelNode.Attributes["name"].Value;
            bool isSubordLevel = false;

            // Subordinated levels get a warning on each node present, and the flag is passed on to
            // ConvertEntityManagerNode, where it makes the tabs dynamic.
            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                string msg = "Subordinated level found:" + levelName + @". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

                if (selectionNode != null)
                    LogInstanceWarning(selectionNode, msg);

                if (entityManagerNode != null)
                    LogInstanceWarning(entityManagerNode, msg);
            }

            // XmlAttributeCollection.Append replaces an attribute with the same name, so an
            // existing "name" is reset to empty here before one of the branches below assigns it.
            if (entityManagerNode != null)
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));

            if (selectionNode != null)
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

            if (mainTransactionName == levelName)
            {
                //main level
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    // On the main level, the web panel whose name oldSettingsFile holds for this
                    // level is queued in obsoleteObjects.
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName((string)oldSettingsFile[levelName])));
                }

                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "<default>";
            }
            else
            {
                // Other levels take the name from oldSettingsFile prefixed with "H"; a stored
                // value "WWLine" becomes "HWWLine".
                if (entityManagerNode != null)
                    entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile[levelName];

                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile[levelName];
            }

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
        /// Expects isMain, description and caption attributes on the node. The description is
        /// filled before the caption so that an empty caption can copy it.
        /// </summary>
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);

            // Records the source instance name on the node; ConvertEntityManagerNode adds the same
            // attribute.
            XmlAttribute kbUid = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            kbUid.Value = instanceName;
            selectionNode.Attributes.Append(kbUid);

            // The value is lowercased before comparison, so "False" and "FALSE" also reset to
            // "<default>".
            if (Jalnora.Common.Helpers.Str.ToLower(selectionNode.Attributes["isMain"].Value) == "false")
                selectionNode.Attributes["isMain"].Value = "<default>";

            if (selectionNode.Attributes["description"].Value == "<default>")
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

            string defaultCaption = selectionNode.Attributes["caption"].Value;

            // Quotes are stripped from the caption, so 'Customers' becomes Customers. Only a
            // caption with no quotes that is exactly empty falls back to the description.
            if (defaultCaption.Contains("'") || defaultCaption.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (defaultCaption == String.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            SetGxObjectAttributeProperty(selectionNode, "workWith");
        }

        /// <summary>
        /// The decision on parameters always uses the main transaction's root level, whichever
        /// level is being converted.
        /// </summary>
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute kbUid = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            kbUid.Value = instanceName;
            entityManagerNode.Attributes.Append(kbUid);

            ClearDefaultValue(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // If the caption text names a KB object in the model, it moves to captionAtt and
                // is marked as an Attribute reference. Otherwise it moves to captionValue. In both
                // cases caption is left empty.
                if (Jalnora.Architecture.Common.Services.ModelManagerEx.GetKBObject(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                    SetGxObjectAttributeProperty(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValAtt);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                }

                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                Transaction levelRefTrn = (Transaction)_mainTransactionObject;
                bool convertParametersPrefix = true;
                bool entityManagerIsDynamic = false;
                bool createComponentsWithParameters = false;

                // verify if generate all parameters to create components
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, levelRefTrn))
                {
                    convertParametersPrefix = false;
                    entityManagerIsDynamic = true;
                    createComponentsWithParameters = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)levelRefTrn.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)levelRefTrn.Structure.Root))
                    {
                        string warningMsg = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, warningMsg);
                        LogWarning(warningMsg + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }

                    convertParametersPrefix = false;
                }

                // Prefixes are converted only when the parameters equal the root level's.
                if (convertParametersPrefix)
                {
                    EntityManagerParametersConvertPrefix((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (createComponentsWithParameters)
                {
                    XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersToCreateComponents.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersToCreateComponents);
                }

                bool fixedTabularTabNodeExists = false;

                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // In a dynamic instance, a tab with no parameter elements gets deep copies of
                    // every entity manager parameter, and a "parameters" element is created first
                    // if there is none.
                    if (entityManagerIsDynamic && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        //dynamic instance with updating parameters
                        XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
                        if (parametersNode == null)
                        {
                            parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(parametersNode);
                        }
                        foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            parametersNode.AppendChild(parameter.CloneNode(true));
                        }
                    }

                    string tabType = Jalnora.Common.Helpers.Str.ToLower(tabNode.Attributes["type"].Value);

                    if (tabType == "tabular")
                    {
                        // The flag accumulates with |=, so once one tabular tab returns true, each
                        // later tabular tab is told that a fixed tabular tab already exists.
                        fixedTabularTabNodeExists |= ConvertTabularNode(levelElement, (XmlElement)tabNode, false, fixedTabularTabNodeExists);
                    }
                    else if (tabType == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabType == "defaultgrid")
                    {
                        // Default grid tabs get their own preparation first and then take the same
                        // grid conversion as "grid" tabs. Tab types not listed here are left
                        // unchanged.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabType == "userdefined" || tabType == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }

            // These steps run after all tabs are converted: the tabs container is marked as
            // components, a general node is ensured, and the node is marked as the entity manager.
            SetGxObjectAttributeProperty((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            SetGxObjectAttributeProperty(entityManagerNode, "entityManager");
        }
    }
}
