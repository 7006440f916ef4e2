/*
 * Rewrites a pattern instance XML document in place into an entityManager and workWith layout. It
 * adds a default entityManager element when the document has none, rewrites the transaction
 * element's properties and the basedOn values of parameters, and turns each level's selection and
 * view into named nodes. The methods share state held by the class: currentModel to look up the
 * main Transaction, mainTransactionName to tell the main level from the others, oldSettingsFile to
 * build new object names, and obsoleteObjects to collect objects left behind. ConvertLevelNode
 * sets the node names before it hands each node to the selection or view converter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Expressions;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns.UI.Management;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using System.Runtime.CompilerServices;



namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Adds conversion steps on top of PatternImportHelper, whose helpers (RenameAttribute,
    /// RenameNode, LogInstanceWarning and others) do the low-level node edits.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Adds a default entityManager with one "General" component, captioned after the
        /// transaction, unless the document already has one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// Any entityManager anywhere in the document makes this a no-op, so calling the method
			// twice adds only one.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			// Takes the name of the first transaction element, which must exist and have a name
			// attribute or this line throws.
			string suggString = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			// Drops everything up to and including the first colon, so "x:Customer;" becomes
			// "Customer;"; with no colon IndexOf gives -1 and the whole string is kept.
			suggString = suggString.Substring(suggString.IndexOf(':') + 1);
			// Drops the last character ("Customer;" becomes "Customer"); an empty string here
			// would make Remove throw.
			suggString = suggString.Remove(suggString.Length - 1);
			// The new entityManager is appended to the first instance element found anywhere in
			// the document.
			XmlNode xmlNode = instanceFile.SelectSingleNode("//instance");
			XmlNode generalTabNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute nameAttrb = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// The raw marker is escaped by attribute serialization, so the saved form matches the
			// "<default>" used in ConvertLevelNode.
			nameAttrb.Value = "<default>";
			XmlAttribute codeAttrb = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			codeAttrb.Value = "General";
			XmlAttribute desAttrb = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			desAttrb.Value = "General";
			((XmlElement)generalTabNode).SetAttributeNode(nameAttrb);
			((XmlElement)generalTabNode).SetAttributeNode(codeAttrb);
			((XmlElement)generalTabNode).SetAttributeNode(desAttrb);
			XmlNode entityManagerNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentsNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			componentsNode.AppendChild(generalTabNode);
			entityManagerNode.AppendChild(componentsNode);
			XmlAttribute nameAttrb2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			nameAttrb2.Value = "<default>";
			XmlAttribute backTowWWAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			backTowWWAttr.Value = "True";
			XmlAttribute masterPageAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			masterPageAttr.Value = "<default>";
			XmlAttribute captionAtrb = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			captionAtrb.Value = suggString;
			XmlAttribute desAtrb = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			desAtrb.Value = suggString;
			((XmlElement)entityManagerNode).SetAttributeNode(nameAttrb2);
			((XmlElement)entityManagerNode).SetAttributeNode(backTowWWAttr);
			((XmlElement)entityManagerNode).SetAttributeNode(masterPageAttr);
			((XmlElement)entityManagerNode).SetAttributeNode(captionAtrb);
			((XmlElement)entityManagerNode).SetAttributeNode(desAtrb);
			// Appending happens only after every attribute and child is built, so the document
			// never holds a half-filled entityManager.
			xmlNode.AppendChild(entityManagerNode);
		}
        /// <summary>
        /// Applies the same basedOn fix, keyed by each parameter's name, to the parameters of
        /// selection, tab and view nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}
        /// <summary>
        /// XmlAttributeCollection.Append replaces an attribute of the same name, so this also
        /// overwrites an existing value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			currentNode.Attributes.Append(xmlAttribute);
        }
        /// <summary>
        /// Maps the old after-action wording to the new one, ignoring case; any other value passes
        /// through unchanged with its casing kept. The attribute must exist or the lookup throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}
        /// <summary>
        /// Rewrites the instance's updateTransaction first, so the value copied onto
        /// transactionNode below is already the converted one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// This comparison is case-sensitive: only the exact text "Apply K2BWW Style" is
			// switched, and it is switched without a warning.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			// Unlike the case above, moving from "Do not update" changes behaviour, so a warning
			// is logged on the transaction node.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The level name moves into a "transaction" attribute before AppendPropInAttribute and
			// the copied settings act on that attribute.
			RenameAttribute(transactionNode, "name", "transaction");
			AppendPropInAttribute(transactionNode, "transaction", ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// Each after-action value goes through AfterNavigationValue, so "Go To View" is stored
			// as "EntityManager".
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			AppendAttribute(transactionNode, "parameters");
		}
        /// <summary>
        /// True when a direct child level of the main transaction has a "Level" attribute whose
        /// text equals levelName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			// Looks up the plain name first and then retries with a "T" prefix; if neither
			// resolves, transactionTable stays null and reading Structure below throws.
			Transaction transactionTable = (Transaction)currentModel.GetObjectFromName(new QualifiedName(mainTransactionName));
			if (transactionTable == null)
			{
				transactionTable = (Transaction)currentModel.GetObjectFromName(new QualifiedName("T" + mainTransactionName));
			}
			foreach (TransactionLevel level in transactionTable.Structure.Root.Levels)
			{
				if (mainTransactionName.Equals(level.Root.Name) && level.Attributes.Get("Level").ToString().Equals(levelName))
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// The parameter hides the field of the same name; the result is null when neither the
        /// plain name nor the "T"-prefixed name resolves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction transaction = (Transaction)currentModel.GetObjectFromName(new QualifiedName(mainTransactionName));
			if (transaction == null)
			{
				transaction = (Transaction)currentModel.GetObjectFromName(new QualifiedName("T" + mainTransactionName));
			}
			return transaction;
		}
        /// <summary>
        /// Names and converts the selection and view children of one level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionElement = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string transactionLevel = levelNode.Attributes["name"].Value;
			bool isSubordinated = false;
			// A subordinated level gets a warning on each of its selection and view nodes, and the
			// flag is passed on to the view conversion.
			if (LevelNodeIsSuborLevel(transactionLevel))
			{
				isSubordinated = true;
				string warning = "Subordinated level found:" + transactionLevel + ". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if (selectionElement != null)
				{
					LogInstanceWarning(selectionElement, warning);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warning);
				}
			}
			if (viewNode != null)
			{
				// A fresh, empty name attribute replaces any existing one, so the value set below
				// starts from a blank attribute.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionElement != null)
			{
				selectionElement.Attributes.Append(selectionElement.OwnerDocument.CreateAttribute("name"));
			}
			// The main level gets "<default>" names, and the web panel its old view used is
			// recorded as obsolete.
			if (mainTransactionName == transactionLevel)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.UpdateObjectName(transactionLevel))));
				}
				if (selectionElement != null)
				{
					selectionElement.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewNode != null)
				{
					// Other levels get names with an "H" prefix: the view name comes from
					// UpdateObjectName and the selection name from UpdateSelectionObjectName.
					viewNode.Attributes["name"].Value = "H" + oldSettingsFile.UpdateObjectName(transactionLevel);
				}
				if (selectionElement != null)
				{
					selectionElement.Attributes["name"].Value = "H" + oldSettingsFile.UpdateSelectionObjectName(transactionLevel);
				}
			}
			// Conversion runs after naming, and the selection is handled before the view.
			if (selectionElement != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionElement, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubordinated, instanceName);
			}
		}
        /// <summary>
        /// Fills in the selection's defaults, tags it with the instance it came from, and renames
        /// the element to workWith last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute attribute = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attribute.Value = instanceName;
			selectionNode.Attributes.Append(attribute);
			// Any casing of "false" becomes "<default>"; other values are left as they are.
			if (selectionNode.Attributes["isMain"].Value.ToLower().Equals("false"))
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			// The description must be settled here, because an empty caption below copies it.
			if (selectionNode.Attributes["description"].Value.Equals("<default>"))
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A caption that starts with a quote loses every single and double quote anywhere in
			// it, so "'Customers'" becomes "Customers".
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value.Equals(string.Empty))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			RenameNode(selectionNode, "workWith");
		}
	}
}
