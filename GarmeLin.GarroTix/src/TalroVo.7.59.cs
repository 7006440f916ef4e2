/*
 * Converts one pattern instance's level XML from an older settings layout into the newer
 * workWith/entityManager form, checking names against the main transaction in the current model.
 * ConvertLevelNode handles one level element. It flags subordinated levels, names the selection
 * and view children, then passes them to ConvertSelectionNode and ConvertEntityManagerNode. Those
 * rewrite attributes in place, dispatch each tab by its type and rename the elements last. They
 * share currentModel, mainTransactionName, _mainTransactionObject, oldSettingsFile and the
 * obsoleteObjects list.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common.Utils;
using Artech.Udm.Framework;
using Resources = GarmeLin.K2B.Common.Properties.Resources;
using System.Resources;
using GarmeLin.K2B.Common;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Methods specific

		/// <summary>
		/// Returns true when a direct child level of the main transaction's root has a name
		/// containing mainTransactionName and the display name of its parent equals levelName; the
		/// first such match ends the loop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			bool isSubord=false;
			Transaction mainTransactionObject;
			// The transaction is looked up by the plain name first, then by the name with a "T"
			// prefix, the same two-step lookup GetTransactionObject uses.
			mainTransactionObject=Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject==null)
			{
				mainTransactionObject=Transaction.Get(currentModel, new QualifiedName("T"+mainTransactionName));
			}
			foreach(TransactionLevel level in ((TransactionLevel)mainTransactionObject.Structure.Root).Levels)
			{
				if(level.Name.Contains(mainTransactionName))
				{
					if(UIServices.DisplayName.GetDefaultDisplayName(level.GetParent()).Equals(levelName))
					{
						isSubord=true;
						break;
					}
				}
			}
			return isSubord;
		}

		/// <summary>
		/// The parameter shadows the mainTransactionName field, so the caller chooses the name; the
		/// result is null when neither the plain nor the "T"-prefixed name exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject;
			mainTransactionObject=Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject==null)
			{
				mainTransactionObject=Transaction.Get(currentModel, new QualifiedName("T"+mainTransactionName));
			}
			return mainTransactionObject;
		}

		/// <summary>
		/// Entry point for one level element. Both children are optional, and each step below is
		/// skipped for a missing one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode,XmlElement levelNode, string instanceName)
		{
			XmlElement entityManagerNode, selectionNode;
			string levelName, messageForReplace;
			bool isSubordLevel;
			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName=levelNode.Attributes["name"].Value;
			isSubordLevel=false;
			// For a subordinated level, the warning is attached to every child present so each can
			// be kept or removed separately; isSubordLevel is passed on to the entity manager
			// conversion.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel=true;
				messageForReplace = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, messageForReplace);
				}
				if (entityManagerNode != null)
				{
					LogInstanceWarning(entityManagerNode, messageForReplace);
				}
			}
			if (entityManagerNode != null)
			{
				// A new, empty "name" attribute is added here so the branches below can assign its
				// value by key.
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The main level gets "<default>" names, and its old view web panel is queued in
			// obsoleteObjects. Any other level gets "H" plus its old name, so a view called
			// "CustomerView" becomes "HCustomerView".
			if (mainTransactionName==levelName)
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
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
					entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
				}
			}
			// The selection is converted before the entity manager; each renames its own element
			// once it is done.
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
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute instanceNameAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			selectionNode.Attributes.Append(instanceNameAtt);
			// An explicit "false" for isMain, compared without regard to case, becomes
			// "<default>"; any other value is kept as is.
			if (selectionNode.Attributes["isMain"].Value.ToLower()=="false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value=="<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A quoted caption has every single and double quote removed, inner ones included, so
			// "'Customers'" becomes Customers. An empty caption falls back to the description,
			// which by this point may already hold the level's description.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value==string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			RenameNode(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool found, copyParametersToTabs, useParametersToCreateComponents, hasMultiTab;
			string message;
			XmlAttribute instanceNameAtt, captionAtt, captionValue, useParametersAtt;
			Transaction mainTransactionObject;

			instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAtt);
			// The caption is first converted as a string. If its text names an attribute in the
			// model, it moves to captionAtt and becomes an object reference; otherwise it moves to
			// captionValue. Either way caption ends up empty.
			ConvertStringProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				mainTransactionObject=(Transaction)_mainTransactionObject;

				found=true;
				copyParametersToTabs=false;
				useParametersToCreateComponents=false;
				// Parameters are classified against the transaction levels. If the level is
				// subordinated or the parameters match a child level, they are copied into the
				// tabs and components are built from them. If they match the root level, they are
				// converted directly. Otherwise nothing is converted, and an error is logged only
				// when the root key is not contained.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
				{
					found=false;
					copyParametersToTabs=true;
					useParametersToCreateComponents=true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)mainTransactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)mainTransactionObject.Structure.Root))
					{
						message="An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, message);
						LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					found=false;
				}
				if (found)
				{
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}
				if (useParametersToCreateComponents)
				{
					useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}
				hasMultiTab=false;
				foreach (XmlNode tab in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// A tab with no parameter elements receives deep clones of the entity
					// manager's parameters, and a parameters element is created first if the tab
					// lacks one.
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
							tabParameters.AppendChild(parameter.CloneNode(true));
						}
					}
					// Tab types are compared in lowercase; a tab of any other type is left
					// unchanged.
					if (tab.Attributes["type"].Value.ToLower() == "tabular")
					{
						// The non-short-circuit OR always runs ConvertTabularNode, and once
						// hasMultiTab is true it stays true for the later tabs.
						hasMultiTab = ConvertTabularNode(levelElement, (XmlElement)tab, false, hasMultiTab) | hasMultiTab;
					}
					else if (tab.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tab.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A default grid tab goes through the default-grid step first and then the
						// same grid conversion as a plain grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)tab);
						ConvertGridTab(levelElement, (XmlElement)tab, entityManagerNode);
					}
					else if (tab.Attributes["type"].Value.ToLower() == "userdefined" || tab.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tab);
					}
				}
			}
			// These renames run after every tab has been handled. The general node is generated
			// before the element itself is renamed to entityManager.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}
			
		#region Methods private

		/// <summary>
		/// Checks every level except the root and returns true at the first one whose parameters
		/// match the entity manager's; it returns false when the transaction has only a root level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach(TransactionLevel childLevel in ((StructurePart)mainTransactionObject.Structure).GetLevels())
			{
				if (childLevel != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, childLevel))
				{
					return true;
				}
			}
			return false;
		}

		#endregion
		#endregion
	}
}
