/*
 * Rewrites one level element of a pattern instance XML in place, editing its selection and view
 * child elements. ConvertLevelNode drives the flow: it asks LevelNodeIsSuborLevel whether the
 * level is a child level of the main transaction, names both elements, then hands the selection to
 * ConvertSelectionNode and the view to ConvertEntityManagerNode. Both helpers stamp the instance
 * name on their element and rewrite its caption and actions; the entity manager also gets
 * parameters and tabs. The methods share state held by the partial class: currentModel for
 * lookups, mainTransactionName, _mainTransactionObject, oldSettingsFile and the obsoleteObjects
 * list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

using LanviRa.Utils;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The transaction is looked up by name first and, if that returns null, again with a T
			// prefix, the same two-step lookup GetTransactionObject uses.
			Transaction mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (mainTransaction == null)
			{
				mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}

			// Only the levels in the root's Levels collection are searched.
			IEnumerator<TransactionLevel> levels = mainTransaction.Structure.Root.Levels.GetEnumerator();
			try
			{
				while (levels.MoveNext())
				{
					TransactionLevel level = levels.Current;
					// Both names are lowered before comparing, so the match ignores case.
					if (level.Name.ToLower() == levelName.ToLower())
					{
						// A level whose name equals the main transaction name exactly, case
						// included, is skipped and the search goes on; any other case-insensitive
						// match returns true.
						if (mainTransactionName == level.Name)
						{
							continue;
						}

						return true;
					}
				 }
			}
			finally { if (levels != null) levels.Dispose(); }

			//No se encontro un nivel con ese nombre.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// The parameter hides the field of the same name, so the caller's name is used; null
			// comes back when neither the name nor its T-prefixed form is found.
			Transaction mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}

			return mainTransactionObject;
		}

		#region WorkWith for Web

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;

			// The same warning is attached to each of the selection and view elements that exists.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				string warning = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warning);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warning);
				}
			}

			if (viewNode != null)
			{
				// Appending replaces any existing name attribute, so each element ends up with a
				// single empty name that is set below.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// Only an exact-case match with the main transaction name counts as the main level.
			// Its elements are named <default>, and when a view exists, the web panel named after
			// the level's table is queued in obsoleteObjects. Any other level gets H plus the
			// table name, so a level whose table is Invoice yields HInvoice.
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(GenexusUtilities.GetTableFromTrn(oldSettingsFile, levelName))));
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
					viewNode.Attributes["name"].Value = "H" + GenexusUtilities.GetTableFromTrn(oldSettingsFile, levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + GenexusUtilities.GetTableFromTrn(oldSettingsFile, levelName);
				}
			}

			// The selection is converted before the view, and only the view conversion receives
			// the subordinate flag.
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

			// Records the instance name on the converted element.
			XmlAttribute att = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			att.Value = instanceName;
			selectionNode.Attributes.Append(att);

			// The isMain, description and caption attributes are read without null checks, so all
			// three must exist. An isMain of false in any letter case becomes <default>.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// Description is filled before the caption check, so an empty caption below takes the
			// level's description when the description was <default>.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// A caption starting with a quote loses every quote character, not just the outer
			// ones: 'Customers' becomes Customers, and "It's" becomes Its.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// Actions are converted last, after every attribute edit on the selection.
			ConvertActionsInNode(selectionNode, "workWith");
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Same instance-name stamp as on the selection.
			XmlAttribute att = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			att.Value = instanceName;
			entityManagerNode.Attributes.Append(att);

			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// If the caption text names an attribute in the model, it moves into captionAtt
				// and is converted to an attribute reference; otherwise it moves into
				// captionValue. Either way, caption itself is left empty.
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

				// The backToSelection attribute is renamed to backToWorkWith.
				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction transactionObj = (Transaction)_mainTransactionObject;

				bool convertParameters = true;
				bool useParametersToCreateComponents = false;

				// Parameters are converted only when the level is not subordinate, they do not
				// match a subordinate level, and they equal the root level's. A subordinate level
				// or a subordinate-level match switches to reusing the parameters for components
				// instead. Parameters that differ from the root level stay unconverted, and an
				// error plus a warning are logged when they also lack the root's primary key.
				if (isSubordLevel)
				{
					convertParameters = false;
					useParametersToCreateComponents = true;
				}
				else if (this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transactionObj))
				{
					convertParameters = false;
					useParametersToCreateComponents = true;
				}
				else if (!this.EntityManagerParametersEqualToLevel(entityManagerNode, (TransactionLevel)transactionObj.Structure.Root))
				{
					if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, (TransactionLevel)transactionObj.Structure.Root))
					{
						string warning = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warning);
						LogWarning(warning + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}

				bool createLevelTab = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// When parameters feed components, a tab with no parameter children gets
					// clones of the entity manager's parameters, and a parameters element is
					// created if the tab has none. This happens before the tab's type-specific
					// conversion.
					if (useParametersToCreateComponents && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
						if (tabParameters == null)
						{
							tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParameters);
						}

						foreach (XmlNode eParameter in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParameters.AppendChild(eParameter.Clone());
						}
					}

					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						// The flag stays true once any tabular conversion returns true, and each
						// later tabular call receives its current value.
						createLevelTab = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, createLevelTab) || createLevelTab;
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A defaultgrid tab first gets its default-grid step and then the generic
						// grid conversion. Tabs of any unlisted type are left unchanged.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// After the tabs, the actions under tabs are converted as components and
			// GenerateGeneralNodeIfNotGenerated runs. The entity manager's own actions are
			// converted last.
			ConvertActionsInNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertActionsInNode(entityManagerNode, "entityManager");
		}

		#endregion
	}
}
