/*
 * Rewrites a pattern instance XML document in place through separate public steps that share no
 * state. The steps append an explicit boolean comparison to conditions that are udp calls, add an
 * entityManager element built from the transaction name, and pass parameter nodes to an inherited
 * helper. They also copy the instance's transaction settings onto a transaction element, renaming
 * two navigation values. The methods read and write only the XmlNode and XmlDocument objects they
 * are given, plus helpers inherited from PatternImportHelper.
 */
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Adds no fields, so each method depends only on its arguments and on what the inherited
	/// helpers do.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// A condition matches when, after trimming, it is a bare udp(...) call or a name starting
		/// with a letter followed by .udp(...), ending with ')'. For example, "Obj.udp(&amp;A)"
		/// becomes "Obj.udp(&amp;A) = K2BBoolean.True". The text is appended to the untrimmed
		/// original, so its surrounding spaces are kept.
		/// </summary>
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string instanceString;
			instanceString = "";
			foreach (XmlNode actionInTabNodes in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				// Every tab, action and actionInCombo node must carry a condition attribute: a
				// missing one gives a null and throws here, because these three loops have no try.
				instanceString = actionInTabNodes.Attributes["condition"].Value;
				instanceString = instanceString.Trim();
				// The greedy ".*" also accepts "udp(a) and udp(b)", because that text still starts
				// with "udp(" and ends with ")".
				if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
					actionInTabNodes.Attributes["condition"].Value = (actionInTabNodes.Attributes["condition"].Value + " = K2BBoolean.True");
			}
			foreach (XmlNode actionsNodes in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				instanceString = actionsNodes.Attributes["condition"].Value;
				instanceString = instanceString.Trim();
				if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
					actionsNodes.Attributes["condition"].Value = (actionsNodes.Attributes["condition"].Value + " = K2BBoolean.True");
			}
			instanceString = "";
			foreach (XmlNode actionInCombosNode in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				instanceString = actionInCombosNode.Attributes["condition"].Value;
				instanceString = instanceString.Trim();
				if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
					actionInCombosNode.Attributes["condition"].Value = (actionInCombosNode.Attributes["condition"].Value + " = K2BBoolean.True");
			}
			instanceString = "";
			foreach (XmlNode modesNode in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				// Each of the five mode conditions has its own try, so a missing attribute is
				// skipped silently and the remaining ones are still checked.
				try
				{
					instanceString = modesNode.Attributes["InsertCondition"].Value;
					instanceString = instanceString.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["InsertCondition"].Value = (modesNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True");
				}
				catch (System.Exception) { }
				try
				{
					instanceString = modesNode.Attributes["UpdateCondition"].Value;
					instanceString = instanceString.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["UpdateCondition"].Value = (modesNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True");
				}
				catch (System.Exception) { }
				try
				{
					instanceString = modesNode.Attributes["DeleteCondition"].Value;
					instanceString = instanceString.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["DeleteCondition"].Value = (modesNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True");
				}
				catch (System.Exception) { }
				try
				{
					instanceString = modesNode.Attributes["DisplayCondition"].Value;
					instanceString = instanceString.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["DisplayCondition"].Value = (modesNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True");
				}
				catch (System.Exception) { }
				try
				{
					instanceString = modesNode.Attributes["ReportCondition"].Value;
					instanceString = instanceString.Trim();
					if (System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || System.Text.RegularExpressions.Regex.IsMatch(instanceString, @"^udp\(.*\)\s*$"))
						modesNode.Attributes["ReportCondition"].Value = (modesNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True");
				}
				catch (System.Exception) { }
			}
		}

		/// <summary>
		/// Returns at once if any entityManager element exists, so a second call leaves the
		/// document unchanged.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string entityComponentValue;
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
				return;

			// Requires a transaction element with a name attribute. Otherwise this throws.
			entityComponentValue = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			// Keeps the text after the first ':' and drops the final character: "X:Customer;"
			// gives "Customer". With no ':', IndexOf returns -1 and the whole name is kept before
			// the trim. If nothing follows the ':', Remove(-1) throws.
			entityComponentValue = entityComponentValue.Substring(entityComponentValue.IndexOf(':') + 1);
			entityComponentValue = entityComponentValue.Remove(entityComponentValue.Length - 1);

			// The first instance element in document order becomes the parent. If there is none,
			// the AppendChild call at the end fails.
			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");
			//<general name="&lt;default&gt;" code="General" description="General" />
			XmlNode component = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute newAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// Value is escaped on save, so the file stores "&lt;default&gt;" as in the comment
			// above.
			newAttribute.Value = "<default>";
			XmlAttribute newAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			newAttribute2.Value = "General";
			XmlAttribute newAttribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			newAttribute3.Value = "General";
			component.Attributes.Append(newAttribute);
			component.Attributes.Append(newAttribute2);
			component.Attributes.Append(newAttribute3);

			// Built fully in memory, holding the components/general child and five attributes, and
			// attached only in the last step. The derived name is used for both caption and
			// description.
			XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");

			XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			components.AppendChild(component);
			entityManager.AppendChild(components);

			XmlAttribute property = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			property.Value = "<default>";
			XmlAttribute property2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			property2.Value = "True";
			XmlAttribute property3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			property3.Value = "<default>";
			XmlAttribute property4 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			property4.Value = entityComponentValue;
			XmlAttribute property5 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			property5.Value = entityComponentValue;

			entityManager.Attributes.Append(property);
			entityManager.Attributes.Append(property2);
			entityManager.Attributes.Append(property3);
			entityManager.Attributes.Append(property4);
			entityManager.Attributes.Append(property5);

			// Appended as the last child of instance, after any existing children.
			instanceNode.AppendChild(entityManager);
		}


		/// <summary>
		/// The same inherited fix runs for parameter nodes under selection, tab and view, always
		/// with the attribute names "name" and "basedOn".
		/// </summary>
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//view/parameters/parameter", "name", "basedOn");
		}



		/// <summary>
		/// Creates the attribute through the node's owner document. XmlAttributeCollection.Append
		/// replaces any attribute of the same name, so repeated calls overwrite rather than
		/// duplicate.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute afterUpdateTransaction = currentNode.OwnerDocument.CreateAttribute(attributeName);
			afterUpdateTransaction.Value = attributeValue;
			currentNode.Attributes.Append(afterUpdateTransaction);
		}
		/// <summary>
		/// Compares case-insensitively: "Go To View" returns "EntityManager" and "continue in
		/// transaction" returns "Return to Caller". Any other value is returned unchanged, in its
		/// original case. A missing attribute throws.
		/// </summary>
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
			{
				return "EntityManager";
			}
			if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
			{
				return "Return to Caller";
			}
			return instanceNode.Attributes[property].Value;
		}

        /// <summary>
        /// Unlike AfterNavigationValue, these comparisons are case-sensitive. Both "Apply K2BWW
        /// Style" and "Do not update" become "Apply ES Style", but only the second logs a warning
        /// on the transaction node.
        /// </summary>
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			// Runs after the first rewrite. A value changed there is now "Apply ES Style", so it
			// cannot also reach this branch.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// Runs before the attributes are copied, so the inherited helpers see the node before
			// updateTransaction and the navigation attributes are added.
			SetProperty(transactionNode, "name", "transaction");
			SetPartWithProperties(transactionNode, "transaction", ObjClass.Transaction);
			// Reads the instance attribute after the rewrites above, so the transaction node gets
			// the converted style.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			// Copied without change. The instance node must carry generateSlotsForFK and the three
			// after* attributes, or these reads throw.
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			// Called last, after all attributes have been written to the transaction node.
			GetOrCreateNode(transactionNode, "parameters");
		}

	}
}
