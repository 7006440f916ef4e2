/*
 * Converts the level nodes of an imported pattern instance XML document in place. For each level,
 * ConvertLevelNode finds the level's "selection" and "view" child elements, looks up the main
 * transaction through currentModel to decide whether the level is subordinated, and gives each
 * element its target name. It then passes the elements to ConvertSelectionNode and
 * ConvertEntityManagerNode. Both of those methods stamp the source instance name on their element,
 * rewrite its attributes and call InsertObject as their last step. The inherited fields
 * mainTransactionName, currentModel, oldSettingsFile and _mainTransactionObject are read
 * throughout, so they must be set before any conversion runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// The conversion steps build on the inherited PatternImportHelper members, such as the
    /// logging, renaming, tab-conversion and InsertObject helpers.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when a level of the root has the name levelName and that name
        /// differs from the main transaction name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction mainTransactionObject;

            // Looks the transaction up first by the plain name, then with a "T" prefix. For a main
            // transaction named "Invoice", the second lookup asks for "TInvoice". The loop below
            // dereferences the result, so one of the two lookups must succeed.
            mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (mainTransactionObject == null)
            {
                mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
            }

            // Only the direct levels under the structure root are searched, so deeper nested
            // levels never count as subordinated here.
            foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
            {
                if (!mainTransactionName.Equals(level.Name))
                {
                    if (level.Name == levelName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction result;

            // Uses the same two-step lookup as LevelNodeIsSuborLevel. The parameter shadows the
            // mainTransactionName field, so the caller's name is used instead of the field. The
            // result is null when neither lookup finds a transaction.
            result = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (result == null)
            {
                result = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = null;
            XmlElement entityManagerNode = null;
            string settingsName = null;
            bool isSubordLevel = false;
            string warningText = string.Empty;

            // Either child element may be absent, so every later step checks each one for null on
            // its own. The level's "name" attribute must exist, or reading it throws.
            selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
            entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
            settingsName = levelNode.Attributes["name"].Value;

            if (LevelNodeIsSuborLevel(settingsName))
            {
                isSubordLevel = true;
                // The same warning text is attached to each node that is present, so a
                // subordinated level with both a selection and a view logs two warnings.
                warningText = string.Concat("Subordinated level found:", settingsName, ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node");

                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, warningText);
                }

                if (entityManagerNode != null)
                {
                    LogInstanceWarning(entityManagerNode, warningText);
                }
            }

            if (entityManagerNode != null)
            {
                // XmlAttributeCollection.Append replaces any existing attribute with the same
                // name. Any earlier "name" is therefore dropped and left empty here, and the
                // branches below always overwrite it.
                entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
            }

            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // The main level keeps the "<default>" name. Its old entity manager name is recorded
            // in obsoleteObjects as a WebPanel key. A subordinated level never matches
            // mainTransactionName, so it always takes the "H" branch.
            if (string.Equals(mainTransactionName, settingsName))
            {
                if (entityManagerNode != null)
                {
                    entityManagerNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetEntityManagerName(settingsName))));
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
                    // Other levels get an "H" prefix on the name returned by oldSettingsFile. If
                    // GetEntityManagerName returned "ViewLine", the view would be named
                    // "HViewLine".
                    entityManagerNode.Attributes["name"].Value = string.Concat("H", oldSettingsFile.GetEntityManagerName(settingsName));
                }

                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = string.Concat("H", oldSettingsFile.GetSelectionName(settingsName));
                }
            }

            // The selection is converted before the entity manager. isSubordLevel is passed on so
            // the view can reuse its parameters in its tabs.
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
            XmlAttribute referToInstanceNode;

            ConvertMasterPageProperty(selectionNode);

            referToInstanceNode = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            referToInstanceNode.Value = instanceName;
            selectionNode.Attributes.Append(referToInstanceNode);

            // The "?." keeps a missing isMain attribute from throwing: the comparison with null is
            // false, so nothing changes. A value of "False" or "FALSE" is also reset to
            // "<default>".
            if (string.Equals(selectionNode.Attributes["isMain"]?.Value.ToLower(), "false"))
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            // The description is filled in before the caption check below, so an empty caption can
            // pick up the level's description.
            if (string.Equals(selectionNode.Attributes["description"]?.Value, "<default>"))
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // When the caption starts with a quote, every single and double quote in the whole
            // value is removed, not only the outer pair. For example, 'Client's list' becomes
            // Clients list. The "caption" attribute must exist.
            if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", string.Empty);
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", string.Empty);
            }
            else
            {
                if (string.Equals(selectionNode.Attributes["caption"].Value, string.Empty))
                {
                    selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
                }
            }

            // Insertion comes last, so the inserted element carries all of the attribute changes
            // made above.
            InsertObject(selectionNode, "workWith");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            XmlAttribute referToInstanceNode;
            XmlAttribute captionAtt;
            XmlAttribute captionValue;
            XmlAttribute useParametersToCreateComponents;
            bool convertParameters;
            bool copyParametersToTabs;
            bool useParameters;
            bool tabularConverted;
            string errorMessage;
            Transaction mainTransactionObject;

            referToInstanceNode = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            referToInstanceNode.Value = instanceName;
            entityManagerNode.Attributes.Append(referToInstanceNode);

            // The caption text is converted before the model lookup below, so the lookup sees the
            // converted value.
            ConvertTextProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // If the caption names an attribute known to currentModel, the value moves to
                // "captionAtt" and is resolved as an attribute object. Otherwise it moves to
                // "captionValue". Either way "caption" ends up empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;

                    GenereteMasterPageOrTransaction(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }

                RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                // The already loaded _mainTransactionObject is used here instead of repeating the
                // model lookup. It must hold a Transaction, or the cast throws.
                mainTransactionObject = (Transaction)_mainTransactionObject;
                convertParameters = true;
                copyParametersToTabs = false;
                useParameters = false;

                // The three flags pick one of three outcomes. For a subordinated level, the "||"
                // skips the parameter comparison; that case, or parameters matching a subordinated
                // level, copies the parameters to the tabs and marks the view to use them for
                // components. Parameters matching the root level are converted in place. Any other
                // parameters are left unconverted, and an error is logged if they do not even
                // include the level's primary key.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
                {
                    convertParameters = false;
                    copyParametersToTabs = true;
                    useParameters = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
                {
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
                    {
                        errorMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, errorMessage);
                        // The same message goes both to the instance node and to the general
                        // warning log, with the entity manager's name added to the warning.
                        LogWarning(errorMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                    }

                    convertParameters = false;
                }

                if (convertParameters)
                {
                    ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParameters)
                {
                    useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersToCreateComponents.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersToCreateComponents);
                }

                tabularConverted = false;

                foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // A tab's parameters are filled only when it has no parameter children yet, so
                    // parameters a tab already defines are never overwritten. XmlNode.Clone makes
                    // deep copies, so each tab gets its own parameter nodes.
                    if (copyParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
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

                    // The type check ignores case and needs a "type" attribute on every tab. Tabs
                    // of any other type are left unchanged.
                    string tabType = tab.Attributes["type"].Value.ToLower();

                    if (tabType == "tabular")
                    {
                        // The current flag is passed in and ORed with the result, so once any
                        // tabular tab reports a conversion, the flag stays true for the rest of
                        // the loop.
                        tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tab, false, tabularConverted) | tabularConverted;
                    }
                    else if (tabType == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tabType == "defaultgrid")
                    {
                        // A default grid tab first gets its default-grid conversion and then goes
                        // through the same grid conversion as a plain grid tab.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tab);
                        ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
                    }
                    else if (tabType == "userdefined" || tabType == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tab);
                    }
                }
            }

            // The tabs container is inserted as "components" before the general node is generated.
            // The entity manager itself is inserted last, after all of its children have been
            // changed.
            InsertObject((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            InsertObject(entityManagerNode, "entityManager");
        }
    }
}
