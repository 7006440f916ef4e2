/*
 * Rewrites a pattern instance XML document in place during import, using helpers inherited from
 * PatternImportHelper. Condition attributes on tabs, actions, combo actions and modes that are a
 * bare udp(...) call, optionally after a letter-led qualifier, get an explicit comparison to
 * K2BBoolean.True appended. An entityManager element with default settings, captioned with the
 * short transaction name, is added under instance when none exists. Other methods convert
 * parameter attributes and copy translated transaction settings from an instance node onto a
 * transaction element, where UpdateTransactionNodeProperties alone combines
 * AppendAttributeWithValue and AfterNavigationValue.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			{
				//Replace UDP Condition on Tabs
				String cond = "";
				// The match runs on the trimmed text, but the append uses the untrimmed attribute
				// value. A rewritten value such as "Foo.udp(X) = K2BBoolean.True" no longer ends
				// in ")", so it matches neither pattern and a second run leaves it unchanged.
				foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//tab"))
				{
					cond = Convert.ToString(node.Attributes.GetNamedItem("condition").Value);
					cond = cond.Trim();
					// The first pattern needs a leading letter, then non-space characters, then
					// ".udp(" and a closing ")" at the very end, for example "Foo.udp(X)". The
					// second accepts a condition that starts with "udp(", such as "udp(X)".
					if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
					{
						node.Attributes.GetNamedItem("condition").Value = Convert.ToString(node.Attributes.GetNamedItem("condition").Value + " = K2BBoolean.True");
					}
				}

			}
			{
				// Replace UDP Condition on Actions
				String cond = "";
				foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//action"))
				{
					cond = Convert.ToString(node.Attributes.GetNamedItem("condition").Value);
					cond = cond.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
					{
						node.Attributes.GetNamedItem("condition").Value = Convert.ToString(node.Attributes.GetNamedItem("condition").Value + " = K2BBoolean.True");
					}
				}

			}
			{
				// Replace UDP Condition on ActionsInCombo
				String cond = "";

				// Unlike the mode block below, these loops have no try/catch, so an element
				// without a condition attribute ends the whole method with an exception.
				foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
				{
					cond = Convert.ToString(node.Attributes.GetNamedItem("condition").Value);
					cond = cond.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
					{
						node.Attributes.GetNamedItem("condition").Value = Convert.ToString(node.Attributes.GetNamedItem("condition").Value + " = K2BBoolean.True");
					}
				}
			}
			{
				//Replace UDP Conditions on modes
				String cond = "";
				foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//modes"))
				{
					// Each mode attribute has its own try/catch. A missing attribute makes
					// GetNamedItem return null, and the exception is swallowed so the remaining
					// attributes of the same node are still checked.
					try {
						cond = Convert.ToString(node.Attributes.GetNamedItem("InsertCondition").Value);
						cond = cond.Trim();
						if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
						{
							node.Attributes.GetNamedItem("InsertCondition").Value = Convert.ToString(node.Attributes.GetNamedItem("InsertCondition").Value + " = K2BBoolean.True");
						}
					} catch (Exception e) {
					}
					try
					{
						cond = Convert.ToString(node.Attributes.GetNamedItem("UpdateCondition").Value);
						cond = cond.Trim();
						if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
						{
							node.Attributes.GetNamedItem("UpdateCondition").Value = Convert.ToString(node.Attributes.GetNamedItem("UpdateCondition").Value + " = K2BBoolean.True");
						}
					}
					catch (Exception e) { }
					try
					{
						cond = Convert.ToString(node.Attributes.GetNamedItem("DeleteCondition").Value);
						cond = cond.Trim();
						if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
						{
							node.Attributes.GetNamedItem("DeleteCondition").Value = Convert.ToString(node.Attributes.GetNamedItem("DeleteCondition").Value + " = K2BBoolean.True");
						}
					}
					catch (Exception e) { }
					try
					{
						cond = Convert.ToString(node.Attributes.GetNamedItem("DisplayCondition").Value);
						cond = cond.Trim();
						if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
						{
							node.Attributes.GetNamedItem("DisplayCondition").Value = Convert.ToString(node.Attributes.GetNamedItem("DisplayCondition").Value + " = K2BBoolean.True");
						}
					}
					catch (Exception e) { }
					try
					{
						cond = Convert.ToString(node.Attributes.GetNamedItem("ReportCondition").Value);
						cond = cond.Trim();
						if (System.Text.RegularExpressions.Regex.IsMatch(cond, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(cond, @"^udp\(.*\)\s*$"))
						{
							node.Attributes.GetNamedItem("ReportCondition").Value = Convert.ToString(node.Attributes.GetNamedItem("ReportCondition").Value + " = K2BBoolean.True");
						}
					}
					catch (Exception e) { }
				}
			}
		}

		/// <summary>
		/// The method does nothing if an entityManager element already exists anywhere, so calling
		/// it twice adds only one.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// Set Entity Manager settings' default values
			if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
			{ 
				string transactionName = "";

				// Obtain std transaction name from fully qualified name
				transactionName = (String)instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes.GetNamedItem("name").Value;
				// The text after the first ':' is kept. Without a ':', IndexOf gives -1, so the
				// whole value is kept.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);

				// The last character is dropped. For "X:Name;" the previous step gives "Name;" and
				// this step gives "Name". If the remainder is empty, Length - 1 is -1 and
				// Substring throws.
				transactionName = transactionName.Substring(0, transactionName.Length - 1);

				// Add element components/general.

				System.Xml.XmlNode entityManagerComponentsNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

				// The general element gets the name "<default>" and both code and description
				// "General". It is nested as entityManager/components/general.
				System.Xml.XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute generalNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				generalNameAttribute.Value = "<default>";
				XmlAttribute generalCodeAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				generalCodeAttribute.Value = "General";
				XmlAttribute generalDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				generalDescriptionAttribute.Value = "General";

				generalNode.Attributes.Append(generalNameAttribute);
				generalNode.Attributes.Append(generalCodeAttribute);
				generalNode.Attributes.Append(generalDescriptionAttribute);

				// Add element components/entityManager.

				System.Xml.XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				// The "components" element is a child element that holds general, not an attribute
				// set.
				System.Xml.XmlNode entityManagerAttributes = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

				entityManagerAttributes.AppendChild(generalNode);
				entityManagerNode.AppendChild(entityManagerAttributes);

				XmlAttribute entityManagerNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				entityManagerNameAttribute.Value = "<default>";
				XmlAttribute entityManagerBackToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				entityManagerBackToWorkWithAttribute.Value = "True";
				XmlAttribute entityManagerMasterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				entityManagerMasterPageAttribute.Value = "<default>";
				// The short transaction name is used for both caption and description.
				XmlAttribute entityManagerDisplayNameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				entityManagerDisplayNameAttribute.Value = transactionName;
				XmlAttribute entityManagerDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				entityManagerDescriptionAttribute.Value = transactionName;

				entityManagerNode.Attributes.Append(entityManagerNameAttribute);
				entityManagerNode.Attributes.Append(entityManagerBackToWorkWithAttribute);
				entityManagerNode.Attributes.Append(entityManagerMasterPageAttribute);
				entityManagerNode.Attributes.Append(entityManagerDisplayNameAttribute);
				entityManagerNode.Attributes.Append(entityManagerDescriptionAttribute);

				// The finished entityManager is appended as the last child of the first instance
				// element found.
				entityManagerComponentsNode.AppendChild(entityManagerNode);
			}
		}

		/// <summary>
		/// The same inherited fix with the "name" and "basedOn" attribute names is applied to
		/// parameters under selection, tab and view, in that order.
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// Creating the attribute through the node's OwnerDocument keeps it usable in that
		/// document. XmlAttributeCollection.Append replaces an existing attribute with the same
		/// name instead of duplicating it.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);

		}

		/// <summary>
		/// The comparison is case-insensitive, so "Go To View" maps to "EntityManager" and
		/// "continue in transaction" maps to "Return to Caller". Any other value is returned
		/// unchanged, keeping its original casing.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (((string)instanceNode.Attributes.GetNamedItem(property).Value).ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			else if (((string)instanceNode.Attributes.GetNamedItem(property).Value).ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			else
			{
				return (string)instanceNode.Attributes.GetNamedItem(property).Value;
			}
		}


		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both checks are exact, case-sensitive matches. The rewrite is written back onto
			// instanceNode itself, so it is in place before the copy below reads it.
			if (instanceNode.Attributes.GetNamedItem("updateTransaction").Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes.GetNamedItem("updateTransaction").Value = "Apply ES Style";
			}
			// This runs after the first rewrite, but "Apply ES Style" never equals "Do not
			// update", so at most one branch changes the value. Only this change is logged as a
			// warning, against the transaction element.
			if (instanceNode.Attributes.GetNamedItem("updateTransaction").Value.Equals("Do not update"))
			{
				instanceNode.Attributes.GetNamedItem("updateTransaction").Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			SetProperty(transactionNode, "name", "transaction");
			SetPropertyToRef(transactionNode, "transaction", ObjClass.Transaction);


			// The value copied here is the possibly rewritten one, which is why the two checks
			// above must come first.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes.GetNamedItem("updateTransaction").Value);

			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes.GetNamedItem("generateSlotsForFK").Value);

			// The afterInsert, afterUpdate and afterDelete values go through AfterNavigationValue.
			// Each one is translated independently from the matching attribute on instanceNode.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));

			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));

			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			// The parameters child of the transaction element is removed after all attributes are
			// set.
			RemoveChildNode(transactionNode, "parameters");
		}
	}
}
