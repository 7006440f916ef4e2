/*
 * Rewrites the tab elements of an older saved GarroTix instance, in place, into the current tab
 * layout. ConvertGridTab settles the tab's transaction, makes sure a modes element carries all
 * four mode flags, and renames the tab. ConvertDefaultGridTab loads a separate base instance file,
 * converts it, and strips fixed and primary-key attributes through FixDefaultGridAttributes before
 * copying its attributes and transaction into the tab. ConvertUserDefinedTab moves a web panel
 * reference and its parameters into gxobject and arguments form. All three read inherited state
 * such as mainTransactionName, currentModel and instanceBasePath.
 */
namespace GarmeLin.GarroTix
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Xml;
	using Artech.Genexus.Common.Parts;
	using Artech.Architecture.Common.Objects;
	using System.Collections.Generic;
	using Artech.Packages.Patterns.Custom;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.Objects;
	using Artech.Genexus.Common;
	#endregion

	/// <summary>
	/// Converts tab definitions from older saved GarroTix instances into the current tab
	/// format, editing the given XML elements in place.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts a grid tab; levelElement is not read here.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName;
			string name;
			string referencedWorkWithName;
			string LogInstanceMessage;

			XmlNode currentModes, modes;
			XmlAttribute Display, Insert, Update, Delete;
			XmlAttribute DisplaySave, InsertSave, UpdateSave, DeleteSave;

			transactionName = GetTabTransactionName(entityManagerTab);

			// When the tab names no transaction, the main transaction is used and all four modes
			// are forced to False, even where the old file had them set, and a warning is logged
			// on the instance.
			if (transactionName == "")
			{
				LogInstanceMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, LogInstanceMessage);
				transactionName = mainTransactionName;

				currentModes = entityManagerTab.SelectSingleNode("modes");

				if (currentModes.Attributes["Insert"] == null)
				{
					Insert = currentModes.OwnerDocument.CreateAttribute("Insert");
					currentModes.Attributes.Append(Insert);
				}
				currentModes.Attributes["Insert"].Value = "False";

				if (currentModes.Attributes["Update"] == null)
				{
					Update = currentModes.OwnerDocument.CreateAttribute("Update");
					currentModes.Attributes.Append(Update);
				}
				currentModes.Attributes["Update"].Value = "False";

				if (currentModes.Attributes["Delete"] == null)
				{
					Delete = currentModes.OwnerDocument.CreateAttribute("Delete");
					currentModes.Attributes.Append(Delete);
				}
				currentModes.Attributes["Delete"].Value = "False";

				if (currentModes.Attributes["Display"] == null)
				{
					Display = currentModes.OwnerDocument.CreateAttribute("Display");
					currentModes.Attributes.Append(Display);
				}
				currentModes.Attributes["Display"].Value = "False";
			}

			// This runs in both branches, so every tab ends up pointing at a transaction.
			this.SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// Selected again because this element may be missing when the tab already had a
			// transaction; a new one is created and appended.
			modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			// These four checks only add missing flags with the value False and keep any existing
			// values, unlike the forced values above.
			if (modes.Attributes["Insert"] == null)
			{
				InsertSave = modes.OwnerDocument.CreateAttribute("Insert");
				InsertSave.Value = "False";
				modes.Attributes.Append(InsertSave);
			}

			if (modes.Attributes["Update"] == null)
			{
				UpdateSave = modes.OwnerDocument.CreateAttribute("Update");
				UpdateSave.Value = "False";
				modes.Attributes.Append(UpdateSave);
			}

			if (modes.Attributes["Delete"] == null)
			{
				DeleteSave = modes.OwnerDocument.CreateAttribute("Delete");
				DeleteSave.Value = "False";
				modes.Attributes.Append(DeleteSave);
			}

			if (modes.Attributes["Display"] == null)
			{
				DisplaySave = modes.OwnerDocument.CreateAttribute("Display");
				DisplaySave.Value = "False";
				modes.Attributes.Append(DisplaySave);
			}

			// The description must copy the old name before the name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			referencedWorkWithName = oldSettingsFile.GetCustomProperty(mainTransactionName, transactionName);
			name = entityManagerTab.Attributes["wcname"].Value;

			// For example, with wcname "Orders" and a referenced work-with name of "Orders", the
			// name becomes "<default>"; otherwise it becomes "HOrders".
			if (name == referencedWorkWithName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + name;
			}

			// Drops the legacy subWorkWith child now that its data has been carried over.
			RemoveNode(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Fills the tab's attributes from the base instance named in its baseinstance attribute;
		/// levelElement supplies the fixed data to exclude.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{

			XmlDocument selectedGrid = new XmlDocument();
			string instancefilename;
			XmlNode selectedGrid_Attributes, currentTabAttributes, transaction;

			// For example, baseinstance "Customer" resolves to "Customer.GarroTix" under
			// instanceBasePath.
			instancefilename = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			// A missing or malformed base instance stops the conversion with an exception instead
			// of leaving a half-converted tab.
			if (!File.Exists(instancefilename)) throw new ApplicationException("Default Grid instance " + instancefilename + "not found");

			selectedGrid.Load(instancefilename);

			// The loaded instance is converted first so that its attribute names match the form
			// that FixDefaultGridAttributes compares against.
			ConvertAttributesAndVariables(selectedGrid);

			selectedGrid_Attributes = selectedGrid.SelectSingleNode("//selection/attributes");
			if (selectedGrid_Attributes == null) throw new ApplicationException("Default Grid instance " + instancefilename + " doesn´t have selection node");

			//Fix attributes
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectedGrid_Attributes);

			// ImportNode is needed because the node belongs to a different XmlDocument; the deep
			// copy brings its child attribute nodes with it.
			currentTabAttributes = entityManagerTab.OwnerDocument.ImportNode(selectedGrid_Attributes, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(currentTabAttributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(currentTabAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}

			//Fix Transaction
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				transaction = selectedGrid.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
				}
			}
		}

		/// <summary>
		/// Removes from referencedAttributesNode every attribute that is fixed data or part of the
		/// main transaction's primary key, editing the node in place.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The transaction is looked up by its plain name first, then with a "T" prefix.
			var transaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				// Each fixed attribute is matched by its "attribute" value; names that are not
				// found are skipped.
				foreach (XmlNode attData in fixedData.SelectNodes("attributes/attribute"))
				{
					var attribute = MemberXmlNode(attData.Attributes["attribute"].Value, referencedAttributesNode);
					if (attribute != null)
					{
						referencedAttributesNode.RemoveChild(attribute);
					}
				}
			}

			foreach (TransactionAttribute key in transaction.Structure.Root.PrimaryKey)
			{
				// Key nodes are identified by the ObjClass.Attribute prefix, a dash and the name
				// that GetName returns for the key's Guid.
				var keyNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetName(key.Guid.ToString()), referencedAttributesNode);
				if (keyNode != null)
				{
					referencedAttributesNode.RemoveChild(keyNode);
				}
			}
		}

		/// <summary>
		/// Linear search that returns the first child "attribute" node whose "attribute" value
		/// equals attName, or null if none matches.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode node in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == node.Attributes["attribute"].Value)
					return node;
			}
			return null;
		}

		/// <summary>
		/// Converts a user-defined tab that embeds a web panel.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{

			string webPanelGX;
			string LogMessage;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			webPanelGX = GetName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The object is looked up with an "H" prefix; if it is not found, the tab is pointed
			// at the dummy web panel and the problem is logged both globally and on the instance.
			if (currentModel.GetObject(new QualifiedName("H" + webPanelGX)) == null)
			{
				LogMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(LogMessage);
				LogInstanceError(entityManagerTab, LogMessage);
			}
			RenameWebComponent(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The attribute rename must run before the node renames, because its path still uses
			// the old "parameters/parameter" names.
			RenameAttribute(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNode(entityManagerTab, "parameters/parameter", "argument");
			RenameNode(entityManagerTab, "parameters", "arguments");
			foreach (XmlNode param in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = param.Attributes["value"].Value;
				// A value that is neither a known attribute nor contains "&" is treated as an
				// expression and reported, since it cannot be resolved when tabs are loaded.
				if (FindUdmAttributeByName(currentModel, value) == null && !value.Contains("&"))
				{
					LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
				}
			}

			RemoveNode(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// No objects are reported as obsolete for this pattern; the result is always an empty
		/// list.
		/// </summary>
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
