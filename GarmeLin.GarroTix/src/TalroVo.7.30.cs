/*
 * Converts a pattern instance XML document into the shape used by the newer pattern. It adds an
 * entityManager element when none exists, rewrites parameter references, maps transaction
 * properties to new values, and renames and converts a level's selection and view nodes. The
 * methods edit the XmlDocument in place and share state held on the partial class, such as
 * currentModel, mainTransactionName, oldSettingsFile and obsoleteObjects. ConvertLevelNode drives
 * the level work: it asks LevelNodeIsSuborLevel whether the level is subordinated and names the
 * nodes. It then hands the selection to ConvertSelectionNode before the view goes to
 * ConvertEntityManagerNode. Many steps read attributes by index and expect them to be present.
 */
using System;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Entities;
using LanviRa.Utils;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Packages;
using LanviRa.Resources;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Types;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers;
using System.Windows.Forms;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common.Design.Collections;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Update EntityManager

		/// <summary>
		/// Adds a default entityManager under the first instance element unless the document
		/// already holds an entityManager anywhere, so a second call changes nothing. The caption
		/// and description come from the transaction element's name attribute, which must exist.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string title;
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			title = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			// Keeps the text after the first colon, then drops the final character: "x:Customer]"
			// becomes "Customer]" and then "Customer". With no colon, IndexOf gives -1, so the
			// whole name is kept before the last character is cut.
			title = title.Substring(title.IndexOf(':') + 1);
			title = title.Substring(0, title.Length - 1);

			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

			XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute generalName = instanceFile.CreateAttribute("name", "") as XmlAttribute;
			// The value is assigned as "<default>", like the level conversion, and the XML writer
			// escapes it.
			generalName.Value = "<default>";
			XmlAttribute generalCode = instanceFile.CreateAttribute("code", "") as XmlAttribute;
			generalCode.Value = "General";
			XmlAttribute generalDescription = instanceFile.CreateAttribute("description", "") as XmlAttribute;
			generalDescription.Value = "General";

			general.Attributes.Append(generalName);
			general.Attributes.Append(generalCode);
			general.Attributes.Append(generalDescription);

			XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");

			// The general component is nested as entityManager/components/general, and this is
			// built before the entityManager is attached to the instance.
			XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			components.AppendChild(general);
			entityManager.AppendChild(components);

			XmlAttribute entityManagerName = instanceFile.CreateAttribute("name", "") as XmlAttribute;
			entityManagerName.Value = "<default>";
			XmlAttribute entityManagerBackToWorkWith = instanceFile.CreateAttribute("backToWorkWith", "") as XmlAttribute;
			entityManagerBackToWorkWith.Value = "True";
			XmlAttribute entityManagerMasterPage = instanceFile.CreateAttribute("masterPage", "") as XmlAttribute;
			entityManagerMasterPage.Value = "<default>";
			XmlAttribute entityManagerCaption = instanceFile.CreateAttribute("caption", "") as XmlAttribute;
			entityManagerCaption.Value = title;
			XmlAttribute entityManagerDescription = instanceFile.CreateAttribute("description", "") as XmlAttribute;
			entityManagerDescription.Value = title;

			entityManager.Attributes.Append(entityManagerName);
			entityManager.Attributes.Append(entityManagerBackToWorkWith);
			entityManager.Attributes.Append(entityManagerMasterPage);
			entityManager.Attributes.Append(entityManagerCaption);
			entityManager.Attributes.Append(entityManagerDescription);

			instanceNode.AppendChild(entityManager);
		}
		#endregion

		#region Replace remote variable in calls
		/// <summary>
		/// Applies the same basedOn fix to the parameters of view, selection and tab nodes, passing
		/// name and basedOn as the attribute names each time.
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//view/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//tab/parameters/parameter", "name", "basedOn");
		}

		#endregion

		/// <summary>
		/// Creates the attribute through the node's owner document so it can be appended;
		/// XmlAttributeCollection.Append replaces any attribute of the same name already on the
		/// node.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute currentNodeCode;
			currentNodeCode = currentNode.OwnerDocument.CreateAttribute(attributeName);
			currentNodeCode.Value = attributeValue;
			currentNode.Attributes.Append(currentNodeCode);
		}

		/// <summary>
		/// Maps the old after-navigation texts without regard to case: "Go To View" gives
		/// "EntityManager" and "continue in transaction" gives "Return to Caller". Any other value
		/// is returned as it stands, with its original casing. The attribute must be present.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			string afterUpdateText = instanceNode.Attributes[property].Value.ToLower();
			if (afterUpdateText == "go to view")
			{
				return "EntityManager";
			}
			else if (afterUpdateText == "continue in transaction")
			{
				return "Return to Caller";
			}
			else
			{
				return instanceNode.Attributes[property].Value;
			}
		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// The instance's updateTransaction attribute is rewritten first, so the value copied
			// onto the transaction node below is already converted. Both old settings become
			// "Apply ES Style", but only the change from "Do not update" is logged as a warning.
			// These comparisons are case-sensitive.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// Reference fixing and transaction processing run before the new attributes are
			// appended, and parameter nodes are backed up last.
			FixObjectReference(transactionNode, "name", "transaction");
			ProcessTransaction(transactionNode, "transaction", ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			BackUpTransactionParameterNodes(transactionNode, "parameters");
		}
		#region Fix Level/Selection to Transaction
		/// <summary>
		/// Looks up the main transaction by its name, then by the name with a "T" prefix, as
		/// GetTransactionObject does; one of them must resolve before Root.Levels is read. Returns
		/// true when a level under the root, other than one named like the main transaction, has a
		/// Type whose text equals levelName.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			var transaction = this.currentModel.GetObjectFromName<Transaction>(new QualifiedName(this.mainTransactionName));
			if (transaction == null)
			{
				transaction = this.currentModel.GetObjectFromName<Transaction>(new QualifiedName(string.Concat("T", this.mainTransactionName)));
			}
			foreach (TransactionLevel level in transaction.Structure.Root.Levels)
			{
				if (this.mainTransactionName != level.Name && level.Type.ToString() == levelName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when neither the plain name nor the "T"-prefixed name is found.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			//search for imported object
			Transaction transaction = this.currentModel.GetObjectFromName<Transaction>(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				//search for instance transaction
				transaction = this.currentModel.GetObjectFromName<Transaction>(new QualifiedName(string.Concat("T", mainTransactionName)));
			}
			return transaction;
		}

		/// <summary>
		/// Converts one level: selection and view are direct children, either may be missing, and
		/// every step checks for null before touching them.
		/// </summary>
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = null, viewNode = null;
			string levelNodeName = string.Empty;
			bool subordinatedLevel = false;

			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");

			viewNode = (XmlElement)levelNode.SelectSingleNode("view");

			levelNodeName = levelNode.Attributes["name"].Value;

			// For a subordinated level the warning goes on each node present, and the flag is
			// later passed to ConvertEntityManagerNode.
			if (LevelNodeIsSuborLevel(levelNodeName) == true)
			{
				subordinatedLevel = true;
				string warningText = string.Concat("Subordinated level found:", levelNodeName, ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node");
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warningText);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warningText);
				}
			}

			if (viewNode != null)
			{
				// An empty name attribute is added first so the branches below can set its value
				// by index; Append replaces any name attribute already there.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}

			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// The main level takes "<default>" names, and the web panel named by the level's old
			// short name is recorded in obsoleteObjects. Other levels get an "H" prefix, so a
			// short name "Customer" gives a view named "HCustomer".
			if (this.mainTransactionName == levelNodeName)
			{
				//update entity manager when is present
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new Jalnora.Architecture.Common.Objects.KBObjectNameKey((KBModel)this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(ObjectUtilities.GetObjectShortName(this.oldSettingsFile, levelNodeName))));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = string.Concat("H", ObjectUtilities.GetObjectShortName(this.oldSettingsFile, levelNodeName));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = string.Concat("H", ObjectUtilities.GetSelectionObjectName(this.oldSettingsFile, levelNodeName));
				}
			}

			// The selection is converted before the view.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}

			if (viewNode != null)
			{
				this.ConvertEntityManagerNode(instanceNode, levelNode, viewNode, subordinatedLevel, instanceName);
			}
		}

		/// <summary>
		/// Tags the selection with the old instance name, then normalizes isMain, description and
		/// caption; all three attributes must be present.
		/// </summary>
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceName);

			// "false" in any letter case becomes "<default>"; other values are left alone.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// The description is filled from the level first, so an empty caption below falls back
			// to the already resolved description.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// A caption starting with a quote loses every single and double quote, not only the
			// outer ones: "'Bob's list'" becomes "Bobs list".
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == "")
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			// Selection processing runs last, on the attributes already normalized above, with
			// "workWith" as its second argument.
			this.ProcessSelectionNode(selectionNode, "workWith");
		}

		#endregion
	}
}
