/*
 * Rewrites a converted pattern instance XML document in place. PostConversionMain runs five passes
 * in a fixed order. Most passes select nodes by XPath and rewrite the InnerText of beginCode and
 * endCode children through chained string Replace calls. One pass prefixes the main transaction's
 * primary-key attribute names with "&" in entityManager event code. Another folds the
 * SetWebComponent sub into the LoadAllTabs sub. Separate public helpers rename reserved action
 * names and build a minimal entityManager element.
 */
using System;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Genexus.Common.Parts;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Replacements are ordinal substring replacements applied in sequence, so order matters.
		/// "RptControlExcel" must go before "RptControl", or it would become "ReportExcel" instead
		/// of "Export". The result is passed last to ToEvo3OrderConverter with ParserType.Events.
		/// </summary>
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string text = code.Replace("RptControlExcel", "Export");
			text = text.Replace("RptControl", "Report");
			text = text.Replace("K2BRefresh", "Refresh");
			text = text.Replace("NewControl", "Insert");
			text = text.Replace("Grid1", "Grid");
			text = text.Replace("PK2BLoadGridState", "K2BLoadGridState");
			text = text.Replace("K2BTransaccionContext", "K2BTrnContext");
			text = text.Replace("TopCompoment", "WebComponentTop");
			text = text.Replace("BottomCompoment", "WebComponentBottom");
			// The K2BPgmDesc rename applies only when the parent's local name is exactly
			// "workWith".
			if (parentNode.LocalName == "workWith")
			{
				text = text.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			foreach (string sDTName in sdtConvertedToDomain)
			{
				// Example: for a name MySdt, "&x = MySdt()" becomes "&x = ()".
				text = text.Replace(string.Format("{0}()", sDTName), "()");
			}
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				text = text.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}
			text = ToEvo3OrderConverter.ConvertCardalSourceToTilo(text, ParserType.Events);
			return text;
		}

		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			// This pass runs before the tabs merge, so SetWebComponent code copied into
			// LoadAllTabs already has its primary-key names prefixed.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement subCodeBySubName = GetSubCodeBySubName("LoadAllTabs", node);
				XmlElement subCodeBySubName2 = GetSubCodeBySubName("SetWebComponent", node);
				// An events node is changed only when both subs exist; otherwise it is left as is.
				if (subCodeBySubName == null || subCodeBySubName2 == null)
				{
					continue;
				}
				// beginCode and endCode are joined with no separator, and a missing part adds
				// nothing.
				string text = string.Empty;
				if (subCodeBySubName2["beginCode"] != null)
				{
					text += subCodeBySubName2["beginCode"].InnerText;
				}
				if (subCodeBySubName2["endCode"] != null)
				{
					text += subCodeBySubName2["endCode"].InnerText;
				}
				// SetWebComponent is removed only when LoadAllTabs has an endCode to receive its
				// code; otherwise both subs stay unchanged.
				if (subCodeBySubName["endCode"] != null)
				{
					subCodeBySubName["endCode"].InnerText = ParseExtendedTabsCode(subCodeBySubName["endCode"].InnerText, text);
					node.RemoveChild(subCodeBySubName2);
				}
			}
		}

		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode item in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode xmlNode = item.SelectSingleNode("attributes");
				// Only workWith or subWorkWith nodes with a direct "attributes" child are handled.
				if (xmlNode != null)
				{
					TransferNodeChildren(item, xmlNode, "page");
					TransferNodeChildren(item, xmlNode, "pageCount");
				}
			}
		}

		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement item in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (item["beginCode"] != null)
				{
					item["beginCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(item["beginCode"].InnerText);
				}
				if (item["endCode"] != null)
				{
					item["endCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(item["endCode"].InnerText);
				}
			}
		}

		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// For each primary-key attribute of the root level, double spaces are collapsed twice,
			// so four spaces become one. Every occurrence of the name then gets "&". The four
			// casings of "For Each Order &Name" are restored without the ampersand. Example with
			// key CustomerId: "&x = CustomerId" becomes "&x = &CustomerId", while "For each Order
			// CustomerId" ends as "For Each Order CustomerId".
			foreach (TransactionAttribute item in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
			{
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(item.Name, "&" + item.Name)
					.Replace("For Each Order &" + item.Name, "For Each Order " + item.Name)
					.Replace("for Each Order &" + item.Name, "For Each Order " + item.Name)
					.Replace("for each Order &" + item.Name, "For Each Order " + item.Name)
					.Replace("For each Order &" + item.Name, "For Each Order " + item.Name);
			}
			return value;
		}

		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting is on '\n' only, so any '\r' stays at line ends and is kept when rejoined.
			string[] obj = loadAllTabsCode.Split('\n');
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			string text = webComponentCode.Replace("&TabOption", "&Tab");
			// References to "Data.Object" in the web component code are pointed at
			// "&Tab.WebComponent".
			text = text.Replace("Data.Object", "&Tab.WebComponent");
			// Example: lines "&Tab = new()" and "&Tabs.Add(&Tab)" become "&Tab = new()", then the
			// link line, the component-type line and the web component code, then
			// "&Tabs.Add(&Tab)". Every Add line gets its own copy of the same code.
			for (int i = 0; i < obj.Length; i++)
			{
				// Before each "&Tabs.Add(" line, the tab's link placeholder, component type and
				// web component code are inserted. Leading whitespace is ignored, so indented
				// lines are matched too.
				if (obj[i].TrimStart().StartsWith("&Tabs.Add("))
				{
					baseCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");//usamos un placeholder para que pueda ser reemplazado con el valor adecuado en el contexto de entityManager
					baseCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					baseCollection.Add(text);
				}
				baseCollection.Add(obj[i]);
			}
			return string.Join("\n", baseCollection);
		}

		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first eventOrSub child whose type is "Sub" and whose name matches
			// exactly, or null when none does.
			foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
			{
				if (item["type"].InnerText == "Sub" && item["name"].InnerText == subName)
				{
					return item;
				}
			}
			return null;
		}

		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// The leading "//" searches the whole document, not only below instanceNode. Each
			// Insert, Update, Delete or Display action gets a "User" prefix, and its event code is
			// updated to match.
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				item.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(item, "Insert", "UserInsert");
			}
			foreach (XmlNode item2 in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				item2.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(item2, "Update", "UserUpdate");
			}
			foreach (XmlNode item3 in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				item3.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(item3, "Delete", "UserDelete");
			}
			foreach (XmlNode item4 in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				item4.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(item4, "Display", "UserDisplay");
			}
		}

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The events searched sit under the action's grandparent, beside the actions element.
			// The replace is a plain substring one, so "DoInsert" in code becomes "DoUserInsert".
			foreach (XmlElement item in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (item["beginCode"] != null)
				{
					item["beginCode"].InnerText = item["beginCode"].InnerText.Replace(oldName, newName);
				}
				if (item["endCode"] != null)
				{
					item["endCode"].InnerText = item["endCode"].InnerText.Replace(oldName, newName);
				}
			}
		}

		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode supplies only the owner document. The returned entityManager, holding
			// components/general with code and description both "General", is not attached, so the
			// caller must append it.
			XmlElement xmlElement = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement xmlElement2 = xmlElement.OwnerDocument.CreateElement("components");
			xmlElement.AppendChild(xmlElement2);
			XmlElement xmlElement3 = xmlElement2.OwnerDocument.CreateElement("general");
			xmlElement2.AppendChild(xmlElement3);
			xmlElement3.AppendChild(xmlElement3.OwnerDocument.CreateElement("code"));
			xmlElement3.AppendChild(xmlElement3.OwnerDocument.CreateElement("description"));
			xmlElement3["code"].InnerText = "General";
			xmlElement3["description"].InnerText = "General";
			return xmlElement;
		}
	}
}
