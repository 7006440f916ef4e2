/*
 * Converts tabs from an old pattern instance XML into the tab layout of a newer instance, editing
 * the tab elements in place. A grid tab gets a related transaction, a complete set of modes and a
 * new name. A default grid tab is given the attribute list, reordered against the level's fixed
 * data, and possibly the transaction from a separate base instance file. A user defined tab is
 * pointed at a web panel, and its parameters are moved into arguments. Warnings and errors are
 * logged against the tab element, and processing continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Packages.Patterns.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language;
using System.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts;
using Artech.Common.Exceptions;
using System.Windows.Forms;

namespace GarmeLin.GarroTix
{
	class TalroVo: PatternImportHelper
	{
		#region Convert Default Grid Tab


		/// <summary>
		/// Convert WorkWith Tab, adding modes
		/// </summary>
		/// <param name="levelElement"></param>
		/// <param name="entityManagerTab"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab,  XmlNode entityManagerNode)
		{
			// An empty result means the tab names no transaction; the block below then falls back
			// to the instance's main transaction.
			string mainTransaction = GetTabTransactionName(entityManagerTab);
			string oldInstanceTabObjectName = String.Empty;
			string tabObjectName = String.Empty;
			string warningMessage = String.Empty;
			XmlNode modesNode = null;

			//Tab without transaction: log warning, use main transaction and disable all modes
			if (mainTransaction == "")
			{
				// The message is built from the view's name and the tab's name and wcname, so all
				// three attributes must be present.
				warningMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
				",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, warningMessage);
				mainTransaction = mainTransactionName;

				// With no transaction of its own, the tab is made read-only here: every mode is
				// forced to "False", overriding whatever values were already set.
				XmlNode tabModesNode = entityManagerTab.SelectSingleNode("modes");
				if (tabModesNode.Attributes["Insert"] == null)
				{
					tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Insert"));
				}
				tabModesNode.Attributes["Insert"].Value = "False";
				if (tabModesNode.Attributes["Update"] == null)
				{
					tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Update"));
				}
				tabModesNode.Attributes["Update"].Value = "False";
				if (tabModesNode.Attributes["Delete"] == null)
				{
					tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Delete"));
				}
				tabModesNode.Attributes["Delete"].Value = "False";
				if (tabModesNode.Attributes["Display"] == null)
				{
					tabModesNode.Attributes.Append(tabModesNode.OwnerDocument.CreateAttribute("Display"));
				}
				tabModesNode.Attributes["Display"].Value = "False";
			}
			// This must follow the fallback above, so that a tab without a transaction still gets
			// the main transaction as its related one.
			SetRelatedTransactionInTab(entityManagerTab, mainTransaction);

			//Set Modes
			modesNode = entityManagerTab.SelectSingleNode("modes");
			// The modes element is created when missing, so the checks below always have a node to
			// work on.
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}
			// Only missing mode attributes are added, each defaulting to "False"; existing values
			// are kept. Example: a modes element with just Insert="True" ends with Insert="True"
			// and Update, Delete and Display all "False".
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

			//Set tab description same as name, so the tab immediate parent button will have 
			//the same text as the tab
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			//Tab object of the original instance keeps the default name
			oldInstanceTabObjectName = oldSettingsFile.GetObjectName(mainTransactionName, mainTransaction);
			// The tab's web component name decides its new name. If it equals the object name that
			// the old settings give for the main transaction, the tab becomes "<default>".
			// Otherwise it is prefixed with "H", so "Orders" becomes "HOrders".
			tabObjectName = entityManagerTab.Attributes["wcname"].Value;
			if (tabObjectName == oldInstanceTabObjectName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + tabObjectName;
			}

			//Convert Sub Work With Tabs
			ConvertTabs(entityManagerTab, "subWorkWith");
		}
		#endregion
		#region Default Grid

		/// <summary>
		/// Convert DefaultGrid instance to WorkWith
		/// </summary>
		/// <param name="levelElement"></param>
		/// <param name="entityManagerTab"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The base instance is loaded into its own document, so its nodes must be imported
			// before they can be added to the tab's document.
			XmlDocument workWithInstanceXML = new XmlDocument();
			// The base instance file is the value of "baseinstance" under instanceBasePath with
			// the ".GarroTix" extension; a missing file throws instead of leaving the tab
			// without attributes.
			string baseInstanceName = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";

			// Nothing on the tab changes unless the file exists; the else branch throws instead.
			if (File.Exists(baseInstanceName))
			{
				// Attributes and variables are converted in the loaded document before any node is
				// read or copied from it.
				workWithInstanceXML.Load(baseInstanceName);
				//Convert attributes and variables
				this.ConvertAttributesAndVariables(workWithInstanceXML);

				// The first selection/attributes element anywhere in the base instance is
				// required; without it the conversion stops with an exception.
				XmlNode attributesNode = workWithInstanceXML.SelectSingleNode("//selection/attributes");
				if (attributesNode == null) throw new ApplicationException("Default Grid instance " + baseInstanceName + " doesn´t have selection node");
				// The reordering happens in the base document, before the import, so the copied
				// list already has the final order. A level without view/fixedData skips the fixed
				// step, but key attributes are still moved.
				FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), attributesNode);

				//Copy instance attributes to configured tab
				XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(attributesNode, true);
				// An existing attributes child is replaced as a whole, not merged, so any
				// attributes the tab already listed are lost.
				if (entityManagerTab.SelectSingleNode("attributes") == null)
				{
					entityManagerTab.AppendChild(importedAttributes);
				}
				else
				{
					entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
				}

				// A transaction from the base instance is copied only when the tab has none, so a
				// transaction set on the tab takes precedence.
				if (entityManagerTab.SelectSingleNode("transaction") == null)
				{
					XmlNode transaction = workWithInstanceXML.SelectSingleNode("Pattern/instance/transaction");
					if (transaction != null)
					{
						entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
					}
				}
			}
			else
			{
				// The missing file is reported with its full built path.
				throw new ApplicationException("Default Grid instance " + baseInstanceName + "not found");
			}
		}
		/// <summary>
		/// Set the default grid attribute configuration followig original instance nodes
		/// </summary>
		/// <param name="fixedData"></param>
		/// <param name="referencedAttributesNode"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction mainTransactionObject;
			// The main transaction is looked up by name first, and then with a "T" prefix. The
			// result is cast to Transaction, and its primary key is read later.
			mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (mainTransactionObject == null)
			{
				mainTransactionObject = (Transaction)currentModel.Objects.Get(new QualifiedName("T" + mainTransactionName));
			}
			if (fixedData != null)
			{
				// Appending a node that is already a child moves it to the end. Each matched fixed
				// attribute therefore moves to the end, in the fixed data's order. Unmatched
				// attributes stay first, in their original order, and fixed entries with no match
				// are ignored.
				IEnumerator fixedAttributes = fixedData.SelectNodes("attributes/attribute").GetEnumerator() as IEnumerator;
				while (fixedAttributes.MoveNext())
				{
					XmlNode existingAttibute = null;
					XmlNode fixedAttribute = (XmlNode)fixedAttributes.Current;
					existingAttibute = this.MemberXmlNode(fixedAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (existingAttibute != null)
					{
						referencedAttributesNode.AppendChild(existingAttibute);
					}
				}
			}

			//Main transaction key attributes are also included in the grid
			foreach (TransactionAttribute att in mainTransactionObject.Structure.Root.PrimaryKey)
			{
				XmlNode existingAttibute = null;
				// Key attributes are looked up by a name built as the attribute class, a hyphen
				// and the attribute's name, and each match is moved to the very end. Example: with
				// attributes A, B, K, fixed order B, A and key K, the result is B, A, K; if K were
				// also fixed, it would still end up last.
				existingAttibute = this.MemberXmlNode(ObjClass.Attribute.ToString() + "-" + this.GetAttributeName(att.Attribute.ToString()), referencedAttributesNode);
				if (existingAttibute != null)
				{
					referencedAttributesNode.AppendChild(existingAttibute);
				}
			}
		}
		/// <summary>
		/// A linear scan of the direct "attribute" children that returns the first whose
		/// "attribute" value equals attName exactly (case-sensitive), or null when none does. Every
		/// child is expected to carry that attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode attribute = null;
			foreach (XmlNode referencedAttribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == referencedAttribute.Attributes["attribute"].Value)
				{
					attribute = referencedAttribute;
					break;
				}
			}
			return attribute;
		}
		#endregion
		#region Convert User Defined

		/// <summary>
		/// Converts UserDefined instance to WebComponent. Sets related web panel object and
		/// moves arguments values to parameters values
		/// </summary>
		/// <param name="levelElement"></param>
		/// <param name="entityManagerTab"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The description is copied from the name, as for grid tabs, so the parent button
			// shows the tab's name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			// After the rename, the object reference lives in gxobject, and its bare name is used
			// for the lookup.
			String userDefined = this.GetAttributeName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			String warningMessage = String.Empty;
			// The web panel is expected under the "H"-prefixed name. If it is not found, the
			// reference is swapped for the dummy web panel, and the problem is logged both as a
			// general warning and as an error on the tab.
			if (currentModel.Objects.Get(new QualifiedName("H" + userDefined)) == null)
			{
				warningMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(warningMessage);
				LogInstanceError(entityManagerTab, warningMessage);
			}
			SetEntityManagerInstanceObject(entityManagerTab, "gxobject", ObjClass.WebPanel);
			// These three conversions move parameter values into arguments. The loop below relies
			// on them to have produced arguments/argument nodes with a "value" attribute.
			ConvertPatternPropertyPartToEMPropertyPart(entityManagerTab, "parameters/parameter", "name", "value");
			ConvertPatternEntityPartToEMProperty(entityManagerTab, "parameters/parameter", "argument");
			ConvertPatternEntityPartToEMProperty(entityManagerTab, "parameters", "arguments");
			foreach (XmlNode argument in entityManagerTab.SelectNodes("arguments/argument"))
			{
				String argumentValue = argument.Attributes["value"].Value;
				// Only values that are not known attributes are checked. Among those, values
				// starting with "&" are accepted silently, and any other value is reported as an
				// expression.
				if (currentModel.Objects.GetAttribute(argumentValue) == null)
				{
					if (!argumentValue.StartsWith("&"))
					{
						LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argumentValue));
					}
					continue;
				}
			}
			// Nested user defined tabs are converted in turn, after this tab is finished.
			ConvertTabs(entityManagerTab, "userDefined");
		}
		#endregion
		#region Obsolete Objects
		/// <summary>
		/// A new empty list is returned on each call, so the conversion reports no objects as
		/// obsolete.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override System.Collections.Generic.IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
		#endregion
	}
}
