/*
 * Converts the tab definitions of an older pattern-instance XML layout into the newer layout by
 * editing each tab element in place. ConvertGridTab, ConvertDefaultGridTab and
 * ConvertUserDefinedTab each take one tab element. Grid tabs are renamed to subWorkWith and
 * user-defined tabs to userDefined, while a default-grid tab pulls its attribute list from a
 * separate instance file on disk. FixDefaultGridAttributes and MemberXmlNode trim that list by
 * dropping fixed-data attributes and the main transaction's key attributes. The methods share
 * base-class state: mainTransactionName, currentModel, instanceBasePath, oldSettingsFile and
 * _dummyWebPanelObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Expressions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.ActiveBI;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Xml;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Semantics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Encryption;
using Artech.Packages.Patterns.Common;
using Artech.Packages.Patterns.Language;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Packages.Patterns.UI;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Language.Parser;
using Artech.Architecture.UI.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Diagnostics;
using GarmeLin.WorkWithDevices;

namespace GarmeLin.GarroTix 
{
	internal class TalroVo: PatternImportHelper
	{
		
		/// <summary>
		/// Converts a grid tab by resolving its transaction, making sure the four mode attributes
		/// exist, setting description and name, and finally renaming the element to subWorkWith.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);

			// An empty name from GetTabTransactionName means the tab has no transaction. The tab
			// is still converted against the main transaction, with a warning logged on the
			// instance.
			if (transactionName == "")
			{
				string message = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, message);
				transactionName = mainTransactionName;

				// Without a transaction every mode is disabled
				XmlNode hModesNode = entityManagerTab.SelectSingleNode("modes");
				// Each mode attribute is created if it is absent and then always overwritten with
				// False, so modes that were True are switched off as well.
				if (hModesNode.Attributes["Insert"] == null)
				{
					XmlAttribute insertMode = hModesNode.OwnerDocument.CreateAttribute("Insert");
					hModesNode.Attributes.Append(insertMode);
				}
				hModesNode.Attributes["Insert"].Value = "False";

				if (hModesNode.Attributes["Update"] == null)
				{
					XmlAttribute updateMode = hModesNode.OwnerDocument.CreateAttribute("Update");
					hModesNode.Attributes.Append(updateMode);
				}
				hModesNode.Attributes["Update"].Value = "False";

				if (hModesNode.Attributes["Delete"] == null)
				{
					XmlAttribute deleteMode = hModesNode.OwnerDocument.CreateAttribute("Delete");
					hModesNode.Attributes.Append(deleteMode);
				}
				hModesNode.Attributes["Delete"].Value = "False";

				if (hModesNode.Attributes["Display"] == null)
				{
					XmlAttribute displayMode = hModesNode.OwnerDocument.CreateAttribute("Display");
					hModesNode.Attributes.Append(displayMode);
				}
				hModesNode.Attributes["Display"].Value = "False";
			}

			// Runs before the modes step, using either the tab's own transaction or the main
			// transaction as the fallback.
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			/*
			 * Fix modes
			 */
			XmlNode ohModesNode = entityManagerTab.SelectSingleNode("modes");
			// A tab with no modes element gets an empty one here, so the defaults below have a
			// node to attach to.
			if (ohModesNode == null)
			{
				ohModesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(ohModesNode);
			}

			// Unlike the fallback block above, this only adds missing modes with the value False
			// and keeps any values already present.
			if (ohModesNode.Attributes["Insert"] == null)
			{
				XmlAttribute ohInsertMode = ohModesNode.OwnerDocument.CreateAttribute("Insert");
				ohInsertMode.Value = "False";
				ohModesNode.Attributes.Append(ohInsertMode);
			}
			if (ohModesNode.Attributes["Update"] == null)
			{
				XmlAttribute ohUpdateMode = ohModesNode.OwnerDocument.CreateAttribute("Update");
				ohUpdateMode.Value = "False";
				ohModesNode.Attributes.Append(ohUpdateMode);
			}
			if (ohModesNode.Attributes["Delete"] == null)
			{
				XmlAttribute ohDeleteMode = ohModesNode.OwnerDocument.CreateAttribute("Delete");
				ohDeleteMode.Value = "False";
				ohModesNode.Attributes.Append(ohDeleteMode);
			}
			if (ohModesNode.Attributes["Display"] == null)
			{
				XmlAttribute ohDisplayMode = ohModesNode.OwnerDocument.CreateAttribute("Display");
				ohDisplayMode.Value = "False";
				ohModesNode.Attributes.Append(ohDisplayMode);
			}

			//Real pattern instance - Set properties and correct name
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// If the web component name equals the default grid name, the tab name becomes
			// "<default>". Otherwise the name gets an "H" prefix, so wcname "OrdersGrid" becomes
			// "HOrdersGrid".
			string defaultGridName = GetDefaultGridName(oldSettingsFile, mainTransactionName, transactionName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			if (webComponentName == defaultGridName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;

			// The element rename comes last, after all attribute edits on the tab.
			RenameNode(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Removes from referencedAttributesNode every attribute listed in fixedData and every
		/// primary-key attribute of the main transaction's root level, skipping names with no
		/// match. The transaction lookup tries mainTransactionName first, then the same name with a
		/// "T" prefix.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction t = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (t == null)
				t = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			// A null fixedData skips only the first removal pass; key attributes are still
			// removed.
			if (fixedData != null)
			{
				foreach (XmlNode current in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode node = MemberXmlNode(current.Attributes["attribute"].Value, referencedAttributesNode);
					if (node == null)
						continue;

					referencedAttributesNode.RemoveChild(node);
				}
			}

			foreach (TransactionAttribute keyAttribute in ((TransactionLevel)t.Structure.Root).PrimaryKey)
			{
				// The lookup key is the ObjClass.Attribute text, a hyphen and the converted
				// attribute name, so it must match the form stored in the "attribute" values.
				XmlNode current = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertObjectName(keyAttribute.Attribute.Name), referencedAttributesNode);
				if (current == null)
					continue;

				referencedAttributesNode.RemoveChild(current);
			}
		}

		/// <summary>
		/// Scans the attribute children in order and returns the first whose "attribute" value
		/// equals attName exactly, or null if none matches.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode returnNode = null;
			foreach (XmlNode current in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == current.Attributes["attribute"].Value)
				{
					returnNode = current;
					break;
				}
			}
			return returnNode;
		}


		/// <summary>
		/// Replaces the tab's attributes with the selection attributes from its base default-grid
		/// instance file, after trimming fixed-data and key attributes. It also copies that file's
		/// transaction when the tab has none.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument nifDG;
			XmlNode nifmain3;
			XmlNode atr;

			nifDG = new XmlDocument();
			// The default-grid instance file is resolved as
			// "<instanceBasePath>/<baseinstance>.GarroTix"; a missing file or a missing
			// selection/attributes node aborts the import of this tab.
			string defaultGridPath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (File.Exists(defaultGridPath))
			{
				nifDG.Load(defaultGridPath);
				ConvertAttributesAndVariables(nifDG);
				// The // path searches the whole loaded document, and the first
				// selection/attributes node found is used.
				atr = nifDG.SelectSingleNode(@"//selection/attributes");
				if (atr == null)
					throw new System.ApplicationException("Default Grid instance " + defaultGridPath + " doesn´t have selection node");

				FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), atr);
			}
			else
			{
				throw new System.ApplicationException("Default Grid instance " + defaultGridPath + "not found");
			}

			// ImportNode with deep set to true brings the trimmed attributes into the tab's
			// document. They replace an existing attributes child or are appended.
			nifmain3 = entityManagerTab.OwnerDocument.ImportNode(atr, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(nifmain3);
			else
				entityManagerTab.ReplaceChild(nifmain3, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction already present on the tab is kept; the file's transaction only fills
			// a gap.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transactionNode = nifDG.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
			}
		}

		/// <summary>
		/// Converts a user-defined tab by checking its web panel, turning parameters into arguments
		/// and renaming the element to userDefined.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string userDefinedObject;
			string warning;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			userDefinedObject = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// Existence is checked under the converted name with an "H" prefix. If that panel is
			// missing, gxobject is pointed at the dummy web panel and both a general warning and
			// an instance error are logged.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + userDefinedObject)) == null)
			{
				warning = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(warning);
				LogInstanceError(entityManagerTab, warning);
			}
			// Runs after any replacement, so it converts either the original object name or the
			// dummy panel's name.
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

			/*
			 * Fix Arguments 
			 */
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			// The order matters. The name attribute is renamed to value while the nodes are still
			// called parameter, then the nodes become argument, then the container becomes
			// arguments, and the loop below selects by these final names.
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			XmlNodeList arguments = entityManagerTab.SelectNodes("arguments/argument");
			foreach (XmlNode argument in arguments)
			{
				// Model attributes and &-prefixed variables are accepted. Any other expression is
				// kept but logged as an instance error.
				string expression = argument.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, expression) != null)
					continue;

				if (expression.StartsWith("&"))
					continue;

				LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", expression));
			}
			RenameNode(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns an empty list, so no objects are reported as obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
