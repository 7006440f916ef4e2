/*
 * Converts the XML of a pattern instance to a newer settings layout.
 * UpdateTransactionNodeProperties moves instance-level settings onto the transaction node.
 * ConvertLevelNode names a level's optional selection and view children, then passes them to
 * ConvertSelectionNode and ConvertEntityManagerNode. It uses LevelNodeIsSuborLevel to flag
 * subordinated levels. Transactions are found in currentModel by mainTransactionName, with a retry
 * using a "T" prefix. The methods share the fields mainTransactionName, oldSettingsFile and
 * obsoleteObjects.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both "Apply K2BWW Style" and "Do not update" end up as "Apply ES Style", but only
			// the second logs a warning. The attribute must exist, since a missing one makes the
			// indexer return null and the call throws.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The "name" attribute is renamed before UpdateNodeObject, which is passed the new
			// attribute name "transaction".
			this.RenameAttribute(transactionNode, "name", "transaction");
			this.UpdateNodeObject(transactionNode, "transaction", ObjClass.Transaction);
			// This reads the value after the remapping above, so the transaction node gets the
			// converted style.
			this.AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			this.AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
			this.AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
			this.AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
			this.RemoveAttribute(transactionNode, "parameters");
		}
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// If the plain name is not found, the lookup retries with a "T" prefix, so "Customer"
			// falls back to "TCustomer". If both lookups fail, the loop below throws.
			Transaction transaction = (Transaction) currentModel.GetObject(new QualifiedName(this.mainTransactionName));
			if (transaction == null)
				transaction = (Transaction) currentModel.GetObject(new QualifiedName("T" + this.mainTransactionName));

			foreach (TransactionLevel transactionLevel in transaction.Structure.Root.Levels)
			{
				// Only the direct children of the root level are checked. The result is true when
				// the level named mainTransactionName has a parent named levelName.
				if (this.mainTransactionName == transactionLevel.Name && transactionLevel.Parent.Name == levelName)
				{
					return true;
				}
			}
			return false;
		}
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = (Transaction) currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = (Transaction) currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			return transaction;
		}
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement xmlElement1 = null;
			XmlElement xmlElement2 = null;
			string mainLevelName;
			bool isSubordinated;
			string warning;

			// Either child may be absent, so every use below is null-guarded.
			xmlElement2 = (XmlElement) levelNode.SelectSingleNode("selection");
			xmlElement1 = (XmlElement) levelNode.SelectSingleNode("view");
			mainLevelName = levelNode.Attributes["name"].Value;
			isSubordinated = false;

			if (this.LevelNodeIsSuborLevel(mainLevelName))
			{
				isSubordinated = true;
				warning = "Subordinated level found:" + mainLevelName + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (xmlElement2 != null)
					this.LogInstanceWarning(xmlElement2, warning);
				if (xmlElement1 != null)
					this.LogInstanceWarning(xmlElement1, warning);
			}

			// Appending replaces any existing "name" attribute with an empty one, which is filled
			// in below.
			if (xmlElement1 != null)
				xmlElement1.Attributes.Append(xmlElement1.OwnerDocument.CreateAttribute("name"));
			if (xmlElement2 != null)
				xmlElement2.Attributes.Append(xmlElement2.OwnerDocument.CreateAttribute("name"));

			// The main level gets "<default>" names, and its old web panel is queued in
			// obsoleteObjects. Any other level gets "H" + oldSettingsFile + level name, so "WW"
			// and "Order" give "HWWOrder".
			if (this.mainTransactionName == mainLevelName)
			{
				if (xmlElement1 != null)
				{
					xmlElement1.Attributes["name"].Value = "<default>";
					this.obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile + mainLevelName)));
				}
				if (xmlElement2 != null)
					xmlElement2.Attributes["name"].Value = "<default>";
			}
			else
			{
				if (xmlElement1 != null)
					xmlElement1.Attributes["name"].Value = "H" + this.oldSettingsFile + mainLevelName;
				if (xmlElement2 != null)
					xmlElement2.Attributes["name"].Value = "H" + this.oldSettingsFile + mainLevelName;
			}

			// The selection is converted before the view. Only the view converter receives the
			// subordination flag.
			if (xmlElement2 != null)
				this.ConvertSelectionNode(instanceNode, levelNode, xmlElement2, instanceName);
			if (xmlElement1 != null)
				this.ConvertEntityManagerNode(instanceNode, levelNode, xmlElement1, isSubordinated, instanceName);
		}

		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			this.ConvertMasterPageProperty(selectionNode);
			// Records the instance name on the selection so the node keeps its source instance.
			XmlAttribute levelOldName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			levelOldName.Value = instanceName;
			selectionNode.Attributes.Append(levelOldName);

			// "false" is compared case-insensitively and becomes "<default>".
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// Quotes are stripped, so "It's" becomes "Its". An empty caption instead takes the
			// description, which may already be the level's description from the step above.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			// Runs last, after the caption has its final value.
			this.CheckCaptionIsDefault(selectionNode, "workWith");
		}
	}
}
