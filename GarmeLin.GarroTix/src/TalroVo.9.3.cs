/*
 * Converts parts of a pattern instance's XML into a newer form. The transaction node is pointed at
 * a knowledge-base object and given update and navigation settings copied from the instance node.
 * Each level node has its selection and view children named, warned about when the level matches a
 * subordinate level, and passed on to further conversion. Transactions are looked up in
 * currentModel by name, or by that name with a "T" prefix if the first lookup gives null. The code
 * reads the shared fields mainTransactionName, mainTransactionInKBName and oldSettingsFile, and
 * adds to obsoleteObjects.
 */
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
		#region Convert Transaction SaveHandler [Public Methods]
		public void
			UpdateTransactionNodeProperties
			(XmlNode instanceNode,
				XmlElement transactionNode)
		{
			// Both old values map to "Apply ES Style", but only "Do not update" logs a warning;
			// after the first branch runs, the second test cannot match.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style") {
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update") {
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(
					transactionNode,
					"Update transaction property changed from Do not update to Apply ES Style.");
			}

			// The rename must come first, because the next lines read and overwrite the
			// "transaction" attribute rather than "name".
			RenameAttribute(transactionNode, "name", "transaction");
			if (mainTransactionInKBName != mainTransactionName) {
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			SetNodeValueFromKbObject(transactionNode, "transaction", ObjClass.Transaction);

			// These values are read after the adjustment above, so the converted style is what
			// gets copied.
			AppendAttributeWithValue(
				transactionNode,
				"updateTransaction",
				instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(
				transactionNode,
				"generateSlotsForFK",
				instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			DeleteChildNode(transactionNode, "parameters");
		}

		#endregion

		#region Convert LevelNode SaveHandler [Public Methods]
		/// <summary>
		/// Returns true when any child level of the transaction's root has a Description equal to
		/// levelName and a Name different from mainTransactionName; it returns false when nothing
		/// matches or there are no child levels.
		/// </summary>
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			var transactionObject
				= (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transactionObject == null) {
				transactionObject
					= (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}

			foreach (TransactionLevel level in transactionObject.Structure.Root.Levels) {
				if (mainTransactionName != level.Name && level.Description == levelName) {
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Get Transaction from tranMainName instanceName [Public Methods]
		/// <summary>
		/// The parameter hides the field of the same name; the result is whatever the second lookup
		/// returns when the first gives null.
		/// </summary>
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transactionObject;
			transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (transactionObject == null) {
				transactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}

			return transactionObject;
		}

		#endregion

		#region Convert level node [Public Methods]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");

			// The level's "name" attribute is matched against level descriptions and also keys the
			// old-settings lookups below.
			string selectionDescriptionValue = levelNode.Attributes["name"].Value;
			bool levelDuplicated = false;
			if (LevelNodeIsSuborLevel(selectionDescriptionValue)) {
				levelDuplicated = true;
				string logMsg = "Subordinated level found:" + selectionDescriptionValue +
								". In GeneXusXEv1 subordinated level is displayed in tab general. " +
								"Select to remove or keep this node";
				if (selectionNode != null) {
					LogInstanceWarning(selectionNode, logMsg);
				}
				if (viewNode != null) {
					LogInstanceWarning(viewNode, logMsg);
				}
			}

			// Appending a new, empty "name" attribute makes sure the attribute exists before the
			// assignments below set its value.
			if (viewNode != null) {
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null) {
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			// The root level's view and selection are named "<default>", and its old query web
			// panel is marked obsolete. Other levels get "H" plus the name found in the old
			// settings, so a looked-up name "X" becomes "HX".
			if (mainTransactionName == selectionDescriptionValue) {
				if (viewNode != null) {
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(
						new KBObjectNameKey(
							currentModel,
							ObjClass.WebPanel,
							new QualifiedName(QueryNameValue(oldSettingsFile, selectionDescriptionValue))));
				}
				if (selectionNode != null) {
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else {
				if (viewNode != null) {
					viewNode.Attributes["name"].Value = "H" + QueryNameValue(oldSettingsFile, selectionDescriptionValue);
				}
				if (selectionNode != null) {
					selectionNode.Attributes["name"].Value = "H" + SelectionNameValue(oldSettingsFile, selectionDescriptionValue);
				}
			}

			// The selection is converted before the view, and the view conversion also receives
			// the subordinate-level flag.
			if (selectionNode != null) {
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null) {
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, levelDuplicated, instanceName);
			}
		}

		#endregion

		#region Public Methods [Public Methods]
		public void ConvertSelectionNode(
			XmlNode instanceNode,
			XmlElement levelElement,
			XmlElement selectionNode,
			string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			// Records which old instance this selection came from.
			XmlAttribute convertedFromAttr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFromAttr.Value = instanceName;
			selectionNode.Attributes.Append(convertedFromAttr);

			// "false" in any letter case becomes "<default>"; other values are kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false") {
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			if (selectionNode.Attributes["description"].Value == "<default>") {
				selectionNode.Attributes["description"].Value =
					levelElement.Attributes["description"].Value;
			}

			// Quotes are removed, so the caption Customer's "list" becomes Customers list. Because
			// of the else-if, a caption that is empty only after stripping, such as '', stays
			// empty.
			if (selectionNode.Attributes["caption"].Value.Contains("'") ||
				selectionNode.Attributes["caption"].Value.Contains("\"")) {
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"]
																		.Value.Replace("'", string.Empty);
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"]
																		.Value.Replace(
																			"\"",
																			string.Empty);
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty) {
				// The description used here has already been replaced by the level's description
				// if it was "<default>".
				selectionNode.Attributes["caption"].Value =
					selectionNode.Attributes["description"].Value;
			}

			ProcessChildNode(selectionNode, "workWith");
		}

		#endregion


	}
}
