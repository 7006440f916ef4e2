/*
 * Rewrites tab definitions in a pattern instance XML into a new layout, editing the given elements
 * in place. Grid tabs get a related transaction, falling back to the main transaction with every
 * mode turned off, plus defaulted mode flags, a description and a name worked out from wcname.
 * Default grid tabs take their attribute list and transaction from a separate instance file, after
 * fixed-data and primary-key attributes are removed from that list. User-defined tabs get their
 * web component renamed, swapped for a dummy web panel when the named one is not in the model, and
 * their parameters reshaped into arguments. No obsolete objects are reported.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using GarmeLin.WorkWithDevices;
using Artech.Packages.Patterns.PatternType;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Converts one grid tab in place. The fallback branch must run before the permissions
		/// section, because it forces existing mode values to False, while that section only adds
		/// modes that are missing.
		/// </summary>
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = GetTabTransactionName(entityManagerTab);

			//***************Mapping Transaction**************

			if (transactionName == "")
			{
				LogInstanceWarning(entityManagerTab, "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
					",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.");

				// The tab has no transaction of its own, so it borrows the main transaction but is
				// made read-only by setting all four modes to False.
				transactionName = mainTransactionName;

				XmlNode tabModes = entityManagerTab.SelectSingleNode("modes");

				if (null == tabModes.Attributes["Insert"])
					tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Insert"));
				tabModes.Attributes["Insert"].Value = "False";

				if (null == tabModes.Attributes["Update"])
					tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Update"));
				tabModes.Attributes["Update"].Value = "False";

				if (null == tabModes.Attributes["Delete"])
					tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Delete"));
				tabModes.Attributes["Delete"].Value = "False";

				if (null == tabModes.Attributes["Display"])
					tabModes.Attributes.Append(tabModes.OwnerDocument.CreateAttribute("Display"));
				tabModes.Attributes["Display"].Value = "False";
			}

			// Uses the resolved name, which is either the tab's own transaction or the
			// main-transaction fallback.
			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			//***************Mapping Permissions**************
			#region Mapping Permissions

			XmlNode node = entityManagerTab.SelectSingleNode("modes");
			// Creates an empty modes element so the default mode attributes below have somewhere
			// to go.
			if (null == node)
			{
				node = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(node);
			}

			// Each missing mode defaults to False. Values that are already present are left as
			// they are.
			if (null == node.Attributes["Insert"])
			{
				XmlAttribute A1 = node.OwnerDocument.CreateAttribute("Insert");
				A1.Value = "False";
				node.Attributes.Append(A1);
			}

			if (null == node.Attributes["Update"])
			{
				XmlAttribute A2 = node.OwnerDocument.CreateAttribute("Update");
				A2.Value = "False";
				node.Attributes.Append(A2);
			}

			if (null == node.Attributes["Delete"])
			{
				XmlAttribute A3 = node.OwnerDocument.CreateAttribute("Delete");
				A3.Value = "False";
				node.Attributes.Append(A3);
			}

			if (null == node.Attributes["Display"])
			{
				XmlAttribute A4 = node.OwnerDocument.CreateAttribute("Display");
				A4.Value = "False";
				node.Attributes.Append(A4);
			}

			#endregion

			//************************************************

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			//***********Mapping For WebComponent*************

			string oldTransaction = (string)oldSettingsFile.ReadInstanceParm(mainTransactionName, transactionName);
			// The description was copied from the original name just above, before the name is
			// overwritten here. For example, if wcname is "Lines" and the old setting for this
			// transaction is also "Lines", the name becomes "<default>"; otherwise it becomes
			// "HLines".
			string tabTranName = entityManagerTab.Attributes["wcname"].Value;

			if (tabTranName == oldTransaction)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + tabTranName;

			//************************************************

			RenameChildInnerText(this, entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Replaces the tab's attributes with those of the referenced default grid instance file.
		/// Throws ApplicationException if the file is missing or has no selection attributes.
		/// </summary>
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlNode entityManagerAttributes;
			XmlDocument defaultGridDoc;
			string defaultGridInstanceName;

			XmlNode defaultGridTransaction;

			defaultGridDoc = new XmlDocument();
			// The instance file name is the base instance name plus ".GarroTix" under the
			// instance base path, e.g. "Orders" gives "<base>\Orders.GarroTix".
			defaultGridInstanceName = Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value) + ".GarroTix";
			// The path is the base instance name with ".GarroTix" appended, so a missing file is
			// reported with that full path.
			if (File.Exists(defaultGridInstanceName))
			{
				defaultGridDoc.Load(defaultGridInstanceName);
				ConvertAttributesAndVariables(defaultGridDoc);

				// Takes the first selection/attributes element found anywhere in the loaded file.
				XmlNode referencedAttributesNode = defaultGridDoc.SelectSingleNode("//selection/attributes");
				if (referencedAttributesNode == null)
				{
					throw (new ApplicationException("Default Grid instance " + defaultGridInstanceName + " doesn´t have selection node"));
				}

				// Trims the source list before it is imported, so the tab never receives
				// fixed-data or primary-key attributes.
				FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

				// A deep import is needed because nodes from the loaded file belong to another
				// XmlDocument and cannot be appended here directly.
				entityManagerAttributes = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
				XmlNode oldAttributes = entityManagerTab.SelectSingleNode("attributes");
				if (oldAttributes == null)
					entityManagerTab.AppendChild(entityManagerAttributes);
				else
					entityManagerTab.ReplaceChild(entityManagerAttributes, oldAttributes);

				// The default grid's transaction is copied only when the tab has none, so an
				// existing one is kept.
				if (entityManagerTab.SelectSingleNode("transaction") == null)
				{
					defaultGridTransaction = defaultGridDoc.SelectSingleNode("Pattern/instance/transaction");
					if (defaultGridTransaction != null)
					{
						entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(defaultGridTransaction, true));
					}
				}
			}
			else
			{
				throw (new ApplicationException("Default Grid instance " + defaultGridInstanceName + "not found"));
			}
		}

		/// <summary>
		/// Removes attributes from the default grid list that are already fixed by the level's view
		/// or that form the main transaction's primary key.
		/// </summary>
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			// Looks up the main transaction by its plain name first, then with a "T" prefix.
			Transaction transaction = Transaction.Get(currentModel, new QualifiedName(mainTransactionName));
			if (transaction == null)
				transaction = Transaction.Get(currentModel, new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				// For each fixed attribute, only the first matching entry is removed.
				foreach (XmlNode attNode in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode node = MemberXmlNode(attNode.Attributes["attribute"].Value, referencedAttributesNode);
					if (node != null)
					{
						referencedAttributesNode.RemoveChild(node);
					}
				}
			}
			foreach (TransactionAttribute att in transaction.Structure.Root.PrimaryKey)
			{
				// Key attributes are matched using the attribute class text, a hyphen and the
				// qualified full name, which is the same form as the list's "attribute" values.
				XmlNode node = MemberXmlNode(Jalnora.Genexus.Common.ObjClass.Attribute.ToString() + "-" + QualifiedName(att.Attribute.FullName), referencedAttributesNode);
				if (node != null)
				{
					referencedAttributesNode.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Linear scan of the direct "attribute" children. Returns the first node whose "attribute"
		/// value equals attName exactly, or null if there is none.
		/// </summary>
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode ret;
			foreach (XmlNode node in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == node.Attributes["attribute"].Value)
				{
					ret = node;
					return ret;
				}
			}

			return null;
		}

		/// <summary>
		/// Converts a user-defined tab. The order of steps matters: gxobject is renamed and
		/// validated before parameters are reshaped, and arguments are checked only after the
		/// reshape.
		/// </summary>
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string wpName;

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			SetNewWebComponentName(entityManagerTab, "wcname", "gxobject");

			wpName = QualifiedName(entityManagerTab.Attributes["gxobject"].Value.ToString());
			// Checks existence under the "H"-prefixed qualified name.
			if (WebPanel.Get(currentModel, new QualifiedName("H" + wpName)) == null)
			{
				string message;
				message = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				// The missing panel is replaced by the dummy object and reported both as a general
				// warning and as an error on the instance.
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.FullName;
				LogWarning(message);
				LogInstanceError(entityManagerTab, message);
			}
			SetNewWebComponentName(entityManagerTab, "gxobject", ObjClass.WebPanel);

			RenameChildInnerText(this, entityManagerTab, "parameters/parameter", "name", "value");

			// Child parameters become argument elements first, and then their container becomes
			// arguments, so the loop below finds arguments/argument.
			MoveTagToAttribute(this, entityManagerTab, "parameters/parameter", "argument");
			MoveTagToAttribute(this, entityManagerTab, "parameters", "arguments");
			foreach (XmlNode parameterNode in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string value = parameterNode.Attributes["value"].Value;
				// A value is flagged when it is not an attribute in the model and contains no "&",
				// meaning it is treated as an expression.
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, value) == null && !value.Contains("&"))
				{
					LogInstanceError(entityManagerTab, String.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", value));
				}
			}

			RenameChildInnerText(this, entityManagerTab, "userDefined");
		}


		/// <summary>
		/// Always returns an empty list, so this conversion reports no obsolete objects.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<Jalnora.Architecture.Common.Objects.KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new System.Collections.Generic.List<Jalnora.Architecture.Common.Objects.KBObjectNameKey>();
		}
	}
}
