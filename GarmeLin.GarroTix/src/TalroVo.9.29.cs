/*
 * Converts a pattern instance's XML for one transaction level, rewriting the level's selection and
 * view nodes into workWith and entityManager nodes. ConvertLevelNode is the entry point. It uses
 * LevelNodeIsSuborLevel to find out whether the level sits under the main transaction's root,
 * names both nodes, and then passes the selection to ConvertSelectionNode and the view to
 * ConvertEntityManagerNode. These methods share the fields currentModel, mainTransactionName,
 * _mainTransactionObject, oldSettingsFile and obsoleteObjects. Entity manager conversion chooses
 * how parameters are handled, sends each tab to a converter by its type, and renames nodes last.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.Collections;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;

	using LanviRa.FileIO;
	
	using Artech.Architecture.Common;
	using Artech.Common;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.WebForm;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.Variables;
	using Artech.Architecture.Common.Objects;
	using Artech.Udm.Framework;
	using Artech.Genexus.Common.Types;
	using Artech.Architecture.Common.Helpers;
	using Artech.Packages.Patterns.Custom;

	using GarmeLin.K2B.Common;
	using LanviRa.FileSystem;
	using Artech.Common.Framework.Organization;
	using Artech.Common.Helpers.Errors;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.UI.Forms;
	using Artech.Common.Helpers.ImportExport;
	using Artech.Genexus.Common.Objects.Procedure;
	using GarmeLin.WorkWithDevices.UI.Forms.Linking;
	using Jalnora.SELDAZO.Common.Forms;

	using Jalnora.SELDAZO.WebPanelBuilderGen.Entities.Api;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using GarmeLin.WorkWithDevices.Models.Api;
	using Artech.Architecture.Common.Properties;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.Common;
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.UI.Framework;
	using Artech.Udm.Framework.Models;
	using Artech.Udm.Framework.References;
	using Artech.Genexus.Common.Collections;
	using Artech.Genexus.Common.Objects.WebPanel;
	using Artech.Packages.Patterns.Properties;
	using Artech.Genexus.Common.Entities;
	using SELDAZO.Packages.Editors.UI.Editors;

	internal partial class TalroVo : PatternImportHelper
	{
		#region LevelNodeIsSubordinatedLevel

		#region Public Methods

		/// <summary>
		/// Check if there is subordinated levels
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transactionObject;

			// The lookup tries the plain name first and then the name with a "T" prefix, so
			// "Invoice" falls back to "TInvoice". The code goes on to read the structure, so one
			// of the two lookups must succeed.
			transactionObject = (Transaction)currentModel.GetByQualifiedName(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (transactionObject == null)
				transactionObject = (Transaction)currentModel.GetByQualifiedName(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));

			// Only the levels listed under the structure's root are searched.
			IEnumerator<TransactionLevel> enumerator = transactionObject.Structure.Root.Levels.GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					TransactionLevel currentLevel = enumerator.Current;

					// A level that carries the main transaction's own name is never reported as
					// subordinated.
					if (mainTransactionName.Equals(currentLevel.Name))
					{
						continue;
					}

					// The comparison is an exact, case-sensitive string match.
					if (currentLevel.Name.Equals(levelName))
					{
						return true;
					}
				}

				return false;
			}
			finally
			{
				// The finally block disposes the enumerator on every exit path, whether a match
				// returns early, the search finishes, or an exception is thrown.
				if (enumerator != null) enumerator.Dispose();
			}
		}
		#endregion

		#endregion

		#region GetTransactionObject

		#region Public Methods
		/// <summary>
		/// Get Transaction
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// The parameter hides the field of the same name, so the lookup uses the caller's
			// value. The method returns null when neither the plain name nor the "T"-prefixed name
			// is found.
			Transaction transactionObject = null;
			transactionObject = (Transaction)currentModel.GetByQualifiedName(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (transactionObject == null)
				transactionObject = (Transaction)currentModel.GetByQualifiedName(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));
			return transactionObject;
		}
		#endregion

		#endregion

		#region ConvertLevelNode

		#region Public Methods
		/// <summary>
		/// Convert the selection and view nodes of a level
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Either child may be missing, and every step below checks for null before touching
			// it. The level itself must have a name attribute.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool isSubordLevel = false;

			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				// The same warning is attached to each node that is present, so both nodes are
				// flagged for the user.
				string warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, warningMessage);
				if (viewNode != null)
					LogInstanceWarning(viewNode, warningMessage);
			}

			// Appending a new name attribute replaces any existing one with an empty value. This
			// gives the branches below a name attribute to set through the indexer.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// For the main level, both nodes get "<default>". The web panel that the old settings
			// named as the view is queued in obsoleteObjects.
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(oldSettingsFile.GetViewName(levelName))));
				}
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				// Other levels get "H" followed by the old generated name, so a view named
				// "ViewLine" becomes "HViewLine".
				if (viewNode != null)
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
			}

			// The selection is converted before the view. Each call receives the original instance
			// name.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordLevel, instanceName);
		}
		#endregion

		#endregion

		#region ConvertSelectionNode

		#region Public Methods
		/// <summary>
		/// Convert the selection node to a work with node
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Records the instance name the node came from, in the ConvertedFrom90InstanceName
			// attribute.
			XmlAttribute instanceNameAttribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAttribute.Value = instanceName;
			selectionNode.Attributes.Append(instanceNameAttribute);

			// The comparison ignores case, so "False" also becomes "<default>". The attributes
			// isMain, description and caption must all exist on the node.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";

			// A default description is replaced by the level's description, which the
			// empty-caption branch below may then reuse.
			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

			// When the caption starts with a quote, every single and double quote in it is
			// removed, not only those at the ends. For example, 'Customers' becomes Customers.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// Renaming happens last, after all attribute edits on the node.
			RenameNode(selectionNode, "workWith");
		}
		#endregion

		#endregion

		#region ConvertEntityManagerNode

		#region Public Methods
		/// <summary>
		/// Convert the view node to an entity manager node
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute instanceNameAttribute = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			instanceNameAttribute.Value = instanceName;
			entityManagerNode.Attributes.Append(instanceNameAttribute);

			// The caption is converted as an expression first. The model is then checked for an
			// attribute with that exact name.
			ConvertExpressionAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// A caption that names an attribute moves to captionAtt and becomes an object
				// reference. Any other caption moves to captionValue. In both cases caption is
				// left empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValueAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValueAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				// Parameters are compared against the cached _mainTransactionObject, not a fresh
				// lookup.
				Transaction transactionObject = (Transaction)_mainTransactionObject;
				bool convertParameters = true;
				bool copyParametersToTabs = false;
				bool useParametersToCreateComponents = false;

				// A subordinated level, or parameters matching one, keeps its parameters
				// unconverted. Those parameters are copied into tabs that have none, and the node
				// is marked useParametersToCreateComponents.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transactionObject))
				{
					convertParameters = false;
					copyParametersToTabs = true;
					useParametersToCreateComponents = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transactionObject.Structure.Root))
				{
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transactionObject.Structure.Root))
					{
						string errorMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, errorMessage);
						// The error is written both on the node and to the general log, with the
						// entity manager's name appended.
						LogWarning(errorMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				// This point is reached with convertParameters still true only when the parameters
				// match the root level exactly.
				if (convertParameters)
					ConvertParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

				if (useParametersToCreateComponents)
				{
					XmlAttribute useParametersAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAttribute);
				}

				// Once any tabular tab reports a conversion, tabularConverted stays true and is
				// passed to later tabular calls. The non-short-circuit | makes sure
				// ConvertTabularNode still runs for each tab.
				bool tabularConverted = false;
				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Parameters are copied only into tabs that have no parameter elements. A
					// parameters element is created if needed, and clones are appended so the
					// entity manager keeps its own nodes.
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

					// The tab type is compared in lowercase. Types not listed below are left
					// unchanged.
					string tabType = tabNode.Attributes["type"].Value.ToLower();
					if (tabType == "tabular")
					{
						tabularConverted = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, tabularConverted) | tabularConverted;
					}
					else if (tabType == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "defaultgrid")
					{
						// A defaultgrid tab first gets its default-grid conversion and then goes
						// through the same grid conversion as a grid tab.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabType == "userdefined" || tabType == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// The tabs node is renamed only after the loop, because the loop finds tabs through
			// the "tabs/tab" path. The general node is then generated before the entity manager
			// itself is renamed.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}
		#endregion

		#endregion
	}
}
