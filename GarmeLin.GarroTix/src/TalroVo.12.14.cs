/*
 * Rewrites tab elements of a pattern instance XML in place so they fit the import document,
 * resolving transaction and web panel names against the current model and logging warnings or
 * errors on the instance when a reference cannot be matched. Grid tabs get a resolved transaction,
 * a full set of mode attributes and a computed name, while default grid tabs copy their attribute
 * selection from a sibling instance file and user-defined tabs turn their parameters into
 * arguments. ConvertDefaultGridTab calls FixDefaultGridAttributes before importing the selection.
 * Model, names, paths and the target document all come from state inherited from
 * PatternImportHelper.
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
using System.Xml;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// The transaction name is resolved first because it feeds both SetRelatedTransactionInTab
		/// and the default web component name computed further down.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transName;
			XmlNode modeNode;
			transName = GetTabTransactionName(entityManagerTab);
			// With no transaction given, the tab falls back to the main transaction and all four
			// modes are forced to "False", whatever values they held before.
			if (transName == "")
			{
				string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, message);
				transName = (string)mainTransactionInKBName;
				XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" })
				{
					if (tabModesNode.Attributes[mode] == null)
					{
						tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute(mode));
					}
					tabModesNode.Attributes[mode].Value = "False";
				}
			}
			else
			{
				transName = GetTransactionNameInKB(transName);
			}

			SetRelatedTransactionInTab(entityManagerTab, transName);

			// This pass only adds missing modes as "False" and keeps existing values, so a tab
			// that named its own transaction keeps its mode settings.
			modeNode = entityManagerTab.SelectSingleNode("modes");
			if (modeNode == null)
			{
				modeNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modeNode);
			}
			foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" })
			{
				if (modeNode.Attributes[mode] == null)
				{
					XmlAttribute modeAttribute = modeNode.OwnerDocument.CreateAttribute(mode);
					modeAttribute.Value = "False";
					modeNode.Attributes.Append(modeAttribute);
				}
			}

			// The description must be copied before the name is overwritten below, or the original
			// name would be lost.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// String.Replace swaps every occurrence. For example, with oldSettingsFile
			// "XCustomer", mainTransactionName "Customer" and transName "TCustomer", the expected
			// name is "XTCustomer".
			string defaultWebComponentName = (string)oldSettingsFile.Replace(mainTransactionName, transName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			// A tab whose wcname equals the computed name becomes "<default>". Any other tab is
			// named "H" plus its wcname, so "Orders" becomes "HOrders".
			if (webComponentName == defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}

			entityManagerTab.AppendChild(patternImportDocument.CreateElement("subWorkWith"));
		}
		/// <summary>
		/// Looks the name up unqualified, and if nothing is found returns it with a "T" prefix
		/// without checking that the prefixed name exists. For example, a missing "Customer" yields
		/// "TCustomer".
		/// </summary>
		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			if (Transaction.Get(currentModel, new QualifiedName("", relatedTransactionName)) == null)
			{
				relatedTransactionName = "T" + relatedTransactionName;
			}
			return relatedTransactionName;
		}
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultGridInstanceDo = new XmlDocument();
			// A null resolver keeps Load from fetching external DTDs or entities.
			defaultGridInstanceDo.XmlResolver = null;

			// The base instance name refers to a sibling file with the ".GarroTix"
			// extension.
			string defaultGridInstance = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			if (File.Exists(defaultGridInstance))
			{
				defaultGridInstanceDo.Load(defaultGridInstance);
				ConvertAttributesAndVariables(defaultGridInstanceDo);

				XmlNode defaultGridInstanceRefAttributes = defaultGridInstanceDo.SelectSingleNode("//selection/attributes");
				if (defaultGridInstanceRefAttributes != null)
				{
					// The selection is trimmed before it is imported, so the copy placed in the
					// tab already lacks the fixed and key attributes.
					FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), defaultGridInstanceRefAttributes);

					// A deep ImportNode is needed because nodes from another XmlDocument cannot be
					// appended directly.
					XmlNode referencedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(defaultGridInstanceRefAttributes, true);
					if (entityManagerTab.SelectSingleNode("attributes") == null)
					{
						entityManagerTab.AppendChild(referencedAttributesNode);
					}
					else
					{
						entityManagerTab.ReplaceChild(referencedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
					}

					// A transaction is copied from the base instance only when the tab has none,
					// so an explicit one takes precedence.
					if (entityManagerTab.SelectSingleNode("transaction") == null)
					{
						XmlNode transactionNode = defaultGridInstanceDo.SelectSingleNode("Pattern/instance/transaction");
						if (transactionNode != null)
						{
							entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
						}
					}
				}
				else
				{
					throw new System.ApplicationException("Default Grid instance " + defaultGridInstance + " doesn´t have selection node");
				}
			}
			else
			{
				throw new System.ApplicationException("Default Grid instance " + defaultGridInstance + "not found");
			}
		}
		/// <summary>
		/// Removes from the selection each attribute listed in fixedData, then each primary key
		/// attribute of the main transaction's root level. The transaction is looked up by its
		/// plain name and then with a "T" prefix.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transaction = (Transaction)Transaction.Get(currentModel, new QualifiedName((string)mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode referencedAttribute = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (referencedAttribute != null)
					{
						referencedAttributesNode.RemoveChild(referencedAttribute);
					}
				}
			}

			foreach (TransactionAttribute transAttribute in transaction.Structure.Root.PrimaryKey)
			{
				// Keys are matched in the form of the ObjClass.Attribute text, a "-" and the name.
				XmlNode newReferencedAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetWebPanelNameInKB(transAttribute.Attribute.ToString()),
																	referencedAttributesNode);
				if (newReferencedAttribute != null)
				{
					referencedAttributesNode.RemoveChild(newReferencedAttribute);
				}
			}
		}
		/// <summary>
		/// Linear search returning the first child whose "attribute" value equals attName exactly,
		/// or null when none match.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attributeNode.Attributes["attribute"].Value)
					return attributeNode;
			}
			return null;
		}


		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string webPanelName = GetWebPanelNameInKB(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// Existence is checked under the "H"-prefixed name. If it is absent, gxobject is
			// replaced by the dummy object and the problem is logged both as a warning and as an
			// instance error.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
			{
				string message = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());

				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The parameter attribute is renamed before the nodes are, because the later paths and
			// the loop below use the new names.
			RenameNodesAttribute(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			// Arguments that name a model attribute or contain "&" pass. Any other argument is
			// kept but logged as an expression error.
			foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string arg = argumentNode.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, arg) != null)
				{
					continue;
				}
				if (arg.Contains("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", arg));
			}
			entityManagerTab.AppendChild(patternImportDocument.CreateElement("userDefined"));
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
