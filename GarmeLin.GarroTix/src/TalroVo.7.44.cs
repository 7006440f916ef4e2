/*
 * Rewrites an XML pattern instance document in place during import. Conditions that are a bare udp
 * call get an explicit boolean comparison, a default entityManager element is added when the
 * document has none, and based-on parameters are passed to a shared conversion helper. The
 * transaction helper normalizes settings on the source instance node and copies them onto a
 * transaction element, mapping navigation values to their new wording along the way. The class
 * holds no fields, so each call works only on the nodes it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Language;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers;
using GarmeLin.WorkWithDevices;
using Artech.Genexus.Common;
using GarmeLin.GarroTix.Businesss;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common;
using LanviRa.Common.Structure;
using LanviRa.Resources.Strings;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// modifies a datum structure to complete the UDP conditions with a boolean comparison
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// condition is reused as scratch for every node. Only the trimmed copy is tested,
			// while the suffix is appended to the untrimmed attribute value.
			string condition = "";
			// Each tab, action and actionInCombo node must carry a condition attribute; there is
			// no guard here, so a missing one throws and ends the whole method.
			foreach (XmlNode tab in instanceFile.SelectNodes("//tab"))
			{
				condition = tab.Attributes["condition"].Value;
				condition = condition.Trim();
				// A node is kept only when its trimmed condition is a udp call. That is either a
				// name starting with a letter followed by .udp(...), e.g. "Trn.udp(X)", or a bare
				// "udp(...)". "&Ctx.udp(X)" starts with '&', so it is skipped.
				if (!Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") && !Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					continue;
				}
				// "Trn.udp(X)" becomes "Trn.udp(X) = K2BBoolean.True". The result no longer ends
				// in ')', so running the method again leaves it unchanged.
				tab.Attributes["condition"].Value = tab.Attributes["condition"].Value +  " = K2BBoolean.True";
			}

			// Action conditions follow the same test and suffix as tabs.
			foreach (XmlNode selectionAction in instanceFile.SelectNodes("//action"))
			{
				condition = selectionAction.Attributes["condition"].Value;
				condition = condition.Trim();
				if (!Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") && !Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					continue;
				}
				selectionAction.Attributes["condition"].Value = selectionAction.Attributes["condition"].Value +  " = K2BBoolean.True";
			}

			// actionInCombo conditions follow the same test and suffix as tabs.
			foreach (XmlNode actionInCombo in instanceFile.SelectNodes("//actionInCombo"))
			{
				condition = actionInCombo.Attributes["condition"].Value;
				condition = condition.Trim();
				if (!Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") && !Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
				{
					continue;
				}
				actionInCombo.Attributes["condition"].Value = actionInCombo.Attributes["condition"].Value +  " = K2BBoolean.True";
			}

			// Each modes node may hold up to five conditions. Each one sits in its own try, so a
			// missing attribute skips only that condition and the others are still processed.
			foreach (XmlNode modes in instanceFile.SelectNodes("//modes"))
			{
				try
				{
					condition = modes.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					// The test is the positive form of the one used above: the suffix is added
					// when either pattern matches.
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						modes.Attributes["InsertCondition"].Value = modes.Attributes["InsertCondition"].Value +  " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						modes.Attributes["UpdateCondition"].Value = modes.Attributes["UpdateCondition"].Value +  " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						modes.Attributes["DeleteCondition"].Value = modes.Attributes["DeleteCondition"].Value +  " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						modes.Attributes["DisplayCondition"].Value = modes.Attributes["DisplayCondition"].Value +  " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
				try
				{
					condition = modes.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						modes.Attributes["ReportCondition"].Value = modes.Attributes["ReportCondition"].Value +  " = K2BBoolean.True";
					}
				}
				catch (Exception)
				{
				}
			}
		}



		/// <summary>
		/// modifies a datum structure to add the transaction that must be grouped by the entityManager
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string transactionName = null;

			// If an entityManager element already exists anywhere, nothing is added, so repeated
			// calls create at most one.
			if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			// The name comes from the first transaction element. Everything up to and including
			// the first ':' is dropped, and so is the last character. For example, "a:Customer>"
			// gives "Customer"; with no ':' only the last character is removed.
			transactionName = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
			transactionName = transactionName.Remove(transactionName.Length - 1);
			// The new element is attached to the first instance element found.
			XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
			XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute generalNameAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// The value is set through the DOM, so the angle brackets are escaped when the
			// document is written.
			generalNameAttribute.Value = "<default>";
			XmlAttribute generalCodeAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			generalCodeAttribute.Value = "General";
			XmlAttribute generalDescriptionAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			generalDescriptionAttribute.Value = "General";
			generalNode.Attributes.Append(generalNameAttribute);
			generalNode.Attributes.Append(generalCodeAttribute);
			generalNode.Attributes.Append(generalDescriptionAttribute);
			// The resulting shape is entityManager > components > general, where general carries
			// the name "<default>" and the code and description "General".
			XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			componentsNode.AppendChild(generalNode);
			entityManagerNode.AppendChild(componentsNode);
			// name and masterPage are set to "<default>" and backToWorkWith to "True". caption and
			// description both get the transaction name derived above.
			XmlAttribute nameAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			nameAttribute.Value = "<default>";
			XmlAttribute backToWorkWithAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			backToWorkWithAttribute.Value = "True";
			XmlAttribute masterPageAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			masterPageAttribute.Value = "<default>";
			XmlAttribute captionAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			captionAttribute.Value =  transactionName;
			XmlAttribute descriptionAttribute = (XmlAttribute) instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			descriptionAttribute.Value =  transactionName;
			entityManagerNode.Attributes.Append(nameAttribute);
			entityManagerNode.Attributes.Append(backToWorkWithAttribute);
			entityManagerNode.Attributes.Append(masterPageAttribute);
			entityManagerNode.Attributes.Append(captionAttribute);
			entityManagerNode.Attributes.Append(descriptionAttribute);
			// Appended as the last child, after any existing children of instance.
			instanceNode.AppendChild(entityManagerNode);
		}


		/// <summary>
		/// modifies a datum structure to convert parameters in the structure that are based on other variables
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same element and basedOn attribute names are used for parameters under
			// selection, tab and view, in that order.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}


		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// The attribute is created by the node's own document so it can be appended to it. If
			// an attribute with the same name already exists, Append removes it and adds the new
			// one, so the call also works as an overwrite.
			var attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// Comparison is case-insensitive, so "Go To View" also maps to "EntityManager".
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
				return "EntityManager";

			// "continue in transaction" in any casing maps to "Return to Caller".
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
				return "Return to Caller";
			
			// Any other value is returned as written, with its original casing.
			return instanceNode.Attributes[property].Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// The source value is normalized on the instance node itself before it is copied
			// below. Both older styles end up as "Apply ES Style".
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			// Only the "Do not update" case logs a warning. The first branch never produces this
			// value, so at most one branch changes it.
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			this.WriteAttribute(transactionNode, "name", "transaction");
			this.SetChildTransactionAttributes(transactionNode, "transaction", ObjClass.Transaction);
			// Copies the updateTransaction value already normalized above. generateSlotsForFK is
			// copied unchanged and must exist on the instance node.
			AppendAttributeWithValue(transactionNode, "updateTransaction",  instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK",  instanceNode.Attributes["generateSlotsForFK"].Value);
			// The three after-action values go through AfterNavigationValue, so each of those
			// attributes must exist on the instance node.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			this.SetParameterAttributes(transactionNode, "parameters");
		}
	}
}
