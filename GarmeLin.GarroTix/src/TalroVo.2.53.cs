/*
 * Rewrites a converted pattern instance XML document in place, mostly by plain substring
 * replacement in the user code held in the beginCode and endCode attributes of eventOrSub
 * elements. PostConversionMain runs five passes over the same document in a fixed order. Because
 * of that order, key attributes are already turned into variables in entity-manager code before
 * the SetWebComponent sub is merged into LoadAllTabs. Other methods rename reserved action names
 * and the code that uses them, and build a detached default entityManager element.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Constants;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Jalnora.SELDAZO.Common.GXUtilsEx;
using Jalnora.SELDAZO.Common.Resources;
using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common.Resources;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// The order of these replacements matters. "RptControlExcel" must be handled before
			// "RptControl", or it would become "ReportExcel". Each replacement matches substrings,
			// so "Grid12" becomes "Grid2".
			string text = code.Replace("RptControlExcel", "Export");
			text = text.Replace("RptControl", "Report");
			text = text.Replace("K2BRefresh", "Refresh");
			text = text.Replace("NewControl", "Insert");
			text = text.Replace("Grid1", "Grid");
			text = text.Replace("PK2BLoadGridState", "K2BLoadGridState");
			text = text.Replace("K2BTransaccionContext", "K2BTrnContext");
			text = text.Replace("TopCompoment", "WebComponentTop");
			text = text.Replace("BottomCompoment", "WebComponentBottom");
			// This rename applies only when the code belongs to a workWith element.
			if (parentNode.LocalName == "workWith")
			{
				text = text.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// For each name in sdtConvertedToDomain, a call such as "Name()" is cut down to "()".
			foreach (string sdt in sdtConvertedToDomain)
			{
				text = text.Replace(string.Format("{0}()", sdt), "()");
			}
			// Transformations run after the fixed renames and in collection order, so each one
			// sees the text left by the ones before it.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				text = text.Replace(transformation.OldName, transformation.NewName);
			}
			text = ToEvo3OrderConverter.ConvertCardalSourceToTilo(text, ParserType.Procedural);
			return text;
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
			// Each events element under any entityManager is handled separately. Both the
			// LoadAllTabs and SetWebComponent subs must be present, or that element is left
			// untouched.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				XmlElement setWebComponentSub = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabsSub == null || setWebComponentSub == null)
				{
					continue;
				}
				// The begin and end code of SetWebComponent are joined with no separator between
				// them.
				string webComponentCode = string.Empty;
				if (setWebComponentSub.Attributes["beginCode"] != null)
				{
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["beginCode"].Value;
				}
				if (setWebComponentSub.Attributes["endCode"] != null)
				{
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["endCode"].Value;
				}
				// Only when LoadAllTabs has endCode is the code merged and SetWebComponent
				// removed. Otherwise both subs stay as they are.
				if (loadAllTabsSub.Attributes["endCode"] != null)
				{
					string tabsCode = ParseExtendedTabsCode(loadAllTabsSub.Attributes["endCode"].Value, webComponentCode);
					loadAllTabsSub.Attributes["endCode"].Value = tabsCode;
					eventsNode.RemoveChild(setWebComponentSub);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Nodes without an attributes child are skipped.
			foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = workWithNode.SelectSingleNode("attributes");
				if (attributesNode == null)
				{
					continue;
				}
				MoveAttribute(workWithNode, attributesNode, "page");
				MoveAttribute(workWithNode, attributesNode, "pageCount");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Both code attributes of every entity-manager eventOrSub are rewritten. Either
			// attribute may be missing.
			foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventNode.Attributes["beginCode"].Value);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventNode.Attributes["endCode"].Value);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// An empty primary key leaves the value unchanged, without even the space collapsing
			// below.
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes bring any run of up to four spaces down to one (four to two to one,
				// five to three to two). This lets "For Each  Order" match the patterns below.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Prefixes every occurrence of the key attribute name that has no "&" yet with "&",
				// including inside longer names. The lines below then restore the plain attribute after "For Each
				// Order", which must name an attribute. Only these four casings are restored.
				value = value.Replace(attribute.Name, "&" + attribute.Name);
				// This undoes the double prefix on names that were already variables. With key Id,
				// "&Id = Id" goes through "&&Id = &Id" and ends as "&Id = &Id".
				value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);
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
			// This is a substring match, so "&TabOptions.Add(" becomes "&Tabs.Add(", which the
			// loop below detects.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Lines are split on '\n' only, so a trailing '\r' stays on each line.
			string[] array = loadAllTabsCode.Split(new char[1] { '\n' });
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			string text = webComponentCode.Replace("&TabOption", "&Tab");
			text = text.Replace("Data.Object", "&Tab.WebComponent");
			for (int num = 0; num < array.Length; num++)
			{
				// Each line that starts with "&Tabs.Add(" with no leading whitespace gets the
				// link, the component type and the web component code inserted before it. Every
				// added tab therefore gets this setup.
				if (array[num].StartsWith("&Tabs.Add("))
				{
					baseCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
					baseCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					baseCollection.Add(text);
				}
				baseCollection.Add(array[num]);
			}
			return string.Join("\n", baseCollection.ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first Sub with a case-sensitive name match, or null. An eventOrSub
			// without a type or name attribute throws a NullReferenceException.
			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventNode.Attributes["type"].Value != "Sub")
				{
					continue;
				}
				if (eventNode.Attributes["name"].Value != subName)
				{
					continue;
				}
				return eventNode;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// A leading "//" makes the query start at the document root, not at instanceNode. Each
			// of the four names is renamed with a "User" prefix, and the events that share the
			// action's grandparent are rewritten to match.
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
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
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
			// The grandparent is the element that holds the actions element. The replacement
			// matches substrings, so "InsertRow" becomes "UserInsertRow".
			foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = eventNode.Attributes["beginCode"].Value.Replace(oldName, newName);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = eventNode.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode supplies only the owner document. The returned entityManager > components
			// > general element, with code and description both "General", is not attached, so the
			// caller must insert it.
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(componentsNode);
			XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
			componentsNode.AppendChild(generalNode);
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));
			generalNode.Attributes["code"].Value = "General";
			generalNode.Attributes["description"].Value = "General";
			return entityManagerNode;
		}
	}
}
