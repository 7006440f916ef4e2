namespace GarmeLin.GarroTix
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Artech.Packages.Patterns.Custom;
	using Artech.Genexus.Common;

	/// <summary>
	/// Pattern-import helper whose public methods rewrite a pattern instance XmlDocument in place.
	/// It relies on members of PatternImportHelper that are used here, such as LogInstanceWarning,
	/// FixVariableBasedOnProperty, AppendAttributeWithValueExt and GetAndAddParameters, along with
	/// the two main-transaction name fields.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Appends " = K2BBoolean.True" to conditions that consist of a bare udp call, so they
		/// become explicit boolean comparisons. For example, "udp(&amp;Id)" becomes "udp(&amp;Id) =
		/// K2BBoolean.True" and "Obj.udp(&amp;Id)" becomes "Obj.udp(&amp;Id) = K2BBoolean.True",
		/// while "udp(&amp;Id) and &amp;X" is left alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string currentValue;


			#region Edit left navigation (menu)

			// Every tab node must carry a condition attribute. A missing one makes the lookup
			// null, and the resulting exception aborts the whole method, including the regions
			// below.
			foreach (XmlNode tabNode in instanceFile.SelectNodes("//tab"))
			{
				currentValue = (string)tabNode.Attributes["condition"].Value;
				// Only the trimmed copy is tested. The append goes to the original attribute
				// value, so any leading spaces in the stored condition stay in place.
				currentValue = currentValue.TrimStart();

				// The first pattern matches a letter, then non-space text, then ".udp(" and a
				// closing ")" at the very end, with no trailing whitespace allowed. The second
				// pattern matches a string starting with "udp(" and allows trailing whitespace.
				if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					tabNode.Attributes["condition"].Value += " = K2BBoolean.True";
					// Both patterns can match the same text; "udp(a).udp(b)" matches each of them.
					// The continue here, like the else-if branches below, keeps the suffix from
					// being appended twice.
					continue;
				}

				if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
				{
					tabNode.Attributes["condition"].Value += " = K2BBoolean.True";
				}
			}
			#endregion

			#region Edit top navigation (actions)

			foreach (XmlNode actionNode in instanceFile.SelectNodes("//action"))
			{
				currentValue = (string)actionNode.Attributes["condition"].Value;
				currentValue = currentValue.TrimStart();

				if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					actionNode.Attributes["condition"].Value += " = K2BBoolean.True";
					continue;
				}

				if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
				{
					actionNode.Attributes["condition"].Value += " = K2BBoolean.True";
				}
			}
			#endregion

			#region Edit middle navigation (transaction->actions)

			foreach (XmlNode actionInComboNode in instanceFile.SelectNodes("//actionInCombo"))
			{
				currentValue = (string)actionInComboNode.Attributes["condition"].Value;
				currentValue = currentValue.TrimStart();

				if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
				{
					actionInComboNode.Attributes["condition"].Value += " = K2BBoolean.True";
					continue;
				}

				if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
				{
					actionInComboNode.Attributes["condition"].Value += " = K2BBoolean.True";
				}

			}

			#endregion

			#region Edit transaction modes

			// Unlike the loops above, each of the five mode conditions sits in its own try block.
			// A missing attribute throws on the null lookup and skips only that one condition, not
			// the rest of the node or the document.
			foreach (XmlNode modesNode in instanceFile.SelectNodes("//modes"))
			{
				try
				{
					currentValue = (string)modesNode.Attributes["InsertCondition"].Value;
					currentValue = currentValue.TrimStart();

					if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						modesNode.Attributes["InsertCondition"].Value += " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
					{
						modesNode.Attributes["InsertCondition"].Value += " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }

				try
				{
					currentValue = (string)modesNode.Attributes["UpdateCondition"].Value;
					currentValue = currentValue.TrimStart();

					if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						modesNode.Attributes["UpdateCondition"].Value += " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
					{
						modesNode.Attributes["UpdateCondition"].Value += " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }

				try
				{
					currentValue = (string)modesNode.Attributes["DeleteCondition"].Value;
					currentValue = currentValue.TrimStart();

					if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						modesNode.Attributes["DeleteCondition"].Value += " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
					{
						modesNode.Attributes["DeleteCondition"].Value += " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }

				try
				{
					currentValue = (string)modesNode.Attributes["DisplayCondition"].Value;
					currentValue = currentValue.TrimStart();

					if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						modesNode.Attributes["DisplayCondition"].Value += " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
					{
						modesNode.Attributes["DisplayCondition"].Value += " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }

				try
				{
					currentValue = (string)modesNode.Attributes["ReportCondition"].Value;
					currentValue = currentValue.TrimStart();

					if (Regex.IsMatch(currentValue, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
					{
						modesNode.Attributes["ReportCondition"].Value += " = K2BBoolean.True";
					}
					else if (Regex.IsMatch(currentValue, "^udp\\(.*\\)\\s*$"))
					{
						modesNode.Attributes["ReportCondition"].Value += " = K2BBoolean.True";
					}
				}
				catch (Exception e) { }
			}
			#endregion
		}

		/// <summary>
		/// Adds a default entityManager element under the instance node only when the document has
		/// none yet, so repeated calls leave the document unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string transactionName;
			if (instanceFile.SelectSingleNode($"//entityManager") == null)
			{
				// Requires both a transaction element carrying a name attribute and an instance
				// element. The first match of each in document order is used.
				transactionName = (string)instanceFile.SelectSingleNode($"//transaction").Attributes["name"].Value;
				//Get we just need the part name, withouth proccessing the U/S or
				//version
				transactionName = transactionName.Substring(transactionName.LastIndexOf(':') + 1);
				// The name keeps the text after its last ':' and then drops its final character.
				// For example, "a:Customer." becomes "Customer." and then "Customer". With no ':',
				// LastIndexOf gives -1, so the whole name is kept. If nothing follows the last
				// ':', the length is 0 and Substring throws.
				transactionName = transactionName.Substring(0, transactionName.Length - 1);
				XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
				#region General Properties

				XmlNode generalComponentNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

				XmlAttribute generalCmponentNameAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				// The text "&lt;default&gt;" is stored as literal characters in the attribute
				// value. XmlDocument escapes its '&' characters again when the document is saved.
				generalCmponentNameAttr.Value = "&lt;default&gt;";
				XmlAttribute generalCmponentCodeAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
				generalCmponentCodeAttr.Value = "General";
				XmlAttribute generalCmponentDescriptionAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				generalCmponentDescriptionAttr.Value = "General";

				generalComponentNode.Attributes.Append(generalCmponentNameAttr);
				generalComponentNode.Attributes.Append(generalCmponentCodeAttr);
				generalComponentNode.Attributes.Append(generalCmponentDescriptionAttr);

				#endregion

				//Entity Manager

				XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				// The resulting shape is an entityManager element holding a components element,
				// which holds a general element. Caption and description both take the trimmed
				// transaction name.
				XmlNode entityManagerComponentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");

				entityManagerComponentsNode.AppendChild(generalComponentNode);
				entityManagerNode.AppendChild(entityManagerComponentsNode);

				XmlAttribute entityManagerNameAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				entityManagerNameAttr.Value = "&lt;default&gt;";
				XmlAttribute entityManagerBackToWorkWithAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
				entityManagerBackToWorkWithAttr.Value = "True";
				XmlAttribute entityManagerMasterPageAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
				entityManagerMasterPageAttr.Value = "&lt;default&gt;";
				XmlAttribute entityManagerCaptionAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
				entityManagerCaptionAttr.Value = transactionName;
				XmlAttribute entityManagerDescriptionAttr = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				entityManagerDescriptionAttr.Value = transactionName;

				entityManagerNode.Attributes.Append(entityManagerNameAttr);
				entityManagerNode.Attributes.Append(entityManagerBackToWorkWithAttr);
				entityManagerNode.Attributes.Append(entityManagerMasterPageAttr);
				entityManagerNode.Attributes.Append(entityManagerCaptionAttr);
				entityManagerNode.Attributes.Append(entityManagerDescriptionAttr);

				// Appended as the last child of the first instance element.
				instanceNode.AppendChild(entityManagerNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same name and basedOn attribute pair is passed for parameters under tab,
			// selection and view nodes. Parameters under any other parent are not touched.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attr;

			// The attribute is created through the node's own document, because
			// XmlAttributeCollection.Append rejects nodes from another document. If an attribute
			// of the same name already exists, Append replaces it instead of adding a duplicate.
			attr = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attr.Value = attributeValue;
			currentNode.Attributes.Append(attr);
		}

		/// <summary>
		/// Maps the old after-navigation values case-insensitively: "go to view" becomes
		/// "EntityManager" and "continue in transaction" becomes "Return to Caller". Any other
		/// value comes back unchanged with its original casing. A missing attribute throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (((string)instanceNode.Attributes[property].Value).ToLower() == "go to view")
			{
				return "EntityManager";

			}
			else if (((string)instanceNode.Attributes[property].Value).ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			return (string)instanceNode.Attributes[property].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			#region Update transaction style

			// Both old styles end up as "Apply ES Style". These comparisons are case-sensitive,
			// and only the "Do not update" case logs a warning against the transaction node.
			if ((string)instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			if ((string)instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";

				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			#endregion

			#region  Transaction related properties

			AppendAttributeWithValueExt(transactionNode, "name", "transaction");
			// This branch runs only when the two inherited transaction names are equal. It writes
			// into the transaction attribute, so that attribute must already be on transactionNode
			// at this point.
			if (mainTransactionInKBName == mainTransactionName)
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			AppendAttributeWithValueExt(transactionNode, "transaction", ObjClass.Transaction);

			#endregion

			#region Copy update transaction and after navigation properties

			// These values are copied after the style rewrite above, so the transaction receives
			// "Apply ES Style" rather than either old value. The instance node must carry
			// updateTransaction, generateSlotsForFK and the three after-navigation attributes, or
			// the lookups throw.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);

			// Each after-navigation value goes through AfterNavigationValue, so old values are
			// translated while any other value is copied as it is.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			#endregion

			#region Add a new parameters node in the transaction

			GetAndAddParameters(transactionNode, "parameters");

			#endregion
		}
	}
}
