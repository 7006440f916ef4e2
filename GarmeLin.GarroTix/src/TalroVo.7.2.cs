/*
 * Migrates a pattern instance XML document in place to a newer condition syntax and structure.
 * ReplaceUDPCondition walks tab, action, actionInCombo and modes elements and appends " =
 * K2BBoolean.True" to condition attributes written as a bare or qualified udp call.
 * AddEntityManager adds a default entityManager subtree under the instance element when none
 * exists. ConverParameters hands parameter elements to the inherited FixVariableBasedOnProperty.
 * UpdateTransactionNodeProperties maps the instance's update and after-navigation settings through
 * AfterNavigationValue and copies them onto the transaction element with AppendAttributeWithValue.
 */
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Uses inherited members from PatternImportHelper, such as mainTransactionName,
	/// mainTransactionInKBName, LogInstanceWarning, UpdateAttributeInAllInstanceFiles and
	/// UpdateParameters.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Replaces the UDP condition.
		/// </summary>
		/// <param name="instanceFile">The instanceFile node in xml object.</param>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// Reused by all four passes, this holds a trimmed copy used only for matching; the
			// suffix is appended to the untrimmed attribute value, so surrounding whitespace in
			// the stored value is kept.
			string udpCondition = "";

			// evaluate the web tab condition with new pattern condition syntax
			System.Collections.IEnumerator xmlNodeEnum = instanceFile.DocumentElement.SelectNodes("//tab").GetEnumerator();

			// Mirrors what foreach does: the enumerator is disposed if it implements IDisposable,
			// even when an exception leaves the loop.
			try
			{
				while (xmlNodeEnum.MoveNext())
				{
					XmlNode currentNode = (System.Xml.XmlNode)xmlNodeEnum.Current;
					// Every tab element must carry a condition attribute; a missing one makes the
					// indexer return null, and the exception leaves the method after the finally
					// block runs.
					udpCondition = (string)currentNode.Attributes["condition"].Value;
					udpCondition = udpCondition.Trim();
					// Matches a letter, then any non-whitespace, then ".udp(" and a closing
					// parenthesis as the last character. For example "K2BSec.udp(&Mode)" becomes
					// "K2BSec.udp(&Mode) = K2BBoolean.True". A value already ending in
					// K2BBoolean.True does not end with ")", so running the method again appends
					// nothing.
					if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
					// Checks for udp with no parameter
					else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
					{
						// A bare call such as "udp(&Id)" becomes "udp(&Id) = K2BBoolean.True".
						// Because of the else-if, a value matching both patterns, like
						// "udp(a).udp(b)", still gets only one suffix.
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
						continue;
					}
				}
			}
			finally
			{
				IDisposable disposable = xmlNodeEnum as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			// evaluate the web action condition with new pattern condition syntax
			xmlNodeEnum = instanceFile.DocumentElement.SelectNodes("//action").GetEnumerator();

			// Action elements follow the same rules as tabs, including the requirement that each
			// has a condition attribute.
			try
			{
				while (xmlNodeEnum.MoveNext())
				{
					XmlNode currentNode = (System.Xml.XmlNode)xmlNodeEnum.Current;
					udpCondition = (string)currentNode.Attributes["condition"].Value;
					udpCondition = udpCondition.Trim();
					if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
					// Checks for udp with no parameter
					else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
					{
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
						continue;
					}
				}
			}
			finally
			{
				IDisposable disposable = xmlNodeEnum as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			udpCondition = "";
			// Here the bare form is tested first, and the continue skips the qualified test, so a
			// value matching both patterns still receives only one suffix.
			xmlNodeEnum = instanceFile.DocumentElement.SelectNodes("//actionInCombo").GetEnumerator();

			try
			{
				while (xmlNodeEnum.MoveNext())
				{
					XmlNode currentNode = (System.Xml.XmlNode)xmlNodeEnum.Current;
					udpCondition = (string)currentNode.Attributes["condition"].Value;
					udpCondition = udpCondition.Trim();
					// Checks for udp with no parameter
					if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
					{
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
						continue;
					}
					if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
					{
						currentNode.Attributes["condition"].Value = currentNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				IDisposable disposable = xmlNodeEnum as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			udpCondition = "";
			// Each modes element has five condition attributes, and each is handled in its own try
			// block so that one failure does not stop the others.
			xmlNodeEnum = instanceFile.DocumentElement.SelectNodes("//modes").GetEnumerator();

			try
			{
				while (xmlNodeEnum.MoveNext())
				{
					XmlNode currentNode = (System.Xml.XmlNode)xmlNodeEnum.Current;
					// A mode without InsertCondition makes the indexer return null; the resulting
					// exception is swallowed, and the remaining four attributes of the same node
					// are still processed. Any other exception from this block is swallowed as
					// well.
					try
					{
						udpCondition = (string)currentNode.Attributes["InsertCondition"].Value;
						udpCondition = udpCondition.Trim();
						if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
						{
							currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
						}
						// Checks for udp with no parameter
						else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
						{
							currentNode.Attributes["InsertCondition"].Value = currentNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (System.Exception e)
					{
					}

					try
					{
						udpCondition = (string)currentNode.Attributes["UpdateCondition"].Value;
						udpCondition = udpCondition.Trim();
						if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
						{
							currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
						}
						// Checks for udp with no parameter
						else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
						{
							currentNode.Attributes["UpdateCondition"].Value = currentNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
						}

					}
					catch (System.Exception e)
					{
					}

					try
					{
						udpCondition = (string)currentNode.Attributes["DeleteCondition"].Value;
						udpCondition = udpCondition.Trim();
						if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
						{
							currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
						}
						// Checks for udp with no parameter
						else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
						{
							currentNode.Attributes["DeleteCondition"].Value = currentNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (System.Exception e)
					{
					}

					try
					{
						udpCondition = (string)currentNode.Attributes["DisplayCondition"].Value;
						udpCondition = udpCondition.Trim();
						if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
						{
							currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
						}
						// Checks for udp with no parameter
						else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
						{
							currentNode.Attributes["DisplayCondition"].Value = currentNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
						}

					}
					catch (System.Exception e)
					{
					}

					try
					{
						udpCondition = (string)currentNode.Attributes["ReportCondition"].Value;
						udpCondition = udpCondition.Trim();
						if (Regex.IsMatch(udpCondition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"))
						{
							currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
						}
						// Checks for udp with no parameter
						else if (Regex.IsMatch(udpCondition, @"^udp\(.*\)\s*$"))
						{
							currentNode.Attributes["ReportCondition"].Value = currentNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (System.Exception e)
					{
					}
				}
			}
			finally
			{
				IDisposable disposable = xmlNodeEnum as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Adds the entity manager.
		/// </summary>
		/// <param name="instanceFile">The instanceFile node in xml object.</param>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// create and initialize the add enitity manager
			string transactionName = "";

			// Runs only when no entityManager element exists anywhere in the document, so a second
			// call leaves the document unchanged.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				// Requires a transaction element with a name attribute somewhere in the document.
				transactionName = (string)instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first colon, and the next line drops the last
				// character. For example "x:Customer;" gives "Customer;" and then "Customer".
				// Without a colon, IndexOf returns -1, so the whole string is kept. An empty
				// remainder makes Remove(-1) throw.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
				transactionName = transactionName.Remove(transactionName.Length - 1);
				// This is the first instance element in document order; the new subtree is
				// appended to it as its last child.
				XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

				XmlNode generalNode = (XmlNode)instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "general", "");
				XmlAttribute generalNodeNameAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "name", "");
				// The value is the default marker "<default>". When saved, the angle brackets are
				// escaped, so it is stored the same way other attributes in the file store
				// the default marker.
				generalNodeNameAttribute.Value = "<default>";
				XmlAttribute generalNodeCodeAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "code", "");
				generalNodeCodeAttribute.Value = "General";
				XmlAttribute generalNodeDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "description", "");
				generalNodeDescriptionAttribute.Value = "General";
				generalNode.Attributes.Append(generalNodeNameAttribute);
				generalNode.Attributes.Append(generalNodeCodeAttribute);
				generalNode.Attributes.Append(generalNodeDescriptionAttribute);

				// Builds entityManager > components > general, with general carrying the name,
				// code and description attributes set above.
				XmlNode entityManagerNode = (XmlNode)instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "entityManager", "");
				XmlNode componentsNode = (XmlNode)instanceFile.CreateNode(System.Xml.XmlNodeType.Element, "components", "");
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);

				XmlAttribute entityManagerNodeNameAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "name", "");
				entityManagerNodeNameAttribute.Value = "<default>";
				XmlAttribute entityManagerNodeBackToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "backToWorkWith", "");
				entityManagerNodeBackToWorkWithAttribute.Value = "True";
				XmlAttribute entityManagerNodeMasterPageAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "masterPage", "");
				entityManagerNodeMasterPageAttribute.Value = "<default>";
				XmlAttribute entityManagerNodeCaptionAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "caption", "");
				// Caption and description both take the transaction name derived above.
				entityManagerNodeCaptionAttribute.Value = transactionName;
				XmlAttribute entityManagerNodeDescriptionAttribute = (XmlAttribute)instanceFile.CreateNode(System.Xml.XmlNodeType.Attribute, "description", "");
				entityManagerNodeDescriptionAttribute.Value = transactionName;
				entityManagerNode.Attributes.Append(entityManagerNodeNameAttribute);
				entityManagerNode.Attributes.Append(entityManagerNodeBackToWorkWithAttribute);
				entityManagerNode.Attributes.Append(entityManagerNodeMasterPageAttribute);
				entityManagerNode.Attributes.Append(entityManagerNodeCaptionAttribute);
				entityManagerNode.Attributes.Append(entityManagerNodeDescriptionAttribute);

				// The subtree is attached only after all of its nodes and attributes are built.
				instanceNode.AppendChild(entityManagerNode);
			}
		}

		/// <param name="instanceFile">The instanceFile node in xml object.</param>
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same attribute names, "name" and "basedOn", are passed for each of the three
			// XPath selections: selection, tab and view parameters.
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, @"//selection/parameters/parameter", "name", "basedOn");

			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, @"//tab/parameters/parameter", "name", "basedOn");

			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, @"//view/parameters/parameter", "name", "basedOn");
		}

		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// Creating the attribute through the owner document lets it be appended to this node.
			// Append replaces an existing attribute of the same name, so calling this again
			// updates the value instead of duplicating it.
			XmlAttribute newAttribute = (XmlAttribute)currentNode.OwnerDocument.CreateAttribute(attributeName);
			newAttribute.Value = attributeValue;
			currentNode.Attributes.Append(newAttribute);
		}
		
		public string AfterNavigationValue(XmlNode instanceNode, string property){
				// ToLower makes the match case-insensitive, so "Go To View" returns
				// "EntityManager". Values that match neither phrase are returned exactly as
				// stored, keeping their casing. The attribute must exist on the node.
				if(((string)instanceNode.Attributes[property].Value).ToLower().Equals("go to view"))
					return "EntityManager";

				if(((string)instanceNode.Attributes[property].Value).ToLower().Equals("continue in transaction"))
					return "Return to Caller";
			return (string)instanceNode.Attributes[property].Value;
		}

		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// This comparison is exact and case-sensitive. Values other than these two legacy
			// settings are left as they are.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			else if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				// Only the "Do not update" case logs a warning, because there the change alters
				// behaviour rather than just renaming a style.
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			UpdateAttributeInAllInstanceFiles(transactionNode, "name", "transaction");

			// The transaction attribute is rewritten before the second
			// UpdateAttributeInAllInstanceFiles call, so that call sees the KB name rather than
			// the earlier one.
			if (mainTransactionInKBName != mainTransactionName)
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}
			UpdateAttributeInAllInstanceFiles(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);

			// Runs after the mapping above, so the transaction receives "Apply ES Style" for both
			// legacy values. generateSlotsForFK is copied verbatim, and every attribute read here
			// must exist on the instance node.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			// The three after-navigation settings are translated through AfterNavigationValue
			// before being copied onto the transaction node.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode,("afterInsert")));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode,"afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode,"afterDelete"));

			UpdateParameters(transactionNode, "parameters");
		}
	}
}
