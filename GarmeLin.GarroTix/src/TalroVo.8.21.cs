/*
 * Rewrites one level element of a pattern instance XML document in place, converting its
 * "selection" child and its "view" child, which is handled as the entity manager. ConvertLevelNode
 * is the entry point: it uses LevelNodeIsSuborLevel to check whether the level is a child level of
 * the main transaction's root, names both nodes, then passes them to ConvertSelectionNode and
 * ConvertEntityManagerNode. The main transaction is looked up by its plain name first and then by
 * the name with a "T" prefix. The entity manager conversion reads the shared
 * _mainTransactionObject field, so that field must already hold the main transaction. Its
 * parameters decide whether they are converted, copied into tabs, or left unconverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Utils;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects.Forms;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Parts;
using K2BESCommonPatternConstants = GarmeLin.GarroTix.K2BESCommonPatternConstants;
using GarmeLin.GXPlorerPatternsCommon;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when levelName matches a level in the root's Levels collection and
		/// also differs from mainTransactionName; any other name gives false.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transaction;

			transaction = (Transaction)currentModel.Objects[new QualifiedName(this.mainTransactionName)];
			if (transaction == null)
			{
				// Fallback lookup: the transaction may be stored under its name with a "T" prefix.
				transaction = (Transaction)currentModel.Objects[new QualifiedName("T" + this.mainTransactionName)];
			}
			IEnumerator<TransactionLevel> transactionLevelEnumerator = transaction.Structure.Root.Levels.GetEnumerator();
			while (transactionLevelEnumerator.MoveNext())
			{
				TransactionLevel transactionLevel = transactionLevelEnumerator.Current;
				if (transactionLevel.Name == levelName)
				{
					if (levelName != this.mainTransactionName)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same two-step lookup as LevelNodeIsSuborLevel and returns null when neither
		/// name exists in the model.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransactionObject;
			mainTransactionObject = (Transaction)currentModel.Objects[new QualifiedName(mainTransactionName)];
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Objects[new QualifiedName("T" + mainTransactionName)];
			}
			return mainTransactionObject;
		}

		/// <summary>
		/// Either child node may be absent, so every step checks for null before touching it; the
		/// subordinate flag found here is passed on to the entity manager conversion.
		/// </summary>
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionTabNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement workscreenNode = (XmlElement)levelNode.SelectSingleNode("view");
			string formName = levelNode.GetAttribute("name");
			bool isSubordLevel = false;
			// On a subordinate level, each node that is present gets the same warning, so the user
			// can decide whether to keep it.
			if (this.LevelNodeIsSuborLevel(formName))
			{
				isSubordLevel = true;
				string warning = "Subordinated level found:" + formName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionTabNode != null)
				{
					this.LogInstanceWarning(selectionTabNode, warning);
				}
				if (workscreenNode != null)
				{
					this.LogInstanceWarning(workscreenNode, warning);
				}
			}

			if (workscreenNode != null)
			{
				// Appending a new "name" attribute replaces any existing one with an empty value,
				// so the old name never survives; one of the branches below always sets it.
				workscreenNode.Attributes.Append(workscreenNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionTabNode != null)
			{
				selectionTabNode.Attributes.Append(selectionTabNode.OwnerDocument.CreateAttribute("name"));
			}

			// The main level keeps the "<default>" name. Its former web panel, named by
			// ReplaceStringMatch on oldSettingsFile, is queued in obsoleteObjects. Other levels
			// get "H" plus the replaced name.
			if (this.mainTransactionName == formName)
			{
				if (workscreenNode != null)
				{
					workscreenNode.SetAttribute("name", "<default>");
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(ReplaceStringMatch(this.oldSettingsFile, formName))));
				}
				if (selectionTabNode != null)
				{
					selectionTabNode.SetAttribute("name", "<default>");
				}
			}
			else
			{
				if (workscreenNode != null)
				{
					workscreenNode.SetAttribute("name", "H" + ReplaceStringMatch(this.oldSettingsFile, formName));
				}
				if (selectionTabNode != null)
				{
					selectionTabNode.SetAttribute("name", "H" + ReplaceSelectionStringMatch(this.oldSettingsFile, formName));
				}
			}

			// The selection node is converted before the view node.
			if (selectionTabNode != null)
			{
				this.ConvertSelectionNode(instanceNode, levelNode, selectionTabNode, instanceName);
			}
			if (workscreenNode != null)
			{
				this.ConvertEntityManagerNode(instanceNode, levelNode, workscreenNode, isSubordLevel, instanceName);
			}
		}


		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute instanceNameAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			selectionNode.Attributes.Append(instanceNameAtt);

			// The comparison ignores case, so "False" also becomes "<default>"; any other value is
			// left unchanged.
			if (Convert.ToString(selectionNode.GetAttribute("isMain")).ToLower() == "false")
			{
				selectionNode.SetAttribute("isMain", "<default>");
			}

			// A "<default>" description takes the level element's description, which the caption
			// fallback below can then use.
			if (selectionNode.GetAttribute("description") == "<default>")
			{
				selectionNode.SetAttribute("description", levelElement.GetAttribute("description"));
			}

			// A caption starting with a quote is a literal. Every single and double quote anywhere
			// in it is removed, so 'Customers' becomes Customers and 'Bob's' becomes Bobs. A
			// missing caption reads as empty and takes the description instead.
			if (selectionNode.GetAttribute("caption").StartsWith("'") || selectionNode.GetAttribute("caption").StartsWith("\""))
			{
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("'", ""));
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("caption").Replace("\"", ""));
			}
			else if (selectionNode.GetAttribute("caption") == string.Empty)
			{
				selectionNode.SetAttribute("caption", selectionNode.GetAttribute("description"));
			}

			VariableHelper.AddPropertyToNode(this, selectionNode, "workWith");
		}

		/// <summary>
		/// Moves the caption into a typed attribute, renames backToSelection, chooses how
		/// parameters are handled, converts each tab by its type, then adds the general node and
		/// the property markers.
		/// </summary>
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute instanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAtt);

			VariableHelper.ConvertStringProperty(this, entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// The caption, after string conversion, is looked up as a model attribute name. In
			// both branches its value moves to captionAtt or captionValue and caption is left
			// empty.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.GetAttribute("caption")) != null)
			{
				// Caption refers to an attribute
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.GetAttribute("caption");
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.SetAttribute("caption", string.Empty);
				VariableHelper.ConvertObjectReference(this, entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.GetAttribute("caption");
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.SetAttribute("caption", string.Empty);
			}

			VariableHelper.RenameAttribute(this, entityManagerNode, "backToSelection", "backToWorkWith");

			// Comes from the shared field, not from GetTransactionObject.
			Transaction mainTransaction = (Transaction)_mainTransactionObject;
			bool convertParameters = true;
			bool copyParametersToTabs = false;
			bool useParametersToCreateComponents = false;
			// Three outcomes: parameters on a subordinate level are copied into tabs and used to
			// create components; parameters not equal to the root level are left unconverted, with
			// an error if they lack the level key; only parameters equal to the root level's go
			// through ConvertParameters.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTransaction))
			{
				convertParameters = false;
				copyParametersToTabs = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTransaction.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTransaction.Structure.Root))
				{
					// The error is logged on the node and as a general warning naming the entity
					// manager. Conversion then continues.
					string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					this.LogInstanceError(entityManagerNode, message);
					this.LogWarning(message + "EntityManager: " + entityManagerNode.GetAttribute("name"));
				}
				convertParameters = false;
			}

			if (convertParameters)
			{
				VariableHelper.ConvertParameters(this, (XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}
			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersAtt);
			}

			bool tabularConverted = false;
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Copies only into tabs that have no parameters of their own, cloning each
				// parameter so the entity manager keeps its originals.
				if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode tabParametersNode = tabNode.SelectSingleNode("parameters");
					if (tabParametersNode == null)
					{
						tabParametersNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(tabParametersNode);
					}
					foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						tabParametersNode.AppendChild(parameterNode.Clone());
					}
				}

				// The type is compared in lower case. Types not listed below are left unconverted.
				string tabType = tabNode.Attributes["type"].Value.ToLower();
				if (tabType == "tabular")
				{
					// The running flag is passed in and OR'd with the result, so once a tabular
					// tab reports success, the flag stays true for later tabs.
					tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
				}
				else if (tabType == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "defaultgrid")
				{
					// A default grid tab first gets the default-grid pass, then the same
					// conversion as a plain grid tab.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if (tabType == "userdefined" || tabType == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// These steps run only after every tab is converted, adding the components marker to
			// the tabs node and then the entityManager marker to the node itself.
			VariableHelper.AddPropertyToNode(this, (XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			VariableHelper.AddPropertyToNode(this, entityManagerNode, "entityManager");
		}
	}
}
