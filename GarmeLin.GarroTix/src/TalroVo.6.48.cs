/*
 * Rewrites a pattern instance XML document in place during import, through public steps that each
 * change the same XmlDocument. ReplaceUDPCondition appends " = K2BBoolean.True" to condition
 * attributes that are a bare udp(...) call. AddEntityManager inserts a default entityManager
 * element under instance when none exists yet. UpdateTransactionNodeProperties normalises
 * navigation and update values taken from the instance node and copies them onto a transaction
 * element. ConverParameters and parts of the transaction step hand their work to inherited
 * helpers; the class keeps no state of its own beyond the document passed in.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// Each tab, action and actionInCombo element needs a condition attribute, because
			// these loops have no try block around the call.
			foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				this.AppendTrueToUDPCondition(tabNode, "condition");
			}
			foreach (XmlNode actionNode in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				this.AppendTrueToUDPCondition(actionNode, "condition");
			}
			foreach (XmlNode actionInComboNode in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				this.AppendTrueToUDPCondition(actionInComboNode, "condition");
			}
			foreach (XmlNode modesNode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				// Each modes attribute is tried on its own, so a missing one throws inside the
				// helper and is swallowed while the remaining attributes are still processed.
				foreach (string attributeName in new string[] { "InsertCondition", "UpdateCondition", "DeleteCondition", "DisplayCondition", "ReportCondition" })
				{
					try
					{
						this.AppendTrueToUDPCondition(modesNode, attributeName);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void AppendTrueToUDPCondition(XmlNode node, string attributeName)
		{
			string text = node.Attributes[attributeName].Value;
			text = text.ToString();
			// "Customer.udp(&Id)" matches the first pattern and "udp(&Id) " the second, so both
			// get the suffix. "&A = udp(&B)" matches neither. A value already ending in
			// "K2BBoolean.True" no longer ends with ")", so running this twice does not append
			// twice.
			if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
			{
				node.Attributes[attributeName].Value = node.Attributes[attributeName].Value + " = K2BBoolean.True";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// Returns early if an entityManager element exists anywhere, so repeated calls add at
			// most one.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}
			// Keeps what follows the first ':' and then drops the final character, so
			// "x:Customer]" becomes "Customer". With no colon, IndexOf gives -1 and the whole
			// value is kept. Nothing after the colon makes Remove throw.
			string text = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			text = text.Substring(text.IndexOf(':') + 1);
			text = text.Remove(text.Length - 1);

			// The new element goes under the first instance element found, which must exist.
			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			XmlNode newChild = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute xmlAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			xmlAttribute.Value = "<default>";
			XmlAttribute xmlAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			xmlAttribute2.Value = "General";
			XmlAttribute xmlAttribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute3.Value = "General";
			newChild.Attributes.Append(xmlAttribute);
			newChild.Attributes.Append(xmlAttribute2);
			newChild.Attributes.Append(xmlAttribute3);
			// The tree built here is entityManager > components > general. The caption and
			// description come from the trimmed transaction name.
			XmlNode xmlNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode newChild2 = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			newChild2.AppendChild(newChild);
			xmlNode.AppendChild(newChild2);
			XmlAttribute xmlAttribute4 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			xmlAttribute4.Value = "<default>";
			XmlAttribute xmlAttribute5 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			xmlAttribute5.Value = "True";
			XmlAttribute xmlAttribute6 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			xmlAttribute6.Value = "<default>";
			XmlAttribute xmlAttribute7 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			xmlAttribute7.Value = text;
			XmlAttribute xmlAttribute8 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			xmlAttribute8.Value = text;
			xmlNode.Attributes.Append(xmlAttribute4);
			xmlNode.Attributes.Append(xmlAttribute5);
			xmlNode.Attributes.Append(xmlAttribute6);
			xmlNode.Attributes.Append(xmlAttribute7);
			xmlNode.Attributes.Append(xmlAttribute8);
			instanceNode.AppendChild(xmlNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same helper runs for selection, tab and view parameters, each time with the name
			// and basedOn attribute names.
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// XmlAttributeCollection.Append replaces any attribute of the same name, so this also
			// overwrites an existing value.
			XmlAttribute xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			currentNode.Attributes.Append(xmlAttribute);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// Matching ignores case. Values other than the two mapped ones are returned as
			// written.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			return (string)instanceNode.Attributes[property].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both "Apply K2BWW Style" and "Do not update" are rewritten on the instance node
			// itself to "Apply ES Style", but only the second logs a warning. The comparison is
			// case-sensitive.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			this.AddTransaction(transactionNode, "name", "transaction");
			this.GetSource(transactionNode, "transaction", ObjClass.Transaction);
			// This reads the value only after the rewrite above, so the transaction node gets the
			// normalised style.
			this.AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			this.AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
			this.AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
			this.AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
			this.AddParametersNode(transactionNode, "parameters");
		}
	}
}
