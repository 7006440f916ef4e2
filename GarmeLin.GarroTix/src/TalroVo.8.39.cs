/*
 * Converts a pattern instance's level XML so it can be imported. For each level it checks whether
 * the level is a subordinated level of the main transaction, names the level's view and selection
 * children, and then rewrites the selection into a workWith node and the view into an
 * entityManager node. A transaction is looked up by the stored name first, then by that name
 * prefixed with "T". The members share state from the partial class: currentModel,
 * mainTransactionName, _mainTransactionObject, oldSettingsFile and obsoleteObjects.
 * ConvertLevelNode is the entry point, and it calls the two child converters only after their
 * names are assigned.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// If no transaction has the exact name, the lookup is retried with a "T" prefix.
			Transaction mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			// Only the levels listed under the structure's root are searched, and the first match
			// returns true.
			foreach (TransactionLevel current in mainTransactionObject.Structure.Root.Levels)
			{
				// The comparison lowercases both names, so levelName matches regardless of
				// case. The root's own name is skipped even
				// if it appears among the levels.
				if (mainTransactionName != current.Name && current.Name.ToLower() == levelName.ToLower())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same two-step lookup as above, but it uses the parameter rather than the field of the
		/// same name. It returns null when neither name exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child may be missing, so every later step that uses one checks it for null.
			// The level node itself must carry a name attribute.
			XmlElement selectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
			XmlElement viewNode = levelNode.SelectSingleNode("view") as XmlElement;
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				// The same warning is attached to each child that is present, so the user can
				// choose per node whether to keep it.
				string message = string.Concat("Subordinated level found:", levelName, ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node");
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, message);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, message);
				}
			}
			if (viewNode != null)
			{
				// The empty name attribute is created first so the Value assignments below always
				// have a target.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The root level takes "<default>" names, and its old view web panel is recorded in
			// obsoleteObjects. Other levels get "H" plus the name returned from the old settings
			// file: the TO name for the view and the WW name for the selection.
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(GetTOLevelNodeName(oldSettingsFile, levelName))));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "H" + GetTOLevelNodeName(oldSettingsFile, levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + GetWWLevelNodeName(oldSettingsFile, levelName);
				}
			}
			// The converters run after naming because they work on the renamed nodes.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute xmlAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			selectionNode.Attributes.Append(xmlAttribute);
			// A case-insensitive "false" becomes "<default>", and any other value is left as it
			// is.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// A "<default>" description is replaced by the level's description, which the
			// empty-caption branch below can then copy.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// Quotes are stripped, so 'It"s' becomes Its. Because of the else, a caption such as
			// '' ends up empty and does not receive the description.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			RenameNodeName(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlAttribute);
			// The caption is decoded before the lookup, so the model attribute check sees the
			// decoded text.
			DecodeAttributeValue(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			// A caption that names an existing model attribute moves to captionAtt and is
			// converted as a reference. Any other caption moves to captionValue. In both cases
			// caption itself is emptied.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAttAttribute.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAttAttribute);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertKBObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValueAttribute);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}
			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
			Transaction mainTransaction = (Transaction)_mainTransactionObject;
			bool convertDefaultParameters = true;
			bool copyParametersToTabs = false;
			bool useParametersToCreateComponents = false;
			// There are three outcomes. A subordinated level, found by level name or by parameters
			// matching a non-root level, skips the default parameter conversion, copies parameters
			// to tabs and sets useParametersToCreateComponents. Parameters that match the root get
			// the default conversion. Anything else skips it and logs an error if the parameters
			// lack the root's primary key.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
			{
				convertDefaultParameters = false;
				copyParametersToTabs = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
				{
					string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, message);
					LogWarning(string.Concat(message, "EntityManager: ", entityManagerNode.Attributes["name"].Value));
				}
				convertDefaultParameters = false;
			}
			if (convertDefaultParameters)
			{
				ConvertDefaultParameters(entityManagerNode.SelectSingleNode("parameters") as XmlElement);
			}
			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersAttribute.Value = "True";
				entityManagerNode.Attributes.Append(useParametersAttribute);
			}
			bool tabularConverted = false;
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Parameters are copied only into tabs that have no parameter elements, and a
				// parameters element is created when absent. Clones are appended so the entity
				// manager keeps its own parameters.
				if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
					if (tabParameters == null)
					{
						tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(tabParameters);
					}
					foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						tabParameters.AppendChild(parameter.Clone());
					}
				}
				// Tab types are compared in lowercase, and unrecognized types are left
				// unconverted.
				string tabType = tabNode.Attributes["type"].Value.ToLower();
				if (tabType == "tabular")
				{
					// The non-short-circuit | always runs ConvertTabularNode. Once a tabular tab
					// converts, the flag stays true and is passed to the later tabular tabs.
					tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
				}
				else if (tabType == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "defaultgrid")
				{
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "userdefined" || tabType == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}
			// The rename happens after the loop, which selects by the old "tabs/tab" path.
			RenameNodeName(entityManagerNode.SelectSingleNode("tabs") as XmlElement, "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNodeName(entityManagerNode, "entityManager");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// GetLevels includes the root, which is excluded below, so only deeper levels can make
			// this true.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}
	}
}
