/*
 * Rewrites the level nodes of a pattern instance XML document in place. ConvertLevelNode finds a
 * level's selection and view children, checks against the main transaction whether the level is
 * subordinated, and names both children. It then passes the selection node to ConvertSelectionNode
 * and the view node to ConvertEntityManagerNode, which adjust attributes, parameters and tabs. All
 * of it reads inherited state (mainTransactionName, currentModel, oldSettingsFile,
 * _mainTransactionObject) and adds to obsoleteObjects.
 */
using System;
using System.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Language.Parsing.LISP;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;


using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Checks only the direct child levels of the root of the transaction that
		/// GetTransactionObject finds. It returns true only for a level with this name whose
		/// subordinated-level transaction is the main transaction itself, and false when no level
		/// has the name.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTrn = GetTransactionObject(mainTransactionName);
			foreach (TransactionLevel level in mainTrn.Structure.Root.Levels)
			{
				if (level.Name == levelName)
				{
					if (mainTransactionName == GetSubordinatedLevelTransaction(level))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Looks up the name as given, then retries with a "T" prefix, so "Customer" falls back to
		/// "TCustomer". Returns null if neither lookup yields a Transaction. The parameter hides
		/// the field of the same name.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTrn = currentModel.Objects.GetKBObject(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName)) as Transaction;
			if (mainTrn == null)
			{
				mainTrn = currentModel.Objects.GetKBObject(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName)) as Transaction;
			}
			return mainTrn;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
			XmlElement viewNode = levelNode.SelectSingleNode("view") as XmlElement;
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordinated = false;
			// A subordinated level gets the same warning on both child nodes, and conversion still
			// goes on with isSubordinated set.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordinated = true;
				string warnMsg = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warnMsg);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warnMsg);
				}
			}
			// Adds an empty "name" attribute first, so the indexer assignments below find an
			// attribute to set instead of null.
			if (viewNode != null)
			{
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The level named after the main transaction gets "<default>" names, and its old view
			// web panel is marked obsolete.
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				// Other levels take their old names with an "H" prefix, so an old view name
				// "ViewX" becomes "HViewX".
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
				}
			}
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinated, instanceName);
			}
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            ConvertMasterPageProperty(selectionNode);

            XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            convertedFrom90InstanceName.Value = instanceName;
            selectionNode.Attributes.Append(convertedFrom90InstanceName);

            // "false" in any letter case becomes "<default>"; any other value is left as it is.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
                selectionNode.Attributes["isMain"].Value = "<default>";

            if (selectionNode.Attributes["description"].Value == "<default>")
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

            // Quotes are stripped first. The description fallback applies only to a caption that
            // was empty with no quotes, so a caption of just quote marks ends up empty.
            if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            
			ConvertTabNode(selectionNode, "workWith");
        }

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute convertedFrom90InstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(convertedFrom90InstanceName);

			ConvertCaptionAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// If the caption names a model attribute, it moves to captionAtt and is registered
			// with AddAttribute; otherwise the text moves to captionValue. In both cases caption
			// is cleared.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				AddAttribute(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			DoEntityManagerParameters(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction transaction = (Transaction)_mainTransactionObject;
			bool handleParameters = true, addLevelParams = false, useParameters = false;

			// Subordinated levels, or parameters matching the subordinated level, skip parameter
			// handling, copy their parameters into tabs and set useParametersToCreateComponents.
			// If the parameters differ from the root level, only a parameter outside the primary
			// key logs an error, and handling is skipped either way.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
			{
				handleParameters = false;
				addLevelParams = true;
				useParameters = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
				{
					string warnMsg = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, warnMsg);
					LogWarning(warnMsg + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				handleParameters = false;
			}

			// Only runs when the parameters equal the root level's parameters.
			if (handleParameters)
			{
				HandleEntityManagerParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}

			if (useParameters)
			{
				XmlAttribute useParametersToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersToCreateComponents.Value = "True";
				entityManagerNode.Attributes.Append(useParametersToCreateComponents);
			}

			bool haveTabular = false;
			foreach (XmlNode entityManagerComponent in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Each tab with no parameter of its own gets deep copies of every entity manager
				// parameter, and a parameters element is created for it when missing.
				if (addLevelParams && entityManagerComponent.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode parameters = entityManagerComponent.SelectSingleNode("parameters");
					if (parameters == null)
					{
						parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
						entityManagerComponent.AppendChild(parameters);
					}
					foreach (XmlNode parameter in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parameters.AppendChild(parameter.CloneNode(true));
					}
				}
				string componentType = entityManagerComponent.Attributes["type"].Value.ToLower();
				if (componentType == "tabular")
					haveTabular = ConvertTabularNode(levelElement, (XmlElement)entityManagerComponent, false, haveTabular) || haveTabular;
				else if (componentType == "grid")
					ConvertGridTab(levelElement, (XmlElement)entityManagerComponent, entityManagerNode);
				else if (componentType == "defaultgrid")
				{
					// Default grid tabs get the default-grid conversion first and then the normal
					// grid conversion. Tab types not matched here are left unchanged.
					ConvertDefaultGridTab(levelElement, (XmlElement)entityManagerComponent);
					ConvertGridTab(levelElement, (XmlElement)entityManagerComponent, entityManagerNode);
				}
				else if (componentType == "userdefined" || componentType == "referencedtab")
					ConvertUserDefinedTab(levelElement, (XmlElement)entityManagerComponent);
			}
			// Runs after every tab has been converted.
			ConvertTabNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			ConvertTabNode(entityManagerNode, "entityManager");
		}
	}
}
