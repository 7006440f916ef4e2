/*
 * Converts the tab elements of a pattern instance's XML during import, editing them in place,
 * using shared fields such as mainTransactionName, currentModel, oldSettingsFile and
 * instanceBasePath. Grid tabs get a related transaction, a modes node with four mode flags, a
 * description and a new name. Default grid tabs take their attribute list from a separate base
 * instance file, after dropping fixed-data and primary-key attributes. User-defined tabs have
 * wcname moved to gxobject, which is checked against the model's web panels and replaced by a
 * dummy panel when none is found. Problems found in the data are logged, not thrown, except when
 * the base instance file or its selection node is missing.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Genexus = Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using System;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Points the tab at a transaction and makes sure all four mode flags exist. It copies the
		/// old name into description and then renames the tab, so description must be set before
		/// name is overwritten.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);
			// An empty name from GetTabTransactionName means the tab names no transaction. The tab
			// then uses the main transaction, and Insert, Update, Delete and Display are all
			// forced to False, with each attribute created if it is absent.
			if (transactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value
				 + " Tab Code: " + entityManagerTab.Attributes["name"].Value
				 + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
				 + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				transactionName = (string)mainTransactionName;

				XmlNode subWorkWith = entityManagerTab.SelectSingleNode("modes");
				if (subWorkWith.Attributes["Insert"] == null)
				{
					subWorkWith.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Insert"));
				}
				subWorkWith.Attributes["Insert"].Value = "False";
				if (subWorkWith.Attributes["Update"] == null)
				{
					subWorkWith.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Update"));
				}
				subWorkWith.Attributes["Update"].Value = "False";
				if (subWorkWith.Attributes["Delete"] == null)
				{
					subWorkWith.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Delete"));
				}
				subWorkWith.Attributes["Delete"].Value = "False";
				if (subWorkWith.Attributes["Display"] == null)
				{
					subWorkWith.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Display"));
				}
				subWorkWith.Attributes["Display"].Value = "False";
			}

			this.SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// On the normal path the modes node may be missing. It is created, and only absent
			// flags default to False, so values already present are kept.
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}

			if (modesNode.Attributes["Insert"] == null)
			{
				XmlAttribute modesNodeAttInsert = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
				modesNodeAttInsert.Value = "False";
				modesNode.Attributes.Append(modesNodeAttInsert);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				XmlAttribute modesNodeAttUpdate = entityManagerTab.OwnerDocument.CreateAttribute("Update");
				modesNodeAttUpdate.Value = "False";
				modesNode.Attributes.Append(modesNodeAttUpdate);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				XmlAttribute modesNodeAttDelete = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
				modesNodeAttDelete.Value = "False";
				modesNode.Attributes.Append(modesNodeAttDelete);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				XmlAttribute modesNodeAttDisplay = entityManagerTab.OwnerDocument.CreateAttribute("Display");
				modesNodeAttDisplay.Value = "False";
				modesNode.Attributes.Append(modesNodeAttDisplay);
			}

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// The old settings give the web component name the tab would have for this main and
			// tab transaction. A match means the tab is renamed "<default>". Otherwise the name
			// becomes "H" plus wcname, so a wcname of "OrdersTab" gives "HOrdersTab".
			string oldTypeSettingFile = oldSettingsFile.GetTabWebComponentName(mainTransactionName, transactionName);
			string settingWorkWith = entityManagerTab.Attributes["wcname"].Value;
			if (settingWorkWith == oldTypeSettingFile)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + settingWorkWith;
			}

			this.ConvertXmlNodes(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Replaces the tab's attributes child with the selection attributes of its base instance
		/// file. The tab's transaction node is also copied from that file when the tab has none.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultGridInstanceDoc = new XmlDocument();
			// With no resolver, loading does not fetch external resources such as DTDs referenced
			// by the file.
			defaultGridInstanceDoc.XmlResolver = null;
			// The base instance file is "<baseinstance>.GarroTix" under the instance base
			// path. A missing file or a missing selection node stops the import with an exception.
			string sourceName = Path.Combine(this.instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(sourceName))
			{
				throw new ApplicationException("Default Grid instance " + sourceName + "not found");
			}

			defaultGridInstanceDoc.Load(sourceName);
			// Conversion runs on the loaded document before the selection node is read, so the
			// imported attributes are already converted.
			ConvertAttributesAndVariables(defaultGridInstanceDoc);

			XmlNode instanceSelectionNode = defaultGridInstanceDoc.SelectSingleNode("//selection/attributes");
			if (instanceSelectionNode == null)
			{
				throw new ApplicationException("Default Grid instance " + sourceName + " doesn´t have selection node");
			}

			// Pruning is done on the base document's node before the copy, so the removed
			// attributes never reach the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), instanceSelectionNode);
			// A node from another XmlDocument must be imported before it can be appended. The deep
			// import copies all of its children.
			XmlNode newLevelNode = entityManagerTab.OwnerDocument.ImportNode(instanceSelectionNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(newLevelNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(newLevelNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction already on the tab takes priority over the base instance's.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transactionNodeInstance = defaultGridInstanceDoc.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNodeInstance != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNodeInstance, true));
				}
			}
		}

		/// <summary>
		/// Removes two sets of entries from referencedAttributesNode: each attribute listed in
		/// fixedData, and each primary-key attribute of the main transaction. The transaction is
		/// looked up by its name first and then by "T" plus the name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transactionInstance = Transaction.Get(currentModel, new QualifiedName((string)mainTransactionName));
			if (transactionInstance == null)
			{
				transactionInstance = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				foreach (XmlNode xmlAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode attNode = MemberXmlNode(xmlAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (attNode != null)
					{
						referencedAttributesNode.RemoveChild(attNode);
					}
				}
			}

			foreach (TransactionAttribute pkAttribute in transactionInstance.Structure.Root.PrimaryKey)
			{
				Guid attributeClass = Genexus.ObjClass.Attribute;
				// Primary-key entries are matched by a key built as the attribute class GUID, a
				// hyphen, and the attribute's object identity.
				XmlNode pkAttNode = MemberXmlNode(attributeClass.ToString() + "-" + this.GetObjectIdentity(pkAttribute.Attribute.Name), referencedAttributesNode);
				if (pkAttNode != null)
				{
					referencedAttributesNode.RemoveChild(pkAttNode);
				}
			}
		}

		/// <summary>
		/// Scans the direct "attribute" children in order and returns the first whose attribute
		/// value equals attName exactly, or null if none does. Each caller therefore removes at
		/// most one duplicate per key.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(String attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attNode.Attributes["attribute"].Value)
				{
					return attNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Converts a tab that hosts a user web panel and binds its parameters and arguments to
		/// references.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// After the move the object name is read from gxobject, not wcname.
			this.MoveElement(entityManagerTab, "wcname", "gxobject");
			String objName = this.GetObjectIdentity(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The web panel is looked up with an "H" prefix on the identity. When it is missing,
			// gxobject gets the dummy panel's name, and the message is logged both as a warning
			// and as an instance error.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + objName)) == null)
			{
				string logMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(logMessage);
				LogInstanceError(entityManagerTab, logMessage);
			}

			this.AddElement(entityManagerTab, "gxobject", Genexus.ObjClass.WebPanel);
			this.SetReferencesInAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			this.SetReferencesInAttributes(entityManagerTab, "parameters/parameter", "argument");
			this.SetReferencesInAttributes(entityManagerTab, "parameters", "arguments");

			// An argument value that is neither a model attribute nor a variable (a value starting
			// with "&") is treated as an expression. It is only logged, and conversion goes on.
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				String argValue = argument.Attributes["value"].Value;
				if (Genexus.Objects.Attribute.Get(currentModel, argValue) == null && !argValue.StartsWith("&"))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argValue));
				}
			}

			this.ConvertXmlNodes(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so this importer marks no knowledge base objects as obsolete.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
