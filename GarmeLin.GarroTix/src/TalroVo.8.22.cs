/*
 * Rewrites an imported pattern instance, held as an XmlDocument, in place. ReplaceUDPCondition
 * scans the condition attributes of tab, action, actionInCombo and modes elements and appends " =
 * K2BBoolean.True" to any that is only a udp call. AddEntityManager inserts a default
 * entityManager element under the instance element when the document has none.
 * UpdateTransactionNodeProperties normalizes the instance element's updateTransaction value and
 * then copies it, with the after-navigation values translated by AfterNavigationValue, onto the
 * transaction element. None of the shown methods uses fields, so each call depends only on the
 * nodes it is given.
 */
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Calls the helper members FixVariableBasedOnProperty, SetAttributeValue,
	/// AppendGUIDPropertyFromChild, LogInstanceWarning and RemoveChildNode, which come from
	/// PatternImportHelper.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Appends " = K2BBoolean.True" to conditions that consist only of a UDP call
		/// </summary>
		/// <param name="instanceFile"></param>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// Holds only a trimmed copy used for matching; every write appends to the untrimmed
			// attribute value, so "udp(X) " becomes "udp(X)  = K2BBoolean.True" with its trailing
			// space kept.
			string conditionValue = "";

			#region Tab Conditions
			// Every tab element must carry a condition attribute; a missing one makes the indexer
			// return null, and the NullReferenceException is not caught here, so the method stops
			// with earlier edits already applied.
			XmlNodeList actionNodes = instanceFile.DocumentElement.SelectNodes("//tab");

			foreach (XmlNode node in actionNodes)
			{
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				// Matches a value that starts with an ASCII letter, continues with non-whitespace
				// and ends in ".udp(...)": "Customer.udp(&Id)" matches, while "&x =
				// Customer.udp()" does not because it starts with '&' and contains spaces.
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			#endregion

			#region Global Conditions

			// Action elements follow the same two patterns and the same rule that a condition
			// attribute must be present.
			XmlNodeList InsertGlobalConditionNodes = instanceFile.DocumentElement.SelectNodes("//action");

			foreach (XmlNode node in InsertGlobalConditionNodes)
			{
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// Applies the same handling to actionInCombo elements.
			XmlNodeList InsertConditionNodes = instanceFile.DocumentElement.SelectNodes("//actionInCombo");

			foreach (XmlNode node in InsertConditionNodes)
			{
				conditionValue = node.Attributes["condition"].Value;
				conditionValue = conditionValue.Trim();
				if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
				else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			#endregion

			#region Entity Mode Conditions

			// A modes element may carry any subset of the five condition attributes.
			XmlNodeList modeNodes = instanceFile.DocumentElement.SelectNodes("//modes");

			foreach (XmlNode node in modeNodes)
			{
				// Each attribute has its own try block, so a missing attribute only skips that
				// attribute and the remaining ones are still checked.
				try
				{
					conditionValue = node.Attributes["InsertCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{ }

				try
				{
					conditionValue = node.Attributes["UpdateCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{ }

				try
				{
					conditionValue = node.Attributes["DeleteCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{ }

				try
				{
					conditionValue = node.Attributes["DisplayCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{ }

				try
				{
					conditionValue = node.Attributes["ReportCondition"].Value;
					conditionValue = conditionValue.Trim();
					if (Regex.IsMatch(conditionValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(conditionValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{ }
			}
			#endregion
		}

		/// <summary>
		/// Adds a default entityManager node to the instance when it has none
		/// </summary>
		/// <param name="instanceFile"></param>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// The interpolation yields "//entityManager", so the default is added only when no
			// such element exists anywhere in the document.
			if (instanceFile.DocumentElement.SelectSingleNode($"//{"entityManager"}") == null)
			{
				// Uses the name attribute of the first transaction element in document order; if
				// that element or attribute is missing, a NullReferenceException is thrown before
				// anything is added.
				string lastTransactionName = instanceFile.DocumentElement.SelectSingleNode($"//{"transaction"}").Attributes["name"].Value;
				// Keeps the text after the first ':'; with no colon, IndexOf returns -1, so
				// Substring(0) keeps the whole value.
				lastTransactionName = lastTransactionName.Substring(lastTransactionName.IndexOf(':') + 1);
				// Drops the last character, so "T:Customer]" becomes "Customer"; an empty
				// remainder makes Remove(-1) throw ArgumentOutOfRangeException.
				lastTransactionName = lastTransactionName.Remove(lastTransactionName.Length - 1);

				// The new element is appended under the first instance element; if none exists,
				// the AppendChild call fails after all the nodes have been built.
				XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

				// Builds the child structure entityManager > components > general; the empty
				// namespace URI leaves the new elements in no namespace.
				XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

				XmlAttribute generalAttributeName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				// The value is assigned as literal text, so the XML writer escapes the angle
				// brackets on save.
				generalAttributeName.Value = ("<default>");
				XmlAttribute generalAttributeCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				generalAttributeCode.Value = ("General");
				XmlAttribute generalAttributeDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				generalAttributeDescription.Value = ("General");

				generalNode.Attributes.Append(generalAttributeName);
				generalNode.Attributes.Append(generalAttributeCode);
				generalNode.Attributes.Append(generalAttributeDescription);


				// The components element wraps the general element before it is attached to
				// entityManager.
				XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);

				// Both caption and description receive the transaction name extracted above.
				XmlAttribute entityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				entityManagerNameAttribute.Value = ("<default>");
				XmlAttribute entityManagerBackToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				entityManagerBackToWorkWithAttribute.Value = ("True");
				XmlAttribute entityManagerMasterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				entityManagerMasterPageAttribute.Value = ("<default>");
				XmlAttribute entityManagerCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				entityManagerCaptionAttribute.Value = (lastTransactionName);
				XmlAttribute entityManagerDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				entityManagerDescriptionAttribute.Value = (lastTransactionName);
				// Attributes are serialized in the order they are appended here.
				entityManagerNode.Attributes.Append(entityManagerNameAttribute);
				entityManagerNode.Attributes.Append(entityManagerBackToWorkWithAttribute);
				entityManagerNode.Attributes.Append(entityManagerMasterPageAttribute);
				entityManagerNode.Attributes.Append(entityManagerCaptionAttribute);
				entityManagerNode.Attributes.Append(entityManagerDescriptionAttribute);

				//Finally, append it to the document
				instanceNode.AppendChild(entityManagerNode);

			}
		}

		/// <summary>
		/// Fixes the basedOn property of the selection, tab and view parameters
		/// </summary>
		/// <param name="instanceFile"></param>
		public void ConverParameters(XmlDocument instanceFile)
		{
			// Handles parameters under selection, tab and view elements in turn, passing "name"
			// and "basedOn" as the attribute names for the helper to use.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}


		/// <summary>
		/// Appends a new attribute with the given value to the node
		/// </summary>
		/// <param name="currentNode"></param>
		/// <param name="attributeName"></param>
		/// <param name="attributeValue"></param>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// Creating the attribute through OwnerDocument ties it to the same document as the
			// node, which Append requires.
			XmlAttribute newAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			newAttribute.Value = (attributeValue);
			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so a
			// repeated call overwrites the value instead of duplicating it.
			currentNode.Attributes.Append(newAttribute);
		}

		/// <summary>
		/// Gets the valid value for the properties: after delete, after insert and after update
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="property"></param>
		/// <returns></returns>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is case-insensitive through ToLower: "Go To View" returns
			// "EntityManager" and "Continue in Transaction" returns "Return to Caller"; any other
			// value is returned unchanged, with its original case.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			else
				return instanceNode.Attributes[property].Value;
		}

		/// <summary>
		/// Updates the $transaction node properties, according to the instance node properties
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="transactionNode"></param>
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// The instance element is modified here, so later reads in this method see the
			// normalized value.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = ("Apply ES Style");
			}

			// After the first check the value can no longer be "Do not update", so each call
			// rewrites at most once, and only this case logs a warning against the transaction
			// element.
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = ("Apply ES Style");
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			SetAttributeValue(transactionNode, "name", "transaction");
			AppendGUIDPropertyFromChild(transactionNode, "transaction", ObjClass.Transaction);

			// These appends must come after the normalization above so that the transaction
			// element receives "Apply ES Style" in place of the two replaced values; a missing
			// updateTransaction or generateSlotsForFK attribute throws here.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// Each after-navigation value passes through AfterNavigationValue, which throws if the
			// instance element lacks that attribute.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			// The parameters child is removed last, after all the attributes have been set.
			RemoveChildNode(transactionNode, "parameters");
		}

	}
}
