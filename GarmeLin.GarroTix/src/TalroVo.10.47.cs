/*
 * Converts tab elements of a pattern instance's XML in place. Grid tabs become "subWorkWith"
 * elements bound to a transaction, default grid tabs get their attribute list from a referenced
 * base instance file, and user defined tabs become "userDefined" elements pointing at a web panel.
 * All of them rely on state inherited from PatternImportHelper, such as mainTransactionName,
 * currentModel, oldSettingsFile and instanceBasePath. ConvertDefaultGridTab filters the loaded
 * attributes through FixDefaultGridAttributes, which uses MemberXmlNode to find entries to remove,
 * before copying them into the tab. GetObsoleteObjects reports nothing.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Declares no fields of its own; every method edits the XmlElement it is given and reads
	/// shared state from the base helper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// The code treats an empty name as a tab with no transaction node and takes the
			// fallback branch below.
			string transactionName = GetTabTransactionName(entityManagerTab);
			
			if (transactionName != "")
			{
				SetRelatedTransactionInTab(entityManagerTab, transactionName);
			}
			else
			{
				string errorMessage = "View  "+ entityManagerNode.Attributes["name"].InnerText + " Tab Code: "+ entityManagerTab.Attributes["name"].InnerText
					+" ObjectName: "+ entityManagerTab.Attributes["wcname"].InnerText
					+",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab,errorMessage);
				// The fallback binds the tab to the instance's main transaction and logs a warning
				// so the result can be checked.
				transactionName = mainTransactionName;

				// In the fallback case, every existing mode is forced to "False", and missing mode
				// attributes are created first. The fill-in block below only adds absent
				// attributes, so it keeps these values.
				XmlNode oldModesNode = entityManagerTab.SelectSingleNode("modes");
				if (oldModesNode != null)
				{
					if (oldModesNode.Attributes["Insert"] == null)
					{
						oldModesNode.Attributes.Append(oldModesNode.OwnerDocument.CreateAttribute("Insert"));
					}
					SetNodeContent(oldModesNode.Attributes["Insert"], "False");

					if (oldModesNode.Attributes["Update"] == null)
					{
						oldModesNode.Attributes.Append(oldModesNode.OwnerDocument.CreateAttribute("Update"));
					}
					SetNodeContent(oldModesNode.Attributes["Update"], "False");

					if (oldModesNode.Attributes["Delete"] == null)
					{
						oldModesNode.Attributes.Append(oldModesNode.OwnerDocument.CreateAttribute("Delete"));
					}
					SetNodeContent(oldModesNode.Attributes["Delete"], "False");

					if (oldModesNode.Attributes["Display"] == null)
					{
						oldModesNode.Attributes.Append(oldModesNode.OwnerDocument.CreateAttribute("Display"));
					}
					SetNodeContent(oldModesNode.Attributes["Display"], "False");
				}

				SetRelatedTransactionInTab(entityManagerTab, transactionName);
			}

			// For every tab, this makes sure a modes element carries Insert, Update, Delete and
			// Display. Only missing attributes default to "False". For example, a modes element
			// with only Insert="True" keeps Insert and gains the other three as "False".
			XmlNode modesNode = entityManagerTab.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modesNode);
			}

			if (modesNode.Attributes["Insert"] == null)
			{
				XmlAttribute insertAttribute = modesNode.OwnerDocument.CreateAttribute("Insert");
				SetNodeContent(insertAttribute, "False");
				modesNode.Attributes.Append(insertAttribute);
			}

			if (modesNode.Attributes["Update"] == null)
			{
				XmlAttribute updateAttribute = modesNode.OwnerDocument.CreateAttribute("Update");
				SetNodeContent(updateAttribute, "False");
				modesNode.Attributes.Append(updateAttribute);
			}

			if (modesNode.Attributes["Delete"] == null)
			{
				XmlAttribute deleteAttribute = modesNode.OwnerDocument.CreateAttribute("Delete");
				SetNodeContent(deleteAttribute, "False");
				modesNode.Attributes.Append(deleteAttribute);
			}

			if (modesNode.Attributes["Display"] == null)
			{
				XmlAttribute displayAttribute = modesNode.OwnerDocument.CreateAttribute("Display");
				SetNodeContent(displayAttribute, "False");
				modesNode.Attributes.Append(displayAttribute);
			}

			// The description must take the old name here, because name is overwritten a few lines
			// below.
			SetNodeContent(entityManagerTab.Attributes["description"], entityManagerTab.Attributes["name"].InnerText);

			// The old settings are indexed by the main transaction and the tab's transaction. If
			// the tab's wcname equals the stored value, the tab becomes "<default>". Otherwise,
			// including when no setting exists and the cast yields null, it becomes "H" plus
			// wcname. For example, wcname "Orders" with no matching setting gives "HOrders".
			string relatedTransactionOldSettings = (string)oldSettingsFile[mainTransactionName, transactionName];
			string webComponentName = entityManagerTab.Attributes["wcname"].InnerText;

			if (webComponentName.Equals(relatedTransactionOldSettings))
			{
				SetNodeContent(entityManagerTab.Attributes["name"],"<default>");
			}
			else
			{
				SetNodeContent(entityManagerTab.Attributes["name"],"H" + webComponentName);
			}

			// The rename comes last, after all reads of the tab's attributes.
			RenameNode(entityManagerTab, "subWorkWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceModel = new XmlDocument();
			// With no resolver, external references in the loaded file are not fetched.
			instanceModel.XmlResolver = null;
			// The referenced base instance is looked up as instanceBasePath plus the tab's
			// baseinstance value with ".GarroTix" appended, so a tab whose base is
			// "Customer" loads "<instanceBasePath>\Customer.GarroTix".
			string referencedInstanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].InnerText) + ".GarroTix";

			// A missing base instance aborts the conversion with an exception instead of producing
			// a tab without attributes.
			if (!File.Exists(referencedInstanceName))
			{
				throw new ApplicationException("Default Grid instance " + referencedInstanceName + "not found");
			}

			instanceModel.Load(referencedInstanceName);
			ConvertAttributesAndVariables(instanceModel);

			XmlNode selectionAttributesNode = instanceModel.SelectSingleNode("//selection/attributes");
			if (selectionAttributesNode == null)
			{
				throw new ApplicationException("Default Grid instance " + referencedInstanceName + " doesn´t have selection node");
			}

			// This edits only the in-memory copy of the base instance; the file on disk is not
			// saved.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), selectionAttributesNode);

			// A deep import is required because nodes from instanceModel cannot be appended to the
			// tab's document directly.
			XmlNode attributesMainAddNode = entityManagerTab.OwnerDocument.ImportNode(selectionAttributesNode, true);
			XmlNode attributesMainNode = entityManagerTab.SelectSingleNode("attributes");
			// An existing attributes child is replaced whole, not merged.
			if (attributesMainNode == null) 
			{
				entityManagerTab.AppendChild(attributesMainAddNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributesMainAddNode, attributesMainNode);
			}

			// The base instance's transaction is copied only when the tab has none, so a tab's own
			// transaction wins.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode baseEntityManager = instanceModel.SelectSingleNode("Pattern/instance/transaction");
				if (baseEntityManager != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(baseEntityManager, true));
				}
			}
		}
		

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The transaction is looked up under the plain name and then with a "T" prefix; for
			// "Customer", the second lookup is "TCustomer".
			Transaction currentTransaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (currentTransaction == null)
			{
				currentTransaction = Transaction.Get(currentModel, new QualifiedName("T"+mainTransactionName));
			}

			if (fixedData != null)
			{
				// Each attribute listed in the level's fixed data is removed from the referenced
				// list, matched on its raw "attribute" value.
				foreach (XmlNode attributeField in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode refAttributeNode = MemberXmlNode(attributeField.Attributes["attribute"].InnerText, referencedAttributesNode);
					if (refAttributeNode != null)
					{
						referencedAttributesNode.RemoveChild(refAttributeNode);
					}
				}
			}

			foreach (TransactionAttribute transactionAttribute in currentTransaction.Structure.Root.PrimaryKey)
			{
				// Primary key entries are matched by a key built from ObjClass.Attribute's text,
				// "-" and the fixed attribute name.
				XmlNode PKAttribute = MemberXmlNode(ObjClass.Attribute.ToString()+"-"+this.AttNameFixAdd(transactionAttribute.Name) , referencedAttributesNode);
				if (PKAttribute != null)
				{
					referencedAttributesNode.RemoveChild(PKAttribute);
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode) 
		{
			// Scans direct "attribute" children in document order and returns the first exact,
			// case-sensitive match, or null. With duplicates, each caller removes only the first
			// one.
			foreach (XmlNode binAttributeField1 in referencedAttributesNode.SelectNodes("attribute"))
			{
				if(attName.Equals(binAttributeField1.Attributes["attribute"].InnerText))
				{
					return (binAttributeField1);
				}
					
			}
			return(null);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			// The description is copied from name before any renaming, matching the grid tab
			// conversion.
			SetNodeContent(entityManagerTab.Attributes["description"], entityManagerTab.Attributes["name"].InnerText);
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			// The web panel is looked up as "H" plus the fixed name. If it is missing, gxobject is
			// replaced with the dummy object, both a warning and an instance error are logged, and
			// conversion continues.
			string definedTagetName = AttNameFixAdd(entityManagerTab.Attributes["gxobject"].InnerText);
			if (WebPanel.Get(currentModel, new QualifiedName("H" + definedTagetName)) == null)
			{
				string warning = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].InnerText);
				SetNodeContent(entityManagerTab.Attributes["gxobject"], _dummyWebPanelObject.ToString());
				LogWarning(warning);
				LogInstanceError(entityManagerTab, warning);
			}

			SetNodeAttribute(entityManagerTab, "gxobject", ObjClass.WebPanel);
			ConvertParameters(entityManagerTab, "parameters/parameter", "name", "value");
			AddTabParameters(entityManagerTab, "parameters/parameter", "argument");
			AddTabParameters(entityManagerTab, "parameters", "arguments");

			string message;
			// An argument is reported only when its value is neither an attribute known to the
			// model nor a variable starting with "&". For example, "&Id" passes, while "Price*2"
			// is logged, but the value is left unchanged either way.
			foreach (XmlNode parameterNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string parameterValue = parameterNode.Attributes["value"].InnerText;
				if ((Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, parameterValue) == null) && (!parameterValue.StartsWith("&")))
				{
					message = string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table",parameterValue);
					LogInstanceError(entityManagerTab, message);
				}
			}

			// The element is renamed last, after its attributes and children have been rewritten.
			RenameNode(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// An empty list means this conversion marks no knowledge base objects as obsolete.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}

}
