/*
 * Converts the XML of a pattern instance's level into a new layout. For each level node it finds
 * the selection and view children, warns when the level is subordinated, names both nodes, and
 * passes them to the selection and entity-manager converters. The entity-manager step moves the
 * caption into a separate attribute, then uses the main transaction's keys to decide whether its
 * parameters are reformatted or copied into tabs. It then converts each tab according to its type.
 * All steps rely on shared fields: currentModel, mainTransactionName, _mainTransactionObject,
 * oldSettingsFile and obsoleteObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Attributes;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Exportation;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Services;
using GarmeLin.K2B.Common.Configuration;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Scans the root level's sublevels of the main transaction and returns true only when a
		/// sublevel's ObjectId equals mainTransactionName and its Name equals levelName exactly
		/// (case-sensitive); an empty Levels collection or no match gives false.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Jalnora.Genexus.Common.Objects.Transaction t = null;
			t = this.currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Transaction>(new Jalnora.Architecture.Common.Objects.QualifiedName(this.mainTransactionName)) as Jalnora.Genexus.Common.Objects.Transaction;
			if (t == null)
			{
				// Fallback lookup with a "T" prefix, so a mainTransactionName of "Customer" is
				// retried as "TCustomer".
				t = this.currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Transaction>(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + this.mainTransactionName)) as Jalnora.Genexus.Common.Objects.Transaction;
			}

			// The explicit enumerator with Dispose in finally behaves like a foreach, so the early
			// return inside the loop still disposes it.
			IEnumerator<Jalnora.Genexus.Common.Parts.TransactionLevel> enumerator = t.Structure.Root.Levels.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Jalnora.Genexus.Common.Parts.TransactionLevel level = enumerator.Current;
					if (this.mainTransactionName.Equals(level.ObjectId))
					{
						if (string.Equals(level.Name, levelName)) return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Same two-step lookup as in LevelNodeIsSuborLevel but for the given name; returns null
		/// when neither the plain nor the "T"-prefixed name resolves to a Transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetTransactionObject(string mainTransactionName)
		{
			Jalnora.Genexus.Common.Objects.Transaction t = null;
			t = this.currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Transaction>(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName)) as Jalnora.Genexus.Common.Objects.Transaction;
			if (t == null)
			{
				t = this.currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Transaction>(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName)) as Jalnora.Genexus.Common.Objects.Transaction;
			}
			return t;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement view = null, selection = null;
			string levelName = null;
			bool manageCommand = false;
			string warning = null;
			selection = (XmlElement)levelNode.SelectSingleNode("selection");
			view = (XmlElement)levelNode.SelectSingleNode("view");
			// The level name drives every later choice: the subordinated check, the
			// default-versus-"H" naming, and the obsolete web panel name.
			levelName = levelNode.Attributes["name"].Value;

			if (LevelNodeIsSuborLevel(levelName))
			{
				// manageCommand is later passed as isSubordLevel, which makes the entity manager
				// keep its parameters and copy them into empty tabs.
				manageCommand = true;
				warning = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selection != null)
				{
					LogInstanceWarning(selection, warning);
				}
				if (view != null)
				{
					LogInstanceWarning(view, warning);
				}
			}

			if (view != null)
			{
				// The name attribute is created here so the indexer assignments below find it; its
				// value is set in the branch that follows, before either converter reads the node.
				view.Attributes.Append(view.OwnerDocument.CreateAttribute("name"));
			}
			if (selection != null)
			{
				selection.Attributes.Append(selection.OwnerDocument.CreateAttribute("name"));
			}

			if (string.Equals(this.mainTransactionName, levelName))
			{
				if (view != null)
				{
					view.Attributes["name"].Value = "<default>";
				}
				// Only the main level registers a web panel named oldSettingsFile + levelName as
				// obsolete, while its view and selection fall back to "<default>".
				obsoleteObjects.Add(new KBObjectNameKey(this.currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile + levelName)));
				if (selection != null)
				{
					selection.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (view != null)
				{
					// Non-main levels get an explicit name; with oldSettingsFile "WW" and
					// levelName "Order" both nodes become "HWWOrder".
					view.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
				}
				if (selection != null)
				{
					selection.Attributes["name"].Value = "H" + oldSettingsFile + levelName;
				}
			}

			if (selection != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selection, instanceName);
			}

			if (view != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, view, manageCommand, instanceName);
			}
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			selectionNode.SetAttribute("ConvertedFrom90InstanceName", instanceName);
			// Lowercasing makes "False" and "false" both become "<default>"; concatenating with ""
			// turns a null Value into an empty string before comparing.
			if (string.Equals((selectionNode.Attributes["isMain"].Value + "").ToLower(), "false"))
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (string.Equals((selectionNode.Attributes["description"].Value + ""), "<default>"))
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value + "";
			}

			// A caption beginning with a quote has every single and double quote stripped, so
			// "'Customers'" becomes "Customers"; an empty caption takes the description, which may
			// already have been replaced by the level's description above.
			if ((selectionNode.Attributes["caption"].Value + "").StartsWith("'") || (selectionNode.Attributes["caption"].Value + "").StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = (selectionNode.Attributes["caption"].Value + "").Replace("'", "");
				selectionNode.Attributes["caption"].Value = (selectionNode.Attributes["caption"].Value + "").Replace("\"", "");
			}
			else if ((selectionNode.Attributes["caption"].Value + "") == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value + "";
			}
			HandleAttribute(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			Genexus.Common.Objects.Transaction transaction = null;
			bool formatParameters;
			bool copyParametersToTabs;
			bool useParameters;
			bool captionTypeSetAsAttribute;
			XmlAttribute captionValueA = null;
			string errorMsg;
			XmlAttribute captionAttA = null;
			XmlAttribute useParameterToCreateComponents;

			entityManagerNode.SetAttribute("ConvertedFrom90InstanceName", instanceName);
			HandleExpressionAttribute(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// When the caption text names an existing model attribute, it moves to captionAtt
				// and is registered through UpdateParametersAttResult; otherwise it moves to
				// captionValue. In both cases caption is cleared to empty.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					captionAttA = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttA.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttA);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					UpdateParametersAttResult(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					captionValueA = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionValueA.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionValueA);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				this.RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				transaction = (Genexus.Common.Objects.Transaction)this._mainTransactionObject;
				// By default parameters are reformatted to the primary key. A subordinated level,
				// or parameters matching a subordinated level, instead keeps the parameters,
				// copies them into tabs and flags useParametersToCreateComponents.
				formatParameters = true;
				copyParametersToTabs = false;
				useParameters = false;

				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transaction))
				{
					formatParameters = false;
					copyParametersToTabs = true;
					useParameters = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transaction.Structure.Root))
				{
					// Parameters that differ from the root level are left unformatted; an error is
					// logged only when one of them is also outside the root level's primary key.
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transaction.Structure.Root))
					{
						errorMsg = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, errorMsg);
						LogWarning(errorMsg + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					formatParameters = false;
				}

				if (formatParameters)
				{
					FormatEntityManagerParametersNodeToPK((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (useParameters)
				{
					useParameterToCreateComponents = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParameterToCreateComponents.Value = "True";
					entityManagerNode.Attributes.Append(useParameterToCreateComponents);
				}

				captionTypeSetAsAttribute = false;
				// captionTypeSetAsAttribute is OR-ed across tabular tabs, so once one tab reports
				// true it stays true and is passed into every later tabular conversion.
				foreach (XmlElement tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Adds parameters to components where parameters are empty:
					if (copyParametersToTabs && (tabNode.SelectNodes("parameters/parameter").Count == 0))
					{
						// Tabs with no parameter elements receive clones of the entity manager's
						// parameters, and a parameters element is created first if missing.
						// Cloning is needed because AppendChild of the original node would move it
						// out of the entity manager.
						XmlNode parametersNode = (XmlNode)tabNode.SelectSingleNode("parameters");
						if (parametersNode == null)
						{
							parametersNode = entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Element, "parameters", "");
							tabNode.AppendChild(parametersNode);
						}
						foreach (XmlNode node in (XmlNodeList)entityManagerNode.SelectNodes("parameters/parameter"))
						{
							parametersNode.AppendChild(node.Clone());
						}
					}
					// Handling components conversion depending on type:
					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						captionTypeSetAsAttribute = ConvertTabularNode(levelElement, tabNode, false, captionTypeSetAsAttribute) | captionTypeSetAsAttribute;
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// defaultgrid tabs first get the default-grid conversion and then the same
						// grid conversion used for grid tabs.
						ConvertDefaultGridTab(levelElement, tabNode);
						ConvertGridTab(levelElement, tabNode, entityManagerNode);
					}
					else if ((tabNode.Attributes["type"].Value.ToLower() == "userdefined") || (tabNode.Attributes["type"].Value.ToLower() == "referencedtab"))
					{
						ConvertUserDefinedTab(levelElement, tabNode);
					}
				}
			}

			// These finishing steps run after all tabs are converted: the tabs element, then
			// generation of a general node when needed, and finally the entity manager node
			// itself.
			HandleAttribute((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			HandleAttribute(entityManagerNode, "entityManager");
		}
	}
}
