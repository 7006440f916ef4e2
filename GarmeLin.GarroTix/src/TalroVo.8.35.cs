/*
 * Rewrites a pattern instance XML document in place while it is imported. One step appends " =
 * K2BBoolean.True" to conditions made only of a udp(...) call. Another adds a default
 * entityManager element when none exists. Parameter elements are passed to the inherited
 * FixVariableBasedOnProperty, and settings are copied from an instance node onto a transaction
 * element. The public methods share no fields. AppendAttributeWithValue and AfterNavigationValue
 * do the attribute writes and value mapping for UpdateTransactionNodeProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Works only on the XmlDocument or nodes passed in and holds no state of its own, so its
	/// methods can be called in any order on the same document.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			// One enumerator variable is reused for four node sets in turn, and each pass disposes
			// it in its own finally block before the next SelectNodes.
			IEnumerator nodes;
			string condition;
			condition = "";
			nodes = instanceFile.SelectNodes("//tab").GetEnumerator();
			try
			{
				while (nodes.MoveNext())
				{
					XmlNode commandNode = nodes.Current as XmlNode;
					// A tab without a condition attribute gives a null attribute, so .Value throws
					// and ends the whole method. Edits already made to earlier nodes stay in the
					// document.
					condition = (commandNode.Attributes["condition"].Value as string);
					condition = condition.Trim();
					// The first pattern needs a name starting with a letter, with no spaces, then
					// ".udp(" and parentheses that balance through a .NET balancing group; the
					// second is a bare "udp(...)" call. With "Att.udp(F(1))" the d stack is pushed
					// and popped once each, and (?(d)(?!)) then accepts because the stack is
					// empty.
					if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
					{
						// The suffix goes onto the stored value, not the trimmed copy.
						// "Att.udp(F(1))" becomes "Att.udp(F(1)) = K2BBoolean.True". On a second
						// run it no longer matches, because the pattern must end at the closing
						// parenthesis, so the suffix is never added twice.
						commandNode.Attributes["condition"].Value = commandNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				if (nodes is IDisposable)
				{
					(nodes as IDisposable).Dispose();
				}
			}
			// Same rewrite for action nodes, with the same unhandled failure when the condition
			// attribute is missing.
			nodes = instanceFile.SelectNodes("//action").GetEnumerator();
			try
			{
				while (nodes.MoveNext())
				{
					XmlNode commandNode = nodes.Current as XmlNode;
					condition = (commandNode.Attributes["condition"].Value as string);
					condition = condition.Trim();
					if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
					{
						commandNode.Attributes["condition"].Value = commandNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				if (nodes is IDisposable)
				{
					(nodes as IDisposable).Dispose();
				}
			}
			condition = "";
			// Same rewrite for actionInCombo nodes.
			nodes = instanceFile.SelectNodes("//actionInCombo").GetEnumerator();
			try
			{
				while (nodes.MoveNext())
				{
					XmlNode commandNode = nodes.Current as XmlNode;
					condition = (commandNode.Attributes["condition"].Value as string);
					condition = condition.Trim();
					if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
					{
						commandNode.Attributes["condition"].Value = commandNode.Attributes["condition"].Value + " = K2BBoolean.True";
					}
				}
			}
			finally
			{
				if (nodes is IDisposable)
				{
					(nodes as IDisposable).Dispose();
				}
			}
			condition = "";
			// A modes node carries five separate condition attributes. Each one is checked in its
			// own try block, so a missing attribute is skipped and the other four are still
			// handled.
			nodes = instanceFile.SelectNodes("//modes").GetEnumerator();
			try
			{
				while (nodes.MoveNext())
				{
					XmlNode commandNode = nodes.Current as XmlNode;
					// The empty catch also swallows any other exception thrown while this one
					// attribute is read or written.
					try
					{
						condition = (commandNode.Attributes["InsertCondition"].Value as string);
						condition = condition.Trim();
						if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
						{
							commandNode.Attributes["InsertCondition"].Value = commandNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (Exception)
					{
					}
					try
					{
						condition = (commandNode.Attributes["UpdateCondition"].Value as string);
						condition = condition.Trim();
						if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
						{
							commandNode.Attributes["UpdateCondition"].Value = commandNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (Exception)
					{
					}
					try
					{
						condition = (commandNode.Attributes["DeleteCondition"].Value as string);
						condition = condition.Trim();
						if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
						{
							commandNode.Attributes["DeleteCondition"].Value = commandNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (Exception)
					{
					}
					try
					{
						condition = (commandNode.Attributes["DisplayCondition"].Value as string);
						condition = condition.Trim();
						if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
						{
							commandNode.Attributes["DisplayCondition"].Value = commandNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (Exception)
					{
					}
					try
					{
						condition = (commandNode.Attributes["ReportCondition"].Value as string);
						condition = condition.Trim();
						if (new Regex("^([a-z]|[A-Z])\\S*\\.udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)$").IsMatch(condition) || new Regex("^udp\\((?>[^()]+|\\((?<d>)|\\)(?<-d>))*(?(d)(?!))\\)\\s*$").IsMatch(condition))
						{
							commandNode.Attributes["ReportCondition"].Value = commandNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
						}
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				if (nodes is IDisposable)
				{
					(nodes as IDisposable).Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption;
			// Looks anywhere in the document, so the element is added only when no entityManager
			// exists at any depth.
			if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				// Throws if no transaction element or no name attribute is present.
				caption = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first ':' and then drops the last character, so
				// "T:Order;" gives "Order". With no ':' IndexOf returns -1, the start becomes 0,
				// and only the last character is dropped. A name with nothing after the ':' leaves
				// an empty string, and Substring(0, -1) then throws.
				caption = caption.Substring(caption.IndexOf(':') + 1);
				caption = caption.Substring(0, caption.Length - 1);
				// The new element is added as the last child of the first instance element in
				// document order.
				XmlNode node = instanceFile.SelectSingleNode("//instance");
				XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute generalNameRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				// The value is set as text, so "<default>" is stored and serialised with its
				// angle brackets escaped.
				generalNameRemoveAttribute.Value = "<default>";
				XmlAttribute generalCodeRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
				generalCodeRemoveAttribute.Value = "General";
				XmlAttribute generalDescriptionRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				generalDescriptionRemoveAttribute.Value = "General";
				generalNode.Attributes.Append(generalNameRemoveAttribute);
				generalNode.Attributes.Append(generalCodeRemoveAttribute);
				generalNode.Attributes.Append(generalDescriptionRemoveAttribute);
				// Builds entityManager > components > general, with the general element carrying
				// name, code and description attributes.
				XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode componentsNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				componentsNode.AppendChild(generalNode);
				entityManagerNode.AppendChild(componentsNode);
				XmlAttribute entityNameRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				entityNameRemoveAttribute.Value = "<default>";
				XmlAttribute backToWorkWithRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
				backToWorkWithRemoveAttribute.Value = "True";
				XmlAttribute entityManagerMasterpageRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
				entityManagerMasterpageRemoveAttribute.Value = "<default>";
				XmlAttribute entityCaptionRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
				// The same trimmed transaction name is used for both caption and description.
				entityCaptionRemoveAttribute.Value = caption;
				XmlAttribute entityDescriptionRemoveAttribute = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				entityDescriptionRemoveAttribute.Value = caption;
				entityManagerNode.Attributes.Append(entityNameRemoveAttribute);
				entityManagerNode.Attributes.Append(backToWorkWithRemoveAttribute);
				entityManagerNode.Attributes.Append(entityManagerMasterpageRemoveAttribute);
				entityManagerNode.Attributes.Append(entityCaptionRemoveAttribute);
				entityManagerNode.Attributes.Append(entityDescriptionRemoveAttribute);
				node.AppendChild(entityManagerNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// All three calls pass the document element with the same attribute names, "name" and
			// "basedOn". Only the XPath differs, covering parameter elements under selection, tab
			// and view.
			FixVariableBasedOnProperty(instanceFile.DocumentElement as XmlElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement as XmlElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement as XmlElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute;
			// CreateAttribute uses the name with no namespace. Attributes is null for nodes that
			// are not elements, so only element nodes can be passed.
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName) as XmlAttribute;
			attribute.Value = attributeValue;
			// XmlAttributeCollection.Append replaces an existing attribute of the same name rather
			// than adding a duplicate.
			currentNode.Attributes.Append(attribute);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The match ignores case, so "Go To View" maps to "EntityManager". Any other value is
			// returned unchanged in its original casing. A missing attribute throws.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These checks match exact case, unlike AfterNavigationValue. Both listed values end
			// up as "Apply ES Style", and only the "Do not update" case logs a warning against the
			// transaction node.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				// This writes back to the instance node itself, so the caller's document keeps the
				// new value as well.
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			else if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			RenameAttribute(transactionNode, "name", "transaction");
			AddPropertyToNewTransactionNode(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			// Must run after the rewrite above so that the transaction element gets the mapped
			// value. A missing updateTransaction or generateSlotsForFK attribute on the instance
			// node throws here.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (instanceNode.Attributes["updateTransaction"].Value as string));
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (instanceNode.Attributes["generateSlotsForFK"].Value as string));
			// The three after* values go through AfterNavigationValue, so the old navigation texts
			// are replaced while any other value is copied unchanged.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			AddSectionNode(transactionNode, "parameters");
		}
	}
}
