/*
 * Converts tab elements of a pattern instance XML in place, with one method each for grid tabs,
 * default grid tabs and user-defined tabs, using model, settings and path state inherited from
 * PatternImportHelper. ConvertGridTab fills in a transaction and mode flags and derives the tab's
 * name. ConvertDefaultGridTab loads a template file and filters its selection attributes through
 * FixDefaultGridAttributes, which uses MemberXmlNode for lookups, before copying them into the
 * tab. ConvertUserDefinedTab turns parameters into arguments and checks the referenced web panel.
 * The grid and user-defined conversions end by adding a marker child element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
 /// <summary>
 /// TalroVo
 /// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Fills in missing transaction and mode data, then replaces the tab's name with a value
		/// derived from wcname. The description is copied from the name before the name is
		/// overwritten.
		/// </summary>
		public void ConvertGridTab (XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string strFirstTransaction;
			XmlNode modesXmlNode;
			string previousTransaction, description, transName;
			XmlNode transactionXmlNode;
			XmlAttribute deleteAttribute=null, updateAttribute=null, insertAttribute=null, displayAttribute=null;
			XmlAttribute displayAttributeModes=null, UpdateAttributeModes=null, insertAttributeModes=null, deleteAttributeModes=null;

			strFirstTransaction = GetTabTransactionName(entityManagerTab);
			if (strFirstTransaction == "")
			{
				transName = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
					+ ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, transName);
				// With no transaction in the tab, the instance's main transaction is used and a
				// warning is logged.
				strFirstTransaction = mainTransactionName;

				transactionXmlNode = entityManagerTab.SelectSingleNode("modes");
				if (transactionXmlNode.Attributes["Insert"] == null)
				{
					insertAttribute = transactionXmlNode.OwnerDocument.CreateAttribute("Insert");
					transactionXmlNode.Attributes.Append(insertAttribute);
				}
				// Unlike the later block, this forces the flag to False even when the attribute
				// already existed, so a tab without a transaction ends with every mode off.
				transactionXmlNode.Attributes["Insert"].Value = "False";

				if (transactionXmlNode.Attributes["Update"] == null)
				{
					updateAttribute = transactionXmlNode.OwnerDocument.CreateAttribute("Update");
					transactionXmlNode.Attributes.Append(updateAttribute);
				}
				transactionXmlNode.Attributes["Update"].Value = "False";

				if (transactionXmlNode.Attributes["Delete"] == null)
				{
					deleteAttribute = transactionXmlNode.OwnerDocument.CreateAttribute("Delete");
					transactionXmlNode.Attributes.Append(deleteAttribute);
				}
				transactionXmlNode.Attributes["Delete"].Value = "False";

				if (transactionXmlNode.Attributes["Display"] == null)
				{
					displayAttribute = transactionXmlNode.OwnerDocument.CreateAttribute("Display");
					transactionXmlNode.Attributes.Append(displayAttribute);
				}
				transactionXmlNode.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, strFirstTransaction);

			// The modes element is created if absent, so the flag checks below always have a node
			// to work on.
			modesXmlNode = entityManagerTab.SelectSingleNode("modes");
			if (modesXmlNode == null)
			{
				modesXmlNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesXmlNode);
			}

			// Only missing flags are added with False; values already present, including those
			// forced above, are kept.
			if (modesXmlNode.Attributes["Insert"] == null)
			{
				insertAttributeModes = modesXmlNode.OwnerDocument.CreateAttribute("Insert");
				insertAttributeModes.Value = "False";
				modesXmlNode.Attributes.Append(insertAttributeModes);
			}

			if (modesXmlNode.Attributes["Update"] == null)
			{
				UpdateAttributeModes = modesXmlNode.OwnerDocument.CreateAttribute("Update");
				UpdateAttributeModes.Value = "False";
				modesXmlNode.Attributes.Append(UpdateAttributeModes);
			}

			if (modesXmlNode.Attributes["Delete"] == null)
			{
				deleteAttributeModes = modesXmlNode.OwnerDocument.CreateAttribute("Delete");
				deleteAttributeModes.Value = "False";
				modesXmlNode.Attributes.Append(deleteAttributeModes);
			}

			if (modesXmlNode.Attributes["Display"] == null)
			{
				displayAttributeModes = modesXmlNode.OwnerDocument.CreateAttribute("Display");
				displayAttributeModes.Value = "False";
				modesXmlNode.Attributes.Append(displayAttributeModes);
			}

			// This must run before the name is overwritten below, or the description would get the
			// new name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// Example: with wcname "Orders", a previous setting of "Orders" gives the name
			// "<default>", while "Other" gives "HOrders".
			previousTransaction = oldSettingsFile.GetOldSettingAsString(mainTransactionName, strFirstTransaction);
			description = entityManagerTab.Attributes["wcname"].Value;

			if (description != previousTransaction)
			{
				entityManagerTab.Attributes["name"].Value = "H" + description;
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}

			AddElementNewFirstChild(entityManagerTab, "subWorkWith");
		}
		/// <summary>
		/// Throws ApplicationException when the template file is missing or has no
		/// //selection/attributes node.
		/// </summary>
		public void ConvertDefaultGridTab (XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultGridInstance=null;
			string instancePath;
			XmlNode keyAttributesNode;
			XmlNode wcNode;
			XmlNode instanceTransactionNode;

			defaultGridInstance = new XmlDocument();
			// The template file is named after the baseinstance attribute under instanceBasePath,
			// with a ".GarroTix" extension.
			instancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			if (!File.Exists(instancePath))
			{
				throw new System.ApplicationException("Default Grid instance " + instancePath + "not found");
			}

			defaultGridInstance.Load(instancePath);
			ConvertAttributesAndVariables(defaultGridInstance);

			keyAttributesNode = defaultGridInstance.SelectSingleNode("//selection/attributes");
			if (keyAttributesNode == null)
			{
				throw new System.ApplicationException("Default Grid instance " + instancePath + " doesn´t have selection node");
			}

			// Fixed-data and primary-key attributes are removed from the template's list before it
			// is copied into the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), keyAttributesNode);

			// ImportNode is needed because a node from the template document cannot be appended to
			// the tab's document directly.
			wcNode = entityManagerTab.OwnerDocument.ImportNode(keyAttributesNode, true);
			// An existing attributes child is replaced, not merged, so the tab ends with exactly
			// the filtered template list.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(wcNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(wcNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction is copied only when the tab has none and the template has
			// Pattern/instance/transaction.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				instanceTransactionNode = defaultGridInstance.SelectSingleNode("Pattern/instance/transaction");
				if (instanceTransactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransactionNode, true));
				}
			}
		}

		/// <summary>
		/// Looks up the main transaction by name, then with a "T" prefix. It removes from the list
		/// each attribute named in the fixed data, then each primary key attribute.
		/// </summary>
		public void FixDefaultGridAttributes (XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction tra;

			tra = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (tra == null)
			{
				tra = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				foreach (XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
				{
					// MemberXmlNode returns only the first match, so one duplicate entry is
					// removed per fixed attribute.
					XmlNode xmlSameAttribute= MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (xmlSameAttribute != null)
					{
						referencedAttributesNode.RemoveChild(xmlSameAttribute);
					}
				}
			}

			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute key in tra.Structure.Root.PrimaryKey)
			{
				XmlNode attribNode;
				// Key names are built as the ObjClass.Attribute text, a hyphen and the converted
				// name, so they can be compared with the list's attribute values.
				attribNode = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + ConvertObjectName(key.Attribute.Name), referencedAttributesNode);
				if (attribNode != null)
				{
					referencedAttributesNode.RemoveChild(attribNode);
				}
			}
		}

		/// <summary>
		/// Linear search over the direct "attribute" children, using an exact, case-sensitive
		/// string compare; returns null when nothing matches.
		/// </summary>
		private XmlNode MemberXmlNode (string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode x in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == x.Attributes["attribute"].Value)
				{
					return x;
				}
			}
			return null;
		}
		/// <summary>
		/// Turns wcname into gxobject and checks that the web panel "H" plus the converted name
		/// exists. If it does not, gxobject is set to the dummy object's name and both a warning
		/// and an instance error are logged.
		/// </summary>
		public void ConvertUserDefinedTab (XmlElement levelElement, XmlElement entityManagerTab)
		{
			string wcName;
			string errorMessage;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			wcName = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			if (WebPanel.Get(currentModel, new QualifiedName("H" + wcName)) == null)
			{
				errorMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(errorMessage);
				LogInstanceError(entityManagerTab, errorMessage);
			}

			ConvertObjectAttribute(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
			// Renaming the name attribute to value must come before the element renames, because
			// it selects by the old "parameters/parameter" path.
			RenameNodesAttribute(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			// An argument that is neither an existing attribute nor an &-prefixed variable is
			// treated as an expression; it is left unchanged and only logged as an error.
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argumentValue = argument.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null && !argumentValue.StartsWith("&"))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
				}
			}

			AddElementNewFirstChild(entityManagerTab, "userDefined");
		}
		/// <summary>
		/// Always returns an empty list, so this conversion reports no obsolete objects.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects (PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
