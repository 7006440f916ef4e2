/*
 * Rewrites a converted pattern instance XML document in place. PostConversionMain runs a fixed
 * sequence of passes: link and global user-code updates, then primary-key name conversion in
 * entity manager code, merging of the SetWebComponent sub into LoadAllTabs, and paging properties
 * on work-with levels. Other members replace names in event code held as beginCode/endCode text,
 * using plain string replacement rather than parsing. GenerateSingleEntityManager builds a
 * detached default entity manager element for a caller to insert.
 */
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Language.Parser;
using GarmeLin.K2B.Common;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The order matters here: the parameter-to-variable pass runs before the tabs merge,
			// so SetWebComponent code is already converted when it is copied into LoadAllTabs.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// Each entityManager's events node is handled on its own, so a document with several
			// entity managers merges each one's subs separately.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSubNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				XmlElement webComponentSubNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
				// The merge needs both subs. If either is missing, this events node is left
				// unchanged.
				if (loadAllTabsSubNode != null && webComponentSubNode != null)
				{
					// Begin and end code are joined with no separator, so beginCode "A" and
					// endCode "B" give "AB".
					string webComponentCode = string.Empty;
					if (webComponentSubNode.SelectSingleNode("beginCode") != null)
						webComponentCode = webComponentCode + webComponentSubNode.SelectSingleNode("beginCode").InnerText;
					if (webComponentSubNode.SelectSingleNode("endCode") != null)
						webComponentCode = webComponentCode + webComponentSubNode.SelectSingleNode("endCode").InnerText;
					// The SetWebComponent sub is removed only after its code has been merged into
					// an existing LoadAllTabs endCode. Without that endCode it stays in place.
					if (loadAllTabsSubNode.SelectSingleNode("endCode") != null)
					{
						string loadAllTabsCode = ParseExtendedTabsCode(loadAllTabsSubNode.SelectSingleNode("endCode").InnerText, webComponentCode);
						loadAllTabsSubNode.SelectSingleNode("endCode").InnerText = loadAllTabsCode;
						eventsNode.RemoveChild(webComponentSubNode);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode;

			// The XPath union picks up both workWith and subWorkWith levels at any depth. Levels
			// without an attributes child get no paging properties.
			foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributesNode = (XmlNode)levelNode.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					AppendObjectProperty(levelNode, attributesNode, "page");
					AppendObjectProperty(levelNode, attributesNode, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				// beginCode and endCode are converted independently, and a missing one is skipped.
				if (eventOrSubNode.SelectSingleNode("endCode") != null)
					eventOrSubNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable((string)eventOrSubNode.SelectSingleNode("endCode").InnerText);
				if (eventOrSubNode.SelectSingleNode("beginCode") != null)
					eventOrSubNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable((string)eventOrSubNode.SelectSingleNode("beginCode").InnerText);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] loadAllTabsCodeArray;
			BaseCollection<string> webComponentCodeArray;
			string newWebComponentCode;
			// This also turns "&TabOptions" into "&Tabs", because the longer name contains the
			// shorter one. That produces the "&Tabs.Add(" text searched for below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			//remove the location code
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			//get the array based on the tabs add code to create the array
			loadAllTabsCodeArray = loadAllTabsCode.Split('\n');

			//create the collection to append the new webcomponentcode
			webComponentCodeArray = new BaseCollection<string>();

			newWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			// References to Data.Object in the web component code are redirected to the tab's
			// WebComponent member.
			newWebComponentCode = newWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			//cycle to find the &Tabs.Add
			for (int i = 0; i < loadAllTabsCodeArray.Length; i++)
			{
				// Three lines are inserted before every line containing "&Tabs.Add(": the link,
				// the component type and the web component code. For example, ["&Tab = new()",
				// "&Tabs.Add(&Tab)"] becomes ["&Tab = new()", "&Tab.Link = ...",
				// "&Tab.ComponentType = ...", code, "&Tabs.Add(&Tab)"].
				if (loadAllTabsCodeArray[i].Contains("&Tabs.Add("))
				{
					webComponentCodeArray.Add("&Tab.Link = \"#EntityManagerLink#\"");

					//append the component type code
					webComponentCodeArray.Add("&Tab.ComponentType = K2BComponentType.UserDefined");

					// The same web component code is repeated for every Add, so N tabs get N
					// copies.
					webComponentCodeArray.Add(newWebComponentCode);
				}
				// Every original line is kept, including the Add line itself, which now follows
				// its inserted setup lines.
				webComponentCodeArray.Add(loadAllTabsCodeArray[i]);
			}
			return String.Join("\n", webComponentCodeArray);
		}
		#region Private Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement result = null;
			// Returns the first direct eventOrSub child whose type is exactly "Sub" and whose name
			// matches case-sensitively, or null if none does.
			foreach (XmlElement eventSubcode in eventsNode.SelectNodes("eventOrSub"))
			{
				// Every eventOrSub is expected to have type and name children; these lookups are
				// dereferenced without a null check.
				if (eventSubcode.SelectSingleNode("type").InnerText == "Sub")
					if (eventSubcode.SelectSingleNode("name").InnerText == subName)
					{
						result = eventSubcode;
						break;
					}
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Convert the Entity Manager conditions to the correct variables name
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// The rewrite is repeated once per primary key attribute of the main transaction, and
			// each pass works on the result of the previous one.
			foreach (TransactionAttribute att in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes of collapsing double spaces reduce runs of up to four spaces to one.
				// This lets the "For Each Order" patterns below match text that had extra spacing.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Every occurrence gets an ampersand, then doubled ampersands are undone. With
				// attribute CustomerId, "CustomerId = &CustomerId" becomes "&CustomerId =
				// &&CustomerId" and then "&CustomerId = &CustomerId". This is a substring match,
				// so it also applies inside longer identifiers.
				value = value.Replace(att.Name, "&" + att.Name).Replace("&&" + att.Name, "&" + att.Name);
				// Order clauses must name the attribute, not a variable. These four casings have
				// the ampersand removed and are normalized to "For Each Order".
				value = value.Replace("For Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("For each Order &" + att.Name, "For Each Order " + att.Name);
			}
			return value;
		}

		#endregion

		#region overrides

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// RptControlExcel is replaced before RptControl; in the reverse order it would become
			// "ReportExcel".
			string result = code.Replace("RptControlExcel", "Export");
			result = result.Replace("RptControl", "Report");
			result = result.Replace("K2BRefresh", "Refresh");
			result = result.Replace("NewControl", "Insert");
			result = result.Replace("Grid1", "Grid");
			result = result.Replace("PK2BLoadGridState", "K2BLoadGridState");
			result = result.Replace("K2BTransaccionContext", "K2BTrnContext");

			result = result.Replace("TopCompoment", "WebComponentTop");
			result = result.Replace("BottomCompoment", "WebComponentBottom");

			// The program-descriptor rename applies only when the code belongs to a workWith node.
			if (parentNode.LocalName == "workWith")
			{
				result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			foreach (string strSdt in sdtConvertedToDomain)
			{
				// Each SDT converted to a domain has its constructor-style call stripped, so
				// "MySdt()" becomes "()".
				result = result.Replace(string.Format("{0}()", strSdt), "()");
			}

			foreach (ObjectTransformation objTransform in objectTransformationList)
			{
				// Object renames are applied in list order, so a later entry can rewrite text
				// produced by an earlier one.
				result = result.Replace(objTransform.OldName, objTransform.NewName);
			}

			// The order-syntax conversion runs last, so it sees code with every rename above
			// already applied.
			result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.WebRule);

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each action renamed to avoid a reserved word is renamed in the sibling events code
			// first, then in its own name attribute. The replace is a plain substring match, so any
			// "Insert" in the code, including inside other words, becomes "UserInsert".
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
				actionNode.Attributes["name"].Value = "UserInsert";
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
				actionNode.Attributes["name"].Value = "UserUpdate";
			}
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
				actionNode.Attributes["name"].Value = "UserDelete";
			}
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
				actionNode.Attributes["name"].Value = "UserDisplay";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Events are looked up under the action's grandparent, the level that owns the actions
			// element. Only that level's eventOrSub code is rewritten.
			foreach (XmlElement eventsSubCodeNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventsSubCodeNode.SelectSingleNode("beginCode") != null)
					eventsSubCodeNode.SelectSingleNode("beginCode").InnerText = eventsSubCodeNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				if (eventsSubCodeNode.SelectSingleNode("endCode") != null)
					eventsSubCodeNode.SelectSingleNode("endCode").InnerText = eventsSubCodeNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{

			// The element is created in the level node's document but not attached. The caller
			// must insert the returned element.
			var entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			var entityManagerComponents = (XmlElement)entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(entityManagerComponents);
			var entityManagerGeneral = (XmlElement)entityManager.OwnerDocument.CreateElement("general");
			entityManagerComponents.AppendChild(entityManagerGeneral);
			// The code and description children are added first, then found by name so that both
			// can be set to "General".
			AddProperty((XmlElement)entityManagerGeneral, entityManagerGeneral.OwnerDocument.CreateElement("code"));
			AddProperty((XmlElement)entityManagerGeneral, entityManagerGeneral.OwnerDocument.CreateElement("description"));
			entityManagerGeneral.SelectSingleNode("code").InnerText = "General";
			entityManagerGeneral.SelectSingleNode("description").InnerText = "General";

			return (XmlElement)entityManager;
		}


		#endregion
	}
}
