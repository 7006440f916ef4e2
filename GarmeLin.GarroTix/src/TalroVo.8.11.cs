/*
 * Rewrites one level element of a pattern instance's XML against a transaction in the current
 * model. ConvertLevelNode takes the level's "selection" and "view" child elements, decides whether
 * the level is subordinated, and gives each node a "<default>" or derived name. It then passes the
 * selection to ConvertSelectionNode and the view to ConvertEntityManagerNode. That second method
 * compares the view's parameters with the levels of the transaction held in
 * _mainTransactionObject. From the result it either converts those parameters or copies them into
 * tabs that have none. The class shares base-class state: currentModel, mainTransactionName,
 * oldSettingsFile, obsoleteObjects and _mainTransactionObject, which must hold a Transaction
 * before any view node is converted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
    class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Finds the transaction by mainTransactionName, falling back to the name GetSpcyName
        /// derives with the "T" prefix. It then scans only the root's direct child levels. It
        /// returns true only for a child whose Level.Name equals levelName and whose Name equals
        /// mainTransactionName. One of the two lookups must yield a Transaction, or the access to
        /// Structure throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            Transaction trn =
              (Transaction)
                (((object)currentModel.Objects.Get(new QualifiedName(mainTransactionName)) != null) ?
                  currentModel.Objects.Get(new QualifiedName(mainTransactionName)) :
                  currentModel.Objects.Get(new QualifiedName(LanviRa.SpcyNames.GetSpcyName("T", mainTransactionName))));
            foreach (TransactionLevel level in trn.Structure.Root.Levels)
            {
                if (String.Equals(level.Level.Name, levelName))
                {
                    if ((mainTransactionName == level.Name))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does the same two-step lookup as LevelNodeIsSuborLevel, but for the name passed in,
        /// which hides the field of the same name. trn stays null if neither lookup yields an
        /// object, so callers must check the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction trn = null;
            if ((object)currentModel.Objects.Get(new QualifiedName(mainTransactionName)) != null)
            {
                trn = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
            }
            if ((trn == null))
            {
                trn = (Transaction)currentModel.Objects.Get(new QualifiedName(LanviRa.SpcyNames.GetSpcyName("T", mainTransactionName)));
            }
            return trn;
        }

        /// <summary>
        /// The selection and view children are each optional, and each step below checks for null
        /// separately. Names are assigned before the two Convert calls, so those calls, and the log
        /// text in ConvertEntityManagerNode, see the new name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = (XmlElement)(levelNode.SelectSingleNode("selection"));
            XmlElement viewNode = (XmlElement)(levelNode.SelectSingleNode("view"));
            string additionalMessage = String.Empty;
            bool isSubordLevel = false;
            String levelName = levelNode.GetAttribute("name");

            if (LevelNodeIsSuborLevel(levelName))
            {
                isSubordLevel = true;
                // The warning is attached to each node that exists, so the user can choose per
                // node whether to keep it.
                additionalMessage = ("Subordinated level found:" +
                      (levelName +
                      ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node"));
                if ((selectionNode != null))
                {
                    LogInstanceWarning(selectionNode, additionalMessage);
                }

                if ((viewNode != null))
                {
                    LogInstanceWarning(viewNode, additionalMessage);
                }
            }

            if ((viewNode != null))
            {
                // SetNamedItem replaces any existing "name" attribute with a fresh empty one, and
                // the branches below then set its value.
                viewNode.Attributes.SetNamedItem(viewNode.OwnerDocument.CreateAttribute("name"));
            }

            if ((selectionNode != null))
            {
                selectionNode.Attributes.SetNamedItem(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // Example: with mainTransactionName "Customer", a level named "Customer" gets
            // "<default>". A level "Order" in module "Sales" gets GetSpcyName("H", "SalesOrder")
            // on both nodes.
            if (String.Equals(mainTransactionName, levelName))
            {
                if ((viewNode != null))
                {
                    viewNode.SetAttribute("name", "<default>");
                    // Registers a WebPanel keyed by module name plus level name as obsolete,
                    // because the main level's view now uses the default name.
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile.ModuleName + levelName)));
                }

                if ((selectionNode != null))
                {
                    selectionNode.SetAttribute("name", "<default>");
                }
            }
            else
            {
                if ((viewNode != null))
                {
                    viewNode.SetAttribute("name", LanviRa.SpcyNames.GetSpcyName("H", this.oldSettingsFile.ModuleName + levelName));
                }

                if ((selectionNode != null))
                {
                    selectionNode.SetAttribute("name", LanviRa.SpcyNames.GetSpcyName("H", this.oldSettingsFile.ModuleName + levelName));
                }
            }

            if ((selectionNode != null))
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }

            if ((viewNode != null))
            {
                // isSubordLevel is passed on so the view's parameters skip the root-level checks
                // and are copied into its tabs instead.
                ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
            }
        }

        /// <summary>
        /// Marks the selection node with the instance it came from, then normalises isMain,
        /// description and caption before ShowControl runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);
            XmlAttribute converted = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            converted.Value = instanceName;
            selectionNode.Attributes.SetNamedItem(converted);

            // GetAttribute returns an empty string for a missing attribute, so ToLower cannot fail
            // here. The comparison is case-insensitive, so "False" is also reset.
            if (string.Equals(selectionNode.GetAttribute("isMain").ToLower(), "false"))
            {
                selectionNode.SetAttribute("isMain", "<default>");
            }

            if (String.Equals(selectionNode.GetAttribute("description"), "<default>"))
            {
                selectionNode.SetAttribute("description", levelElement.GetAttribute("description"));
            }

            // Every quote character in the caption is removed, not just the outer pair. For
            // example, 'Customers' becomes Customers, and "Bob's" becomes Bobs.
            if (selectionNode.GetAttribute("caption").StartsWith("'") || selectionNode.GetAttribute("caption").StartsWith("\""))
            {
                selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("'", ""));
                selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("\"", ""));
            }
            else if (string.Equals(selectionNode.GetAttribute("caption"), string.Empty))
            {
                // This runs after the description may have been replaced from the level, so an
                // empty caption takes that inherited description.
                selectionNode.SetAttribute("caption", selectionNode.GetAttribute("description"));
            }

            this.ShowControl(selectionNode, "workWith");
        }

        /// <summary>
        /// The caption is first moved into either captionAtt or captionValue. The parameters then
        /// choose one of three paths. They are left unconverted and copied into tabs when they
        /// belong to a subordinated level. They are converted when they equal the root level's
        /// parameters. Otherwise they are left as they are, with an error logged if they also lack
        /// the root's primary key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {
            string message = string.Empty;
            bool convertParameters = false;
            bool unsettingComponents = false;
            bool useParametersToCreateComponents = false;
            bool hasUserDefinedTab = false;

            XmlAttribute convertedInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedInstanceName.Value = instanceName;
            entityManagerNode.Attributes.SetNamedItem(convertedInstanceName);
            this.ConvertTextProperty(entityManagerNode, "caption");
            ConvertMasterPageProperty(entityManagerNode);

            if ((entityManagerNode != null))
            {
                // When the caption names an attribute in the model, it moves to captionAtt and is
                // converted as an attribute reference. Otherwise it moves to captionValue. In both
                // cases caption is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.GetAttribute("caption")) != null)
                {
                    XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAttribute.Value = entityManagerNode.GetAttribute("caption");
                    entityManagerNode.Attributes.SetNamedItem(captionAttribute);
                    entityManagerNode.SetAttribute("caption", string.Empty);
                    this.ConvertProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionParameters = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionParameters.Value = entityManagerNode.GetAttribute("caption");
                    entityManagerNode.Attributes.SetNamedItem(captionParameters);
                    entityManagerNode.SetAttribute("caption", string.Empty);
                }

                this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
                Transaction trn = (Transaction)_mainTransactionObject;
                convertParameters = true;

                // When this branch is taken, the root-level checks in the else-if are skipped
                // entirely.
                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, trn))
                {
                    convertParameters = false;
                    unsettingComponents = true;
                    useParametersToCreateComponents = true;
                }
                else if (!EntityManagerParametersEqualToLevel(entityManagerNode, trn.Structure.Root))
                {
                    // If the parameters match the root level exactly, neither check fires and
                    // convertParameters stays true. A partial match that still contains the root
                    // key is accepted silently, but its parameters are not converted.
                    if (!EntityManagerParametersContainsLevelPK(entityManagerNode, trn.Structure.Root))
                    {
                        message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
                        LogInstanceError(entityManagerNode, message);
                        LogWarning((message + ("EntityManager: " + entityManagerNode.GetAttribute("name"))));
                    }

                    convertParameters = false;
                }

                if (convertParameters)
                {
                    ConvertParameters((XmlElement)(entityManagerNode.SelectSingleNode("parameters")));
                }

                if (useParametersToCreateComponents)
                {
                    XmlAttribute useParameters = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParameters.Value = "True";
                    entityManagerNode.Attributes.SetNamedItem(useParameters);
                }

                hasUserDefinedTab = false;
                foreach (XmlNode eachTab in entityManagerNode.SelectNodes("tabs/tab"))
                {
                    // Only tabs with no parameter children receive copies of the view's
                    // parameters. Clone makes a deep copy, so the originals stay under the view
                    // instead of being moved.
                    if (unsettingComponents && (eachTab.SelectNodes("parameters/parameter").Count == 0))
                    {
                        XmlNode parametersNode = eachTab.SelectSingleNode("parameters");
                        if ((parametersNode == null))
                        {
                            parametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            eachTab.AppendChild(parametersNode);
                        }

                        foreach (XmlNode eachParameter in entityManagerNode.SelectNodes("parameters/parameter"))
                        {
                            parametersNode.AppendChild(eachParameter.Clone());
                        }
                    }

                    // Each tab must carry a "type" attribute, or the indexer returns null and the
                    // ToLower call throws. Types are matched case-insensitively, and any other
                    // type is left untouched.
                    if (string.Equals(eachTab.Attributes["type"].Value.ToLower(), "tabular"))
                    {
                        // The conversion call comes first in the OR, so every tabular tab is
                        // converted. Once the flag becomes true, it stays true.
                        hasUserDefinedTab = (this.ConvertTabularNode(levelElement, (XmlElement)eachTab, false, hasUserDefinedTab) || hasUserDefinedTab);
                    }
                    else if (string.Equals(eachTab.Attributes["type"].Value.ToLower(), "grid"))
                    {
                        this.ConvertGridTab(levelElement, (XmlElement)eachTab, entityManagerNode);
                    }
                    else if (string.Equals(eachTab.Attributes["type"].Value.ToLower(), "defaultgrid"))
                    {
                        this.ConvertDefaultGridTab(levelElement, (XmlElement)eachTab);
                        // A default grid tab gets its own conversion and then the same conversion
                        // as a plain grid tab.
                        this.ConvertGridTab(levelElement, (XmlElement)eachTab, entityManagerNode);
                    }
                    else if ((string.Equals(eachTab.Attributes["type"].Value.ToLower(), "userdefined")) || string.Equals(eachTab.Attributes["type"].Value.ToLower(), "referencedtab"))
                    {
                        this.ConvertUserDefinedTab(levelElement, (XmlElement)eachTab);
                    }
                }
            }

            this.ShowControl((XmlElement)(entityManagerNode.SelectSingleNode("tabs")), "components");
            // This runs after every tab is converted, so the general node is added only if the tab
            // conversions did not already produce one.
            this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
            this.ShowControl(entityManagerNode, "entityManager");
        }

        /// <summary>
        /// Returns true for the first level from GetLevels whose parameters match the view and
        /// whose name differs from the root's. A match on the root alone therefore yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            foreach (TransactionLevel subordLevel in mainTransactionObject.Structure.GetLevels())
            {
                if ((this.EntityManagerParametersEqualToLevel(entityManagerNode, subordLevel) && (subordLevel.Name != mainTransactionObject.Structure.Root.Name)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
