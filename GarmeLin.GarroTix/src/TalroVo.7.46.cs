/*
 * Rewrites a pattern instance XML document in place during import. It appends an explicit "=
 * K2BBoolean.True" comparison to udp-style conditions and adds a default entityManager element
 * when the document has none. It passes parameter elements and the transaction element to helpers
 * inherited from PatternImportHelper, and copies settings from the instance element onto the
 * transaction element. AfterNavigationValue maps values for UpdateTransactionNodeProperties. The
 * class holds no fields, so each call works only on the nodes passed to it.
 */
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each condition is trimmed and tested against two forms: a qualified call such as
		/// Prc.udp(&amp;Id), which must start with a letter, or a bare call such as udp(&amp;Id). A
		/// match becomes, for example, "Prc.udp(&amp;Id) = K2BBoolean.True". A value already ending
		/// in "= K2BBoolean.True" no longer ends in ")", so running this again adds nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			String conditionText;

			// Tab
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				// Tab, action and actionInCombo elements must all carry a condition attribute. If
				// one is missing, the null lookup throws and the method stops.
				conditionText = item.Attributes["condition"].Value.Trim();
				if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
				{
					// The suffix goes onto the untrimmed original value, so any leading whitespace
					// in it is kept.
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// Action
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				conditionText = item.Attributes["condition"].Value.Trim();
				if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// ActionInCombo
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				conditionText = item.Attributes["condition"].Value.Trim();
				if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
				{
					item.Attributes["condition"].Value = item.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			// Modes
			foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				// On modes elements each of the five condition attributes is optional. A missing
				// one throws inside its own try block, is swallowed, and the next attribute is
				// still checked.
				try
				{
					conditionText = item.Attributes["InsertCondition"].Value.Trim();
					if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["InsertCondition"].Value = item.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (System.Exception) { }
				try
				{
					conditionText = item.Attributes["UpdateCondition"].Value.Trim();
					if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["UpdateCondition"].Value = item.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (System.Exception) { }
				try
				{
					conditionText = item.Attributes["DeleteCondition"].Value.Trim();
					if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["DeleteCondition"].Value = item.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (System.Exception) { }
				try
				{
					conditionText = item.Attributes["DisplayCondition"].Value.Trim();
					if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["DisplayCondition"].Value = item.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (System.Exception) { }
				try
				{
					conditionText = item.Attributes["ReportCondition"].Value.Trim();
					if (Regex.IsMatch(conditionText, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(conditionText, @"^udp\(.*\)\s*$"))
					{
						item.Attributes["ReportCondition"].Value = item.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (System.Exception) { }
			}
		}

		/// <summary>
		/// Runs only when no entityManager element exists anywhere in the document, so calling it
		/// twice adds at most one. The document must contain a transaction element with a name
		/// attribute and an instance element, or the lookups throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption = "";

			//Check if the entity manager is present, if it's not, create a new one
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				// The caption keeps the text after the last colon and drops the final character,
				// so a name such as P:Customer) gives Customer. Without a colon, LastIndexOf
				// returns -1 and the whole name is used except its last character. An empty
				// remainder makes Remove(-1) throw.
				caption = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				caption = caption.Substring(caption.LastIndexOf(':') + 1);
				caption = caption.Remove(caption.Length - 1);

				XmlNode instanceXmlNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

				// General node
				XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute generalAttributeName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				// This is stored as literal text, not as markup. The DOM escapes the angle brackets
				// when the document is written.
				generalAttributeName.Value = "<default>";
				XmlAttribute generalAttributeCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				generalAttributeCode.Value = "General";
				XmlAttribute generalAttributeDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				generalAttributeDescription.Value = "General";
				generalNode.Attributes.Append(generalAttributeName);
				generalNode.Attributes.Append(generalAttributeCode);
				generalNode.Attributes.Append(generalAttributeDescription);

				// Entity manager node
				XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");

				// Components node
				XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				// The finished element is a single general component inside components, inside
				// entityManager.
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);

				//Create required attributes
				XmlAttribute attributeName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				attributeName.Value = "<default>";
				XmlAttribute attributeBackToWorkwith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				attributeBackToWorkwith.Value = "True";
				XmlAttribute attributeMasterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				attributeMasterPage.Value = "<default>";
				XmlAttribute attributeCaption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				attributeCaption.Value = caption;
				XmlAttribute attributeDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				attributeDescription.Value = caption;

				//Append attributes
				entityManagerNode.Attributes.Append(attributeName);
				entityManagerNode.Attributes.Append(attributeBackToWorkwith);
				entityManagerNode.Attributes.Append(attributeMasterPage);
				entityManagerNode.Attributes.Append(attributeCaption);
				entityManagerNode.Attributes.Append(attributeDescription);

				// The element is added as the last child of the first instance element found.
				instanceXmlNode.AppendChild(entityManagerNode);
			}

		}

		/// <summary>
		/// Passes the parameter elements under selection, tab and view to the inherited helper,
		/// each time with the name and basedOn attribute names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// If the node already has an attribute of that name, XmlAttributeCollection.Append removes
		/// it and adds the new one at the end, so this also overwrites values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute;
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		/// <summary>
		/// The comparison ignores case, so "Go To View" maps to "EntityManager" and "Continue in
		/// transaction" to "Return to Caller". Any other value is returned unchanged, with its
		/// original casing. A missing attribute throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			else
			{
				if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
				{
					return "Return to Caller";
				}
				else
				{
					return instanceNode.Attributes[property].Value;
				}
			}
		}

		/// <summary>
		/// The instance element must have updateTransaction, generateSlotsForFK, afterInsert,
		/// afterUpdate and afterDelete attributes, since each is read without a null check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These two matches are case-sensitive, and both map to "Apply ES Style". Only the "Do
			// not update" case is logged as a warning, because it changes what the user chose.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			this.fixNode(transactionNode, "name", "transaction");
			this.FixObjectProperty(transactionNode, "transaction", ObjClass.Transaction);

			// The instance attribute is rewritten above before this copy, so the transaction
			// element receives the mapped value, not the value that was read in.
			this.AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			this.AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			this.AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			this.AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			this.copyNode(transactionNode, "parameters");
		}
	}
}
