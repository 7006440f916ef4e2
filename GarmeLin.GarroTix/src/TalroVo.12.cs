/*
 * Converts the tab elements of an imported pattern instance XML to the current format, changing
 * each tab element in place. ConvertGridTab resolves the tab's transaction, fills in missing modes
 * and renames the tab. ConvertDefaultGridTab copies the selection attributes from a separate base
 * instance file and reorders them through FixDefaultGridAttributes. ConvertUserDefinedTab points
 * the tab at a web panel and converts its parameters. Transaction lookups try the bare name first
 * and then the name with a "T" prefix, and web panel names carry an "H" prefix. Most problems are
 * logged against the instance and conversion goes on, but a missing or incomplete base instance
 * file throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

#pragma warning disable 1591
namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Works on state shared through PatternImportHelper, such as currentModel,
	/// mainTransactionName, oldSettingsFile and instanceBasePath.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			// These are the four mode attributes a converted grid tab ends up with; any that are
			// missing are created with the value "False".
			string[] modeNames = new string[] { "Insert", "Update", "Delete", "Display" };
			string relatedTransactionName = GetTabTransactionName(entityManagerTab);
			if (relatedTransactionName == "")
			{
				string warningMessage = "View  " + entityManagerNode.Attributes["name"].Value +
					" Tab Code: " + entityManagerTab.Attributes["name"].Value +
					" ObjectName: " + entityManagerTab.Attributes["wcname"].Value +
					",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				// With no transaction on the tab, the main transaction is used instead, and all
				// four mode attributes on an existing modes node are set to "False" until the
				// substituted transaction is verified.
				LogInstanceWarning(entityManagerTab, warningMessage);
				relatedTransactionName = mainTransactionInKBName;

				XmlNode currentModes = entityManagerTab.SelectSingleNode("modes");
				if (currentModes != null)
				{
					foreach (string modeName in modeNames)
					{
						if (currentModes.Attributes[modeName] == null)
							currentModes.Attributes.Append(currentModes.OwnerDocument.CreateAttribute(modeName));
						currentModes.Attributes[modeName].Value = "False";
					}
				}
			}
			else
			{
				relatedTransactionName = GetTransactionNameInKB(relatedTransactionName);
			}
			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);

			XmlNode modes = entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(modes);
			}

			// This runs on both paths but only adds missing modes, so a tab that already has
			// Insert="True" keeps it.
			foreach (string modeName in modeNames)
			{
				if (modes.Attributes[modeName] == null)
				{
					XmlAttribute modeAttribute = modes.OwnerDocument.CreateAttribute(modeName);
					modeAttribute.Value = "False";
					modes.Attributes.Append(modeAttribute);
				}
			}

			// This must run before the name is overwritten below, so the description keeps the
			// original tab name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string d = oldSettingsFile.GetValue(mainTransactionName, relatedTransactionName);
			string filter = entityManagerTab.Attributes["wcname"].Value;

			// The tab becomes the default tab when its wcname equals the value stored in the old
			// settings for this transaction pair. Otherwise its name is the wcname with an "H"
			// prefix, so "Orders" becomes "HOrders".
			if (filter == d)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + filter;

			ConvertAttributesAndVariables(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Returns the name unchanged when the model has a transaction of that name. Otherwise it
		/// returns the name with a "T" prefix, so "Customer" becomes "TCustomer", and the prefixed
		/// name is not looked up.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			if (currentModel.GetObject<Jalnora.Genexus.Common.Objects.Transaction>(new QualifiedName(relatedTransactionName)) == null)
				relatedTransactionName = "T" + relatedTransactionName;
			return relatedTransactionName;
		}

		/// <summary>
		/// Replaces or adds the tab's attributes node with a deep copy of the selection attributes
		/// from the base instance file named by baseinstance, after they are reordered. An
		/// ApplicationException is thrown when that file is missing or has no selection/attributes
		/// node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlNode mainSelect = null;

			XmlDocument instanceXml = new XmlDocument();
			string instanceFileName;
			instanceFileName = instanceBasePath + entityManagerTab.Attributes["baseinstance"].Value + ".GarroTix";
			if (!File.Exists(instanceFileName))
				throw new ApplicationException("Default Grid instance " + instanceFileName + "not found");

			instanceXml.Load(instanceFileName);
			// Runs on the whole loaded instance before the selection node is taken from it.
			ConvertAttributesAndVariables(instanceXml);
			mainSelect = instanceXml.SelectSingleNode("//selection/attributes");
			if (mainSelect == null)
				throw new ApplicationException("Default Grid instance " + instanceFileName + " doesn´t have selection node");

			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), mainSelect);
			// ImportNode is needed because the selection node belongs to another XmlDocument and
			// cannot be inserted directly.
			XmlNode attributes = entityManagerTab.OwnerDocument.ImportNode(mainSelect, true);
			if (entityManagerTab.SelectSingleNode("attributes") == null)
				entityManagerTab.AppendChild(attributes);
			else
				entityManagerTab.ReplaceChild(attributes, entityManagerTab.SelectSingleNode("attributes"));

			// A transaction already on the tab is kept; the base instance's transaction is copied
			// only when the tab has none.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				XmlNode transaction = instanceXml.SelectSingleNode("Pattern/instance/transaction");
				if (transaction != null)
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(transaction, true));
			}
		}

		/// <summary>
		/// Reorders the selection in place. AppendChild on a node that is already a child moves it
		/// to the end, so the fixed-data attributes and then the main transaction's primary key
		/// attributes end up last, in that order. Names with no match are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Jalnora.Genexus.Common.Objects.Transaction currentTransaction;
			currentTransaction = currentModel.GetObject<Jalnora.Genexus.Common.Objects.Transaction>(new QualifiedName(mainTransactionName));
			if (currentTransaction == null)
				currentTransaction = currentModel.GetObject<Jalnora.Genexus.Common.Objects.Transaction>(new QualifiedName("T" + mainTransactionName));

			if (fixedData != null)
			{
				foreach (XmlNode fdAttribute in fixedData.SelectNodes("attributes/attribute"))
				{
					XmlNode att = MemberXmlNode(fdAttribute.Attributes["attribute"].Value, referencedAttributesNode);
					if (att != null)
						referencedAttributesNode.AppendChild(att);
				}
			}
			foreach (TransactionAttribute transactionAttribute in currentTransaction.Structure.Root.PrimaryKey)
			{
				XmlNode tPKeyAttribute;
				tPKeyAttribute = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + FQNAsString(transactionAttribute.GUID.ToString()), referencedAttributesNode);
				if (tPKeyAttribute != null)
					referencedAttributesNode.AppendChild(tPKeyAttribute);
			}
		}

		/// <summary>
		/// Searches the attribute children in order and returns the first whose attribute value
		/// exactly equals attName, or null when none matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			foreach (XmlNode item in referencedAttributesNode.SelectNodes("attribute"))
			{
				if (attName == item.Attributes["attribute"].Value)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Renames wcname to gxobject and checks that a web panel named "H" plus that object
		/// exists. If it does not, gxobject is replaced by the dummy web panel and the problem is
		/// logged both as a warning and as an instance error, and conversion continues.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string webpanelName;
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			RenameAttribute(entityManagerTab, "wcname", "gxobject");
			webpanelName = FQNAsString(entityManagerTab.Attributes["gxobject"].Value.ToString());
			if (currentModel.GetObject<WebPanel>(new QualifiedName("H" + webpanelName)) == null)
			{
				string logMessage;
				logMessage = String.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.ToString();
				LogWarning(logMessage);
				LogInstanceError(entityManagerTab, logMessage);
			}
			CreateOrModifyTransactionInTab(entityManagerTab, "gxobject", ObjClass.WebPanel);
			ConvertParameters(entityManagerTab, "parameters/parameter", "name", "value");
			ConvertParameters(entityManagerTab, "parameters/parameter", "argument");
			ConvertParameters(entityManagerTab, "parameters", "arguments");
			foreach (XmlNode arg in entityManagerTab.SelectNodes("arguments/argument"))
			{
				string arguName;
				arguName = arg.Attributes["value"].Value;
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, arguName) == null) continue;
				if (arguName.Contains("&")) continue;
				LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", arguName));
			}
			ConvertAttributesAndVariables(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns an empty list, so no object is reported as obsolete for any instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
