/*
 * Converts tab definitions from an older entity-manager instance XML into the newer pattern's tab
 * format by editing the XML elements in place. ConvertGridTab handles tabs that link to a related
 * transaction. ConvertDefaultGridTab copies an attribute selection from a separate base instance
 * file into the tab. ConvertUserDefinedTab points the tab at a web panel. The grid and
 * user-defined conversions end by setting the tab type. All of them read state held by the base
 * helper, such as mainTransactionName, currentModel, instanceBasePath and oldSettingsFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Common.Services.Naming;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Wizards;
using System.IO;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.IO;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Utils;
using Artech.Architecture.Common.Objects.Properties;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty name means the tab carried no transaction node, so the main transaction is
			// used instead and the tab is flagged for checking.
			string transactionName = GetTabTransactionName(entityManagerTab);

			if (transactionName == "")
			{
				string warningMessage = string.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
				LogInstanceWarning(entityManagerTab, warningMessage);

				transactionName = mainTransactionName;

				// When the main transaction is substituted, all four modes are forced to "False",
				// overwriting any values the tab already had.
				XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");

				if (tabModes.Attributes["Insert"] == null)
				{
					XmlAttribute tabInsert = tabModes.OwnerDocument.CreateAttribute("Insert");
					tabModes.Attributes.Append(tabInsert);
				}
				tabModes.Attributes["Insert"].Value = "False";

				if (tabModes.Attributes["Update"] == null)
				{
					XmlAttribute tabUpdate = tabModes.OwnerDocument.CreateAttribute("Update");
					tabModes.Attributes.Append(tabUpdate);
				}
				tabModes.Attributes["Update"].Value = "False";

				if (tabModes.Attributes["Delete"] == null)
				{
					XmlAttribute tabDelete = tabModes.OwnerDocument.CreateAttribute("Delete");
					tabModes.Attributes.Append(tabDelete);
				}
				tabModes.Attributes["Delete"].Value = "False";

				if (tabModes.Attributes["Display"] == null)
				{
					XmlAttribute tabDisplay = tabModes.OwnerDocument.CreateAttribute("Display");
					tabModes.Attributes.Append(tabDisplay);
				}
				tabModes.Attributes["Display"].Value = "False";
			}

			// The modes pass below only adds missing mode attributes with "False" and never
			// overwrites existing ones. Values forced above stay False, and values the tab already
			// had are kept.
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute subWWInsert = modes.OwnerDocument.CreateAttribute("Insert");
				subWWInsert.Value = "False";
				modes.Attributes.Append(subWWInsert);
			}

			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute subWWUpdate = modes.OwnerDocument.CreateAttribute("Update");
				subWWUpdate.Value = "False";
				modes.Attributes.Append(subWWUpdate);
			}

			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute subWwDelete = modes.OwnerDocument.CreateAttribute("Delete");
				subWwDelete.Value = "False";
				modes.Attributes.Append(subWwDelete);
			}

			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute subWWDisplay = modes.OwnerDocument.CreateAttribute("Display");
				subWWDisplay.Value = "False";
				modes.Attributes.Append(subWWDisplay);
			}

			// The old name is copied into description before name is overwritten below. Swapping
			// these steps would lose the original name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// A tab whose wcname matches the default sub-work-with object name for this main and
			// related transaction pair is named "<default>". Otherwise it gets an "H" prefix. For
			// example, wcname "OrderLines" that differs from the default becomes "HOrderLines".
			string defaultObjectName = GetSubWorkWithObjectName(oldSettingsFile, mainTransactionName, transactionName);
			string wcname = entityManagerTab.Attributes["wcname"].Value;

			if (wcname == defaultObjectName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + wcname;
			}

			SetTabType(entityManagerTab, "subWorkWith");
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultInstance = new XmlDocument();

			// The base instance file is "<instanceBasePath>/<baseinstance>.GarroTix". For
			// example, baseinstance "Customers" gives ".../Customers.GarroTix".
			string objectName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			if (File.Exists(objectName))
			{
				defaultInstance.Load(objectName);
			}
			else
			{
				// A missing base instance aborts the conversion with an exception rather than a
				// logged warning.
				throw new ApplicationException(string.Concat("Default Grid instance ", objectName, "not found"));
			}

			// The conversion runs on the whole loaded document before the selection node is read.
			// The attributes matched and imported below therefore come from the converted
			// document.
			ConvertAttributesAndVariables(defaultInstance);

			XmlNode attributesSection = defaultInstance.SelectSingleNode("//selection/attributes");
			if (attributesSection == null)
			{
				throw new ApplicationException(string.Concat("Default Grid instance ", objectName, " doesn´t have selection node"));
			}

			// fixedData may be null when the level has no view/fixedData. FixDefaultGridAttributes
			// then only reorders primary key attributes.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), attributesSection);

			// The selection belongs to another XmlDocument, so it must be imported before it can
			// be added to the tab.
			XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(attributesSection, true);

			// An existing attributes child is replaced as a whole, not merged.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(importedAttributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction is copied only when the tab has none and the base instance provides
			// one.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode instanceTransaction = defaultInstance.SelectSingleNode("Pattern/instance/transaction");

				if (instanceTransaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransaction, true));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			XmlNode attributeXmlNode = null;
			// Looks up the main transaction by its plain name first, then with a "T" prefix.
			Transaction EMTransaction = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));

			if (EMTransaction == null)
			{
				EMTransaction = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}
		
			if (fixedData != null)
			{
				// Each matching node is already a child of referencedAttributesNode, so
				// AppendChild moves it to the end instead of duplicating it. Fixed-data attributes
				// and then key attributes end up last. For example, selection A,B,C with fixed
				// data B and key A becomes C,B,A. Names absent from the selection are skipped.
				foreach (XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
				{
					attributeXmlNode = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (attributeXmlNode == null)
					{
						continue;
					}

					referencedAttributesNode.AppendChild(attributeXmlNode);
				}
			}

			//Add primary key
			foreach (TransactionAttribute primaryKeyAttribute in EMTransaction.Structure.GetFirstOutermost().PrimaryKey)
			{
				// The lookup key is the attribute class name, a dash and the converted attribute
				// name, matching the form of the selection's "attribute" values.
				attributeXmlNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + ConvertObjectName(primaryKeyAttribute.Attribute.Name), referencedAttributesNode);

				if (attributeXmlNode == null)
				{
					continue;
				}

				referencedAttributesNode.AppendChild(attributeXmlNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Scans only direct "attribute" children and compares with an ordinal, case-sensitive
			// match. The first match is returned, and null when none matches.
			foreach (XmlNode referencedAttribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (string.Equals(attName, referencedAttribute.Attributes["attribute"].Value))
					return referencedAttribute;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// The old wcname attribute becomes gxobject, and the rest of the method reads it under
			// that name.
			ReplaceAttribute(entityManagerTab, "wcname", "gxobject");

			string webPanelName = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// Existence is checked against the converted name with an "H" prefix. If it is not
			// found, gxobject is replaced by the dummy web panel's name, and both a general
			// warning and an instance error are logged. The reference conversion below then runs
			// on whichever value remains.
			if (currentModel.Objects.Get(new QualifiedName("H" + webPanelName)) == null)
			{
				string fixMessage = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());

				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;

				LogWarning(fixMessage);
				LogInstanceError(entityManagerTab, fixMessage);
			}
			
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// The child nodes are renamed while they still sit under "parameters". Renaming the
			// parent first would stop the "parameters/parameter" path from matching.
			RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");

			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			//Check if any argument is an expresion and LogError
			foreach (XmlNode arg in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argName = arg.Attributes["value"].Value;

				if (currentModel.Objects.Get(argName) == null)
				{
					if (!argName.Contains("&"))
					{
						LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argName));
					}
				}
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
