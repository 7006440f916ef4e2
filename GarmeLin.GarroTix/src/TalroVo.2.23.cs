/*
 * Rewrites a converted pattern instance XML document in place. Event code in beginCode and endCode
 * elements gets renamed names, primary key attribute names are turned into & variables, a
 * tab-loading subroutine is merged with its web component subroutine, and reserved action names
 * are renamed. PostConversionMain runs a fixed sequence of passes over one document, and each pass
 * finds its nodes by XPath. UpdateUserCode rewrites a single code string.
 * GenerateSingleEntityManager returns a detached entityManager element holding one General
 * component.
 */
using System;
using System.Xml;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Artech.Common.Exceptions;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Applies fixed substring replacements, then object renames, then the order converter, and
		/// returns the result. Order matters: "RptControlExcel" must become "Export" before the
		/// "RptControl" rule runs, or it would turn into "ReportExcel".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string UpdateUserCode(string code,BaseCollection<ObjectTransformation> objectTransformationList,XmlNode parentNode)
		{
			string newCode = code.Replace("RptControlExcel","Export");
			newCode = newCode.Replace("RptControl","Report");
			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext","K2BTrnContext"); 
			newCode = newCode.Replace("TopCompoment","WebComponentTop");
			newCode = newCode.Replace("BottomCompoment","WebComponentBottom");
			// The program descriptor rename applies only when the code belongs to a workWith node.
			if (parentNode.LocalName == "workWith")
			{
 				newCode = newCode.Replace("K2BPgmDesc","PgmDescriptorTextBlock"); 
			}

			// Any name in sdtConvertedToDomain followed directly by "()" collapses to a bare "()",
			// so "Foo()" becomes "()".
			foreach (string sdt in sdtConvertedToDomain)
			{
				newCode = newCode.Replace(string.Format("{0}()", sdt),"()");
			}

			// Object renames run after the fixed renames, so OldName is matched against text that
			// has already been renamed.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				newCode = newCode.Replace(transformation.OldName, transformation.NewName);
			}
			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.CSharp);
			return (newCode);
		}
		/// <summary>
		/// The key-to-variable pass runs before the tabs merge, so the SetWebComponent code is
		/// already converted when it is copied into LoadAllTabs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile,BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);													
		}
		/// <summary>
		/// The merge happens only when an events node has both a LoadAllTabs Sub and a
		/// SetWebComponent Sub, and LoadAllTabs has an endCode. Only then is SetWebComponent
		/// removed; otherwise both subs stay unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSubroutine =  GetSubCodeBySubName("LoadAllTabs", eventsNode);
				if (loadAllTabsSubroutine != null)
				{
					XmlElement webComponentSubroutine =  GetSubCodeBySubName("SetWebComponent", eventsNode);
					if (webComponentSubroutine != null)
					{
						// The begin and end code are joined with no separator between them.
						string webComponentCode = string.Empty;
						if (webComponentSubroutine.SelectSingleNode("beginCode") != null)
						{
							webComponentCode += webComponentSubroutine.SelectSingleNode("beginCode").InnerText;
						}
						if (webComponentSubroutine.SelectSingleNode("endCode") != null)
						{
							webComponentCode += webComponentSubroutine.SelectSingleNode("endCode").InnerText;
						}
						if (loadAllTabsSubroutine.SelectSingleNode("endCode") != null)
						{
							string newLoadAllTabsCode = ParseExtendedTabsCode(loadAllTabsSubroutine.SelectSingleNode("endCode").InnerText,webComponentCode);
							loadAllTabsSubroutine.SelectSingleNode("endCode").InnerText = newLoadAllTabsCode;
							eventsNode.RemoveChild(webComponentSubroutine);
						}
					}
				}

			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Elements without an attributes child are skipped. The "page" and "pageCount" renames
			// are done in that order.
			foreach (XmlNode actionPropertiesElement in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode workWithElementToModify = actionPropertiesElement.SelectSingleNode("attributes");
				if (workWithElementToModify == null)
				{
					continue;
				}
				ReplacePagingPropertyName(actionPropertiesElement, workWithElementToModify, "page");
				ReplacePagingPropertyName(actionPropertiesElement, workWithElementToModify, "pageCount");
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Every eventOrSub under an entityManager is converted, including the LoadAllTabs and
			// SetWebComponent subs that are merged later.
			foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (node.SelectSingleNode("beginCode") !=null)
				{
					node.SelectSingleNode("beginCode").InnerText=ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("beginCode").InnerText);
				}
				if (node.SelectSingleNode("endCode") !=null)
				{
					node.SelectSingleNode("endCode").InnerText =ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("endCode").InnerText);
				}

			}
		}

		/// <summary>
		/// Runs once per primary key attribute of _mainTransactionObject. For key CustomerId,
		/// "Where CustomerId = 1" becomes "Where &amp;CustomerId = 1", while "&amp;CustomerId" and
		/// "CustomerIdOld" stay unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach(TransactionAttribute key in(_mainTransactionObject.Structure.Root.PrimaryKey))
			{
				// Two halving passes turn runs of up to four spaces into one space, so the "For
				// Each Order" matches below see single spaces.
				value =value.Replace("  "," ");
				value =value.Replace("  "," ");
				// Only whole words that are not already variables are prefixed.
				value =Regex.Replace(value,@"(?<![&\w])"+Regex.Escape(key.Name)+@"(?!\w)","&"+key.Name);
				// Undoes the prefix inside For Each Order clauses. "for each Order CustomerId"
				// first becomes "for each Order &CustomerId", then "For Each Order CustomerId",
				// with the casing normalized.
				value = value.Replace("For Each Order &"+key.Name,"For Each Order "+key.Name);
				value = value.Replace("for Each Order &"+key.Name,"For Each Order "+key.Name);
				value = value.Replace("for each Order &"+key.Name,"For Each Order "+key.Name);
				value =value.Replace("For each Order &"+key.Name,"For Each Order "+key.Name);

			}
			return value;
		}

		/// <summary>
		/// Replacing "&amp;TabOption" also turns "&amp;TabOptions" into "&amp;Tabs", which is what
		/// the "&amp;Tabs.Add(" check matches. Three setup lines, including the web component code
		/// aimed at &amp;Tab.WebComponent, are inserted before every Add line, so two Add calls get
		/// two copies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption","&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()","new()");
			// Splitting on '\n' leaves any '\r' on its line, and joining with "\n" restores the
			// original line endings.
			string[] generatedLines = loadAllTabsCode.Split(new [] {'\n'});
			BaseCollection<string> newLoadAllTabsCodeLines = new BaseCollection<string> ();
			webComponentCode = webComponentCode.Replace("&TabOption","&Tab");

			for (int index=0; index < generatedLines.Length; index++)
			{
 				if (generatedLines[index].Contains("&Tabs.Add("))
				{
					string tabWebComponentName = webComponentCode.Replace("Data.Object","&Tab.WebComponent");
					newLoadAllTabsCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newLoadAllTabsCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newLoadAllTabsCodeLines.Add(tabWebComponentName);
				}
				newLoadAllTabsCodeLines.Add(generatedLines[index]);
			}

			return (string.Join("\n", newLoadAllTabsCodeLines.ToArray()));
		}

		/// <summary>
		/// Returns the first direct eventOrSub child whose type is "Sub" and whose name matches
		/// subName exactly, or null if there is none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement node in eventsNode.SelectNodes("eventOrSub"))
			{
 				if (node.SelectSingleNode("type") .InnerText != "Sub" || node.SelectSingleNode("name") .InnerText != subName)
				{
  					continue;
				}
				return node;
			}
			return null;
		}

		/// <summary>
		/// The XPath starts with "//", so actions anywhere in the owner document are renamed, not
		/// only those under instanceNode. Each rename is also applied to the events beside that
		/// action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				actionNode.SelectSingleNode("name").InnerText="UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(actionNode,"Insert","UserInsert");
			}
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				actionNode.SelectSingleNode("name").InnerText="UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(actionNode,"Update","UserUpdate");
			}
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNode.SelectSingleNode("name").InnerText="UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(actionNode,"Delete","UserDelete");
			}
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				actionNode.SelectSingleNode("name").InnerText="UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(actionNode,"Display","UserDisplay");
			}
		}
		/// <summary>
		/// Goes up two levels from the action to the element holding both actions and events. The
		/// replacement is a plain substring match, so any text containing oldName is changed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode,string oldName,string newName)
		{
			foreach (XmlElement node in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (node.SelectSingleNode("beginCode") !=null)
				{
					node.SelectSingleNode("beginCode").InnerText = node.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				}
				if (node.SelectSingleNode("endCode") !=null)
				{
					node.SelectSingleNode("endCode").InnerText = node.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);				
				}
			}
		}

		/// <summary>
		/// The new element belongs to levelNode's document but is not appended to it; the caller
		/// must insert it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManagerNode = (XmlElement)levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement entityManagerComponentsNode = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(entityManagerComponentsNode);
			XmlElement entityManagerGeneralNode = (XmlElement)entityManagerComponentsNode.OwnerDocument.CreateElement("general");
			entityManagerComponentsNode.AppendChild(entityManagerGeneralNode);
			XmlElement entityManagerGeneralCode = entityManagerGeneralNode.OwnerDocument.CreateElement("code");
			entityManagerGeneralNode.AppendChild(entityManagerGeneralCode);
			XmlElement entityManagerGeneralDescription = entityManagerGeneralNode.OwnerDocument.CreateElement("description");
			entityManagerGeneralNode.AppendChild(entityManagerGeneralDescription);
			// SelectSingleNode finds the code and description children appended just above.
			entityManagerGeneralNode.SelectSingleNode("code").InnerText = "General";
			entityManagerGeneralNode.SelectSingleNode("description").InnerText = "General";

			return entityManagerNode;

		}
	}
}
