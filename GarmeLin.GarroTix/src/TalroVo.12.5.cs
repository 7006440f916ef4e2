/*
 * Converts the tab definitions of an old pattern instance's XML into the new instance format,
 * editing each tab element in place. Grid tabs are bound to a transaction in the knowledge base,
 * get all four mode flags, and are renamed after their web component. Default grid tabs copy their
 * selected attributes from a separate base instance file, minus fixed-data and primary-key
 * attributes. User-defined tabs are checked against existing web panels, and their parameters are
 * rewritten as arguments. Transaction and web panel lookups fall back to a "T" or "H" prefixed
 * name.
 */
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Errors;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Mode flags that every converted grid tab's "modes" node ends up carrying as attributes.
		/// </summary>
		private static readonly string[] Modes = new string[] { "Insert", "Update", "Delete", "Display" };

		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty name means the tab gave no transaction, so the instance's main transaction
			// is used instead.
			string relatedTransaction = GetTabTransactionName(entityManagerTab);
			if (relatedTransaction == "")
			{
				string warning = string.Concat(new string[]
				{
					"View  ", entityManagerNode.Attributes["name"].Value,
					" Tab Code: ", entityManagerTab.Attributes["name"].Value,
					" ObjectName: ", entityManagerTab.Attributes["wcname"].Value,
					",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct."
				});
				LogInstanceWarning(entityManagerTab, warning);
				relatedTransaction = mainTransactionInKBName;

				XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");
				// With a substituted transaction, every mode is forced to "False", overwriting any
				// existing values.
				foreach (string mode in Modes)
				{
					if (tabModes.Attributes[mode] == null)
						tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute(mode));
					tabModes.Attributes[mode].Value = "False";
				}
			}
			else
			{
				// A named transaction is mapped to the name it has in the knowledge base.
				relatedTransaction = GetTransactionNameInKB(relatedTransaction);
			}
			SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);

			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}
			// Only missing modes get a "False" default here. Modes that are already present keep
			// their values.
			foreach (string mode in Modes)
			{
				if (modes.Attributes[mode] == null)
				{
					XmlAttribute modeAttribute = modes.OwnerDocument.CreateAttribute(mode);
					modeAttribute.Value = "False";
					modes.Attributes.Append(modeAttribute);
				}
			}

			// The description is copied before the name is overwritten below, so the original tab
			// name survives there.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string defaultComponentName = oldSettingsFile.GetTabWebComponentName(mainTransactionName, relatedTransaction);
			string componentName = entityManagerTab.Attributes["wcname"].Value;
			// A web component name matching the one the old settings would generate becomes
			// "<default>". Any other name is kept with an "H" prefix, for example "Orders" becomes
			// "HOrders".
			if (componentName == defaultComponentName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + componentName;
			SetTabType(entityManagerTab, "subWorkWith");
		}

		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			// If no transaction has the given name, the "T"-prefixed name is returned, without
			// checking that it exists. For example, a missing "Customer" becomes "TCustomer".
			if (Transaction.Get(currentModel, new QualifiedName(relatedTransactionName)) == null)
				relatedTransactionName = "T" + relatedTransactionName;
			return relatedTransactionName;
		}

		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument baseInstance = new XmlDocument();
			// For a baseinstance of "X" the file is instanceBasePath\X.GarroTix.
			string baseInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(baseInstancePath))
				throw new ApplicationException("Default Grid instance " + baseInstancePath + "not found");

			baseInstance.Load(baseInstancePath);
			// Attribute and variable names in the base instance are converted before its selection
			// is copied, so they match the converted tab.
			ConvertAttributesAndVariables(baseInstance);

			XmlNode selectionAttributes = baseInstance.SelectSingleNode("//selection/attributes");
			if (selectionAttributes == null)
				throw new ApplicationException("Default Grid instance " + baseInstancePath + " doesn´t have selection node");

			// Filtering runs on the base instance's own node before it is imported, so only the
			// filtered list reaches the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributes);

			XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionAttributes, true);
			XmlNode currentAttributes = entityManagerTab.SelectSingleNode("attributes");
			if (currentAttributes == null)
				entityManagerTab.AppendChild(importedAttributes);
			else
				entityManagerTab.ReplaceChild(importedAttributes, currentAttributes);

			// A transaction node already on the tab takes precedence over the base instance's
			// node.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transactionNode = baseInstance.SelectSingleNode("Pattern/instance/transaction");
				if (transactionNode != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transactionNode, true));
			}
		}

		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// Resolved the same way as GetTransactionNameInKB, trying the plain name and then the
			// "T"-prefixed one.
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				// Attributes that the level's fixed data already supplies are dropped from the
				// grid selection.
				foreach (XmlNode fixedAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					// MemberXmlNode returns only the first match, so each fixed attribute removes
					// at most one entry.
					XmlNode member = MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (member != null)
						referencedAttributesNode.RemoveChild(member);
				}
			}

			// Primary key attributes of the main transaction's root level are removed too.
			foreach (TransactionAttribute keyAttribute in transaction.Structure.Root.PrimaryKey)
			{
				// Selection entries name attributes as the ObjClass.Attribute text, a hyphen, then
				// the converted attribute name.
				string memberName = ObjClass.Attribute.ToString() + "-" + ConvertObjectName(keyAttribute.Attribute.Name);
				XmlNode member = MemberXmlNode(memberName, referencedAttributesNode);
				if (member != null)
					referencedAttributesNode.RemoveChild(member);
			}
		}

		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Linear search over the direct "attribute" children, returning null when nothing
			// matches.
			foreach (XmlNode member in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == member.Attributes["attribute"].Value)
					return member;
			}
			return null;
		}

		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// The later steps read "gxobject", so this rename must come first.
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string objectName = ConvertObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// Web panels are looked up under the "H" prefix given to converted object names.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + objectName)) == null)
			{
				string message = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}

			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// The attribute inside each parameter is renamed first, because the node renames below
			// change the path "parameters/parameter" that this step depends on.
			RenameAttributeInNodes(entityManagerTab, "parameters/parameter", "name", "value");
			RenameNodes(entityManagerTab, "parameters/parameter", "argument");
			RenameNodes(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argumentValue = argument.Attributes["value"].Value;
				// Values that are neither a known attribute nor an "&" variable are treated as
				// expressions and reported as instance errors.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argumentValue) == null && !argumentValue.StartsWith("&"))
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// No objects are reported as obsolete for this pattern.
			return new List<KBObjectNameKey>();
		}
	}
}
