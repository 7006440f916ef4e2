/*
 * Converts the level elements of a pattern instance from the older layout into the newer one,
 * editing the instance XML in place. ConvertLevelNode is the entry point. It finds a level's
 * selection and view children and names each one by whether the level is the main transaction or a
 * subordinated one. It then hands the selection to ConvertSelectionNode and the view to
 * ConvertEntityManagerNode. The view conversion decides, from how its parameters match the
 * transaction levels, whether to convert them, copy them into tabs or leave them, and then
 * converts each tab by its type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        #region Conversion Methods

        /// <summary>
        /// Reports whether levelName matches the associated table of a level directly under the
        /// main transaction's root. The table name is compared, not the level name, ignoring case.
        /// For example, a child level Line whose table is OrderLine gives true for OrderLine and
        /// false for Line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransactionObject;
            mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
            // Retries with a T prefix, so mainTransactionName Order also finds TOrder.
            if (mainTransactionObject == null)
                mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));

            using (IEnumerator<TransactionLevel> levelsEnumerator = mainTransactionObject.Structure.Root.Levels.GetEnumerator())
            {
                while (levelsEnumerator.MoveNext())
                {
                    TransactionLevel level = levelsEnumerator.Current;

                    // A root child that has the main transaction's own name is never counted as
                    // subordinated.
                    if (mainTransactionName.EqualsIgnoreCase(level.Name))
                    {
                        continue;
                    }
                    if (level.AssociatedTable.Name.EqualsIgnoreCase(levelName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does the same two-step lookup for any given name, and returns null when neither Name nor
        /// TName exists in currentModel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction mainTransactionObject;
            mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
            if (mainTransactionObject == null)
            {
                mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
            }
            return mainTransactionObject;
        }

        /// <summary>
        /// Renames and converts the selection and view children of one level element; either child
        /// may be absent and is then skipped. Both are renamed before their converters run, so the
        /// converters see the final name attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.GetAttribute("name");
            bool isSubordLevel = false;

            // A match marks each present child with a warning and makes the view convert as a
            // subordinated level.
            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                string log = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, log);
                }
                if (entityManagerNode != null)
                {
                    LogInstanceWarning(entityManagerNode, log);
                }
            }

            if (entityManagerNode != null)
            {
                // XmlAttributeCollection.Append replaces any existing attribute of the same name,
                // so each child is left with an empty name attribute that the branches below fill
                // in.
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // The main transaction's own level gets the default name. Its former web panel,
            // oldSettingsFile plus the level name, is queued in obsoleteObjects, but only when a
            // view child exists.
            if (mainTransactionName.EqualsIgnoreCase(levelName))
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].InnerText = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel,
                            new QualifiedName(oldSettingsFile + levelName)));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].InnerText = "<default>";
                }
            }
            else
            {
                // Other levels get H, oldSettingsFile and the level name joined. With
                // oldSettingsFile WW and level Line, both children become HWWLine.
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].InnerText = "H" + (oldSettingsFile + levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].InnerText = "H" + (oldSettingsFile + levelName);
                }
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
        /// Converts a selection element in place. It expects isMain, description and caption
        /// attributes to be present on the element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            XmlAttribute instanceNameAttr;

            ConvertMasterPageProperty(selectionNode);

            // Records the old instance name on the element under ConvertedFrom90InstanceName.
            instanceNameAttr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceNameAttr.InnerText = instanceName;
            selectionNode.Attributes.Append(instanceNameAttr);

            // An isMain of false, in any letter case, becomes <default>; other values are kept.
            if (selectionNode.Attributes["isMain"].InnerText.ToLower().Equals("false"))
            {
                selectionNode.Attributes["isMain"].InnerText = "<default>";
            }

            // Runs before the caption step, so an empty caption below inherits the level's real
            // description and not the literal <default>.
            if (selectionNode.Attributes["description"].InnerText.Equals("<default>"))
            {
                selectionNode.Attributes["description"].InnerText = levelElement.Attributes["description"].InnerText;
            }

            // A caption that starts with a quote is treated as a literal, and every single and
            // double quote is removed, not just the outer pair: 'Order's list' becomes Orders
            // list.
            if (selectionNode.Attributes["caption"].InnerText.IndexOf("'") == 0 || selectionNode.Attributes["caption"].InnerText.IndexOf("\"") == 0)
            {
                selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].InnerText.Replace("'", "");
                selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].InnerText.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].InnerText.Equals(string.Empty))
            {
                // Only a caption that is exactly empty falls back to the description.
                selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["description"].InnerText;
            }

            // The workWith child is dropped if present.
            RemoveNodeIfExists(selectionNode, "workWith");
        }

        /// <summary>
        /// Converts a view element in place. It tags the element with the instance name, splits the
        /// caption, renames backToSelection, decides how the parameters are handled, converts each
        /// tab by type, and finally strips components under tabs and the entityManager child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute instanceNameAttr;
            Transaction mainTransactionObject;

            bool warningRequiredForAllGrids;
            XmlAttribute captionAttr;
            XmlAttribute captionValueAttr;
            XmlAttribute useParametersAttr;
            string log;

            bool convertParameters;
            bool copyParametersToTabs;
            bool useParametersToCreateComponents;

            instanceNameAttr = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceNameAttr.InnerText = instanceName;
            entityManagerNode.Attributes.Append(instanceNameAttr);

            ConvertCaptionProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // If the caption text names an attribute in currentModel, it moves into captionAtt
                // and is converted as an attribute reference; otherwise it moves into
                // captionValue. Either way, caption is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].InnerText) != null)
                {
                    captionAttr = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAttr.InnerText = entityManagerNode.Attributes["caption"].InnerText;
                    entityManagerNode.Attributes.Append(captionAttr);
                    entityManagerNode.Attributes["caption"].InnerText = string.Empty;
                    ConvertGridAttributeNode(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    captionValueAttr = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValueAttr.InnerText = entityManagerNode.Attributes["caption"].InnerText;
                    entityManagerNode.Attributes.Append(captionValueAttr);
                    entityManagerNode.Attributes["caption"].InnerText = string.Empty;
                }

                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                // The main transaction comes from the _mainTransactionObject field, not from a
                // lookup by name.
                mainTransactionObject = (Transaction)_mainTransactionObject;

                convertParameters = true;
                copyParametersToTabs = false;
                useParametersToCreateComponents = false;

                // There are three cases. A subordinated level, or parameters that match a non-root
                // level, keeps the list, copies it into tabs and sets
                // useParametersToCreateComponents. Parameters that match the root are converted to
                // a parameter node. Any other parameters are left alone, with an error when they
                // lack the root's key.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
                {
                    convertParameters = false;
                    copyParametersToTabs = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                    {
                        // The message is logged on the instance node and also to the general log,
                        // which adds the view's name.
                        log = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, log);
                        LogWarning(log + "EntityManager: " + entityManagerNode.Attributes["name"].InnerText);
                    }
                    convertParameters = false;
                }

                if (convertParameters)
                {
                    ConvertListOfParametersNodeToParameterNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParametersToCreateComponents)
                {
                    useParametersAttr = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersAttr.InnerText = "True";
                    entityManagerNode.Attributes.Append(useParametersAttr);
                }

                warningRequiredForAllGrids = false;

                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // A tab that already has any parameter keeps its own. Other tabs get clones of
                    // every view parameter, and the parameters element is created when missing.
                    // Cloning matters because appending the originals would move them out of the
                    // view.
                    if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode paramsNode = tabNode.SelectSingleNode("parameters");
                        if (paramsNode == null)
                        {
                            paramsNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(paramsNode);
                        }
                        foreach (XmlNode instanceParamNode in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            paramsNode.AppendChild(instanceParamNode.Clone());
                        }
                    }

                    // The tab type is compared ignoring case, and a type outside the five handled
                    // here is left unconverted.
                    if (tabNode.Attributes["type"].InnerText.ToLower().Equals("tabular"))
                    {
                        // The call comes first in the OR, so it runs for every tabular tab even
                        // after the flag is already true.
                        warningRequiredForAllGrids = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, warningRequiredForAllGrids) || warningRequiredForAllGrids;
                    }
                    else if (tabNode.Attributes["type"].InnerText.ToLower().Equals("grid"))
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].InnerText.ToLower().Equals("defaultgrid"))
                    {
                        // Default grid tabs get their own conversion first and then the ordinary
                        // grid conversion.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabNode.Attributes["type"].InnerText.ToLower().Equals("userdefined") ||
                        tabNode.Attributes["type"].InnerText.ToLower().Equals("referencedtab"))
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }
            // This cleanup runs only after every tab has been converted.
            RemoveNodeIfExists((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RemoveNodeIfExists(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Returns true at the first non-root level whose parameters match according to
        /// EntityManagerParametersEqualToLevel. The root is skipped by reference, so a root match
        /// is left to the caller's own check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            bool parametersCorrespondToSubordinated = false;

            using (IEnumerator<TransactionLevel> levelsEnumerator = mainTransactionObject.Structure.GetLevels().GetEnumerator())
            {
                while (levelsEnumerator.MoveNext())
                {
                    TransactionLevel level = levelsEnumerator.Current;
                    if (level != mainTransactionObject.Structure.Root
                        && EntityManagerParametersEqualToLevel(entityManagerNode, level))
                    {
                        parametersCorrespondToSubordinated = true;
                        return parametersCorrespondToSubordinated;
                    }
                }
            }
            return parametersCorrespondToSubordinated;

        }

        #endregion
    }
}
