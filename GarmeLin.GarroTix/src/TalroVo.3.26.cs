/*
 * Rewrites a converted pattern instance held as XML, mostly by text edits to the beginCode and
 * endCode attributes of eventOrSub elements and partly by changing the element tree.
 * PostConversionMain runs five steps in a fixed order: link conversion, global renaming of code,
 * turning primary-key attribute names into variables in entityManager events, merging the
 * SetWebComponent sub into LoadAllTabs, then paging properties. The renaming reads the
 * sdtConvertedToDomain names and the given object transformations, and the key step reads
 * _mainTransactionObject. PostActionConversionFixReservedWords is not part of that sequence; it
 * renames four actions and their old names in the sibling events.
 */
using System;
using System.Linq;
using Artech.Common.Collections;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Core;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using System.ComponentModel.Design;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections.Specialized;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Artech.Packages.Patterns.Sequences;
using Artech.Common.Errors;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(System.Xml.XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Visits every eventOrSub in the document; the grandparent is passed on so
			// UpdateUserCode can tell whether the code belongs to a workWith element.
			foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
			{
				if (node.Attributes["beginCode"] != null)
					node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
				if (node.Attributes["endCode"] != null)
					node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Plain, case-sensitive substring replacements, so they also hit longer names that
			// contain them. RptControlExcel must go before RptControl, or it would become
			// ReportExcel.
			string newCode = code.Replace("RptControlExcel", "Export");
			newCode = newCode.Replace("RptControl", "Report");
			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			// Substring match: Grid12 would also become Grid2.
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			newCode = newCode.Replace("TopCompoment", "WebComponentTop");
			newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");
			// The PgmDescriptorTextBlock rename applies only when the grandparent element is named
			// workWith.
			if (parentNode.LocalName == "workWith")
				newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			foreach (string str in this.sdtConvertedToDomain)
			{
				// Strips a converted SDT name written right before a call, so MySdt() becomes ().
				newCode = newCode.Replace(string.Format("{0}()", str), "()");
			}

			foreach (ObjectTransformation objTransf in objectTransformationList)
			{
				// Renames run in list order, so a later rename can act on text an earlier one
				// produced.
				newCode = newCode.Replace(objTransf.OldName, objTransf.NewName);
			}
			// Runs last, on code that already has every textual rename applied.
			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, Architecture.Language.Parser.ParserType.WorkWithDevices);
			return newCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			// Runs before the key and tab steps, so those see code that is already renamed.
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// An events element is changed only if both subs exist and LoadAllTabs has endCode;
			// otherwise it and SetWebComponent stay as they are.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{

				XmlElement loadAllTabsNode = null;
				XmlElement setWebComponentNode = null;
				string webComponentNode = string.Empty;
				string output;


				if ((loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode)) == null)
					continue;
				if ((setWebComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode)) == null)
					continue;

				// Begin and end code are joined with no separator between them.
				if (setWebComponentNode.Attributes["beginCode"] != null)
					webComponentNode = webComponentNode + setWebComponentNode.Attributes["beginCode"].Value;
				if (setWebComponentNode.Attributes["endCode"] != null)
					webComponentNode = webComponentNode + setWebComponentNode.Attributes["endCode"].Value;

				if (loadAllTabsNode.Attributes["endCode"] == null)
					continue;

				output = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, webComponentNode);

				loadAllTabsNode.Attributes["endCode"].Value = output;

				// SetWebComponent is removed only after its code has been copied into LoadAllTabs.
				eventsNode.RemoveChild(setWebComponentNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Covers both workWith and subWorkWith elements, skipping any without an attributes
			// child.
			foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode;
				if ((attributesNode = workWithNode.SelectSingleNode("attributes")) == null)
					continue;
				ModifyAttributeValue(workWithNode, attributesNode, "page");
				ModifyAttributeValue(workWithNode, attributesNode, "pageCount");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (node.Attributes["beginCode"] != null)
					node.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(node.Attributes["beginCode"].Value);
				if (node.Attributes["endCode"] != null)
					node.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(node.Attributes["endCode"].Value);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute tatt in (this._mainTransactionObject as TransactionBase).TransactionLevel.PrimaryKey)
			{
				// Two passes of halving collapse runs of up to four spaces into one, so the Order
				// patterns below match text such as For Each Order  &Id.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Each whole-word primary key name not already a variable becomes one. The next lines
				// turn it back into an attribute where it is an order key, and the result is
				// always spelled "For Each Order".
				value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(tatt.Name) + @"(?!\w)", "&" + tatt.Name.Replace("$", "$$"));
				// With key CustomerId, For Each Order CustomerId becomes For Each Order
				// &CustomerId above and is restored here. A $ in the name was doubled in the regex
				// replacement so it stays literal.
				value = value.Replace("For Each Order &" + tatt.Name, "For Each Order " + tatt.Name);
				value = value.Replace("for Each Order &" + tatt.Name, "For Each Order " + tatt.Name);
				value = value.Replace("for each Order &" + tatt.Name, "For Each Order " + tatt.Name);
				value = value.Replace("For each Order &" + tatt.Name, "For Each Order " + tatt.Name);
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] lines;
			// Also turns &TabOptions into &Tabs, which the &Tabs.Add( check below relies on.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting on \n alone keeps any \r at line ends, and the rejoin puts it back
			// unchanged.
			lines = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> output = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			// The SetWebComponent code now targets the current tab's WebComponent.
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < lines.Length; i++)
			{
				// Matches only lines with no leading whitespace. Each match gets the link, the
				// component type and the whole web component code inserted before it, so with two
				// Add lines that code appears twice.
				if (lines[i].StartsWith("&Tabs.Add("))
				{
					output.Add("&Tab.Link = \"#EntityManagerLink#\"");
					output.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					output.Add(webComponentCode);
				}
				output.Add(lines[i]);
			}
			return string.Join("\n", output);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
			{
				// Returns the first sub whose name matches exactly, including case; events of
				// other types are passed over.
				if ((item.Attributes["type"].Value == "Sub") && (item.Attributes["name"].Value == subName))
					return item;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// An XPath starting with // searches the whole document, not just the part under
			// instanceNode.
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				// The action is renamed before its events are edited; the event edit only changes
				// code text.
				actionNode.Attributes["name"].Value = "UserDelete";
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
			// Goes from the action up two levels, past its actions container, to the element that
			// owns the events. The replace is a plain substring one, so a name such as IsDeleted
			// also becomes IsUserDeleted.
			foreach (XmlElement subNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (subNode.Attributes["beginCode"] != null)
				{
					subNode.Attributes["beginCode"].Value = subNode.Attributes["beginCode"].Value.Replace(oldName, newName);
				}
				if (subNode.Attributes["endCode"] != null)
				{
					subNode.Attributes["endCode"].Value = subNode.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}
	}
}
