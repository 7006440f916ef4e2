/*
 * Rewrites the entity-manager tab elements of a pattern instance according to the tab's kind: grid
 * tabs tied to a transaction, default grid tabs built from a separate instance file, and
 * user-defined tabs that point at a web panel. Each converter edits the tab element in place. It
 * fills in missing nodes and attributes, and logs a warning or error when a referenced
 * transaction, web panel or attribute cannot be found. Grid and user-defined tabs end with
 * SetActiveInTab, called with their tab kind. The methods share the class state
 * mainTransactionName, currentModel, instanceBasePath, oldSettingsFile and _dummyWebPanelObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Tools;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WEB;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);

			// An empty transaction name makes the tab fall back to the main transaction and turns
			// all four modes off, overwriting any values already present.
			if (transactionName == "")
			{
				#region set instance's default transaction
				string warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, warningMessage);
				transactionName = mainTransactionName;
				#endregion

				XmlNode defaultModesNode = (XmlNode)entityManagerTab.SelectSingleNode("modes");
				if (defaultModesNode.Attributes["Insert"] == null)
				{
					XmlAttribute insert = defaultModesNode.OwnerDocument.CreateAttribute("Insert");
					defaultModesNode.Attributes.Append(insert);
				}
				// Each mode is set to "False" whether its attribute was just created or already
				// existed.
				defaultModesNode.Attributes["Insert"].Value = "False";
				if (defaultModesNode.Attributes["Update"] == null)
				{
					XmlAttribute update = defaultModesNode.OwnerDocument.CreateAttribute("Update");
					defaultModesNode.Attributes.Append(update);
				}
				defaultModesNode.Attributes["Update"].Value = "False";
				if (defaultModesNode.Attributes["Delete"] == null)
				{
					XmlAttribute delete = defaultModesNode.OwnerDocument.CreateAttribute("Delete");
					defaultModesNode.Attributes.Append(delete);
				}
				defaultModesNode.Attributes["Delete"].Value = "False";
				if (defaultModesNode.Attributes["Display"] == null)
				{
					XmlAttribute display = defaultModesNode.OwnerDocument.CreateAttribute("Display");
					defaultModesNode.Attributes.Append(display);
				}
				defaultModesNode.Attributes["Display"].Value = "False";
			}

			// Runs after the fallback, so the tab records either its own transaction or
			// mainTransactionName.
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			XmlNode modesNode = (XmlNode)entityManagerTab.SelectSingleNode("modes");

			// Missing modes default to "False", but existing values are kept; for example
			// Insert="True" with no Delete ends as Insert="True", Update, Delete and Display
			// "False".
			if (modesNode == null)
			{
				modesNode = (XmlNode)entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			if (modesNode.Attributes["Insert"] == null)
			{
				XmlAttribute insert = modesNode.OwnerDocument.CreateAttribute("Insert");
				insert.Value = "False";
				modesNode.Attributes.Append(insert);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				XmlAttribute update = modesNode.OwnerDocument.CreateAttribute("Update");
				update.Value = "False";
				modesNode.Attributes.Append(update);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				XmlAttribute delete = modesNode.OwnerDocument.CreateAttribute("Delete");
				delete.Value = "False";
				modesNode.Attributes.Append(delete);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				XmlAttribute display = modesNode.OwnerDocument.CreateAttribute("Display");
				display.Value = "False";
				modesNode.Attributes.Append(display);
			}

			// Description is copied from name before name is rewritten below; reversing the order
			// would store "<default>" or the H-prefixed name as the description.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// A tab whose web component matches the old tab object name derived from the settings
			// file becomes the default tab.
			string oldTabObjectName = K2BESObjectsHelper.GetOldTabObjectName(oldSettingsFile, mainTransactionName, transactionName);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			if (webComponentName == oldTabObjectName)
			{
				#region tab = manage
				entityManagerTab.Attributes["name"].Value = "<default>";
				#endregion
			}
			else
			{
				// Example: wcname "CustomerOrders" gives name "HCustomerOrders".
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}

			SetActiveInTab(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Loads the instance file named by baseinstance, converts its attributes and variables,
		/// trims its selection attributes, then copies them into the tab, replacing any attributes
		/// node the tab already has.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument defaultInstance = new XmlDocument();
			#region get the path of the instance
			string objectName = (string)entityManagerTab.Attributes["baseinstance"].Value;

			string dgPath = instanceBasePath + objectName;
			const string filter = ".GarroTix";
			// Example: baseinstance "Customer" loads instanceBasePath +
			// "Customer.GarroTix".
			string defaultGridInstancePath = dgPath + filter;
			#endregion

			#region load GridPatternInstance
			// A missing file throws ApplicationException, so the conversion of this tab stops
			// here.
			if (!File.Exists(defaultGridInstancePath))
			{
				throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");
			}
			defaultInstance.Load(defaultGridInstancePath);
			#endregion

			ConvertAttributesAndVariables(defaultInstance);

			#region Process AttributesNode
			// The XPath searches the whole loaded document and takes the first
			// selection/attributes match.
			XmlNode selectionNode = (XmlNode)defaultInstance.SelectSingleNode("//selection/attributes");
			if (selectionNode == null)
				throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + " doesn´t have selection node");

			// view/fixedData may be absent; FixDefaultGridAttributes skips the fixed-data step
			// when it receives null.
			FixDefaultGridAttributes((XmlNode)levelElement.SelectSingleNode("view/fixedData"), selectionNode);

			// Nodes from the separately loaded document must be imported (deep copy) before they
			// can be attached to the tab's document.
			XmlNode attributesNode = entityManagerTab.OwnerDocument.ImportNode(selectionNode, true);
			XmlNode existingAttributesNode = entityManagerTab.SelectSingleNode("attributes");
			if (existingAttributesNode == null)
			{
				entityManagerTab.AppendChild(attributesNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributesNode, existingAttributesNode);
			}
			#endregion

			#region copy the transaction node
			// A transaction already on the tab is kept; if the default instance has no
			// Pattern/instance/transaction, the tab stays without one.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode TransactionNode = (XmlNode)defaultInstance.SelectSingleNode("Pattern/instance/transaction");
				if (TransactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(TransactionNode, true));
				}
			}
			#endregion
		}

		/// <summary>
		/// Removes from the selection list every attribute listed in fixedData and every primary
		/// key attribute of the main transaction. The transaction is looked up first by
		/// mainTransactionName, then by "T" plus that name.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transaction = (Transaction)Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			//handle non viewed AND viewed relatedAttributes
			if (fixedData != null)
			{
				foreach (XmlNode ptNode in fixedData.SelectNodes("attributes/attribute"))
				{
					// MemberXmlNode returns only the first match, so one entry is removed per
					// fixed attribute even if duplicates exist.
					XmlNode tgAttNode = MemberXmlNode(ptNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (tgAttNode != null)
					{
						referencedAttributesNode.RemoveChild(tgAttNode);
					}
				}
			}

			//add PrimaryKeys
			foreach (TransactionAttribute ptNode in transaction.Structure.Root.PrimaryKey)
			{
				// The key is the attribute class name, "-", and the mapped GUID, matching the
				// values stored in each entry's "attribute" attribute.
				XmlNode tgAttNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetMappedAttributeGuid(ptNode.AttributeGuid.ToString()), referencedAttributesNode);
				if (tgAttNode != null)
				{
					referencedAttributesNode.RemoveChild(tgAttNode);
				}
			}
		}

		/// <summary>
		/// Linear scan of the direct "attribute" children; returns the first whose "attribute"
		/// value equals attName exactly, or null when none does.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode attribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == attribute.Attributes["attribute"].Value)
				{
					return attribute;
				}
			}
			return null;
		}

		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			MoveAttributeToChildNode(entityManagerTab, "wcname", "gxobject");

			#region Manage User Defined Tabs
			string webObjectName = GetMappedAttributeGuid(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The web panel is looked up with the same "H" prefix used for grid tab names; if it
			// is missing, gxobject is replaced by the dummy web panel and the problem is logged
			// both globally and on the instance.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + webObjectName)) == null)
			{
				string warningmsg = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(warningmsg);
				LogInstanceError(entityManagerTab, warningmsg);
			}
			LogObject(entityManagerTab, "gxobject", ObjClass.WebPanel);
			#endregion

			#region process parameters values
			MoveParmAttributesToChildNode(entityManagerTab, "parameters/parameter", "name", "value");
			#endregion

			#region AdjustArgument
			AdjustArgument(entityManagerTab, "parameters/parameter", "argument");
			AdjustArgument(entityManagerTab, "parameters", "arguments");
			#endregion

			foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argmentValue = (string)(argumentNode.Attributes["value"].Value);

				// A value that is neither an attribute in the model nor contains "&" is treated as
				// an expression and reported as an instance error.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argmentValue) == null && !argmentValue.Contains("&"))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argmentValue));
				}
			}

			SetActiveInTab(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Returns an empty list, so no objects are reported obsolete for any instance.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
