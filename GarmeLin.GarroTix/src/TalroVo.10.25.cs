/*
 * Converts the tab entries of an older pattern instance XML into the newer layout by editing each
 * tab element in place. ConvertGridTab and ConvertUserDefinedTab set a tab's modes, description,
 * name, web panel and arguments, then pass the element to ConvertTransactionPatternElement.
 * ConvertDefaultGridTab loads a referenced instance file from disk, trims its selection attributes
 * through FixDefaultGridAttributes and MemberXmlNode, and copies the result into the tab. The
 * methods read shared helper state such as mainTransactionName, currentModel, instanceBasePath and
 * oldSettingsFile, so that state must be set before any call.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Each public method takes one tab element and changes it directly in its owning XmlDocument.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		#region GRIDS
		/// <summary>
		/// Converts a grid tab: it picks a transaction, fills in missing modes as False, copies the
		/// old name into the description and derives a new name from wcname before the final
		/// element conversion.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string newMainTransactionName = GetTabTransactionName(entityManagerTab);

			// An empty name means the tab has no transaction of its own. The instance's main
			// transaction is used instead, and all four modes are forced to False.
			if (newMainTransactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				newMainTransactionName = mainTransactionName;

				// Disable every mode of the tab
				XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				// Set Insert mode
				if (tabModesNode.Attributes["Insert"] == null)
				{
					XmlAttribute insertAtt = tabModesNode.OwnerDocument.CreateAttribute("Insert");
					tabModesNode.Attributes.Append(insertAtt);
				}
				tabModesNode.Attributes["Insert"].Value = "False";
				// Set Update mode
				if (tabModesNode.Attributes["Update"] == null)
				{
					XmlAttribute updateAtt = tabModesNode.OwnerDocument.CreateAttribute("Update");
					tabModesNode.Attributes.Append(updateAtt);
				}
				tabModesNode.Attributes["Update"].Value = "False";
				// Set Delete mode
				if (tabModesNode.Attributes["Delete"] == null)
				{
					XmlAttribute deleteAtt = tabModesNode.OwnerDocument.CreateAttribute("Delete");
					tabModesNode.Attributes.Append(deleteAtt);
				}
				tabModesNode.Attributes["Delete"].Value = "False";
				// Set Display mode
				if (tabModesNode.Attributes["Display"] == null)
				{
					XmlAttribute displayAtt = tabModesNode.OwnerDocument.CreateAttribute("Display");
					tabModesNode.Attributes.Append(displayAtt);
				}
				tabModesNode.Attributes["Display"].Value = "False";
			}

			// Set related transaction
			SetRelatedTransactionInTab(entityManagerTab, newMainTransactionName);

			// Load entityManagerTab modes node
			XmlNode modesnode = entityManagerTab.SelectSingleNode("modes");
			// The modes element is created when it is absent, so the defaults below always have a
			// target.
			if (modesnode == null)
			{
				modesnode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesnode);
			}

			// Modes not present are disabled
			if (modesnode.Attributes["Insert"] == null)
			{
				// Only missing modes get False. Values that already exist are kept, including
				// those forced in the branch for tabs with no transaction.
				XmlAttribute insertAtt = modesnode.OwnerDocument.CreateAttribute("Insert");
				insertAtt.Value = "False";
				modesnode.Attributes.Append(insertAtt);
			}
			if (modesnode.Attributes["Update"] == null)
			{
				XmlAttribute updateAtt = modesnode.OwnerDocument.CreateAttribute("Update");
				updateAtt.Value = "False";
				modesnode.Attributes.Append(updateAtt);
			}
			if (modesnode.Attributes["Delete"] == null)
			{
				XmlAttribute deleteAtt = modesnode.OwnerDocument.CreateAttribute("Delete");
				deleteAtt.Value = "False";
				modesnode.Attributes.Append(deleteAtt);
			}
			if (modesnode.Attributes["Display"] == null)
			{
				XmlAttribute displayAtt = modesnode.OwnerDocument.CreateAttribute("Display");
				displayAtt.Value = "False";
				modesnode.Attributes.Append(displayAtt);
			}

			// The description must take the old name before the name is overwritten below.
			// Swapping these steps would copy the new name instead.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// if Name is the default one, set it to <default>
			string defaultName = oldSettingsFile.Replace(mainTransactionName, newMainTransactionName);
			// defaultName is oldSettingsFile with every occurrence of the main transaction name
			// replaced by the tab's. For example, with oldSettingsFile "OrderGrid", main "Order"
			// and tab transaction "Item", a wcname of "ItemGrid" becomes <default>, while
			// "ItemList" becomes "HItemList".
			string wcName = entityManagerTab.Attributes["wcname"].Value;
			if (wcName == defaultName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + wcName;
			}

			// Convert new grid element
			ConvertTransactionPatternElement(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Replaces the tab's attributes element with the selection attributes of the referenced
		/// instance, minus fixed-data and primary-key attributes. It also imports that instance's
		/// transaction element when the tab has none.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// Builder conversion
			// - Load the instance of the Default Grid referenced
			// - Get attributes from Default grid and fill entityManagerTab/attributes node
			const string entityMetadataSufix = ".GarroTix";

			XmlDocument instanceDefaultGridDOM = new XmlDocument();
			// The referenced instance is read from disk as the base instance name plus the
			// ".GarroTix" suffix in the instance folder; a missing file aborts the whole
			// conversion.
			string instanceDefaultGridName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + entityMetadataSufix;

			if (!File.Exists(instanceDefaultGridName))
				throw new ApplicationException("Default Grid instance " + instanceDefaultGridName + "not found");

			instanceDefaultGridDOM.Load(instanceDefaultGridName);

			// Set attributes node according referenced attributes
			ConvertAttributesAndVariables(instanceDefaultGridDOM);

			// ConvertAttributesAndVariables has already run on the loaded document, so the
			// attributes selected here are in converted form.
			XmlNode referencedAttributesNode = instanceDefaultGridDOM.SelectSingleNode("//selection/attributes");
			if (referencedAttributesNode == null)
				throw new ApplicationException("Default Grid instance " + instanceDefaultGridName + " doesn´t have selection node");

			// When the level has no view/fixedData this passes null, and only the primary-key
			// removal takes place.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

			// ImportNode makes a deep copy that belongs to the tab's document, which is needed
			// before it can be appended or swapped in.
			XmlNode attributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
			// Only the first existing attributes child is replaced. Without one, the copy is
			// appended.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(attributesNode);
			else
				entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));

			// Set pattern transaction
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				// A transaction element already in the tab is kept. The referenced one is imported
				// only when the tab lacks one and the instance has one.
				XmlNode transactionNode = instanceDefaultGridDOM.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
			}
		}

		/// <summary>
		/// Removes matching entries from referencedAttributesNode. The transaction is looked up by
		/// mainTransactionName first, then with a "T" prefix.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			// Remove fixed attributes from the grid
			if (fixedData != null)
			{
				// Each fixed-data constraint is matched by its attribute value exactly as written.
				foreach (XmlNode attConstraint in fixedData.SelectNodes("attributes/attribute"))
				{
					// At most one grid entry is removed per constraint. A constraint with no match
					// is ignored.
					XmlNode attributeNode = MemberXmlNode(attConstraint.Attributes["attribute"].Value, referencedAttributesNode);
					if (attributeNode != null)
						referencedAttributesNode.RemoveChild(attributeNode);
				}
			}

			// Remove primary key attributes from the grid
			foreach (TransactionAttribute att in ((TransactionLevel)transaction.Structure.Root).PrimaryKey)
			{
				// The key is built as the attribute class name, a dash and the memberized
				// attribute name, so it can be compared with grid entry values.
				XmlNode attributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + Memberize(att.Attribute.ToString()), referencedAttributesNode);
				if (attributeNode != null)
					referencedAttributesNode.RemoveChild(attributeNode);
			}
		}

		/// <summary>
		/// Scans only direct attribute children in order. It returns the first one whose attribute
		/// value equals attName with a case-sensitive match, or null when none does.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode refAttribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == refAttribute.Attributes["attribute"].Value)
					return refAttribute;
			}

			return null;
		}
		#endregion

		#region USER DEFINED
		/// <summary>
		/// Converts a user-defined tab: it sets the description from the name, checks the web panel
		/// in the model, turns parameters into arguments and logs expression arguments.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			ChangeValue(entityManagerTab, "wcname", "gxobject");

			string webPanelName = Memberize(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The model is searched for the memberized gxobject value prefixed with "H". If no
			// such web panel exists, gxobject is set to _dummyWebPanelObject and the message is
			// logged both generally and on the instance, so the conversion continues.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
			{
				string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			Change(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// Parameters are reshaped first, because the loop below reads arguments/argument
			// elements with a value attribute.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			ConvertTransactionPatternElement(entityManagerTab, "parameters/parameter", "argument");
			ConvertTransactionPatternElement(entityManagerTab, "parameters", "arguments");

			// Arguments that are neither attributes nor variables are expressions
			foreach (XmlNode args in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argument = args.Attributes["value"].Value;

				// A value that is not a model attribute but contains "&" is skipped. Any other
				// non-attribute value is logged as an error without stopping the conversion.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) == null)
				{
					if (argument.Contains("&"))
						continue;

					LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
				}
			}

			// The user-defined element conversion runs last, after all the argument checks.
			ConvertTransactionPatternElement(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns an empty list, so no objects are reported as obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
		#endregion
	}
}
