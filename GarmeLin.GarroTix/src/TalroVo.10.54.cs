/*
 * Converts the tab definitions of an imported pattern instance XML into a new layout, editing each
 * tab element in place. Grid tabs get a transaction and a complete modes element, and are renamed
 * to subWorkWith under either "<default>" or an "H"-prefixed name. Default grid tabs take their
 * attribute list from a separate base instance file, minus fixed-data and primary-key attributes.
 * User defined tabs are pointed at an existing web panel, or the dummy one, and their parameters
 * become arguments. Shared state such as currentModel, mainTransactionName, oldSettingsFile and
 * instanceBasePath is inherited from PatternImportHelper.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper whose tab converters each take one tab element and rewrite it in place, with
	/// no state of its own between calls.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Gives a grid tab a related transaction, fills in missing modes, and sets its
		/// description, name and element name.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string mainTx;
			string wcname;
			string defaultWcname;
			XmlNode modesNode;
			mainTx = GetTabTransactionName(entityManagerTab);
			// A tab without a transaction falls back to the instance's main transaction, and all
			// four modes are forced to False, overwriting any values already present.
			if (mainTx == "")
			{
				string warningMsg = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, warningMsg);
				mainTx = mainTransactionName;
				XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				if (tabModesNode.Attributes["Insert"] == null)
				{
					XmlAttribute insertProp = tabModesNode.OwnerDocument.CreateAttribute("Insert");
					tabModesNode.Attributes.Append(insertProp);
				}
				tabModesNode.Attributes["Insert"].Value = "False";
				if (tabModesNode.Attributes["Update"] == null)
				{
					XmlAttribute updateProp = tabModesNode.OwnerDocument.CreateAttribute("Update");
					tabModesNode.Attributes.Append(updateProp);
				}
				tabModesNode.Attributes["Update"].Value = "False";
				if (tabModesNode.Attributes["Delete"] == null)
				{
					XmlAttribute deleteProp = tabModesNode.OwnerDocument.CreateAttribute("Delete");
					tabModesNode.Attributes.Append(deleteProp);
				}
				tabModesNode.Attributes["Delete"].Value = "False";
				if (tabModesNode.Attributes["Display"] == null)
				{
					XmlAttribute displayProp = tabModesNode.OwnerDocument.CreateAttribute("Display");
					tabModesNode.Attributes.Append(displayProp);
				}
				tabModesNode.Attributes["Display"].Value = "False";
			}
			// The related transaction is set before the modes are completed, whichever branch
			// chose it.
			SetRelatedTransactionInTab(entityManagerTab, mainTx);
			modesNode = entityManagerTab.SelectSingleNode("modes");
			// Existing mode values are kept here; only absent attributes are added, each
			// defaulting to "False", so all four always exist afterwards.
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			if (modesNode.Attributes["Insert"] == null)
			{
				XmlAttribute insertProp = modesNode.OwnerDocument.CreateAttribute("Insert");
				insertProp.Value = "False";
				modesNode.Attributes.Append(insertProp);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				XmlAttribute updateProp = modesNode.OwnerDocument.CreateAttribute("Update");
				updateProp.Value = "False";
				modesNode.Attributes.Append(updateProp);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				XmlAttribute deleteProp = modesNode.OwnerDocument.CreateAttribute("Delete");
				deleteProp.Value = "False";
				modesNode.Attributes.Append(deleteProp);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				XmlAttribute displayProp = modesNode.OwnerDocument.CreateAttribute("Display");
				displayProp.Value = "False";
				modesNode.Attributes.Append(displayProp);
			}
			// The old display name becomes the description before name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			defaultWcname = oldSettingsFile.GetTabObjectName(mainTransactionName, mainTx);
			wcname = entityManagerTab.Attributes["wcname"].Value;
			// If wcname equals the old settings' default object name, the tab becomes "<default>";
			// otherwise, for example, wcname "Orders" gives the name "HOrders".
			if (wcname == defaultWcname)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + wcname;
			renameElement(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Replaces the tab's attribute list with the selection attributes of the base instance
		/// named by its baseinstance attribute.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string instancePath;
			XmlNode selectionNode;
			XmlDocument KBInstance;
			XmlNode importedAttributes;
			XmlNode instanceFixedData;
			KBInstance = new XmlDocument();
			// The base instance file is expected beside the other instances and carries the
			// ".GarroTix" extension. If it is missing, the import stops with an exception.
			instancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(instancePath))
			{
				throw new ApplicationException("Default Grid instance " + instancePath + "not found");
			}
			KBInstance.Load(instancePath);
			// The loaded document is converted before the selection node is read, so the
			// attributes copied below reflect that conversion.
			ConvertAttributesAndVariables(KBInstance);
			selectionNode = KBInstance.SelectSingleNode("//selection/attributes");
			if (selectionNode == null)
			{
				throw new ApplicationException("Default Grid instance " + instancePath + " doesn´t have selection node");
			}
			// The pruning edits the base instance's selection node before it is copied, so removed
			// attributes never reach the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);
			// ImportNode is needed because the selection node belongs to another XmlDocument; the
			// deep copy brings its child attribute nodes along.
			importedAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
			// An existing attributes element is replaced rather than duplicated.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(importedAttributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}
			// A transaction from the base instance is copied only when the tab has none, so an
			// existing one wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				instanceFixedData = KBInstance.SelectSingleNode("Pattern/instance/transaction");
				if (instanceFixedData != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceFixedData, true));
				}
			}
		}

		/// <summary>
		/// Removes from the referenced attributes each attribute listed in the fixed data and each
		/// primary-key attribute of the main transaction.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction mainTx;
			XmlNode attNode;
			// The main transaction is looked up by its plain name first, then with a "T" prefix.
			mainTx = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTx == null)
			{
				mainTx = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			if (fixedData != null)
			{
				foreach (XmlNode attNode2 in fixedData.SelectNodes("attributes/attribute"))
				{
					// Fixed-data entries already hold the full attribute key and are compared as
					// they stand.
					attNode = MemberXmlNode(attNode2.Attributes["attribute"].Value, referencedAttributesNode);
					if (attNode == null)
					{
						continue;
					}
					// Only the first matching node per name is removed, since MemberXmlNode stops
					// at the first hit.
					referencedAttributesNode.RemoveChild(attNode);
				}
			}
			foreach (TransactionAttribute primaryAttribute in mainTx.Structure.Root.PrimaryKey)
			{
				// Primary-key keys are built as the Attribute class name, a hyphen, and the
				// converted attribute name.
				attNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + convertName(primaryAttribute.Attribute.Name), referencedAttributesNode);
				if (attNode == null)
				{
					continue;
				}
				referencedAttributesNode.RemoveChild(attNode);
			}
		}

		/// <summary>
		/// Linear search over direct "attribute" children, matching their "attribute" value exactly
		/// (case-sensitive); returns null when none matches.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode referencedAttributeNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == referencedAttributeNode.Attributes["attribute"].Value)
				{
					return referencedAttributeNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Points a user defined tab at an H-prefixed web panel and turns its parameters into
		/// arguments.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string webpanelName;
			string warningMsg;
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			renameAttribute(entityManagerTab, "wcname", "gxobject");
			webpanelName = convertName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// When no web panel exists under "H" plus the converted name, the tab is set to the
			// dummy web panel and the problem is logged both globally and on the instance.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webpanelName)) == null)
			{
				warningMsg = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(warningMsg);
				LogInstanceError(entityManagerTab, warningMsg);
			}
			// matchArguments runs before the renames because it addresses the
			// "parameters/parameter" path, which no longer exists once renamed.
			reassignObject(entityManagerTab, "gxobject", ObjClass.WebPanel);
			matchArguments(entityManagerTab, "parameters/parameter", "name", "value");
			renameElements(entityManagerTab, "parameters/parameter", "argument");
			renameElements(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argValue = argument.Attributes["value"].Value;
				// A value that is not a known attribute is either a variable (leading "&"), which
				// is accepted, or is logged as an expression.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argValue) == null)
				{
					if (argValue.StartsWith("&"))
					{
						continue;
					}
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argValue));
				}
			}
			renameElement(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so no objects are reported as obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
