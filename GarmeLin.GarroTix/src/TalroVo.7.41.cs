/*
 * Rewrites a pattern instance XmlDocument in place, using helpers inherited from
 * PatternImportHelper. ReplaceUDPCondition appends " = K2BBoolean.True" to condition attributes
 * that consist of a udp(...) call. AddEntityManager inserts a default entityManager element under
 * the instance element. UpdateTransactionNodeProperties maps settings held on the instance node
 * onto the transaction element. The class holds no fields, so all state lives in the document
 * passed in, and running ReplaceUDPCondition or AddEntityManager a second time leaves their
 * earlier output unchanged.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Xml;
	using System.Text.RegularExpressions;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Genexus.Common;

	/// <summary>
	/// Each public method except AfterNavigationValue edits the document or nodes it is given;
	/// AfterNavigationValue only computes a string.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string conditionText = default(string);
			conditionText = "";
			// This loop and the next two have no try block, so a tab, action or actionInCombo
			// element without a condition attribute throws out of the method; only the modes loop
			// below tolerates missing attributes.
			foreach (XmlNode condition in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				conditionText = condition.Attributes["condition"].Value;
				conditionText = conditionText.Trim();
				// Matches text that starts with an ASCII letter, has no whitespace up to ".udp(",
				// and ends in ')', e.g. "Ctx.udp(Mode)". "&Ctx.udp(Mode)" fails because it starts
				// with '&'. The test runs on the trimmed text.
				if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") == true)
				{
					// The suffix goes on the untrimmed attribute, so "Ctx.udp(Mode) " becomes
					// "Ctx.udp(Mode)  = K2BBoolean.True". The result no longer ends in ')', so
					// neither pattern matches it again.
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
				// Second form is a bare call such as "udp(Mode)". The trailing \s* has no effect
				// here because the text was already trimmed.
				if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$") == true)
				{
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
			}

			// Same two tests and the same suffix as the tab loop, applied to action elements.
			foreach (XmlNode condition in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				conditionText = condition.Attributes["condition"].Value;
				conditionText = conditionText.Trim();
				if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") == true)
				{
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
				if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$") == true)
				{
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
			}

			conditionText = "";
			// Same again for actionInCombo elements.
			foreach (XmlNode condition in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				conditionText = condition.Attributes["condition"].Value;
				conditionText = conditionText.Trim();
				if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") == true)
				{
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
				if (Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$") == true)
				{
					condition.Attributes["condition"].Value = condition.Attributes["condition"].Value + " = K2BBoolean.True";
					continue;
				}
			}

			conditionText = "";
			// A modes element may carry any subset of the five condition attributes. Each one is
			// handled in its own try, so a missing attribute (null reference) is skipped without
			// stopping the others. A match on either pattern appends the same suffix.
			foreach (XmlNode mode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				try
				{
					conditionText = mode.Attributes["InsertCondition"].Value;
					conditionText = conditionText.Trim();
					if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					conditionText = mode.Attributes["UpdateCondition"].Value;
					conditionText = conditionText.Trim();
					if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					conditionText = mode.Attributes["DeleteCondition"].Value;
					conditionText = conditionText.Trim();
					if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					conditionText = mode.Attributes["DisplayCondition"].Value;
					conditionText = conditionText.Trim();
					if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					conditionText = mode.Attributes["ReportCondition"].Value;
					conditionText = conditionText.Trim();
					if (Regex.IsMatch(conditionText, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(conditionText, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string tabText = default(string);
			// Returns when any entityManager element exists anywhere in the document, so a second
			// call adds nothing.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}

			// The caption is the part of the first transaction element's name after the last ':',
			// minus its final character. For example, "Obj:Customer]" gives "Customer]" and then
			// "Customer". With no ':', LastIndexOf yields -1, so the whole name is kept before the
			// last character is dropped. A name ending in ':' leaves an empty string, and
			// Substring(0, -1) throws.
			tabText = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			tabText = tabText.Substring(tabText.LastIndexOf(':') + 1);
			tabText = tabText.Substring(0, tabText.Length - 1);

			// Builds a general element with name, code="General" and description="General", placed
			// inside components. It has no namespace because the URI is empty.
			XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute nameNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			nameNode.Value = "&lt;default&gt;";
			XmlAttribute codeNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			codeNode.Value = "General";
			XmlAttribute descriptionNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			descriptionNode.Value = "General";
			generalNode.Attributes.Append(nameNode);
			generalNode.Attributes.Append(codeNode);
			generalNode.Attributes.Append(descriptionNode);

			// The entityManager element gets five attributes in this order: name, backToWorkWith,
			// masterPage, caption and description. Caption and description both hold the text
			// derived above.
			XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			componentsNode.AppendChild(generalNode);
			entityManagerNode.AppendChild(componentsNode);
			XmlAttribute entityNameNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			entityNameNode.Value = "&lt;default&gt;";
			XmlAttribute backToWorkWithNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			backToWorkWithNode.Value = "True";
			XmlAttribute masterPageNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			masterPageNode.Value = "&lt;default&gt;";
			XmlAttribute captionNode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			captionNode.Value = tabText;
			XmlAttribute descriptionNodee = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			descriptionNodee.Value = tabText;
			entityManagerNode.Attributes.Append(entityNameNode);
			entityManagerNode.Attributes.Append(backToWorkWithNode);
			entityManagerNode.Attributes.Append(masterPageNode);
			entityManagerNode.Attributes.Append(captionNode);
			entityManagerNode.Attributes.Append(descriptionNodee);

			// Appended as the last child of the first instance element in document order; the call
			// assumes one exists.
			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			instanceNode.AppendChild(entityManagerNode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same inherited helper, with the name and basedOn attribute names, is applied to
			// parameter elements under selection, tab and view elements.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlNewAttribute = null;
			// Creating the attribute through OwnerDocument ties it to the node's document.
			// XmlAttributeCollection.Append replaces any existing attribute of the same name. The
			// value is set afterwards on the same object, so it still reaches the node.
			xmlNewAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			currentNode.Attributes.Append(xmlNewAttribute);
			xmlNewAttribute.Value = attributeValue;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The stored value is lowered before comparing, so "Go To View" also maps to
			// "EntityManager".
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			// Any other value passes through with its original case. A missing attribute throws
			// rather than returning null.
			return instanceNode.Attributes[property].Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These exact, case-sensitive matches rewrite the value on the instance node itself
			// before it is copied below, so both nodes end up with "Apply ES Style". Only the "Do
			// not update" case logs a warning.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			// SetNameFromName, FixObjectReference and AddVariablesFromPattern are inherited from
			// PatternImportHelper.
			SetNameFromName(transactionNode, "name", "transaction");
			FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);
			// updateTransaction and generateSlotsForFK are copied as they stand, while the three
			// after settings pass through AfterNavigationValue. Each source attribute must exist
			// on the instance node.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			AddVariablesFromPattern(transactionNode, "parameters");
		}
	}
}
