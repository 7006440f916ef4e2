/*
 * Converts one level node of a pattern instance from the older XML layout to the newer one.
 * ConvertLevelNode is the entry point: it looks up the level in the main transaction, names its
 * selection and view children, and then converts the selection child into a workWith node and the
 * view child into an entityManager node, in that order. These methods share the fields
 * currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile and obsoleteObjects.
 * Both the subordinated-level check and the entity manager's parameter handling depend on the
 * structure of the main transaction.
 */
using System;
using System.Xml;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when levelName matches a direct child level of the transaction root and is
		/// not the main transaction's own name. Deeper levels are not searched here. The
		/// transaction is first looked up by its plain name, then with a "T" prefix; for example,
		/// "Customer" tries "Customer" and then "TCustomer".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			foreach (TransactionLevel level in transaction.Structure.Root.Levels)
			{
				if (level.Name != mainTransactionName && level.Name == levelName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same two-step lookup as LevelNodeIsSuborLevel, plain name first and then the
		/// "T"-prefixed name. The result is null only when neither name exists in currentModel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}

		/// <summary>
		/// Entry point for a single level, with selection and view processed independently. Either
		/// child may be missing, so every step is guarded by its own null check.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionElement = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewElement = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;
			// A subordinated level logs a warning on each present child and later makes
			// ConvertEntityManagerNode keep the parameters and copy them to the tabs.
			if (this.LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				string message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionElement != null)
				{
					this.LogInstanceWarning(selectionElement, message);
				}
				if (viewElement != null)
				{
					this.LogInstanceWarning(viewElement, message);
				}
			}
			// An empty name attribute is appended first so the branches below can assign its value
			// through the indexer.
			if (viewElement != null)
			{
				viewElement.Attributes.Append(viewElement.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionElement != null)
			{
				selectionElement.Attributes.Append(selectionElement.OwnerDocument.CreateAttribute("name"));
			}
			// The main level gets "<default>" names, and the web panel that served as its old view
			// is recorded in obsoleteObjects. Any other level gets "H" plus its old object name;
			// for example, an old view name "ViewInvoice" becomes "HViewInvoice".
			if (mainTransactionName == levelName)
			{
				if (viewElement != null)
				{
					viewElement.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
				}
				if (selectionElement != null)
				{
					selectionElement.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewElement != null)
				{
					viewElement.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
				}
				if (selectionElement != null)
				{
					selectionElement.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
				}
			}
			if (selectionElement != null)
			{
				this.ConvertSelectionNode(instanceNode, levelNode, selectionElement, instanceName);
			}
			if (viewElement != null)
			{
				this.ConvertEntityManagerNode(instanceNode, levelNode, viewElement, isSubordLevel, instanceName);
			}
		}

		/// <summary>
		/// Turns a selection element into a workWith element and tags it with the source instance
		/// name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			this.ConvertMasterPageProperty(selectionNode);
			XmlAttribute xmlAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			selectionNode.Attributes.Append(xmlAttribute);
			// The comparison is case-insensitive, so "False" and "FALSE" also become "<default>".
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// A "<default>" description inherits the level's description. The caption fallback
			// below then reads this updated value.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			string caption = selectionNode.Attributes["caption"].Value;
			// Quotes are stripped from the caption, so "Work with 'Clients'" becomes "Work with
			// Clients". Only a caption with no quotes can reach the empty-caption branch.
			if (caption.Contains("'") || caption.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (caption == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			this.RenameNode(selectionNode, "workWith");
		}

		/// <summary>
		/// Turns a view element into an entityManager element. The caption moves into either
		/// captionAtt or captionValue and is then cleared. The parameters are kept or removed
		/// depending on which transaction level they match. Each tab is converted by its type, and
		/// tabs is renamed to components.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute xmlAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlAttribute);
			this.ConvertTextProperty(entityManagerNode, "caption");
			this.ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// If the caption text names an attribute in the model, it becomes an attribute
				// reference in captionAtt. Otherwise it is kept as literal text in captionValue.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					this.ConvertReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");
				Transaction transaction = (Transaction)_mainTransactionObject;
				bool removeParameters = true;
				bool copyParametersToTabs = false;
				bool useParametersToCreateComponents = false;
				// Three outcomes. Parameters matching a subordinated level are kept, copied to the
				// tabs and flagged for component creation. Parameters that do not match the root
				// level are kept, and an error is logged if they also lack the root primary key.
				// Parameters that match the root level exactly are removed.
				if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
				{
					removeParameters = false;
					copyParametersToTabs = true;
					useParametersToCreateComponents = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
				{
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
					{
						string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						this.LogInstanceError(entityManagerNode, message);
						this.LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					removeParameters = false;
				}
				if (removeParameters)
				{
					this.RemoveNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}
				bool tabularConverted = false;
				foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Parameters are copied only into tabs that have no parameter of their own. A
					// missing parameters element is created for such a tab.
					if (copyParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode parameters = tab.SelectSingleNode("parameters");
						if (parameters == null)
						{
							parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tab.AppendChild(parameters);
						}
						foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							// Each parameter is cloned because an XML node can have only one
							// parent, and appending the original would move it out of the entity
							// manager.
							parameters.AppendChild(parameter.Clone());
						}
					}
					// The tab type is compared in lower case. Types other than the ones listed
					// below are left unchanged.
					string tabType = tab.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						// The flag is passed in and OR-ed with the result, so once any tabular tab
						// reports a conversion the flag stays true for the remaining tabs.
						tabularConverted = this.ConvertTabularNode(levelElement, (XmlElement)tab, false, tabularConverted) | tabularConverted;
					}
					else if (tabType == "grid")
					{
						this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// A defaultgrid tab receives its default-grid conversion first and then
						// the same grid conversion as a grid tab.
						this.ConvertDefaultGridTab(levelElement, (XmlElement)tab);
						this.ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						this.ConvertUserDefinedTab(levelElement, (XmlElement)tab);
					}
				}
			}
			// The tabs element is renamed only after the loop, because the loop selects children
			// through the "tabs/tab" path.
			this.RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			this.GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			this.RenameNode(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Walks every level returned by GetLevels except the root and stops at the first level
		/// whose key matches the entity manager's parameters.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && this.EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					return true;
				}
			}
			return false;
		}
	}
}
