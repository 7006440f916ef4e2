/*
 * Converts an instance's XML from the older pattern format into the current one by editing
 * transaction, level, selection and view nodes in place. UpdateTransactionNodeProperties moves
 * instance-level settings onto the transaction node. ConvertLevelNode warns about subordinated
 * levels, names each level's selection and view node, and then hands off to ConvertSelectionNode
 * and ConvertEntityManagerNode. Transaction lookups try mainTransactionName first and then the
 * same name prefixed with "T". The methods share mainTransactionName, oldSettingsFile and
 * obsoleteObjects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both legacy values end up as "Apply ES Style", but only the "Do not update" case
			// logs a warning, because it changes behaviour. Any other value passes through
			// unchanged.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The rename must come before the KB-name override, because that override writes to
			// the "transaction" attribute.
			RenameAttribute(transactionNode, "name", "transaction");
			if (mainTransactionInKBName != mainTransactionName)
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			UpdateNodeReferenceProperty(transactionNode, "transaction", ObjClass.Transaction);
			// This reads the instance value after the normalisation above, so the transaction node
			// gets the converted style.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			RemoveAttribute(transactionNode, "parameters");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// The transaction must exist under one of the two names, because the loop dereferences
			// tr without a null check.
			Transaction tr = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (tr == null)
				tr = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			// Only the root's direct child levels are checked, and the main level is skipped. The
			// match is on Description, not Name: for example, levelName "Lines" matches a child
			// level described as "Lines".
			foreach (TransactionLevel level in ((TransactionLevel)tr.Structure.Root).Levels)
			{
				if (mainTransactionName == level.Name)
					continue;
				if (levelName == level.Description)
					return true;
			}
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			// Uses the same two-step lookup as LevelNodeIsSuborLevel. It returns null if neither
			// name is found.
			Transaction tr = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (tr == null)
				tr = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			return tr;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string name = levelNode.Attributes["name"].Value;
			bool isSubordinated = false;
			string warnMessage = null;

			if (LevelNodeIsSuborLevel(name))
			{
				isSubordinated = true;
				warnMessage = "Subordinated level found:" + name + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionNode != null)
					LogInstanceWarning(selectionNode, warnMessage);
				if (viewNode != null)
					LogInstanceWarning(viewNode, warnMessage);
			}

			// Appends an empty "name" attribute so the branches below can set its value through
			// the indexer.
			if (viewNode != null)
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null)
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			// The main level's nodes get "<default>", and its old view web panel is queued in
			// obsoleteObjects. Other levels get "H" plus the name from the old settings file.
			if (mainTransactionName == name)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(name))));
				}
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				if (viewNode != null)
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(name);
				if (selectionNode != null)
					selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(name);
			}

			// Sub-conversion runs only after the names are set.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinated, instanceName);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute attr;
			ConvertMasterPageProperty(selectionNode);

			attr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attr.Value = instanceName;
			selectionNode.Attributes.Append(attr);

			// ToLower makes "False" and "FALSE" map to "<default>" as well. Any other value is
			// kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
				selectionNode.Attributes["isMain"].Value = "<default>";

			// Description is resolved before caption, because an empty caption falls back to it.
			if (selectionNode.Attributes["description"].Value == "<default>")
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

			// Every single and double quote is removed, inner ones included: 'Customer's list'
			// becomes Customers list.
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;

			UpdateNodeReferenceProperty(selectionNode, "workWith");
		}
	}
}
