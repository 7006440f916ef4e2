/*
 * Converts the tab nodes of an old entity manager instance XML into the knowledge base settings
 * format, with one converter each for grid, default grid and user-defined tabs. Each converter
 * edits the given tab element in place, renaming attributes and elements and checking object names
 * against the current model. The default grid path loads a separate base instance file. It strips
 * from that file's selection attributes those already fixed by the level or held in the main
 * transaction's primary key, then imports the rest into the tab. The main transaction name,
 * current model and instance base path fields are read by these converters, so they must be set
 * first.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Runtime.CompilerServices;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Common.Diagnostics;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Udm.Framework;
	using Jalnora.Packages.Patterns;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using GarmeLin.K2B.Common;

	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// This Methods converts a grid xml instance node  to the knowledge base settings format
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string instanceTransactionName = "";

			// An empty result means the tab names no transaction, so the branch below falls back
			// to the main transaction and turns the tab's modes off.
			instanceTransactionName = GetTabTransactionName(entityManagerTab);

			if (instanceTransactionName == "")
			{
				string logMessage = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
					",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, logMessage);

				instanceTransactionName = this.mainTransactionName;

				// Each of the four mode attributes is created when absent and then set to False,
				// so existing True values are overwritten as well.
				XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");

				if (tabModes.Attributes["Insert"] == null)
				{
					XmlAttribute mInsert = tabModes.OwnerDocument.CreateAttribute("Insert");
					tabModes.Attributes.Append(mInsert);
				}
				tabModes.Attributes["Insert"].Value = "False";

				if (tabModes.Attributes["Update"] == null)
				{
					XmlAttribute mUpdate = tabModes.OwnerDocument.CreateAttribute("Update");
					tabModes.Attributes.Append(mUpdate);
				}
				tabModes.Attributes["Update"].Value = "False";

				if (tabModes.Attributes["Delete"] == null)
				{
					XmlAttribute mDelete = tabModes.OwnerDocument.CreateAttribute("Delete");
					tabModes.Attributes.Append(mDelete);
				}
				tabModes.Attributes["Delete"].Value = "False";

				if (tabModes.Attributes["Display"] == null)
				{
					XmlAttribute mDisplay = tabModes.OwnerDocument.CreateAttribute("Display");
					tabModes.Attributes.Append(mDisplay);
				}
				tabModes.Attributes["Display"].Value = "False";
			}

			// Receives either the tab's own transaction or the main-transaction fallback chosen
			// above.
			SetRelatedTransactionInTab(entityManagerTab, instanceTransactionName);

			// Creates an empty modes element when the tab has none, so the steps below have a node
			// to work on.
			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			if (modes.SelectNodes("Insert") == null)
			{
				XmlAttribute smInsert = modes.OwnerDocument.CreateAttribute("Insert");
				smInsert.Value = "False";
				modes.Attributes.Append(smInsert);
			}

			if (modes.SelectNodes("Update") == null)
			{
				XmlAttribute smUpdate = modes.OwnerDocument.CreateAttribute("Update");
				smUpdate.Value = "False";
				modes.Attributes.Append(smUpdate);
			}

			if (modes.SelectNodes("Delete") == null)
			{
				XmlAttribute smDelete = modes.OwnerDocument.CreateAttribute("Delete");
				smDelete.Value = "False";
				modes.Attributes.Append(smDelete);
			}

			if (modes.SelectNodes("Display") == null)
			{
				XmlAttribute smDisplay = modes.OwnerDocument.CreateAttribute("Display");
				smDisplay.Value = "False";
				modes.Attributes.Append(smDisplay);
			}

			// The description copies the old name before the name is rewritten below; swapping the
			// order would copy the new name instead.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// When wcname equals the default tab object for the main and instance transactions,
			// the tab is named "<default>"; otherwise wcname "Invoices" becomes "HInvoices".
			string defaultTabObjectName = oldSettingsFile.GetDefaultTabObjectName(mainTransactionName, instanceTransactionName);
			string wcname = entityManagerTab.Attributes["wcname"].Value;
			if (wcname == defaultTabObjectName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + wcname;

			// The element is renamed last, after every attribute edit on the tab.
			RenameElement(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// This Methods converts a default grid xml instance node  to the knowledge base settings format
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			
			XmlDocument defaultGridInstanceDoc = null;
			XmlNode oldAttributes = null;
			XmlNode newAttributes = null;

			defaultGridInstanceDoc = new XmlDocument();

			// The base instance file name gets the ".GarroTix" extension, so baseinstance
			// "Customer" under instanceBasePath resolves to "Customer.GarroTix" there.
			string defaultGridInstancePath = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			// A missing base instance file stops the conversion with an exception, not a logged
			// warning.
			if (!File.Exists(defaultGridInstancePath))
				throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + "not found");

			defaultGridInstanceDoc.Load(defaultGridInstancePath);

			// Converts the loaded base instance before its selection attributes are read and
			// copied.
			ConvertAttributesAndVariables(defaultGridInstanceDoc);

			XmlNode selectionAttributes = (XmlNode)defaultGridInstanceDoc.SelectSingleNode("//selection/attributes");
			if (selectionAttributes == null)
				throw new ApplicationException("Default Grid instance " + defaultGridInstancePath + " doesn´t have selection node");

			// Removal happens on the base document's node before import, so the tab receives only
			// the remaining attributes.
			FixDefaultGridAttributes((XmlNode)levelElement.SelectSingleNode("view/fixedData"), selectionAttributes);

			// A deep ImportNode copies the subtree into the tab's document, since a node owned by
			// another XmlDocument cannot be appended directly.
			newAttributes = entityManagerTab.OwnerDocument.ImportNode(selectionAttributes, true);

			// An existing attributes child is replaced rather than merged, so attributes the tab
			// already listed are dropped.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(newAttributes);
			else
				entityManagerTab.ReplaceChild(newAttributes, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction is copied from the base instance only when the tab has none, so the
			// tab's own transaction is kept.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				oldAttributes = (XmlNode)defaultGridInstanceDoc.SelectSingleNode("Pattern/instance/transaction");
				if (oldAttributes != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(oldAttributes, true));
			}
		}

		
		/// <summary>
		/// This methods removes from a grid default instance the referenced attributes that are included in the 
		/// fixed data definition or in the primary key of the main transaction
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			
			Transaction mainTr = null;

			// The main transaction is looked up by its plain name first and then with a "T"
			// prefix, e.g. "Customer" then "TCustomer".
			mainTr = Transaction.Get(this.currentModel, new QualifiedName(this.mainTransactionName));
			if (mainTr == null)
				mainTr = Transaction.Get(this.currentModel, new QualifiedName("T" + this.mainTransactionName));

			if (fixedData != null)
			{
				// Each fixed-data attribute is matched by its attribute value against the
				// selection; entries with no match are skipped.
				foreach (XmlNode moveNode in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode referenceMoveNode = MemberXmlNode(moveNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (referenceMoveNode == null)
						continue;

					referencedAttributesNode.RemoveChild(referenceMoveNode);
				}
			}

			// Primary key attributes are matched by a key made of the Attribute class name, a dash
			// and the attribute's object name, so a selection entry is removed only if it uses
			// that form.
			foreach (TransactionAttribute trPrimKeyAttribute in mainTr.Structure.Root.PrimaryKey)
			{
				XmlNode keyNode = (XmlNode)MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + GetObjectName(trPrimKeyAttribute.Attribute.Name), referencedAttributesNode);

				if (keyNode == null)
					continue;

				referencedAttributesNode.RemoveChild(keyNode);
			}
		}

		/// <summary>
		/// Gets the xmlNode if the referenced attributes node contains any attribute with the name passed by argument
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			// Returns the first direct attribute child whose attribute value equals attName
			// exactly, with case counted, or null when none matches.
			foreach (XmlNode attribute in referencedAttributesNode.SelectNodes("attribute"))
			{
				if(attName==attribute.Attributes["attribute"].Value)
					return attribute;
			}
			return null;

		}
		/// <summary>
		/// This Methods converts a user defined xml instance node to the knowledge base settings format
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string logMsg = "";

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			// From here on the object name is read from gxobject, not wcname.
			RenameAttribute(entityManagerTab, "wcname", "gxobject");

			string wcname = GetObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// The web panel is looked up with an "H" prefix on the object name; when it is absent,
			// gxobject is pointed at the dummy web panel and the problem is both logged and
			// recorded on the instance.
			Jalnora.Genexus.Common.Objects.WebPanel gXwebPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get(this.currentModel, new QualifiedName("H" + wcname));
			if (gXwebPanel == null)
			{
				logMsg = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(logMsg);
				LogInstanceError(entityManagerTab, logMsg);
			}

			// Works on whatever gxobject now holds, either the original name or the dummy web
			// panel.
			ConvertObjectReference(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// Parameters are rewritten as arguments: name becomes value, parameter elements become
			// argument and their parent becomes arguments, and the loop below depends on these new
			// names.
			RenameAttribute(entityManagerTab, "parameters/parameter", "name", "value");

			RenameElements(entityManagerTab, "parameters/parameter", "argument");
			RenameElements(entityManagerTab, "parameters", "arguments");

			foreach (XmlNode argNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string argV = argNode.Attributes["value"].Value;

				// A value that is not a model attribute is accepted without a message when it
				// starts with "&"; any other such value is reported as an expression.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, argV) == null)
				{
					if (argV.StartsWith("&"))
						continue;

					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argV));
				}
			}

			// The element is renamed last, after the argument checks have read the renamed
			// children.
			RenameElement(entityManagerTab, "userDefined");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			// Returns a new empty list, so this helper reports no obsolete objects for any
			// instance.
			return new List<KBObjectNameKey>();
		}
	}
}
