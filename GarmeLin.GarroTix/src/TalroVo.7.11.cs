/*
 * Rewrites a pattern instance XmlDocument in place while it is imported. Condition attributes that
 * hold only a udp(...) call get an explicit comparison appended. A default entityManager element
 * is added when the document has none. Transaction properties are copied from the instance node
 * onto a transaction element, with some values mapped to new ones. The methods share no state of
 * their own; UpdateTransactionNodeProperties builds on AppendAttributeWithValue and
 * AfterNavigationValue and reads the mainTransactionInKBName and mainTransactionName members.
 */
using System.Xml;

using System.Text.RegularExpressions;

using System;
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo :  Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		/// <summary>
		/// Scans action, tab and actionInCombo elements for their condition attribute, and modes
		/// elements for five condition attributes, appending " = K2BBoolean.True" where the trimmed
		/// text is a bare udp call. For example, "udp(X)" or "Obj.udp(X)" becomes "udp(X) =
		/// K2BBoolean.True".
		/// </summary>
		public void  ReplaceUDPCondition (System.Xml.XmlDocument instanceFile)
		{
			string logicalExpression = default(string);
			System.Xml.XmlNodeList conditionsList = instanceFile.SelectNodes("//action");
			foreach (System.Xml.XmlNode condition  in  conditionsList)
			{
				// An action element without a condition attribute makes the indexer yield null, so
				// reading InnerText throws and the exception leaves this method; only the modes
				// loop catches such failures.
				logicalExpression = condition.Attributes["condition"].InnerText.Trim();
				//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
				if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
				{
					// The suffix goes onto the untrimmed original text. A value that was already
					// converted ends in "True" rather than ")", so neither pattern matches it and
					// a second run leaves it unchanged.
					condition.Attributes["condition"].InnerText = (condition.Attributes["condition"].InnerText + " = K2BBoolean.True");
				}
			}
			
			conditionsList = instanceFile.SelectNodes("//tab");
			foreach (System.Xml.XmlNode condition  in  conditionsList)
			{
				logicalExpression = condition.Attributes["condition"].InnerText.Trim();
				//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
				if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
				{
					condition.Attributes["condition"].InnerText = (condition.Attributes["condition"].InnerText + " = K2BBoolean.True");
				}
			}
			
			conditionsList = instanceFile.SelectNodes("//actionInCombo");
			foreach (System.Xml.XmlNode condition  in  conditionsList)
			{
				logicalExpression = "";
				
				logicalExpression = condition.Attributes["condition"].InnerText.Trim();
				//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
				if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
				{
					condition.Attributes["condition"].InnerText = (condition.Attributes["condition"].InnerText + " = K2BBoolean.True");
				}
			}
			
			// Each modes attribute sits in its own try block, so a missing attribute skips only
			// that one and the rest are still checked.
			conditionsList = instanceFile.SelectNodes("//modes");
			foreach (System.Xml.XmlNode condition  in  conditionsList)
			{
				try
				{
					logicalExpression = "";
					
					logicalExpression = condition.Attributes["InsertCondition"].InnerText.Trim();
					//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
					if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
					{
						condition.Attributes["InsertCondition"].InnerText = (condition.Attributes["InsertCondition"].InnerText + " = K2BBoolean.True");
					}
				}
				catch (Exception ex)
				{
				}
				try
				{
					logicalExpression = "";
					
					logicalExpression = condition.Attributes["UpdateCondition"].InnerText.Trim();
					//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
					if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
					{
						condition.Attributes["UpdateCondition"].InnerText = (condition.Attributes["UpdateCondition"].InnerText + " = K2BBoolean.True");
					}
				}
				catch (Exception ex)
				{
				}
				try
				{
					logicalExpression = "";
					
					logicalExpression = condition.Attributes["DeleteCondition"].InnerText.Trim();
					//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
					if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
					{
						condition.Attributes["DeleteCondition"].InnerText = (condition.Attributes["DeleteCondition"].InnerText + " = K2BBoolean.True");
					}
				}
				catch (Exception ex)
				{
				}
				try
				{
					logicalExpression = condition.Attributes["DisplayCondition"].InnerText.Trim();
					
					//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
					if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
					{
						condition.Attributes["DisplayCondition"].InnerText = (condition.Attributes["DisplayCondition"].InnerText + " = K2BBoolean.True");
					}
				}
				catch (Exception ex)
				{
				}
				try
				{
					logicalExpression = condition.Attributes["ReportCondition"].InnerText.Trim();
					//This is necessary when updating from ES 2.1.* to ES3+ because the Actions UDP were refactored in 3.0
					if ((Regex.IsMatch(logicalExpression, "^udp\\(.*\\)\\s*$")) || (Regex.IsMatch(logicalExpression, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$")))
					{
						condition.Attributes["ReportCondition"].InnerText = (condition.Attributes["ReportCondition"].InnerText + " = K2BBoolean.True");
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// Builds entityManager &gt; components &gt; general, with fixed attribute values, and
		/// appends it to the first instance element. Nothing happens if an entityManager element
		/// already exists anywhere in the document.
		/// </summary>
		public void  AddEntityManager (System.Xml.XmlDocument instanceFile)
		{
			string transactionName = default(string);
			
			if ((instanceFile.SelectSingleNode((string.Format("//{0}", "entityManager")) )== null))
			{
				// Throws if the document has no transaction element or that element has no name
				// attribute.
				transactionName = instanceFile.SelectSingleNode((string.Format("//{0}", "transaction"))).Attributes["name"].InnerText;
				// Keeps the text after the first ':'. With no ':', IndexOf gives -1, so the start
				// index is 0 and the whole name is kept.
				transactionName = transactionName.Substring(transactionName.IndexOf(':') + 1);
				// Drops the last character. For example, "ab:Cd)" becomes "Cd)" after the previous
				// step and "Cd" here. Empty text at this point makes Remove throw.
				transactionName = transactionName.Remove(transactionName.Length - 1);
				System.Xml.XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
				System.Xml.XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				System.Xml.XmlAttribute builderCaption = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				// This text is set through InnerText, so it is stored as a literal "<default>"
				// and escaped only when the document is written.
				builderCaption.InnerText = "<default>";
				System.Xml.XmlAttribute builderCode = instanceFile.CreateNode(XmlNodeType.Attribute, "code", "") as XmlAttribute;
				builderCode.InnerText = "General";
				System.Xml.XmlAttribute builderName = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				builderName.InnerText = "General";
				general.Attributes.Append(builderCaption);
				general.Attributes.Append(builderCode);
				general.Attributes.Append(builderName);
				System.Xml.XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				System.Xml.XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				components.AppendChild(general);
				entityManager.AppendChild(components);
				System.Xml.XmlAttribute name = instanceFile.CreateNode(XmlNodeType.Attribute, "name", "") as XmlAttribute;
				name.InnerText = "<default>";
				System.Xml.XmlAttribute backToWorkWith = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "") as XmlAttribute;
				backToWorkWith.InnerText = "True";
				System.Xml.XmlAttribute masterPage = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "") as XmlAttribute;
				masterPage.InnerText = "<default>";
				System.Xml.XmlAttribute caption = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "") as XmlAttribute;
				// The trimmed transaction name becomes both the caption and the description of the
				// new entityManager.
				caption.InnerText = transactionName;
				System.Xml.XmlAttribute description = instanceFile.CreateNode(XmlNodeType.Attribute, "description", "") as XmlAttribute;
				description.InnerText = transactionName;
				entityManager.Attributes.Append(name);
				entityManager.Attributes.Append(backToWorkWith);
				entityManager.Attributes.Append(masterPage);
				entityManager.Attributes.Append(caption);
				entityManager.Attributes.Append(description);
				instanceNode.AppendChild(entityManager);
			}
			
		}

		/// <summary>
		/// Runs the inherited FixVariableBasedOnProperty over parameters under tab, selection and
		/// view elements. It passes the root element, the XPath and the name and basedOn attribute
		/// names.
		/// </summary>
		public void  ConverParameters (System.Xml.XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		public void  AppendAttributeWithValue (System.Xml.XmlNode currentNode, string attributeName, string attributeValue)
		{
			System.Xml.XmlAttribute attribute = default(System.Xml.XmlAttribute);
			// The attribute is created by the node's owner document so it can be appended to this
			// node. If the node already has an attribute of that name, Append removes the old one
			// and adds this one at the end.
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			
			attribute.InnerText = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		/// <summary>
		/// Maps two legacy navigation values, compared without regard to case: "Go To View" gives
		/// "EntityManager" and "continue in transaction" gives "Return to Caller". Any other value
		/// is returned as stored, with its original case. A missing attribute throws.
		/// </summary>
		public string  AfterNavigationValue (System.Xml.XmlNode instanceNode, string property)
		{
			if ((instanceNode.Attributes[property].InnerText.ToLower().Equals("go to view")))
			{
				return "EntityManager";
			}
			else   if ((instanceNode.Attributes[property].InnerText.ToLower().Equals("continue in transaction")))
			{
				return "Return to Caller";
			}
			else
			{
				return instanceNode.Attributes[property].InnerText;
			}
			
		}

		/// <summary>
		/// Normalizes updateTransaction on the instance node first, then copies it and the other
		/// properties onto transactionNode. Both legacy values end up as "Apply ES Style"; only the
		/// "Do not update" case logs a warning against the transaction node.
		/// </summary>
		public void  UpdateTransactionNodeProperties (System.Xml.XmlNode instanceNode, System.Xml.XmlElement transactionNode)
		{
			// This comparison is exact and case-sensitive, unlike AfterNavigationValue.
			if ((instanceNode.Attributes["updateTransaction"].InnerText.Equals("Apply K2BWW Style")))
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
			}
			
			if ((instanceNode.Attributes["updateTransaction"].InnerText.Equals("Do not update")))
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			
			//Transaction 
			ImportAttributeValue(transactionNode, "name", "transaction");
			// When the two names are equal, this overwrites whatever ImportAttributeValue wrote
			// into the transaction attribute. It has to run before ImportObjectReference, which
			// reads that attribute.
			if ((mainTransactionInKBName.Equals(mainTransactionName)))
			{
				transactionNode.Attributes["transaction"].InnerText = mainTransactionInKBName;
			}
			ImportObjectReference(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			
			// Runs after the normalization above, so the transaction node receives the mapped
			// value and not the legacy one.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].InnerText);
			
			//Generate Arguments for Primary Key Foreign Keys
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].InnerText);
			
			// The three after* properties each pass through AfterNavigationValue, so legacy
			// wording is converted on the way across. Each one throws if the instance node lacks
			// that attribute.
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			ImportSubNode(transactionNode, "parameters");
		}
	}
}
