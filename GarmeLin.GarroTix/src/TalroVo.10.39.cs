/*
 * Converts tab definitions in a pattern instance XML document to a newer layout, with one entry
 * point per tab kind: grid tabs tied to a transaction, default grid tabs rebuilt from an older
 * instance file on disk, and user-defined tabs that point at a web panel. Each method edits the
 * passed tab element in place. It relies on state and helpers inherited from PatternImportHelper,
 * such as mainTransactionName, instanceBasePath, oldSettingsFile and currentModel, and ends by
 * tagging the tab with a property naming its kind. ConvertDefaultGridTab calls
 * FixDefaultGridAttributes, which uses MemberXmlNode to drop attributes the new tab should not
 * list. Most problems are logged on the instance, but ConvertDefaultGridTab throws instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;

using System.Xml;
using Artech.Common.Helpers.Xml;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Adds grid and user-defined tab conversion on top of PatternImportHelper and keeps no fields
	/// of its own.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		#region Grids

		/// <summary>
		/// Resolves the tab's transaction, ensures a modes element exists, copies the old name into
		/// description, then renames the tab. Later steps depend on that order.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string tabTransactionName = GetTabTransactionName(entityManagerTab);

			// With no transaction, the tab falls back to the main transaction and every mode on
			// its modes element is set to False. This branch expects the tab to already have a
			// modes child.
			if (tabTransactionName == "")
			{
				string warning = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, warning);
				tabTransactionName = mainTransactionName;

				XmlNode settingsModes = entityManagerTab.SelectSingleNode("modes");
				if (settingsModes.Attributes["Insert"] == null)
				{
					XmlAttribute settingInsertNode = settingsModes.OwnerDocument.CreateAttribute("Insert");
					settingsModes.Attributes.Append(settingInsertNode);
				}
				settingsModes.Attributes["Insert"].Value = "False";

				if (settingsModes.Attributes["Update"] == null)
				{
					XmlAttribute settingUpdateNode = settingsModes.OwnerDocument.CreateAttribute("Update");
					settingsModes.Attributes.Append(settingUpdateNode);
				}
				settingsModes.Attributes["Update"].Value = "False";

				if (settingsModes.Attributes["Delete"] == null)
				{
					XmlAttribute settingDeleteNode = settingsModes.OwnerDocument.CreateAttribute("Delete");
					settingsModes.Attributes.Append(settingDeleteNode);
				}
				settingsModes.Attributes["Delete"].Value = "False";

				if (settingsModes.Attributes["Display"] == null)
				{
					XmlAttribute settingDisplayNode = settingsModes.OwnerDocument.CreateAttribute("Display");
					settingsModes.Attributes.Append(settingDisplayNode);
				}
				settingsModes.Attributes["Display"].Value = "False";
			}

			// The transaction is written before the modes element is created, so this step does
			// not depend on modes being present.
			SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);

			// A tab that had a transaction may reach this point without a modes element, so one is
			// created here.
			XmlNode instanceModesNode = entityManagerTab.SelectSingleNode("modes");
			if (instanceModesNode == null)
			{
				instanceModesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(instanceModesNode);
			}

			if (instanceModesNode.SelectNodes("Insert") == null)
			{
				XmlAttribute instanceInsertNode = instanceModesNode.OwnerDocument.CreateAttribute("Insert");
				instanceInsertNode.Value = "False";
				instanceModesNode.Attributes.Append(instanceInsertNode);
			}
			if (instanceModesNode.SelectNodes("Update") == null)
			{
				XmlAttribute instanceUpdateNode = instanceModesNode.OwnerDocument.CreateAttribute("Update");
				instanceUpdateNode.Value = "False";
				instanceModesNode.Attributes.Append(instanceUpdateNode);
			}
			if (instanceModesNode.SelectNodes("Delete") == null)
			{
				XmlAttribute instanceDeleteNode = instanceModesNode.OwnerDocument.CreateAttribute("Delete");
				instanceDeleteNode.Value = "False";
				instanceModesNode.Attributes.Append(instanceDeleteNode);
			}
			if (instanceModesNode.SelectNodes("Display") == null)
			{
				XmlAttribute instanceDisplayNode = instanceModesNode.OwnerDocument.CreateAttribute("Display");
				instanceDisplayNode.Value = "False";
				instanceModesNode.Attributes.Append(instanceDisplayNode);
			}

			// The old name has to be read here, before the lines below overwrite it.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// If formatting oldSettingsFile with the main and tab transaction names gives a
			// different name than wcname, the tab becomes "H" + wcname (for example "OrdersTab"
			// gives "HOrdersTab"). Otherwise it is marked "<default>".
			string settingsTabName = string.Format(oldSettingsFile, mainTransactionName, tabTransactionName);
			string instanceTabName = entityManagerTab.Attributes["wcname"].Value;

			if (instanceTabName != settingsTabName)
				entityManagerTab.Attributes["name"].Value = "H" + instanceTabName;
			else
				entityManagerTab.Attributes["name"].Value = "<default>";

			AddProperty(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Rebuilds the tab's grid attributes from the old instance named by "baseinstance" plus
		/// the ".GarroTix" extension. Throws if that file is missing or has no selection
		/// attributes.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceDoc;
			string oldInstancePath;
			XmlNode oldSelectionNode;
			XmlNode settingsAttributes;
			XmlNode mainTransaction;	
			
			// For a baseinstance of "Customer", this builds instanceBasePath combined with
			// "Customer.GarroTix".
			oldInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			if (!File.Exists(oldInstancePath))
				throw new ApplicationException("Default Grid instance " + oldInstancePath + "not found");

			instanceDoc = new XmlDocument();
			instanceDoc.Load(oldInstancePath);
			// Attributes and variables are converted first, so the selection copied below is
			// already in the new form.
			ConvertAttributesAndVariables(instanceDoc);
			
			oldSelectionNode = instanceDoc.SelectSingleNode("//selection/attributes");

			if (oldSelectionNode == null)
                throw new ApplicationException("Default Grid instance " + oldInstancePath + " doesn´t have selection node");

			// Pruning happens before the import, so removed attributes are never copied into the
			// tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), oldSelectionNode);

			// ImportNode is required because the selection node belongs to the separately loaded
			// document. It replaces any existing attributes child rather than adding a second one.
			settingsAttributes = entityManagerTab.OwnerDocument.ImportNode(oldSelectionNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(settingsAttributes);
			else
				entityManagerTab.ReplaceChild(settingsAttributes, entityManagerTab.SelectSingleNode("attributes"));

			// The old instance's transaction is copied only when the tab has none, so an explicit
			// one wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				mainTransaction = instanceDoc.SelectSingleNode("Pattern/instance/transaction");
				if (mainTransaction != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(mainTransaction, true));
			}
		}

		/// <summary>
		/// Removes from the referenced attributes every attribute listed in the level's fixed data
		/// and every primary-key attribute of the main transaction.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its plain name first, then with a "T" prefix.
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				// A fixed-data entry removes the referenced attribute whose "attribute" value
				// matches it exactly. Entries with no match are ignored.
				foreach (XmlNode attribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode fixedAttribute = MemberXmlNode(attribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (fixedAttribute != null)
						referencedAttributesNode.RemoveChild(fixedAttribute);
				}
			}

			foreach (TransactionAttribute i in transaction.Structure.Root.PrimaryKey)
			{
				Guid attributeClass = Jalnora.Genexus.Common.ObjClass.Attribute;
				// Referenced attributes are keyed as the attribute class GUID, a hyphen, then the
				// KB3ToKB2 form of the key attribute's name.
				XmlNode attribute = MemberXmlNode(attributeClass.ToString() + "-" + KB3ToKB2(i.Attribute.ToString()), referencedAttributesNode);
				if (attribute != null)
					referencedAttributesNode.RemoveChild(attribute);
			}
		}

		/// <summary>
		/// Linear search that returns the first "attribute" child whose "attribute" value equals
		/// attName, or null when none matches.
		/// </summary>
		XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode result = null;
			foreach (XmlNode attributeNode in referencedAttributesNode.SelectNodes("attribute"))
			{						
				if (attName == attributeNode.Attributes["attribute"].Value)
				{
					result = attributeNode;
					break;
				}
			}
			return result;
		}

		#endregion

		#region User defined
		/// <summary>
		/// Points the tab at a web panel, falling back to a dummy panel when the named one is not
		/// found. It then converts the parameters to arguments and checks each argument value.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			SafeSet(entityManagerTab, "wcname", "gxobject");

			string webPanelName = KB3ToKB2(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// The existence check uses the "H"-prefixed name. A missing panel is swapped for the
			// dummy object and logged both as a warning and as an instance error, so conversion
			// continues.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webPanelName)) == null)
			{
				string messageLog = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(messageLog);
				LogInstanceError(entityManagerTab, messageLog);
			}

			SetPropertyValue(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);

			// The loop below reads arguments/argument elements and their value attribute, so it
			// runs after these three calls.
			ConvertPropertyCollectionProperty(entityManagerTab, "parameters/parameter", "name", "value");
			ConvertPropertyCollectionProperty(entityManagerTab, "parameters/parameter", "argument");
			ConvertPropertyCollectionProperty(entityManagerTab, "parameters", "arguments");

			//Validate variables in parameters
			foreach (XmlNode parameter in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = parameter.Attributes["value"].Value;
				// Values that are not attributes in the model pass only if they start with "&".
				// Anything else is reported as an expression that needs manual attention.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null)
				{
					if (value.StartsWith("&"))
						continue;

					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
				}
			}

			AddProperty(entityManagerTab, "userDefined");
		}
		#endregion

		#region Common			
		/// <summary>
		/// Returns an empty list, so no instance reports any obsolete objects.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<Jalnora.Architecture.Common.Objects.KBObjectNameKey>();
		}
		#endregion

	}
}
