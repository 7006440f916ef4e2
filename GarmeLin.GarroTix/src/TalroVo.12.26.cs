/*
 * Converts tabs from the older instance XML into the newer tab format during import, reading
 * helper state such as mainTransactionName, currentModel, instanceBasePath and oldSettingsFile.
 * Grid tabs get a related transaction, falling back to the main transaction with every mode
 * switched off when none is found, plus default modes, a description and a name derived from their
 * web component. Default grid tabs copy the selection attributes of a separate instance file,
 * minus fixed-data and primary key attributes. User-defined tabs are pointed at a web panel, and
 * their parameters become arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.MetaDataPatterns;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CustomTransaction;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Navigation;
using System.Windows.Forms;

using Artech.Packages.Patterns.WorkWithDevicesPatternHelpers;
using Connector;
using LanviRa.Conditions;
using GarmeLin.WorkWithDevices;
using Artech.Genexus.Common.DataTypes;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Converts tabs from the older entity-manager instance format into GarroTix tabs
	/// while a knowledge base is imported, logging anything that needs manual review.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		//Entity Managers
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty result is treated as a tab with no transaction node, which triggers the
			// fallback below.
			String newTabTransactionName = GetTabTransactionName(entityManagerTab);
			if (newTabTransactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value
									+ " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value
									+ ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				// The fallback branch reads the tab's existing modes element and forces Insert,
				// Update, Delete and Display to False whatever they held, so a tab with a guessed
				// transaction offers no modes.
				newTabTransactionName = mainTransactionName;

				XmlNode instanceModes = entityManagerTab.SelectSingleNode("modes");
				if (instanceModes.Attributes["Insert"] == null)
				{
					XmlAttribute insertAttribute = instanceModes.OwnerDocument.CreateAttribute("Insert");
					instanceModes.Attributes.Append(insertAttribute);
				}
				instanceModes.Attributes["Insert"].Value = "False";

				if (instanceModes.Attributes["Update"] == null)
				{
					XmlAttribute updateAttribute = instanceModes.OwnerDocument.CreateAttribute("Update");
					instanceModes.Attributes.Append(updateAttribute);
				}
				instanceModes.Attributes["Update"].Value = "False";

				if (instanceModes.Attributes["Delete"] == null)
				{
					XmlAttribute deleteAttribute = instanceModes.OwnerDocument.CreateAttribute("Delete");
					instanceModes.Attributes.Append(deleteAttribute);
				}
				instanceModes.Attributes["Delete"].Value = "False";

				if (instanceModes.Attributes["Display"] == null)
				{
					XmlAttribute displayAttribute = instanceModes.OwnerDocument.CreateAttribute("Display");
					instanceModes.Attributes.Append(displayAttribute);
				}
				instanceModes.Attributes["Display"].Value = "False";
			}

			// The transaction is set before modes are defaulted, and newTabTransactionName is used
			// again below to find the default web component name.
			SetRelatedTransactionInTab(entityManagerTab, newTabTransactionName);

			// Unlike the fallback branch, this keeps existing values and only adds missing ones as
			// False. For example, modes with Insert="True" keeps True and gains Update, Delete and
			// Display set to False.
			XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");
			if (tabModes == null)
			{
				tabModes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(tabModes);
			}

			if (tabModes.Attributes["Insert"] == null)
			{
				XmlAttribute tabInsert = tabModes.OwnerDocument.CreateAttribute("Insert");
				tabInsert.Value = "False";
				tabModes.Attributes.Append(tabInsert);
			}
			if (tabModes.Attributes["Update"] == null)
			{
				XmlAttribute tabUpdate = tabModes.OwnerDocument.CreateAttribute("Update");
				tabUpdate.Value = "False";
				tabModes.Attributes.Append(tabUpdate);
			}
			if (tabModes.Attributes["Delete"] == null)
			{
				XmlAttribute tabDelete = tabModes.OwnerDocument.CreateAttribute("Delete");
				tabDelete.Value = "False";
				tabModes.Attributes.Append(tabDelete);
			}
			if (tabModes.Attributes["Display"] == null)
			{
				XmlAttribute tabDisplay = tabModes.OwnerDocument.CreateAttribute("Display");
				tabDisplay.Value = "False";
				tabModes.Attributes.Append(tabDisplay);
			}

			// The description must take the old name before the name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			//Tabs using the default web component keep the default name
			String defaultWcName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, newTabTransactionName);
			// If the tab's wcname equals the default for this transaction pair, the name becomes
			// "<default>". Otherwise it is prefixed, so a wcname of CustomerTab gives
			// HCustomerTab.
			String tabWcName = entityManagerTab.Attributes["wcname"].Value;
			if (tabWcName == defaultWcName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + tabWcName;

			SetTabType(entityManagerTab, "subWorkWith");
		}

		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			//Convert Attributes
			XmlDocument instanceGridGlobalPart = new XmlDocument();
			// A baseinstance of "Orders" resolves to instanceBasePath\Orders.GarroTix.
			String gridName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			XmlNode gridAttributesNode;

			// A missing file or a file with no selection/attributes node stops the conversion with
			// an ApplicationException instead of producing a tab without attributes.
			if (!File.Exists(gridName))
				throw new ApplicationException("Default Grid instance " + gridName + "not found");
			instanceGridGlobalPart.Load(gridName);
			// Attributes and variables in the loaded grid document are converted before its
			// attribute list is read, so the names match the converted level.
			ConvertAttributesAndVariables(instanceGridGlobalPart);
			gridAttributesNode = instanceGridGlobalPart.SelectSingleNode("//selection/attributes");
			if (gridAttributesNode == null)
				throw new ApplicationException("Default Grid instance " + gridName + " doesn´t have selection node");
			// Attributes already fixed by the level's view, and the parent's key attributes, are
			// removed from the loaded document in memory before it is copied into the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), gridAttributesNode);

			// ImportNode with deep copy is needed because the attributes node belongs to another
			// XmlDocument. The copy replaces any existing attributes child or is appended.
			XmlNode importedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(gridAttributesNode, true);
			if ((entityManagerTab.SelectSingleNode("attributes") != null))
				entityManagerTab.ReplaceChild(importedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
			else
				entityManagerTab.AppendChild((importedAttributesNode));

			// A transaction already on the tab is kept; the grid's transaction is copied only when
			// the tab has none and the grid has one.
			if (entityManagerTab.SelectSingleNode("transaction") != null)
				return;

			XmlNode gridTransaction = instanceGridGlobalPart.SelectSingleNode("Pattern/instance/transaction");
			if (gridTransaction == null)
				return;
			entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(gridTransaction, true));
		}

		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its plain name and then with a "T" prefix, so
			// Orders is tried as Orders and then TOrders.
			Transaction parentTrn = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (parentTrn == null)
				parentTrn = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			// fix data node

			if (fixedData != null)
			{
				// Each fixed-data attribute is matched by its attribute value against the
				// referenced list, and only the first matching node is removed.
				foreach (XmlNode fixedDataAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					//attributes in the fixed data node are not required in the new level
					XmlNode referencedAttribute = MemberXmlNode(fixedDataAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (referencedAttribute != null)
					{
						referencedAttributesNode.RemoveChild(referencedAttribute);
					}
				}
			}

			// fix key attributes
			foreach (TransactionAttribute keyAttribute in parentTrn.Structure.Root.PrimaryKey)
			{
				// Key names are built as the ObjClass.Attribute string, a dash and the qualified
				// attribute name, the form the referenced attribute values are compared against.
				XmlNode referencedAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetQualifiedName(keyAttribute.Attribute.ToString()), referencedAttributesNode);
				if (referencedAttribute != null)
				{
					referencedAttributesNode.RemoveChild(referencedAttribute);
				}
			}
		}

		/// <summary>
		/// Linear search over the direct attribute children that returns the first whose attribute
		/// value equals attName exactly (ordinal, case-sensitive), or null if none does.
		/// </summary>
		private XmlNode MemberXmlNode(String attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attNode.Attributes["attribute"].Value)
					return attNode;
			}
			return null;
		}

		//User Defined tabs

		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The description is copied from the name before wcname is renamed to gxobject.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string newWebPanelObject = GetQualifiedName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// A user web panel is expected under "H" plus the qualified name. If it is missing,
			// gxobject is replaced with the dummy web panel and both a warning and an instance
			// error are logged.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + newWebPanelObject)) == null)
			{
				//if the user defined web panel does not exist the dummy web panel is used
				string message = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}
			// The reference is converted after any dummy substitution, so it always refers to the
			// object left in gxobject.
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// The order matters: the name attribute is renamed while the path still reads
			// parameters/parameter, then each parameter becomes argument, and finally the
			// container becomes arguments.
			RenameNodesAttribute(entityManagerTab, "parameters/parameter", "name", "value");
			TransformNode(entityManagerTab, "parameters/parameter", "argument");
			TransformNode(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argumentValue = argument.Attributes["value"].Value;
				// A value that resolves to an attribute in the model and contains no "&" is
				// flagged as an expression needing manual work.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) != null && !argumentValue.Contains("&"))
					LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so this importer reports no objects as obsolete.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}

	}
}
