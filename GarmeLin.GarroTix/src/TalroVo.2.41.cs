/*
 * Rewrites event code stored in the beginCode and endCode text of an XML pattern instance document
 * after conversion, changing the document in place. PostConversionMain runs the passes in a fixed
 * order: link conversion, a global user-code update, turning entity-manager key attributes into
 * variables, folding the SetWebComponent sub into LoadAllTabs, then the page and pageCount
 * attributes of workWith and subWorkWith nodes. Most rewriting is literal substring replacement,
 * so each pass sees text that earlier passes have already changed. Reserved action names and a
 * default entityManager element are handled by separate public entry points.
 */
using System.Xml;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using System;

using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;

using Artech.Architecture.Language.Parser;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Artech.Architecture.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList,XmlNode parentNode)
		{
			// Replacements run in sequence, so longer names must come first: if "RptControl" were
			// replaced before "RptControlExcel", the latter would become "ReportExcel" instead of
			// "Export".
			string str = code.Replace("RptControlExcel", "Export");
			str = str.Replace("RptControl", "Report");
			str = str.Replace("K2BRefresh", "Refresh");
			str = str.Replace("NewControl", "Insert");
			str = str.Replace("Grid1", "Grid");
			str = str.Replace("PK2BLoadGridState", "K2BLoadGridState");
			str = str.Replace("K2BTransaccionContext", "K2BTrnContext");
			str = str.Replace("TopCompoment", "WebComponentTop");
			str = str.Replace("BottomCompoment", "WebComponentBottom");

			// The PgmDescriptorTextBlock rename only applies when the code belongs to a workWith
			// node.
			if (parentNode.LocalName == "workWith")
            {
				str = str.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// Drops a listed name when it is followed directly by "()". For example, with "Foo" in
			// the list, "&x = Foo()" becomes "&x = ()".
			foreach (string x in sdtConvertedToDomain)
            {
				str = str.Replace(String.Format("{0}()",x), "()");
            }

			// Transformations are applied in list order as plain substring replacements, so a
			// later OldName can also match text that an earlier NewName produced.
			foreach (ObjectTransformation item in objectTransformationList)
			{
				str = str.Replace(item.OldName, item.NewName);
			}
			// The order converter runs last, with the Dialog parser, on the text after all the
			// renames above.
			str = ToEvo3OrderConverter.ConvertCardalSourceToTilo(str, ParserType.Dialog);
			return str;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			// Runs before the extended-tabs merge, so both the LoadAllTabs and SetWebComponent
			// subs already carry "&"-prefixed key names when their code is combined.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsCodeNode = null;
				XmlElement webComponentCodeNode = null;
				string webComponentCode = null;

				loadAllTabsCodeNode = GetSubCodeBySubName("LoadAllTabs", node);
				webComponentCodeNode = GetSubCodeBySubName("SetWebComponent", node);

				// An events node with only one of the two subs is left unchanged.
				if (loadAllTabsCodeNode == null || webComponentCodeNode == null)
				{
					continue;
				}

				// The begin and end code are joined with no separator between them.
				webComponentCode = string.Empty;

				if (webComponentCodeNode.SelectSingleNode("beginCode") != null)
				{
					webComponentCode = webComponentCode + webComponentCodeNode.SelectSingleNode("beginCode").InnerText;
				}

				if (webComponentCodeNode.SelectSingleNode("endCode") != null)
				{
					webComponentCode = webComponentCode + webComponentCodeNode.SelectSingleNode("endCode").InnerText;
				}

				// SetWebComponent is removed only when LoadAllTabs has an endCode to receive its
				// code; otherwise both subs stay as they were.
				if (loadAllTabsCodeNode.SelectSingleNode("endCode") != null)
				{
					loadAllTabsCodeNode.SelectSingleNode("endCode").InnerText = ParseExtendedTabsCode(loadAllTabsCodeNode.SelectSingleNode("endCode").InnerText, webComponentCode);
					node.RemoveChild(webComponentCodeNode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attrNode = node.SelectSingleNode("attributes");

				if (attrNode != null)
				{
					PostConversionEventFixReservedWordsAttributeChanged(node, attrNode, "page");
					PostConversionEventFixReservedWordsAttributeChanged(node, attrNode, "pageCount");
				}
			} 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (node.SelectSingleNode("beginCode") != null)
				{
					node.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("beginCode").InnerText);
				}

				if (node.SelectSingleNode("endCode") != null)
				{
					node.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("endCode").InnerText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Works on the primary key of the first level only. If the key is empty, the value
			// comes back unchanged, spacing included.
			foreach (TransactionAttribute attribute in _mainTransactionObject.Levels.FirstOrDefault().PrimaryKey)
			{
				// Each pass replaces non-overlapping pairs of spaces, so runs of up to four spaces
				// shrink to one. Five spaces become three and then two. This step repeats for
				// every key attribute.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Every standalone occurrence of the key name not already prefixed with "&" gets "&".
				// Order clauses are then turned back into attributes, e.g. "for each Order
				// &CustomerId" becomes "For Each Order CustomerId". Other casings or spacings keep
				// the "&".
				value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(attribute.Name) + @"(?!\w)", "&" + attribute.Name);
				value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}

			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// This also turns "&TabOptions" into "&Tabs", so original "&TabOptions.Add(" lines
			// match the "&Tabs.Add(" test below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Lines are split on "\n" only, so a trailing "\r" stays on each line and is kept when
			// the lines are joined again.
			string[] lines = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> extendedCode = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < lines.Length; i++)
			{
				// The three injected lines go before every Add call, and the web component code is
				// repeated for each one. For example, "&Tab = new()" followed by "&Tabs.Add(&Tab)"
				// becomes "&Tab = new()", then the Link line, the ComponentType line and the web
				// component code, then "&Tabs.Add(&Tab)".
				if (lines[i].Contains("&Tabs.Add("))
				{
					extendedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					extendedCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					extendedCode.Add(webComponentCode);
				}

				extendedCode.Add(lines[i]);
			}

			return String.Join("\n", extendedCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement node in eventsNode.SelectNodes("eventOrSub"))
			{
				// Returns the first matching sub. This assumes every eventOrSub has both a type
				// child and a name child.
				if (node.SelectSingleNode("type").InnerText == "Sub" && node.SelectSingleNode("name").InnerText == subName)
				{
					return node;
				}
			}

			return null;
		}

		/// <summary>
		/// Because the XPath starts with "//", it searches the whole document that owns
		/// instanceNode, not just its subtree. Each action's name attribute is renamed before the
		/// code that refers to it is rewritten.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Insert
			foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				node.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(node, "Insert", "UserInsert");
			}

			foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				node.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(node, "Update", "UserUpdate");
			}

			foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				node.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(node, "Delete", "UserDelete");
			}

			foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				node.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(node, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Walks up from the action to the element that holds its actions list, and rewrites
			// every event and sub under that element's events.
			foreach (XmlElement actionCodeNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (actionCodeNode.SelectSingleNode("beginCode") != null)
				{
					// Plain substring replacement, so "Event 'Insert'" becomes "Event
					// 'UserInsert'", and any other text containing the old name changes too.
					actionCodeNode.SelectSingleNode("beginCode").InnerText = actionCodeNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				}

				if (actionCodeNode.SelectSingleNode("endCode") != null)
				{
					actionCodeNode.SelectSingleNode("endCode").InnerText = actionCodeNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The element is created in levelNode's document but never attached. The caller must
			// append it. levelNode is used only to reach that document.
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement components = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(components);
			XmlElement general = components.OwnerDocument.CreateElement("general");
			components.AppendChild(general);
			general.AppendChild(general.OwnerDocument.CreateElement("code"));
			general.AppendChild(general.OwnerDocument.CreateElement("description"));
			// Both code and description of the single "general" component are set to "General".
			general.SelectSingleNode("code").InnerText = "General";
			general.SelectSingleNode("description").InnerText = "General";

			return entityManager;
		}
	}
}
