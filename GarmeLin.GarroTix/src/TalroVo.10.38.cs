/*
 * Converts tab definitions in an older pattern instance XML into a newer tab layout by editing the
 * XmlElement nodes in place. Grid tabs get a related transaction, default mode flags and a name
 * picked by comparing their web component with the default one from the old settings file. Default
 * grid tabs load a separate base instance file, remove fixed and primary key attributes from its
 * selection list, and copy that list into the tab. User-defined tabs are pointed at a web panel,
 * and their parameters are rewritten as arguments. The methods rely on state they do not set
 * themselves: mainTransactionName, currentModel, oldSettingsFile, instanceBasePath and
 * _dummyWebPanelObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;

using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;

using Artech.Common.Framework;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Actions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.WorkWith;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Language.Descriptors;
using Artech.Architecture.Language.Expressions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Expressions;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Packaging;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Expressions;

using Jalnora.SELDAZO.Common;
using System.Windows.Forms;
using LanviRa.Utils;


using Artech.Genexus.Common.Expressions;
using Artech.Architecture.Common.Utilities;
using System.Diagnostics.Contracts;
using LanviRa.Resources;
using Artech.Common.Collections.Generic;
using GarmeLin.WorkWithDevices.Wizard;
using Artech.Genexus.Common.Collections;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Adds tab-conversion steps to PatternImportHelper and overrides GetObsoleteObjects to report
	/// nothing.
	/// </summary>
	class TalroVo : PatternImportHelper
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// The result is compared with the empty string, not null, to detect a tab with no
			// transaction node.
			string transactionName = GetTabTransactionName(entityManagerTab)
				;
			if (string.Equals(transactionName, ""))
			{
				// The view node must carry a name attribute, and the tab must carry name and
				// wcname attributes, because the message reads them directly.
				LogInstanceWarning(entityManagerTab, $"View  {entityManagerNode.Attributes["name"].Value} Tab Code: {entityManagerTab.Attributes["name"].Value} ObjectName: {entityManagerTab.Attributes["wcname"].Value},  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");
				transactionName = mainTransactionName;

				// This branch expects a modes child to exist already, and it overwrites all four
				// flags with False, even ones that were already set.
				XmlNode tabFeaturesNode = entityManagerTab.SelectSingleNode("modes");
				XmlAttribute insert, update, delete, display;

				if (tabFeaturesNode.Attributes["Insert"] == null)
				{
					insert = tabFeaturesNode.OwnerDocument.CreateAttribute("Insert");
					tabFeaturesNode.Attributes.Append(insert);
				}
				tabFeaturesNode.Attributes["Insert"].Value = "False";

				if (tabFeaturesNode.Attributes["Update"] == null)
				{
					update = tabFeaturesNode.OwnerDocument.CreateAttribute("Update");
					tabFeaturesNode.Attributes.Append(update);
				}
				tabFeaturesNode.Attributes["Update"].Value = "False";

				if (tabFeaturesNode.Attributes["Delete"] == null)
				{
					delete = tabFeaturesNode.OwnerDocument.CreateAttribute("Delete");
					tabFeaturesNode.Attributes.Append(delete);
				}
				tabFeaturesNode.Attributes["Delete"].Value = "False";

				if (tabFeaturesNode.Attributes["Display"] == null)
				{
					display = tabFeaturesNode.OwnerDocument.CreateAttribute("Display");
					tabFeaturesNode.Attributes.Append(display);
				}
				tabFeaturesNode.Attributes["Display"].Value = "False";
			}

			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// Unlike the branch above, this step only adds flags that are missing and sets them to
			// False; flags that already exist keep their values.
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}

			XmlAttribute modeAttribute;
			if (modesNode.Attributes["Insert"] == null)
			{
				modeAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
				modeAttribute.Value = "False";
				modesNode.Attributes.Append(modeAttribute);
			}
			if (modesNode.Attributes["Update"] == null)
			{
				modeAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
				modeAttribute.Value = "False";
				modesNode.Attributes.Append(modeAttribute);
			}
			if (modesNode.Attributes["Delete"] == null)
			{
				modeAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
				modeAttribute.Value = "False";
				modesNode.Attributes.Append(modeAttribute);
			}
			if (modesNode.Attributes["Display"] == null)
			{
				modeAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
				modeAttribute.Value = "False";
				modesNode.Attributes.Append(modeAttribute);
			}

			// The description must be copied before the name is rewritten below, or it would get
			// "H…" or "<default>" instead of the old tab name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// Example: if wcname is "CustInvoices" and the default component name differs, the tab
			// is named "HCustInvoices"; if they match, the name becomes the literal "<default>".
			string defaultObjectName = oldSettingsFile.GetTabComponentName(mainTransactionName, transactionName);
			string objectName = entityManagerTab.Attributes["wcname"].Value;
			if (!string.Equals(objectName, defaultObjectName))
			{
				entityManagerTab.Attributes["name"].Value = "H" + objectName;
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}

			MoveChildNodes(entityManagerTab, "subWorkWith");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceInXml;
			string keyBaseTransaction;

			instanceInXml = new XmlDocument();

			// The file path is the base path followed directly by the base instance name and
			// ".GarroTix", with no separator added.
			keyBaseTransaction = $"{instanceBasePath}{entityManagerTab.Attributes["baseinstance"].Value}.GarroTix";
			// The base instance file must exist, and it must contain a selection/attributes node;
			// otherwise an ApplicationException stops the conversion of this tab.
			if (!File.Exists(keyBaseTransaction))
			{
				throw new ApplicationException($"Default Grid instance {keyBaseTransaction}not found");
			}
			instanceInXml.Load(keyBaseTransaction);

			// Conversion runs on the loaded document before the selection is read, so the
			// attributes copied into the tab are already in converted form.
			ConvertAttributesAndVariables(instanceInXml);

			XmlNode referencedAttributesNode = instanceInXml.SelectSingleNode("//selection/attributes");
			if (referencedAttributesNode == null)
			{
				throw new ApplicationException($"Default Grid instance {keyBaseTransaction} doesn´t have selection node");
			}
			// Fixed-data and key attributes are pruned from the referenced list before it is
			// imported, so they never reach the tab.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

			// A deep ImportNode is required because the node belongs to another XmlDocument; an
			// existing attributes child is replaced rather than duplicated.
			XmlNode importedAttributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(importedAttributesNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(importedAttributesNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction node is copied from the base instance only when the tab has none, so
			// an existing one always wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode refTransactionNode = instanceInXml.SelectSingleNode("Pattern/instance/transaction");
				if (refTransactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(refTransactionNode, true));
				}
			}
		}


		/// <summary>
		/// Looks up the main transaction by its plain name first and then with a "T" prefix, so
		/// "Customer" tries "Customer" and then "TCustomer".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName($"{mainTransactionName}"));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName($"T{mainTransactionName}"));
			}

			if (fixedData != null)
			{
				// For each fixed-data attribute, only the first matching entry is removed, because
				// MemberXmlNode stops at the first hit.
				foreach (XmlNode nodeFixed in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode targetNode;
					targetNode = MemberXmlNode(nodeFixed.Attributes["attribute"].Value, referencedAttributesNode);
					if (targetNode != null)
					{
						referencedAttributesNode.RemoveChild(targetNode);
					}
				}
			}

			// The transaction must have been found by one of the two lookups. Primary key entries
			// are matched on the ObjClass.Attribute string, a hyphen, and the attribute's output
			// name.
			foreach (TransactionAttribute attribute in transaction.Structure.Root.PrimaryKey)
			{
				XmlNode targetNode;
				targetNode = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + GetInstanceOuputObject(attribute.Attribute.ToString()), referencedAttributesNode);
				if (targetNode != null)
				{
					referencedAttributesNode.RemoveChild(targetNode);
				}
			}
		}



		/// <summary>
		/// Scans only the direct "attribute" children and returns the first one whose "attribute"
		/// value equals attName, using a case-sensitive comparison. Returns null when nothing
		/// matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode nodeMember = null;
			foreach (XmlNode node in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName.Equals(node.Attributes["attribute"].Value))
				{
					nodeMember = node;
					break;
				}
			}
			return nodeMember;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string webPanelInstance;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			// wcname is renamed to gxobject first, because every later step reads gxobject.
			renameAttribute(entityManagerTab, "wcname", "gxobject");

			webPanelInstance = GetInstanceOuputObject(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// The web panel is looked up under an "H" prefix. If it is not found, the tab is
			// pointed at the dummy object, and the problem is logged both as a warning and as an
			// instance error.
			if (WebPanel.Get(currentModel, new QualifiedName($"H{webPanelInstance}")) == null)
			{
				string strInvalidWebComponent = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(strInvalidWebComponent);
				LogInstanceError(entityManagerTab, strInvalidWebComponent);
			}

			changeAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);
			addW2BElementsFromInstance(entityManagerTab, "parameters/parameter", "name", "value");
			mergeNodesFromInstance(entityManagerTab, "parameters/parameter", "argument");
			mergeNodesFromInstance(entityManagerTab, "parameters", "arguments");


			// An argument that is neither a known attribute nor a variable (prefix "&") is treated
			// as an expression and reported, since an attribute inside it would have no base table
			// in LoadAllTabs.
			foreach (XmlNode element in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argument = element.Attributes["value"].Value;
				if ((Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) == null) && (!argument.StartsWith("&")))
				{
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
				}
			}

			MoveChildNodes(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}

	}
}
