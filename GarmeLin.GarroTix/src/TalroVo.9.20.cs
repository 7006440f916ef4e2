/*
 * Rewrites one level element of an imported pattern instance (its optional "selection" and "view"
 * children) into the converted instance layout, working on the XML in place. ConvertLevelNode is
 * the entry point: it asks LevelNodeIsSuborLevel whether the level is a subordinate level of the
 * main transaction, names both nodes, then hands them to ConvertSelectionNode and
 * ConvertEntityManagerNode. ConvertEntityManagerNode moves the caption, decides whether parameters
 * are converted, and sends each tab to a converter chosen by its type. All methods share state
 * inherited from PatternImportHelper: currentModel, mainTransactionName, _mainTransactionObject,
 * oldSettingsFile and obsoleteObjects.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.Menu;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Custom2G;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using GarmeLin.K2B.Common.StyleGuideConverter;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on the base class to set currentModel, mainTransactionName and _mainTransactionObject
    /// before any conversion method is called.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // Looks up the transaction by the plain name first, then with a "T" prefix, the same
            // lookup GetTransactionObject does but driven by the mainTransactionName field.
            Transaction mainTransaction = currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));

            // check "T" + transaction name
            if (mainTransaction == null)
                mainTransaction = currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));

            if (mainTransaction != null)
            {
                // Only the direct child levels of the root are checked, and a child whose name
                // equals the main transaction name is skipped. For example, with main "Customer"
                // and child levels "Address" and "Phone", "Address" returns true and "Customer"
                // returns false.
                foreach (TransactionLevel oLevelName in mainTransaction.Structure.Root.Levels)
                    if (mainTransactionName != oLevelName.Name)
                    {
                        if (levelName == oLevelName.Name)
                            return true;
                    }
            }

            // Also reached when the transaction is found under neither name, so an unknown
            // transaction means no subordinate levels.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            // The parameter shadows the inherited mainTransactionName field, so callers can look
            // up any transaction, not only the main one.
            Transaction mainTransaction = currentModel.Objects.Get<Transaction>(new QualifiedName(mainTransactionName));

            // check "T" + transaction name
            if (mainTransaction == null)
            {
                mainTransaction = currentModel.Objects.Get<Transaction>(new QualifiedName("T" + mainTransactionName));
            }
            return mainTransaction;
        }

        // instanceNode - created WPB instance (to create nodes inside instance)
        // levelNode - node from 90 xml
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            // Both children are optional and each step below checks for null, but the level must
            // carry a name attribute or reading it throws.
            XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.Attributes["name"].Value;
            bool isSubordLevel = false;
            string warningMeesage = null;

            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                // The same warning is attached to whichever of the two nodes exists, so the user
                // sees it at both places.
                warningMeesage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

                if (selectionNode != null)
                    LogInstanceWarning(selectionNode, warningMeesage);
                if (entityManagerNode != null)
                    LogInstanceWarning(entityManagerNode, warningMeesage);
            }

            // Appending a new attribute replaces any existing "name" on the node with an empty
            // one, which the branch below then fills.
            if (entityManagerNode != null)
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            if (selectionNode != null)
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

            // The main level's nodes get the "<default>" name. Its backed-up form web panel is
            // queued in obsoleteObjects only when a view node exists.
            if (mainTransactionName == levelName)
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(CommonUtils.GetFormNameForBackedUpInstance(oldSettingsFile, levelName))));
                }
                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = "<default>";
            }
            else
            {
                // Any other level's nodes get "H" followed by the backed-up form name of that
                // level.
                if (entityManagerNode != null)
                    entityManagerNode.Attributes["name"].Value = ("H" + CommonUtils.GetFormNameForBackedUpInstance(oldSettingsFile, levelName));
                if (selectionNode != null)
                    selectionNode.Attributes["name"].Value = ("H" + CommonUtils.GetFormNameForBackedUpInstance(oldSettingsFile, levelName));
            }

            // Conversion runs after naming, so the later warning text that reads the view's name
            // shows the new value.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }

            if (entityManagerNode != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, isSubordLevel, instanceName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            // convert master page property ($(MAIN_MASTER_PAGE))
            ConvertMasterPageProperty(selectionNode);

            XmlAttribute originalInstanceNameAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            originalInstanceNameAttribute.Value = instanceName;
            selectionNode.Attributes.Append(originalInstanceNameAttribute);

            // The isMain, description and caption attributes must exist on the selection node. A
            // case-insensitive "false" becomes "<default>".
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
                selectionNode.Attributes["isMain"].Value = "<default>";

            if (selectionNode.Attributes["description"].Value == "<default>")
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

            // Because of the else-if, a caption made only of quotes ends up empty and does not
            // fall back to the description. An empty caption takes the description, which may
            // itself have just been copied from the level.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;

            // Action-to-button conversion runs last, after the attributes above are settled.
            ConvertWorkWithActionsToWorkWithButtons(selectionNode, "workWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            // Records the source instance name on the node, as ConvertSelectionNode does for the
            // selection node.
            XmlAttribute originalInstanceNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            originalInstanceNameAttribute.Value = instanceName;
            entityManagerNode.Attributes.Append(originalInstanceNameAttribute);

            ConvertCaptionNode(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            // If the caption names a transaction attribute it moves to captionAtt and is converted
            // as an object reference. Otherwise the text moves to captionValue. In both cases
            // caption is left empty.
            if (CommonUtils.GetTransactionAttribute(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
            {
                // Caption is an attribute: move it to captionAtt.
                XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionAttribute);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
                ConvertObjectReferenceAttribute(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
            }
            else
            {
                XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
                entityManagerNode.Attributes.Append(captionAttribute);
                entityManagerNode.Attributes["caption"].Value = string.Empty;
            }

            // REPLACE BACK TO SELECTION WITH BACK TO WORKWITH ACTION
            ConvertBackToSelectionActionToWorkWithActionInEntityManager(entityManagerNode, "backToSelection", "backToWorkWith");

            // The cast expects _mainTransactionObject to hold a Transaction. Its root level is
            // read below unless the level is already known to be subordinate.
            Transaction mainTransaction = (Transaction)_mainTransactionObject;
            bool convertParameters = true;

            // The parameters are converted only when they match the root level. Subordinate levels
            // skip conversion. Other mismatches also skip it, and raise an error and a warning
            // only when the parameters do not contain the root level's key.
            if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
            {
                isSubordLevel = true;
                convertParameters = false;
            }
            else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
            {
                if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
                {
                    // LEVEL - JUST AN INFORMATION THAT ONLY PK IS SUPPORTED IN ENTITY MANAGER PARAMETERS
                    string entityWarning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                    LogInstanceError(entityManagerNode, entityWarning);
                    LogWarning(entityWarning + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                }
                convertParameters = false;
            }

            if (convertParameters)
            {
                ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
            }

            // Subordinate levels are marked so their tabs are created with parameters.
            if (isSubordLevel)
            {
                // If useParametersToCreateComponents is false, no parameters are sent to subordinated tabs.
                XmlAttribute useParametersToCreateComponentsAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                useParametersToCreateComponentsAtt.Value = "True";
                entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
            }

            bool tabularNode = false;

            // Tabs are handled in document order. Each one may first receive parameters, then is
            // converted according to its type attribute.
            foreach (XmlNode tabnode in entityManagerNode.SelectNodes("tabs/tab"))
            {
                // subordinated tabs without parameters receive the entityManager parameters
                if (isSubordLevel && tabnode.SelectNodes("parameters/parameter").Count == 0)
                {
                    // A subordinate tab with no parameter elements gets copies of every entity
                    // manager parameter, creating the parameters element if it is missing. Clone
                    // makes deep copies owned by the same document.
                    XmlNode newTabnodeParameters = tabnode.SelectSingleNode("parameters");
                    if (newTabnodeParameters == null)
                    {
                        newTabnodeParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                        tabnode.AppendChild(newTabnodeParameters);
                    }

                    foreach (XmlNode subordinatedPk in entityManagerNode.SelectNodes("parameters/parameter"))
                    {
                        newTabnodeParameters.AppendChild(subordinatedPk.Clone());
                    }
                }

                // The type attribute is required and compared case-insensitively. Types other than
                // the five listed are left unchanged.
                if (tabnode.Attributes["type"].Value.ToLower() == "tabular")
                {
                    // tabularNode only ever goes from false to true. It is passed in so later
                    // tabular tabs know an earlier one already returned true.
                    tabularNode = ConvertTabularNode(levelElement, (XmlElement)tabnode, false, tabularNode) || tabularNode;
                }
                else if (tabnode.Attributes["type"].Value.ToLower() == "grid")
                {
                    ConvertGridTab(levelElement, (XmlElement)tabnode, entityManagerNode);
                }
                else if (tabnode.Attributes["type"].Value.ToLower() == "defaultgrid")
                {
                    // A default grid tab is first turned into a grid tab and then converted again
                    // as a grid.
                    ConvertDefaultGridTab(levelElement, (XmlElement)tabnode);
                    ConvertGridTab(levelElement, (XmlElement)tabnode, entityManagerNode);
                }
                else if (tabnode.Attributes["type"].Value.ToLower() == "userdefined" || tabnode.Attributes["type"].Value.ToLower() == "referencedtab")
                {
                    ConvertUserDefinedTab(levelElement, (XmlElement)tabnode);
                }
            }

            // The order matters: tab actions become buttons, then the general node is added if it
            // is absent, then the entity manager's own actions become buttons.
            ConvertWorkWithActionsToWorkWithButtons((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

            ConvertWorkWithActionsToWorkWithButtons(entityManagerNode, "entityManager");
        }
    }
}
