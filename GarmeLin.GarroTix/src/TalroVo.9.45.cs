/*
 * Converts tab elements of an old pattern instance into the new pattern's grid, default-grid and
 * user-defined tab forms by editing the XML in place. Grid tabs get a related transaction, a
 * complete set of mode flags and a name chosen by comparing the tab's wcname with the database
 * resolved for its transaction. Default grid tabs load a separate instance file, convert it, drop
 * attributes already covered by the level's fixed data or the transaction's primary key, and
 * import the remaining selection into the tab. User-defined tabs are pointed at a web panel, with
 * parameters renamed to arguments and expression arguments reported. The obsolete-object query
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		//******************** GRID **********************
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty result means the tab has no transaction of its own and triggers the
			// fallback below.
			string mainTransactionTabName = this.GetTabTransactionName(entityManagerTab);
			// Both mode loops below iterate over these names, so a name added here is disabled in
			// the fallback and defaulted afterwards.
			string[] modeNames = new string[] { "Insert", "Update", "Delete", "Display" };

			if (mainTransactionTabName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				mainTransactionTabName = mainTransactionName;

				XmlNode entityManagerTabModes = entityManagerTab.SelectSingleNode("modes");
				// In the fallback every mode is forced to False, overwriting any existing value.
				foreach (string modeName in modeNames)
				{
					if (entityManagerTabModes.Attributes[modeName] == null)
						entityManagerTabModes.Attributes.Append(entityManagerTabModes.OwnerDocument.CreateAttribute(modeName));
					entityManagerTabModes.Attributes[modeName].Value = "False";
				}
			}

			SetRelatedTransactionInTab(entityManagerTab, mainTransactionTabName);

			// This pass only adds missing mode attributes as False and leaves existing values
			// unchanged, unlike the fallback loop above.
			XmlNode seletedDefaultModes = entityManagerTab.SelectSingleNode("modes");
			if (seletedDefaultModes == null)
			{
				seletedDefaultModes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(seletedDefaultModes);
			}
			foreach (string modeName in modeNames)
			{
				if (seletedDefaultModes.Attributes[modeName] == null)
				{
					XmlAttribute modeAttribute = seletedDefaultModes.OwnerDocument.CreateAttribute(modeName);
					modeAttribute.Value = "False";
					seletedDefaultModes.Attributes.Append(modeAttribute);
				}
			}

			// The description must be copied before the name is overwritten below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string parentgriddbname = (string)oldSettingsFile.GetDataBaseByTransaction(mainTransactionName, mainTransactionTabName);
			string currentgriddbname = entityManagerTab.Attributes["wcname"].Value;
			// For example, wcname "Orders" against a different database name gives the name
			// "HOrders"; a matching name gives "<default>".
			if (currentgriddbname != parentgriddbname)
				entityManagerTab.Attributes["name"].Value = "H" + currentgriddbname;
			else
				entityManagerTab.Attributes["name"].Value = "<default>";

			this.RenameElement(entityManagerTab, "subWorkWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instance = new XmlDocument();
			// A baseinstance of "X" resolves to the file X.GarroTix under instanceBasePath; a
			// missing file aborts with an exception rather than falling back.
			string defaultGridInstanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(defaultGridInstanceName))
				throw new System.ApplicationException("Default Grid instance " + defaultGridInstanceName + "not found");

			instance.Load(defaultGridInstanceName);
			// Conversion runs before the selection is read, so names compared in
			// FixDefaultGridAttributes are already in converted form.
			ConvertAttributesAndVariables(instance);

			XmlNode defaultGridAttributes = instance.SelectSingleNode("//selection/attributes");
			if (defaultGridAttributes == null)
				throw new System.ApplicationException("Default Grid instance " + defaultGridInstanceName + " doesn´t have selection node");

			this.FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), defaultGridAttributes);

			// ImportNode makes a deep copy owned by the tab's document, which is required because
			// a node from the loaded instance cannot be appended directly.
			XmlNode tabAttributes = entityManagerTab.OwnerDocument.ImportNode(defaultGridAttributes, true);
			// An existing attributes element is replaced whole, so the tab's previous attribute
			// list is discarded.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(tabAttributes);
			else
				entityManagerTab.ReplaceChild(tabAttributes, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction is copied only when the tab lacks one and the default instance has one
			// at Pattern/instance/transaction.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode tabTransaction = instance.SelectSingleNode("Pattern/instance/transaction");
				if (tabTransaction != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(tabTransaction, true));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The lookup tries the name as given, then with a "T" prefix; for "Customer" it tries
			// "Customer", then "TCustomer".
			Transaction gridTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (gridTransaction == null)
				gridTransaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				// Each fixed attribute found in the selection is removed from it.
				foreach (XmlNode attributeNode in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode memberXmlNode = this.MemberXmlNode(attributeNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (memberXmlNode != null)
						referencedAttributesNode.RemoveChild(memberXmlNode);
				}
			}
			else
			{
				// Without fixed data, the root-level primary key attributes are removed instead,
				// each key built as the attribute class name, a dash and the converted attribute
				// name.
				foreach (TransactionAttribute transactionAttribute in (IEnumerable<TransactionAttribute>)gridTransaction.Structure.Root.PrimaryKey)
				{
					XmlNode memberXmlNode = this.MemberXmlNode(ObjClass.Attribute.ToString() + "-" + this.GetNewName(transactionAttribute.Attribute.Name), referencedAttributesNode);
					if (memberXmlNode != null)
						referencedAttributesNode.RemoveChild(memberXmlNode);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Only direct attribute children are scanned and the first match is returned, so a
			// duplicated name loses one node per call.
			foreach (XmlNode attNode in referencedAttributesNode.SelectNodes("attribute"))  //Search in referenced documen attribute node matching by name
			{
				if (attName == attNode.Attributes["attribute"].Value)
				{
					return attNode; //return matching node
				}
			}
			// Callers skip removal when nothing matches.
			return null;
		}

		//***********************UserDefined**************************
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The description is copied from the name before wcname is renamed to gxobject.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			this.RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string userDefinedWebPanelName = this.GetNewName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// The converted name is checked as a web panel with an "H" prefix.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + userDefinedWebPanelName)) == null)
			{
				string userDefinedWarning = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				// A missing panel is replaced by the dummy object, and the problem is logged both
				// as a general warning and as an instance error.
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(userDefinedWarning);
				this.LogInstanceError(entityManagerTab, userDefinedWarning);
			}

			// The reference is set after any dummy substitution, so it points at whichever panel
			// name now stands.
			this.SetObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			this.RenameAttributes(entityManagerTab, "parameters/parameter", "name", "value");
			// Child paths are renamed while still under parameters; renaming the parent first
			// would leave these paths matching nothing.
			this.RenameElements(entityManagerTab, "parameters/parameter", "argument");
			this.RenameElements(entityManagerTab, "parameters", "arguments");

			// This loop uses the new element names, so it must follow the renames above.
			foreach (XmlNode argumentNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string parameterValue = argumentNode.Attributes["value"].Value;
				// A value that is neither an existing attribute nor a variable starting with & is
				// treated as an expression and reported; conversion still continues.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, parameterValue) == null && !parameterValue.StartsWith("&"))
				{
					this.LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", parameterValue));
				}
			}

			this.RenameElement(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Get old instances that are no longer supported in the new pattern and must be deleted.
		/// </summary>
		/// <param name="instance">The new instance.</param>
		/// <param name="instanceFile">Old instance file.</param>
		/// <returns>List of KBObject names that will be deleted.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// No objects are ever returned, so nothing is marked for deletion.
			List<KBObjectNameKey> instancesToDelete = new List<KBObjectNameKey>();
			return instancesToDelete;
		}

	}
}
