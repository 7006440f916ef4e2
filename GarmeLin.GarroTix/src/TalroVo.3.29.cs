/*
 * Rewrites a converted pattern instance XML document in place, mostly by editing the code text
 * stored in `beginCode` and `endCode` attributes. `PostConversionMain` runs a fixed sequence of
 * passes over one `XmlDocument`. Those passes rename identifiers, prefix primary key attribute
 * names with `&` in entity manager code, fold the `SetWebComponent` sub into `LoadAllTabs` and
 * move paging settings. Separate helpers rename reserved action names and build an empty entity
 * manager element. Each rewrite is an ordinal, case-sensitive substring replacement, so it also
 * touches any longer word that contains the matched text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Parser;

namespace GarmeLin.GarroTix
{
	 class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters here: "RptControlExcel" is replaced before "RptControl". In the
			// reverse order, "RptControlExcel" would become "ReportExcel" instead of "Export".
			string s = code.Replace("RptControlExcel", "Export");
			 s = s.Replace("RptControl", "Report");
			 s = s.Replace("K2BRefresh", "Refresh");
			 s = s.Replace("NewControl", "Insert");
			 s = s.Replace("Grid1", "Grid");
			 s = s.Replace("PK2BLoadGridState", "K2BLoadGridState");
			 s = s.Replace("K2BTransaccionContext", "K2BTrnContext");
			 s = s.Replace("TopCompoment", "WebComponentTop");
			 s = s.Replace("BottomCompoment", "WebComponentBottom");

			 // The program descriptor rename applies only when the code belongs to a `workWith`
			 // node.
			 if (parentNode.LocalName == "workWith")
			 {
				 s = s.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			 }

			foreach (string sdtConvertedToDomainName in sdtConvertedToDomain)
			{
				// For example, a converted name "MySdt" turns "new MySdt()" into "new ()".
				s = s.Replace(string.Format("{0}()", sdtConvertedToDomainName), "()");
			}

			foreach (ObjectTransformation item in objectTransformationList)
			{
				// These replacements run after the fixed renames above, so each `OldName` is
				// matched against text that has already been rewritten.
				s = s.Replace(item.OldName, item.NewName);
			}

			// The final rewrite runs on the fully renamed text.
			s = ToEvo3OrderConverter.ConvertCardalSourceToTilo(s, ParserType.EntityServices);

			return s;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Every pass mutates the same document. Parameter conversion runs before the tab
			// merge, so the `SetWebComponent` code is already converted when it is copied into
			// `LoadAllTabs`.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabsNode = null;
			XmlElement setWebComponentNode = null;
			string beginCode = null;
			string endCode = null;
			// The two subs are looked up separately in each `entityManager` events block. A block
			// that lacks either sub is left unchanged.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				setWebComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabsNode != null && setWebComponentNode != null)
				{
					// The `SetWebComponent` begin and end code are concatenated with no separator
					// between them.
					beginCode = string.Empty;
					if (setWebComponentNode.Attributes["beginCode"] != null)
					{
						beginCode += setWebComponentNode.Attributes["beginCode"].Value;
					}

					if (setWebComponentNode.Attributes["endCode"] != null)
					{
						beginCode += setWebComponentNode.Attributes["endCode"].Value;
					}

					if (loadAllTabsNode.Attributes["endCode"] != null)
					{
						endCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, beginCode);
						loadAllTabsNode.Attributes["endCode"].Value = endCode;
						// The `SetWebComponent` sub is removed only after its code has been merged
						// into a `LoadAllTabs` `endCode`. Without an `endCode` both subs stay
						// untouched.
						eventsNode.RemoveChild(setWebComponentNode);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode = null;
			// Despite its name, `eventsNode` holds each `workWith` or `subWorkWith` element here.
			// The page and pageCount values are applied only where an `attributes` child exists.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributesNode = eventsNode.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					SetPropertyValueInNodeAsPropertyName(eventsNode, attributesNode, "page");
					SetPropertyValueInNodeAsPropertyName(eventsNode, attributesNode, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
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
			// Each primary key attribute name gets a `&` prefix. Take a key "CustomerId": "x =
			// CustomerId" becomes "x = &CustomerId". "for each Order CustomerId" first becomes
			// "for each Order &CustomerId" and is then restored to "For Each Order CustomerId".
			using (IEnumerator<TransactionAttribute> priKeys = _mainTransactionObject.Structure.Root.PrimaryKey.GetEnumerator())
			{
				while (priKeys.MoveNext())
				{
					// Double spaces are collapsed twice on every key, so a run of four spaces
					// shrinks to one. This lets the "For Each Order" patterns match text that had
					// extra spacing.
					value = value.Replace("  ", " ")
						.Replace("  ", " ")
						.Replace(priKeys.Current.Name.ToString(), "&" + priKeys.Current.Name.ToString())
						.Replace("For Each Order &" + priKeys.Current.Name.ToString(), "For Each Order " + priKeys.Current.Name.ToString())
						.Replace("for Each Order &" + priKeys.Current.Name.ToString(), "For Each Order " + priKeys.Current.Name.ToString())
						.Replace("for each Order &" + priKeys.Current.Name.ToString(), "For Each Order " + priKeys.Current.Name.ToString())
						.Replace("For each Order &" + priKeys.Current.Name.ToString(), "For Each Order " + priKeys.Current.Name.ToString());
				}
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] lines;
			BaseCollection<string> loadAllTags;
			string setTabsCode;
			// `&TabOption` is renamed to `&Tab` in both code strings, so the inserted lines and
			// the existing lines refer to the same variable.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// The text is split on '\n' only, so any '\r' stays at the end of each line.
			lines = loadAllTabsCode.Split(new char[] { '\n' });
			loadAllTags = new BaseCollection<string>();
			setTabsCode = webComponentCode.Replace("&TabOption", "&Tab");
			setTabsCode = setTabsCode.Replace("Data.Object", "&Tab.WebComponent");
			// Before every line that starts exactly with "&Tabs.Add(", the code inserts three
			// things: a Link assignment, a ComponentType assignment, and the web component code. A
			// line with leading whitespace does not match and gets nothing inserted. For example,
			// two Add lines produce six inserted entries.
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].StartsWith("&Tabs.Add("))
				{
					loadAllTags.Add("&Tab.Link = \"#EntityManagerLink#\"");
					loadAllTags.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					loadAllTags.Add(setTabsCode);
				}
				loadAllTags.Add(lines[i]);
			}
			// The lines are rejoined with '\n', so the output keeps the input's line structure
			// plus the inserted entries.
			return string.Join("\n", loadAllTags);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement setWebComponentNode = null;

			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				// Every `eventOrSub` is expected to carry both `type` and `name` attributes. Only
				// the first matching Sub is returned, and null is returned when none matches.
				if (eventNode.Attributes["type"].Value == "Sub" && eventNode.Attributes["name"].Value == subName)
				{
					setWebComponentNode = eventNode;
					break;
				}
			}
			return setWebComponentNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each of the four reserved action names gets a "User" prefix. The same rename is then
			// applied to the event code of the element that contains the actions.
			foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
			{
				actionNode.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
			{
				actionNode.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
			{
				actionNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
			{
				actionNode.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The code climbs from the action to its `actions` parent and then to that element's
			// parent, and rewrites the code of all its events. The replacement is a plain
			// substring match, so "InsertRow" also becomes "UserInsertRow".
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
			// The new element is created in the level's document but is not attached to it. The
			// caller has to insert the returned `entityManager` element.
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");

			XmlElement compNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(compNode);

			XmlElement genNode = compNode.OwnerDocument.CreateElement("general");
			compNode.AppendChild(genNode);

			// The `code` and `description` attributes are appended before they are set, because
			// indexing a missing attribute returns null.
			genNode.Attributes.Append(genNode.OwnerDocument.CreateAttribute("code"));
			genNode.Attributes.Append(genNode.OwnerDocument.CreateAttribute("description"));

			genNode.Attributes["code"].Value = "General";
			genNode.Attributes["description"].Value = "General";
			return entityManagerNode;
		}
	}
}
