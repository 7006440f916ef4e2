/*
 * Converts one level element of a pattern instance's XML into a workWith or entityManager form.
 * ConvertLevelNode is the entry point. It asks LevelNodeIsSuborLevel whether the level is a
 * subordinated level of the main transaction, then names the level's selection and view children.
 * It passes the selection to ConvertSelectionNode and then the view to ConvertEntityManagerNode.
 * These methods share the class's current model, main transaction name and object, settings-file
 * prefix and obsolete-objects list.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when levelName equals the associated table name of a child level of the
        /// main transaction's root, skipping any level whose own name equals the main transaction
        /// name. The transaction is looked up by its plain name first, then with a "T" prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                // Fallback lookup: for a main transaction name "Order", this tries "TOrder" after
                // "Order" resolves to nothing.
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }

            foreach (TransactionLevel curLevel in mainTransaction.Structure.Root.Levels)
            {
                // Only direct child levels of the root are checked, so deeper nested levels never
                // produce true.
                if (mainTransactionName != curLevel.Name && curLevel.AssociatedTable.Name == levelName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same two-step lookup on the passed name, which hides the field of the same
        /// name. It returns null when neither the plain nor the "T"-prefixed name resolves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
            }
            return mainTransaction;
        }

        /// <summary>
        /// Both the selection and the view child are optional, and each step below checks for null
        /// on its own. The element must carry a "name" attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selection = (XmlElement)levelNode.SelectSingleNode("selection");
            XmlElement view = (XmlElement)levelNode.SelectSingleNode("view");
            string levelName = levelNode.Attributes["name"].Value;
            bool levelNodeIsSub = false;
            if (LevelNodeIsSuborLevel(levelName))
            {
                levelNodeIsSub = true;
                // The same message is attached to each child that exists, so the user decides per
                // node whether to keep it.
                string log = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
                if (selection != null)
                {
                    LogInstanceWarning(selection, log);
                }
                if (view != null)
                {
                    LogInstanceWarning(view, log);
                }
            }

            if (view != null)
            {
                // Appending a newly created "name" attribute replaces any existing one of that
                // name, so the value is always set afresh below.
                view.Attributes.Append(view.OwnerDocument.CreateAttribute("name"));
            }
            if (selection != null)
            {
                selection.Attributes.Append(selection.OwnerDocument.CreateAttribute("name"));
            }

            if (mainTransactionName == levelName)
            {
                if (view != null)
                {
                    view.Attributes["name"].Value = "<default>";
                    // On the main level, the old web panel named by the settings-file prefix plus
                    // the level name is queued as obsolete. This happens only when a view exists.
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile + levelName)));
                }
                if (selection != null)
                {
                    selection.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                if (view != null)
                {
                    // Other levels get a derived name. With the prefix "X" and the level "Lines",
                    // both the view and the selection become "HXLines".
                    view.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
                }
                if (selection != null)
                {
                    selection.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
                }
            }

            // Selection is converted before the view. The subordinated-level result found above is
            // passed to the view conversion.
            if (selection != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selection, instanceName);
            }
            if (view != null)
            {
                ConvertEntityManagerNode(instanceNode, levelNode, view, levelNodeIsSub, instanceName);
            }
        }

        /// <summary>
        /// Expects isMain, description and caption attributes on the selection node, and a
        /// description on the level element. The node is renamed only after all attribute edits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute convertedFromInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFromInstanceName.Value = instanceName;
            selectionNode.Attributes.Append(convertedFromInstanceName);

            // The comparison ignores case, so "False" and "FALSE" also become "<default>".
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            // Description is resolved first because an empty caption below copies the
            // already-resolved description.
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            string caption = selectionNode.Attributes["caption"].Value;
            // A caption that starts with a quote has every single and double quote removed, not
            // just the outer pair. For example, 'Customer's' becomes Customers.
            if (caption.StartsWith("'") || caption.StartsWith("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (caption == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            RenameElement(selectionNode, "workWith");
        }

        /// <summary>
        /// Moves the caption into captionAtt when it names a model attribute, and otherwise into
        /// captionValue. It then decides how parameters are handled, converts each tab by its type,
        /// and renames tabs to components and the node to entityManager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute convertedFromInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFromInstanceName.Value = instanceName;
            entityManagerNode.Attributes.Append(convertedFromInstanceName);
            RemoveQuotes(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // Quotes are stripped before this lookup, so a quoted attribute name can still
                // match.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionInput = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionInput.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionInput);
                    // In both branches the original caption is emptied, so only the new attribute
                    // carries the text.
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                    ConvertElementValueToAttributeProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }

                ConvertBackToWorkWithLinksElement(entityManagerNode, "backToSelection", "backToWorkWith");
                Transaction mainTxObject = (Transaction)_mainTransactionObject;
                bool convertParameters = true;
                bool copyParametersToTabs = false;
                bool useParametersToCreate = false;
                // Subordinated levels keep their parameters unconverted. The parameters are copied
                // into tabs that have none and used to create components.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTxObject))
                {
                    convertParameters = false;
                    copyParametersToTabs = true;
                    useParametersToCreate = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTxObject.Structure.Root))
                {
                    // Parameters that match neither a subordinated level nor the root level are
                    // left unconverted. An error is logged only if they also lack the root level's
                    // primary key.
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTxObject.Structure.Root))
                    {
                        string log = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, log);
                        LogWarning(log + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }
                    convertParameters = false;
                }

                // Conversion runs only when the parameters equal the root level's and the level is
                // not subordinated.
                if (convertParameters)
                {
                    ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParametersToCreate)
                {
                    XmlAttribute useParameterToCreate = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParameterToCreate.Value = "True";
                    entityManagerNode.Attributes.Append(useParameterToCreate);
                }

                // g carries across tabs whether any tabular conversion returned true. Its value is
                // also passed into each later call.
                bool g = false;
                XmlNodeList tabs = entityManagerNode.SelectNodes("tabs/tab");
                foreach (XmlNode tabNode in tabs)
                {
                    // A tab that already has at least one parameter keeps its own parameters
                    // untouched.
                    if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode parametersNode = tabNode.SelectSingleNode("parameters");
                        if (parametersNode == null)
                        {
                            parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabNode.AppendChild(parametersNode);
                        }

                        XmlNodeList entityManagerParameters = entityManagerNode.SelectNodes("parameters/parameter");
                        foreach (XmlNode entityManagerParameter in entityManagerParameters)
                        {
                            // Clones are appended, because appending the original node would move
                            // it out of the entityManager's parameters and leave later tabs
                            // nothing to copy.
                            parametersNode.AppendChild(entityManagerParameter.CloneNode(true));
                        }
                    }

                    // Tab types are matched case-insensitively. Types other than the four listed
                    // pass through the loop unchanged apart from the parameter copy.
                    string tabType = tabNode.Attributes["type"].Value.ToLower();
                    if (tabType == "tabular")
                    {
                        g = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, g)||g;
                    }
                    else if (tabType == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if (tabType == "defaultgrid")
                    {
                        // Default grids get their own conversion first and then the same grid
                        // conversion as "grid" tabs.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
                        ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
                    }
                    else if ((tabType == "userdefined") || (tabType == "referencedtab"))
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
                    }
                }
            }

            // Renaming happens last, after every lookup that relies on the old "tabs" and
            // "parameters" paths under this node.
            RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            RenameElement(entityManagerNode, "entityManager");
        }
    }
}
