/*
 * Rewrites the XML of one pattern instance level in place: ConvertLevelNode finds the level's
 * "selection" and "view" children, names them, and passes them to ConvertSelectionNode and
 * ConvertEntityManagerNode, which adjust their attributes and tab nodes. Whether a level is
 * subordinate is decided against the main transaction, looked up in currentModel by
 * mainTransactionName, or by that name prefixed with "T". Shared state comes from
 * PatternImportHelper: currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile
 * and obsoleteObjects. Problems are reported through LogInstanceWarning, LogInstanceError and
 * LogWarning rather than by stopping the conversion.
 */
using System;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when one of the root's direct child levels has the given name and that
		/// name differs from mainTransactionName; deeper levels are not searched.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
        {
            // The "T" prefix fallback covers a transaction stored under a prefixed name.
            Transaction transObj = (Transaction)currentModel.Objects.Get<KBObject>(new QualifiedName(mainTransactionName));

            if (transObj == null)
                transObj = (Transaction)currentModel.Objects.Get<KBObject>(new QualifiedName("T" + mainTransactionName));

            foreach (TransactionLevel level in transObj.Structure.Root.Levels)
            {
                // The main transaction level is not a subordinated level
                if (mainTransactionName != level.Name && level.Name == levelName)
                    return true;
			}

            return false;
        }
    
        /// <summary>
        /// Same two-step lookup as above, but on the passed name, which hides the field of that
        /// name; returns null when neither name resolves.
        /// </summary>
        public Transaction GetTransactionObject(string mainTransactionName)
        {
            Transaction transObj = (Transaction)currentModel.Objects.Get<KBObject>(new QualifiedName(mainTransactionName));

            if (transObj == null)
                transObj = (Transaction)currentModel.Objects.Get<KBObject>(new QualifiedName("T" + mainTransactionName));
            return transObj;
        }

        /// <summary>
        /// Requires a "name" attribute on the level element; either child may be missing, and each
        /// step checks for null.
        /// </summary>
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNodeToRemove=(XmlElement)levelNode.SelectSingleNode("selection");
			
			XmlElement viewNode=(XmlElement)levelNode.SelectSingleNode("view");
		
			string levelNodeName=levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;

            if (LevelNodeIsSuborLevel(levelNodeName))
			{
				isSubordLevel = true;

				// The same warning goes on both nodes, so the user can decide for each whether to
				// keep it.
				string warningSublevel = "Subordinated level found:" + levelNodeName +". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				
                if (selectionNodeToRemove != null)
					LogInstanceWarning(selectionNodeToRemove, warningSublevel);

				if (viewNode != null)
					LogInstanceWarning(viewNode, warningSublevel);
			}

			// An empty "name" attribute is appended first because the branches below set it
			// through Attributes["name"].
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));

			if (selectionNodeToRemove != null)
				selectionNodeToRemove.Attributes.Append(selectionNodeToRemove.OwnerDocument.CreateAttribute("name"));

			// The main level gets "<default>" names, and its old view web panel is recorded in
			// obsoleteObjects; other levels get "H" plus the name from the old settings, e.g.
			// "ViewOrder" becomes "HViewOrder".
			if (mainTransactionName == levelNodeName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";

                    obsoleteObjects.Add(new KBObjectNameKey(currentModel,
                                Jalnora.Genexus.Common.ObjClass.WebPanel,
                                new QualifiedName(GetViewObjectName(oldSettingsFile, levelNodeName))));
				}

				if (selectionNodeToRemove != null)
					selectionNodeToRemove.Attributes["name"].Value = "<default>";
			}
			else 
			{
				if (viewNode != null)
					viewNode.Attributes["name"].Value = "H" + GetViewObjectName(oldSettingsFile, levelNodeName);

				if (selectionNodeToRemove != null)
					selectionNodeToRemove.Attributes["name"].Value = "H" + GetSelectionObjectName(oldSettingsFile, levelNodeName);
            }

			// Runs after naming, so the converters see the new "name" attribute.
			if (selectionNodeToRemove != null)
				ConvertSelectionNode(instanceNode,levelNode,selectionNodeToRemove,instanceName);

			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode,levelNode,viewNode,isSubordLevel,instanceName);
        }

		/// <summary>
		/// Expects "isMain", "description" and "caption" attributes on the selection node.
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceName);

			// Only a case-insensitive "false" is reset to "<default>"; any other value is kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// On 90 default description was saved in inputInstances, now it is taken from the level
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// A caption starting with a quote loses every single and double quote, not only the
			// outer ones, e.g. 'Client's' becomes Clients.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				// The description is resolved above first, so an empty caption picks up the
				// level's description, not "<default>".
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			RemoveAttribute(selectionNode, "workWith");
        }

        public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			string warningOutOfKey = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";

			XmlAttribute convertedFrom90InstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedFrom90InstanceName);

			// If the converted caption names a model attribute, it moves to "captionAtt" as a
			// reference; otherwise it moves to "captionValue". Either way "caption" is left empty.
			ConvertStringProperty(entityManagerNode, "caption");

			ConvertMasterPageProperty(entityManagerNode);

			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);

				entityManagerNode.Attributes["caption"].Value = String.Empty;

				ConvertReferenceProperty(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);

				entityManagerNode.Attributes["caption"].Value = String.Empty;
			}

			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction mainTransactionObject = (Transaction)_mainTransactionObject;

			// Subordinate levels, or parameters matching a subordinate level, skip parameter
			// conversion; instead the parameters are copied to tabs and
			// "useParametersToCreateComponents" is set. Parameters that differ from the root level
			// are also left unconverted, and an error is logged only when they don't contain the
			// root's primary key.
			bool convertParameters = true;
			bool copyParametersToTabs = false;
			bool useParametersToCreateComponents = false;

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
					LogInstanceError(entityManagerNode, warningOutOfKey);
					LogWarning(warningOutOfKey + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				convertParameters = false;
			}

			if (convertParameters)
				ConvertParametersProperty((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersToCreateComponentsAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponentsAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
			}

			bool tabularConverted = false;

			foreach (XmlNode tabInstanceNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Only tabs without parameters receive copies; Clone is needed because AppendChild
				// would move the original node out of the entity manager.
				if (copyParametersToTabs && tabInstanceNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode parentParameterNode = tabInstanceNode.SelectSingleNode("parameters");
					if (parentParameterNode == null)
					{
						parentParameterNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabInstanceNode.AppendChild(parentParameterNode);
					}

					foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parentParameterNode.AppendChild(parameterNode.Clone());
					}
				}

				// The type is compared in lowercase; tabs of other types get only the parameter
				// copy.
				string tabType = tabInstanceNode.Attributes["type"].Value.ToLower();

				if (tabType == "tabular")
				{
					// Once a tabular tab has been converted the flag stays true, and it is passed
					// on so later tabular tabs know.
					tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabInstanceNode, false, tabularConverted) | tabularConverted;
				}
				else if (tabType == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabInstanceNode, entityManagerNode);
				}
				else if (tabType == "defaultgrid")
				{
					// A default grid tab gets its own conversion first and then the ordinary grid
					// conversion.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabInstanceNode);
					ConvertGridTab(levelElement, (XmlElement)tabInstanceNode, entityManagerNode);
				}
				else if (tabType == "userdefined" || tabType == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabInstanceNode);
				}
			}

			RemoveAttribute((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

			// Runs after every tab has been handled, so it sees the converted tabs.
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			RemoveAttribute(entityManagerNode, "entityManager");
		}
		
		/// <summary>
		/// Skips the root level, so the result is true at the first other level whose parameters
		/// match, and false when only the root exists.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool result = false;
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
					{
						result = true;
						break;
					}
				}
			}

			return result;

		}
    }
}
