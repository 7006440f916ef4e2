/*
 * Converts the tabs of an entity manager level from an older instance XML layout into grid,
 * default-grid and user-defined tab elements, editing the passed XmlElement in place.
 * ConvertGridTab resolves the tab's transaction, fills in its modes, sets its description and name
 * and renames it to subWorkWith. ConvertDefaultGridTab loads the referenced base instance file and
 * copies its selection attributes into the tab, after FixDefaultGridAttributes, with
 * MemberXmlNode's help, strips fixed-data and main primary key attributes. ConvertUserDefinedTab
 * points the tab at a web panel and turns parameters into arguments. All of them read shared
 * fields such as mainTransactionName, currentModel and instanceBasePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);
			// An empty name means the tab carries no transaction, so the main transaction is used
			// and a warning is logged.
			if (transactionName == "")
			{
				string message = string.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
				LogInstanceWarning(entityManagerTab, message);
				transactionName = mainTransactionName;

				XmlNode gridModeNode = entityManagerTab.SelectSingleNode("modes");
				if (gridModeNode.Attributes["Insert"] == null)
				{
					XmlAttribute insertAttribute = gridModeNode.OwnerDocument.CreateAttribute("Insert");
					gridModeNode.Attributes.Append(insertAttribute);
				}
				// In this fallback every mode is forced to False, even when the attribute already
				// held another value.
				gridModeNode.Attributes["Insert"].Value = "False";
				if (gridModeNode.Attributes["Update"] == null)
				{
					XmlAttribute updateAttribute = gridModeNode.OwnerDocument.CreateAttribute("Update");
					gridModeNode.Attributes.Append(updateAttribute);
				}
				gridModeNode.Attributes["Update"].Value = "False";
				if (gridModeNode.Attributes["Delete"] == null)
				{
					XmlAttribute deleteAttribute = gridModeNode.OwnerDocument.CreateAttribute("Delete");
					gridModeNode.Attributes.Append(deleteAttribute);
				}
				gridModeNode.Attributes["Delete"].Value = "False";
				if (gridModeNode.Attributes["Display"] == null)
				{
					XmlAttribute displayAttribute = gridModeNode.OwnerDocument.CreateAttribute("Display");
					gridModeNode.Attributes.Append(displayAttribute);
				}
				gridModeNode.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// Unlike the fallback above, this pass only adds missing mode attributes as False and
			// keeps any values already present.
			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}
			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute insertGridAttribute = modes.OwnerDocument.CreateAttribute("Insert");
				insertGridAttribute.Value = "False";
				modes.Attributes.Append(insertGridAttribute);
			}
			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute updateGridAttribute = modes.OwnerDocument.CreateAttribute("Update");
				updateGridAttribute.Value = "False";
				modes.Attributes.Append(updateGridAttribute);
			}
			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute deleteGridAttribute = modes.OwnerDocument.CreateAttribute("Delete");
				deleteGridAttribute.Value = "False";
				modes.Attributes.Append(deleteGridAttribute);
			}
			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute displayGridAttribute = modes.OwnerDocument.CreateAttribute("Display");
				displayGridAttribute.Value = "False";
				modes.Attributes.Append(displayGridAttribute);
			}

			// Description must take the old name before the name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// When wcname equals the default grid tab name from the old settings the tab gets
			// "<default>"; otherwise it is prefixed with "H", so wcname "Orders" gives "HOrders".
			string oldComplexTable = GetDefaultGridTabName(oldSettingsFile, mainTransactionName, transactionName);
			string complexTable = entityManagerTab.Attributes["wcname"].Value;
			if (!complexTable.Equals(oldComplexTable))
			{
				entityManagerTab.Attributes["name"].Value = "H" + complexTable;
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}

			RenameElement(entityManagerTab, "subWorkWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceXml = new XmlDocument();
			// The base instance file is looked up beside the other instances with a ".GarroTix"
			// extension, for example "Customers" becomes "<instanceBasePath>\Customers.GarroTix".
			string instanceFullName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(instanceFullName))
			{
				throw new ApplicationException("Default Grid instance " + instanceFullName + "not found");
			}

			// Attribute and variable names in the base instance are converted before its selection
			// attributes are compared with converted names from the fixed data and primary key.
			instanceXml.Load(instanceFullName);
			ConvertAttributesAndVariables(instanceXml);

			XmlNode selectionAttributes = instanceXml.SelectSingleNode("//selection/attributes");
			if (selectionAttributes == null)
			{
				throw new ApplicationException("Default Grid instance " + instanceFullName + " doesn´t have selection node");
			}

			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributes);
			// ImportNode is needed because the node belongs to the base instance document;
			// inserting it directly into the tab's document would throw.
			XmlNode newNode = entityManagerTab.OwnerDocument.ImportNode(selectionAttributes, true);

			// An existing attributes child is replaced, so the tab ends up with exactly one copy
			// taken from the base instance.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(newNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(newNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction already on the tab wins; only a tab without one takes the base
			// instance's transaction.
			if (entityManagerTab.SelectSingleNode("transaction") != null)
			{
				return;
			}

			XmlNode transaction = instanceXml.SelectSingleNode("Pattern/instance/transaction");
			if (transaction != null)
			{
				entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its name first, then with a "T" prefix.
			Transaction mainTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransaction == null)
			{
				mainTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				// Attributes already listed in the level's fixed data are dropped from the
				// selection, matched by their exact "attribute" value.
				foreach (XmlNode attributeNode in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode foundAttributeNode = MemberXmlNode(attributeNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (foundAttributeNode != null)
					{
						referencedAttributesNode.RemoveChild(foundAttributeNode);
					}
				}
			}

			foreach (TransactionAttribute primaryKeyAttribute in ((TransactionLevel)mainTransaction.Structure.Root).PrimaryKey)
			{
				// The lookup key is the ObjClass.Attribute name, a hyphen and the converted
				// attribute name, the same form the selection entries carry after conversion.
				XmlNode foundPkAttributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertName(primaryKeyAttribute.Attribute.Name), referencedAttributesNode);
				if (foundPkAttributeNode != null)
				{
					referencedAttributesNode.RemoveChild(foundPkAttributeNode);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Comparison is ordinal and case-sensitive and returns the first match, so each call
			// removes at most one duplicate entry; null means no match.
			foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName.Equals(att.Attributes["attribute"].Value))
				{
					return att;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// The rename has to happen first because the next lines read gxobject.
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string webPanelName = ConvertName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The web panel is expected under the converted name with an "H" prefix; if it is
			// missing, the message keeps the original name and gxobject is pointed at the dummy
			// web panel.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
			{
				string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// Order matters: parameter attributes are renamed while the elements are still called
			// parameter, then the elements, then their parent, so each XPath still matches.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameElements(entityManagerTab, "parameters/parameter", "argument");
			RenameElements(entityManagerTab, "parameters", "arguments");

			// An argument naming a model attribute or starting with "&" (a variable) is accepted;
			// any other value is treated as an expression and logged as an instance error.
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = argument.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) != null)
				{
					continue;
				}
				if (value.StartsWith("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
			}

			// The tab element is renamed only after all child edits that select relative to it are
			// done.
			RenameElement(entityManagerTab, "userDefined");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// An empty list means this conversion reports no knowledge base objects as obsolete.
			return new System.Collections.Generic.List<KBObjectNameKey>();
		}
	}
}
