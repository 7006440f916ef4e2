/*
 * Converts tab elements of an entity-manager instance into the new pattern's XML shape, editing
 * the passed elements in place. ConvertGridTab sets the tab's related transaction, ensures an
 * Insert/Update/Delete/Display modes element and renames the tab to "<default>" or an "H"-prefixed
 * web component name. ConvertDefaultGridTab loads a referenced instance file from
 * instanceBasePath, prunes its selection attributes through FixDefaultGridAttributes and
 * MemberXmlNode, and copies them into the tab. ConvertUserDefinedTab maps a web panel tab onto
 * gxobject and arguments, logging missing panels and expression arguments.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Relies on fields inherited from PatternImportHelper, such as currentModel,
	/// mainTransactionName and instanceBasePath, which must be set before any conversion method is
	/// called.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionNameInKB;
			string defaultWebComponentName;
			string webComponentName;
			XmlNode modesNode;
			// Both loops below use these four mode names.
			string[] modeNames = new string[] { "Insert", "Update", "Delete", "Display" };
			transactionNameInKB = GetTabTransactionName(entityManagerTab);
			// An empty name means the tab has no transaction of its own. The main transaction is
			// used instead, and every mode on an existing modes element is forced to "False",
			// creating any missing attribute first.
			if (transactionNameInKB == "")
			{
				// Expects the tab to carry name and wcname attributes, and the view node to carry
				// name.
				string message = string.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
				LogInstanceWarning(entityManagerTab, message);
				transactionNameInKB = mainTransactionInKBName;
				XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				if (tabModesNode != null)
				{
					foreach (string modeName in modeNames)
					{
						if (tabModesNode.Attributes[modeName] == null)
						{
							tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute(modeName));
						}
						tabModesNode.Attributes[modeName].Value = "False";
					}
				}
			}
			else
			{
				// For example, "Customer" becomes "TCustomer" when the model has no transaction
				// named "Customer".
				transactionNameInKB = GetTransactionNameInKB(transactionNameInKB);
			}
			SetRelatedTransactionInTab(entityManagerTab, transactionNameInKB);
			// Only missing mode attributes are added here, with "False". Existing values are kept,
			// including those forced above, and a missing modes element is created first.
			modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			foreach (string modeName in modeNames)
			{
				if (modesNode.Attributes[modeName] == null)
				{
					XmlAttribute modeAttribute = modesNode.OwnerDocument.CreateAttribute(modeName);
					modeAttribute.Value = "False";
					modesNode.Attributes.Append(modeAttribute);
				}
			}
			// Description takes the old name before name is overwritten below; swapping these
			// steps would lose it.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			defaultWebComponentName = oldSettingsFile.GetElementAttribute(mainTransactionName, transactionNameInKB);
			webComponentName = entityManagerTab.Attributes["wcname"].Value;
			// For example, a wcname of "Orders" that differs from the settings file's default
			// becomes the name "HOrders".
			if (webComponentName == defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}
			RenameElement(entityManagerTab, "subWorkWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			// Looks in the model with an empty module. When nothing is found, it returns the
			// "T"-prefixed name without checking that it exists.
			if (Transaction.Get(currentModel, new QualifiedName("", relatedTransactionName)) == null)
			{
				relatedTransactionName = "T" + relatedTransactionName;
			}
			return relatedTransactionName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument xmlDocument;
			string referencedInstanceFullPath;
			XmlNode xmlNode, importedAttributes, transactionNode;
			xmlDocument = new XmlDocument();
			// For example, baseinstance "Grid1" resolves to
			// instanceBasePath\Grid1.GarroTix.
			referencedInstanceFullPath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(referencedInstanceFullPath))
			{
				throw new ApplicationException("Default Grid instance " + referencedInstanceFullPath + "not found");
			}
			// The loaded file is only read. Removals made later apply to this in-memory copy.
			xmlDocument.Load(referencedInstanceFullPath);
			// Runs on the whole loaded document before its selection attributes are read.
			this.ConvertAttributesAndVariables(xmlDocument);
			// Takes the first selection/attributes node anywhere in the referenced document;
			// without one, conversion stops with an exception.
			xmlNode = xmlDocument.SelectSingleNode("//selection/attributes");
			if (xmlNode == null)
			{
				throw new ApplicationException("Default Grid instance " + referencedInstanceFullPath + " doesn´t have selection node");
			}
			this.FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), xmlNode);
			// ImportNode deep-copies the pruned node into the tab's document. It then replaces any
			// existing attributes child or is appended.
			importedAttributes = entityManagerTab.OwnerDocument.ImportNode(xmlNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(importedAttributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}
			// The referenced instance's transaction is copied only when the tab has none, so a
			// tab's own transaction wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				transactionNode = xmlDocument.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			IEnumerator<TransactionAttribute> enumerator;
			Transaction memberByName;
			IEnumerator enumerator1;
			XmlNode xmlNodes;
			// Tries the plain name, then the "T"-prefixed one. The primary-key pass below needs
			// one of them to exist.
			memberByName = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (memberByName == null)
			{
				memberByName = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			// First pass: drops each referenced attribute whose "attribute" value equals a
			// fixedData attribute's value. A null fixedData skips this pass.
			if (fixedData != null)
			{
				enumerator1 = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
				try
				{
					while (enumerator1.MoveNext())
					{
						XmlNode item = (XmlNode)enumerator1.Current;
						xmlNodes = this.MemberXmlNode(item.Attributes["attribute"].Value, referencedAttributesNode);
						if (xmlNodes == null)
						{
							continue;
						}
						// MemberXmlNode returns only the first match, so only one node is removed
						// per fixedData entry.
						referencedAttributesNode.RemoveChild(xmlNodes);
					}
				}
				finally
				{
					IDisposable disposable = enumerator1 as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			// Second pass: drops the main transaction's root-level key attributes. Keys are built
			// as the ObjClass.Attribute GUID, a hyphen and the escaped name, e.g.
			// "<guid>-CustomerId".
			enumerator = memberByName.Structure.Root.PrimaryKey.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TransactionAttribute current = enumerator.Current;
					Guid attribute = ObjClass.Attribute;
					XmlNode xmlNodes3 = this.MemberXmlNode(string.Concat(attribute.ToString(), "-", this.EscapeName(current.Attribute.Name)), referencedAttributesNode);
					if (xmlNodes3 == null)
					{
						continue;
					}
					referencedAttributesNode.RemoveChild(xmlNodes3);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Scans only direct "attribute" children with a case-sensitive exact comparison. It
			// returns the first match or null, and each child must have an "attribute" attribute.
			IEnumerator enumerator = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode item = (XmlNode)enumerator.Current;
					if (attName != item.Attributes["attribute"].Value)
					{
						continue;
					}
					return item;
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string message;
			IEnumerator enumerator;
			// Copies the name into description before later renames, as in ConvertGridTab.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			string str = this.EscapeName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The panel is looked up as "H" plus the escaped gxobject. When it is missing,
			// gxobject takes the dummy panel's name, so the link below uses the dummy.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + str)) == null)
			{
				message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}
			this.LinkToRelatedKBObject(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// These run in this order because the first two address "parameters/parameter", which
			// would no longer match once "parameters" is renamed.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameElements(entityManagerTab, "parameters/parameter", "argument");
			RenameElements(entityManagerTab, "parameters", "arguments");
			// An argument value that is neither a model attribute nor starts with "&" is logged as
			// an expression error. The argument is still kept.
			enumerator = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string item = ((XmlNode)enumerator.Current).Attributes["value"].Value;
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, item) != null)
					{
						continue;
					}
					if (item.StartsWith("&"))
					{
						continue;
					}
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", item));
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Renames the tab last, after every lookup by child path is done.
			RenameElement(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// Always returns an empty list, so no objects are reported obsolete for any instance.
			return new List<KBObjectNameKey>();
		}
	}

}
