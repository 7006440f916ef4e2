/*
 * Rewrites a pattern instance XML document in place during import. ReplaceUDPCondition appends an
 * explicit comparison to conditions that consist only of a udp(...) call, on several element
 * kinds. AddEntityManager inserts a default entityManager element when the document has none.
 * ConverParameters hands parameter nodes to FixVariableBasedOnProperty. AfterNavigationValue maps
 * two navigation phrases to new values without changing the document. The methods share no state
 * beyond the document passed in, and none requires another to run first.
 */
using System;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Udm.Framework;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// For each actionInCombo, action and modes element, the condition is trimmed and tested
        /// against two patterns: a bare udp(...) call, or a call qualified by an identifier that
        /// starts with a letter, such as Obj.udp(&amp;Id). A match becomes an explicit comparison,
        /// for example "Obj.udp(&amp;Id) = K2BBoolean.True". "Not udp(x)" does not match, because a
        /// space follows "Not" where ".udp" is required.
        /// </summary>
        public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string a;
			
			foreach (var e in (instanceFile.SelectNodes("//actionInCombo")))
			{
				var node = (XmlNode)e;
				// Each selected element must carry a condition attribute, because this lookup is
				// not guarded, unlike the tab attributes below.
				a = node.Attributes["condition"].Value;
				a = a.Trim();

				switch (a)
				{
					case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
					case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
						// The suffix is added to the stored value, not the trimmed copy, so any
						// whitespace around the original text stays in place.
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
						break;
				}
			}
			foreach (var e in (instanceFile.SelectNodes("//action")))
			{
				var node = (XmlNode)e;
				a = node.Attributes["condition"].Value;
				a = a.Trim();

				switch (a)
				{
					case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
					case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
						break;
				}
			}
			a = "";

			a = "";
			foreach (var e in (instanceFile.SelectNodes("//modes")))
			{
				var node = (XmlNode)e;
				a = node.Attributes["condition"].Value;
				a = a.Trim();

				switch (a)
				{
					case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
					case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
						node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
						break;
				}
			}
			
			// Tab elements can carry up to five condition attributes. Each one sits in its own
			// try, so a missing attribute skips only that attribute and processing moves on to the
			// next.
			foreach (var e in (instanceFile.SelectNodes("//tab")))
			{
				var node = (XmlNode)e;
				try
				{
					a = node.Attributes["InsertCondition"].Value;
					a = a.Trim();


					switch (a)
					{
						case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
						case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
							node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
							break;
					}
				}
				catch (Exception)
				{
				}
				try
				{
					a = node.Attributes["UpdateCondition"].Value;
					
					a = a.Trim();

					switch (a)
					{
						// The two cases are listed in the other order here, but they share one
						// body, so the result is the same.
						case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
						case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
							node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
							break;
					}
				}
				catch (Exception)
				{
				}
				try
				{
					a = node.Attributes["DeleteCondition"].Value;
					a = a.Trim();


					switch (a)
					{
						case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
						case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
							node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
							break;
					}
				}
				catch (Exception)
				{
				}
				try
				{
					a = node.Attributes["DisplayCondition"].Value;
					a = a.Trim();


					switch (a)
					{
						case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
						case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
							node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
							break;
					}
				}
				catch (Exception)
				{
				}
				try
				{
					a = node.Attributes["ReportCondition"].Value;
					a = a.Trim();


					switch (a)
					{
						case string w when Regex.IsMatch(w, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$"):
						case string w1 when Regex.IsMatch(w1, @"^udp\(.*\)\s*$"):
							node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
							break;
					}
				}
				catch (Exception)
				{
				}
			}
		}


		/// <summary>
		/// Runs only when no entityManager element exists anywhere in the document, so calling it
		/// again adds nothing.
		/// </summary>
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string parameterInfo;

			// Verify if this object already has an EntityManager
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				parameterInfo = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// The first transaction element's name keeps only the text after its last colon
				// and then loses its final character, so "x:Name!" gives "Name". With no colon the
				// whole name is kept before the trim, and an empty remainder makes Remove throw.
				parameterInfo = parameterInfo.Substring(parameterInfo.LastIndexOf(':') + 1);
				parameterInfo = parameterInfo.Remove(parameterInfo.Length - 1);

				// The new element is appended to the first instance element in document order.
				var component = instanceFile.DocumentElement.SelectSingleNode("//instance");
				XmlNode objComponent = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute objName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				objName.Value = "<default>";
				XmlAttribute objCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				objCode.Value = "General";
				XmlAttribute objCode2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				objCode2.Value = "General";
				objComponent.Attributes.Append(objName);
				objComponent.Attributes.Append(objCode);
				objComponent.Attributes.Append(objCode2);


				// Builds entityManager > components > general, where general has name "<default>"
				// and code and description "General". The extracted name becomes the caption and
				// the description.
				var EntityManagerNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode componentsNode = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				componentsNode.AppendChild(objComponent);
				EntityManagerNode.AppendChild(componentsNode);

				XmlAttribute Attribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				Attribute.Value = "<default>";
				XmlAttribute BackToWorkWith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				BackToWorkWith.Value = "True";
				XmlAttribute masterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				masterPage.Value = "<default>";
				XmlAttribute caption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				caption.Value = parameterInfo;
				XmlAttribute description = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				description.Value = parameterInfo;
				EntityManagerNode.Attributes.Append(Attribute);
				EntityManagerNode.Attributes.Append(BackToWorkWith);
				EntityManagerNode.Attributes.Append(masterPage);
				EntityManagerNode.Attributes.Append(caption);
				EntityManagerNode.Attributes.Append(description);

				component.AppendChild(EntityManagerNode);
			}
		}


		public void ConverParameters(XmlDocument instanceFile)
        {
			// The same fix runs for parameters under selection, tab and view, each using the name
			// and basedOn attributes.
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");

		}

		/// <summary>
		/// Sets the value of an attribute the node already has. It never creates one, so a missing
		/// attribute leads to a null reference on the assignment.
		/// </summary>
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
			XmlAttribute xmlAttribute=currentNode.Attributes[attributeName];
			xmlAttribute.Value = attributeValue;
			currentNode.Attributes.Append(xmlAttribute);
		}

		public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
			// The comparison is on the trimmed value and is exact and case-sensitive. Any other
			// value is returned as stored, untrimmed.
			if (instanceNode.Attributes[property].Value.Trim().Equals("go to view")) return "EntityManager";
			if (instanceNode.Attributes[property].Value.Trim().Equals("continue in transaction")) return "Return to Caller";
			return instanceNode.Attributes[property].Value;
		}
	}

}
