/*
 * Converts parts of a pattern instance XML document in place. The transaction node gets its
 * attributes renamed and filled from the instance node. Each level's selection and view elements
 * are named after the level. Selection nodes get their caption, description and main flag
 * normalized. The code relies on state inherited from the base class: currentModel,
 * mainTransactionName, mainTransactionInKBName, oldSettingsFile and obsoleteObjects.
 * ConvertLevelNode drives the level path: it flags subordinate levels, names the child nodes, then
 * hands each one to its converter.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;



namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
#region ConvertIntanceXmlToXev1

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both old style values become "Apply ES Style", but only "Do not update" logs a
			// warning. After the first branch rewrites the value, the second test no longer
			// matches.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The rename must come first, because the next lines read and write the "transaction"
			// attribute.
			RenameAttribute(transactionNode, "name", "transaction");
			if (mainTransactionInKBName != mainTransactionName)
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			UpdateParameters(transactionNode, "transaction", ObjClass.Transaction);
			// These attributes must exist on the instance node, or Value is read from null.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			RemoveChildNode(transactionNode, "parameters");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The transaction is looked up by its plain name, then by the name with "T" prepended.
			// One of the two must resolve, or the loop below dereferences null.
			var transaction = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			// Only levels directly under the root are checked, and a level named like the main
			// transaction never counts. With main "Invoice" and root levels "Invoice" and "Line",
			// "Line" returns true and "Invoice" returns false.
			foreach (var level in transaction.Structure.Root.Levels)
				if (mainTransactionName != level.Name && level.Name == levelName)
					return true;
			return false;
		}
		/// <summary>
		/// Does the same two-step lookup as above, but returns null when neither name resolves. The
		/// parameter hides the field of the same name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = null;
			transaction = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			string levelName = null;

			string warn = null;
			bool isSubordinated = false;

			XmlElement selectionNode = null;
			XmlElement entityManagerNode = null;

			selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			entityManagerNode = (XmlElement)levelNode.SelectSingleNode("view");

			levelName = levelNode.Attributes["name"].Value;
			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubordinated = true;
				warn = "Subordinated level found:" + levelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, warn);
				if (entityManagerNode != null)
					LogInstanceWarning(entityManagerNode, warn);
			}

			// An empty "name" attribute is appended so that the indexer assignments below find an
			// attribute rather than null.
			if (entityManagerNode != null)
				entityManagerNode.Attributes.Append(entityManagerNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// The main level's nodes get "<default>", and its old web panel name is queued in
			// obsoleteObjects. Every other level gets "H" prepended to the outer prefix of its
			// name.
			if (mainTransactionName == levelName)
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetOuterPrefix(levelName))));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (entityManagerNode != null)
				{
					entityManagerNode.Attributes["name"].Value = "H" + oldSettingsFile.GetOuterPrefix(levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetOuterPrefix(levelName);
				}
			}

			// The converters run only after naming, so they see the new "name" values.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (entityManagerNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, entityManagerNode, isSubordinated, instanceName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute convertedFrom90InstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90InstanceName.Value = instanceName;
			selectionNode.Attributes.Append(convertedFrom90InstanceName);

			// "false" in any letter case becomes "<default>"; other values are kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// A "<default>" description falls back to the level's description, which the
			// empty-caption case below may then copy.
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// A caption starting with a quote loses every single and double quote, not just those
			// at the ends. For example, 'Customers' becomes Customers.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'")
				|| selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}

			eliminateMenuOption(selectionNode, "workWith");
		}
#endregion ConvertIntanceXmlToXev1
	}
}
