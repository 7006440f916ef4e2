/*
 * Rewrites a pattern instance XML document after conversion. PostConversionMain runs five passes
 * in a fixed order over the same XmlDocument, changing it in place. Its entity-manager steps turn
 * primary-key attribute references in event code into variables, and fold SetWebComponent Sub code
 * into the LoadAllTabs Sub. UpdateUserCode rewrites a single code string through ordered literal
 * renames, then applies the caller's object renames and a final converter pass. The remaining
 * helpers find Subs by name, rename reserved action names together with their event code, and
 * build a detached entityManager element.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters here: "RptControlExcel" is replaced before "RptControl", otherwise it
			// would come out as "ReportExcel" instead of "Export".
			var codeNew = code.Replace("RptControlExcel", "Export");
			codeNew = codeNew.Replace("RptControl", "Report");
			codeNew = codeNew.Replace("K2BRefresh", "Refresh");
			codeNew = codeNew.Replace("NewControl", "Insert");
			codeNew = codeNew.Replace("Grid1", "Grid");
			codeNew = codeNew.Replace("PK2BLoadGridState", "K2BLoadGridState");
			codeNew = codeNew.Replace("K2BTransaccionContext", "K2BTrnContext");
			codeNew = codeNew.Replace("TopCompoment", "WebComponentTop");
			codeNew = codeNew.Replace("BottomCompoment", "WebComponentBottom");
			// "K2BPgmDesc" is renamed only when the parent node is a workWith element; code under
			// any other parent keeps the name.
			if (parentNode.LocalName == "workWith")
			{ 
				codeNew = codeNew.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// Only an SDT name immediately followed by "()" is stripped, so "MySdt()" becomes
			// "()"; a bare "MySdt" is left untouched.
			foreach (string sdt in sdtConvertedToDomain)
			{
				codeNew = codeNew.Replace($"{sdt}()", "()");
			}
			// Caller renames run after the fixed renames, so each OldName is matched against
			// already-renamed text. All replacements are plain substring matches, not whole-word
			// matches.
			foreach (ObjectTransformation objectTransformation in objectTransformationList) 
			{
				codeNew = codeNew.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}
			return codeNew = ToEvo3OrderConverter.ConvertCardalSourceToTilo(codeNew, ParserType.Encrypted);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// Each entityManager events node is skipped unless it has both a LoadAllTabs Sub and a
			// SetWebComponent Sub.
			foreach (XmlElement events in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsEvent = null, webComponentEvent = null;
				string funcitonsCode = string.Empty;

				loadAllTabsEvent = GetSubCodeBySubName("LoadAllTabs", events);
				webComponentEvent = GetSubCodeBySubName("SetWebComponent", events);
				if (loadAllTabsEvent == null || webComponentEvent == null)
				{
					continue;
				}

				// Begin and end code are concatenated directly, with no separator between them.
				if (webComponentEvent.Attributes["beginCode"] != null)
				{
					funcitonsCode += webComponentEvent.Attributes["beginCode"].Value;
				}
				if (webComponentEvent.Attributes["endCode"] != null)
				{
					funcitonsCode += webComponentEvent.Attributes["endCode"].Value;
				}

				// SetWebComponent is removed only after its code has been merged into an existing
				// LoadAllTabs endCode; otherwise both Subs stay as they were.
				if (loadAllTabsEvent.Attributes["endCode"] != null)
				{
					string parsedCode = ParseExtendedTabsCode(loadAllTabsEvent.Attributes["endCode"].Value, funcitonsCode);
					loadAllTabsEvent.Attributes["endCode"].Value = parsedCode;
					events.RemoveChild(webComponentEvent);
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				System.Xml.XmlNode attributesNode = workWithNode.SelectSingleNode("attributes");
				// A workWith or subWorkWith node without an attributes child is skipped; otherwise
				// page is handled before pageCount.
				if (attributesNode != null)
				{
					ConvertPageProperty(workWithNode, attributesNode, "page");
					ConvertPageProperty(workWithNode, attributesNode, "pageCount");
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement xmlEvent in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (xmlEvent.Attributes["beginCode"] != null)
				{
					xmlEvent.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlEvent.Attributes["beginCode"].Value);
				}
				if (xmlEvent.Attributes["endCode"] != null)
				{
					xmlEvent.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlEvent.Attributes["endCode"].Value);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// For each primary-key attribute of the main transaction's root level, every
			// occurrence gets a '&' prefix. The Order clauses then take it back off. Example: with
			// key CustomerId, "For Each Order CustomerId" first becomes "...Order &CustomerId" and
			// is then restored to "For Each Order CustomerId".
			foreach (TransactionAttribute att in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
			{
				// Two passes shrink any run of two to four spaces to a single space, so "For Each
				// Order" can match the patterns below; a run of five spaces ends as two.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// This is a substring match, so a key name inside a longer identifier also
				// receives the '&'.
				value = value.Replace(att.Name, '&' + att.Name);
				// Only these four casings are restored, and each is rewritten as "For Each Order".
				// Any other casing keeps the '&' on the attribute.
				value = value.Replace("For Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("For each Order &" + att.Name, "For Each Order " + att.Name);
			}
			return value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] localTabsVarControlCode;
			BaseCollection<string> loadTabsCode;
			string tabControlCode;

			// Because this is a substring rename, "&TabOptions.Add(" becomes "&Tabs.Add(", which
			// is exactly the marker the loop below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting on '\n' alone leaves any '\r' on each line; the Join below restores the
			// original line breaks.
			localTabsVarControlCode = loadAllTabsCode.Split('\n');

			loadTabsCode = new BaseCollection<string>();
			tabControlCode = webComponentCode.Replace("&TabOption", "&Tab");
			// The web-component code is rewritten to target &Tab, so the same block can be
			// inserted once for each tab.
			tabControlCode = tabControlCode.Replace("Data.Object", "&Tab.WebComponent");

			// Before every line containing "&Tabs.Add(", three lines are inserted: Link,
			// ComponentType and the web-component code. Each tab therefore has these set just
			// before it is added; all other lines pass through unchanged.
			for (int j = 0; j < localTabsVarControlCode.Length; j++)
			{
				if (localTabsVarControlCode[j].Contains("&Tabs.Add("))
				{
					loadTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					loadTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					loadTabsCode.Add(tabControlCode);
				}
				loadTabsCode.Add(localTabsVarControlCode[j]);
			}

			loadAllTabsCode = String.Join("\n", loadTabsCode);
			return loadAllTabsCode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement rtn = null;

			// Returns the first eventOrSub child whose type is "Sub" and whose name matches
			// exactly, including case, or null when there is none.
			foreach (XmlElement xe in eventsNode.SelectNodes("eventOrSub"))
			{
				if (xe.Attributes["type"].Value == "Sub" && xe.Attributes["name"].Value == subName)
				{
					rtn = xe;
					break;
				}
			}

			return rtn;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each Display, Insert, Update and Delete action gets a "User" prefix, and the event
			// code near that action is updated to the new name.
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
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
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The events are read from the action's grandparent node. The rename is a plain
			// substring replace over every beginCode and endCode, so "UpdateTotals" would also
			// become "UserUpdateTotals".
			foreach (XmlElement xeOrCodeNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (xeOrCodeNode.Attributes["beginCode"] != null)
					xeOrCodeNode.Attributes["beginCode"].Value = xeOrCodeNode.Attributes["beginCode"].Value.Replace(oldName, newName);
				if (xeOrCodeNode.Attributes["endCode"] != null)
					xeOrCodeNode.Attributes["endCode"].Value = xeOrCodeNode.Attributes["endCode"].Value.Replace(oldName, newName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode supplies only the owner document; the returned element is not attached
			// anywhere, so the caller must append it. It holds a single components/general child
			// with code and description both set to "General".
			XmlElement instanceEntityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement components = (XmlElement)instanceEntityManagerNode.AppendChild(instanceEntityManagerNode.OwnerDocument.CreateElement("components"));
			XmlElement generalOfComponents = (XmlElement)components.AppendChild(components.OwnerDocument.CreateElement("general"));
			generalOfComponents.Attributes.Append(generalOfComponents.OwnerDocument.CreateAttribute("code"));
			generalOfComponents.Attributes.Append(generalOfComponents.OwnerDocument.CreateAttribute("description"));
			generalOfComponents.Attributes["code"].Value = "General";
			generalOfComponents.Attributes["description"].Value = "General";
			return instanceEntityManagerNode;
		}
	}
}
