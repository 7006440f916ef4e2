/*
 * Converts pattern-instance XML for transaction, level and selection nodes during an import, using
 * helpers inherited from PatternImportHelper. UpdateTransactionNodeProperties turns the instance's
 * properties into attributes on the transaction node. ConvertLevelNode sorts each level into one
 * of three cases: the main transaction level, a subordinated level, or any other level. It hands
 * selection or view nodes to ConvertSelectionNode. Transaction lookups read the shared
 * currentModel and mainTransactionName, and put "T" in front of the name when it is non-empty.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// "Do not update" becomes False; any other value becomes True.
			if (GetProperty(instanceNode, "updateTransaction").ToString() == "Do not update")
				AppendAttributeWithValue(transactionNode, "updateTransaction", "False");
			else
			{
				AppendAttributeWithValue(transactionNode, "updateTransaction", "True");
				if (GetProperty(instanceNode, "updateTransaction").ToString() == "Apply K2BWW Style")
				{
					// The attribute that was just appended as True is overwritten, so the K2BWW
					// style value ends up as "Apply ES Style" rather than True.
					transactionNode.SelectSingleNode("@updateTransaction").Value = "Apply ES Style";
					LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
				}
			}
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", GetProperty(instanceNode, "generateSlotsForFK").ToString());
			// AfterNavigationValue computes each of the after-insert, after-update and
			// after-delete values from the instance node.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			UpdateParameters(transactionNode, "parameters");
			ConvertNode(transactionNode, "name", "transaction", ObjClass.Transaction);
		}

		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction transactionObject;
			// The lookup name is "T" followed by the main transaction name; when that name is
			// empty, the empty name itself is used.
			if (!string.IsNullOrEmpty(mainTransactionName))
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			else
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

			if (transactionObject != null)
			{
				foreach (TransactionLevel transactionLevel in ((TransactionStructure)transactionObject.Structure).Levels)
				{
					if (transactionLevel.Name == levelName)
					{
						// A level counts as subordinated only when a level with this name exists
						// and its base transaction differs from the main transaction name. An
						// unknown name or a missing transaction gives false.
						if (mainTransactionName != transactionLevel.BaseTransaction)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The parameter hides the field of the same name, so the caller's value drives the lookup.
		/// The result is the looked-up object, or null when none is found.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transactionObject;
			if (!string.IsNullOrEmpty(mainTransactionName))
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			else
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

			if (transactionObject != null)
			{
				return transactionObject;
			}
			return null;
		}

		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			XmlElement entityManager;
			string warningMessage = "";
			string levelName = (string)GetProperty(levelNode, "name");
			bool levelIsSubordinated = false;

			// Main level: its selection is converted and its view is dropped. Subordinated level:
			// it goes to entity-manager conversion. Any other level: its view is converted in
			// place of its selection.
			if (!string.IsNullOrEmpty(mainTransactionName) && levelName == mainTransactionName)
			{
				if (selectionNode != null)
					ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warningMessage);
					viewNode.ParentNode.RemoveChild(viewNode);
				}
			}
			else if(LevelNodeIsSuborLevel(levelName))
			{
				levelIsSubordinated = true;
				warningMessage = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				// The EntityManager element is created from the level's document but is not
				// appended here. It carries the warning and is passed to ConvertEntityManagerNode
				// with the subordinated flag set.
				entityManager = levelNode.OwnerDocument.CreateElement("EntityManager");
				LogInstanceWarning(entityManager, warningMessage);
				// The web panel named by oldSettingsFile followed by the level name is recorded as
				// obsolete.
				obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile + levelName)));
				ConvertEntityManagerNode(instanceNode, levelNode, entityManager, levelIsSubordinated, instanceName);
			}

			else
			{
				warningMessage = "";
				// The selection is removed first, so the view, once converted by
				// ConvertSelectionNode, takes its place before the view itself is removed.
				if (selectionNode != null)
					selectionNode.ParentNode.RemoveChild(selectionNode);

				if (viewNode != null)
				{
					ConvertSelectionNode(instanceNode, levelNode, viewNode, instanceName);
					LogInstanceWarning(viewNode, warningMessage);
					viewNode.ParentNode.RemoveChild(viewNode);
				}
			}
		} 

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			// Despite its name, caption holds the ConvertedFrom90InstanceName attribute, and
			// whether that attribute exists picks the branch near the end.
			XmlAttribute caption = (XmlAttribute)selectionNode.SelectSingleNode("@ConvertedFrom90InstanceName");

			if (GetProperty(selectionNode, "isMain").ToString() == "false")
			{
				SetProperty(selectionNode, "isMain", "<default>");
			}

			if (GetProperty(selectionNode, "caption").ToString() == string.Empty)
			{
				SetProperty(selectionNode, "caption", "<default>");
			}
			if (GetProperty(selectionNode, "caption").ToString().EndsWith("'"))
			{
				// Trim strips every matching quote from both ends, so 'Customers' becomes
				// Customers. The check above only looks at the last character.
				SetProperty(selectionNode, "caption", ((string)GetProperty(selectionNode, "caption")).Trim('\''));
			}

			if (GetProperty(selectionNode, "caption").ToString().EndsWith("\""))
			{
				SetProperty(selectionNode, "caption", ((string)GetProperty(selectionNode, "caption")).Trim('\"'));
			}

			if (GetProperty(selectionNode, "description").ToString() != "<default>")
			{
				// Any description other than "<default>" is replaced with the level element's
				// description.
				SetProperty(selectionNode, "description", GetProperty(levelElement, "description"));
			}

			if (caption == null)
			{
				caption = (XmlAttribute)GetProperty(selectionNode, "ConvertedFrom90InstanceName");
				XmlNodeReader xmlReader = new XmlNodeReader(selectionNode);
				bool nodeName = xmlReader.MoveToAttribute("nodeName");
				// nodeName is set to the instance name only when the reader reports no nodeName
				// attribute.
				if (nodeName == false)
					selectionNode.SetAttribute("nodeName", instanceName);
			}
			else
			{
				((XmlElement)selectionNode).RemoveAttributeNode(caption);
				// An existing marker is removed and then appended again, carrying the current
				// instance name.
				AppendAttributeWithValue(selectionNode, "ConvertedFrom90InstanceName", instanceName);
			}

			// The workWith child is removed only after all the property rewrites are done.
			RemoveNode(selectionNode, "workWith");
		}

	}
}
