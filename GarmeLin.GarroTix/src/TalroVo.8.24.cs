/*
 * Rewrites a pattern instance XML document in place so that it fits the structure and values the
 * target pattern expects. One method appends " = K2BBoolean.True" to conditions that consist only
 * of a udp call. Another adds a default entityManager element when the document has none. Others
 * feed parameter and transaction nodes through inherited fix-up helpers. The class holds no
 * fields, so the only state shared between calls is the XmlDocument or the nodes passed in. Each
 * method edits those nodes directly and returns nothing, apart from the one that maps a navigation
 * value to a string.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import step that adds document-rewriting methods to the inherited PatternImportHelper, whose
	/// RenameAttribute, FixObjectReference, FixParameters, FixVariableBasedOnProperty and
	/// LogInstanceWarning it calls.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Replaces functions used as Condition to return K2BBoolean instead of boolean.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
            string text;                   

            text = "";
            // Search for udp used as conditions to add a =K2BBoolean.True
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//tab"))
            {
                // Each tab, action and actionInCombo element must carry a condition attribute: if
                // it is missing, Attributes returns null and the NullReferenceException is not
                // caught here, unlike the modes loop below.
                text = xmlNode.Attributes["condition"].Value;
                text = text.Trim();
                // The trimmed text must be a whole udp call, for example "udp(&Mode)"; the greedy
                // .* lets nested parentheses such as "udp(f(&A))" match.
                if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                {
                    // The suffix goes onto the untrimmed original value. A converted value such as
                    // "udp(&Mode) = K2BBoolean.True" no longer ends in ")", so neither pattern
                    // matches it again and a second run adds nothing.
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    // Covers a qualified call that starts with a letter and has no spaces before
                    // ".udp(", for example "Customer.udp(&Id)". The match is case-sensitive, so
                    // "Customer.UDP(&Id)" is left unchanged.
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            // Same two patterns and suffix as the tab loop, applied to the condition attribute of
            // every action element at any depth.
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//action"))
            {
                text = xmlNode.Attributes["condition"].Value;
                text = text.Trim();
                if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                {
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            text = "";
            // Same rules again for actionInCombo elements, so a combo action's condition is
            // rewritten like a plain action's.
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//actionInCombo"))
            {
                text = xmlNode.Attributes["condition"].Value;
                text = text.Trim();
                if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                {
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
                else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                {
                    xmlNode.Attributes["condition"].Value = xmlNode.Attributes["condition"].Value + " = K2BBoolean.True";
                }
            }
            text = "";
            // A modes element may hold any subset of the five condition attributes, so each one is
            // handled in its own try block.
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//modes"))
            {
                // procesar solo si tiene InsertCondition
                try
                {
                    // If InsertCondition is absent, Attributes returns null and the
                    // NullReferenceException is swallowed, so the loop moves on to UpdateCondition
                    // instead of abandoning the element.
                    text = xmlNode.Attributes["InsertCondition"].Value;
                    text = text.Trim();
                    if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                    {
                        xmlNode.Attributes["InsertCondition"].Value = xmlNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        xmlNode.Attributes["InsertCondition"].Value = xmlNode.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                // procesar solo si tiene UpdateCondition
                try
                {
                    text = xmlNode.Attributes["UpdateCondition"].Value;
                    text = text.Trim();
                    if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                    {
                        xmlNode.Attributes["UpdateCondition"].Value = xmlNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        xmlNode.Attributes["UpdateCondition"].Value = xmlNode.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                // procesar solo si tiene DeleteCondition
                try
                {
                    text = xmlNode.Attributes["DeleteCondition"].Value;
                    text = text.Trim();
                    if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                    {
                        xmlNode.Attributes["DeleteCondition"].Value = xmlNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        xmlNode.Attributes["DeleteCondition"].Value = xmlNode.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                // procesar solo si tiene DisplayCondition
                try
                {
                    text = xmlNode.Attributes["DisplayCondition"].Value;
                    text = text.Trim();
                    if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                    {
                        xmlNode.Attributes["DisplayCondition"].Value = xmlNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        xmlNode.Attributes["DisplayCondition"].Value = xmlNode.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
                // procesar solo si tiene ReportCondition
                try
                {
                    // ReportCondition is the last of the five attributes; any exception from any
                    // of them, not only a missing attribute, is silently ignored.
                    text = xmlNode.Attributes["ReportCondition"].Value;
                    text = text.Trim();
                    if (Regex.IsMatch(text, "^udp\\(.*\\)\\s*$"))
                    {
                        xmlNode.Attributes["ReportCondition"].Value = xmlNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                    else if (Regex.IsMatch(text, "^([a-z]|[A-Z])\\S*\\.udp\\(.*\\)$"))
                    {
                        xmlNode.Attributes["ReportCondition"].Value = xmlNode.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds an entity manager to instances that don't have one.
        /// </summary>
        /// <param name="instanceFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            string text;
            // The search covers the whole document, so an entityManager anywhere, even outside
            // instance, stops the method from adding a second one.
            if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
            {
                // A transaction element with a name attribute must exist, or this line throws. For
                // a name of "A:Customer}", Substring keeps "Customer}" and Remove drops the final
                // character, giving "Customer".
                text = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
                text = text.Substring(text.IndexOf(':') + 1);
                // With no ':' in the name, IndexOf returns -1 and Substring(0) keeps the whole
                // name, so only the last character is removed. If nothing is left after the colon,
                // Remove(-1) throws ArgumentOutOfRangeException.
                text = text.Remove(text.Length - 1);
                // The first instance element receives the new node; if none exists, root is null
                // and the AppendChild at the end throws.
                XmlNode root = instanceFile.SelectSingleNode("//instance");
                XmlNode xmlNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
                XmlAttribute xmlAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                // The value is assigned unescaped, and System.Xml escapes it when the document is
                // saved.
                xmlAttribute.Value = "<default>";
                XmlAttribute xmlAttribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                xmlAttribute2.Value = "General";
                XmlAttribute xmlAttribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                xmlAttribute3.Value = "General";
                xmlNode.Attributes.Append(xmlAttribute);
                xmlNode.Attributes.Append(xmlAttribute2);
                xmlNode.Attributes.Append(xmlAttribute3);
                // The tree built here is entityManager, holding components, holding general. The
                // stripped transaction name becomes both the caption and the description of
                // entityManager.
                XmlNode xmlNode2 = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
                XmlNode xmlNode3 = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                xmlNode3.AppendChild(xmlNode);
                xmlNode2.AppendChild(xmlNode3);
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
                xmlNode2.Attributes.Append(xmlAttribute4);
                xmlNode2.Attributes.Append(xmlAttribute5);
                xmlNode2.Attributes.Append(xmlAttribute6);
                xmlNode2.Attributes.Append(xmlAttribute7);
                xmlNode2.Attributes.Append(xmlAttribute8);
                // The new element becomes the last child of instance, after any existing children.
                root.AppendChild(xmlNode2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // The three paths start with "//", so parameter elements under selection, tab or view
            // are matched at any depth. Each call passes the same attribute pair, name and
            // basedOn.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute xmlAttribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
			// calling this twice on one node leaves only the latest value.
			currentNode.Attributes.Append(xmlAttribute);
		}

		/// <summary>
		/// Returns value for parameter for After Navigation if value of property is 
		/// continue in transaction or if it's go to view in 
		/// </summary>
		/// <param name="instanceNode"></param>
		/// <param name="property"></param>
		///<returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// ToLower makes the match case-insensitive, so "Go To View" yields "EntityManager" and
			// "CONTINUE IN TRANSACTION" yields "Return to Caller". The property attribute must
			// exist, or Value is read from null.
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
			{
				return "EntityManager";
			}
			else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
			{
				return "Return to Caller";
			}
			else
			{
				// Any other value, including one that differs only by extra spaces, is returned
				// unchanged with its original casing.
				return instanceNode.Attributes[property].Value;
			}
		}

        /// <summary>
		/// The method update transaction node properties according with the changes that must exist between K2BES and K2bWW.
		/// </summary>
		/// <param name="instanceNode">The xml node in the instance</param>
		/// <param name="transactionNode">The xml node in the pattern part</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
            // Both checks are exact, case-sensitive comparisons. This first mapping happens
            // silently, while the one below logs a warning.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            // Convertir Update transaction en last version siempre y cuando en la version anterior sea do not update
            if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                // The instance attribute itself is overwritten, so the converted value is what
                // gets copied onto transactionNode further down.
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            // The rename runs first, so FixObjectReference is handed the attribute under its new
            // name, transaction.
            RenameAttribute(transactionNode, "name", "transaction");
            FixObjectReference(transactionNode, "transaction", ObjClass.Transaction);
            // instanceNode must carry updateTransaction, generateSlotsForFK, afterInsert,
            // afterUpdate and afterDelete; if any is missing, reading it throws before the later
            // attributes are appended.
            AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            // The three after-navigation values pass through AfterNavigationValue, so "go to view"
            // becomes "EntityManager" and unknown values are copied as they are.
            AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
            AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
            AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
            // FixParameters runs last, once the transaction reference and copied attributes are
            // already in place on transactionNode.
            this.FixParameters(transactionNode, "parameters");
		}


	}
}
