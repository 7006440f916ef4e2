/*
 * Rewrites a pattern instance XML document in place through independent public steps: it adds an
 * explicit comparison to udp-call conditions, adds a default entityManager element when there is
 * none, runs an inherited parameter fix over three parameter lists, and copies transaction
 * settings from an instance node onto a transaction element. The class keeps no fields, so nothing
 * is shared between calls. UpdateTransactionNodeProperties builds on AppendAttributeWithValue and
 * AfterNavigationValue. The caller chooses the order of the steps.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Artech.Packages.K2B.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Has no state of its own and relies on the base class for FixVariableBasedOnProperty,
	/// LogInstanceWarning and CreateParametersElement.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Any condition that is only a udp call, either bare or as a member, becomes a comparison.
		/// For example, "Obj.udp(&amp;Id)" becomes "Obj.udp(&amp;Id) = K2BBoolean.True". A second
		/// run leaves it alone, because the result no longer ends in ")" and fails both patterns.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string condition = "";

			// Every action, tab and actionInCombo element must carry a condition attribute; a
			// missing one throws a NullReferenceException here and stops the whole method.
			foreach (XmlNode action in instanceFile.SelectNodes("//action"))
			{
				condition = action.Attributes["condition"].Value;
				condition = condition.Trim();
				// The test runs on the trimmed text, but the suffix is added to the untrimmed
				// attribute, so surrounding spaces are kept; " udp(x) " becomes " udp(x)  =
				// K2BBoolean.True".
				if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					action.Attributes["condition"].Value = action.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			foreach (XmlNode tabControl in instanceFile.SelectNodes("//tab"))
			{
				condition = tabControl.Attributes["condition"].Value;
				condition = condition.Trim();
				if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					tabControl.Attributes["condition"].Value = tabControl.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			foreach (XmlNode actionInComboNode in instanceFile.SelectNodes("//actionInCombo"))
			{
				condition = actionInComboNode.Attributes["condition"].Value;
				condition = condition.Trim();
				if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					actionInComboNode.Attributes["condition"].Value = actionInComboNode.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			// On modes elements each of the five condition attributes is optional: every attribute
			// gets its own try, so a missing one is skipped without affecting the others.
			foreach (XmlNode modesNode in instanceFile.SelectNodes("//modes"))
			{
				try
				{
					condition = modesNode.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["InsertCondition"].Value = modesNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					condition = modesNode.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["UpdateCondition"].Value = modesNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					condition = modesNode.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["DeleteCondition"].Value = modesNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					condition = modesNode.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["DisplayCondition"].Value = modesNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }

				try
				{
					condition = modesNode.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["ReportCondition"].Value = modesNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Does nothing if an entityManager element already exists anywhere in the document.
		/// Otherwise it builds entityManager &gt; components &gt; general and appends it to the
		/// first instance element.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
			{
				// Needs a transaction element with a name attribute, or this line throws.
				string transactionName = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first ':'. With no ':' the index is -1, so the whole
				// string is kept.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
				// Drops the last character; for "ab:Cust1" the caption becomes "Cust". An empty
				// remainder makes Remove(-1) throw ArgumentOutOfRangeException.
				transactionName = transactionName.Remove(transactionName.Length - 1);

				XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
				XmlNode generalInstanceNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

				XmlAttribute symbolicNameAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				// XmlAttribute.Value escapes text when it is saved, so this literal is given
				// unescaped and read back as "<default>".
				symbolicNameAttribute.Value = "<default>";
				XmlAttribute generalCodeAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
				generalCodeAttribute.Value = "General";
				XmlAttribute generalDescAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				generalDescAttribute.Value = "General";

				generalInstanceNode.Attributes.Append(symbolicNameAttribute);
				generalInstanceNode.Attributes.Append(generalCodeAttribute);
				generalInstanceNode.Attributes.Append(generalDescAttribute);

				// The transaction name found above becomes both the caption and the description of
				// this element.
				XmlNode entityInstanceNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

				componentsNode.AppendChild(generalInstanceNode);
				entityInstanceNode.AppendChild(componentsNode);

				XmlAttribute nameAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				nameAttribute.Value = "<default>";
				XmlAttribute backToWorkWith = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
				backToWorkWith.Value = "True";
				XmlAttribute masterPage = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
				masterPage.Value = "<default>";
				XmlAttribute caption = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
				caption.Value = transactionName;
				XmlAttribute topLevelDesc = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				topLevelDesc.Value = transactionName;

				entityInstanceNode.Attributes.Append(nameAttribute);
				entityInstanceNode.Attributes.Append(backToWorkWith);
				entityInstanceNode.Attributes.Append(masterPage);
				entityInstanceNode.Attributes.Append(caption);
				entityInstanceNode.Attributes.Append(topLevelDesc);

				// The new element goes last among the instance element's children.
				instanceNode.AppendChild(entityInstanceNode);
			}
		}

		/// <summary>
		/// Applies the inherited fix with the same "name" and "basedOn" attribute names to the
		/// parameters under selection, view and tab elements.
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
		/// calling this again overwrites the value instead of duplicating it.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute newAttributeNode = currentNode.OwnerDocument.CreateAttribute(attributeName);
			newAttributeNode.Value = attributeValue;
			currentNode.Attributes.Append(newAttributeNode);
		}

		/// <summary>
		/// Maps two navigation values case-insensitively: "Go To View" gives "EntityManager" and
		/// "continue in transaction" gives "Return to Caller". Any other value comes back
		/// unchanged, in its original casing. The attribute must exist.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (((string)instanceNode.Attributes[property].Value).ToLower() == "go to view")
				return "EntityManager";
			else if (((string)instanceNode.Attributes[property].Value).ToLower() == "continue in transaction")
				return "Return to Caller";
			else
				return (string)instanceNode.Attributes[property].Value;

		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{

			if (((string)instanceNode.Attributes["updateTransaction"].Value).Contains("Apply K2BWW Style"))
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			else if (((string)instanceNode.Attributes["updateTransaction"].Value).Contains("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The instance node must have transaction, updateTransaction and generateSlotsForFK
			// attributes, as well as afterInsert, afterUpdate and afterDelete; any missing one
			// throws.
			AppendAttributeWithValue(transactionNode, "transaction", (string)instanceNode.Attributes["transaction"].Value);
			AppendAttributeWithValue(transactionNode, "name", "transaction");
			CreateParametersElement(transactionNode, "parameters");

			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			// The three after-action values go through AfterNavigationValue, so the old navigation
			// names are converted as they are copied.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
		}
	}
}
