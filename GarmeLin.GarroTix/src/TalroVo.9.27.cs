/*
 * Converts one level of a pattern instance XML being imported, rewriting its "selection" and
 * "view" child elements in place. ConvertLevelNode names each child either "<default>" (main
 * transaction level) or with an "H" prefix on a name from oldSettingsFile, then passes them to
 * ConvertSelectionNode and ConvertEntityManagerNode. Those methods stamp the source instance name,
 * normalise captions and other attributes, and route each tab to a converter chosen by its type.
 * Transactions are looked up by name first and then by the name prefixed with "T". The methods
 * share state through currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects and
 * _mainTransactionObject.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Factories;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Messages;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CSharpParser;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Processes;
using Artech.Genexus.Common.Objects.Refactoring.StructureTransformers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Transactions;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices;
using Artech.Packages.Patterns.UI.Utils;
using LanviRa.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransactionObject = null;

			// Two-step lookup: for a main transaction name "Customer", "Customer" is tried first
			// and "TCustomer" only if that yields null.
			mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(this.mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + this.mainTransactionName));

			// Only the root's direct child levels are scanned. A match needs a level not named
			// like the main transaction whose associated table name equals levelName, so levelName
			// is compared against table names, not level names.
			foreach (TransactionLevel level in mainTransactionObject.Structure.Root.Levels)
			{
				if (this.mainTransactionName != level.Name && level.AssociatedTable.Name == levelName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same two-step lookup as in LevelNodeIsSuborLevel, but for the given name; when the plain
		/// name finds nothing, the result of the "T"-prefixed lookup is returned as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(String mainTransactionName)
		{
			Transaction transactionObject;

			transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transactionObject == null)
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));

			return transactionObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			var selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			var entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");
			// The level element must carry a "name" attribute; it drives the subordinate check,
			// the main-level comparison and the generated node names.
			string levelName = levelNode.Attributes["name"].Value;
			bool hideTabular = false;

			if (LevelNodeIsSuborLevel(levelName))
			{
				// hideTabular reaches ConvertEntityManagerNode as isSubordLevel, which keeps the
				// view's parameters and opens its components with them.
				hideTabular = true;
				string msg = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, msg);
				if (entityManagerNode != null)
					LogInstanceWarning(entityManagerNode, msg);
			}

			// A "name" attribute is appended first so the assignments below can index
			// Attributes["name"] on both nodes.
			if (entityManagerNode != null)
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			if (this.mainTransactionName == levelName)
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "<default>";
					// The main level's old view web panel, named by GetViewName, is queued in
					// obsoleteObjects as a WebPanel key.
					this.obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
				}
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				//this node is the EntityManager node of the subordinate level
				if (entityManagerNode != null)
				{
					// For example, if GetViewName returns "ViewLine", the node is named
					// "HViewLine".
					entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
				}

				//this node is the selection node of the subordinate level
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
				}
			}

			// The selection node is converted before the view node.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);

			if (entityManagerNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, hideTabular, instanceName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute xmlattr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlattr.Value = instanceName;
			selectionNode.Attributes.Append(xmlattr);

			// Lower-casing makes "False" and "FALSE" match too; any other value of isMain is kept.
			// The attribute must exist.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// A "<default>" description inherits the level element's description, which the
			// empty-caption fallback below may then copy.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			string captionatt = selectionNode.Attributes["caption"].Value;
			// Quotes are stripped, so a caption 'Orders' becomes Orders. The empty-caption
			// fallback is only in the else branch, so a caption consisting only of quotes ends up
			// empty rather than taking the description.
			if (captionatt.Contains("'") || captionatt.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			ConvertWorkWithDevicesUsage(selectionNode, "workWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool removeParameters = true;
			bool OpenWithParams = false;
			bool hideCaption = false;

			XmlAttribute xmlattr = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			xmlattr.Value = instanceName;
			entityManagerNode.Attributes.Append(xmlattr);

			RemoveQuotesFromAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// If the caption text names a model attribute, it moves to "captionAtt" and is
			// converted as an attribute reference; otherwise the literal moves to "captionValue".
			// In both branches "caption" is cleared.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionatt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionatt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionatt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				this.PatternConvertPropertyAttReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionviewatt = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionviewatt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionviewatt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			BackToSelectionToBackToWorkWith(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction _mainTransactionObject = (Transaction)this._mainTransactionObject;

			// Subordinate levels, or parameters matching a subordinated level, keep their
			// parameters and open components with them. Parameters that differ from the root level
			// are kept, and any parameter outside the root primary key logs an error. Parameters
			// matching the root level are removed.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, _mainTransactionObject))
			{
				removeParameters = false;
				OpenWithParams = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, _mainTransactionObject.Structure.Root))
			{
				removeParameters = false;
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, _mainTransactionObject.Structure.Root))
				{
					String msgerror = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, msgerror);
					LogWarning(msgerror + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
			}

			if (removeParameters)
			{
				RemoveParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
			}

			if (OpenWithParams)
			{
				XmlAttribute UseParameters = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				UseParameters.Value = "True";
				entityManagerNode.Attributes.Append(UseParameters);
			}

			XmlNodeList tabElements = entityManagerNode.SelectNodes("tabs/tab");
			foreach (XmlNode tabElement in tabElements)
			{
				// When components open with parameters, each tab with no parameter children
				// receives clones of the view's parameters, and a missing "parameters" element is
				// created first.
				if (OpenWithParams && tabElement.SelectNodes("parameters/parameter").Count == 0)
				{
					var parameters = tabElement.SelectSingleNode("parameters");
					if (parameters == null)
					{
						parameters = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabElement.AppendChild(parameters);
					}
					foreach (XmlNode nodeparam in entityManagerNode.SelectNodes("parameters/parameter"))
					{
						parameters.AppendChild(nodeparam.Clone());
					}
				}
				// Every tab needs a "type" attribute, compared lower-cased; types not listed here
				// are left untouched. Once any tabular conversion returns true, hideCaption stays
				// true for later tabs.
				if (tabElement.Attributes["type"].Value.ToLower() == "tabular")
				{
					hideCaption = ConvertTabularNode(levelElement, (XmlElement)tabElement, false, hideCaption) || hideCaption;
				}
				else if (tabElement.Attributes["type"].Value.ToLower() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabElement, entityManagerNode);
				}
				else if (tabElement.Attributes["type"].Value.ToLower() == "defaultgrid")
				{
					// Default grid tabs get their default-grid conversion and then the same
					// conversion as ordinary grid tabs.
					ConvertDefaultGridTab(levelElement, (XmlElement)tabElement);
					ConvertGridTab(levelElement, (XmlElement)tabElement, entityManagerNode);
				}
				else if (tabElement.Attributes["type"].Value.ToLower() == "userdefined" || tabElement.Attributes["type"].Value.ToLower() == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabElement);
				}
			}
			XmlElement tabs = (XmlElement)entityManagerNode.SelectSingleNode("tabs");
			// The tabs container is converted only after every tab, and the general node is
			// generated before the entity manager's own usage is converted last.
			ConvertWorkWithDevicesUsage(tabs, "components");

			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			ConvertWorkWithDevicesUsage(entityManagerNode, "entityManager");
		}
	}
}
