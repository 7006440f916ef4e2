/*
 * Converts the level nodes of an older pattern instance XML document into a newer layout, changing
 * the DOM in place. ConvertLevelNode is the entry point. It reads the level's "selection" and
 * "view" children and checks the main transaction's levels to decide whether the level is
 * subordinated. It then names both children and passes them to ConvertSelectionNode and
 * ConvertEntityManagerNode. State inherited from PatternImportHelper (currentModel,
 * mainTransactionName, _mainTransactionObject, oldSettingsFile, obsoleteObjects) is read
 * throughout, and obsoleteObjects is also added to. Each child must get its "name" attribute
 * before either Convert method runs.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {

	    /// <summary>
	    /// Returns true when levelName matches a level under the main transaction's root whose
	    /// TransactionName differs from mainTransactionName. The lookup tries the plain name first
	    /// and then the name with a "T" prefix, so "Invoice" is tried as "Invoice" and then
	    /// "TInvoice". Only the levels yielded by Root.Levels are checked, and the name comparisons
	    /// are case-sensitive.
	    /// </summary>
	    public bool LevelNodeIsSuborLevel(string levelName)
	    {

		    Transaction mainTransactionObject = null;
		    mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
		    if (mainTransactionObject == null)
			    mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));

		    IEnumerator<TransactionLevel> levels = mainTransactionObject.Structure.Root.Levels.GetEnumerator();
		    while (levels.MoveNext())
		    {
			    TransactionLevel item = levels.Current;
			    // Levels that belong to the main transaction itself are skipped, so only levels of
			    // other transactions can count as subordinated.
			    if (mainTransactionName != item.TransactionName)
			    {
				    if (item.Name == levelName)
					    return true;
			    }
		    }
		    return false;

	    }

	    /// <summary>
	    /// Resolves a transaction by the given name, falling back to the "T"-prefixed name, and
	    /// returns null when neither exists in the model.
	    /// </summary>
	    public Transaction GetTransactionObject(string mainTransactionName)
	    {
		    Transaction mainTransactionObject = null;
		    mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
		    if (mainTransactionObject == null)
			    mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
		    return mainTransactionObject;
	    }


	    public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {

            XmlElement selectionNode = null, emNode = null;

            selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");

            emNode = (XmlElement)levelNode.SelectSingleNode("view");

            // The level element must carry a "name" attribute, because its value drives both the
            // subordination test and the names built below.
            string levelName = levelNode.Attributes["name"].Value;
			string message = null;
            bool isSubordLevel = false;

            // For a subordinated level, the same warning is attached to whichever of the two
            // children exist, and the flag is passed on so the entity manager hands its parameters
            // to its components.
            if (LevelNodeIsSuborLevel(levelName))
            {

                isSubordLevel = true;

                message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, message);
                }

                if (emNode != null)
                {
                    LogInstanceWarning(emNode, message);
                }
            }

            if (emNode != null)
            {
                // An empty "name" attribute is added first so the indexer assignments below find
                // it. If the element already had one, XmlAttributeCollection.Append replaces it
                // rather than adding a duplicate.
                emNode.Attributes.Append(emNode.OwnerDocument.CreateAttribute("name"));
            }

            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

			// This is an ordinal, case-sensitive match against the main transaction name. The main
			// level's nodes get "<default>", and the web panel that the old settings named for
			// this level's entity manager is queued in obsoleteObjects.
			if (string.Equals(mainTransactionName, levelName))
			{
                if (emNode != null)
                {
                    emNode.Attributes["name"].Value = "<default>";

					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetEntityManagerName(levelName))));
                }

                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
			}
			else
			{
                if (emNode != null)
                {
                    // Other levels get an "H" prefix on the old name, so an old entity manager
                    // name "ViewInvoice" becomes "HViewInvoice".
                    emNode.Attributes["name"].Value = "H" + oldSettingsFile.GetEntityManagerName(levelName);
                }

                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetWorkWithName(levelName);
                }
			}

            // The nested conversions run only after the names are set, because later code reads
            // attributes from these same nodes.
            if (selectionNode != null)
            {
                ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }

            if (emNode != null)
            {
				ConvertEntityManagerNode(instanceNode, levelNode, emNode, isSubordLevel, instanceName);
            }

        }

        /// <summary>
        /// Converts a selection node in place. It tags the node with the source instance name,
        /// turns isMain "false" (any case) into "&lt;default&gt;", and replaces a "&lt;default&gt;"
        /// description with the level's description. The node must have isMain, description and
        /// caption attributes.
        /// </summary>
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {

            ConvertMasterPageProperty(selectionNode);

            XmlAttribute attToSave = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            attToSave.Value = instanceName;
            selectionNode.Attributes.Append(attToSave);

            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }

            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // A caption with quotes loses every quote, so `Invoice's "list"` becomes `Invoices
            // list`. Only a caption that is empty before stripping is filled from the description,
            // which may have just been copied from the level.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }

            // RaAllAtt runs last so it sees the attribute values set above.
            RaAllAtt(selectionNode, "workWith");

        }

        /// <summary>
        /// Converts an entity manager node in place. The steps are: move its caption into
        /// captionAtt or captionValue, rename backToSelection, decide how parameters are handled,
        /// convert each tab by type, then finish the tabs and general nodes.
        /// </summary>
        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
        {

            XmlAttribute convertedFrom90Attribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFrom90Attribute.Value = instanceName;
            entityManagerNode.Attributes.Append(convertedFrom90Attribute);

            ConvertCaptionProperty(entityManagerNode, "caption");

            ConvertMasterPageProperty(entityManagerNode);

            if (entityManagerNode != null)
            {
                // When the caption text names an attribute in the model, it is moved into
                // captionAtt and converted to an attribute reference. Otherwise it is moved into
                // captionValue. In both cases caption is left empty.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
                {
                    XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
                    captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionAtt);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                    ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
                }
                else
                {
                    XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
                    captionValue.Value = entityManagerNode.Attributes["caption"].Value;
                    entityManagerNode.Attributes.Append(captionValue);
                    entityManagerNode.Attributes["caption"].Value = string.Empty;
                }

                RenameXmlAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

                Transaction mainTransactionObject = (Transaction)_mainTransactionObject;

                // The defaults apply when the parameters match the root level exactly: convert
                // them, copy nothing to tabs, and add no components flag.
                bool convertParameters = true;
                bool copyParametersToTabs = false;
                bool useParametersToCreateComponents = false;

                // a subordinated EntityManager passes its parameters to the components

                if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
                {
                    convertParameters = false;
                    copyParametersToTabs = true;
                    useParametersToCreateComponents = true;
                }
                else
                {
                    TransactionLevel mainTransactionLevel = mainTransactionObject.Structure.Root;

                    // Parameters that differ from the root level are never converted. An error is
                    // also logged when they do not even include the root's primary key.
                    if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionLevel))
                    {
                        if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionLevel))
                        {
                            const string message =
                                "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";

                            LogInstanceError(entityManagerNode, message);
                            LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
                        }

                        convertParameters = false;
                    }
                }

                if (convertParameters)
                {
                    ConvertEntityManagerParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
                }

                if (useParametersToCreateComponents)
                {
                    XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
                    useParametersAttribute.Value = "True";
                    entityManagerNode.Attributes.Append(useParametersAttribute);
                }

                bool generalTabWasFound = false;

                var tabs = entityManagerNode.SelectNodes("tabs/tab");

                foreach (var tab in tabs)
                {
                    XmlNode tabInstanceNode = (XmlNode)tab;

                    // Only tabs with no parameter get copies. A missing "parameters" element is
                    // created, and the entries are cloned so the entity manager keeps its own.
                    if (copyParametersToTabs && tabInstanceNode.SelectNodes("parameters/parameter").Count == 0)
                    {
                        XmlNode tabParameters = tabInstanceNode.SelectSingleNode("parameters");
                        if (tabParameters == null)
                        {
                            tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
                            tabInstanceNode.AppendChild(tabParameters);
                        }

                        var entityParameters = entityManagerNode.SelectNodes("parameters/parameter");
                        foreach (var entityParameter in entityParameters)
                        {
                            XmlNode entityParameterInstanceNode = (XmlNode)entityParameter;
                            tabParameters.AppendChild(entityParameterInstanceNode.Clone());
                        }
                    }


                    // The tab type is matched case-insensitively. Types other than the five listed
                    // are left unconverted by this loop.
                    if (tabInstanceNode.Attributes["type"].Value.ToLower() == "tabular")
                    {
                        // ConvertTabularNode is called before the OR, so every tabular tab is
                        // converted. The flag is ORed with its previous value, so once a general
                        // tab is reported it stays found.
                        generalTabWasFound = (ConvertTabularNode(levelElement, (XmlElement)tabInstanceNode,
                            false, generalTabWasFound) || generalTabWasFound);
                    }
                    else if (tabInstanceNode.Attributes["type"].Value.ToLower() == "grid")
                    {
                        ConvertGridTab(levelElement, (XmlElement)tabInstanceNode, entityManagerNode);
                    }
                    else if (tabInstanceNode.Attributes["type"].Value.ToLower() == "defaultgrid")
                    {
                        // Default grid tabs get their own conversion first and then the common
                        // grid conversion.
                        ConvertDefaultGridTab(levelElement, (XmlElement)tabInstanceNode);
                        ConvertGridTab(levelElement, (XmlElement)tabInstanceNode, entityManagerNode);
                    }
                    else if (tabInstanceNode.Attributes["type"].Value.ToLower() == "userdefined" ||
                             tabInstanceNode.Attributes["type"].Value.ToLower() == "referencedtab")
                    {
                        ConvertUserDefinedTab(levelElement, (XmlElement)tabInstanceNode);
                    }

                }

            }

            // After every tab is converted, the tabs element is passed to RaAllAtt with
            // "components", then a general node is generated if needed, and finally the entity
            // manager itself is passed to RaAllAtt.
            XmlElement components = (XmlElement)entityManagerNode.SelectSingleNode("tabs");
            RaAllAtt(components, "components");

            GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

            RaAllAtt(entityManagerNode, "entityManager");

        }

        /// <summary>
        /// Returns true when the entity manager's parameters match any level from
        /// Structure.GetLevels() other than the root. The root is excluded by reference comparison,
        /// and a structure with only a root yields false.
        /// </summary>
        private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
        {
            IEnumerator<TransactionLevel> levels = mainTransactionObject.Structure.GetLevels().GetEnumerator();
            while (levels.MoveNext())
            {
                TransactionLevel item = levels.Current;
                if (item != mainTransactionObject.Structure.Root)
                {
                    if (EntityManagerParametersEqualToLevel(entityManagerNode, item))
                        return true;
                }
            }

            return false;

        }

    }
}
