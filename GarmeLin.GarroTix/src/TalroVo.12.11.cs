/*
 * Rewrites tab elements of an instance XML document into a new tab form, with one method for each
 * tab kind. Grid tabs look up their transaction in the current model and set any missing Insert,
 * Update, Delete and Display mode attributes to "False". They are then renamed to "<default>" or
 * to "H" plus their web component name. Default grid tabs load a separate base instance file,
 * strip fixed and primary key attributes from its selection list, and import that list into the
 * tab. User defined tabs turn their web component into a web panel reference and their parameters
 * into arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// An empty transaction name means the tab has none. In that case it falls back to the main
		/// transaction in the knowledge base and overwrites all four modes with "False", even ones
		/// already set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);
			if (transactionName == "")
			{
				string msg = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, msg);
				transactionName = mainTransactionInKBName;
				XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
				if (modesNode.Attributes["Insert"] == null)
				{
					XmlAttribute inInsert = modesNode.OwnerDocument.CreateAttribute("Insert");
					modesNode.Attributes.Append(inInsert);
				}
				// Existing values are overwritten here, unlike the block after
				// SetRelatedTransactionInTab, which only fills in missing attributes.
				modesNode.Attributes["Insert"].Value = "False";
				if (modesNode.Attributes["Update"] == null)
				{
					XmlAttribute inUpdate = modesNode.OwnerDocument.CreateAttribute("Update");
					modesNode.Attributes.Append(inUpdate);
				}
				modesNode.Attributes["Update"].Value = "False";
				if (modesNode.Attributes["Delete"] == null)
				{
					XmlAttribute inDelete = modesNode.OwnerDocument.CreateAttribute("Delete");
					modesNode.Attributes.Append(inDelete);
				}
				modesNode.Attributes["Delete"].Value = "False";
				if (modesNode.Attributes["Display"] == null)
				{
					XmlAttribute inDisplay = modesNode.OwnerDocument.CreateAttribute("Display");
					modesNode.Attributes.Append(inDisplay);
				}
				modesNode.Attributes["Display"].Value = "False";
			}
			else
			{
				// A named transaction is mapped to the name it has in the knowledge base, possibly
				// with a "T" prefix.
				transactionName = GetTransactionNameInKB(transactionName);
			}
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			// Any mode attribute already present keeps its value and only missing ones default to
			// "False". After the fallback branch all four already exist, so nothing is added.
			XmlNode camposBandSettings = entityManagerTab.SelectSingleNode("modes");
			if (camposBandSettings == null)
			{
				camposBandSettings = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(camposBandSettings);
			}
			if (camposBandSettings.Attributes["Insert"] == null)
			{
				XmlAttribute insGridStyle = camposBandSettings.OwnerDocument.CreateAttribute("Insert");
				insGridStyle.Value = "False";
				camposBandSettings.Attributes.Append(insGridStyle);
			}
			if (camposBandSettings.Attributes["Update"] == null)
			{
				XmlAttribute updGridStyle = camposBandSettings.OwnerDocument.CreateAttribute("Update");
				updGridStyle.Value = "False";
				camposBandSettings.Attributes.Append(updGridStyle);
			}
			if (camposBandSettings.Attributes["Delete"] == null)
			{
				XmlAttribute delGridStyle = camposBandSettings.OwnerDocument.CreateAttribute("Delete");
				delGridStyle.Value = "False";
				camposBandSettings.Attributes.Append(delGridStyle);
			}
			if (camposBandSettings.Attributes["Display"] == null)
			{
				XmlAttribute disGridStyle = camposBandSettings.OwnerDocument.CreateAttribute("Display");
				disGridStyle.Value = "False";
				camposBandSettings.Attributes.Append(disGridStyle);
			}
			// The description must copy the name before the name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// A match with the web component name stored in the old settings means the tab used
			// the default name. Otherwise the name becomes "H" plus wcname, so "Orders" gives
			// "HOrders".
			string oldWebComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, transactionName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			if (webComponentName == oldWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}
			SetTabType(entityManagerTab, "subWorkWith");
		}
		
		/// <summary>
		/// When no transaction exists under the given name, "T" is prefixed: "Customer" becomes
		/// "TCustomer" if absent. The prefixed name is not checked again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			if (Transaction.Get(currentModel, new QualifiedName("", relatedTransactionName)) == null)
			{
				relatedTransactionName = "T" + relatedTransactionName;
			}
			return relatedTransactionName;
		}
		
		/// <summary>
		/// Merges the selection attributes of the referenced base instance file into the tab. The
		/// file path is the instance base path plus the "baseinstance" value plus
		/// ".GarroTix". A missing file or a missing selection node aborts the import with
		/// an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultGridNode = new XmlDocument();
			XmlNode transaction;
			XmlNode selection;
			// Plain concatenation, so a base path "inst/" and baseinstance "Grid1" give
			// "inst/Grid1.GarroTix".
			string defaultGridName = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
			if (File.Exists(defaultGridName))
			{
				defaultGridNode.Load(defaultGridName);
				// Names in the loaded file are converted before the selection is read, so later
				// comparisons use the converted names.
				ConvertAttributesAndVariables(defaultGridNode);
				selection = defaultGridNode.SelectSingleNode("//selection/attributes");
				if (selection == null)
				{
					throw new ApplicationException("Default Grid instance " + defaultGridName + " doesn´t have selection node");
				}
				// Entries are removed from the loaded copy before import, so the imported
				// selection no longer contains them.
				this.FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selection);
				// The selection belongs to another document, so it must be imported (deeply)
				// before it can be inserted here.
				XmlNode importedSelection = entityManagerTab.OwnerDocument.ImportNode(selection, true);
				// The selection goes right after an existing attributes element; otherwise it is
				// appended at the end.
				if (entityManagerTab.SelectSingleNode("attributes") != null)
				{
					entityManagerTab.InsertAfter(importedSelection, entityManagerTab.SelectSingleNode("attributes"));
				}
				else
				{
					entityManagerTab.AppendChild(importedSelection);
				}
				// A transaction from the base instance is copied only when the tab has none, so an
				// existing one is kept.
				if (entityManagerTab.SelectSingleNode("transaction") == null)
				{
					transaction = defaultGridNode.SelectSingleNode("Pattern/instance/transaction");
					if (transaction != null)
					{
						entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
					}
				}
				return;
			}
			// Reached only when the base instance file does not exist.
			StringBuilder message = new StringBuilder("Default Grid instance ");
			message.Append(defaultGridName);
			message.Append("not found");
			throw new ApplicationException(message.ToString());
		}
		
		/// <summary>
		/// The main transaction is looked up under its plain name and then with a "T" prefix. Fixed
		/// data attributes and primary key attributes are removed from the selection list, each by
		/// exact name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction currentModeTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (currentModeTransaction == null)
			{
				currentModeTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}
			if (fixedData != null)
			{
				foreach (XmlNode selectionAtt in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode referencedNode = null;
					// Fixed data entries already hold the full reference, so they are compared as
					// they stand.
					referencedNode = MemberXmlNode(selectionAtt.Attributes["attribute"].Value, referencedAttributesNode);
					if (referencedNode != null)
					{
						referencedAttributesNode.RemoveChild(referencedNode);
					}
				}
			}
			
			foreach (TransactionAttribute key in currentModeTransaction.Structure.Root.PrimaryKey)
			{
				XmlNode referencedNode = null;
				// Primary key names get the attribute class name and a hyphen prepended to match
				// the reference form used in the selection entries.
				string attName = ObjClass.Attribute.ToString() + "-" + FixReferencedObjectNameChanged(key.Attribute.ToString());
				referencedNode = MemberXmlNode(attName, referencedAttributesNode);
				if (referencedNode != null)
				{
					referencedAttributesNode.RemoveChild(referencedNode);
				}
			}
		}
		
		/// <summary>
		/// Scans the direct "attribute" children in document order with an exact, case-sensitive
		/// comparison. It returns the first match or null, so each call removes at most one
		/// duplicate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode att in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == att.Attributes["attribute"].Value)
				{
					return att;
				}
			}
			return null;
		}

		/// <summary>
		/// When "H" plus the referenced name is not a web panel in the model, gxobject is replaced
		/// by the dummy web panel and both a warning and an instance error are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			string referencedObjectName = this.FixReferencedObjectNameChanged(entityManagerTab.Attributes["gxobject"].Value.ToString());
			if (WebPanel.Get(currentModel, new QualifiedName("H" + referencedObjectName)) == null)
			{
				string msg = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(msg);
				LogInstanceError(entityManagerTab, msg);
			}
			// Runs after the fallback, so the dummy value is converted to a reference as well.
			ConvertObjectNameToReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// Attributes are renamed before the elements, because each path still uses the old
			// element names.
			RenameAttribute(entityManagerTab, "parameters/parameter", "name", "value");
			RenameElement(entityManagerTab, "parameters/parameter", "argument");
			RenameElement(entityManagerTab, "parameters", "arguments");
			XmlNodeList argumentsList = entityManagerTab.SelectNodes("arguments/argument");
			// An argument passes if it names an existing attribute or contains an ampersand. Any
			// other value is logged as an expression error but left unchanged.
			foreach (XmlNode node in argumentsList)
			{
				string argumentValue = node.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) != null)
				{
					continue;
				}
				if (argumentValue.Contains("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
			}
			SetTabType(entityManagerTab, "userDefined");
		}
		
		/// <summary>
		/// Returns a new empty list on each call, so no objects are reported obsolete for any
		/// instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
