/*
 * Converts tab elements of an entity-manager XML description into pattern-instance tab form,
 * editing each tab element in place. Grid tabs get a transaction name resolved against the model,
 * a modes element whose four flags default to False, and a new name. Default grid tabs take their
 * attribute list from a base instance file, after fixed and primary-key attributes are removed.
 * User-defined tabs have their web panel checked and their arguments screened. The grid and
 * user-defined converters finish by calling CloneAllTabs, and transaction lookups try the bare
 * name first, then the name with a "T" prefix.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Packages.Patterns.Objects;
	using Artech.Architecture.Common.Objects;
	using Artech.Packages.Patterns.Custom;

	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Resolves the tab's transaction, then normalizes modes, description and name before
		/// cloning the tab as subWorkWith. settingsTransactionName keeps the name as read, before
		/// any "T" prefix is added, and that form is what the default-name comparison below uses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string relatedTransactionName = GetTabTransactionName(entityManagerTab);
			string settingsTransactionName = relatedTransactionName;
			XmlNode modes;

			if (relatedTransactionName != "")
			{
				relatedTransactionName = GetTransactionNameInKB(relatedTransactionName);
			}
			else
			{
				string compareValue = String.Concat(new string[] { "View  ", entityManagerNode.Attributes["name"].Value, " Tab Code: ", entityManagerTab.Attributes["name"].Value, " ObjectName: ", entityManagerTab.Attributes["wcname"].Value, ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct." });
				LogInstanceWarning(entityManagerTab, compareValue);
				relatedTransactionName = mainTransactionInKBName;
				settingsTransactionName = mainTransactionName;

				// Unlike the defaulting further down, this branch overwrites any existing mode
				// values, so a tab with no transaction of its own ends with insert, update, delete
				// and display all False.
				modes = entityManagerTab.SelectSingleNode("modes");
				if (modes.Attributes["Insert"] == null)
				{
					XmlAttribute enableInsert = modes.OwnerDocument.CreateAttribute("Insert");
					modes.Attributes.Append(enableInsert);
				}
				modes.Attributes["Insert"].Value = "False";
				if (modes.Attributes["Update"] == null)
				{
					XmlAttribute enableUpdate = modes.OwnerDocument.CreateAttribute("Update");
					modes.Attributes.Append(enableUpdate);
				}
				modes.Attributes["Update"].Value = "False";
				if (modes.Attributes["Delete"] == null)
				{
					XmlAttribute enableDelete = modes.OwnerDocument.CreateAttribute("Delete");
					modes.Attributes.Append(enableDelete);
				}
				modes.Attributes["Delete"].Value = "False";
				if (modes.Attributes["Display"] == null)
				{
					XmlAttribute enableDisplay = modes.OwnerDocument.CreateAttribute("Display");
					modes.Attributes.Append(enableDisplay);
				}
				modes.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

			// Selected again because the branch above may not have run; missing attributes are
			// created as False, while values already present are kept.
			modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}
			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute enableInsert = modes.OwnerDocument.CreateAttribute("Insert");
				enableInsert.Value = "False";
				modes.Attributes.Append(enableInsert);
			}
			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute enableUpdate = modes.OwnerDocument.CreateAttribute("Update");
				enableUpdate.Value = "False";
				modes.Attributes.Append(enableUpdate);
			}
			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute enableDelete = modes.OwnerDocument.CreateAttribute("Delete");
				enableDelete.Value = "False";
				modes.Attributes.Append(enableDelete);
			}
			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute enableDisplay = modes.OwnerDocument.CreateAttribute("Display");
				enableDisplay.Value = "False";
				modes.Attributes.Append(enableDisplay);
			}

			// The old name must become the description before name is overwritten below; reversing
			// these steps would lose it.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// When wcname equals oldSettingsFile + mainTransactionName + settingsTransactionName,
			// the tab is named <default>; otherwise it becomes "H" + wcname, for example
			// "OrderLines" gives "HOrderLines".
			string tabInternalName = String.Concat(oldSettingsFile, mainTransactionName, settingsTransactionName);
			string tabSettingsName = entityManagerTab.Attributes["wcname"].Value;
			if (tabSettingsName != tabInternalName)
			{
				entityManagerTab.Attributes["name"].Value = String.Concat("H", tabSettingsName);
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}

			CloneAllTabs(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Returns the name unchanged when the model has a transaction by that name, otherwise the
		/// name with "T" prepended, for example "Invoice" not found gives "TInvoice". The prefixed
		/// name is not looked up.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] private string GetTransactionNameInKB(string relatedTransactionName)
		{
			if (Transaction.Get(currentModel, new QualifiedName(relatedTransactionName)) == null)
			{
				relatedTransactionName = String.Concat("T", relatedTransactionName);
			}
			return relatedTransactionName;
		}

		/// <summary>
		/// Replaces the tab's attributes child with the selection attributes of its base instance,
		/// trimmed by FixDefaultGridAttributes, and copies the base instance's transaction only
		/// when the tab has none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			var xinstance = new XmlDocument();
			// The base instance file is "<instanceBasePath>\<baseinstance>.GarroTix". A missing
			// file stops the import with an exception.
			string instancePath = String.Concat(Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value), ".GarroTix");

			if (!File.Exists(instancePath))
			{
				throw new ApplicationException(String.Concat("Default Grid instance ", instancePath, "not found"));
			}

			xinstance.Load(instancePath);
			// Runs on the loaded document before the selection node is read, so the attributes
			// trimmed and imported below come from the converted document.
			ConvertAttributesAndVariables(xinstance);

			XmlNode referencedAttributesNode = xinstance.SelectSingleNode("//selection/attributes");
			if (referencedAttributesNode == null)
			{
				throw new ApplicationException(String.Concat("Default Grid instance ", instancePath, " doesn´t have selection node"));
			}

			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

			// ImportNode is needed because the node belongs to another XmlDocument, and appending
			// a foreign node directly throws.
			XmlNode attributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(attributesNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				// This path is anchored at the document root, unlike the // search used for the
				// selection attributes above.
				XmlNode transactionNode = xinstance.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
				}
			}
		}

		/// <summary>
		/// Removes from referencedAttributesNode, in place, each attribute listed in the level's
		/// fixedData and each primary-key attribute of the main transaction. The main transaction
		/// is looked up by its name first, then by "T" plus its name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = Transaction.Get(currentModel, new QualifiedName(String.Concat("T", mainTransactionName)));
			}

			XmlNode memberXmlNode;
			if (fixedData != null)
			{
				foreach (XmlNode fixedAttributeNode in fixedData.SelectNodes("attributes/attribute"))
				{
					memberXmlNode = MemberXmlNode(fixedAttributeNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (memberXmlNode != null)
					{
						referencedAttributesNode.RemoveChild(memberXmlNode);
					}
				}
			}

			// Key attributes are matched by the string of ObjClass.Attribute, a dash and the short
			// attribute name; a key that is not in the list is skipped.
			foreach (TransactionAttribute keyAttribute in mainTransactionObject.Structure.Root.PrimaryKey)
			{
				memberXmlNode = MemberXmlNode(String.Concat(ObjClass.Attribute.ToString(), "-", GetShortName(keyAttribute.Attribute.Name)), referencedAttributesNode);
				if (memberXmlNode != null)
				{
					referencedAttributesNode.RemoveChild(memberXmlNode);
				}
			}
		}

		/// <summary>
		/// Linear scan that returns the first attribute child whose attribute value equals attName,
		/// or null. Later duplicates stay, so each removal above takes out only one match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attributeNode.Attributes["attribute"].Value)
				{
					return attributeNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies name to description and checks that a web panel named "H" plus the short gxobject
		/// name exists in the model. If it does not, the dummy web panel is substituted and both a
		/// warning and an instance error are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			InstancePropertyConvert(entityManagerTab, "wcname", "gxobject");

			string gxObject = GetShortName(entityManagerTab.Attributes["gxobject"].Value);
			if (WebPanel.Get(currentModel, new QualifiedName(String.Concat("H", gxObject))) == null)
			{
				// The original gxobject text is captured in the message before the attribute is
				// overwritten on the next line.
				string compareValue = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(compareValue);
				LogInstanceError(entityManagerTab, compareValue);
			}

			InstancePropertyConvert(entityManagerTab, "gxobject", ObjClass.WebPanel);
			InstancePropertyConvert(entityManagerTab, "parameters/parameter", "name", "value");
			InstancePropertyConvert(entityManagerTab, "parameters/parameter", "argument");
			InstancePropertyConvert(entityManagerTab, "parameters", "arguments");

			// An argument passes if it names an attribute in the model or starts with "&".
			// Anything else, such as "Total*2", is logged as an expression, but conversion still
			// continues.
			foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argumentValue = argumentNode.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) != null)
				{
					continue;
				}
				if (argumentValue.StartsWith("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
			}

			CloneAllTabs(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns a new empty list on every call, so no objects are reported obsolete for any
		/// instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
