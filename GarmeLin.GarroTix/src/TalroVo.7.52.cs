/*
 * Converts one level of an imported pattern instance from its older XML layout into the newer one.
 * ConvertLevelNode is the entry point: it finds the level's "selection" and "view" children, names
 * them, and hands them to ConvertSelectionNode and ConvertEntityManagerNode, which become
 * "workWith" and "entityManager" elements. The main transaction is looked up by name, retrying
 * with a "T" prefix, and its levels decide whether a level counts as subordinated. The name
 * attribute, parameter handling and tab conversions rely on the fields mainTransactionName,
 * oldSettingsFile, currentModel and _mainTransactionObject being set beforehand.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using GarmeLin.K2B.Resources;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Processes;
using Artech.Architecture.Language;
using LanviRa.Utils;
using LanviRa.Resources;
     
namespace GarmeLin.GarroTix
{
	  internal partial class TalroVo : PatternImportHelper {
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool LevelNodeIsSuborLevel(string levelName) {
				  // Looks up the transaction under its plain name first and, if the model has
				  // none, under the same name with a "T" prefix.
				  Transaction mainTransaction = (Transaction) currentModel.GetObject(new QualifiedName(mainTransactionName));
				  if (mainTransaction == null) {
						mainTransaction = (Transaction) currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
				  }
				  // Walks the child levels of the first level's last level, skipping any level
				  // that shares the main transaction's name, and reports true on the first whose
				  // subordinated transaction is named levelName.
				  foreach (TransactionLevel level in ((TransactionLevel) mainTransaction.First_TransactionLevel.Last_Level).Levels) {
						if ((mainTransactionName != level.Name) && (level.SubordinatedTransaction.GetPropertyValue("Name").ToString() == levelName)) {
							  return true;
						}
				  }
				  return false;
			}
					 
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Transaction GetTransactionObject(string mainTransactionName) {
				  // Same two-step lookup as above; the result is null when neither name exists in
				  // the model.
				  Transaction mainTransaction = (Transaction) currentModel.GetObject(new QualifiedName(mainTransactionName));
				  if (mainTransaction == null) {
						mainTransaction = (Transaction) currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
				  }
				  return mainTransaction;
			}
					 
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName) {
				  XmlElement selectionNode = (XmlElement) levelNode.SelectSingleNode("selection");
				  XmlElement entityManagerNode = (XmlElement) levelNode.SelectSingleNode("view");
				  // The level's name attribute must exist, or this throws before any conversion
				  // happens.
				  string levelName = levelNode.Attributes["name"].Value;
				  bool isSubordLevel = false;
				  // A subordinated level is only flagged here with a warning on each node present;
				  // the flag is later passed to the entity manager conversion so it uses
				  // parameters.
				  if (this.LevelNodeIsSuborLevel(levelName)) {
						isSubordLevel = true;
						string msg =
							  "Subordinated level found:" + levelName +
							  ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
						if (selectionNode != null) {
							  LogInstanceWarning(selectionNode, msg);
						}
						if (entityManagerNode != null) {
							  LogInstanceWarning(entityManagerNode, msg);
						}
				  }
				  if (entityManagerNode != null) {
						// Both nodes get an empty name attribute so the branches below can set its
						// value by indexer.
						entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
				  }
				  if (selectionNode != null) {
						selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
				  }
				  // The main transaction's own level gets the "<default>" name, and its old web
				  // panel, named oldSettingsFile plus the level name, is recorded as obsolete;
				  // this is only done when a view node exists.
				  if (mainTransactionName == levelName) {
						if (entityManagerNode != null) {
							  entityManagerNode.Attributes["name"].Value = "<default>";
							  obsoleteObjects.Add(new Jalnora.Architecture.Common.Objects.KBObjectNameKey((KBModel) currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(oldSettingsFile + levelName)));
						}
						if (selectionNode != null) {
							  selectionNode.Attributes["name"].Value = "<default>";
						}
				  }
				  else {
						if (entityManagerNode != null) {
							  // Other levels get "H" followed by oldSettingsFile and the level
							  // name, e.g. oldSettingsFile "Inv" and level "Line" give "HInvLine".
							  entityManagerNode.Attributes["name"].Value = "H" + (oldSettingsFile + levelName);
						}
						if (selectionNode != null) {
							  selectionNode.Attributes["name"].Value = "H" + (oldSettingsFile + levelName);
						}
				  }
				  // Selection is converted before the entity manager, each only if present.
				  if (selectionNode != null) {
						this.ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
				  }
				  if (entityManagerNode != null) {
						this.ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, isSubordLevel, instanceName);
				  }
			}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{ 
			ConvertMasterPageProperty(selectionNode);
			// Records which old instance this node came from.
			XmlAttribute old90Att = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			old90Att.Value = instanceName;
			selectionNode.Attributes.Append(old90Att);
			// The isMain, description and caption attributes must exist on the node, or these
			// indexers throw.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				// A "<default>" description is replaced by the level element's description, which
				// the caption fallback below may then reuse.
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A caption ending in a quote loses every single and double quote anywhere in it, e.g.
			// 'Customers' becomes Customers.
			if (selectionNode.Attributes["caption"].Value.EndsWith("'") || selectionNode.Attributes["caption"].Value.EndsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				// An empty caption falls back to the description, already resolved above.
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			RenameNode(selectionNode, "workWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute old90Att = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			old90Att.Value = instanceName;
			entityManagerNode.Attributes.Append(old90Att);
			// The caption child node is turned into an attribute first, since the checks below
			// read it as one.
			ConvertChildNodeToAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);
			if (entityManagerNode != null)
			{
				// If the caption names an attribute in the model it moves to captionAtt and
				// becomes an object reference; otherwise it moves to captionValue as plain text.
				// Either way caption is left empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAtt);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					ConvertAttributeToObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValue.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValue);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}
				ConvertChildNodeToRenamedAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				var transaction = (Transaction)this._mainTransactionObject;
				bool parametersEqualToLevel = true;
				bool copyParametersToTabs = false;
				bool useParameters = false;
				// Subordinated levels, or parameters matching the subordinated level, skip
				// parameter conversion and instead copy the parameters onto tabs and mark the node
				// to create components from them.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
				{
					parametersEqualToLevel = false;
					copyParametersToTabs = true;
					useParameters = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, ((TransactionLevel)transaction.First_TransactionLevel.Last_Level)))
				{
					// Parameters that differ from the level and do not include its primary key are
					// logged both as an instance error and as a general warning, but conversion
					// continues.
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, ((TransactionLevel)transaction.First_TransactionLevel.Last_Level)))
					{
						string warning =
							"An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, warning);
						LogWarning(warning + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					parametersEqualToLevel = false;
				}

				// The parameters node is converted only when the parameters were found equal to
				// the level.
				if (parametersEqualToLevel)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (useParameters)
				{
					XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersAtt.Value = "True";
					entityManagerNode.Attributes.Append(useParametersAtt);
				}

				var hasAttribute = false;
				var tabs = entityManagerNode.SelectNodes("tabs/tab");
				foreach (XmlNode tab in tabs)
				{
					// Only tabs with no parameter elements receive copies; an existing empty
					// parameters element is reused, otherwise one is created.
					if (copyParametersToTabs && tab.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode paramsNode = tab.SelectSingleNode("parameters");
						if (paramsNode == null)
						{
							paramsNode = entityManagerNode.OwnerDocument.CreateElement("parameters");
							tab.AppendChild(paramsNode);
						}
						foreach (XmlNode param_entity_manager in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							// Clones are appended so the entity manager keeps its own parameter
							// nodes.
							paramsNode.AppendChild(param_entity_manager.Clone());
						}
					}
					// Tab types are compared in lower case; types not listed here are left as they
					// are.
					if (tab.Attributes["type"].Value.ToLower() == "tabular")
					{
						// hasAttribute carries across tabular tabs: it is passed in and OR-ed with
						// each result, so once true it stays true.
						hasAttribute |= ConvertTabularNode(levelElement, (XmlElement)tab, false, hasAttribute);
					}
					else if (tab.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tab, (XmlElement)entityManagerNode);
					}
					else if (tab.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// Default grid tabs get their default-grid conversion and then the same
						// conversion as ordinary grid tabs.
						ConvertDefaultGridTab(levelElement, (XmlElement)tab);
						ConvertGridTab(levelElement, (XmlElement)tab, (XmlElement)entityManagerNode);
					}
					else if (tab.Attributes["type"].Value.ToLower() == "userdefined" || tab.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tab);
					}
				}
			}
			// Renaming happens after the loop because the tabs were selected by the "tabs/tab"
			// path; the general node is then generated before the element itself is renamed.
			RenameNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameNode(entityManagerNode, "entityManager");
		}
	}
}
