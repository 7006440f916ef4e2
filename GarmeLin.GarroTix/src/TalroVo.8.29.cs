/*
 * Converts a pattern instance XML document in place, with each public method handling one part of
 * the conversion and none of them keeping state in fields. Conditions that are a bare udp(...)
 * call get an explicit " = K2BBoolean.True" comparison. A default entityManager element is added
 * when the document has none, and parameter nodes go through the inherited based-on fixup.
 * Transaction properties are normalized on the instance node and then copied onto a transaction
 * element. Attribute lookups assume the attribute exists, except for the modes conditions, which
 * tolerate a missing one.
 */
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string condition = "";
			// Each matched tab must carry a condition attribute. A missing one makes the indexer
			// return null, and the NullReferenceException leaves the method with earlier nodes
			// already changed; the action and actionInCombo loops below behave the same way.
			var tabNodes = instanceFile.SelectNodes("//tab");
			foreach(XmlNode tab in tabNodes)
			{
				condition = (string)tab.Attributes["condition"].Value;
				condition = condition.Trim();
				// The first pattern takes a call on a name starting with a letter, such as
				// "Cust.udp(&Id)". The second takes a bare "udp(...)". Both require the trimmed
				// text to end at the closing parenthesis, so an already converted "Cust.udp(&Id) =
				// K2BBoolean.True" no longer matches and a second run appends nothing.
				if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					// The suffix goes onto the stored, untrimmed value, so surrounding spaces
					// survive: " A.udp(1) " becomes " A.udp(1)  = K2BBoolean.True".
					tab.Attributes["condition"].Value = ((string)tab.Attributes["condition"].Value + " = K2BBoolean.True");
				}
			}
			var actionNodes = instanceFile.SelectNodes("//action");
			foreach(XmlNode actionNode in actionNodes)
			{
				condition = (string)actionNode.Attributes["condition"].Value;
				condition = condition.Trim();
				if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					actionNode.Attributes["condition"].Value = ((string)actionNode.Attributes["condition"].Value + " = K2BBoolean.True");
				}
			}
			condition = "";
			var actionInComboNodes = instanceFile.SelectNodes("//actionInCombo");
			foreach(XmlNode actionNode in actionInComboNodes)
			{
				condition = (string)actionNode.Attributes["condition"].Value;
				condition = condition.Trim();
				if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
				{
					actionNode.Attributes["condition"].Value = ((string)actionNode.Attributes["condition"].Value + " = K2BBoolean.True");
				}
			}
			condition = "";
			var modesNodes = instanceFile.SelectNodes("//modes");
			foreach(XmlNode modes in modesNodes)
			{
				// Each of the five modes attributes is optional. A missing one throws inside its
				// own try and is skipped, so the remaining conditions on the same node are still
				// checked.
				try
				{
					condition = (string)modes.Attributes["InsertCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["InsertCondition"].Value = ((string)modes.Attributes["InsertCondition"].Value + " = K2BBoolean.True");
					}
				}
				catch(Exception) { }
				try
				{
					condition = (string)modes.Attributes["UpdateCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["UpdateCondition"].Value = ((string)modes.Attributes["UpdateCondition"].Value + " = K2BBoolean.True");
					}
				}
				catch(Exception) { }
				try
				{
					condition = (string)modes.Attributes["DeleteCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["DeleteCondition"].Value = ((string)modes.Attributes["DeleteCondition"].Value + " = K2BBoolean.True");
					}
				}
				catch(Exception) { }
				try
				{
					condition = (string)modes.Attributes["DisplayCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["DisplayCondition"].Value = ((string)modes.Attributes["DisplayCondition"].Value + " = K2BBoolean.True");
					}
				}
				catch(Exception) { }
				try
				{
					condition = (string)modes.Attributes["ReportCondition"].Value;
					condition = condition.Trim();
					if(Regex.IsMatch(condition, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(condition, @"^udp\(.*\)\s*$"))
					{
						modes.Attributes["ReportCondition"].Value = ((string)modes.Attributes["ReportCondition"].Value + " = K2BBoolean.True");
					}
				}
				catch(Exception) { }
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// Nothing is added when an entityManager element exists anywhere in the document, so
			// repeated calls add at most one.
			if(instanceFile.SelectSingleNode("//entityManager") == null)
			{
				// Requires a transaction element with a name attribute and an instance element;
				// otherwise a NullReferenceException is thrown before anything is built.
				var transaction = (string)instanceFile.SelectSingleNode("//transaction").Attributes["name"].Value;
				// Keeps the text after the first colon and then drops the last character, so
				// "ab:Cust." gives "Cust." and then "Cust". Without a colon, IndexOf gives -1 and
				// only the last character is dropped. A name ending right after the colon leaves
				// an empty string, and Remove(-1) throws ArgumentOutOfRangeException.
				transaction = transaction.Substring(transaction.IndexOf(':') + 1);
				transaction = transaction.Remove(transaction.Length - 1);
				XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
				// The general element becomes the only child of components, with fixed name, code
				// and description values.
				XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute nameAttributeG = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				nameAttributeG.Value = "<default>";
				XmlAttribute codeAttributeG = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				codeAttributeG.Value = "General";
				XmlAttribute descriptionAttributeG = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				descriptionAttributeG.Value = "General";
				general.Attributes.Append(nameAttributeG);
				general.Attributes.Append(codeAttributeG);
				general.Attributes.Append(descriptionAttributeG);
				XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				components.AppendChild(general);
				entityManager.AppendChild(components);
				XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				nameAttribute.Value = "<default>";
				XmlAttribute backToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				backToWorkWithAttribute.Value = "True";
				XmlAttribute masterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				masterPageAttribute.Value = "<default>";
				XmlAttribute captionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				captionAttribute.Value = transaction;
				XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				descriptionAttribute.Value = transaction;
				entityManager.Attributes.Append(nameAttribute);
				entityManager.Attributes.Append(backToWorkWithAttribute);
				entityManager.Attributes.Append(masterPageAttribute);
				entityManager.Attributes.Append(captionAttribute);
				entityManager.Attributes.Append(descriptionAttribute);
				// The new subtree is attached as the last child of the first instance element,
				// with caption and description set to the trimmed transaction name.
				instanceNode.AppendChild(entityManager);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// All three XPaths start with "//", so they search the whole document whatever context
			// node is passed. The name and basedOn attribute names go to the inherited helper
			// unchanged.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// The attribute is created by the node's owner document so it can be attached, which
			// needs currentNode to be an element. XmlAttributeCollection.Append removes an
			// existing attribute of the same name and adds the new one at the end.
			XmlAttribute atributeToAppend = currentNode.OwnerDocument.CreateAttribute(attributeName);
			atributeToAppend.Value = attributeValue;
			currentNode.Attributes.Append(atributeToAppend);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is lowercased, so "Go To View" also maps. Other values come back
			// unchanged with their original casing. A missing attribute throws a
			// NullReferenceException.
			if(instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			if(instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			return (string)instanceNode.Attributes[property].Value;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// The comparisons are exact and case-sensitive. Both legacy settings end as "Apply ES
			// Style", but only the "Do not update" change is logged as a warning on the
			// transaction node.
			if(instanceNode.Attributes["updateTransaction"].Value == @"Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = @"Apply ES Style";
			}
			if(instanceNode.Attributes["updateTransaction"].Value == @"Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = @"Apply ES Style";
				LogInstanceWarning(transactionNode, @"Update transaction property changed from Do not update to Apply ES Style.");
			}
			SetWithPropertyName(transactionNode, "name", @"transaction");
			AppendPropertyByNameToTransactionNode(transactionNode, @"transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			// Runs after the normalization above, so the transaction node receives the rewritten
			// updateTransaction value, not the original one.
			AppendAttributeWithValue(transactionNode, "updateTransaction", (string)instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", (string)instanceNode.Attributes["generateSlotsForFK"].Value);
			// Each after* value passes through AfterNavigationValue, so "go to view" is stored as
			// "EntityManager" and "continue in transaction" as "Return to Caller".
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			AddLikeTemplateKB(transactionNode, @"parameters");
		}

	}
}
