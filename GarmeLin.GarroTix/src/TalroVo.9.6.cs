/*
 * Converts one pattern instance's level XML elements in place, using the transactions of the
 * current model. ConvertLevelNode handles one level: it checks whether the level is subordinated,
 * sets names on its selection and view child elements, then passes them to ConvertSelectionNode
 * and ConvertEntityManagerNode. Those two methods rewrite attributes on the shared XmlDocument,
 * tag each node with the instance name and send each tab to a converter chosen by its type.
 * Transaction lookups try the given name first, then the same name prefixed with "T". The methods
 * share currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects and
 * _mainTransactionObject with the rest of the class.
 */
namespace GarmeLin.GarroTix
{
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using JalmeTec.Patterns.Custom;

	internal partial class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// For a mainTransactionName of "Customer", this tries "Customer" and, if that yields
			// null, "TCustomer".
			Transaction mainTransactionObject = (Transaction)this.currentModel.Get(new QualifiedName(this.mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)this.currentModel.Get(new QualifiedName("T" + this.mainTransactionName));
			}
			// Only the root's direct child levels are compared, and a level named like the main
			// transaction is skipped, so the main level itself never counts as subordinated.
			foreach (TransactionLevel levelCheck in mainTransactionObject.Structure.Root.Levels)
			{
				if (this.mainTransactionName != levelCheck.Name)
				{
					if (levelCheck.Name.ToString() == levelName)
					{
						return true;
					}
				}
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// Same two-step lookup as LevelNodeIsSuborLevel; the result of the "T"-prefixed lookup
			// is returned as is when the plain name yields null.
			Transaction mainTransactionObject = (Transaction)this.currentModel.Get(new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)this.currentModel.Get(new QualifiedName("T" + mainTransactionName));
			}
			return mainTransactionObject;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			// The level element must carry a name attribute, otherwise this indexer returns null
			// and reading Value throws.
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;
			if (this.LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				// The same warning is attached to both child nodes, so the user can act on it from
				// either of them.
				string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warningMessage);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warningMessage);
				}
			}
			if (viewNode != null)
			{
				// XmlAttributeCollection.Append replaces any existing attribute with the same
				// name, so each node ends up with exactly one empty name attribute, which the code
				// below fills in.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The main level takes "<default>" names, and its old view web panel is queued in
			// obsoleteObjects. Other levels take the old object names prefixed with "H", so a view
			// named "ViewLine" becomes "HViewLine".
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile.GetViewObjectName(levelName))));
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
					viewNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetViewObjectName(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + this.oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}
			// Children are converted only after their names are set; ConvertEntityManagerNode puts
			// the name into its warning text.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			// The attribute records which instance the selection node came from.
			XmlAttribute captionNode = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			captionNode.Value = instanceName;
			selectionNode.Attributes.Append(captionNode);
			// Only "false", in any case, is reset to "<default>"; any other isMain value is left
			// untouched. The isMain, description and caption attributes must all exist.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A quoted caption has every single and double quote removed, wherever it occurs, so
			// "'Customers'" becomes Customers. An empty caption falls back to the description,
			// which may have just been copied from the level.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			ConvertNodeProperties(selectionNode, "workWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAtt);
			// The caption text is converted before the model is asked whether it names an
			// attribute.
			ConvertTextProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// A caption that names a model attribute moves to captionAtt; otherwise the
				// literal moves to captionValue. In both cases caption is cleared.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					_AttributeCreate(entityManagerNode, "captionAtt", Jalnora.Genexus.Common.ObjClass.Attribute);
				}
				else
				{
					XmlAttribute gridCaptionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					gridCaptionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(gridCaptionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				backObjectRuleConvert(entityManagerNode, "backToSelection", "backToWorkWith");
				// Parameters are compared with the keys of _mainTransactionObject, not with a
				// transaction looked up for this level.
				Transaction levelTransactionObject = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool useParameters = false;
				// Three outcomes: for a subordinated match, parameters are kept, copied to tabs
				// and flagged; for parameters equal to the root level's key, they become a primary
				// key list; otherwise they are left unconverted, and an error is logged when they
				// don't even contain the root key.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, levelTransactionObject))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					useParameters = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, levelTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, levelTransactionObject.Structure.Root))
					{
						string warningMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warningMessage);
						LogWarning(warningMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}
				if (convertParameters)
				{
					EntityManagerParametersToPrimaryKeyAttributesList((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParameters)
				{
					XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponents.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponents);
				}
				bool warningWasRaised = false;
				// Parameters are copied only into tabs that have none yet. Each one is cloned so
				// that the entity manager keeps its own parameter nodes.
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode targetTabParameters = tabNode.SelectSingleNode("parameters");
						if (targetTabParameters == null)
						{
							targetTabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(targetTabParameters);
						}
						foreach (XmlNode em_parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							targetTabParameters.AppendChild(em_parameterNode.Clone());
						}
					}
					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						// The non-short-circuit OR keeps warningWasRaised true once any tabular
						// tab reports a warning, and the current flag is passed into each call.
						warningWasRaised = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, warningWasRaised) | warningWasRaised;
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A defaultgrid tab first gets default-grid handling, then the same
						// conversion as a grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}
			// The tabs container is converted as "components" before the general node is generated
			// and the entity manager's own properties are converted.
			var eM_tabsNode = (XmlElement)entityManagerNode.SelectSingleNode("tabs");
			ConvertNodeProperties(eM_tabsNode, "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertNodeProperties(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Returns true if the Entity Manager parameters are the same as any of the transaction subordinated level's primary key attributes
		/// It ignores the order of the attributes.
		/// </summary>
		/// <param name="entityManagerNode"></param>
		/// <param name="mainTransactionObject"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Every level from GetLevels except the root is tried in turn, and the first one whose
			// key matches the parameters ends the search with true.
			foreach (TransactionLevel subordLevelCheck in ((StructurePart)mainTransactionObject.Structure).GetLevels())
			{
				if (subordLevelCheck != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, subordLevelCheck))
					{
						return true;
					}
				}
			}
			return false;
		}

	}

}
