/*
 * Converts one level element of a pattern instance's XML into the newer node layout, working in
 * place on the XML. ConvertLevelNode finds the level's "selection" and "view" children and warns
 * when the level is a child level of the main transaction. It names those children and then hands
 * them to ConvertSelectionNode and ConvertEntityManagerNode. The entity-manager step uses the
 * transaction's levels to choose between converting parameters, flagging component creation from
 * parameters, or logging an error, and then dispatches each tab by its type. The current model,
 * the main transaction name and object, the old settings file and the obsolete-object list come
 * from the base helper.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parsing;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Looks up the main transaction by its plain name and falls back to the "T"-prefixed name.
		/// It returns true only when a direct child level of the root has the given name and the
		/// main transaction name differs from that name.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransactionObject;

			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			foreach (TransactionLevel item in mainTransactionObject.Structure.Root.Levels)
			{
				if (mainTransactionName != item.Name && item.Name == levelName)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// The parameter hides the inherited mainTransactionName field, so this looks up the name
		/// passed in, not the stored one. If neither the plain name nor the "T"-prefixed name
		/// matches, the result is null.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject;

			mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));

			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			return mainTransactionObject;
		}


		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = null;
			XmlElement entityManagerNode = null;

			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");

			string levelName = ((XmlElement)levelNode).Attributes["name"].Value;
			// This result drives the warnings below and is passed on to ConvertEntityManagerNode
			// as isSubordLevel.
			bool transactionContainsSubordinatedLevels = LevelNodeIsSuborLevel(levelName);

			if (transactionContainsSubordinatedLevels)
			{
				string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warningMessage);
				}
				if (entityManagerNode != null)
				{
					LogInstanceWarning(entityManagerNode, warningMessage);
				}
			}

			if (entityManagerNode != null)
			{
				// Appending a new "name" attribute replaces any existing attribute of that name,
				// so both nodes start with an empty name before the branch below sets it.
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// The main level gets "<default>" names. Any other level is named "H" plus the object
			// recorded in the old settings, so an attached object "WWOrder" becomes "HWWOrder".
			if (mainTransactionName == levelName)
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "<default>";
					// The web panel that was attached to the main level under the old settings is
					// queued as obsolete.
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetAttachedObject(levelName))));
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
					entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetAttachedObject(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObject(levelName);
				}
			}

			// Names are assigned before the conversions below, because ConvertEntityManagerNode
			// reads the "name" attribute when it logs a warning.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}

			if (entityManagerNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, transactionContainsSubordinatedLevels, instanceName);
			}
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute convertedFrom90InstanceName;

			ConvertMasterPageProperty(selectionNode);

			convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceName);

			// An isMain value of "false", in any letter case, is turned into "<default>". Any
			// other value is kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower().Equals("false"))
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// Description is resolved before caption so that an empty caption can fall back to the
			// final description.
			if (selectionNode.Attributes["description"].Value.Equals("<default>"))
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// Quotes are stripped, so 'Orders' becomes Orders. Because of the else-if, a caption
			// that held only quotes ends up empty and is not replaced by the description.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (string.IsNullOrEmpty(selectionNode.Attributes["caption"].Value))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			ConvertSetAttribute(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute convertedFrom90InstanceName;
			XmlAttribute captionAttribute;
			XmlAttribute captionValue;
			Transaction mainTransactionObject;
			TransactionLevel mainTransactionLevel;
			bool convertParameters, includeLevelTab, callCustomCreateComponentMethod;
			string message;
			XmlAttribute useParametersToCreateComponents;

			convertedFrom90InstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedFrom90InstanceName);

			ConvertStringAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// If the caption text matches the name of an attribute in the model, it moves to
			// "captionAtt" as an attribute reference. Otherwise it moves to "captionValue". Either
			// way "caption" is left empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAttribute);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertReferenceAttribute(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			ConvertSetAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			// The inherited transaction object is used here rather than a fresh lookup by name.
			mainTransactionObject = (Transaction)_mainTransactionObject;
			mainTransactionLevel = mainTransactionObject.Structure.Root;
			convertParameters = true;
			callCustomCreateComponentMethod = false;

			// There are three outcomes. A child level, or parameters that match a non-root level,
			// skip parameter conversion and mark the node to create components from parameters.
			// Parameters that don't match the root level skip conversion, and an error is logged
			// unless they contain the root's key. Otherwise the parameters are converted.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransactionObject))
			{
				convertParameters = false;
				callCustomCreateComponentMethod = true;
			}
			else if (EntityManagerParametersEqualToLevel(entityManagerNode, mainTransactionLevel) == false)
			{
				convertParameters = false;
				if (EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransactionLevel) == false)
				{
					message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, message);
					LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
			}

			if (convertParameters)
			{
				ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}

			if (callCustomCreateComponentMethod)
			{
				useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponents.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponents);
			}

			// Accumulated across tabs with OR, so once any tabular tab reports true it stays true.
			// Each call also receives the value so far.
			includeLevelTab = false;

			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				//Parameters from entity manager are copied to each tab that has none.
				if (callCustomCreateComponentMethod && (tabNode.SelectNodes("parameters/parameter").Count == 0))
				{
					XmlNode tabParameters = (XmlNode)tabNode.SelectSingleNode("parameters");
					// A tab with a "parameters" element but no "parameter" children reuses that
					// element. Otherwise a new one is created. Deep clones keep the entity
					// manager's own parameter nodes in place.
					if (tabParameters == null)
					{
						tabParameters = (XmlNode)entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(tabParameters);
					}

					foreach (XmlNode paramNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						tabParameters.AppendChild(paramNode.CloneNode(true));
					}
				}

				// Tab types are compared in lower case. A "defaultgrid" tab goes through the
				// default-grid conversion and then the ordinary grid conversion. Types not listed
				// here are left unchanged.
				if (tabNode.Attributes["type"].Value.ToLower().Equals("tabular"))
				{
					includeLevelTab = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, includeLevelTab) || includeLevelTab;
				}
				else if (tabNode.Attributes["type"].Value.ToLower().Equals("grid"))
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower().Equals("defaultgrid"))  //Default Grid
				{
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabNode.Attributes["type"].Value.ToLower().Equals("userdefined") || tabNode.Attributes["type"].Value.ToLower().Equals("referencedtab"))
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// These run after all tabs are converted. The general node is generated only if a tab
			// conversion has not already produced it.
			ConvertSetAttribute((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertSetAttribute(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Checks every level except the root and returns true at the first level whose parameters
		/// match the entity manager's. A transaction with only a root level gives false.
		/// </summary>
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			foreach (TransactionLevel auxLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (auxLevel != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, auxLevel))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
