/*
 * Rewrites a pattern instance XmlDocument in place, using helpers inherited from
 * PatternImportHelper. Each public method takes either the document or a node from it, and the
 * class keeps no state of its own, though UpdateTransactionNodeProperties reads two inherited
 * fields. ReplaceUDPCondition and AddEntityManager search the whole document with XPath.
 * UpdateTransactionNodeProperties copies normalized values from an instance node onto a
 * transaction element through AppendAttributeWithValue and AfterNavigationValue. Most lookups
 * index Attributes by name without a null check, so a missing attribute throws a
 * NullReferenceException; only the modes section of ReplaceUDPCondition guards and skips them.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Artech.Genexus.Common;
	using Artech.Packages.Patterns.Custom;

	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Appends " = K2BBoolean.True" to each condition that is only a udp call, either bare or
		/// qualified by a name starting with a letter. Matching uses the trimmed text, but the
		/// suffix is added to the stored value, so any surrounding spaces stay. For example
		/// "Customer.udp(&amp;Id)" becomes "Customer.udp(&amp;Id) = K2BBoolean.True", while "not
		/// udp(&amp;Id)" is left alone. Running it twice changes nothing more, because a converted
		/// value no longer ends with ")".
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string condition = "";
			// Every tab, action and actionInCombo element must carry a condition attribute;
			// without one, Attributes["condition"] is null and the method throws partway, leaving
			// nodes handled earlier already changed.
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				condition = item.Attributes["condition"].Value;
				condition = condition.Trim();

				// The first pattern needs a letter, then non-space characters, before ".udp(".
				// Both patterns need the text to end at the closing parenthesis, so a condition
				// with anything after the call does not match.
				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				condition = item.Attributes["condition"].Value;
				condition = condition.Trim();

				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			condition = "";

			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				condition = item.Attributes["condition"].Value;
				condition = condition.Trim();

				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			condition = "";

			// Each of the five mode conditions is tried on its own and any exception, such as a
			// missing attribute, is swallowed, so one absent condition does not stop the others on
			// the same modes element from being converted.
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					condition = item.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						item.Attributes["InsertCondition"].Value = item.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					condition = item.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						item.Attributes["UpdateCondition"].Value = item.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					condition = item.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						item.Attributes["DeleteCondition"].Value = item.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					condition = item.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						item.Attributes["DisplayCondition"].Value = item.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }

				try
				{
					condition = item.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						item.Attributes["ReportCondition"].Value = item.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) { }
			}
		}


		/// <summary>
		/// Adds a default entityManager under the first instance element, unless the document
		/// already has an entityManager anywhere, in which case it returns with no change. The
		/// document must contain a transaction element with a name attribute and an instance
		/// element, otherwise a null reference is thrown.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption = "";
			if (instanceFile.DocumentElement.SelectSingleNode("//entityManager") != null)
			{
				return;
			}
			caption = instanceFile.DocumentElement.SelectSingleNode("//transaction").Attributes["name"].Value;
			// Keeps the text after the first colon and then drops its last character, so
			// "a:Customer1" gives "Customer". With no colon, IndexOf returns -1, so the whole name
			// is kept before its last character is dropped. An empty name, or one ending in the
			// colon, makes the second Substring throw.
			caption = caption.Substring(caption.IndexOf(':') + 1);
			caption = caption.Substring(0, caption.Length - 1);

			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			XmlNode generalNode;

			// Builds entityManager > components > general, with the computed caption used as both
			// caption and description of entityManager; the tree is attached to the document only
			// as the last step.
			generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

			XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			nameAttribute.InnerText = "&lt;default&gt;";
			XmlAttribute codeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			codeAttribute.InnerText = "General";
			XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			descriptionAttribute.InnerText = "General";
			generalNode.Attributes.Append(nameAttribute);
			generalNode.Attributes.Append(codeAttribute);
			generalNode.Attributes.Append(descriptionAttribute);

			XmlNode entityManagerNode;
			entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

			componentNode.AppendChild(generalNode);
			entityManagerNode.AppendChild(componentNode);

			XmlAttribute entityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			entityManagerNameAttribute.InnerText = "&lt;default&gt;";
			XmlAttribute entityManagerBackToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			entityManagerBackToWorkWithAttribute.InnerText = "True";
			XmlAttribute entityManagerMasterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			entityManagerMasterPageAttribute.InnerText = "&lt;default&gt;";
			XmlAttribute entityManagerMasterCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			entityManagerMasterCaptionAttribute.InnerText = caption;
			XmlAttribute entityManagerDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			entityManagerDescriptionAttribute.InnerText = caption;

			entityManagerNode.Attributes.Append(entityManagerNameAttribute);
			entityManagerNode.Attributes.Append(entityManagerBackToWorkWithAttribute);
			entityManagerNode.Attributes.Append(entityManagerMasterPageAttribute);
			entityManagerNode.Attributes.Append(entityManagerMasterCaptionAttribute);
			entityManagerNode.Attributes.Append(entityManagerDescriptionAttribute);

			instanceNode.AppendChild(entityManagerNode);
		}

		/// <summary>
		/// Runs the inherited FixVariableBasedOnProperty over the parameter elements under
		/// selection, tab and view, passing the name and basedOn attribute names each time.
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// Creates the attribute from the node's owner document so it can be attached to that node;
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name rather
		/// than adding a duplicate.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute;
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		/// <summary>
		/// Compares in lower case, so "Go To View" maps to "EntityManager" and "Continue in
		/// transaction" maps to "Return to Caller"; any other value is returned exactly as stored,
		/// with its own case.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";

			}
			else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";

			}
			else
			{
				return instanceNode.Attributes[property].Value;
			}
		}

		/// <summary>
		/// Copies settings from the instance node onto the transaction element as new attributes,
		/// mapping the three after-navigation values through AfterNavigationValue, then calls the
		/// inherited AddParameter. The instance node must have updateTransaction,
		/// generateSlotsForFK, afterInsert, afterUpdate and afterDelete attributes.
		/// </summary>
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both "Apply K2BWW Style" and "Do not update" end up as "Apply ES Style", but only
			// the second is logged. The comparisons are exact and case-sensitive, and they change
			// the instance node itself, which the later copy of updateTransaction relies on.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			SetPattern(transactionNode, "name", "transaction");
			// Runs after SetPattern and needs transactionNode to have a transaction attribute by
			// this point, otherwise the assignment throws.
			if (mainTransactionInKBName == mainTransactionName)
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			SetTransactionToCheck(transactionNode, "transaction", ObjClass.Transaction);

			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);

			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);

			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));

			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			AddParameter(transactionNode, "parameters");
		}
	}
}
