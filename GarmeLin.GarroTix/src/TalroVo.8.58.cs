/*
 * Converts the XML of one level of a pattern instance into a newer form, editing the XmlDocument
 * in place. ConvertLevelNode is the entry point for a level element. It checks the level against
 * the main transaction to see whether it is subordinated, names the level's view and selection
 * children, and passes them to ConvertSelectionNode and ConvertEntityManagerNode. Those methods
 * record the source instance name, rewrite captions and other attributes, and hand off to
 * inherited helpers such as MoveAttributes. All shared state comes from the base class: the model,
 * the main transaction name and object, the old settings file and the obsoleteObjects list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Outputs;
using System;
using Artech.Genexus.Common.Parts;
using System.Windows.Forms;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up the transaction through the inherited mainTransactionName, not through a
		/// parameter. Returns true at the first root level that has a matching name and a
		/// ParentTransaction different from the main transaction name. Returns false when no level
		/// matches, including when there are no levels.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transaction = GetTransactionObject(mainTransactionName);
			IEnumerator<Jalnora.Genexus.Common.Parts.TransactionLevel> it = transaction.TransactionRoot().Levels.GetEnumerator();

			while (it.MoveNext())
			{
				Jalnora.Genexus.Common.Parts.TransactionLevel t = it.Current;

				// Se la transaction 90 contiene un livello che ha lo stesso nome del livello corrente && se ha un parent transaction
				if (levelName == t.Name && mainTransactionName != t.ParentTransaction)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Tries the name as given, then with a "T" prefix, so "Invoice" falls back to "TInvoice".
		/// Returns null if neither exists. The parameter hides the inherited field of the same
		/// name.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction;

			transaction = (Transaction)currentModel.GetObjectByTypeAndName(ObjClass.Transaction, new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = (Transaction)currentModel.GetObjectByTypeAndName(ObjClass.Transaction, new QualifiedName("T" + mainTransactionName));

			return transaction;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement view = null;
			string levelName;
			bool isSubordLevel = false;

			// Either child may be absent, and each later step on selection or view checks for null
			// first.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");

			view = (XmlElement)levelNode.SelectSingleNode("view");

			// The level element must carry a name attribute, because .Value is read on it without
			// a check.
			levelName = levelNode.Attributes["name"].Value;

			string message;
			// A subordinated level only gets warnings here. Its flag is passed on so
			// ConvertEntityManagerNode switches to copying parameters into tabs.
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordLevel = true;
				message = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, message);
				if (view != null)
					LogInstanceWarning(view, message);
			}

			// Adds an empty name attribute so the branches below can set its Value through the
			// indexer.
			if (view != null)
				view.Attributes.Append(view.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// The level named like the main transaction gets "<default>". Any other level gets "H"
			// plus the corrected name, so a corrected name "Order" becomes "HOrder".
			if (levelName == mainTransactionName)
			{
				if (view != null)
				{
					view.Attributes["name"].Value = "<default>";
					// Only the view branch queues the web panel named after the corrected level
					// name as obsolete.
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(NameNormalizer.GetCorrectedName(this.oldSettingsFile, levelName))));
				}
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				if (view != null)
					view.Attributes["name"].Value = "H" + NameNormalizer.GetCorrectedName(this.oldSettingsFile, levelName);
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "H" + NameNormalizer.GetCorrectedName(this.oldSettingsFile, levelName);
			}

			// Selection is converted before the view, and the subordinated flag affects only the
			// view.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (view != null)
				ConvertEntityManagerNode(instanceNode, levelNode, view, isSubordLevel, instanceName);
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Stores the source instance name under a new attribute. ConvertEntityManagerNode does
			// the same for views.
			XmlAttribute origInstanceNameAtt = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			origInstanceNameAtt.Value = instanceName;
			selectionNode.Attributes.Append(origInstanceNameAtt);

			// The comparison ignores case, so "False" also becomes "<default>". Any other value is
			// kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";

			// Runs before the caption step, which may copy this description into an empty caption.
			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

			// A caption that starts with a quote loses every single and double quote, not just the
			// outer pair, so 'Bob's list' becomes Bobs list.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			this.MoveAttributes(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			bool convertParameters = true;
			bool copyParametersToTabs = false;
			bool addUseParamsToCreateViewAtt = false;

			XmlAttribute origInstanceNameAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			origInstanceNameAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(origInstanceNameAtt);

			ConvertTextValue(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// If the caption text names an attribute in the model, it moves to captionAtt and is
			// converted as an object reference. Otherwise the text is kept in captionValue. Both
			// branches clear caption.
			if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute originalCaption = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				originalCaption.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(originalCaption);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			Transaction mainTr = (Transaction)_mainTransactionObject;

			// Subordinated views, by level or by matching parameters, keep their parameters
			// unconverted, copy them into tabs and get useParametersToCreateComponents. Views
			// whose parameters differ from the root level also skip conversion, and an error and a
			// warning are logged when EntityManagerParametersContainsLevelPK is false. All other
			// views have their parameters list converted.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, mainTr))
			{
				convertParameters = false;
				copyParametersToTabs = true;
				addUseParamsToCreateViewAtt = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, mainTr.TransactionRoot()))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, mainTr.TransactionRoot()))
				{
					string message = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, message);
					LogWarning(message + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
				}
				convertParameters = false;
			}

			if (convertParameters)
				VarListConvert(entityManagerNode.SelectSingleNode("parameters") as XmlElement);

			if (addUseParamsToCreateViewAtt)
			{
				XmlAttribute useParamsToCreateViewAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParamsToCreateViewAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParamsToCreateViewAtt);
			}

			bool prompt = false;

			IEnumerator tabsit = entityManagerNode.SelectNodes("tabs/tab").GetEnumerator();

			while (tabsit.MoveNext())
			{
				XmlNode tabElement = (XmlNode)tabsit.Current;

				// Only tabs with no parameter children receive copies, so a tab that declares its
				// own parameters keeps them. A missing parameters element is created first. Clones
				// are deep, so each tab owns separate nodes.
				if (copyParametersToTabs && tabElement.SelectNodes("parameters/parameter").Count == 0)
				{
					var tabParametersNode = (XmlNode)tabElement.SelectSingleNode("parameters");
					if (tabParametersNode == null)
					{
						tabParametersNode = (XmlNode)entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabElement.AppendChild(tabParametersNode);
					}

					IEnumerator it = entityManagerNode.SelectNodes("parameters/parameter").GetEnumerator();
					while (it.MoveNext())
						((XmlNode)tabParametersNode).AppendChild(((XmlNode)it.Current).CloneNode(true));
				}

				// Tab types are matched case-insensitively through ToLower.
				string tType = tabElement.Attributes["type"].Value.ToLower();
				if (tType.Equals("tabular"))
				{
					// The non-short-circuit | still calls ConvertTabularNode for each tabular tab,
					// passing the prompt value gathered so far.
					prompt = ConvertTabularNode(levelElement, (XmlElement)tabElement, false, prompt) | prompt;
					continue;
				}
				if (tType.Equals("grid")) { ConvertGridTab(levelElement, (XmlElement)tabElement, entityManagerNode); continue; }
				// A defaultgrid tab goes through its own converter and then the grid converter.
				// Tab types other than the five listed are left as they are.
				if (tType.Equals("defaultgrid")) { ConvertDefaultGridTab(levelElement, (XmlElement)tabElement); ConvertGridTab(levelElement, (XmlElement)tabElement, entityManagerNode); continue; }
				if (tType.Equals("userdefined") || tType.Equals("referencedtab")) { ConvertUserDefinedTab(levelElement, (XmlElement)tabElement); continue; }
			}

			XmlNode tabsNode = entityManagerNode.SelectSingleNode("tabs");
			// Runs only after every tab has been converted.
			this.MoveAttributes((XmlElement)tabsNode, "components");

			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);

			// The entity manager node itself is moved last, after the general node step.
			MoveAttributes(entityManagerNode, "entityManager");
		}
	}
}
