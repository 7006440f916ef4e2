/*
 * Rewrites the tab elements of a pattern instance's XML in place, with one conversion each for
 * grid tabs, default grid tabs and user-defined tabs. A grid tab gets a related transaction,
 * defaults for any missing mode flags and a name that depends on whether its web component matches
 * the default object name. A default grid tab loads a separate base instance file, removes
 * fixed-data and primary-key attributes from that file's selection attributes, and imports the
 * rest into the tab. A user-defined tab has its web panel reference checked and its parameters
 * turned into arguments. All of these read mainTransactionName, oldSettingsFile, instanceBasePath
 * and currentModel, which this class never sets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using System.Linq;
using Jalnora.Architecture.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Utils;
using Jalnora.Packages.Patterns.Wizard;
using System.Xml.XPath;
using Jalnora.Packages.Patterns.WebForms;
using Jalnora.Genexus.Common.Objects.Properties;

namespace GarmeLin.GarroTix
{
    internal class TalroVo: PatternImportHelper
    {
		/// <summary>
		/// Returns a new empty list, so no object is reported as obsolete for any instance.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}

		public void ConvertGridTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab, System.Xml.XmlNode entityManagerNode)
		{
			string transactionName = default(string);
			System.Xml.XmlNode modesInstance = default(System.Xml.XmlNode);
			string defaultObjectName = default(string), webPanelObjectName = default(string), initialMessage = default(string);
			System.Xml.XmlNode settingsNode = default(System.Xml.XmlNode);
			System.Xml.XmlAttribute attInsert = default(System.Xml.XmlAttribute),
				attUpdate = default(System.Xml.XmlAttribute),
				attDelete = default(System.Xml.XmlAttribute),
				attDisplay = default(System.Xml.XmlAttribute),
				modesInsert = default(System.Xml.XmlAttribute),
				modesUpdate = default(System.Xml.XmlAttribute),
				modesDelete = default(System.Xml.XmlAttribute),
				modesDisplay = default(System.Xml.XmlAttribute);

			transactionName = GetTabTransactionName(entityManagerTab);
			// A tab without a transaction borrows the main transaction, and all four modes are
			// forced to False so the tab offers no insert, update, delete or display on it.
			if (transactionName == "")
			{
				initialMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
						",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct."; 
				LogInstanceWarning(entityManagerTab, initialMessage); 
				transactionName = mainTransactionName;

				// Unlike the block further down, this one does not create the modes child, so here
				// it must already exist.
				settingsNode = (System.Xml.XmlNode)entityManagerTab.SelectSingleNode("modes");
				if (settingsNode.Attributes["Insert"] == null)
				{
					attInsert = settingsNode.OwnerDocument.CreateAttribute("Insert");
					settingsNode.Attributes.Append(attInsert);
				}
				settingsNode.Attributes["Insert"].Value = "False";
				if (settingsNode.Attributes["Update"] == null)
				{
					attUpdate = settingsNode.OwnerDocument.CreateAttribute("Update");
					settingsNode.Attributes.Append(attUpdate);
				}
				settingsNode.Attributes["Update"].Value = "False";
				if (settingsNode.Attributes["Delete"] == null)
				{
					attDelete = settingsNode.OwnerDocument.CreateAttribute("Delete");
					settingsNode.Attributes.Append(attDelete);
				}
				settingsNode.Attributes["Delete"].Value = "False";
				if (settingsNode.Attributes["Display"] == null)
				{
					attDisplay = settingsNode.OwnerDocument.CreateAttribute("Display");
					settingsNode.Attributes.Append(attDisplay);
				}
				settingsNode.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			// Mode attributes that are missing are added as False, and existing values are left as
			// they are, including the ones just forced above.
			modesInstance = entityManagerTab.SelectSingleNode("modes");
			if (modesInstance == null)
			{
				modesInstance = (System.Xml.XmlNode)entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesInstance);
			}
			if (modesInstance.Attributes["Insert"] == null)
			{
				modesInsert = modesInstance.OwnerDocument.CreateAttribute("Insert");
				modesInsert.Value = "False";
				modesInstance.Attributes.Append(modesInsert);
			}
			if (modesInstance.Attributes["Update"] == null)
			{
				modesUpdate = modesInstance.OwnerDocument.CreateAttribute("Update");
				modesUpdate.Value = "False";
				modesInstance.Attributes.Append(modesUpdate);
			}
			if (modesInstance.Attributes["Delete"] == null)
			{
				modesDelete = modesInstance.OwnerDocument.CreateAttribute("Delete");
				modesDelete.Value = "False";
				modesInstance.Attributes.Append(modesDelete);
			}
			if (modesInstance.Attributes["Display"] == null)
			{
				modesDisplay = modesInstance.OwnerDocument.CreateAttribute("Display");
				modesDisplay.Value = "False";
				modesInstance.Attributes.Append(modesDisplay);
			}

			// The description takes the old name before the name is overwritten below, so these
			// two steps cannot be swapped.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// Every occurrence of the main transaction name is replaced by the tab's transaction
			// name, for example "WWCustomer" with main "Customer" and tab transaction "Invoice"
			// gives "WWInvoice". A wcname equal to that result becomes "<default>", and any other
			// value such as "MyPanel" becomes "HMyPanel".
			defaultObjectName = oldSettingsFile.Replace(mainTransactionName, transactionName);
			webPanelObjectName = entityManagerTab.Attributes["wcname"].Value;
			if (webPanelObjectName == defaultObjectName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webPanelObjectName;
			}

			ConvertAttributesAndVariables(entityManagerTab, "subWorkWith");
		}

		public void ConvertDefaultGridTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab)
		{
			string gridPatternBaseInstancePath = default(string);
			System.Xml.XmlDocument doc = default(System.Xml.XmlDocument);
			System.Xml.XmlNode transaction = default(System.Xml.XmlNode),
				attsEntityManager = default(System.Xml.XmlNode),
				attsNode = default(System.Xml.XmlNode);

			doc = new System.Xml.XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched while it
			// loads.
			doc.XmlResolver = null;
			// The base instance path is the instance folder joined with the baseinstance attribute
			// plus the .GarroTix extension; a missing file stops the conversion with an
			// exception.
			gridPatternBaseInstancePath = System.IO.Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			// The path is the instance folder joined with the baseinstance value, for example
			// "Orders" becomes "<folder>/Orders.GarroTix".
			if (!System.IO.File.Exists(gridPatternBaseInstancePath))
			{
				throw new System.ApplicationException("Default Grid instance " + gridPatternBaseInstancePath + "not found");
			}
			doc.Load(gridPatternBaseInstancePath);
			// The whole loaded base document is converted before its selection attributes are
			// read, so they are copied in their converted form.
			ConvertAttributesAndVariables(doc);
			// The path searches the entire document and takes the first match only.
			attsNode = (System.Xml.XmlNode)doc.SelectSingleNode("//selection/attributes");
			if (attsNode == null)
			{
				throw new System.ApplicationException("Default Grid instance " + gridPatternBaseInstancePath + " doesn´t have selection node");
			}

			// When the level has no view/fixedData, only the primary-key attributes are removed.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), attsNode);

			// The node belongs to a different XmlDocument, so it must be imported (deep copy)
			// before it can be attached. It then replaces the tab's existing attributes child or
			// is appended.
			attsEntityManager = (System.Xml.XmlNode)entityManagerTab.OwnerDocument.ImportNode(attsNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") != null)
			{
				entityManagerTab.ReplaceChild(attsEntityManager, entityManagerTab.SelectSingleNode("attributes"));
			}
			else
			{
				entityManagerTab.AppendChild(attsEntityManager);
			}
			// A transaction already on the tab is kept, and the base instance's transaction is
			// copied only when none exists.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				transaction = (System.Xml.XmlNode)doc.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
				}
			}
		}

		public void FixDefaultGridAttributes(System.Xml.XmlNode fixedData, System.Xml.XmlNode referencedAttributesNode)
		{
			Transaction transactionObject = default(Transaction);
			System.Xml.XmlNode xmlNode = default(System.Xml.XmlNode);
			System.Xml.XmlNode primaryKeyNode = default(System.Xml.XmlNode);

			// The main transaction is looked up by name and then with a "T" prefix. The
			// primary-key loop below needs one of these lookups to succeed.
			transactionObject = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (transactionObject == null)
			{
				transactionObject = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			if (fixedData != null)
			{
				foreach (System.Xml.XmlNode addedAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					// Each fixed-data attribute is matched by its exact "attribute" value, and
					// only the first matching entry is removed.
					xmlNode = MemberXmlNode(addedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (xmlNode != null)
					{
						referencedAttributesNode.RemoveChild(xmlNode);
					}
				}
			}
			foreach (TransactionAttribute attr in transactionObject.Structure.Root.PrimaryKey)
			{
				// Primary-key entries are matched on a key built as the Attribute class name, a
				// "-" and the converted attribute id.
				primaryKeyNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertObjectName(attr.Id.ToString()), referencedAttributesNode);
				if (primaryKeyNode != null)
				{
					referencedAttributesNode.RemoveChild(primaryKeyNode);
				}
			}
		}

		/// <summary>
		/// Scans the direct "attribute" children in document order and returns the first one whose
		/// "attribute" value equals attName exactly, or null when none does.
		/// </summary>
		private System.Xml.XmlNode MemberXmlNode(String attName, System.Xml.XmlNode referencedAttributesNode)
		{
			System.Xml.XmlNode returnValue = default(System.Xml.XmlNode);
			IEnumerator attributesIterator = (IEnumerator)referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
			while (attributesIterator.MoveNext())
			{
				System.Xml.XmlNode node = (System.Xml.XmlNode)attributesIterator.Current;
				if (attName == node.Attributes["attribute"].Value)
				{
					returnValue = node;
					break;
				}
			}
			return returnValue;
		}

		public void ConvertUserDefinedTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab)
		{
			string gxobject = default(string), whatFixed = default(string);
			IEnumerator arguments = default(IEnumerator);

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			gxobject = (string)ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The lookup uses the same "H" prefix that grid tab names receive. When the panel is
			// missing, gxobject points to the dummy web panel and the problem is logged both as a
			// general warning and as an instance error.
			if (KBObject.Get(currentModel, new QualifiedName("H" + gxobject)) == null)
			{
				whatFixed = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = this._dummyWebPanelObject.ToString();
				LogWarning(whatFixed);
				LogInstanceError(entityManagerTab, whatFixed);
			}
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The name/value conversion runs on the old parameters/parameter paths, so it must
			// come before the two renames that follow.
			ConvertNameValueNodes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");
			arguments = (IEnumerator)entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
			while (arguments.MoveNext())
			{
				string argument = (string)((System.Xml.XmlNode)arguments.Current).Attributes["value"].Value;
				// A value that is neither an existing object name nor contains "&" is treated as
				// an expression, for example "CustomerId + 1". It is only reported as an error and
				// left unchanged.
				if (KBObject.Get(currentModel, argument) == null && !argument.Contains("&"))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
				}
			}
			// The attribute and variable conversion runs last, after the arguments are already in
			// place.
			ConvertAttributesAndVariables(entityManagerTab, "userDefined");
		}
    }
}
