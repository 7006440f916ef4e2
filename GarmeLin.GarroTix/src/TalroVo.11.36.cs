/*
 * Converts tab definitions from an older entity-manager XML layout into pattern-instance tabs,
 * editing the XmlElement that is passed in. A grid tab gets its transaction, modes, description
 * and name set and becomes "subWorkWith". A default grid tab copies selection attributes and, if
 * the tab has none, a transaction from a referenced instance file. A user-defined tab is bound to
 * a web panel, with its parameters renamed to arguments. The methods read shared fields such as
 * mainTransactionName, currentModel, oldSettingsFile and instanceBasePath, which must be set
 * before any conversion runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty result means the tab has no transaction node; the tab then falls back to
			// the main transaction.
			string transactionName = GetTabTransactionName(entityManagerTab);

			if (transactionName == "")
			{
				string transactionLog = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, transactionLog);
				transactionName = mainTransactionName;

				// On this fallback path every mode is forced to "False", overwriting any existing
				// values, so the tab is read-only until someone checks the transaction.
				XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
				if (modesNode.Attributes["Insert"] == null)
				{
					XmlAttribute insertXML = modesNode.OwnerDocument.CreateAttribute("Insert");
					modesNode.Attributes.Append(insertXML);
				}
				modesNode.Attributes["Insert"].Value = "False";

				if (modesNode.Attributes["Update"] == null)
				{
					XmlAttribute updateXML = modesNode.OwnerDocument.CreateAttribute("Update");
					modesNode.Attributes.Append(updateXML);
				}
				modesNode.Attributes["Update"].Value = "False";

				if (modesNode.Attributes["Delete"] == null)
				{
					XmlAttribute deleteXML = modesNode.OwnerDocument.CreateAttribute("Delete");
					modesNode.Attributes.Append(deleteXML);
				}
				modesNode.Attributes["Delete"].Value = "False";

				if (modesNode.Attributes["Display"] == null)
				{
					XmlAttribute displayXML = modesNode.OwnerDocument.CreateAttribute("Display");
					modesNode.Attributes.Append(displayXML);
				}
				modesNode.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// Missing mode attributes are added as "False", but existing ones keep their values; a
			// missing modes element is created first.
			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute insertXML = modes.OwnerDocument.CreateAttribute("Insert");
				insertXML.Value = "False";
				modes.Attributes.Append(insertXML);
			}

			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute updateXML = modes.OwnerDocument.CreateAttribute("Update");
				updateXML.Value = "False";
				modes.Attributes.Append(updateXML);
			}

			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute deleteXML = modes.OwnerDocument.CreateAttribute("Delete");
				deleteXML.Value = "False";
				modes.Attributes.Append(deleteXML);
			}

			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute displayXML = modes.OwnerDocument.CreateAttribute("Display");
				displayXML.Value = "False";
				modes.Attributes.Append(displayXML);
			}

			// The description must be copied before "name" is overwritten below, or the original
			// tab name would be lost.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string defaultObjectName = oldSettingsFile.GetDefaultTabObjectName(mainTransactionName, transactionName);
			string objectName = entityManagerTab.Attributes["wcname"].Value;
			// A web component matching the settings default becomes "<default>"; otherwise "H" is
			// put in front of it, so wcname "Orders" gives "HOrders".
			if (objectName == defaultObjectName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + objectName;

			SetTabType(entityManagerTab, "subWorkWith");
		}

		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string instanceParameters;
			XmlDocument instanceNode = null;
			XmlNode selectionNode = null;
			XmlNode transactionNode = null;

			instanceNode = new XmlDocument();
			// The referenced instance file is the base instance name plus ".GarroTix"
			// under the instance base path; a missing file or missing selection node stops the
			// import with an exception.
			instanceParameters = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(instanceParameters))
				throw new ApplicationException("Default Grid instance " + instanceParameters + "not found");
			instanceNode.Load(instanceParameters);
			ConvertAttributesAndVariables(instanceNode);

			selectionNode = instanceNode.SelectSingleNode("//selection/attributes");
			if (selectionNode == null)
				throw new ApplicationException("Default Grid instance " + instanceParameters + " doesn´t have selection node");

			// Runs on the loaded instance before ImportNode, so the reordered attributes are what
			// get copied into the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionNode);
			XmlNode referencedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
			// The imported selection attributes go before any existing attributes element, so they
			// come first among the tab's children.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(referencedAttributesNode);
			else
				entityManagerTab.InsertBefore(referencedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction from the referenced instance is used only when the tab has none of its
			// own.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				transactionNode = instanceNode.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
				}
			}
		}

		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// Tries the bare name first, then a "T" prefix: "Customer" falls back to "TCustomer".
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				// AppendChild on a node already under referencedAttributesNode moves it to the end
				// rather than copying it. Fixed-data attributes are therefore moved to the end in
				// fixed-data order, and names with no match are skipped, never added.
				IEnumerator fixedDataEnumerator = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
				while (fixedDataEnumerator.MoveNext())
				{
					XmlNode fixedDataNode = (XmlNode)fixedDataEnumerator.Current;
					XmlNode attributeNode = MemberXmlNode(fixedDataNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (attributeNode != null)
						referencedAttributesNode.AppendChild(attributeNode);
				}
			}

			// Primary key attributes are then moved to the end after them, so a key attribute that
			// is also fixed data ends up in the key group.
			foreach (TransactionAttribute attribute in transaction.Structure.Root.PrimaryKey)
			{
				// The lookup key is the ObjClass.Attribute string, a hyphen and the converted
				// attribute name, matching the form of the "attribute" values.
				XmlNode attributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + this.GetAttName(attribute.Attribute.Name), referencedAttributesNode);

				if (attributeNode != null)
				{
					referencedAttributesNode.AppendChild(attributeNode);
				}
			}
		}

		/// <summary>
		/// Scans only the direct "attribute" children and returns the first whose "attribute" value
		/// matches exactly, with case-sensitive comparison, or null when none matches.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			IEnumerator referencedAttributesNodeEnumerator = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
			while (referencedAttributesNodeEnumerator.MoveNext())
			{
				XmlNode referencedAttribute = (XmlNode)referencedAttributesNodeEnumerator.Current;
				if (attName == referencedAttribute.Attributes["attribute"].Value)
				{
					return referencedAttribute;
				}
			}

			return null;
		}

		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string webPanelName;
			string webPanelLog;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			// The knowledge base is checked for "H" plus the converted name; if nothing is found,
			// the dummy web panel's name replaces gxobject, and a warning plus an instance error
			// are logged.
			webPanelName = GetAttName(entityManagerTab.Attributes["gxobject"].Value);
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
			{
				webPanelLog = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(webPanelLog);
				LogInstanceError(entityManagerTab, webPanelLog);
			}
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// The attribute rename must run before the node renames, because its path still uses
			// the old "parameters/parameter" names.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNode(entityManagerTab, "parameters/parameter", "argument");
			RenameNode(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string parmValue = argumentNode.Attributes["value"].Value;
				// Values that are neither a known attribute nor contain "&" are treated as
				// expressions; they are only logged, not changed.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, parmValue) == null && !parmValue.Contains("&"))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", parmValue));
				}
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so no knowledge base objects are reported as obsolete for these
		/// instances.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
