/*
 * Converts an old instance's entity-manager tab elements, in place, into new tab elements. A grid
 * tab becomes "subWorkWith", and a user-defined tab becomes "userDefined" with its parameters
 * turned into arguments. A default grid tab takes its attribute list from a separate base instance
 * file. The methods share the class state mainTransactionName, currentModel, instanceBasePath,
 * oldSettingsFile and _dummyWebPanelObject. In ConvertDefaultGridTab the base file is loaded and
 * converted, then FixDefaultGridAttributes trims its selection using MemberXmlNode, and only then
 * is the selection imported into the tab. GetObsoleteObjects reports nothing.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Turns a grid tab into a subWorkWith element that keeps its related transaction, modes,
		/// description and web component name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);
			// A tab without its own transaction falls back to the main transaction, and a warning
			// is logged on the instance.
			if (transactionName == string.Empty)
			{
				string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, message);
				transactionName = (string)mainTransactionName;

				// Each mode attribute is created when absent and then set to "False", so the
				// fallback tab allows no insert, update, delete or display.
				XmlNode modes = entityManagerTab.SelectSingleNode("modes");
				if (modes.Attributes["Insert"] == null)
				{
					XmlAttribute modesInsertAtt = modes.OwnerDocument.CreateAttribute("Insert");
					modes.Attributes.Append(modesInsertAtt);
				}
				modes.Attributes["Insert"].Value = "False";

				if (modes.Attributes["Update"] == null)
				{
					XmlAttribute modesUpdateAtt = modes.OwnerDocument.CreateAttribute("Update");
					modes.Attributes.Append(modesUpdateAtt);
				}
				modes.Attributes["Update"].Value = "False";

				if (modes.Attributes["Delete"] == null)
				{
					XmlAttribute modesDeleteAtt = modes.OwnerDocument.CreateAttribute("Delete");
					modes.Attributes.Append(modesDeleteAtt);
				}
				modes.Attributes["Delete"].Value = "False";

				if (modes.Attributes["Display"] == null)
				{
					XmlAttribute modesDisplayAtt = modes.OwnerDocument.CreateAttribute("Display");
					modes.Attributes.Append(modesDisplayAtt);
				}
				modes.Attributes["Display"].Value = "False";
			}
			// The transaction is set before the name is rewritten below, because the default name
			// lookup takes this same transaction name.
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}

			if (modesNode.SelectNodes("Insert") == null)
			{
				XmlAttribute modesNodeInsertAtt = modesNode.OwnerDocument.CreateAttribute("Insert");
				modesNodeInsertAtt.Value = "False";
				modesNode.Attributes.Append(modesNodeInsertAtt);
			}
			if (modesNode.SelectNodes("Update") == null)
			{
				XmlAttribute modesNodeUpdateAtt = modesNode.OwnerDocument.CreateAttribute("Update");
				modesNodeUpdateAtt.Value = "False";
				modesNode.Attributes.Append(modesNodeUpdateAtt);
			}
			if (modesNode.SelectNodes("Delete") == null)
			{
				XmlAttribute modesNodeDeleteAtt = modesNode.OwnerDocument.CreateAttribute("Delete");
				modesNodeDeleteAtt.Value = "False";
				modesNode.Attributes.Append(modesNodeDeleteAtt);
			}
			if (modesNode.SelectNodes("Display") == null)
			{
				XmlAttribute modesNodeDisplayAtt = modesNode.OwnerDocument.CreateAttribute("Display");
				modesNodeDisplayAtt.Value = "False";
				modesNode.Attributes.Append(modesNodeDisplayAtt);
			}

			// The description copies the old name here, because a few lines down the name is
			// overwritten.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string defaultWebComponentName = oldSettingsFile.GetDefaultGridTabName(mainTransactionName, transactionName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			// A web component name that differs from the settings default becomes "H" plus that
			// name, so "OrderLines" gives "HOrderLines"; a name equal to the default becomes
			// "<default>".
			if (webComponentName != defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			// The element is renamed last, after every attribute change on it is done.
			RenameNode(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Fills a default grid tab's attributes from the selection of the base instance named by
		/// its "baseinstance" attribute, and adds that instance's transaction when the tab has
		/// none.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceXmlDocument = new XmlDocument();
			// The base instance file is found by its name plus the ".GarroTix" extension under the
			// instance base path. A missing file stops the whole conversion with an exception.
			string instanceFullPath = Path.Combine(this.instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(instanceFullPath))
			{
				throw new ApplicationException("Default Grid instance " + instanceFullPath + "not found");
			}
			instanceXmlDocument.Load(instanceFullPath);
			// Conversion runs on the loaded document before its selection is read, so the removals
			// and the import below work on converted content.
			ConvertAttributesAndVariables(instanceXmlDocument);

			XmlNode current = instanceXmlDocument.SelectSingleNode("//selection/attributes");
			if (current == null)
			{
				throw new ApplicationException("Default Grid instance " + instanceFullPath + " doesn´t have selection node");
			}
			// Fixed-data and primary-key attributes are removed from the base selection before it
			// is copied into the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), current);

			// ImportNode makes a deep copy owned by the tab's document, which is required before a
			// node from another document can be appended or swapped in.
			XmlNode insertedAttribute = entityManagerTab.OwnerDocument.ImportNode(current, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(insertedAttribute);
			}
			else
			{
				// An existing attributes element is replaced whole rather than merged.
				entityManagerTab.ReplaceChild(insertedAttribute, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction already on the tab is kept, and a base instance without one adds
			// nothing.
			if (entityManagerTab.SelectSingleNode("transaction") != null)
			{
				return;
			}
			XmlNode transaction = instanceXmlDocument.SelectSingleNode("Pattern/instance/transaction");
			if (transaction == null)
			{
				return;
			}
			entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
		}

		/// <summary>
		/// Removes from the selection each attribute that the view's fixed data names, and each
		/// primary key attribute of the main transaction, which is looked up first by its plain
		/// name and then with a "T" prefix.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transaction = Transaction.Get(this.currentModel, new QualifiedName((string)mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(this.currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				// Fixed-data entries are compared against the selection's "attribute" values
				// exactly as written, with no name conversion.
				foreach (XmlNode xmlElement in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode attributeNode = MemberXmlNode(xmlElement.Attributes["attribute"].Value, referencedAttributesNode);
					if (attributeNode != null)
					{
						referencedAttributesNode.RemoveChild(attributeNode);
					}
				}
			}

			foreach (TransactionAttribute transactionAttribute in transaction.Structure.Root.PrimaryKey)
			{
				Guid attribute = ObjClass.Attribute;
				// Key attributes are matched by the ObjClass.Attribute GUID, a hyphen, and the
				// converted attribute name, so key "X" matches "<guid>-" plus ConvertName("X").
				XmlNode attributeNode = MemberXmlNode(attribute.ToString() + "-" + ConvertName(transactionAttribute.Attribute.Name), referencedAttributesNode);
				if (attributeNode != null)
				{
					referencedAttributesNode.RemoveChild(attributeNode);
				}
			}
		}

		/// <summary>
		/// Scans the direct "attribute" children in document order and returns the first whose
		/// "attribute" value matches exactly, or null when none does.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode node in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == node.Attributes["attribute"].Value)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Turns a user-defined tab into a userDefined element that points at a web panel and
		/// passes its parameters as arguments.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string tabCode = ConvertName(entityManagerTab.Attributes["gxobject"].Value);
			// The panel is looked up as "H" plus the converted name; when it is absent, the dummy
			// panel's name is used and both a warning and an instance error are logged.
			if (WebPanel.Get(this.currentModel, new QualifiedName("H" + tabCode)) == null)
			{
				string messages = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(messages);
				LogInstanceError(entityManagerTab, messages);
			}

			// The object reference is converted after any swap to the dummy name, so the stored
			// name is the one that gets converted.
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			RenameChildAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			// The parameter elements are renamed before their parent, because this path still
			// needs the old "parameters" name to find them.
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			// An argument is accepted if it names a model attribute or starts with "&"; any other
			// value is logged as an expression the user must check.
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = argument.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, value) != null)
				{
					continue;
				}
				if (value.StartsWith("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
			}

			RenameNode(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns a new empty list, so this importer marks no objects as obsolete.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			List<KBObjectNameKey> list = new List<KBObjectNameKey>();
			return list;
		}
	}
}
