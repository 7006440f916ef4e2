/*
 * Converts the tab elements of a pattern instance's XML into a new shape, editing each passed
 * XmlElement in place. Grid tabs get a related transaction, a full set of mode flags, a
 * description taken from the old name, and a new name. Default-grid tabs copy their attribute list
 * from a base-instance file read from disk. User-defined tabs have their web panel reference
 * checked against the model and their parameters turned into arguments. State such as
 * mainTransactionName, currentModel and instanceBasePath comes from the base helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// The four mode attributes that a converted grid tab's modes element ends up carrying.
		/// </summary>
		private static readonly string[] ModeNames = new string[] { "Insert", "Update", "Delete", "Display" };

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string text = this.GetTabTransactionName(entityManagerTab);
			// An empty transaction name means the tab names none. The main transaction is used in
			// its place, a warning is logged, and all four modes are set to "False".
			if (text == "")
			{
				string warning = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, warning);
				text = mainTransactionName;
				XmlNode gxModes = entityManagerTab.SelectSingleNode("modes");
				foreach (string mode in ModeNames)
				{
					if (gxModes.Attributes[mode] == null)
					{
						XmlAttribute modeAttribute = gxModes.OwnerDocument.CreateAttribute(mode);
						gxModes.Attributes.Append(modeAttribute);
					}
					// Values that already exist are overwritten as well as the added ones, so a
					// tab that falls back to the main transaction allows no mode.
					gxModes.Attributes[mode].Value = "False";
				}
			}

			this.SetRelatedTransactionInTab(entityManagerTab, text);

			XmlNode settingsElement = entityManagerTab.SelectSingleNode("modes");
			if (settingsElement == null)
			{
				settingsElement = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(settingsElement);
			}
			// This pass only fills gaps with "False" and keeps values already present. For
			// example, a tab with Insert="True" keeps it, and only Update, Delete and Display are
			// added.
			foreach (string mode in ModeNames)
			{
				if (settingsElement.Attributes[mode] == null)
				{
					XmlAttribute modeAttribute = settingsElement.OwnerDocument.CreateAttribute(mode);
					modeAttribute.Value = "False";
					settingsElement.Attributes.Append(modeAttribute);
				}
			}

			// The description is copied here because the name is overwritten just below.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string defaultGridName = GetDefaultGridName(oldSettingsFile, mainTransactionName, text);
			string webComponentName = entityManagerTab.Attributes["wcname"].Value;
			// If wcname equals the default grid name derived from the old settings and both
			// transactions, the tab is named "<default>". Otherwise a wcname of "X" gives the name
			// "HX".
			if (webComponentName == defaultGridName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + webComponentName;
			}

			this.RenameElement(entityManagerTab, "subWorkWith");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// The referenced base instance is read from disk as "<baseinstance>.GarroTix"
			// under the instance base path; a missing file or a missing selection node stops the
			// conversion with an exception.
			string text = Path.Combine(this.instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			if (!File.Exists(text))
			{
				throw new ApplicationException("Default Grid instance " + text + " not found");
			}
			xmlDocument.Load(text);
			// Attributes and variables in the loaded document are converted before the selection
			// list is read, so the copied nodes carry converted values.
			this.ConvertAttributesAndVariables(xmlDocument);

			XmlNode node = xmlDocument.SelectSingleNode("//selection/attributes");
			if (node == null)
			{
				throw new ApplicationException("Default Grid instance " + text + " doesn´t have selection node");
			}
			// This reorders the selection list in the base-instance document before it is copied
			// into the tab.
			this.FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), node);

			// A deep import into the tab's document either replaces an existing attributes child
			// or is appended as a new one.
			XmlNode importedAttributes = entityManagerTab.OwnerDocument.ImportNode(node, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(importedAttributes);
			}
			else
			{
				entityManagerTab.ReplaceChild(importedAttributes, entityManagerTab.SelectSingleNode("attributes"));
			}

			// The base instance's transaction is copied only when the tab has none of its own.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode gxTransaction = xmlDocument.SelectSingleNode("Pattern/instance/transaction");
				if (gxTransaction != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(gxTransaction, true));
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// The main transaction is looked up by its name first and then with a "T" prefix.
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));
			}

			XmlNode foundXmlNode = null;
			if (fixedData != null)
			{
				foreach (XmlNode item in fixedData.SelectNodes("attributes/attribute"))
				{
					foundXmlNode = this.MemberXmlNode(item.Attributes["attribute"].Value, referencedAttributesNode);
					if (foundXmlNode != null)
					{
						// Appending a node that is already a child moves it to the end. For
						// example, a list A,B,C with fixed data C and key A becomes A,B,C and then
						// B,C,A. Attributes that are not matched keep their place.
						referencedAttributesNode.AppendChild(foundXmlNode);
					}
				}
			}

			foreach (TransactionAttribute att in transaction.Structure.Root.PrimaryKey)
			{
				// Key attributes are matched by a string made of the attribute class name, "-" and
				// the KB object name.
				XmlNode keyXmlNode = this.MemberXmlNode(ObjClass.Attribute.ToString() + "-" + this.GetKBObjectName(att.Attribute.ToString()), referencedAttributesNode);
				if (keyXmlNode != null)
				{
					referencedAttributesNode.AppendChild(keyXmlNode);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Returns the first attribute child whose "attribute" value exactly equals attName, or
			// null if none does.
			foreach (XmlNode referencedAttribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == referencedAttribute.Attributes["attribute"].Value)
				{
					return referencedAttribute;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			this.MapXmlProperty(entityManagerTab, "wcname", "gxobject");

			string objectName = this.GetKBObjectName(entityManagerTab.Attributes["gxobject"].Value);
			// When no web panel "H" plus the object name exists, gxobject is pointed at the dummy
			// panel and both a warning and an instance error are logged. Conversion still goes on.
			if (WebPanel.Get(this.currentModel, new QualifiedName("H" + objectName)) == null)
			{
				string eventDescription = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value);
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(eventDescription);
				LogInstanceError(entityManagerTab, eventDescription);
			}

			this.MapObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);
			this.CopyMappedElements(entityManagerTab, "parameters/parameter", "name", "value");
			// The children are renamed before their parent so that the path "parameters/parameter"
			// still resolves.
			this.RenameElements(entityManagerTab, "parameters/parameter", "argument");
			this.RenameElements(entityManagerTab, "parameters", "arguments");

			// Each argument value that is neither a model attribute nor contains "&" only produces
			// an instance error. The argument itself is left unchanged.
			foreach (XmlNode argNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argValue = argNode.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, argValue) != null)
				{
					continue;
				}
				if (argValue.Contains("&"))
				{
					continue;
				}
				LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argValue));
			}

			this.RenameElement(entityManagerTab, "userDefined");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// Returns an empty list, so no objects are reported as obsolete for this instance.
			return new List<KBObjectNameKey>();
		}
	}
}
