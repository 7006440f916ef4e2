/*
 * Rewrites a pattern instance XML document in place, as a set of independent steps that share no
 * fields. Conditions that are only a udp(...) call get " = K2BBoolean.True" appended. An
 * entityManager element is added when the document has none. Parameter nodes are passed to an
 * inherited fixer, and transaction settings are copied from an instance node onto a transaction
 * element, with some values renamed on the way. Each public method reads and writes only the nodes
 * it is handed, so callers pick which steps to run and in what order.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Extensions;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.XmlTransform;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Properties;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Builds on PatternImportHelper, whose inherited helpers (FixVariableBasedOnProperty,
	/// LogInstanceWarning, SetAttributeReferenceValue, CreateAndAddDummyNode) are called below.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Two patterns count as a bare udp call: a qualified form that starts with a letter, has
		/// no whitespace before ".udp(" and ends in ")", and an unqualified form "udp(...)" that
		/// may end in whitespace. Only conditions of exactly these shapes are changed, so a
		/// condition that already ends in "= K2BBoolean.True" no longer ends in ")" and is left
		/// alone on a second run.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string propertyValue = default(string);
			propertyValue = "";
			// There is no try/catch here, unlike the modes loop. A tab, action or actionInCombo
			// node without a condition attribute makes the indexer return null, and the method
			// stops with an exception before later node kinds are processed.
			foreach (XmlNode currentObj in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				// The pattern test uses the text with tags removed, but the suffix is appended to
				// the raw attribute value, so any tags in the stored value are kept.
				propertyValue = currentObj.Attributes["condition"].Value;
				propertyValue = propertyValue.RemoveTag();
				if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					// For example, "Trn.udp(&Id)" becomes "Trn.udp(&Id) = K2BBoolean.True".
					currentObj.Attributes["condition"].Value = currentObj.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
				{
					// Trailing whitespace allowed by this pattern stays in the value, before the
					// appended text.
					currentObj.Attributes["condition"].Value = currentObj.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (XmlNode currentObj2 in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				propertyValue = currentObj2.Attributes["condition"].Value;
				propertyValue = propertyValue.RemoveTag();
				if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					currentObj2.Attributes["condition"].Value = currentObj2.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
				{
					currentObj2.Attributes["condition"].Value = currentObj2.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			propertyValue = "";
			foreach (XmlNode currentObj3 in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				propertyValue = currentObj3.Attributes["condition"].Value;
				propertyValue = propertyValue.RemoveTag();
				if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					currentObj3.Attributes["condition"].Value = currentObj3.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
				{
					currentObj3.Attributes["condition"].Value = currentObj3.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			propertyValue = "";
			// Each of the five mode conditions is read in its own try block, so a missing or
			// failing attribute skips only that one condition and the others on the same node are
			// still converted.
			foreach (XmlNode currentObj4 in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					propertyValue = currentObj4.Attributes["InsertCondition"].Value;
					propertyValue = propertyValue.RemoveTag();
					if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentObj4.Attributes["InsertCondition"].Value = currentObj4.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
					{
						currentObj4.Attributes["InsertCondition"].Value = currentObj4.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					propertyValue = currentObj4.Attributes["UpdateCondition"].Value;
					propertyValue = propertyValue.RemoveTag();
					if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentObj4.Attributes["UpdateCondition"].Value = currentObj4.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
					{
						currentObj4.Attributes["UpdateCondition"].Value = currentObj4.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					propertyValue = currentObj4.Attributes["DeleteCondition"].Value;
					propertyValue = propertyValue.RemoveTag();
					if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentObj4.Attributes["DeleteCondition"].Value = currentObj4.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
					{
						currentObj4.Attributes["DeleteCondition"].Value = currentObj4.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					propertyValue = currentObj4.Attributes["DisplayCondition"].Value;
					propertyValue = propertyValue.RemoveTag();
					if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentObj4.Attributes["DisplayCondition"].Value = currentObj4.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
					{
						currentObj4.Attributes["DisplayCondition"].Value = currentObj4.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					propertyValue = currentObj4.Attributes["ReportCondition"].Value;
					propertyValue = propertyValue.RemoveTag();
					if (Regex.IsMatch(propertyValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						currentObj4.Attributes["ReportCondition"].Value = currentObj4.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(propertyValue, "^udp\\(.*\\)\\s*$"))
					{
						currentObj4.Attributes["ReportCondition"].Value = currentObj4.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Does nothing if any entityManager element exists anywhere in the document, so repeat
		/// calls add only one.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption = default(string);
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			// Needs a transaction element with a name attribute; otherwise this line throws.
			caption = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			if (caption.Contains(':'))
			{
				// Drops everything up to and including the first colon, and the next line drops
				// the last character. For example, "Prefix:Customers" gives "Customers" and then
				// "Customer". A name that is empty after the colon makes Substring throw.
				caption = caption.Substring(caption.IndexOf(':') + 1);
			}
			caption = caption.Substring(0, caption.Length - 1);
			// The new element is appended under the first instance element found.
			XmlNode xmlNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			// Builds entityManager > components > general. The general component is named
			// "<default>", with code and description "General".
			XmlNode newChild = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute xmlAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			xmlAttribute.Value = "<default>";
			XmlAttribute xmlAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			xmlAttribute2.Value = "General";
			XmlAttribute xmlAttribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute3.Value = "General";
			newChild.Attributes.Append(xmlAttribute);
			newChild.Attributes.Append(xmlAttribute2);
			newChild.Attributes.Append(xmlAttribute3);
			XmlNode xmlNode2 = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode newChild2 = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			newChild2.AppendChild(newChild);
			xmlNode2.AppendChild(newChild2);
			XmlAttribute xmlAttribute4 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			xmlAttribute4.Value = "<default>";
			XmlAttribute xmlAttribute5 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			xmlAttribute5.Value = "True";
			XmlAttribute xmlAttribute6 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			xmlAttribute6.Value = "<default>";
			XmlAttribute xmlAttribute7 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			// The derived caption is used for both caption and description.
			xmlAttribute7.Value = caption;
			XmlAttribute xmlAttribute8 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute8.Value = caption;
			xmlNode2.Attributes.Append(xmlAttribute4);
			xmlNode2.Attributes.Append(xmlAttribute5);
			xmlNode2.Attributes.Append(xmlAttribute6);
			xmlNode2.Attributes.Append(xmlAttribute7);
			xmlNode2.Attributes.Append(xmlAttribute8);
			xmlNode.AppendChild(xmlNode2);
		}

		/// <summary>
		/// Sends the parameter nodes under selection, tab and view to the inherited fixer, naming
		/// "name" and "basedOn" as the attributes it works with.
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlAttribute = default(XmlAttribute);
			// The attribute is created by the node's owner document. Appending it to the
			// collection replaces any existing attribute of the same name, so calling this twice
			// leaves one attribute holding the last value.
			xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			currentNode.Attributes.Append(xmlAttribute);
		}

		/// <summary>
		/// Matching ignores case by lower-casing, so "Go To View" also gives "EntityManager". Any
		/// other value is returned unchanged with its original casing. A missing attribute throws.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}

		/// <summary>
		/// Changes the instance node itself before copying from it. Both "Apply K2BWW Style" and
		/// "Do not update" become "Apply ES Style", and only the second logs a warning against the
		/// transaction node. These comparisons are case-sensitive, unlike AfterNavigationValue.
		/// </summary>
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			SetAttributeReferenceValue(transactionNode, "name", "transaction");
			SetAttributeReferenceValue(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			// Reads the updateTransaction value after the remapping above, so the transaction node
			// gets "Apply ES Style" rather than the old value.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// Each of the three after-action values goes through the same mapping, so "continue in
			// transaction" is written as "Return to Caller".
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			// Runs after all attributes are appended, with "parameters" as the name passed to the
			// inherited helper.
			CreateAndAddDummyNode(transactionNode, "parameters");
		}
	}
}
