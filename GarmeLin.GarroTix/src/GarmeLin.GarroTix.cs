/*
 * Rewrites a converted pattern instance XML document in place after conversion. User event code
 * gets fixed renames. Primary-key names in entity manager code become variables. Extended-tab
 * subroutine code is merged into the tab-loading subroutine, and paging attributes are converted.
 * PostConversionMain runs its steps in a fixed order, so each step sees the edits of the ones
 * before it. Other helpers rename actions called Insert, Update, Delete or Display, along with
 * their text in nearby event code, and build an empty entityManager element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix;

internal partial class TalroVo : PatternImportHelper
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
	{
		// These are plain substring replacements, so their order matters. "RptControlExcel" must
		// go before "RptControl"; otherwise "RptControlExcel" would first become "ReportExcel" and
		// never reach "Export".
		string text = code.Replace("RptControlExcel", "Export");
		text = text.Replace("RptControl", "Report");
		text = text.Replace("K2BRefresh", "Refresh");
		text = text.Replace("NewControl", "Insert");
		text = text.Replace("Grid1", "Grid");
		text = text.Replace("PK2BLoadGridState", "K2BLoadGridState");
		text = text.Replace("K2BTransaccionContext", "K2BTrnContext");
		text = text.Replace("TopCompoment", "WebComponentTop");
		text = text.Replace("BottomCompoment", "WebComponentBottom");
		// The K2BPgmDesc rename applies only under a workWith node.
		if (parentNode.LocalName == "workWith")
		{
			text = text.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
		}
		// For each name in sdtConvertedToDomain, a call written as that name followed by "()" is
		// reduced to "()". For example, with the name Foo, "Foo()" becomes "()".
		foreach (string item in sdtConvertedToDomain)
		{
			text = text.Replace($"{item}()", "()");
		}
		// Object renames run after the fixed renames, so they match against text that has already
		// been rewritten.
		foreach (ObjectTransformation objectTransformation in objectTransformationList)
		{
			text = text.Replace(objectTransformation.OldName, objectTransformation.NewName);
		}
		return ToEvo3OrderConverter.ConvertCardalSourceToTilo(text, ParserType.NetStandard20);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
	{
		PostConversionConvertLink(instanceFile);
		PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
		PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
		PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
		PostConversionConvertPagingProperties(instanceFile.DocumentElement);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
	{
		// An events node is changed only when it has both a LoadAllTabs sub and a SetWebComponent
		// sub.
		foreach (XmlElement item in documentElement.SelectNodes("//entityManager/events"))
		{
			XmlElement subCodeBySubName = GetSubCodeBySubName("LoadAllTabs", item);
			XmlElement subCodeBySubName2 = GetSubCodeBySubName("SetWebComponent", item);
			if (subCodeBySubName == null || subCodeBySubName2 == null)
			{
				continue;
			}
			// SetWebComponent's begin and end code are joined with no separator between them.
			string value = string.Empty;
			if (subCodeBySubName2.Attributes["beginCode"] != null)
			{
				value += subCodeBySubName2.Attributes["beginCode"]!.Value;
			}
			if (subCodeBySubName2.Attributes["endCode"] != null)
			{
				value += subCodeBySubName2.Attributes["endCode"]!.Value;
			}
			// The merge happens only if LoadAllTabs has endCode. The SetWebComponent sub is
			// removed only in that case; otherwise it stays.
			if (subCodeBySubName.Attributes["endCode"] != null)
			{
				string value2 = ParseExtendedTabsCode(subCodeBySubName.Attributes["endCode"]!.Value, value);
				subCodeBySubName.Attributes["endCode"]!.Value = value2;
				item.RemoveChild(subCodeBySubName2);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostConversionConvertPagingProperties(XmlElement documentElement)
	{
		// The union selects both workWith and subWorkWith elements anywhere in the document. Only
		// those with a direct attributes child are converted.
		foreach (XmlNode item in documentElement.SelectNodes("//workWith | //subWorkWith"))
		{
			XmlNode xmlNode = item.SelectSingleNode("attributes");
			if (xmlNode != null)
			{
				ConvertAttribute(item, xmlNode, "page");
				ConvertAttribute(item, xmlNode, "pageCount");
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
	{
		// Each eventOrSub's beginCode and endCode are rewritten separately. A missing attribute is
		// skipped.
		foreach (XmlElement item in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
		{
			if (item.Attributes["beginCode"] != null)
			{
				item.Attributes["beginCode"]!.Value = ConvertEntityManagerParmAttributeToVariable(item.Attributes["beginCode"]!.Value);
			}
			if (item.Attributes["endCode"] != null)
			{
				item.Attributes["endCode"]!.Value = ConvertEntityManagerParmAttributeToVariable(item.Attributes["endCode"]!.Value);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string ConvertEntityManagerParmAttributeToVariable(string value)
	{
		foreach (TransactionAttribute item in _mainTransactionObject.Structure.Root.PrimaryKey)
		{
			// Two passes turn runs of up to four spaces into one space. This lets the fixed "For
			// Each Order" patterns below match; longer runs can still remain.
			value = value.Replace("  ", " ");
			value = value.Replace("  ", " ");
			// Every whole-word occurrence of the key name that is not already a variable gets an
			// "&" prefix; for key "Id", "CustomerId" and "&Id" stay as they are.
			value = Regex.Replace(value, $@"(?<![&\w]){Regex.Escape(item.Name)}(?!\w)", $"&{item.Name}");
			// The "&" is removed again right after "Order" in four casings, and all of them are
			// normalized to "For Each Order". For example, "for each Order &Id" becomes "For Each
			// Order Id". Other casings keep the "&".
			value = value.Replace($"For Each Order &{item.Name}", $"For Each Order {item.Name}");
			value = value.Replace($"for Each Order &{item.Name}", $"For Each Order {item.Name}");
			value = value.Replace($"for each Order &{item.Name}", $"For Each Order {item.Name}");
			value = value.Replace($"For each Order &{item.Name}", $"For Each Order {item.Name}");
		}
		return value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
	{
		// This also turns "&TabOptions" into "&Tabs", so a line containing "&TabOptions.Add(" now
		// matches the "&Tabs.Add(" check below.
		loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
		webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
		loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
		// Splitting only on '\n' leaves any '\r' at the end of each line. Joining with '\n' below
		// keeps it there.
		string[] array = loadAllTabsCode.Split(new char[1] { '\n' });
		BaseCollection<string> baseCollection = new BaseCollection<string>();
		for (int i = 0; i < array.Length; i++)
		{
			// Three lines are inserted before every Add line: the link, the component type and the
			// web component code. So two Add lines add six lines.
			if (array[i].Contains("&Tabs.Add("))
			{
				string text = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
				baseCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
				baseCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
				baseCollection.Add(text);
			}
			baseCollection.Add(array[i]);
		}
		return string.Join("\n", baseCollection);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
	{
		// Returns the first Sub entry whose name matches, or null if there is none. Entries of any
		// other type are skipped.
		XmlElement result = null;
		foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
		{
			if (item.Attributes["type"].Value != "Sub")
			{
				continue;
			}
			if (item.Attributes["name"].Value == subName)
			{
				result = item;
				break;
			}
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostActionConversionFixReservedWords(XmlNode instanceNode)
	{
		// Each matching action is renamed and its old name is replaced in event code. The
		// replacement is a plain substring replace, so "InsertRow" would become "UserInsertRow".
		foreach (XmlNode item2 in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
		{
			item2.Attributes["name"].Value = "UserInsert";
			PostConversionEventFixReservedWordsConversionChanged(item2, "Insert", "UserInsert");
		}
		foreach (XmlNode item3 in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
		{
			item3.Attributes["name"].Value = "UserUpdate";
			PostConversionEventFixReservedWordsConversionChanged(item3, "Update", "UserUpdate");
		}
		foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
		{
			item.Attributes["name"].Value = "UserDelete";
			PostConversionEventFixReservedWordsConversionChanged(item, "Delete", "UserDelete");
		}
		foreach (XmlNode item4 in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
		{
			item4.Attributes["name"].Value = "UserDisplay";
			PostConversionEventFixReservedWordsConversionChanged(item4, "Display", "UserDisplay");
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
	{
		// The action's grandparent holds the events. Every beginCode and endCode under it is
		// rewritten, not just code tied to this action.
		foreach (XmlElement item in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
		{
			if (item.Attributes["beginCode"] != null)
			{
				item.Attributes["beginCode"].Value = item.Attributes["beginCode"].Value.Replace(oldName, newName);
			}
			if (item.Attributes["endCode"] != null)
			{
				item.Attributes["endCode"].Value = item.Attributes["endCode"].Value.Replace(oldName, newName);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
	{
		// levelNode supplies only the owner document. The returned entityManager, with a
		// components/general child whose code and description are "General", is not attached; the
		// caller must append it.
		XmlElement xmlElement = levelNode.OwnerDocument!.CreateElement("entityManager");
		XmlElement xmlElement2 = xmlElement.OwnerDocument!.CreateElement("components");
		xmlElement.AppendChild(xmlElement2);
		XmlElement xmlElement3 = xmlElement2.OwnerDocument!.CreateElement("general");
		xmlElement2.AppendChild(xmlElement3);
		xmlElement3.Attributes.Append(xmlElement3.OwnerDocument!.CreateAttribute("code"));
		xmlElement3.Attributes.Append(xmlElement3.OwnerDocument!.CreateAttribute("description"));
		xmlElement3.Attributes["code"]!.Value = "General";
		xmlElement3.Attributes["description"]!.Value = "General";
		return xmlElement;
	}
}
