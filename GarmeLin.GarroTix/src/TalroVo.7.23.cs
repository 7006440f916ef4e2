/*
 * Rewrites a pattern instance XML document in place as a PatternImportHelper subclass.
 * ReplaceUDPCondition appends " = K2BBoolean.True" to condition attributes on tab, action,
 * actionInCombo and modes elements when the condition is a bare udp(...) call. AddEntityManager
 * inserts an entityManager element with a default general component, captioned from the
 * transaction name, unless one already exists. ConverParameters and
 * UpdateTransactionNodeProperties pass parameter and transaction settings to inherited helpers and
 * copy normalized values onto a transaction element. The class has no fields, so each method works
 * only on the nodes it is given.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Matching runs on the trimmed text, but the suffix is appended to the untrimmed
		/// attribute. For example, "Trn.udp(&amp;Mode)" becomes "Trn.udp(&amp;Mode) =
		/// K2BBoolean.True". Running this again leaves that value unchanged, because it no longer
		/// ends in ")".
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{				
			string value;
			var instances = instanceFile.SelectNodes("//tab");
			foreach (XmlNode instance in instances)
			{
				// Every tab, action and actionInCombo element must carry a condition attribute,
				// since only the modes loop catches a missing one.
				value = (string)instance.Attributes["condition"].Value;
				value = value.Trim();
				// The first pattern needs a leading letter, then non-space characters, then
				// ".udp(" and a closing ")" at the end, as in "Trn.udp(x)". The second pattern
				// matches a bare "udp(...)".
				if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
				else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			instances = instanceFile.SelectNodes("//action");
			foreach (XmlNode instance in instances)
			{
				value = (string)instance.Attributes["condition"].Value;
				value = value.Trim();
				if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
				else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			value = "";
			instances = instanceFile.SelectNodes("//actionInCombo");
			foreach (XmlNode instance in instances)
			{
				value = (string)instance.Attributes["condition"].Value;
				value = value.Trim();
				if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
				else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
					instance.Attributes["condition"].Value = instance.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			value = "";
			instances = instanceFile.SelectNodes("//modes");
			foreach (XmlNode instance in instances)
			{
				// Each mode condition has its own try block. A missing attribute makes the indexer
				// yield null, and the exception skips only that condition, so the other conditions
				// and later modes elements are still processed.
				try
				{
					value = (string)instance.Attributes["InsertCondition"].Value;
					value = value.Trim();
					if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
						instance.Attributes["InsertCondition"].Value = instance.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
						instance.Attributes["InsertCondition"].Value = instance.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					value = (string)instance.Attributes["UpdateCondition"].Value;
					value = value.Trim();
					if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
						instance.Attributes["UpdateCondition"].Value = instance.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
						instance.Attributes["UpdateCondition"].Value = instance.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					value = (string)instance.Attributes["DeleteCondition"].Value;
					value = value.Trim();
					if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
						instance.Attributes["DeleteCondition"].Value = instance.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
						instance.Attributes["DeleteCondition"].Value = instance.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					value = (string)instance.Attributes["DisplayCondition"].Value;
					value = value.Trim();
					if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
						instance.Attributes["DisplayCondition"].Value = instance.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
						instance.Attributes["DisplayCondition"].Value = instance.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
				try
				{
					value = (string)instance.Attributes["ReportCondition"].Value;
					value = value.Trim();
					if (Regex.IsMatch(value, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
						instance.Attributes["ReportCondition"].Value = instance.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					else if (Regex.IsMatch(value, "^udp\\(.*\\)\\s*$"))
						instance.Attributes["ReportCondition"].Value = instance.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
				}
				catch (Exception) { }
			}
		}

		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption = "";
			// Returning early when any entityManager exists anywhere in the document makes
			// repeated calls add nothing.
			bool entityManagerExists = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null;
			if (entityManagerExists)
				return;

			// A transaction element with a name attribute is required here.
			caption = (string)instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			// Keeps the text after the last colon. For "Transaction:Customer" the colon is at
			// index 11, so Substring(12, 20 - 11 - 1) gives "Customer". With no colon, LastIndexOf
			// returns -1 and the whole name is kept.
			caption = caption.Substring(caption.LastIndexOf(':') +1, caption.Length - caption.LastIndexOf(':') - 1);

			// The new element goes under the first instance element in document order.
			var entityManagersNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

			// The component is named "<default>", with both code and description set to "General".
			XmlNode instanceNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute nameAttribute = instanceFile.CreateAttribute("name", "");
			nameAttribute.Value = "<default>";

			XmlAttribute codeAttribute = instanceFile.CreateAttribute("code", "");
			codeAttribute.Value = "General";


			XmlAttribute descriptionAttribute = instanceFile.CreateAttribute("description", "");
			descriptionAttribute.Value = "General";

			instanceNode.Attributes.Append(nameAttribute);
			instanceNode.Attributes.Append(codeAttribute);
			instanceNode.Attributes.Append(descriptionAttribute);

			XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

			// Builds the nesting entityManager > components > general before the entityManager
			// gets its own attributes.
			componentsNode.AppendChild(instanceNode);
			entityManagerNode.AppendChild(componentsNode);

			XmlAttribute nameAttribute2 = instanceFile.CreateAttribute("name", "");
			nameAttribute2.Value = "<default>";
			XmlAttribute backToWorkWithAttribute = instanceFile.CreateAttribute("backToWorkWith", "");
			backToWorkWithAttribute.Value = "True";
			XmlAttribute masterPageAttribute = instanceFile.CreateAttribute("masterPage", "");
			masterPageAttribute.Value = "<default>";
			XmlAttribute captionAttribute = instanceFile.CreateAttribute("caption", "");
			// The caption and the description both use the stripped transaction name.
			captionAttribute.Value = caption;
			XmlAttribute descriptionAttribute2 = instanceFile.CreateAttribute("description", "");
			descriptionAttribute2.Value = caption;

			entityManagerNode.Attributes.Append(nameAttribute2);
			entityManagerNode.Attributes.Append(backToWorkWithAttribute);
			entityManagerNode.Attributes.Append(masterPageAttribute);
			entityManagerNode.Attributes.Append(captionAttribute);
			entityManagerNode.Attributes.Append(descriptionAttribute2);

			entityManagersNode.AppendChild(entityManagerNode);
		}

		public void ConverParameters(XmlDocument instanceFile)
		{
			// Applies the same name/basedOn conversion to parameters under selection, tab and view
			// elements, in that order.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//view/parameters/parameter", "name", "basedOn");
		}

		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// The attribute is created with no namespace on the node's own document, so it can be
			// appended to that node directly.
			XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// Comparison ignores case, so "Go To View" maps to "EntityManager" and "continue in
			// transaction" maps to "Return to Caller". Any other value is returned as is, with its
			// original casing. The named attribute must exist.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
				return "EntityManager";
			else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
				return "Return to Caller";
			else
				return (string)instanceNode.Attributes[property].Value;
		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// "Apply K2BWW Style" is rewritten first, so the "Do not update" check that follows
			// does not fire for it. Only the "Do not update" case logs a warning.
			if ((string)instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if ((string)instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";

				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The name attribute is set to "transaction" before TransferPropertyBasedOnChildNode
			// runs on the same node.
			AppendAttributeWithValue(transactionNode, "name", "transaction");
			TransferPropertyBasedOnChildNode(transactionNode, "transaction", ObjClass.Transaction);
			// This copies the value after normalization, so the transaction node never receives
			// either of the two replaced values.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			// The parameters attribute is removed only after all the other attributes have been
			// transferred.
			RemoveAttribute(transactionNode, "parameters");
		}
	}
}
