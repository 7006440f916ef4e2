/*
 * Converts one level element of a pattern instance's XML into a newer layout. The level's
 * selection child becomes a workWith element and its view child becomes an entityManager element,
 * and each gets a name and a ConvertedFrom90InstanceName attribute. ConvertLevelNode is the entry
 * point: it checks whether the level sits directly under the transaction root, picks the new
 * names, then hands each child to ConvertSelectionNode or ConvertEntityManagerNode. All of these
 * read members the class does not declare, such as currentModel, mainTransactionName,
 * _mainTransactionObject, oldSettingsFile and obsoleteObjects, so those must be set before any
 * conversion runs.
 */
using System;
using System.Xml;
using System.Linq;


using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Common.Util;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Properties;
using Artech.WorkWithDevices.Common.WorkWithDevicesService;
using Artech.WorkWithDevices.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// True when the level with the given name is a direct child level of the main
		/// transaction's root. The object is looked up by its name, then by the name with a "T" prefix.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction tran;
			tran = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (tran == null)
				tran = (Transaction)currentModel.GetObject(new QualifiedName($"T{mainTransactionName}"));

			// Only the root's own Levels are enumerated, so a deeper level with the same name is
			// never matched. The parent-name check then confirms that the match hangs from the
			// root.
			foreach (TransactionLevel levelPart in tran.Structure.Root.Levels)
			{
				if (!levelName.Equals(levelPart.Name))
					continue;

				if (levelPart.ParentLevel.Name == tran.Structure.Root.Name)
					return true;
			}

			return false;
		}

		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction tran;
			// The parameter shadows the member of the same name, so the lookup uses the argument.
			// For "Invoice" it tries "Invoice" and then "TInvoice".
			tran = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (tran == null)
				tran = (Transaction)currentModel.GetObject(new QualifiedName($"T{mainTransactionName}"));

			return tran;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = null;
			XmlElement viewNode = null;
			string levelName;
			bool subordinatedLevel = false;
			string log;

			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = (string)levelNode.Attributes["name"].Value;

			// A subordinated level still gets converted; it only gets warnings on both children,
			// and the flag later changes how entity manager parameters are handled.
			if (LevelNodeIsSuborLevel(levelName))
			{
				subordinatedLevel = true;
				log = $"Subordinated level found:{levelName}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, log);
				if (viewNode != null)
					LogInstanceWarning(viewNode, log);
			}

			// Each name attribute is created empty and filled in by one of the two branches below,
			// before the children are converted.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));

			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// The main transaction's level gets "<default>" names, and its old view web panel is
			// queued in obsoleteObjects. Other levels get "H" prefixed to their old object names,
			// so a view named "InvoiceLineView" becomes "HInvoiceLineView".
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewObjectName(levelName))));
				}

				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				if (viewNode != null)
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewObjectName(levelName);

				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionObjectName(levelName);
			}

			// Each conversion runs after naming, so the name attribute it sees is the new one; the
			// entity manager error log prints that name.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}

			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, subordinatedLevel, instanceName);
			}
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute saveInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			saveInstanceName.Value = instanceName;
			selectionNode.Attributes.Append(saveInstanceName);

			// A value of "false" in any letter case becomes "<default>"; any other value is kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";
			// A "<default>" description takes the level's own description, which the empty-caption
			// fallback below may then copy.
			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value =
					(string)levelElement.Attributes["description"].Value;

			// Both kinds of quotes are stripped, so a caption such as Customer's "list" becomes
			// Customers list. Because of the else-if, a caption made only of quotes ends up empty
			// and does not take the description.
			if (selectionNode.Attributes["caption"].Value.Contains(@"'") || selectionNode.Attributes["caption"].Value.Contains(@""""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace(@"'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace(@"""", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// The rename comes last, after every attribute edit on the element.
			RenameElement(selectionNode, "workWith");
		}

		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			XmlAttribute originalInstanceName;
			Transaction transObject;
			bool convertParameters;
			bool copyParametersToTabs;
			bool useParametersToCreateComponents;
			bool generalNodeProcessed;

			originalInstanceName = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			originalInstanceName.Value = instanceName;
			entityManagerNode.Attributes.Append(originalInstanceName);

			ConvertExpression(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			// A caption that names a model object moves into captionAtt and is converted as an
			// attribute reference. Any other caption moves into captionValue. Either way, caption
			// itself is left empty.
			if (GetModelObject(entityManagerNode.Attributes["caption"].Value) != null)
			{
				XmlAttribute captionAtt = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
				captionAtt.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionAtt);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
				ConvertObjectReference(entityManagerNode, "captionAtt", ObjClass.Attribute);
			}
			else
			{
				XmlAttribute captionValue = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
				captionValue.Value = entityManagerNode.Attributes["caption"].Value;
				entityManagerNode.Attributes.Append(captionValue);
				entityManagerNode.Attributes["caption"].Value = string.Empty;
			}

			RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

			// Parameters are checked against the main transaction's root, not against the level
			// being converted.
			transObject = (Transaction)_mainTransactionObject;

			convertParameters = true;
			copyParametersToTabs = false;
			useParametersToCreateComponents = false;
			// There are three outcomes. For a subordinated level or matching parameters, the
			// parameters are left as they are, copied to tabs and flagged for component creation.
			// Parameters equal to the root level are converted. Otherwise nothing is converted,
			// and an error is logged when some parameter is outside the primary key.
			if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, transObject))
			{
				convertParameters = false;
				copyParametersToTabs = true;
				useParametersToCreateComponents = true;
			}
			else if (!EntityManagerParametersEqualToLevel(entityManagerNode, transObject.Structure.Root))
			{
				if (!EntityManagerParametersContainsLevelPK(entityManagerNode, transObject.Structure.Root))
				{
					string log = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
					LogInstanceError(entityManagerNode, log);
					LogWarning(log + $"EntityManager: {entityManagerNode.Attributes["name"].Value}");
				}
				convertParameters = false;
			}

			if (convertParameters)
				ConvertGridParameters((XmlElement)entityManagerNode.SelectSingleNode("parameters"));

			if (useParametersToCreateComponents)
			{
				XmlAttribute useParametersAtt = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
				useParametersAtt.Value = "True";
				entityManagerNode.Attributes.Append(useParametersAtt);
			}

			generalNodeProcessed = false;
			foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
			{
				// Only tabs with no parameter elements receive copies, so a tab's own parameters
				// win. Clones are appended, leaving the entity manager's list intact.
				if (copyParametersToTabs && tabNode.SelectNodes("parameters/parameter").Count == 0)
				{
					XmlNode parametersNodeInClient = tabNode.SelectSingleNode("parameters");
					if (parametersNodeInClient == null)
					{
						parametersNodeInClient = entityManagerNode.OwnerDocument.CreateElement("parameters");
						tabNode.AppendChild(parametersNodeInClient);
					}

					foreach (XmlNode paramNode in entityManagerNode.SelectNodes("parameters/parameter"))
						parametersNodeInClient.AppendChild(paramNode.Clone());
				}
				if ((string)tabNode.Attributes["type"].Value.ToLower() == "tabular")
				{
					// ConvertTabularNode is called before the OR, so it runs for every tabular
					// tab. The flag turns true once any tab reports the general node done and
					// stays true after that.
					generalNodeProcessed = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, generalNodeProcessed) || generalNodeProcessed;
				}
				else if ((string)tabNode.Attributes["type"].Value.ToLower() == "grid")
				{
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if ((string)tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
				{
					ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
					// A defaultgrid tab gets both conversions in this order. Tab types not listed
					// here are left unchanged.
					ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
				}
				else if ((string)tabNode.Attributes["type"].Value.ToLower() == "userdefined" || (string)tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
				{
					ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
				}
			}

			// The tabs element is renamed only after the loop, because the loop selects nodes
			// through the "tabs/tab" path.
			RenameElement((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			// A general node is added here only if no tabular tab already produced one; the entity
			// manager element is renamed last.
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			RenameElement(entityManagerNode, "entityManager");
		}
	}
}
