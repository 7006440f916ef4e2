/*
 * Converts one level node of an older pattern instance XML in place: the level's "selection" and
 * "view" children get a "name" attribute and are then rewritten by ConvertSelectionNode and
 * ConvertEntityManagerNode, which end by renaming each node through RenamePropertyNode.
 * Transactions are looked up in currentModel by the given name, then by that name prefixed with
 * "T". Whether the level is subordinated, and how the entity manager's parameters match the main
 * transaction's levels, decide whether those parameters are converted, copied into tabs or
 * reported as an error. The methods share mainTransactionName, _mainTransactionObject,
 * oldSettingsFile and obsoleteObjects with the base helper.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.WebForm;
using GarmeLin.Common;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The lookup tries the field mainTransactionName as given, then the same name prefixed
			// with "T".
			Transaction mainTransactionObject = (Transaction)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));

			if (mainTransactionObject == null)
				mainTransactionObject = (Transaction)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));

			if (mainTransactionObject != null)
			{
				// Only levels under Root.Levels are checked; a match needs the same Name and a
				// QualifiedName different from mainTransactionName.
				foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
				{
					// <Subordinated level>
					if (level.Name == levelName && mainTransactionName != level.QualifiedName)
						return true;
				}
			}

			// Also reached when neither name resolves to a transaction.
			return false;
		}

		/// <summary>
		/// The parameter hides the field of the same name, so both lookups use the caller's value.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction parentTransactionObject = (Transaction)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (parentTransactionObject == null)
				parentTransactionObject = (Transaction)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
			return parentTransactionObject;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child may be missing; SelectSingleNode then returns null, and every later
			// step checks for that.
			XmlElement workWithNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			// Load the levelName...
			string lvlName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;

			// check if it is a subordinated level
			if (this.LevelNodeIsSuborLevel(lvlName))
			{
				isSubordLevel = true;
				// The same warning is logged on whichever of the two nodes exists.
				string msgLvlWarn = "Subordinated level found:" + lvlName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				// Log msg.
				if (workWithNode != null)
					this.LogInstanceWarning(workWithNode, msgLvlWarn);
				if (viewNode != null)
					this.LogInstanceWarning(viewNode, msgLvlWarn);
			}

			// The new attribute starts empty and is filled below; XmlAttributeCollection.Append
			// replaces any existing attribute with the same name.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			if (workWithNode != null)
				workWithNode.Attributes.Append(workWithNode.OwnerDocument.CreateAttribute("name"));

			// The main level keeps "<default>" names, and its old view web panel is queued as
			// obsolete under oldSettingsFile + lvlName, e.g. "View" and "Customer" give
			// "ViewCustomer".
			if (this.mainTransactionName == lvlName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					// Load the object obsoleted...
					this.obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(oldSettingsFile + lvlName)));
				}
				if (workWithNode != null)
					workWithNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				// Levels other than the main one get the same "H"-prefixed name on both nodes.
				if (viewNode != null)
					viewNode.Attributes["name"].Value = "H" + Engine.TextToID(oldSettingsFile, lvlName);
				if (workWithNode != null)
					workWithNode.Attributes["name"].Value = "H" + Engine.TextToID(oldSettingsFile, lvlName);
			}

			if (workWithNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, workWithNode, instanceName);
			}

			#region EntityManager
			if (viewNode != null)
			{
				// isSubordLevel is passed on so parameter handling can treat the subordinated case
				// differently.
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
			}
			#endregion
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Keeps the original instance name on the converted node.
			XmlAttribute convertedInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedInstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedInstanceName);

			// A missing isMain, description or caption attribute throws here; any casing of
			// "false" becomes "<default>".
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";

			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

			// Both quote kinds are stripped, e.g. Client's "List" becomes Clients List; only a
			// caption with no quotes falls through to the empty check.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				// By now description may already hold the level's description copied above.
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// Runs after all attribute edits on the node.
			RenamePropertyNode(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			// Defaults: convert the parameters in place, copy nothing to tabs, add no
			// useParametersToCreateComponents flag.
			bool convertParameters = true;
			bool copyParametersToTabs = false;
			bool addAllEntityManagerParameters = false;
			bool entityManagerContainsTabs = false;
			string msgwarn = "";

			XmlAttribute convertedInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedInstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedInstanceName);

			ConvertTextProperty(entityManagerNode, "caption");
			this.ConvertMasterPageProperty(entityManagerNode);

			// A caption naming a model attribute moves to captionAtt; any other text moves to
			// captionValue; caption is emptied either way.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get((KBModel)currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				// Caption is an attribute
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertReferenceProperty(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				// Text assigned
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			// backToSelection --> backToWorkWith
			this.BackToSelectionToBackToWorkWith(entityManagerNode, "backToSelection", "backToWorkWith");

			// Depends on _mainTransactionObject having been set before this call.
			Transaction mainTransactionObject = (Transaction)this._mainTransactionObject;

			// A subordinated level, or parameters matching some non-root level, skips conversion,
			// copies parameters into tabs and sets the flag added below.
			if (isSubordLevel || this.EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
			{
				convertParameters = false;
				copyParametersToTabs = true;
				addAllEntityManagerParameters = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionObject.Structure.Root))
			{
				// Parameters matching neither kind of level are left unconverted; an error is
				// logged only when they also lack the root's primary key.
				if (!this.EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionObject.Structure.Root))
				{
					msgwarn = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, msgwarn);
					// The plain warning also names the entity manager so it can be found outside
					// the instance log.
					LogWarning(msgwarn + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				convertParameters = false;
			}

			if (convertParameters)
			{
				XmlElement entityManagerParameters = (XmlElement)entityManagerNode.SelectSingleNode("parameters");
				ConvertEntityManagerParametersNode(entityManagerParameters);
			}

			if (addAllEntityManagerParameters)
			{
				XmlAttribute useParameters = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParameters.Value = "True";
				entityManagerNode.Attributes.Append(useParameters);
			}

			// Parameters are copied only into tabs that have none, as clones of the entity
			// manager's own parameter nodes.
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode tabParameters = tabNode.SelectSingleNode("parameters");
					if (tabParameters == null)
					{
						tabParameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(tabParameters);
					}
					foreach (XmlNode suborLevelParameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						// Add to tab
						tabParameters.AppendChild(suborLevelParameterNode.Clone());
					}
				}

				string tabType = tabNode.Attributes["type"].Value.ToLower();
				if (tabType == "tabular")
				{
					// The result is OR'd with the running value, so once a tabular tab reports
					// true it stays true.
					entityManagerContainsTabs = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, entityManagerContainsTabs) | entityManagerContainsTabs;
				}
				else if (tabType == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "defaultgrid")
				{
					// A "defaultgrid" tab gets the default grid conversion and then the ordinary
					// grid conversion; tab types not listed are left as they are.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "userdefined" || tabType == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// The tabs container is renamed to "components" only after every tab has been
			// processed.
			this.RenamePropertyNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");

			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			RenamePropertyNode(entityManagerNode, "entityManager");
		}

		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject)
		{
			// The root level is skipped, so only a match with a nested level counts.
			foreach (TransactionLevel level in mainTransactionObject.Structure.GetLevels())
			{
				if (level != mainTransactionObject.Structure.Root && EntityManagerParametersEqualToLevel(entityManagerNode, level))
					return true;
			}
			return false;
		}
	}
}
