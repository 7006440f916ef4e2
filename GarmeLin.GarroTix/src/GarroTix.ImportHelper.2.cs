using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Converts tabs of an imported instance in place, using inherited state such as
	/// mainTransactionName, currentModel, instanceBasePath and oldSettingsFile, and inherited
	/// rename and logging helpers.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty name means the tab has no transaction node, so the main transaction is used
			// instead and all four modes are set to "False".
			string transactionName = GetTabTransactionName(entityManagerTab);
			if (transactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				transactionName = mainTransactionName;

				// Here existing mode values are overwritten, whereas the block after
				// SetRelatedTransactionInTab only adds the ones that are missing.
				XmlNode gridModeNode = entityManagerTab.SelectSingleNode("modes");
				if (gridModeNode.Attributes["Insert"] == null)
					gridModeNode.Attributes.Append(gridModeNode.OwnerDocument.CreateAttribute("Insert"));
				gridModeNode.Attributes["Insert"].Value = "False";
				if (gridModeNode.Attributes["Update"] == null)
					gridModeNode.Attributes.Append(gridModeNode.OwnerDocument.CreateAttribute("Update"));
				gridModeNode.Attributes["Update"].Value = "False";
				if (gridModeNode.Attributes["Delete"] == null)
					gridModeNode.Attributes.Append(gridModeNode.OwnerDocument.CreateAttribute("Delete"));
				gridModeNode.Attributes["Delete"].Value = "False";
				if (gridModeNode.Attributes["Display"] == null)
					gridModeNode.Attributes.Append(gridModeNode.OwnerDocument.CreateAttribute("Display"));
				gridModeNode.Attributes["Display"].Value = "False";
			}
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// If the tab has no modes element, an empty one is created. Each missing mode
			// attribute is then added as "False", and values already present, including those
			// forced above, are kept.
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			if (modesNode.Attributes["Insert"] == null)
			{
				XmlAttribute insertAttr = modesNode.OwnerDocument.CreateAttribute("Insert");
				insertAttr.Value = "False";
				modesNode.Attributes.Append(insertAttr);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				XmlAttribute updateAttr = modesNode.OwnerDocument.CreateAttribute("Update");
				updateAttr.Value = "False";
				modesNode.Attributes.Append(updateAttr);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				XmlAttribute deleteAttr = modesNode.OwnerDocument.CreateAttribute("Delete");
				deleteAttr.Value = "False";
				modesNode.Attributes.Append(deleteAttr);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				XmlAttribute displayAttr = modesNode.OwnerDocument.CreateAttribute("Display");
				displayAttr.Value = "False";
				modesNode.Attributes.Append(displayAttr);
			}

			// The original name is saved as the description before the name is rewritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// If the web component name equals the default tab name that the old settings give for
			// this pair of transactions, the tab is named "<default>". Otherwise it becomes "H"
			// plus the component name, so "Orders" becomes "HOrders".
			string defaultTabName = oldSettingsFile.GetDefaultTabName(mainTransactionName, transactionName);
			string wcName = entityManagerTab.Attributes["wcname"].Value;
			if (wcName == defaultTabName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + wcName;
			}
			// The element is renamed last, after every edit made through entityManagerTab.
			RenameElement(entityManagerTab, "subWorkWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defExportDoc = new XmlDocument();
			// With no resolver, loading the file does not fetch external entities or DTDs.
			defExportDoc.XmlResolver = null;
			// The file name is the baseinstance value plus the ".GarroTix" extension
			// under instanceBasePath, e.g. "Grid1" becomes
			// "<instanceBasePath>/Grid1.GarroTix".
			string path = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			// A missing file stops the conversion with an exception, so the tab is never left
			// without selection attributes.
			if (File.Exists(path))
			{
				defExportDoc.Load(path);
			}
			else
			{
				throw new ApplicationException("Default Grid instance " + path + "not found");
			}

			// The loaded document is converted before its selection attributes are read, trimmed
			// and copied into the tab.
			ConvertAttributesAndVariables(defExportDoc);

			XmlNode selectionAttributes = defExportDoc.SelectSingleNode("//selection/attributes");
			if (selectionAttributes == null)
			{
				throw new ApplicationException("Default Grid instance " + path + " doesn´t have selection node");
			}
			// Before copying, the selection drops any attribute fixed at the level and any primary
			// key attribute of the main transaction.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributes);

			// ImportNode copies the node into the tab's own document, because a node owned by
			// another XmlDocument cannot be appended directly. An existing attributes child is
			// replaced, so the tab never ends up with two.
			XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionAttributes, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(importedAttributes);
			else
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));

			// The file's transaction node is copied only when the tab has none. If the file has
			// none either, the tab stays without one.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transactionNode = defExportDoc.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its name first and then by "T" plus the name,
			// so "Order" is tried before "TOrder".
			Transaction tx = currentModel.Get<Transaction>(new QualifiedName(mainTransactionName));
			if (tx == null)
				tx = currentModel.Get<Transaction>(new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				// For each fixed attribute, at most one entry is removed: the first whose
				// attribute value matches. Values with no match are ignored.
				foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode node = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (node != null)
						referencedAttributesNode.RemoveChild(node);
				}
			}

			foreach (TransactionAttribute txAtt in tx.Structure.Root.PrimaryKey)
			{
				// The key is the attribute class name, a hyphen and the normalized qualified name,
				// matching the form compared in MemberXmlNode.
				XmlNode node = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + NormalizeName(txAtt.QualifiedName.ToString()), referencedAttributesNode);
				if (node != null)
					referencedAttributesNode.RemoveChild(node);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Returns the first "attribute" child whose "attribute" value equals attName exactly,
			// comparing case by case, or null if none does.
			foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == att.Attributes["attribute"].Value)
				{
					return att;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// wcname is renamed to gxobject before the lookup, so every later step reads gxobject.
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string wcname = NormalizeName(entityManagerTab.Attributes["gxobject"].Value);
			// The object is looked up as "H" plus the normalized name. If it is absent, gxobject
			// is set to the string form of _dummyWebPanelObject, and the message is logged both as
			// a warning and as an instance error.
			KBObject GXObject = currentModel.Get(new QualifiedName("H" + wcname));
			if (GXObject == null)
			{
				string msg = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(msg);
				LogInstanceError(entityManagerTab, msg);
			}
			// The reference is converted after the fallback, so it sees either the original value
			// or the dummy one.
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The parameters are reshaped in this order: the name attribute becomes value, each
			// parameter becomes argument, and parameters becomes arguments. The loop below depends
			// on these final names.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameElements(entityManagerTab, "parameters/parameter", "argument");
			RenameElements(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode parameter in entityManagerTab.SelectNodes("arguments/argument"))
			{
				// An argument that names a model object is accepted. One without "&" is logged as
				// an expression error, and one that contains "&" but is not found passes without a
				// message.
				string argument = parameter.Attributes["value"].Value;
				KBObject objArg = currentModel.Get(argument);
				if (objArg != null)
				{
					continue;
				}
				if (!argument.Contains("&"))
				{
					string msg = "Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table";
					string warning = string.Format(msg, argument);
					LogInstanceError(entityManagerTab, warning);
				}
			}
			// The element is renamed only after the arguments have been checked under their new
			// names.
			RenameElement(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// The list is always empty, so no object is reported as obsolete for any instance.
			return new List<KBObjectNameKey>();
		}
	}
}
