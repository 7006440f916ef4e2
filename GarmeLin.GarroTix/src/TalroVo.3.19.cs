/*
 * Rewrites a converted pattern instance XML document in place, after conversion.
 * PostConversionMain runs its steps in a fixed order: link conversion, a global user-code update,
 * turning entity-manager primary-key attributes into variables, merging the SetWebComponent sub
 * into LoadAllTabs, and paging-attribute renames. Each step picks elements with XPath and edits
 * their beginCode/endCode attribute text using plain string replacements. Reserved action names
 * are renamed separately, and those renames are carried into the sibling event code. The helper
 * and state members used here without being declared in this class (sdtConvertedToDomain,
 * _mainTransactionObject, RenameAttribute and others) come through PatternImportHelper.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Wizard;
using Artech.Architecture.Language.Generation;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Schema;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers.Tuning;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Internal;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Resources;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI.Script;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Xml;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		#region PostConversioExecution

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// The order of these replacements matters: "RptControlExcel" must be handled before
			// "RptControl", otherwise "RptControlExcel" would become "ReportExcel" instead of
			// "Export".
			string tempcode = code.Replace("RptControlExcel", "Export");
			tempcode = tempcode.Replace("RptControl", "Report");
			tempcode = tempcode.Replace("K2BRefresh", "Refresh");
			tempcode = tempcode.Replace("NewControl", "Insert");
			tempcode = tempcode.Replace("Grid1", "Grid");
			tempcode = tempcode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			tempcode = tempcode.Replace("K2BTransaccionContext", "K2BTrnContext");
			tempcode = tempcode.Replace("TopCompoment", "WebComponentTop");
			tempcode = tempcode.Replace("BottomCompoment", "WebComponentBottom");
			// The program-descriptor rename applies only when the code's parent element is a
			// workWith node.
			if (parentNode.LocalName == "workWith")
			{
				tempcode = tempcode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			foreach (string sdt in sdtConvertedToDomain)
			{
				// Each SDT name in sdtConvertedToDomain loses its constructor-style prefix, so for
				// an entry "Filters" the text "Filters()" becomes "()".
				tempcode = tempcode.Replace(string.Format("{0}()",sdt), "()");
			}
			foreach (ObjectTransformation ot in objectTransformationList)
			{
				// Object renames run after the fixed replacements above, so they match against
				// text that has already been rewritten.
				tempcode = tempcode.Replace(ot.OldName, ot.NewName);
			}
			
			tempcode = tempcode.ConvertCardalSourceToTilo(ParserType.CSharp); 
			
			return tempcode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The first two steps work on the user code before the entity-manager and paging steps
			// rewrite it further.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				// The lookup is repeated for each entityManager events element on its own.
				XmlElement loadAllTabsNode = null, webComponentNode = null;
				string webComponentCode = string.Empty, loadAllTabsCode = string.Empty;
				loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				webComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
				// Nothing changes unless both subs exist under the same events element.
				if (loadAllTabsNode != null && webComponentNode != null)
				{
					webComponentCode = string.Empty;
					if (webComponentNode.Attributes["beginCode"] != null)
					{
						webComponentCode += webComponentNode.Attributes["beginCode"].Value;
					}
					if (webComponentNode.Attributes["endCode"] != null)
					{
						webComponentCode += webComponentNode.Attributes["endCode"].Value;
					}
					// The merge and the removal of SetWebComponent happen only when LoadAllTabs
					// has an endCode. The merged web component text is beginCode followed directly
					// by endCode, with no separator.
					if (loadAllTabsNode.Attributes["endCode"] != null)
					{
						loadAllTabsCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, webComponentCode);
						loadAllTabsNode.Attributes["endCode"].Value = loadAllTabsCode;
						eventsNode.RemoveChild(webComponentNode);
					}
				}
				
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// The union selects both workWith and subWorkWith elements at any depth; elements that
			// have no attributes child are skipped.
			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributes = node.SelectSingleNode("attributes");
				if (attributes != null)
				{
					RenameAttribute(node, attributes, "page");
					RenameAttribute(node, attributes, "pageCount");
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
			// The text is rewritten once for each attribute in the main transaction's root-level
			// primary key.
			foreach (TransactionAttribute item in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// The double replace collapses any run of two to four spaces into one. For
				// example, four spaces become two and then one. This keeps the "For Each Order"
				// patterns below matchable.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Every occurrence of each primary key attribute name is prefixed with "&",
				// turning it into a variable; names already written as variables keep one "&".
				value = value.Replace(item.Name, "&" + item.Name);
				value = value.Replace("&&" + item.Name, "&" + item.Name);
				// This undoes the "&" prefix on For Each Order clauses and normalises their
				// casing. For example, "for each Order CustomerId" first becomes "for each Order
				// &CustomerId" and then "For Each Order CustomerId".
				value = value.Replace("For Each Order &" + item.Name, "For Each Order " + item.Name);
				value = value.Replace("for Each Order &" + item.Name, "For Each Order " + item.Name);
				value = value.Replace("for each Order &" + item.Name, "For Each Order " + item.Name);
				value = value.Replace("For each Order &" + item.Name, "For Each Order " + item.Name);
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// For example, "&TabOption = new TabOptions.TabOptionsItem()" becomes "&Tab = new()".
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab").Replace("new TabOptions.TabOptionsItem()", "new()");
			string[] loadAllTabsLines = loadAllTabsCode.Split('\n');
			BaseCollection<string> lines = new BaseCollection<string>();
			// References to Data.Object in the sub's code are redirected to the current tab's
			// WebComponent.
			string newWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab").Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < loadAllTabsLines.Length; i++)
			{
				// Ahead of every "&Tabs.Add(" line, three entries are inserted: the link
				// placeholder, the UserDefined component type and the full web component code.
				// That code is therefore repeated once for each tab added.
				if (loadAllTabsLines[i].Contains("&Tabs.Add("))
				{
					lines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					lines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					lines.Add(newWebComponentCode);
					lines.Add(loadAllTabsLines[i]);
				}
				else
				{
					lines.Add(loadAllTabsLines[i]);
				}
			}
			
			// The text was split on '\n' only, so any '\r' at the end of a line survives the
			// rejoin unchanged.
			return string.Join("\n", lines.ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement loadAllTabsNode = null;
			// Only the type attribute is checked first; name is read just for Sub entries. The
			// first match ends the search, and null is returned when there is none.
			foreach (XmlElement tbNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (tbNode.Attributes["type"].Value == "Sub")
				{
					if (tbNode.Attributes["name"].Value == subName)
					{
						loadAllTabsNode = tbNode;
						break;
					}
				}
			}
			return loadAllTabsNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{


			// Each reserved action name gets a "User" prefix, and the same rename is then pushed
			// into the event code beside the actions.
			foreach (XmlNode t in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				{
					t.Attributes["name"].Value = "UserDelete";
					PostConversionEventFixReservedWordsConversionChanged(t, "Delete", "UserDelete");

				}
			}

			foreach (XmlNode t in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				{
					t.Attributes["name"].Value = "UserInsert";
					PostConversionEventFixReservedWordsConversionChanged(t, "Insert", "UserInsert");

				}
			}
			foreach (XmlNode t in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				{
					t.Attributes["name"].Value = "UserUpdate";
					PostConversionEventFixReservedWordsConversionChanged(t, "Update", "UserUpdate");
				}
			}
			foreach (XmlNode t in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				{
					t.Attributes["name"].Value = "UserDisplay";
					PostConversionEventFixReservedWordsConversionChanged(t, "Display", "UserDisplay");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Two levels up from the action is the element that holds both actions and events.
			// Every occurrence of the old name in that element's event code is replaced, including
			// occurrences inside longer words.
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
		
		/// 1 - entityManager
		/// 2 - entityManager components
		/// 3 - entityManager level code (general)

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The new element is created in levelNode's document but is not attached to any node;
			// the caller has to insert it.
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement entityManagerComponentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(entityManagerComponentsNode);
			XmlElement entityManagerGeneralNode = entityManagerComponentsNode.OwnerDocument.CreateElement("general");
			entityManagerComponentsNode.AppendChild(entityManagerGeneralNode);

			// Both attributes are created empty and then set to "General", giving a single default
			// general component.
			entityManagerGeneralNode.Attributes.Append(entityManagerGeneralNode.OwnerDocument.CreateAttribute("code"));
			entityManagerGeneralNode.Attributes.Append(entityManagerGeneralNode.OwnerDocument.CreateAttribute("description"));
			entityManagerGeneralNode.Attributes["code"].Value = "General";
			entityManagerGeneralNode.Attributes["description"].Value = "General";

			return entityManagerNode;
		}
		#endregion
	}
}
