/*
 * Rewrites a pattern instance XML document in place. UDP conditions on tabs, actions, combo
 * actions and modes get " = K2BBoolean.True" appended. A default entityManager element is added
 * when the document has none, and the instance's transaction settings are copied onto the
 * transaction element with some values translated. The methods keep no shared state: each works on
 * the document or nodes passed in, and UpdateTransactionNodeProperties builds on
 * AppendAttributeWithValue and AfterNavigationValue.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Every method here changes the XmlDocument or nodes it is given rather than returning new
	/// ones.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region K2BESMethods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string strValue;

			// A tab, action or actionInCombo node without a condition attribute throws a
			// NullReferenceException here, ending the method with earlier nodes already changed.
			foreach (XmlNode n in instanceFile.SelectNodes("//tab"))
			{
				strValue = n.Attributes.GetNamedItem("condition").InnerText.Trim();
				// The first pattern needs a leading letter, non-space text, ".udp(" and a closing
				// ")" at the end, so "Ctx.udp(&Id)" matches. The second takes a bare "udp(...)".
				// The suffix goes onto the untrimmed original text: "udp(&Mode)" becomes
				// "udp(&Mode) = K2BBoolean.True".
				if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
				{
					string condition = n.Attributes.GetNamedItem("condition").InnerText + " = K2BBoolean.True";
					n.Attributes.GetNamedItem("condition").InnerText = condition;
				}
			}
			foreach (XmlNode n in instanceFile.SelectNodes("//action"))
			{
				strValue = n.Attributes.GetNamedItem("condition").InnerText.Trim();
				if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
				{
					string condition = n.Attributes.GetNamedItem("condition").InnerText + " = K2BBoolean.True";
					n.Attributes.GetNamedItem("condition").InnerText = condition;
				}
			}
			foreach (XmlNode n in instanceFile.SelectNodes("//actionInCombo"))
			{
				strValue = n.Attributes.GetNamedItem("condition").InnerText.Trim();
				if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
				{
					string condition = n.Attributes.GetNamedItem("condition").InnerText + " = K2BBoolean.True";
					n.Attributes.GetNamedItem("condition").InnerText = condition;
				}
			}
			// Any of the five mode conditions may be absent, so each one is handled separately
			// below.
			foreach (XmlNode n in instanceFile.SelectNodes("//modes"))
			{
				// A missing attribute makes GetNamedItem return null and InnerText throw. Catching
				// that per attribute lets the remaining conditions on the same modes node still be
				// converted.
				try {
					strValue = n.Attributes.GetNamedItem("InsertCondition").InnerText.Trim();
					if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
					{
						string condition = n.Attributes.GetNamedItem("InsertCondition").InnerText + " = K2BBoolean.True";
						n.Attributes.GetNamedItem("InsertCondition").InnerText = condition;
					}
				} catch(Exception) {}
				try {
					strValue = n.Attributes.GetNamedItem("UpdateCondition").InnerText.Trim();
					if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
					{
						string condition = n.Attributes.GetNamedItem("UpdateCondition").InnerText + " = K2BBoolean.True";
						n.Attributes.GetNamedItem("UpdateCondition").InnerText = condition;
					}
				} catch(Exception) {}
				try {
					strValue = n.Attributes.GetNamedItem("DeleteCondition").InnerText.Trim();
					if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
					{
						string condition = n.Attributes.GetNamedItem("DeleteCondition").InnerText + " = K2BBoolean.True";
						n.Attributes.GetNamedItem("DeleteCondition").InnerText = condition;
					}
				} catch(Exception) {}
				try {
					strValue = n.Attributes.GetNamedItem("DisplayCondition").InnerText.Trim();
					if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
					{
						string condition = n.Attributes.GetNamedItem("DisplayCondition").InnerText + " = K2BBoolean.True";
						n.Attributes.GetNamedItem("DisplayCondition").InnerText = condition;
					}
				} catch(Exception) {}
				try {
					strValue = n.Attributes.GetNamedItem("ReportCondition").InnerText.Trim();
					if (Regex.IsMatch(strValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(strValue, "^udp\\(.*\\)\\s*$"))
					{
						string condition = n.Attributes.GetNamedItem("ReportCondition").InnerText + " = K2BBoolean.True";
						n.Attributes.GetNamedItem("ReportCondition").InnerText = condition;
					}
				} catch(Exception) {}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// The early return keeps a repeated call from adding a second entityManager.
			if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
				return;
			// Requires a transaction element with a name attribute, otherwise this line throws.
			string name = (string) instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].InnerText;
			// Keeps the text after the first ':' and then drops the last character, so
			// "T:Customer'" gives "Customer". With no ':', IndexOf gives -1, the whole string is
			// kept and only its last character is cut. If nothing follows the ':', Remove(-1)
			// throws ArgumentOutOfRangeException.
			name = name.Substring(name.IndexOf(':') + 1);
			name = name.Remove(name.Length - 1);
			// The new element goes under the first instance element. If there is none, the
			// AppendChild at the end throws after all nodes have been built.
			var last = instanceFile.SelectSingleNode("//instance");
			XmlNode generalComponent = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute generalName = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
			// Value holds these characters literally, so on save the ampersands are escaped again.
			generalName.Value = "&lt;default&gt;";
			XmlAttribute generalCode = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
			generalCode.Value = "General";
			XmlAttribute generalDescription = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
			generalDescription.Value = "General";
			generalComponent.Attributes.Append(generalName);
			generalComponent.Attributes.Append(generalCode);
			generalComponent.Attributes.Append(generalDescription);
			XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			components.AppendChild(generalComponent);
			entityManager.AppendChild(components);
			XmlAttribute _name = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
			_name.Value = "&lt;default&gt;";
			XmlAttribute backToWorkWith = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
			backToWorkWith.Value = "True";
			XmlAttribute masterPage = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
			masterPage.Value = "&lt;default&gt;";
			XmlAttribute caption = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
			// Caption and description both take the name derived above.
			caption.Value = name;
			XmlAttribute description = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
			description.Value = name;
			entityManager.Attributes.Append(_name);
			entityManager.Attributes.Append(backToWorkWith);
			entityManager.Attributes.Append(masterPage);
			entityManager.Attributes.Append(caption);
			entityManager.Attributes.Append(description);
			// The result is entityManager holding components, which holds the single general
			// component.
			last.AppendChild(entityManager);
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same name and basedOn attribute names are passed for the selection, tab and view
			// parameter lists.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		#region "Methods over transaction"

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// XmlAttributeCollection.Append replaces an attribute of the same name already on the
			// node, so calling this twice for one name leaves one attribute.
			XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is trimmed and case-insensitive: " Go To View" gives "EntityManager"
			// and "continue in transaction" gives "Return to Caller". Any other value is returned
			// untrimmed. A missing attribute throws.
			if (((string)instanceNode.Attributes[property].InnerText).ToLower().Trim().Equals("go to view"))
				return "EntityManager";
			if (((string)instanceNode.Attributes[property].InnerText).ToLower().Trim().Equals("continue in transaction"))
				return "Return to Caller";
			return (string)instanceNode.Attributes[property].InnerText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These matches are exact and case-sensitive. Both "Apply K2BWW Style" and "Do not
			// update" become "Apply ES Style", but only the second logs a warning. Other values
			// pass through unchanged.
			if (((string)instanceNode.Attributes["updateTransaction"].InnerText).Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
			}
			else if (((string)instanceNode.Attributes["updateTransaction"].InnerText).Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The instance node's updateTransaction is normalized above before being copied below,
			// so the transaction element receives the converted value, not the original.
			ReplaceVariableNameWithIndex(transactionNode, "name", "transaction");
			ReplaceVariableIndexWithTypeName(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].InnerText);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].InnerText);
			// Each of the three navigation settings goes through the same translation, so values
			// outside the two known phrases are copied as they are.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			// Runs only after all attributes have been appended to the transaction element.
			ParametersGenerate(transactionNode, "parameters");
		}

		#endregion
	}
}
