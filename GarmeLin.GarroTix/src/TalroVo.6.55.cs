/*
 * Converts one pattern level from an older XML format into selection and entity-manager nodes for
 * the current model. ConvertLevelNode drives the work: it checks with LevelNodeIsSuborLevel
 * whether the level is a child of the main transaction, then sets the "name" of the level's
 * "selection" and "view" children. It then passes those children to ConvertSelectionNode and
 * ConvertEntityManagerNode. The entity-manager step decides how parameters are handled by
 * comparing them with the transaction's levels, and converts each tab by its type. The methods
 * share the class's currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile and
 * obsoleteObjects.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The lookup tries the plain name first, then the name with a "T" prefix, so "Invoice"
			// falls back to "TInvoice".
			Transaction mainTransactionObject = (Transaction)currentModel.Get(new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Get(new QualifiedName("T" + mainTransactionName));
			}

			// Only the direct child levels of the root are scanned, so deeper levels never match.
			foreach (TransactionLevel currentLevel in mainTransactionObject.Structure.Root.Levels)
			{
				// Skip the main level
				if (mainTransactionName != currentLevel.Name)
				{
					// The match uses only the level's short name, not its full qualified name.
					if (currentLevel.QualifiedName.Name == levelName)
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
			// The parameter has the same name as the field, so this lookup uses the argument and
			// not the field.
			Transaction mainTransactionObject = (Transaction)currentModel.Get(new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Get(new QualifiedName("T" + mainTransactionName));
			}

			return mainTransactionObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child may be absent, and every later step on them is guarded by its own null
			// check.
			XmlElement levelSelectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement levelGeneralNode = (XmlElement)levelNode.SelectSingleNode("view");

			// Level id
			string levelId = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;

			// For a subordinated level, the same warning is attached to each of the two child
			// nodes that exists.
			if (LevelNodeIsSuborLevel(levelId))
			{
				isSubordLevel = true;
				string sMessage = "Subordinated level found:" + levelId + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (levelSelectionNode != null)
				{
					LogInstanceWarning(levelSelectionNode, sMessage);
				}
				if (levelGeneralNode != null)
				{
					LogInstanceWarning(levelGeneralNode, sMessage);
				}
			}

			if (levelGeneralNode != null)
			{
				// XmlAttributeCollection.Append replaces any existing attribute with the same
				// name, so this resets "name" to empty before it is set below.
				levelGeneralNode.Attributes.Append(levelGeneralNode.OwnerDocument.CreateAttribute("name"));
			}
			if (levelSelectionNode != null)
			{
				levelSelectionNode.Attributes.Append(levelSelectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// The main level gets "<default>" names, and its old view web panel is queued in
			// obsoleteObjects. Other levels get "H" plus the object name recorded in the old
			// settings.
			if (mainTransactionName == levelId)
			{
				// The main level uses the default panels
				if (levelGeneralNode != null)
				{
					levelGeneralNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelId))));
				}
				if (levelSelectionNode != null)
				{
					levelSelectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (levelGeneralNode != null)
				{
					levelGeneralNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelId);
				}
				if (levelSelectionNode != null)
				{
					levelSelectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelId);
				}
			}

			// The selection node is converted before the entity manager for the same level.
			if (levelSelectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, levelSelectionNode, instanceName);
			}

			if (levelGeneralNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, levelGeneralNode, isSubordLevel, instanceName);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode,
			XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Keep the instance name used in GeneXus 9.
			XmlAttribute oldInstanceAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldInstanceAttribute.Value = instanceName;
			selectionNode.Attributes.Append(oldInstanceAttribute);

			// The check ignores case, so "False" also becomes "<default>", while "true" is left as
			// it is. The node must carry isMain, description and caption attributes.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// This happens before the caption step, so an empty caption below picks up the level's
			// description.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// Quotes are removed from the caption; an empty caption takes the description.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				// Both quote kinds are removed, so a caption of 'Orders' becomes Orders. The
				// empty-caption fallback applies only when there were no quotes.
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			ConvertKeyVersionTypeProperty(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement,
			XmlElement entityManagerNode, bool isSubordLevel, String instanceName)
		{
			// Keep the instance name used in GeneXus 9.
			XmlAttribute oldInstanceAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldInstanceAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(oldInstanceAttribute);

			// The caption is converted for translation before its value is tested against the
			// model's attributes.
			ConvertTranslatableProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// The caption is either an attribute or a fixed value.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					// A caption that names an existing attribute moves to captionAtt as an object
					// reference. Any other caption moves to captionValue. In both cases caption
					// itself is cleared.
					XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				ConvertStringMultipleValues(entityManagerNode, "backToSelection", "backToWorkWith");

				// This uses the stored main transaction object rather than repeating the name
				// lookup.
				Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool useParametersToCreateComponents = false;

				// If the level is subordinated, or the parameters match a non-root level, the
				// parameters are left unconverted, copied into tabs, and the node is marked to use
				// them for components. If they do not match the root level, they are also left
				// unconverted, and an error is logged when they do not contain the key. Only a
				// match with the root level converts them.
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
						string sMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, sMessage);
						LogWarning(sMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}

				bool isTabular = false;
				// isTabular is combined with a non-short-circuit OR, so once it is true it stays
				// true for later tabs. Each tab still gets its own ConvertTabularNode call.
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Tabs without parameters receive the entity manager parameters.
					if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParametersNode = tabNode.SelectSingleNode("parameters");
						if (tabParametersNode == null)
						{
							tabParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParametersNode);
						}
						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParametersNode.AppendChild(parameterNode.Clone());
						}
					}

					// Tab types are matched without regard to case. A "defaultgrid" tab gets the
					// default-grid conversion and then the normal grid conversion. Types not
					// listed here are left unchanged.
					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						isTabular = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, isTabular) | isTabular;
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// This runs after the tab loop, so every tab has already been converted when the
			// "tabs" element is given its key-version property.
			ConvertKeyVersionTypeProperty((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertKeyVersionTypeProperty(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			bool bEMLevel = false;
			// GetLevels includes the root. The root is skipped by reference comparison, and the
			// search stops at the first level whose parameters match.
			IEnumerator<TransactionLevel> levels = mainTransactionObject.Structure.GetLevels().GetEnumerator();
			try
			{
				while (levels.MoveNext())
				{
					TransactionLevel currentLevel = levels.Current;
					if (currentLevel != mainTransactionObject.Structure.Root)
					{
						if (EntityManagerParametersEqualToLevel(entityManagerNode, currentLevel))
						{
							bEMLevel = true;
							break;
						}
					}
				}
			}
			finally
			{
				if (levels != null)
				{
					levels.Dispose();
				}
			}
			// This returns false when the transaction has only its root level or when no level
			// matches.
			return bEMLevel;
		}
	}
}
