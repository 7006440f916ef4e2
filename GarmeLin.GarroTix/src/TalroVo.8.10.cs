/*
 * Converts a pattern instance XML document in place during import. UDP-style conditions get an
 * explicit boolean comparison, an entityManager element is added when one is missing, parameter
 * based-on references are passed to the inherited helper, and the transaction node gets settings
 * copied from the instance node with its navigation values renamed. Each public method is a
 * separate step that works on the nodes it is given. Apart from the inherited main-transaction
 * name fields read by UpdateTransactionNodeProperties, they share no state.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Diagnostics;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Language.PackageCfg;
using Artech.Packages.Patterns.ExtensionMethods;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Utils;
using Artech.Udm.Framework;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Progress;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Conversion steps built on PatternImportHelper, whose members (logging, attribute and
	/// object-reference helpers, main transaction names) are used here without being redefined.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Appends " = K2BBoolean.True" to conditions that are a bare UDP call, either
		/// "Name.udp(...)" starting with a letter or "udp(...)". A condition already ending in "=
		/// K2BBoolean.True" no longer ends with ")", so running this twice does not append the text
		/// again.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// FHB-1062 -  Change call to new UDP syntax.
			string condition = "";
			foreach (XmlNode genAttribute in instanceFile.SelectNodes("//tab"))
			{
				// Every tab node must carry a condition attribute, because indexing a missing one
				// yields null before .Value is read.
				condition = genAttribute.Attributes["condition"].Value;
				condition = condition.Trim();
				// The match runs on the trimmed text, but the suffix is added to the untrimmed
				// value. For example, " udp(&X) " matches and becomes " udp(&X)  =
				// K2BBoolean.True", while "&V.udp(1)" does not match because it does not start
				// with a letter.
				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					genAttribute.Attributes["condition"].Value = genAttribute.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			foreach (XmlNode genAttribute in instanceFile.SelectNodes("//action"))
			{
				condition = genAttribute.Attributes["condition"].Value;
				condition = condition.Trim();
				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					genAttribute.Attributes["condition"].Value = genAttribute.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			condition = "";
			foreach (XmlNode genAttribute in instanceFile.SelectNodes("//actionInCombo"))
			{
				condition = genAttribute.Attributes["condition"].Value;
				condition = condition.Trim();
				if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					genAttribute.Attributes["condition"].Value = genAttribute.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}

			condition = "";
			// Each of the five mode conditions is handled in its own try block. When an attribute
			// is missing, the exception is swallowed and the remaining conditions of that mode are
			// still processed.
			foreach (XmlNode mode in instanceFile.SelectNodes("//modes"))
			{
				try
				{
					condition = mode.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["InsertCondition"].Value = mode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) {; }

				try
				{
					condition = mode.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["UpdateCondition"].Value = mode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) {; }

				try
				{
					condition = mode.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["DeleteCondition"].Value = mode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) {; }

				try
				{
					condition = mode.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["DisplayCondition"].Value = mode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) {; }

				try
				{
					condition = mode.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						mode.Attributes["ReportCondition"].Value = mode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
				catch (Exception) {; }
			}
		}

		/// <summary>
		/// Builds an entityManager element with one "General" component and appends it under the
		/// instance element, using a caption taken from the transaction name.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption;
			// Returning early when an entityManager already exists keeps repeated runs from adding
			// a second one. The format call just yields "entityManager".
			if (instanceFile.SelectSingleNode("//" + string.Format("{0}", "entityManager")) != null)
				return;

			caption = instanceFile.SelectSingleNode("//" + string.Format("{0}", "transaction")).Attributes["name"].Value;
			// Keeps the text after the first ':' and then drops the final character. For example,
			// "a:Bc" becomes "Bc" and then "B". Without a ':', IndexOf returns -1, so the whole
			// name is kept before the last character is removed.
			caption = caption.Substring((caption.IndexOf(':')) + 1);
			caption = caption.Remove(caption.Length - 1);

			XmlNode instacesNode = instanceFile.SelectSingleNode("//instance");
			XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute name = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
			// This is set through Value, so the text is escaped when written; the saved attribute
			// reads back as "<default>".
			name.Value = "<default>";

			XmlAttribute code = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
			code.Value = "General";

			XmlAttribute description = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
			description.Value = "General";

			generalNode.Attributes.Append(name);
			generalNode.Attributes.Append(code);
			generalNode.Attributes.Append(description);

			XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			componentsNode.AppendChild(generalNode);
			entityManagerNode.AppendChild(componentsNode);


			XmlAttribute entManagerNameAttibute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
			entManagerNameAttibute.Value = "<default>";
			XmlAttribute backToWorkWithAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
			backToWorkWithAttribute.Value = "True";
			XmlAttribute masterpage = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
			masterpage.Value = "<default>";
			XmlAttribute entManagerCaption = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
			entManagerCaption.Value = caption;
			XmlAttribute entManagerDescription = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
			entManagerDescription.Value = caption;


			entityManagerNode.Attributes.Append(entManagerNameAttibute);
			entityManagerNode.Attributes.Append(backToWorkWithAttribute);
			entityManagerNode.Attributes.Append(masterpage);
			entityManagerNode.Attributes.Append(entManagerCaption);
			entityManagerNode.Attributes.Append(entManagerDescription);

			// The new element is added as the last child of the instance node.
			instacesNode.AppendChild(entityManagerNode);
		}

		/// <summary>
		/// Replaces the based on variable reference in parameters where exists.
		/// </summary>
		/// <param name="instanceFile"></param>
		public void ConverParameters(XmlDocument instanceFile)
		{
			//FHB-2117 GarroTix converter. Replace « _ » with « . » on 'Based on' property
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			// Uses the same name and basedOn attributes as the selection call, but for tab and
			// view parameters.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name rather
		/// than adding a duplicate.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute currentAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			currentAttribute.Value = attributeValue;
			currentNode.Attributes.Append(currentAttribute);
		}
		/// <summary>
		/// Comparison ignores case, so "Go To View" maps to "EntityManager" and "Continue in
		/// Transaction" maps to "Return to Caller". Any other value is returned unchanged, with its
		/// original casing.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
				return "EntityManager";
			else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
				return "Return to Caller";
			return instanceNode.Attributes[property].Value;
		}
		/// <summary>
		/// Updates updateTransaction on the instance node first, because that updated value is what
		/// gets copied onto the transaction node further down.
		/// </summary>
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These checks are case-sensitive. Both recognised values become "Apply ES Style", but
			// only "Do not update" logs a warning, since that change alters behaviour.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			else if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			SetAttributeProperty(transactionNode, "name", "transaction");

			// When the name found in the KB differs, the transaction attribute is overwritten
			// before FixObjectReference reads it.
			if (mainTransactionInKBName != mainTransactionName)
			{
				transactionNode.Attributes["transaction"].Value = this.mainTransactionInKBName;
			}

			FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);
			// generateSlotsForFK must exist on the instance node; the navigation values pass
			// through AfterNavigationValue so old wording is renamed.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			//Add parameters node
			AddChildNode(transactionNode, "parameters");
		}
	}
}
