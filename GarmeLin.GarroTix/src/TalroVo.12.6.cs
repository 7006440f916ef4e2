/*
 * Converts the tabs of an entity-manager XML instance in place into the pattern's tab format.
 * ConvertGridTab resolves the tab's transaction, makes sure every mode attribute exists and
 * renames the tab according to its web component. ConvertDefaultGridTab loads a separate base
 * instance file, lets FixDefaultGridAttributes strip attributes that are fixed by the level or
 * belong to the main transaction's primary key, then imports what is left into the tab.
 * ConvertUserDefinedTab points the tab at a web panel and turns its parameters into arguments.
 * Shared state such as currentModel and mainTransactionName is inherited from PatternImportHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix {
	internal class TalroVo : PatternImportHelper {
		/// <summary>
		/// Mode attribute names that each converted grid tab must carry.
		/// </summary>
		private static readonly string[] GridTabModes = new string[] { "Insert", "Update", "Delete", "Display" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode) {
			// An empty name is treated as the tab having no transaction node.
			string text = GetTabTransactionName(entityManagerTab);
			if (text == "") {
				string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, message);
				text = mainTransactionInKBName;
				XmlNode xmlNode = entityManagerTab.SelectSingleNode("modes");
				// Because the tab is given the main transaction in place of its own, all four
				// modes are switched off.
				foreach (string mode in GridTabModes) {
					if (xmlNode.Attributes[mode] == null) {
						XmlAttribute attribute = xmlNode.OwnerDocument.CreateAttribute(mode);
						xmlNode.Attributes.Append(attribute);
					}
					xmlNode.Attributes[mode].Value = "False";
				}
			} else {
				text = GetTransactionNameInKB(text);
			}
			SetRelatedTransactionInTab(entityManagerTab, text);
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			// On the path where the tab has its own transaction, the modes node may still be
			// missing. Any missing mode attribute is added with "False", and existing values are
			// kept.
			if (modesNode == null) {
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			foreach (string mode in GridTabModes) {
				if (modesNode.Attributes[mode] == null) {
					XmlAttribute attribute = modesNode.OwnerDocument.CreateAttribute(mode);
					attribute.Value = "False";
					modesNode.Attributes.Append(attribute);
				}
			}
			// The description takes the old name before the name is overwritten below, so this
			// must stay ahead of that step.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string defaultComponentName = oldSettingsFile.GetDefaultGridWebComponentName(mainTransactionName, text);
			string componentName = entityManagerTab.Attributes["wcname"].Value;
			// For example, a wcname equal to the default component name becomes "<default>". A
			// wcname of "CustomerGrid" that differs from the default becomes "HCustomerGrid".
			if (componentName == defaultComponentName) {
				entityManagerTab.Attributes["name"].Value = "<default>";
			} else {
				entityManagerTab.Attributes["name"].Value = "H" + componentName;
			}
			base.UpdateParameterNames(entityManagerTab, "subWorkWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransactionNameInKB(string relatedTransactionName) {
			// For example, "Invoice" that is not found in the model is returned as "TInvoice". The
			// prefixed name is returned without checking that it exists.
			if (currentModel.GetObject(new QualifiedName(relatedTransactionName)) == null) {
				relatedTransactionName = "T" + relatedTransactionName;
			}
			return relatedTransactionName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab) {
			XmlDocument xmlDocument = new XmlDocument();
			// The base instance file is resolved relative to instanceBasePath with the
			// ".GarroTix" extension appended. A missing file or selection node stops the
			// import with an exception.
			string path = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(path)) {
				throw new ApplicationException("Default Grid instance " + path + "not found");
			}
			xmlDocument.Load(path);
			// Conversion runs before the selection node is read, so the imported attributes are
			// already in converted form.
			this.ConvertAttributesAndVariables(xmlDocument);
			XmlNode xmlNode3 = xmlDocument.SelectSingleNode("//selection/attributes");
			if (xmlNode3 == null) {
				throw new ApplicationException("Default Grid instance " + path + " doesn´t have selection node");
			}
			// Removal happens in the base instance document before import, so the removed
			// attributes never reach the tab.
			this.FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), xmlNode3);
			XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(xmlNode3, true);
			// An existing attributes node is replaced whole rather than merged.
			if (entityManagerTab.SelectSingleNode("attributes") == null) {
				entityManagerTab.AppendChild(importedAttributes);
			} else {
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}
			// The transaction is copied from the base instance only when the tab has none; an
			// existing transaction is kept.
			if (entityManagerTab.SelectSingleNode("transaction") == null) {
				XmlNode xmlNode = xmlDocument.SelectSingleNode("Pattern/instance/transaction");
				if (xmlNode != null) {
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(xmlNode, true));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode) {
			// Looks up the main transaction by its plain name first and then with a "T" prefix,
			// the same fallback that GetTransactionNameInKB uses.
			Transaction transaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (transaction == null) {
				transaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			if (fixedData != null) {
				// Each fixed attribute is matched by the value of its "attribute" attribute.
				foreach (XmlNode item in fixedData.SelectNodes("attributes/attribute")) {
					XmlNode xmlNode = MemberXmlNode(item.Attributes["attribute"].Value, referencedAttributesNode);
					if (xmlNode != null) {
						referencedAttributesNode.RemoveChild(xmlNode);
					}
				}
			}
			foreach (TransactionAttribute current in transaction.Structure.Root.PrimaryKey) {
				// The key is built as the attribute class text, a hyphen and the attribute name
				// with special characters removed, to match the values stored in the selection.
				XmlNode xmlNode2 = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + base.RemoveSpecialCharacters(current.Attribute.Name), referencedAttributesNode);
				if (xmlNode2 != null) {
					referencedAttributesNode.RemoveChild(xmlNode2);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode) {
			// Returns the first match only, so when entries are duplicated each call removes just
			// one of them.
			foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute")) {
				if (attName == attributeNode.Attributes["attribute"].Value) {
					return attributeNode;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab) {
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			base.UpdateXmlNodeValue(entityManagerTab, "wcname", "gxobject");
			string objectName = base.RemoveSpecialCharacters(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The panel is looked up with the same "H" prefix that grid tab names receive.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + objectName)) == null) {
				string text = "User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property";
				// The message is built before gxobject is overwritten, so it names the original
				// object.
				string msgException = string.Format(text, entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(msgException);
				LogInstanceError(entityManagerTab, msgException);
			}
			base.UpdateXmlNodeValue(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
			// These renames must run before the loop below, which reads arguments/argument.
			base.RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			base.RenameOrCreateNode(entityManagerTab, "parameters/parameter", "argument");
			base.RenameOrCreateNode(entityManagerTab, "parameters", "arguments");
			foreach (XmlNode item in entityManagerTab.SelectNodes("arguments/argument")) {
				string text2 = item.Attributes["value"].Value;
				// A value that is neither a known attribute nor contains "&" is reported as an
				// expression. The error is logged, and conversion continues.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, text2) == null && !text2.Contains("&")) {
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", text2));
				}
			}
			base.UpdateParameterNames(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile) {
			return new List<KBObjectNameKey>();
		}
	}
}
