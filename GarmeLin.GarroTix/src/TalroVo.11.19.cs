/*
 * Converts the tab elements of an old entity-manager instance into the new pattern's tab format by
 * editing the passed XML in place. Grid tabs get a related transaction, a full set of mode
 * attributes and a name chosen by comparing with the old settings. Default grid tabs take their
 * attribute selection from a serialized instance file on disk. User-defined tabs turn their web
 * component and parameters into gxobject and arguments. Each converter ends with ConvertTabType,
 * and problems are logged and conversion goes on, except that a missing default-grid file or
 * selection node throws.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Options;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Loggers;
using LanviRa.SyncLayer;
using LanviRa.UI;
using LanviRa.Utils;
using LanviRa.Utils.Export;
using Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode) {

			string mainTransName = GetTabTransactionName(entityManagerTab);
			string referencedViewDescription, referencedViewName;

			// With no transaction on the tab, the instance's main transaction stands in and every
			// mode is forced to "False", so the tab starts with all modes off.
			if (mainTransName == "") {
				string message = string.Format("View  {0} Tab Code: {1} ObjectName: {2},  doesn't contain transaction node. Instance transaction node is added. " +
						"Please verify transaction node is correct.", entityManagerNode.Attributes["name"].Value, entityManagerTab.Attributes["name"].Value, entityManagerTab.Attributes["wcname"].Value);
				LogInstanceWarning(entityManagerTab, message);
				mainTransName = mainTransactionName;
				XmlNode instanceModes = entityManagerTab.SelectSingleNode("modes");
				foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" }) {
					if (instanceModes.Attributes[mode] == null) {
						instanceModes.Attributes.Append(instanceModes.OwnerDocument.CreateAttribute(mode));
					}
					instanceModes.Attributes[mode].Value = "False";
				}
			}

			SetRelatedTransactionInTab(entityManagerTab, mainTransName);

			// This pass only adds mode attributes that are missing, defaulting them to "False",
			// and keeps values already present.
			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null) {
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			foreach (string mode in new string[] { "Insert", "Update", "Delete", "Display" }) {
				if (modes.Attributes[mode] == null) {
					XmlAttribute modeAttribute = modes.OwnerDocument.CreateAttribute(mode);
					modeAttribute.Value = "False";
					modes.Attributes.Append(modeAttribute);
				}
			}

			// Description is copied from name before name is overwritten below, so the old tab
			// name survives there.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			referencedViewName = GetOldSubViewName(oldSettingsFile, mainTransactionName, mainTransName);
			referencedViewDescription = entityManagerTab.Attributes["wcname"].Value;

			// For example, a wcname equal to the old sub-view name makes the tab "<default>",
			// while a wcname of "Customer" that differs becomes "HCustomer".
			if (referencedViewDescription == referencedViewName) {
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else {
				entityManagerTab.Attributes["name"].Value = "H" + referencedViewDescription;
			}

			ConvertTabType(entityManagerTab, "subWorkWith");
		}



		/// <summary>
		/// Builds the tab's attribute selection from the serialized instance named by baseinstance,
		/// so "Orders" is read from "Orders.GarroTix" under instanceBasePath.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab) {


			XmlDocument instanceDoc;
			XmlNode selection;
			XmlNode instanceTransaction;
			XmlNode externalReferencesNode = null;
			string serializedInstancePath;

			instanceDoc = new XmlDocument();
			serializedInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";

			if (!File.Exists(serializedInstancePath)) {
				throw new System.ApplicationException("Default Grid instance " + serializedInstancePath + "not found");
			}

			instanceDoc.Load(serializedInstancePath);
			ConvertAttributesAndVariables(instanceDoc);

			// Takes the first attributes element under any selection node in the file, wherever it
			// sits.
			if ((selection = instanceDoc.SelectSingleNode("//selection/attributes")) == null) {
				throw new System.ApplicationException("Default Grid instance " + serializedInstancePath + " doesn´t have selection node");
			}

			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selection);
			// The selection belongs to instanceDoc, so it has to be imported into the tab's
			// document before it can be inserted there.
			externalReferencesNode = entityManagerTab.OwnerDocument.ImportNode(selection, true);

			// An existing attributes child is replaced whole, so no earlier selection is merged
			// in.
			XmlNode entityManagerAttributeSelection = entityManagerTab.SelectSingleNode("attributes");
			if (entityManagerAttributeSelection != null) {
				entityManagerTab.ReplaceChild(externalReferencesNode, entityManagerAttributeSelection);
			}

			else {
				entityManagerTab.AppendChild(externalReferencesNode);
			}

			// The instance's transaction is copied only when the tab has none, so a transaction
			// already on the tab wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null) {
				instanceTransaction = instanceDoc.SelectSingleNode("Pattern/instance/transaction");
				if (instanceTransaction != null) {
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransaction, true));
				}
			}

		}

		/// <summary>
		/// AppendChild on a node already in referencedAttributesNode moves it to the end, so
		/// matched fixed-data attributes and then primary-key attributes end up last, in that
		/// order; nothing is copied, and names with no match are skipped.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode) {

			XmlNode finalFace;
			if (fixedData != null) {
				foreach (XmlNode fixedDataattribute in fixedData.SelectNodes("attributes/attribute")) {

					var attrName = fixedDataattribute.Attributes["attribute"].Value;

					var xmlNode = MemberXmlNode(attrName, referencedAttributesNode);
					if (xmlNode == null) {
						continue;
					}


					referencedAttributesNode.AppendChild(xmlNode);

				}
			}
			Transaction transaction;
			// Looks the transaction up by the main name first, then with a "T" prefix.
			transaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));

			if (transaction == null)
				transaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));

			foreach (TransactionAttribute primarykey in transaction.Structure.Root.PrimaryKey) {

				// Selection entries are keyed as the attribute class text, a hyphen and the
				// attribute id, so the key name is turned into that form before matching.
				XmlNode PrimaryKeyAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetAttributeIdFromName(primarykey.Attribute.Name), referencedAttributesNode);


				if (PrimaryKeyAttribute == null) {continue;}


				finalFace = PrimaryKeyAttribute;



				referencedAttributesNode.AppendChild(finalFace);

			}

		}




		/// <summary>
		/// Returns the first attribute child whose "attribute" value equals attName exactly, or
		/// null when none matches.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode) {
			XmlNode Result = null;
			foreach (XmlNode linkePartAttribute in referencedAttributesNode.SelectNodes("attribute")) {
				if (attName != linkePartAttribute.Attributes["attribute"].Value)
					continue;
				Result = linkePartAttribute;
				break;
			}
			return Result;
		}



		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab) {

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			// The web panel is looked up as "H" plus the attribute id from gxobject; when it is
			// not found, the dummy object is put in its place and both a warning and an instance
			// error are logged.
			string gxobject = GetAttributeIdFromName(entityManagerTab.Attributes["gxobject"].Value);
			if (currentModel.GetObject(new QualifiedName("H" + gxobject)) == null) {
				string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			SetObjectIdAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);

			InstanciateVariable(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			// An argument is accepted when its value names a model object or contains "&"; any
			// other value is reported as an expression needing attention, but conversion goes on.
			foreach (XmlNode item in entityManagerTab.SelectNodes("arguments/argument")) {

				string value = item.Attributes["value"].Value;

				if (currentModel.GetObject(value) != null) {
					continue;
				}


				if (value.Contains("&")) {
					continue;
				}

				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
			}

			ConvertTabType(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns an empty list, so no objects are reported obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile) {
			return new List<KBObjectNameKey>();
		}
	}
}
