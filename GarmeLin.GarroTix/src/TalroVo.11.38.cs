/*
 * Converts the tab definitions of an older entity-manager instance XML into the newer tab form by
 * editing each tab element in place. ConvertGridTab and ConvertUserDefinedTab rewrite the tab's
 * own attributes, resolve its web object against the current model and finish by setting the tab
 * type. ConvertDefaultGridTab instead loads a separate base instance file, reorders its selected
 * attributes through FixDefaultGridAttributes and MemberXmlNode, and copies them into the tab. The
 * main transaction name, model, old settings file and base path come from inherited state that
 * these methods share.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Management;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Declares no state of its own and relies on fields and helpers inherited from
	/// PatternImportHelper.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Turns a grid tab into a "subWorkWith" tab. The tab's old name is copied into the
		/// description before the name is replaced near the end, so those two steps must stay in
		/// this order.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string tabTransactionName = this.GetTabTransactionName(entityManagerTab);

			// With no transaction on the tab, the main transaction stands in and every mode on the
			// existing modes element is set to "False", with any missing mode attribute created
			// first. This branch reads the modes element without a null check, so it expects one
			// to be present.
			if (tabTransactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				tabTransactionName = mainTransactionName;

				XmlNode instanceModesNode = entityManagerTab.SelectSingleNode("modes");

				if (instanceModesNode.Attributes["Insert"] == null)
					instanceModesNode.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Insert"));
				instanceModesNode.Attributes["Insert"].Value = "False";

				if (instanceModesNode.Attributes["Update"] == null)
					instanceModesNode.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Update"));
				instanceModesNode.Attributes["Update"].Value = "False";

				if (instanceModesNode.Attributes["Delete"] == null)
					instanceModesNode.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Delete"));
				instanceModesNode.Attributes["Delete"].Value = "False";

				if (instanceModesNode.Attributes["Display"] == null)
					instanceModesNode.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Display"));
				instanceModesNode.Attributes["Display"].Value = "False";
			}

			//Sets the Related transaction name in the instance
			this.SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

			// Makes sure the tab has a modes child before the mode checks below.
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}

			if (modesNode.SelectNodes("Insert") == null)
			{
				XmlAttribute xmlAttIns = entityManagerTab.OwnerDocument.CreateAttribute("Insert");
				xmlAttIns.Value = "False";
				modesNode.Attributes.Append(xmlAttIns);
			}

			if (modesNode.SelectNodes("Update") == null)
			{
				XmlAttribute xmlAttUpd = entityManagerTab.OwnerDocument.CreateAttribute("Update");
				xmlAttUpd.Value = "False";
				modesNode.Attributes.Append(xmlAttUpd);
			}

			if (modesNode.SelectNodes("Delete") == null)
			{
				XmlAttribute xmlAttDel = entityManagerTab.OwnerDocument.CreateAttribute("Delete");
				xmlAttDel.Value = "False";
				modesNode.Attributes.Append(xmlAttDel);
			}

			if (modesNode.SelectNodes("Display") == null)
			{
				XmlAttribute xmlAttDis = entityManagerTab.OwnerDocument.CreateAttribute("Display");
				xmlAttDis.Value = "False";
				modesNode.Attributes.Append(xmlAttDis);
			}

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// The result depends on the settings file's default component name for this main and
			// tab transaction pair. If wcname equals it, the name becomes "<default>". Otherwise
			// "H" is prefixed, so a wcname of "Orders" gives "HOrders".
			string defaultComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, tabTransactionName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			if (webComponentName == defaultComponentName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;

			SetTabType(entityManagerTab, "subWorkWith");
		}

		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument document = new XmlDocument();
			// The base definition is read from a file named after the baseinstance attribute plus
			// ".GarroTix" under the instance base path; a missing file or selection node stops the
			// conversion with an exception.
			string defaultGridObjectPath = this.instanceBasePath + entityManagerTab.GetAttribute("baseinstance") + ".GarroTix";
			if (!File.Exists(defaultGridObjectPath))
				throw new ApplicationException("Default Grid instance " + defaultGridObjectPath + " not found");

			document.Load(defaultGridObjectPath);
			// Runs before the selection node is read, so the attributes copied below come from the
			// already processed document.
			ConvertAttributesAndVariables(document);

			XmlNode referencedAttributesNode = document.SelectSingleNode("//selection/attributes");
			if (referencedAttributesNode == null)
				throw new ApplicationException("Default Grid instance " + defaultGridObjectPath + " doesn´t have selection node");

			// The level's fixed data and the main transaction's key set the order of the base
			// attributes before they are copied.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

			// Include attributes defined 
			XmlNode newAttributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
			// The imported copy replaces any attributes element the tab already has, so only the
			// base instance's selection remains.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(newAttributesNode);
			else
				entityManagerTab.ReplaceChild(newAttributesNode, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction element is copied from the base instance only when the tab has none,
			// so an existing one is kept.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transactionNode = document.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
			}
		}

		/// <summary>
		/// Reorders the selection in place rather than adding to it. AppendChild on a node already
		/// under the same parent moves that node to the end. Matches for fixed data move first,
		/// then primary key matches, so key attributes end up last. For example, selection A,B,C
		/// with fixed data C and key A becomes B,C,A. Names with no match are skipped.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its plain name first, then with a "T" prefix.
			Transaction transaction = (Transaction)this.currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = (Transaction)this.currentModel.GetObject(new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				foreach (XmlNode fd in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode attributeNode = MemberXmlNode(fd.Attributes["attribute"].Value, referencedAttributesNode);
					if (attributeNode != null)
						referencedAttributesNode.AppendChild(attributeNode);
				}
			}

			foreach (TransactionAttribute att in transaction.Structure.Root.PrimaryKey)
			{
				// A key attribute is matched by the attribute class's string form, a dash, and the
				// KB object name of that attribute.
				XmlNode attributeNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + KbObjectName(att.Name), referencedAttributesNode);
				if (attributeNode != null)
				{
					referencedAttributesNode.AppendChild(attributeNode);
				}
			}
		}

		/// <summary>
		/// Does a linear search and returns the first attribute child whose "attribute" value
		/// exactly equals attName, or null when none does.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attNode.Attributes["attribute"].Value)
					return attNode;
			}
			return null;
		}

		/// <summary>
		/// Turns a user-defined tab into a "userDefined" tab that points at a web panel through
		/// gxobject. The old name is kept as the description.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string webPanelName = this.KbObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// Existence is checked on the name with an "H" prefix. When it is missing, gxobject is
			// set to the dummy web panel and both a warning and an instance error are logged, and
			// conversion continues.
			if (currentModel.GetObject(new QualifiedName("H" + webPanelName)) == null)
			{
				string message = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			FixObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			FixTab(entityManagerTab, "parameters/parameter", "name", "value");
			FixPatternAttributes(entityManagerTab, "parameters/parameter", "argument");
			FixPatternAttributes(entityManagerTab, "parameters", "arguments");

			// An instance error is logged for each argument value that neither names a model
			// object nor contains "&", but the tab is still converted.
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string arg = argument.Attributes["value"].Value;
				if (currentModel.GetObject(arg) == null && !arg.Contains("&"))
				{
					LogInstanceError(entityManagerTab, (String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", arg)));
				}
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns an empty list, so no instance reports obsolete objects through this
		/// conversion.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			List<KBObjectNameKey> result = new List<KBObjectNameKey>();

			return result;
		}
	}
}
