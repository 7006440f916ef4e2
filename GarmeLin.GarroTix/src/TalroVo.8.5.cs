/*
 * Rewrites a pattern instance held as an XmlDocument in place, through the helpers it inherits
 * from PatternImportHelper; nothing here loads or saves the document. ReplaceUDPCondition turns
 * condition attributes that hold a single udp call into explicit comparisons with K2BBoolean.True.
 * AddEntityManager adds a default entityManager element when none exists. ConverParameters runs
 * one inherited fix over three parameter paths. UpdateTransactionNodeProperties copies settings
 * from an instance node onto a transaction element, using AfterNavigationValue and
 * AppendAttributeWithValue, and reads the inherited fields mainTransactionInKBName and
 * mainTransactionName.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WWPContextParser;
using Artech.Packages.Patterns.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.UI.Framework.Services;

using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Cheetah.Core;
namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each condition is first passed through RemoveFirstAndLastUDPCondition and the result is
		/// tested against two patterns: a name followed by .udp(...), such as "Ctx.udp(PX)", or a
		/// bare udp(...) with optional trailing spaces. On a match the suffix is appended to the
		/// stored value, not to the passed form, so "udp(IsAdmin)" becomes "udp(IsAdmin) =
		/// K2BBoolean.True". Values that match neither pattern stay as they are.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string oldValue = "";
			// Nothing here catches a missing attribute, so every tab, action and actionInCombo
			// node must carry a condition attribute.
			foreach (XmlNode currentNode in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				oldValue = currentNode.Attributes["condition"].Value;
				oldValue = RemoveFirstAndLastUDPCondition(oldValue);
				if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (XmlNode currentNode in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				oldValue = currentNode.Attributes["condition"].Value;
				oldValue = RemoveFirstAndLastUDPCondition(oldValue);
				if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			oldValue = "";
			foreach (XmlNode currentNode in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				oldValue = currentNode.Attributes["condition"].Value;
				oldValue = RemoveFirstAndLastUDPCondition(oldValue);
				if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
				{
					currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			oldValue = "";
			// Each of the five mode conditions has its own try block. A missing attribute makes
			// the indexer return null, and reading its Value throws. The empty catch drops only
			// that attribute, and the remaining ones on the node are still processed.
			foreach (XmlNode currentNode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					oldValue = currentNode.Attributes["InsertCondition"].Value;
					oldValue = RemoveFirstAndLastUDPCondition(oldValue);
					if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
					{
						currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }
				try
				{

					oldValue = currentNode.Attributes["UpdateCondition"].Value;
					oldValue = RemoveFirstAndLastUDPCondition(oldValue);
					if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
					{
						currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}

				}
				catch (Exception e) { }
				try
				{

					oldValue = currentNode.Attributes["DeleteCondition"].Value;
					oldValue = RemoveFirstAndLastUDPCondition(oldValue);
					if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
					{
						currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }
				try
				{

					oldValue = currentNode.Attributes["DisplayCondition"].Value;
					oldValue = RemoveFirstAndLastUDPCondition(oldValue);
					if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
					else if(Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
					{
						currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }
				try
				{

					oldValue = currentNode.Attributes["ReportCondition"].Value;
					oldValue = RemoveFirstAndLastUDPCondition(oldValue);
					if (Regex.IsMatch(oldValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					else if(Regex.IsMatch(oldValue, "^udp\\(.*\\)\\s*$"))
					{
						currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					
				}
				catch (Exception e) { }
			}
		}
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// Runs only when no entityManager element exists anywhere in the document, so calling
			// it again adds nothing.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				string transactionName = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first colon and then drops the last character:
				// "x:Customer;" gives "Customer;" and then "Customer". With no colon, IndexOf
				// returns -1, so the whole value is kept before the last character is cut.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
				transactionName = transactionName.Substring(0, transactionName.Length - 1);

				// The result is instance/entityManager/components/general. It is appended to the
				// first instance element in document order, which may be the root itself.
				XmlNode m_1 = instanceFile.DocumentElement.SelectSingleNode("//instance");
				XmlNode m_2_general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute m_3_name = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				// Value takes the text literally, and the markup characters are escaped when the
				// document is written.
				m_3_name.Value = ("<default>");
				XmlAttribute m_4_code = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				m_4_code.Value = ("General");
				XmlAttribute m_5_description = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				m_5_description.Value = ("General");
				m_2_general.Attributes.Append(m_3_name);
				m_2_general.Attributes.Append(m_4_code);
				m_2_general.Attributes.Append(m_5_description);
				XmlNode m_6_entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode m_7_components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				m_7_components.AppendChild(m_2_general);
				m_6_entityManager.AppendChild(m_7_components);

				XmlAttribute m_8_name = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				m_8_name.Value = ("<default>");
				XmlAttribute m_9_backToWorkWith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				m_9_backToWorkWith.Value = ("True");
				XmlAttribute m_10_masterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				m_10_masterPage.Value = ("<default>");

				XmlAttribute m_11_caption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				// The trimmed transaction name is used as both the caption and the description of
				// the new entityManager.
				m_11_caption.Value = (transactionName);
				XmlAttribute m_12_description = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				m_12_description.Value = (transactionName);

				m_6_entityManager.Attributes.Append(m_8_name);
				m_6_entityManager.Attributes.Append(m_9_backToWorkWith);
				m_6_entityManager.Attributes.Append(m_10_masterPage);
				m_6_entityManager.Attributes.Append(m_11_caption);
				m_6_entityManager.Attributes.Append(m_12_description);
				m_1.AppendChild(m_6_entityManager);
			}

		}
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same attribute names, name and basedOn, are passed for the selection, tab and
			// view parameter lists.
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}
		/// <summary>
		/// The attribute is created from the node's own document so that it can be appended to that
		/// node. XmlAttributeCollection.Append replaces an existing attribute of the same name, so
		/// repeated calls leave one attribute with the last value.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attributeNode;
			attributeNode = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attributeNode.Value = (attributeValue);
			currentNode.Attributes.Append(attributeNode);
		}
		/// <summary>
		/// The match ignores case, so "Go To View" maps to "EntityManager" and "continue in
		/// transaction" maps to "Return to Caller". Any other value is returned unchanged with its
		/// original casing. The attribute must exist on the node.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These comparisons are case-sensitive. Both old values end as "Apply ES Style", but
			// only "Do not update" logs a warning. The first check runs first, and after it the
			// value can no longer match the second check.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				// The instance node is changed in place, and the new value is copied to the
				// transaction element further down.
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			SetAttr(transactionNode, "name", "transaction");
			// The transaction attribute is overwritten only when both inherited names hold the
			// same text, and it must already exist on transactionNode at this point.
			if (mainTransactionInKBName.Equals(mainTransactionName))
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			CreateInstance(transactionNode, "transaction", ObjClass.Transaction);
			// Because Append replaces same-named attributes, running this method again on the same
			// element updates these five attributes instead of duplicating them.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			CreateEmptyStructure(transactionNode, "parameters");
		}
	}
}
