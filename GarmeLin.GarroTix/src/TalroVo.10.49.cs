/*
 * Converts tab definitions from an old pattern instance XML into the entity-manager form, as part
 * of a partial class derived from PatternImportHelper. A grid tab gets a related transaction,
 * falling back to the main transaction with a warning. It also gets its four modes switched off
 * and a name chosen by comparing its web component with the one the old settings file gives. A
 * default grid tab loads a separate instance file, strips fixed and primary-key attributes from
 * its selection list, and imports that list. A user-defined tab points at a web panel, falling
 * back to a dummy panel, and has its parameters reshaped. Each converter ends by setting the tab
 * type.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators;
using System.Collections;
using Artech.Common;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Categories;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Architecture.Language.Services;
using LanviRa.Utils;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Xml;
using Artech.Architecture.BL.Framework.Helpers;
using LanviRa.SyntaxValidator;
using Artech.Udm.Framework;
using LanviRa.LayoutEngineUtils;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common.Entities;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// An empty result means the tab carries no transaction, so the main transaction is
			// used and a warning is logged against the instance.
			string relatedTransactionName = GetTabTransactionName(entityManagerTab);
			if (relatedTransactionName == "")
			{
				LogInstanceWarning(entityManagerTab, String.Format("View  {0} Tab Code: {1} ObjectName: {2},  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.", entityManagerNode.Attributes["name"].Value, entityManagerTab.Attributes["name"].Value, entityManagerTab.Attributes["wcname"].Value));
				relatedTransactionName = mainTransactionName;
			}

			// Each mode attribute is created when absent so the following assignment has a node to
			// write to; all four end up "False".
			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes.Attributes["Insert"] == null)
			{
				XmlAttribute insert = modes.OwnerDocument.CreateAttribute("Insert");
				modes.Attributes.Append(insert);
			}
			modes.Attributes["Insert"].Value = "False";

			if (modes.Attributes["Update"] == null)
			{
				XmlAttribute update = modes.OwnerDocument.CreateAttribute("Update");
				modes.Attributes.Append(update);
			}
			modes.Attributes["Update"].Value = "False";

			if (modes.Attributes["Delete"] == null)
			{
				XmlAttribute delete = modes.OwnerDocument.CreateAttribute("Delete");
				modes.Attributes.Append(delete);
			}
			modes.Attributes["Delete"].Value = "False";

			if (modes.Attributes["Display"] == null)
			{
				XmlAttribute display = modes.OwnerDocument.CreateAttribute("Display");
				modes.Attributes.Append(display);
			}
			modes.Attributes["Display"].Value = "False";

			// Runs after the modes are reset and before the name is rewritten, using the resolved
			// transaction name.
			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

			// Re-reads the modes element and creates it when absent, appending a "False" attribute
			// for each mode in the branches below.
			XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");
			if (tabModes == null)
			{
				tabModes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(tabModes);
			}

			if (tabModes.SelectNodes("Insert") == null)
			{
				XmlAttribute insert = tabModes.OwnerDocument.CreateAttribute("Insert");
				insert.Value = "False";
				tabModes.Attributes.Append(insert);
			}

			if (tabModes.SelectNodes("Update") == null)
			{
				XmlAttribute update = tabModes.OwnerDocument.CreateAttribute("Update");
				update.Value = "False";
				tabModes.Attributes.Append(update);
			}

			if (tabModes.SelectNodes("Delete") == null)
			{
				XmlAttribute delete = tabModes.OwnerDocument.CreateAttribute("Delete");
				delete.Value = "False";
				tabModes.Attributes.Append(delete);
			}

			if (tabModes.SelectNodes("Display") == null)
			{
				XmlAttribute display = tabModes.OwnerDocument.CreateAttribute("Display");
				display.Value = "False";
				tabModes.Attributes.Append(display);
			}

			// Must run before the name is overwritten below, so the description keeps the old tab
			// name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// If wcname is "OrdersGrid" and the settings file gives another name, the tab becomes
			// "HOrdersGrid"; if they match, it becomes "<default>".
			string xORMode = oldSettingsFile.GetTabWebComponentName(mainTransactionName, relatedTransactionName);
			string wCName = entityManagerTab.Attributes["wcname"].Value;
			if (wCName != xORMode)
			{
				entityManagerTab.Attributes["name"].Value = "H" + wCName;
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}

			SetTabType(entityManagerTab, "subWorkWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument doc = new XmlDocument();
			// The instance file path is the base path plus the tab's baseinstance value plus the
			// ".GarroTix" extension.
			string gridFullInstance = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			XmlNode selNode;
			XmlNode attributesNode;

			// The referenced instance must exist; a missing file aborts the conversion with an
			// exception.
			if (!File.Exists(gridFullInstance))
			{
				throw new ApplicationException(("Default Grid instance " + gridFullInstance) + "not found");
			}

			doc.Load(gridFullInstance);
			// Attribute and variable references in the loaded document are converted before its
			// selection list is read.
			ConvertAttributesAndVariables(doc);

			selNode = doc.SelectSingleNode("//selection/attributes");
			if (selNode == null)
			{
				throw new ApplicationException(("Default Grid instance " + gridFullInstance) + " doesn´t have selection node");
			}

			// Removes fixed-data and primary-key entries from the selection list before it is
			// copied into the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selNode);

			// The selection node belongs to another document, so it is imported before being
			// appended or used to replace an existing attributes child.
			attributesNode = entityManagerTab.OwnerDocument.ImportNode(selNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(attributesNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction is copied from the default grid instance only when the tab has none of
			// its own.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				var transaction = doc.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The transaction is looked up by its bare name first, then with a "T" prefix.
			var transaction = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			if (fixedData != null)
			{
				// Each fixed attribute's "attribute" value is matched against the selection
				// entries, and any match is removed.
				foreach (XmlNode childnode in fixedData.SelectNodes("attributes/attribute"))
				{
					var memberNode = MemberXmlNode(childnode.Attributes["attribute"].Value, referencedAttributesNode);
					if (memberNode != null)
					{
						referencedAttributesNode.RemoveChild(memberNode);
					}
				}
			}

			foreach (TransactionAttribute att in transaction.Structure.Root.PrimaryKey)
			{
				// The lookup key is the attribute class name, a hyphen and the prefixed attribute
				// name, the same form the selection entries hold.
				XmlNode memberNode = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + getPrefixedString(att.Attribute.Name), referencedAttributesNode);

				if (memberNode != null)
				{
					referencedAttributesNode.RemoveChild(memberNode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(String attName, XmlNode referencedAttributesNode)
		{
			// Scans only direct "attribute" children and returns the first whose "attribute" value
			// equals the name, or null when none does.
			foreach (XmlNode childnode in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == childnode.Attributes["attribute"].Value)
				{
					return childnode;
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The description takes the name before wcname is renamed to gxobject.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			string webComponentName = getPrefixedString(entityManagerTab.Attributes["gxobject"].Value.ToString());

			string errorMessage;
			// Existence is checked under the "H" prefix; a missing panel is replaced by the dummy
			// web panel and reported both as a warning and as an instance error.
			if (KBObject.Get(currentModel, new QualifiedName("H" + webComponentName)) == null)
			{
				errorMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(errorMessage);
				LogInstanceError(entityManagerTab, errorMessage);
			}

			SetObjectReference(entityManagerTab, "gxobject", Jalnora.Genexus.Common.ObjClass.WebPanel);
			// Parameters are rewritten to name and value pairs, and the argument forms are
			// removed.
			SetParameters(entityManagerTab, "parameters/parameter", "name", "value");
			RemoveParameters(entityManagerTab, "parameters/parameter", "argument");
			RemoveParameters(entityManagerTab, "parameters", "arguments");

			// A value that is not a model attribute and contains no "&" is reported as an
			// expression; values containing "&" pass without a message.
			foreach (XmlNode parm in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = parm.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null)
				{
					if (!value.Contains("&"))
					{
						LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. " +
						"If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
					}
				}
			}

			SetTabType(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// Always returns an empty list, so no objects are reported obsolete.
			List<KBObjectNameKey> GetObsoleteObjects = new List<KBObjectNameKey>();
			return GetObsoleteObjects;
		}
	}
}
