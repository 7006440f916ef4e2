/*
 * Rewrites a pattern instance XML document in place during import. ReplaceUDPCondition turns bare
 * udp(...) conditions on tabs, actions, combo actions and modes into explicit comparisons with
 * K2BBoolean.True. AddEntityManager adds an entityManager element, with one general component,
 * under the instance when the document has none. UpdateTransactionNodeProperties moves
 * instance-level settings onto the transaction element, using AfterNavigationValue to map
 * navigation choices and AppendAttributeWithValue to write them. ConverParameters applies
 * FixVariableBasedOnProperty to three parameter lists.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Attributes;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{	
		/// <summary>
		/// Appends " = K2BBoolean.True" to the UDP Conditions of type [{udpname}.]udp({udpparameter})
		/// </summary>
		/// <param name="instanceFile"></param>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string value;
			// Matches a condition that starts with "udp(" and ends with ")", such as "udp(Flag)".
			// The value is trimmed first, so the trailing whitespace allowance never comes into
			// play.
			string nonAllowedUDPPattern = @"^udp\(.*\)\s*$";
			// Matches a prefixed call such as "Module.udp(Flag)": a letter, then any non-space
			// text, then ".udp(" and a final ")". "udp(Flag) and X" fails both patterns because it
			// does not end in ")".
			string UDPPattern = @"^([a-z]|[A-Z])\S*\.udp\(.*\)$";

			//Tab element
			foreach (XmlNode node in instanceFile.SelectNodes("//tab"))
			{
				// Every tab must carry a condition attribute, because a missing one throws out of
				// the method here. Unlike modes, there is no catch around this line.
				value = node.Attributes["condition"].Value.Trim();

				// The test uses the trimmed text, but the append uses the raw value. For "udp(A) "
				// the result is "udp(A)  = K2BBoolean.True".
				if (Regex.IsMatch(value, UDPPattern) || Regex.IsMatch(value, nonAllowedUDPPattern))
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			//Action element
			foreach (XmlNode node in instanceFile.SelectNodes("//action"))
			{
				value = node.Attributes["condition"].Value.Trim();

				if (Regex.IsMatch(value, UDPPattern) || Regex.IsMatch(value, nonAllowedUDPPattern))
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			//ActionInCombo element
			foreach (XmlNode node in instanceFile.SelectNodes("//actionInCombo"))
			{
				value = node.Attributes["condition"].Value.Trim();

				if (Regex.IsMatch(value, UDPPattern) || Regex.IsMatch(value, nonAllowedUDPPattern))
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
			}

			//Modes element
			foreach (XmlNode node in instanceFile.SelectNodes("//modes"))
			{
				string[] valueNames = new string[] { "InsertCondition", "UpdateCondition", "DeleteCondition", "DisplayCondition", "ReportCondition" };
				foreach (string valueName in valueNames)
				{
					// A mode that lacks one of these attributes throws a NullReferenceException,
					// which is swallowed here. The method then moves on to the next condition
					// name, so the other conditions on the same node are still processed.
					try
					{
						value = node.Attributes[valueName].Value.Trim();

						if (Regex.IsMatch(value, UDPPattern) || Regex.IsMatch(value, nonAllowedUDPPattern))
							node.Attributes[valueName].Value = node.Attributes[valueName].Value + " = K2BBoolean.True";
					}
					catch (Exception)
					{
						//Missing conditions are left as they are
					}
				}
			}
		}

		/// <summary>
		/// Adds an EntityManager component with default values when the instance has none.
		/// </summary>
		/// <param name="instanceFile"></param>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// The search covers the whole document, so any existing entityManager anywhere skips
			// the whole insertion.
			if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				// Requires a transaction element with a name attribute; without one this line
				// throws.
				string transactionNamePascalCase = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first ':'. With no ':' IndexOf returns -1, so the whole
				// name is kept.
				transactionNamePascalCase = transactionNamePascalCase.Substring(transactionNamePascalCase.IndexOf(':') + 1);
				// Drops the last character. For "X:Customer;" this gives "Customer". An empty
				// remainder makes Remove(-1) throw ArgumentOutOfRangeException.
				transactionNamePascalCase = transactionNamePascalCase.Remove(transactionNamePascalCase.Length - 1);

				// If no instance element exists, this is null and the AppendChild call at the end
				// throws.
				var instanceNode = instanceFile.SelectSingleNode(string.Format("//{0}", "instance"));
				XmlElement parentComponentElement = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "general", string.Empty);
				XmlAttribute parentCompNameAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", string.Empty);
				// Goes through the Value setter, so the text is escaped once when saved and is
				// read back as "<default>".
				parentCompNameAttr.Value = "<default>";

				XmlAttribute parentCompCodeAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", string.Empty);
				parentCompCodeAttr.Value = "General";

				XmlAttribute parentCompDescAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", string.Empty);
				parentCompDescAttr.Value = "General";

				// Attributes are serialized in the order they are appended, which here is name,
				// code, description.
				parentComponentElement.Attributes.Append(parentCompNameAttr);
				parentComponentElement.Attributes.Append(parentCompCodeAttr);
				parentComponentElement.Attributes.Append(parentCompDescAttr);

				// Builds the tree entityManager > components > general.
				XmlElement entityManagerElement = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", string.Empty);
				XmlElement componentsParentElement = (XmlElement)instanceFile.CreateNode(XmlNodeType.Element, "components", string.Empty);
				componentsParentElement.AppendChild(parentComponentElement);
				entityManagerElement.AppendChild(componentsParentElement);

				XmlAttribute entityManagerNameAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", string.Empty);
				entityManagerNameAttr.Value = "<default>";

				XmlAttribute entityManagerBackToWorkWithAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", string.Empty);
				entityManagerBackToWorkWithAttr.Value = "True";

				XmlAttribute entityManagerMasterPageAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", string.Empty);
				entityManagerMasterPageAttr.Value = "<default>";

				XmlAttribute entityManagerCaptionAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", string.Empty);
				// Caption and description both take the name derived above.
				entityManagerCaptionAttr.Value = transactionNamePascalCase;

				XmlAttribute entityManagerDescriptionAttr = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", string.Empty);
				entityManagerDescriptionAttr.Value = transactionNamePascalCase;

				entityManagerElement.Attributes.Append(entityManagerNameAttr);
				entityManagerElement.Attributes.Append(entityManagerBackToWorkWithAttr);
				entityManagerElement.Attributes.Append(entityManagerMasterPageAttr);
				entityManagerElement.Attributes.Append(entityManagerCaptionAttr);
				entityManagerElement.Attributes.Append(entityManagerDescriptionAttr);

				// The new element becomes the last child of the first instance element found.
				instanceNode.AppendChild(entityManagerElement);
			}
		}

		public void ConverParameters(XmlDocument instanceFile)
		{
			// Each XPath starts with "//", so it searches the whole document rather than only
			// below the root passed in.
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// Method allows the user to append a new attribute with a given value in any Xml node
		/// </summary>
		/// <param name="currentNode">Node in which the node should be appended</param>
		/// <param name="attributeName">Attribute that will be appended to the currentNode</param>
		/// <param name="attributeValue">Value of the appended attribute</param>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// The attribute is created in the node's own document, which Append requires. If an
			// attribute of the same name already exists, Append replaces it.
			XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		/// <summary>
		/// Method allows the user to get the return value after navigated in the transaction as entity manager import conversion
		/// </summary>
		/// <param name="instanceNode">Transaction instance node</param>
		/// <param name="property">Property name</param>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is case-insensitive through ToLower, so "Go To View" maps to
			// "EntityManager". Any other value is returned with its original casing, and a missing
			// attribute throws.
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
				return "EntityManager";
			else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
				return "Return to Caller";
			else
				return instanceNode.Attributes[property].Value;
		}

		/// <summary>
		/// Method allows the user update Transaction properties as the entity manager pattern import conversion
		/// </summary>
		/// <param name="instanceNode">Transaction instance node</param>
		/// <param name="transactionNode">Current node transaction element</param>
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These comparisons are exact and case-sensitive. Both values become "Apply ES Style",
			// only "Do not update" logs a warning, and other values are left as they are.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			else if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			// The rename must come first, because the next lines read and write the attribute
			// under its new name "transaction".
			RenameAttribute(transactionNode, "name", "transaction");

			// When these two names are equal, the transaction attribute is overwritten with
			// mainTransactionInKBName before its reference is fixed.
			if (mainTransactionInKBName.Equals(mainTransactionName))
			{
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;
			}

			FixObjectReference(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			// Copies the value after the style mapping above, so the transaction receives the
			// converted style.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// The three navigation settings pass through AfterNavigationValue; for example,
			// "Continue in transaction" becomes "Return to Caller".
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			FixParameters(transactionNode, "parameters");
		}
	}
}
