/*
 * Rewrites the XML of a pattern instance one level node at a time into a selection and entity
 * manager layout. ConvertLevelNode is the entry point for a level. It checks the model's main
 * transaction to see whether the level is subordinated, renames the "selection" and "view"
 * children, and hands each one to ConvertSelectionNode or ConvertEntityManagerNode. Those methods
 * record the source instance name, move captions, decide whether entity manager parameters are
 * kept, and dispatch each tab to a converter chosen by its type. They share currentModel,
 * mainTransactionName, _mainTransactionObject, oldSettingsFile and obsoleteObjects with the rest
 * of the class.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using LanviRa.Utils.General;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when a direct child level of the main transaction's root has a description
        /// equal to levelName, skipping any level named like the main transaction itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransactionObject = null;
            mainTransactionObject = currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));
            if (mainTransactionObject == null)
            {
                // This is the fallback lookup: for a mainTransactionName of "Customer", the second
                // try is "TCustomer".
                mainTransactionObject = currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));
            }
            foreach (TransactionLevel item in mainTransactionObject.Structure.Root.Levels)
            {
                // The model description is trimmed but levelName is not, so " Lines " matches
                // "Lines", and the comparison is case-sensitive. Only Root.Levels is walked, so
                // levels nested deeper are not inspected.
                if (mainTransactionName != item.Name &&
                    item.Description.Trim() == levelName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same two-step lookup as above, applied to the name passed in, which hides the
        /// field of the same name. It returns null when neither the plain name nor the "T"-prefixed
        /// name exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction mainTransactionObject= null;
            mainTransactionObject = currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));
            if (mainTransactionObject == null)
            {
                mainTransactionObject = currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));
            }
            return mainTransactionObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = null;
            XmlElement entityManagerNode = null;
            string levelName = String.Empty;
            bool containsSubordLevel =false;
            string logWarning = String.Empty;

            selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            // The level element must carry a "name" attribute, or this line throws.
            levelName = levelNode.Attributes["name"].Value;

            // The flag is passed to ConvertEntityManagerNode, where it keeps the parameters and
            // copies them into the tabs.
            if (LevelNodeIsSuborLevel(levelName))
            {
                containsSubordLevel = true;
                logWarning = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, logWarning);
                }
                if (entityManagerNode != null)
                {
                    LogInstanceWarning(entityManagerNode, logWarning);
                }
            }
            if (entityManagerNode != null)
            {
                // Appending an attribute whose name is already present replaces the old one. Any
                // existing name value is therefore dropped, leaving an empty one for the branches
                // below to fill.
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // The level named like the main transaction gets "<default>" names, and its old view
            // web panel is added to obsoleteObjects.
            if (mainTransactionName == levelName)
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(NamingHelper.GetViewName(oldSettingsFile, levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                // Other levels get an "H" prefix on the name NamingHelper derives from the old
                // settings file. If the helper returns X, the attribute becomes HX.
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "H" + NamingHelper.GetViewName(oldSettingsFile, levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + NamingHelper.GetSelectionName(oldSettingsFile, levelName);
                }
            }

            // Names are assigned before these calls because ConvertEntityManagerNode reads the
            // "name" attribute when it logs a parameter error.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }
            if (entityManagerNode != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, containsSubordLevel, instanceName);
            }
        }

        /// <summary>
        /// The node must have isMain, description and caption attributes, because each is read
        /// without a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute conversionAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            conversionAtt.Value = instanceName;
            selectionNode.Attributes.Append(conversionAtt);
            // The comparison is case-insensitive, so "False" or "FALSE" also becomes "<default>".
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            // This runs before the caption step, so an empty caption falls back to the resolved
            // level description rather than to "<default>".
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }
            // Quotes are stripped, so the caption 'Customers' becomes Customers. An empty caption
            // is replaced by the description only when no quote was present.
            if (selectionNode.Attributes["caption"].Value.Contains("'") ||
                selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == String.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }
            ConvertCaptionAttribute(selectionNode, "workWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute conversionAtt = null;
            XmlAttribute captionAtt = null;
            XmlAttribute captionValue = null;
            XmlAttribute useParametersAtt = null;
            Transaction levelTransactionObject = null;
            bool removeParameters = false;
            bool copyParametersToTabs = false;
            bool useParametersToCreateComponents = false;
            bool useLevelParameters = false;
            string logWarning = String.Empty;

            conversionAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            conversionAtt.Value = instanceName;
            entityManagerNode.Attributes.Append(conversionAtt);
            ConvertTextAttribute(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);
            if (entityManagerNode != null)
            {
                // If the caption text names an attribute in the model, it moves to captionAtt and
                // is converted to an object reference. Otherwise it moves verbatim to
                // captionValue. Caption is emptied in both cases, so exactly one of the two new
                // attributes holds the text.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                    ConvertObjectReferenceAttribute(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = String.Empty;
                }
                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
                // Parameters are compared against the main transaction held in
                // _mainTransactionObject, not against a transaction looked up for this level.
                levelTransactionObject = (Transaction)_mainTransactionObject;
                // By default the parameters node is removed. A subordinated level, or parameters
                // equal to a subordinated level, keeps them, copies them into tabs and marks
                // components. Parameters that differ from the root level are also kept, and an
                // error is logged if they lack the root's primary key. Only parameters equal to
                // the root level are removed.
                removeParameters = true;
                copyParametersToTabs = false;
                useParametersToCreateComponents = false;
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, levelTransactionObject))
                {
                    removeParameters = false;
                    copyParametersToTabs = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, levelTransactionObject.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, levelTransactionObject.Structure.Root))
                    {
                        logWarning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, logWarning);
                        LogWarning(logWarning + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    removeParameters = false;
                }
                if (removeParameters)
                {
                    RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }
                if (useParametersToCreateComponents)
                {
                    useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersAtt.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersAtt);
                }
                useLevelParameters = false;
                // A tab with no parameter receives clones of the entity manager's parameters, and
                // a parameters element is created first if it is absent. Cloning leaves the
                // originals in place for the next tab. A tab that already has parameters keeps its
                // own.
                foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode tabParams = tabNode.SelectSingleNode("parameters");
                        if (tabParams == null)
                        {
                            tabParams = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(tabParams);
                        }
                        foreach (XmlNode tabParam in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            tabParams.AppendChild(tabParam.Clone());
                        }
                    }
                    // Each tab needs a "type" attribute, matched case-insensitively. Types not
                    // listed below are left unchanged.
                    string tabType = tabNode.Attributes["type"].Value.ToLower();
                    if (tabType == "tabular")
                    {
                        // The call sits on the left of ||, so every tabular tab is converted even
                        // after an earlier one returned true. Once set, the flag stays true.
                        useLevelParameters = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, useLevelParameters) || useLevelParameters;
                    }
                    else if (tabType == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabType == "defaultgrid")
                    {
                        // A default grid tab gets its own conversion first and then the ordinary
                        // grid conversion.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabType == "userdefined" || tabType == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }
            // These steps run after all tabs are handled: first the tabs caption, then a general
            // node if none was generated, then the entity manager's own caption.
            ConvertCaptionAttribute((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            ConvertCaptionAttribute(entityManagerNode, "entityManager");
        }
    }
}
