/*
 * Converts one level of a pattern instance's XML in place by rewriting its "selection" and "view"
 * child elements. ConvertLevelNode is the entry point: it asks LevelNodeIsSuborLevel whether the
 * level is a sub-level of the main transaction, sets the names of both child elements, and then
 * passes them to ConvertSelectionNode and ConvertEntityManagerNode. All three read state kept by
 * the PatternImportHelper base class: the current model, the main transaction name, the old
 * settings file and the obsolete-object list. They also call its helpers for properties,
 * parameters and tabs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up the main transaction by its name, and if that finds nothing, by the name with
		/// "T" in front. It returns true when a level directly under the root has the given name
		/// and a description that differs from the main transaction name. Only the root's own
		/// Levels collection is scanned.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transaction = (Transaction)base.currentModel.Get(new QualifiedName(base.mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)base.currentModel.Get(new QualifiedName("T" + base.mainTransactionName));
			}
			foreach (TransactionLevel level in transaction.Structure.Root.Levels)
			{
				if (level.Name.Equals(levelName) && !base.mainTransactionName.Equals(level.Description))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Uses the same two-step lookup as above, but for the name passed in. The result of the
		/// second lookup is returned without a check.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = (Transaction)base.currentModel.Get(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)base.currentModel.Get(new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child element may be absent, so every later step tests for null before it
			// touches one.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;

				// The same warning goes onto each node that exists, so the user can decide for
				// each one whether to keep or remove it.
				string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";

				if (selectionNode != null)
				{
					this.LogInstanceWarning(selectionNode, warningMessage);
				}
				if (viewNode != null)
				{
					this.LogInstanceWarning(viewNode, warningMessage);
				}
			}

			if (viewNode != null)
			{
				// XmlAttributeCollection.Append replaces any attribute with the same name, so this
				// leaves "name" present and empty. The assignments below depend on it being there.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// For the main level, both names become "<default>" and the old view web panel is
			// queued as obsolete. For any other level, for example "Lines", each name becomes "H"
			// plus the view or selection object name that the old settings file holds for "Lines".
			if (base.mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					base.obsoleteObjects.Add(new KBObjectNameKey(base.currentModel, ObjClass.WebPanel, new QualifiedName(base.oldSettingsFile.GetViewObjectName(levelName))));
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
					viewNode.Attributes["name"].Value = "H" + base.oldSettingsFile.GetViewObjectName(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + base.oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}

			// These calls run after the names are set, because the entity manager conversion reads
			// "name" when it logs.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
		}

		/// <summary>
		/// Tags the node with the source instance name, turns an isMain of "false" in any letter
		/// case into "&lt;default&gt;", and replaces a "&lt;default&gt;" description with the
		/// level's description.
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute convertedFromAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFromAttribute.Value = instanceName;
			selectionNode.Attributes.Append(convertedFromAttribute);
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// Quotes are stripped and the empty-caption fallback is skipped. For example,
			// 'Clients' becomes Clients, while a caption of only quotes ends up empty. An empty
			// caption takes the description, which the step above may have just copied from the
			// level.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			base.AddBindingImplementationByAction(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute convertedFromAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFromAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedFromAttribute);
			base.ConvertTextProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// When the caption text names an attribute in the model, it moves to "captionAtt" and
			// is checked as an attribute source. Otherwise it moves to "captionValue". Either way
			// "caption" is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(base.currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAttribute);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				base.ValidatePropertySource(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValueAttribute);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}
			base.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction transaction = (Transaction)_mainTransactionObject;
			bool parametersEqualToLevel = true;
			bool ignoreLevelPK = false;
			bool addUseParametersAttribute = false;
			// There are three outcomes. A sub-level, or parameters matching a sub-level, uses the
			// parameters to create components and ignores the level key. Parameters equal to the
			// root level are converted as they are. Any other parameters are not converted, and
			// they are reported when they are not drawn from the root's primary key.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
			{
				parametersEqualToLevel = false;
				ignoreLevelPK = true;
				addUseParametersAttribute = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
			{
				parametersEqualToLevel = false;
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
				{
					string warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					base.LogInstanceError(entityManagerNode, warningMessage);
					base.LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
			}

			if (parametersEqualToLevel)
			{
				base.ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}
			if (addUseParametersAttribute)
			{
				XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponents.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponents);
			}

			bool tabsFound = false;
			foreach (XmlElement tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// When the level key is ignored, each tab that has no parameter gets deep copies
				// of the entity manager's parameters. A "parameters" element is created first if
				// the tab lacks one.
				if (ignoreLevelPK && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{

					var parametersNode = (XmlNode)tabNode.SelectSingleNode("parameters");

					if (parametersNode == null)
					{

						parametersNode = (XmlNode)entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(parametersNode);
					}

					foreach (XmlNode EMparam in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parametersNode.AppendChild(EMparam.CloneNode(deep: true));
					}
				}


				// Tabs are dispatched by their lower-cased type, and types not listed here are
				// left untouched. Once tabsFound is true it stays true, and that value is handed
				// to each later tabular conversion.
				if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
				{
					tabsFound = (base.ConvertTabularNode(levelElement, tabNode, false, tabsFound) || tabsFound);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
				{
					base.ConvertGridTab(levelElement, tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
				{
					base.ConvertDefaultGridTab(levelElement, tabNode);
					base.ConvertGridTab(levelElement, tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
				{
					base.ConvertUserDefinedTab(levelElement, tabNode);
				}
			}

			// The tabs binding is added only after every tab is converted. The general node is
			// then generated if it is still missing, and the entity manager binding comes last.
			base.AddBindingImplementationByAction((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			base.AddBindingImplementationByAction(entityManagerNode, "entityManager");
		}
	}
}
