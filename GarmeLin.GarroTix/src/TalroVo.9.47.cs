/*
 * Rewrites the tab elements of an old GarroTix instance in place during import, with one method
 * for each kind of tab. ConvertGridTab fills in the transaction and the four mode flags, then sets
 * the description and name before handing the tab to SubWorkWithInstance. ConvertDefaultGridTab
 * loads a separate base instance file, trims its selected attributes through
 * FixDefaultGridAttributes and MemberXmlNode, and copies them into the tab. ConvertUserDefinedTab
 * moves wcname to gxobject, puts a dummy web panel in place of an object that isn't in the model,
 * and rewrites parameters as arguments. Problems are written to the instance log and the import
 * goes on, except for a missing or unusable base instance file, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Converts GarroTix tabs from the old instance format during import, rewriting the
	/// tab elements in place and logging anything the user must check by hand.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region Conversion functions
		/// <summary>
		/// When GetTabTransactionName returns an empty string, the tab falls back to
		/// mainTransactionName and all four modes are forced to "False". Otherwise existing mode
		/// values are kept and only absent ones are added as "False".
		/// </summary>
		public void ConvertGridTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab, System.Xml.XmlNode entityManagerNode)
		{
			string tabTransactionName = GetTabTransactionName(entityManagerTab);

			if (tabTransactionName == "")
			{
				string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				this.LogInstanceWarning(entityManagerTab, message);
				tabTransactionName = mainTransactionName;

				// Set insert, update, delete and display modes to False
				System.Xml.XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				// Each attribute is created empty if absent and then overwritten, so any value the
				// old tab held is replaced with "False".
				if (tabModesNode.Attributes["Insert"] == null)
				{
					System.Xml.XmlAttribute insert = tabModesNode.OwnerDocument.CreateAttribute("Insert");
					tabModesNode.Attributes.Append(insert);
				}
				tabModesNode.Attributes["Insert"].Value = "False";
				if (tabModesNode.Attributes["Update"] == null)
				{
					System.Xml.XmlAttribute update = tabModesNode.OwnerDocument.CreateAttribute("Update");
					tabModesNode.Attributes.Append(update);
				}
				tabModesNode.Attributes["Update"].Value = "False";
				if (tabModesNode.Attributes["Delete"] == null)
				{
					System.Xml.XmlAttribute delete = tabModesNode.OwnerDocument.CreateAttribute("Delete");
					tabModesNode.Attributes.Append(delete);
				}
				tabModesNode.Attributes["Delete"].Value = "False";
				if (tabModesNode.Attributes["Display"] == null)
				{
					System.Xml.XmlAttribute display = tabModesNode.OwnerDocument.CreateAttribute("Display");
					tabModesNode.Attributes.Append(display);
				}
				tabModesNode.Attributes["Display"].Value = "False";
			}
			// Receives either the tab's own transaction or the main transaction chosen as the
			// fallback above.
			SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

			// Add missing modes with value False
			System.Xml.XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			// Only attributes not yet present get "False", so values forced above or carried over
			// from the old tab survive.
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			if (modesNode.Attributes["Insert"] == null)
			{
				System.Xml.XmlAttribute insert = modesNode.OwnerDocument.CreateAttribute("Insert");
				insert.Value = "False";
				modesNode.Attributes.Append(insert);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				System.Xml.XmlAttribute update = modesNode.OwnerDocument.CreateAttribute("Update");
				update.Value = "False";
				modesNode.Attributes.Append(update);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				System.Xml.XmlAttribute delete = modesNode.OwnerDocument.CreateAttribute("Delete");
				delete.Value = "False";
				modesNode.Attributes.Append(delete);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				System.Xml.XmlAttribute display = modesNode.OwnerDocument.CreateAttribute("Display");
				display.Value = "False";
				modesNode.Attributes.Append(display);
			}
			// The description must be copied from name here, because name is overwritten a few
			// lines below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// Example: if the setting returns "Orders" and wcname is "Orders", the name becomes
			// "<default>". If wcname is "OrderLines", the name becomes "HOrderLines".
			string defaultImportedTxn = (string)oldSettingsFile.GetSetting(this.mainTransactionName, tabTransactionName);
			string entityManagerTransactionName = (string)entityManagerTab.Attributes["wcname"].Value;

			if (entityManagerTransactionName != defaultImportedTxn)
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTransactionName;
			else
				entityManagerTab.Attributes["name"].Value = "<default>";
			this.SubWorkWithInstance(entityManagerTab, "subWorkWith");
		}

		public void ConvertDefaultGridTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab)
		{
			System.Xml.XmlDocument instanceNode = new System.Xml.XmlDocument();

			// Example: a baseinstance of "Customer" gives instanceBasePath + "Customer.GarroTix".
			// An ApplicationException is thrown if the file is absent or has no
			// selection/attributes node.
			string defaultGridInstancePath = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
			if (System.IO.File.Exists(defaultGridInstancePath))
			{
				instanceNode.Load(defaultGridInstancePath);
				// Names in the loaded document are converted before the selection is read, so
				// FixDefaultGridAttributes compares converted names.
				ConvertAttributesAndVariables(instanceNode);
				System.Xml.XmlNode selection = instanceNode.SelectSingleNode("//selection/attributes");
				if (selection != null)
				{
					// Fixed-data and primary key attributes are removed from the selection before
					// it is copied, so those columns never reach the tab.
					FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selection);
					// A deep ImportNode is needed because the selection belongs to a different
					// XmlDocument than the tab.
					System.Xml.XmlNode att = entityManagerTab.OwnerDocument.ImportNode(selection, true);
					if (entityManagerTab.SelectSingleNode("attributes") == null)
						entityManagerTab.AppendChild(att);
					else
						entityManagerTab.ReplaceChild(att, entityManagerTab.SelectSingleNode("attributes"));
					// The base instance's transaction is copied only when the tab has none, so an
					// existing transaction is kept.
					if (entityManagerTab.SelectSingleNode("transaction") == null)
					{
						System.Xml.XmlNode transaction = instanceNode.SelectSingleNode("Pattern/instance/transaction");
						if (transaction != null)
						{
							entityManagerTab.AppendChild(
								entityManagerTab.OwnerDocument.ImportNode(transaction, true)
								);
						}
					}
				}
				else
				{
					throw new System.ApplicationException("Default Grid instance " + defaultGridInstancePath + " doesn´t have selection node");
				}
			}
			else
			{
				throw new System.ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");
			}
		}

		/// <summary>
		/// Looks up the main transaction by its name and, failing that, with a "T" prefix. Then
		/// removes matching entries for fixed-data attributes and for every primary key attribute
		/// of the root level.
		/// </summary>
		public void FixDefaultGridAttributes(System.Xml.XmlNode fixedData, System.Xml.XmlNode referencedAttributesNode)
		{
			Transaction tran;
			tran = (Transaction)currentModel.Objects.Get(new QualifiedName(this.mainTransactionName));
			if (tran == null)
				tran = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + this.mainTransactionName));
			// With no fixedData node, only the primary key removal below runs.
			if (fixedData != null)
				foreach (System.Xml.XmlNode node in fixedData.SelectNodes("attributes/attribute"))
				{
					// MemberXmlNode returns only the first match, so a duplicated entry leaves its
					// later copies in place.
					System.Xml.XmlNode att = this.MemberXmlNode(node.Attributes["attribute"].Value, referencedAttributesNode);
					if (att != null)
					{
						referencedAttributesNode.RemoveChild(att);
					}
				}
			// Remove PK
			foreach (TransactionAttribute primaryKeyAttribute in ((TransactionLevel)tran.Structure.Root).PrimaryKey)
			{
				System.Xml.XmlNode att = null;
				// The key is the string of ObjClass.Attribute, a hyphen, then the converted
				// attribute name, matching the form of the selection's "attribute" values.
				att = this.MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + '-' + this.ConvertName(primaryKeyAttribute.Attribute.ToString()), referencedAttributesNode);

				if (att != null)
					referencedAttributesNode.RemoveChild(att);
			}
		}

		/// <summary>
		/// Scans the direct "attribute" children in order, comparing their "attribute" value by
		/// exact string equality. Returns null when none matches.
		/// </summary>
		private System.Xml.XmlNode MemberXmlNode(string attName, System.Xml.XmlNode referencedAttributesNode)
		{
			foreach (System.Xml.XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attNode.Attributes["attribute"].Value)
				{
					return attNode;
				}
			}
			return null;
		}

		public void ConvertUserDefinedTab(System.Xml.XmlElement levelElement, System.Xml.XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			this.ConvertAttribute(entityManagerTab, "wcname", "gxobject");
			string objectName = this.ConvertName(((System.Xml.XmlElement)entityManagerTab).Attributes["gxobject"].Value.ToString());
			// Existence is checked under "H" plus the converted name. When absent, gxobject is
			// replaced by the dummy web panel, and the problem is logged both as a warning and as
			// an instance error.
			if (currentModel.Objects.Get(new QualifiedName("H" + objectName)) == null) // if user defined does´t exist
			{
				string defaultWebOObject = "User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property";
				string logger = string.Format(defaultWebOObject, entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value=_dummyWebPanelObject.ToString();
				this.LogWarning(logger);
				this.LogInstanceError(entityManagerTab, logger);
			}
			// Runs after any dummy substitution, so it converts whichever object gxobject now
			// holds.
			this.ConvertObjectNameAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The parameters are normalized and then renamed to arguments/argument, which is the
			// path the loop below reads.
			HomogenizeXmlElement(entityManagerTab, "parameters/parameter", "name", "value");
			this.ConvertAttributesList(entityManagerTab, "parameters/parameter", "argument");
			this.ConvertAttributesList(entityManagerTab, "parameters", "arguments");
			foreach (System.Xml.XmlElement argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argumentValue = (string)argument.Attributes["value"].Value;
				// Values that are not model objects and contain "&" are skipped without a log. Any
				// other such value is logged as an expression, and conversion still continues.
				if (currentModel.Objects.Get(argumentValue) == null)
				{
					if (argumentValue.Contains("&"))
						continue;
					this.LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
				}
			}
			this.SubWorkWithInstance(entityManagerTab, "userDefined");
		}

		#endregion

		/// <summary>
		/// Always returns an empty list, so no objects are reported obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
