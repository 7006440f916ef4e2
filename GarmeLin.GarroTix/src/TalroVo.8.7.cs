/*
 * Rewrites a pattern instance XML document in place during import. Each public method takes either
 * the whole document or one instance node and edits attributes or adds elements. Values read from
 * the instance node are normalized first and then copied onto the transaction element. Some steps
 * rely on helpers and on the fields mainTransactionInKBName and mainTransactionName from
 * PatternImportHelper, which this class reads but never sets.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.UIDesigners.PropertiesWindow;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.Common;
using GarmeLin.Common.IAL;
using LanviRa.Utils.UI;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Holds no fields of its own, so callers may run the methods in any order except where one
	/// method reads an attribute that another one writes.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{

		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string udpConditionReplaced;
			// Every action, actionInCombo and tab element must carry a condition attribute,
			// because these three loops have no try block and a missing attribute throws out of
			// the whole method.
			foreach (XmlNode action in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				udpConditionReplaced = action.Attributes["condition"].Value;
				udpConditionReplaced = udpConditionReplaced.Trim();
				// Both patterns test the trimmed text, but the suffix is appended to the untrimmed
				// value. For example, "Cust.udp(&Id)" becomes "Cust.udp(&Id) = K2BBoolean.True".
				// Running the method again leaves that value alone, since it no longer ends in ")"
				// and so neither pattern matches.
				if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
				{
					action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			udpConditionReplaced = "";
			foreach (XmlNode actionInCombo in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				udpConditionReplaced = actionInCombo.Attributes["condition"].Value;
				udpConditionReplaced = udpConditionReplaced.Trim();
				if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
				{
					actionInCombo.Attributes["condition"].Value = actionInCombo.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			udpConditionReplaced = "";
			foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				udpConditionReplaced = tab.Attributes["condition"].Value;
				udpConditionReplaced = udpConditionReplaced.Trim();
				if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
				{
					tab.Attributes["condition"].Value = tab.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			udpConditionReplaced = "";
			// Modes elements may lack any of the five condition attributes. Each attribute has its
			// own try block, so a missing one is skipped without stopping the others.
			foreach (XmlNode mode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					udpConditionReplaced = mode.Attributes["InsertCondition"].Value;
					udpConditionReplaced = udpConditionReplaced.Trim();
					if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
					{
						mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					udpConditionReplaced = mode.Attributes["UpdateCondition"].Value;
					udpConditionReplaced = udpConditionReplaced.Trim();
					if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
					{
						mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					udpConditionReplaced = mode.Attributes["DeleteCondition"].Value;
					udpConditionReplaced = udpConditionReplaced.Trim();
					if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
					{
						mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					udpConditionReplaced = mode.Attributes["DisplayCondition"].Value;
					udpConditionReplaced = udpConditionReplaced.Trim();
					if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
					{
						mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					udpConditionReplaced = mode.Attributes["ReportCondition"].Value;
					udpConditionReplaced = udpConditionReplaced.Trim();
					if ((Regex.IsMatch(udpConditionReplaced, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")) || Regex.IsMatch(udpConditionReplaced, @"^udp\(.*\)\s*$"))
					{
						mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void AddEntityManager(XmlDocument instanceFile)
		{
			// The method returns early if an entityManager element exists anywhere in the
			// document, so calling it more than once adds only one.
			if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			string captionDescription;
			// The document must contain a transaction element with a name attribute, or this line
			// throws.
			captionDescription = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
			if (captionDescription.Contains(":"))
			{
				// Keeps only the text after the first colon. For example, "Sales:Customer" becomes
				// "Customer", and "a:b:c" becomes "b:c".
				captionDescription = captionDescription.Substring(captionDescription.IndexOf(':') + 1);
			}
			// Cuts one character per pass until the text is at most 59 characters. A 75-character
			// name loses its last 16.
			while (captionDescription.Length > 60 - 1) //Remove a character because of the x_ added to descriptions in the next controls
			{
				captionDescription = captionDescription.Substring(0, captionDescription.Length - 1);
			}
			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			// The general component is built with fixed values and becomes the only child of the
			// components element.
			XmlNode general = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute generalName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			generalName.Value = "<default>";
			XmlAttribute generalCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			generalCode.Value = "General";
			XmlAttribute generalDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			generalDescription.Value = "General";
			general.Attributes.Append(generalName);
			general.Attributes.Append(generalCode);
			general.Attributes.Append(generalDescription);
			XmlNode entityManager = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode components = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			components.AppendChild(general);
			entityManager.AppendChild(components);
			// This attribute object is named "name" in the XML even though the variable is called
			// masterPageName.
			XmlAttribute masterPageName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			masterPageName.Value = "<default>";
			XmlAttribute backToWorkWith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			backToWorkWith.Value = "True";
			XmlAttribute masterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			masterPage.Value = "<default>";
			XmlAttribute caption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			caption.Value = captionDescription;
			XmlAttribute description = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			description.Value = captionDescription;
			entityManager.Attributes.Append(masterPageName);
			entityManager.Attributes.Append(backToWorkWith);
			entityManager.Attributes.Append(masterPage);
			entityManager.Attributes.Append(caption);
			entityManager.Attributes.Append(description);
			// The new element goes under the first instance element found. The document must
			// contain one, or this line throws.
			instanceNode.AppendChild(entityManager);
		}

		public void ConverParameters(XmlDocument instanceFile)
		{
			// All three calls pass the same attribute pair and differ only in the parent path of
			// the parameter elements.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
		}

		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlAttribute;
			// Overwrites an existing attribute instead of adding a duplicate. When the attribute
			// is absent, it is created with an empty namespace and set to the given value.
			xmlAttribute = (XmlAttribute)currentNode.Attributes[attributeName];
			if (xmlAttribute == null)
			{
				xmlAttribute = (XmlAttribute)currentNode.Attributes.Append((XmlAttribute)((XmlAttribute)currentNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, attributeName, "")));
			}
			xmlAttribute.Value = attributeValue;
		}

		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The match ignores case, so "Go To View" also maps to "EntityManager". Any other
			// value is returned unchanged, with its case kept. The attribute must exist, or this
			// line throws.
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These checks are case-sensitive, unlike AfterNavigationValue. Both old values become
			// "Apply ES Style", but only "Do not update" logs a warning.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			this.MoveVariableAttribute(transactionNode, "name", "transaction");
			if (mainTransactionInKBName != mainTransactionName)
			{
				// The transaction attribute must already exist on transactionNode here. Otherwise
				// the indexer returns null and the assignment throws.
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			// Runs after the name adjustment above, so it receives the transaction value already
			// replaced by mainTransactionInKBName.
			this.ImportTransactionNode(transactionNode, "transaction", ObjClass.Transaction);
			// Reads updateTransaction after the rewrites at the top of the method, so the
			// transaction element gets the normalized value. Moving this line earlier would copy
			// the old value.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// The three navigation attributes pass through AfterNavigationValue, so "continue in
			// transaction" is stored as "Return to Caller".
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			ImportIALCompositeNodesChildren(transactionNode, "parameters");
		}
	}
}
