/*
 * Converts one level node of a pattern instance XML document to a newer layout. ConvertLevelNode
 * first checks, through the main transaction's structure, whether the level is subordinated, and
 * logs a warning if so. It then stamps a "name" attribute on the level's "selection" and "view"
 * children and passes each to its own converter. The view converter rewrites the caption, chooses
 * how parameters are handled by comparing them with the transaction levels, and converts each tab
 * by its type. Both lookups and conversions read class fields for the model, the main transaction
 * and the old settings file.
 */
using System;
using System.Xml;
using System.Linq;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.PropertiesPersistence;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common.PatternBase;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Commands;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Custom;


namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Determines whether the level node is suborLevel in the main transaction
		/// </summary>
		/// <param name="levelName">The name of the node</param>
		/// <returns>true if the levelName node its suborLevel</returns>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The lookup tries the stored name first and then retries with a "T" prefix.
			Transaction tr = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (tr == null)
				tr = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			// Only levels directly under the root are compared. With main transaction "Invoice"
			// and a root child level "Line", passing "Line" returns true.
			foreach (TransactionLevel level in tr.Structure.Root.Levels)
			{
				if (level.Name != mainTransactionName && level.Name.Equals(levelName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The parameter hides the field of the same name, so the lookup uses the caller's value.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction tr = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (tr == null)
				tr = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			return tr;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement tabsNode = (XmlElement)levelNode.SelectSingleNode("view");
			// Every level node must carry a "name" attribute, or this line throws.
			String levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;
			// A subordinated level is only flagged with warnings on its child nodes, and
			// conversion still goes ahead.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				String message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, message);
				if (tabsNode != null)
					LogInstanceWarning(tabsNode, message);
			}
			// Appending a new attribute replaces any existing "name", so each node starts from an
			// empty name before it is set below.
			if (tabsNode != null)
				tabsNode.Attributes.Append(tabsNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			// The main level gets "<default>" names, and its old view web panel is added to the
			// obsolete objects. Other levels get "H" plus the old object name, so a view called
			// "ViewLine" becomes "HViewLine".
			if (mainTransactionName == levelName)
			{
				if (tabsNode != null)
				{
					tabsNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
				}
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				if (tabsNode != null)
					tabsNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
			}
			// Both nodes are converted only after their names are set, and the subordination flag
			// goes to the view converter.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (tabsNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, tabsNode, isSubordLevel, instanceName);
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			// The node must already carry the "isMain", "description" and "caption" attributes
			// that the steps below read.
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute convertedFrom90InstanceNameAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceNameAtt.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceNameAtt);
			// Any casing of "false" is normalised to "<default>".
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";
			// A default description is replaced by the level's own description, so the caption
			// fallback below can use that value.
			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			// Single and double quotes are stripped. Only a caption that had no quotes and is
			// empty falls back to the description.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			RemoveDynamicCallNodeIfEmpty(selectionNode, "workWith");
		}

		/// <summary>
		/// Converts the 'entityManager'/atribute
		/// </summary>
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// The new attribute records the instance name the node was converted from.
			XmlAttribute convertedFrom90InstanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedFrom90InstanceNameAtt);
			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// If the caption names an attribute in the model, it moves to "captionAtt" as an
			// attribute reference. Otherwise it is kept as literal text in "captionValue". In both
			// cases "caption" is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAttAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAttAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAttAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertObjectReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValueAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValueAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValueAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction mainTransactionObject = (Transaction)_mainTransactionObject;
			bool convertParameters = true;
			bool copyParametersToTabs = false;
			bool useParametersToCreateComponents = false;
			// When the level is subordinated, or the parameters match a non-root level, they are
			// left unconverted. They are then copied to the tabs and flagged for creating
			// components.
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
					String message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, message);
					LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				convertParameters = false;
			}

			if (convertParameters)
				ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersToCreateComponentsAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponentsAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponentsAtt);
			}

			bool containsPK = false;
			// Tabs that already list parameters keep them. Others receive clones, so the entity
			// manager's own parameter nodes stay in place.
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				if (copyParametersToTabs && (tabNode.SelectNodes("parameters/parameter").Count == 0))
				{
					XmlNode newParametersNode = tabNode.SelectSingleNode("parameters");
					// A "parameters" element is created when the tab has none to receive the
					// copies.
					if ( newParametersNode == null)
					{
						newParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(newParametersNode);
					}
					foreach(XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						newParametersNode.AppendChild(parameterNode.Clone());
					}
				}

				// Tab types are matched case-insensitively. Tabs of any other type are left
				// unchanged.
				if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
				{
					// The call comes before "|| containsPK" so every tabular tab is converted.
					// Once any tab reports the key, the flag stays true.
					containsPK = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, containsPK) || containsPK;
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
				{
					// Default grid tabs get their own conversion and then the regular grid
					// conversion.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// Cleanup runs in this order: empty tab components, then the general node if it was
			// not generated, then the entity manager's dynamic call.
			RemoveDynamicCallNodeIfEmpty((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RemoveDynamicCallNodeIfEmpty(entityManagerNode, "entityManager");
		}

		private Boolean EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			// Returns true as soon as any level other than the root matches the parameters. The
			// root is skipped because the caller compares it separately.
			Boolean subordinatedLevelNotFound = true;
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level == mainTransactionObject.Structure.Root)
					continue;
				if (EntityManagerParametersEqualToLevel(entityManagerNode, level))
				{
					subordinatedLevelNotFound = false;
					break;
				}
				else continue;
			}
			return !subordinatedLevelNotFound;
		}
	}
}
