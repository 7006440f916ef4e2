/*
 * Rewrites a pattern instance XML document in place so that older settings take the form used by
 * the newer pattern. ReplaceUDPCondition appends " = K2BBoolean.True" to condition attributes that
 * consist only of a udp call. AddEntityManager adds a default entityManager element when the
 * document has none. UpdateTransactionNodeProperties copies settings from an instance node onto a
 * transaction element, using AfterNavigationValue to translate navigation choices and
 * AppendAttributeWithValue to add each one. ConverParameters passes three parameter paths to
 * FixVariableBasedOnProperty.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(System.Xml.XmlDocument instanceFile)
		{
			string condition = "";
			IEnumerator enumerator;
			IDisposable disposable;
			XmlNode node;
			// The "//tab" query matches tab elements at any depth. The enumerator is disposed in
			// the finally block even if a node throws partway through.
			enumerator = ((IEnumerable)instanceFile.DocumentElement.SelectNodes("//tab")).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					node = (XmlNode)enumerator.Current;
					// Every matched tab must carry a condition attribute, because a missing one
					// makes Attributes["condition"] null and the Value read throws, ending the
					// whole method.
					condition = node.Attributes["condition"].Value;
					condition = condition.Trim();
					// The first pattern accepts a letter, any non-space characters, then ".udp("
					// and a final ")", as in "Customer.udp(&Id)". The second accepts text that
					// starts with "udp(" and ends with ")" plus optional spaces. "udp(&A) and &B >
					// 0" matches neither because it does not end in ")". "&F = udp(x)" also fails
					// because it starts with "&".
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						// The suffix goes onto the untrimmed value, so "udp(&A) " becomes "udp(&A)
						// = K2BBoolean.True". A second run leaves it alone because the value no
						// longer ends in ")".
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			enumerator = ((IEnumerable)instanceFile.DocumentElement.SelectNodes("//action")).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					node = (XmlNode)enumerator.Current;
					condition = node.Attributes["condition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			condition = "";
			enumerator = ((IEnumerable)instanceFile.DocumentElement.SelectNodes("//actionInCombo")).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					node = (XmlNode)enumerator.Current;
					condition = node.Attributes["condition"].Value;
					condition = condition.Trim();
					if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
					{
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			condition = "";
			enumerator = ((IEnumerable)instanceFile.DocumentElement.SelectNodes("//modes")).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					node = (XmlNode)enumerator.Current;
					// Each modes node is checked for these five condition attributes
					// independently.
					foreach (string attributeName in new string[] { "InsertCondition", "UpdateCondition", "DeleteCondition", "DisplayCondition", "ReportCondition" })
					{
						// A modes node lacking one of the attributes throws on the Value read
						// here. The empty catch skips that attribute and moves on to the next
						// name.
						try
						{
							condition = node.Attributes[attributeName].Value;
							condition = condition.Trim();
							if (Regex.IsMatch(condition, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$") || Regex.IsMatch(condition, "^udp\\(.*\\)\\s*$"))
							{
								node.Attributes[attributeName].Value = node.Attributes[attributeName].Value + " = K2BBoolean.True";
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			finally
			{
				disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(System.Xml.XmlDocument instanceFile)
		{
			string name = "";
			// Nothing is added when an entityManager element already exists anywhere in the
			// document, so calling this twice adds at most one.
			if ((instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null))
			{
				// The first transaction element must exist and have a name attribute, or this line
				// throws.
				name = (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction"))).Attributes["name"].Value;
				// Keeps the text after the last ':'. With no ':' LastIndexOf gives -1, so the
				// whole string is kept.
				name = name.Substring(name.LastIndexOf(':') + 1);
				// Drops the final character, so "x:Customer)" becomes "Customer". If nothing
				// follows the last ':', Remove(-1) throws ArgumentOutOfRangeException.
				name = name.Remove(name.Length - 1);
				// The new entityManager is appended to the first instance element. If there is
				// none, the AppendChild at the end throws.
				XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
				XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute generalNameAttr = instanceFile.CreateAttribute("name");
				generalNameAttr.Value = "<default>";
				XmlAttribute codeAttr = instanceFile.CreateAttribute("code");
				codeAttr.Value = "General";
				XmlAttribute descriptionAttr = instanceFile.CreateAttribute("description");
				descriptionAttr.Value = "General";
				generalNode.Attributes.Append(generalNameAttr);
				generalNode.Attributes.Append(codeAttr);
				generalNode.Attributes.Append(descriptionAttr);
				// The string node type "element" is parsed to XmlNodeType.Element, so this yields
				// an ordinary element.
				XmlNode entityManagerNode = instanceFile.CreateNode("element", "entityManager", "");
				XmlNode componentsNode = instanceFile.CreateNode("element", "components", "");
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);
				XmlAttribute entityManagerNameAttr = instanceFile.CreateAttribute("name");
				entityManagerNameAttr.Value = "<default>";
				XmlAttribute backToWorkWithAttr = instanceFile.CreateAttribute("backToWorkWith");
				backToWorkWithAttr.Value = "True";
				XmlAttribute masterPageAttr = instanceFile.CreateAttribute("masterPage");
				masterPageAttr.Value = "<default>";
				XmlAttribute entityManagerCaptionAttr = instanceFile.CreateAttribute("caption");
				entityManagerCaptionAttr.Value = name;
				XmlAttribute entityManagerDescriptionAttr = instanceFile.CreateAttribute("description");
				entityManagerDescriptionAttr.Value = name;
				entityManagerNode.Attributes.Append(entityManagerNameAttr);
				entityManagerNode.Attributes.Append(backToWorkWithAttr);
				entityManagerNode.Attributes.Append(masterPageAttr);
				entityManagerNode.Attributes.Append(entityManagerCaptionAttr);
				entityManagerNode.Attributes.Append(entityManagerDescriptionAttr);
				// Nothing is attached to the document until this call, so an exception earlier
				// leaves the document unchanged.
				instanceNode.AppendChild(entityManagerNode);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(System.Xml.XmlDocument instanceFile)
		{
			// The same name and basedOn attribute names are used for parameters under selection,
			// tab and view.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute;
			// The attribute is created by the node's own document so it can be appended to that
			// node. XmlAttributeCollection.Append replaces any attribute of the same name instead
			// of duplicating it.
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(System.Xml.XmlNode instanceNode, string property)
		{
			// ToLower makes these two checks case-insensitive. Any other value is returned
			// unchanged in its original casing.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
				return "EntityManager";
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
				return "Return to Caller";
			return instanceNode.Attributes[property].Value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(System.Xml.XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both checks are exact and case-sensitive, and both old values map to "Apply ES
			// Style". Only the "Do not update" case logs a warning on the transaction node.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			this.SetAttributeValue(transactionNode, "name", "transaction");
			this.ActivateAttribute(transactionNode, "transaction", ObjClass.Transaction);
			// This reads updateTransaction after the conversion above, so the transaction element
			// gets the converted value.
			this.AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			// The after-navigation attributes must exist on the instance node, since
			// AfterNavigationValue reads them without a null check.
			this.AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
			this.AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
			this.AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
			this.ReplaceParametersPattern(transactionNode, "parameters");
		}
	}
}
