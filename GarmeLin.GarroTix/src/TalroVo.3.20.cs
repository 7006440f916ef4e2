/*
 * Rewrites an XML pattern instance after conversion, mostly by finding elements with XPath and
 * replacing text inside the InnerText of their beginCode and endCode children. PostConversionMain
 * runs the link conversion, the global user-code update, the entity-manager parameter rewrite, the
 * extended-tabs rewrite and the paging property renames in that fixed order. The tabs rewrite
 * pairs the LoadAllTabs sub with the SetWebComponent sub of the same events node, and the
 * parameter rewrite uses the primary key of _mainTransactionObject. Separate methods rename
 * reserved action names in actions and their event code, and build a detached entityManager
 * element.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Common.Collections;
using Artech.Genexus.Common.Collections.Actions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.K2B.Common;


namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters: RptControlExcel is replaced before RptControl, otherwise it would
			// become ReportExcel instead of Export. Each Replace is a case-sensitive substring
			// match, so a name is also rewritten inside any longer identifier that contains it.
			string t = code.Replace("RptControlExcel", "Export");
			t = t.Replace("RptControl", "Report");
			t = t.Replace("K2BRefresh", "Refresh");
			t = t.Replace("NewControl", "Insert");
			t = t.Replace("Grid1", "Grid");
			t = t.Replace("PK2BLoadGridState", "K2BLoadGridState");
			t = t.Replace("K2BTransaccionContext", "K2BTrnContext");
			t = t.Replace("TopCompoment", "WebComponentTop");
			t = t.Replace("BottomCompoment", "WebComponentBottom");

			// Only user code under a workWith node gets this rename; any other parent keeps
			// K2BPgmDesc.
			if (parentNode.LocalName == "workWith")
			{
				t = t.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// For each name in sdtConvertedToDomain, a call such as "X()" is reduced to "()".
			foreach (string sdt in sdtConvertedToDomain)
			{
				t = t.Replace(String.Format("{0}()", sdt), "()");
			}
			// Transformations run in list order, so a later one can match text produced by an
			// earlier one.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				t = t.Replace(transformation.OldName, transformation.NewName);
			}
			// Runs last, so it sees every rename made above.
			t = ToEvo3OrderConverter.ConvertCardalSourceToTilo(t, Parser.ParserType.AnyObject);
			return t;

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			// Must run before the tabs rewrite: the SetWebComponent code copied into LoadAllTabs
			// is read after its key attributes already carry the & prefix.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement entityManagerEvents in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsEvent = null;
				XmlElement webComponentCodeEvent = null;
				string webComponentCode = string.Empty;

				// An events node lacking either sub is left untouched.
				if ((loadAllTabsEvent = GetSubCodeBySubName("LoadAllTabs", entityManagerEvents)) == null)
					continue;

				if ((webComponentCodeEvent = GetSubCodeBySubName("SetWebComponent", entityManagerEvents)) == null)
					continue;

				// beginCode and endCode are joined with no separator between them.
				if (webComponentCodeEvent.SelectSingleNode("beginCode") != null)
				{
					webComponentCode = webComponentCode + webComponentCodeEvent.SelectSingleNode("beginCode").InnerText;
				}

				if (webComponentCodeEvent.SelectSingleNode("endCode") != null)
				{						
					webComponentCode = webComponentCode + webComponentCodeEvent.SelectSingleNode("endCode").InnerText;
				}

				// Without an endCode in LoadAllTabs, nothing in this events node is changed.
				if (loadAllTabsEvent.SelectSingleNode("endCode") == null)
					continue;

				string convertedCode = ParseExtendedTabsCode(loadAllTabsEvent.SelectSingleNode("endCode").InnerText, webComponentCode);
				loadAllTabsEvent.SelectSingleNode("endCode").InnerText = convertedCode;
				// The sub is already a child of this events node, so AppendChild moves it to the
				// end rather than copying it.
				entityManagerEvents.AppendChild(webComponentCodeEvent);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode gridLevelOfWW in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode levelAttributes = null;
				if((levelAttributes = gridLevelOfWW.SelectSingleNode("attributes")) != null)
				{
					PostActionConversionChangePropertyName(gridLevelOfWW, levelAttributes, "page");
					PostActionConversionChangePropertyName(gridLevelOfWW, levelAttributes, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement entityManagerEvent in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (entityManagerEvent.SelectSingleNode("beginCode") != null)
				{
					entityManagerEvent.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(entityManagerEvent.SelectSingleNode("beginCode").InnerText);  
				}

				if (entityManagerEvent.SelectSingleNode("endCode") != null)
				{
					entityManagerEvent.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(entityManagerEvent.SelectSingleNode("endCode").InnerText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{		
			// Every primary-key attribute name gets an & prefix, except directly after "For Each
			// Order", where the attribute is kept and the keyword casing is normalized. Example
			// with key CustomerId: "For each Order CustomerId where CustomerId = 1" becomes "For
			// Each Order CustomerId where &CustomerId = 1".
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes of double-space collapsing turn a run of four spaces into one, so the
				// "For Each Order" patterns match single-spaced text.
				value = value.Replace("  ", " ")
							.Replace("  ", " ")
							.Replace(attribute.Name, "&" + attribute.Name)
							.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}

			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// Because this is a substring replace, "&TabOptions" also becomes "&Tabs", which is
			// what the "&Tabs.Add(" check below relies on.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting on '\n' alone leaves any '\r' at the end of each line, and rejoining with
			// "\n" keeps it.
			string[] TabOptionStringList = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> loadAllTabsCodeLines = new BaseCollection<string>();
			string webComponentCodeLine = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCodeLine = webComponentCodeLine.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < TabOptionStringList.Length; i++)
			{
				// Three lines are inserted before every Add line. Example: "&Tab = new()" followed
				// by "&Tabs.Add(&Tab)" becomes the new() line, then the Link, ComponentType and
				// web component lines, then the Add.
				if (TabOptionStringList[i].Contains("&Tabs.Add("))
				{
					loadAllTabsCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					loadAllTabsCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					loadAllTabsCodeLines.Add(webComponentCodeLine);
				}
				loadAllTabsCodeLines.Add(TabOptionStringList[i]);

			}
			return String.Join("\n", loadAllTabsCodeLines);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first eventOrSub whose type is "Sub" and whose name equals subName, or
			// null. Every eventOrSub must have type and name children, or SelectSingleNode returns
			// null and InnerText throws.
			XmlElement subCodeEventResult = null;
			foreach (XmlElement subs in eventsNode.SelectNodes("eventOrSub"))
			{
				if(subs.SelectSingleNode("type").InnerText == "Sub" && subs.SelectSingleNode("name").InnerText == subName)
				{
					subCodeEventResult = subs;
					break;
				}
			}

			return subCodeEventResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// An XPath that starts with // searches the whole document, not only the subtree under
			// instanceNode.
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDelete"; 
				// The same rename is applied to the event code, as a plain substring replace, so
				// "DeleteAll" would become "UserDeleteAll".
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				actionNode.Attributes["name"].Value = "UserInsert"; 
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				actionNode.Attributes["name"].Value = "UserUpdate"; 
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDisplay"; 
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// actionNode.ParentNode.ParentNode is the element that holds the actions list, and the
			// method rewrites the events that are its siblings.
			foreach (XmlElement actionCode in actionNode.ParentNode.ParentNode.SelectNodes("events" + "/eventOrSub"))
			{

				if (actionCode.SelectSingleNode("beginCode") != null)
				{
					actionCode.SelectSingleNode("beginCode").InnerText = actionCode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				}

				if (actionCode.SelectSingleNode("endCode") != null)
				{
					actionCode.SelectSingleNode("endCode").InnerText = actionCode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The element is created in levelNode's document but never attached, so the caller has
			// to insert it. It holds components/general with code and description both set to
			// "General".
			XmlNode entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = entityManager.OwnerDocument.CreateElement("components");//<components>
			entityManager.AppendChild(componentsNode);
			XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");//<general>
			componentsNode.AppendChild(generalNode);
			generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("code"));
			generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("description"));
			generalNode.SelectSingleNode("code").InnerText = "General";
			generalNode.SelectSingleNode("description").InnerText = "General";
			return (XmlElement)entityManager;
 
		}
	}
}
