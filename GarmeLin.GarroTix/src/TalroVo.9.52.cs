/*
 * Converts tab definitions from older Entity Manager XML into the pattern's tab XML, editing each
 * tab element in place. ConvertGridTab and ConvertUserDefinedTab each rewrite one tab node: they
 * fill in or rename attributes, log problems against the instance, and finish by passing the tab
 * to ConvertAttributesAndVariablesToMethods with a tab kind string. ConvertDefaultGridTab instead
 * loads a base instance file from disk and copies its selection attributes into the tab. Before
 * that copy, FixDefaultGridAttributes and MemberXmlNode strip out the attributes the level already
 * fixes. The tab conversions read inherited state such as mainTransactionName, currentModel,
 * oldSettingsFile and instanceBasePath, so that state must be set before they run.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.HighLevelXML;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Objects;
using Artech.Architecture.Language.Structures;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Diagnostics;
using Artech.Common.Drawing;
using Artech.Common.Helpers;
using Artech.Common.Migration;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Enums;
using Artech.GXplorer.Common.Events.Args;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Parts;
using Artech.Packages.Patterns.Interfaces;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Services;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Import;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo: PatternImportHelper
	{
		/// <summary>
		/// Converts a grid tab that lists records of a related transaction; levelElement is not
		/// read. The tab name is copied to the description before the name is overwritten.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			XmlNode modes;
			string referencedTransaction = null;
			string defaultTabName, wcName;

			referencedTransaction = GetTabTransactionName(entityManagerTab);

			// When no transaction name is found, the main transaction is used instead and all four
			// modes are forced to False, so the fallback tab offers no insert, update, delete or
			// display actions.
			if (referencedTransaction == "")
			{
				XmlNode instanceModes;

				// Reads the name and wcname attributes, so both must exist on the tab.
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				referencedTransaction = mainTransactionName;

				instanceModes = entityManagerTab.SelectSingleNode("modes");

				// Each mode attribute is created if missing and then set, so an existing True
				// value is also overwritten with False.
				if (instanceModes.Attributes["Insert"] == null)
					instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Insert"));
				instanceModes.Attributes["Insert"].Value = "False";

				if (instanceModes.Attributes["Update"] == null)
					instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Update"));
				instanceModes.Attributes["Update"].Value = "False";

				if (instanceModes.Attributes["Delete"] == null)
					instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Delete"));
				instanceModes.Attributes["Delete"].Value = "False";

				if (instanceModes.Attributes["Display"] == null)
					instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute("Display"));
				instanceModes.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, referencedTransaction);

			// Makes sure the modes element and its four mode attributes exist. Missing ones
			// default to False and existing values are left untouched, so only tabs that had their
			// own transaction can gain attributes here.
			modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute insertAttribute = modes.OwnerDocument.CreateAttribute("Insert");
				insertAttribute.Value = "False";
				modes.Attributes.Append(insertAttribute);
			}

			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute updateAttribute = modes.OwnerDocument.CreateAttribute("Update");
				updateAttribute.Value = "False";
				modes.Attributes.Append(updateAttribute);
			}

			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute deleteAttribute = modes.OwnerDocument.CreateAttribute("Delete");
				deleteAttribute.Value = "False";
				modes.Attributes.Append(deleteAttribute);
			}

			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute displayAttribute = modes.OwnerDocument.CreateAttribute("Display");
				displayAttribute.Value = "False";
				modes.Attributes.Append(displayAttribute);
			}

			// Description takes the old display name before the name is replaced below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// Example: if wcName is "Orders" and the settings file's default tab for this main and
			// related transaction pair is also "Orders", the name becomes "<default>"; otherwise
			// it becomes "HOrders".
			defaultTabName = oldSettingsFile.GetDefaultTabName(mainTransactionName, referencedTransaction);
			wcName = entityManagerTab.Attributes["wcname"].Value;
			if (wcName == defaultTabName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + wcName;

			// Same helper that ConvertUserDefinedTab calls, here with the subWorkWith kind.
			ConvertAttributesAndVariablesToMethods(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Convert nodes of the grid tab attributes 
		/// </summary>
		/// <param name="entityManagerTab">XML document elment with definition of the grid tab in Entity Manager</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instance = null;
			string instancePath;
			XmlNode selectionInstanceNode, transaction, attributes;

			instance = new XmlDocument();
			// The base instance file is found by appending ".GarroTix" to the name in the
			// baseinstance attribute under instanceBasePath.
			instancePath = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
			// A missing file throws instead of logging, which stops the conversion of this tab.
			if (!IO.FileExists(instancePath))
				throw new ApplicationException("Default Grid instance " + instancePath + "not found");     

			instance.Load(instancePath);
			// The loaded instance is converted before its selection is read, so the copied nodes
			// are already in converted form.
			ConvertAttributesAndVariables(instance);

			// The path matches a selection/attributes element anywhere in the file; only the first
			// match is used.
			selectionInstanceNode = instance.SelectSingleNode("//selection/attributes");
			if (selectionInstanceNode == null)
				throw new ApplicationException("Default Grid instance " + instancePath + " doesn´t have selection node");
			else
				FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionInstanceNode);

			// ImportNode makes a deep copy owned by the tab's document, because nodes from another
			// XmlDocument cannot be appended directly. The first existing attributes child is
			// replaced rather than duplicated.
			attributes = entityManagerTab.OwnerDocument.ImportNode(selectionInstanceNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(attributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributes, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction already on the tab wins. Otherwise the base instance's transaction is
			// copied, and if the instance has none the tab stays without one.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				transaction = instance.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
			}
		}

		/// <summary>
		/// Removes from the copied selection the attributes the level already fixes. Without
		/// fixedData, the main transaction's primary key is treated as the fixed set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// Looks up the main transaction by its name first, then retries with a "T" prefix.
			Jalnora.Genexus.Common.Objects.Transaction mainTransactionObject = (Jalnora.Genexus.Common.Objects.Transaction)this.currentModel.GetKBObject(new Jalnora.Architecture.Common.Objects.QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
				mainTransactionObject = (Jalnora.Genexus.Common.Objects.Transaction)this.currentModel.GetKBObject(new Jalnora.Architecture.Common.Objects.QualifiedName("T" + mainTransactionName));

			if (fixedData == null)
			{
				foreach (TransactionAttribute pk in mainTransactionObject.Structure.Root.PrimaryKey)
				{
					Guid g = ObjClass.Attribute;
					// Selection entries are keyed by the Attribute class GUID, a hyphen and the
					// name from GetFixedAttributeName, so each primary key attribute is matched in
					// that form.
					XmlNode pkAttNode = MemberXmlNode(g + "-" + GetFixedAttributeName(pk.Attribute.ToString()), referencedAttributesNode);
					if (pkAttNode != null)
						referencedAttributesNode.RemoveChild(pkAttNode);
				}
			}
			else
			{
				// With fixedData, each stored attribute value is compared as it is, without
				// building the GUID key.
				foreach (XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode att;
					att = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (att != null)
						referencedAttributesNode.RemoveChild(att);
				}
			}
		}

		/// <summary>
		/// Returns the first attribute child whose attribute value equals attName exactly, or null.
		/// Callers therefore remove at most one entry per name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName.Equals(att.Attributes["attribute"].Value))
				{
					return att;
				}
			}
			return null;
		}

		/// <summary>
		/// Converts a tab that shows a user-defined web component; levelElement is not read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string gxobject;
			string EMOValue;
			string WarningMessage;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// The rename must precede the reads of gxobject below.
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			gxobject = GetFixedAttributeName(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// Checks for the object under an "H" prefix. If it is absent, gxobject is replaced by
			// the dummy web panel and the problem is logged both as a warning and as an instance
			// error.
			if (currentModel.GetKBObject(new Jalnora.Architecture.Common.Objects.QualifiedName("H" + gxobject)) == null)
			{
				string objname = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(objname);
				LogInstanceError(entityManagerTab, objname);
			}

			EnsureNodeWithValue(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// Values are swapped while the nodes are still named parameter. The children are then
			// renamed before their parent, because the "parameters/parameter" path no longer
			// matches once the parent is renamed.
			SwitchParameterValueForName(entityManagerTab, "parameters/parameter", "name", "value");

			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			// Reports each argument value that is not a known attribute and contains no "&" as an
			// expression. For example, "CustomerId + 1" is logged but "&Id" is not.
			foreach (XmlNode EMO in entityManagerTab.SelectNodes("arguments/argument"))
			{
				EMOValue = EMO.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, EMOValue) == null)
				{
					if (!EMOValue.Contains("&"))
					{
						WarningMessage = "Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table";
						LogInstanceError(entityManagerTab, string.Format(WarningMessage, EMOValue));
					}
				}
			}

			ConvertAttributesAndVariablesToMethods(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so this import reports no obsolete objects.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}

}
