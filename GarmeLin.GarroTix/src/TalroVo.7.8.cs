/*
 * Rewrites a pattern instance held as an XmlDocument, changing it in place. ReplaceUDPCondition
 * turns bare udp(...) condition attributes into explicit comparisons. AddEntityManager inserts a
 * default entityManager element under the instance element when none exists. ConverParameters
 * passes three parameter paths to an inherited fix-up. UpdateTransactionNodeProperties normalizes
 * the instance's updateTransaction value, then copies it and related navigation settings onto the
 * transaction element through AppendAttributeWithValue and AfterNavigationValue, reading the
 * inherited pair mainTransactionInKBName and mainTransactionName.
 */
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		/// <summary>
		/// Appends " = K2BBoolean.True" to any condition that is nothing but a udp call, either
		/// "udp(...)" or "Name.udp(...)" starting with a letter, so the result becomes a
		/// comparison. Matching uses the trimmed text, but the suffix is added to the untrimmed
		/// stored value: " udp(&amp;Id) " becomes " udp(&amp;Id)  = K2BBoolean.True". A condition
		/// with anything after the closing parenthesis, such as "udp(&amp;Id) = 1", does not match
		/// and is left alone.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(System.Xml.XmlDocument instanceFile)
		{
			string expression = "";
			// Every tab, action and actionInCombo element must carry a condition attribute:
			// without one the indexer yields null and reading Value throws out of the method,
			// unlike in the modes loop below.
			foreach (System.Xml.XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				expression = xmlNode.Attributes["condition"].Value;
				expression = expression.Trim();
				if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
				{
					xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (System.Xml.XmlNode xmlNode2 in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				expression = xmlNode2.Attributes["condition"].Value;
				expression = expression.Trim();
				if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
				{
					xmlNode2.Attributes["condition"].Value = xmlNode2.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			expression = "";
			foreach (System.Xml.XmlNode xmlNode3 in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				expression = xmlNode3.Attributes["condition"].Value;
				expression = expression.Trim();
				if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
				{
					xmlNode3.Attributes["condition"].Value = xmlNode3.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			expression = "";
			// Each of the five mode conditions is tried on its own, so a modes element lacking one
			// attribute still has the others checked; the empty catch swallows the exception from
			// the null attribute.
			foreach (System.Xml.XmlNode xmlNode4 in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					expression = xmlNode4.Attributes["InsertCondition"].Value;
					expression = expression.Trim();
					if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
					{
						xmlNode4.Attributes["InsertCondition"].Value = xmlNode4.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					expression = xmlNode4.Attributes["UpdateCondition"].Value;
					expression = expression.Trim();
					if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
					{
						xmlNode4.Attributes["UpdateCondition"].Value = xmlNode4.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					expression = xmlNode4.Attributes["DeleteCondition"].Value;
					expression = expression.Trim();
					if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
					{
						xmlNode4.Attributes["DeleteCondition"].Value = xmlNode4.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					expression = xmlNode4.Attributes["DisplayCondition"].Value;
					expression = expression.Trim();
					if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
					{
						xmlNode4.Attributes["DisplayCondition"].Value = xmlNode4.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					expression = xmlNode4.Attributes["ReportCondition"].Value;
					expression = expression.Trim();
					if (Regex.IsMatch(expression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(expression, "^udp\\(.*\\)\\s*$"))
					{
						xmlNode4.Attributes["ReportCondition"].Value = xmlNode4.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Does nothing if an entityManager element already exists anywhere in the document, so
		/// repeated calls never add a second one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddEntityManager(System.Xml.XmlDocument instanceFile)
		{
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			// Requires a transaction element with a name attribute. The text after the first colon
			// is kept and its last character is dropped: "x:Customer;" gives "Customer;" and then
			// "Customer". With no colon, IndexOf returns -1 and the whole name is kept; if nothing
			// follows the colon, Remove(-1) throws.
			string propertyValueStr = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			propertyValueStr = propertyValueStr.Substring(propertyValueStr.IndexOf(':') + 1);
			propertyValueStr = propertyValueStr.Remove(propertyValueStr.Length - 1);
			// Only the first instance element receives the new node; if there is none, the cast
			// gives null and the final AppendChild throws.
			object propertyValueNode2 = instanceFile.DocumentElement.SelectSingleNode("//instance");
			XmlNode node = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute xmlAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// The value is plain text; when saved it is escaped once and is written
			// as "&lt;default&gt;".
			xmlAttribute.Value = "<default>";
			XmlAttribute xmlAttribute9 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			xmlAttribute9.Value = "General";
			XmlAttribute xmlAttribute10 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute10.Value = "General";
			node.Attributes.Append(xmlAttribute);
			node.Attributes.Append(xmlAttribute9);
			node.Attributes.Append(xmlAttribute10);
			// Builds entityManager > components > general, with the derived transaction name used
			// as both caption and description.
			XmlNode node3 = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode xmlNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			xmlNode.AppendChild(node);
			node3.AppendChild(xmlNode);
			XmlAttribute xmlAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			xmlAttribute2.Value = "<default>";
			XmlAttribute xmlAttribute11 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			xmlAttribute11.Value = "True";
			XmlAttribute xmlAttribute12 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			xmlAttribute12.Value = "<default>";
			XmlAttribute xmlAttribute13 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			xmlAttribute13.Value = propertyValueStr;
			XmlAttribute xmlAttribute14 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute14.Value = propertyValueStr;
			node3.Attributes.Append(xmlAttribute2);
			node3.Attributes.Append(xmlAttribute11);
			node3.Attributes.Append(xmlAttribute12);
			node3.Attributes.Append(xmlAttribute13);
			node3.Attributes.Append(xmlAttribute14);
			(propertyValueNode2 as XmlNode).AppendChild(node3);
		}

		/// <summary>
		/// The same call, with the same name and basedOn attribute names, is repeated for
		/// parameters under selection, tab and view elements.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConverParameters(System.Xml.XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// Creating the attribute from the node's own document lets it be appended there, since a
		/// node from another document would be rejected. If the element already has an attribute of
		/// that name, Append replaces it rather than adding a duplicate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(System.Xml.XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			currentNode.Attributes.Append(xmlAttribute);
		}

		/// <summary>
		/// Maps two navigation choices, compared without regard to case, to new names: "Go To View"
		/// gives "EntityManager" and "continue in transaction" gives "Return to Caller". Any other
		/// value is returned exactly as stored. The attribute must exist, or reading Value throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(System.Xml.XmlNode instanceNode, string property)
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
		/// Changes instanceNode as well as transactionNode: both "Apply K2BWW Style" and "Do not
		/// update" become "Apply ES Style" by exact string comparison, with a warning logged only
		/// for the second.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(System.Xml.XmlNode instanceNode, XmlElement transactionNode)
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
			// The rename must come before the override below, which indexes the attribute by its
			// new name "transaction".
			RenameAttribute(transactionNode, "name", "transaction");
			if (mainTransactionInKBName != mainTransactionName)
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			FixObjectReference(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			// Reads updateTransaction after the normalization above, so the copied value is
			// already the converted one. The instance node must also carry generateSlotsForFK and
			// the three after- attributes, or reading Value throws.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			FixParameters(transactionNode, "parameters");
		}
	}
}
