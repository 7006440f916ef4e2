/*
 * Post-processes an imported pattern instance held as an XmlDocument, rewriting generated user
 * code and restructuring nodes to fit the target pattern. PostConversionMain runs five passes in a
 * fixed order: link conversion, a global user-code update, turning entity-manager key attribute
 * references into variables, merging tab web-component code, then paging properties.
 * UpdateUserCode applies identifier renames, the _sdtConvertedToDomain_ call shortening and the
 * ObjectTransformation list to one code string. Further public helpers rename reserved action
 * names in events code and build a default entityManager element.
 */
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Methods -> Post Conversion

		/// <summary>
		/// Returns the rewritten code after a chain of plain substring replacements, each applied
		/// to the output of the previous one. Longer names are replaced before their prefixes: with
		/// "RptControl" first, "RptControlExcel" would become "ReportExcel" and never "Export".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string result = code.Replace("RptControlExcel", "Export");
			result = result.Replace("RptControl", "Report");
			result = result.Replace("K2BRefresh", "Refresh");
			result = result.Replace("NewControl", "Insert");
			result = result.Replace("Grid1", "Grid");
			result = result.Replace("PK2BLoadGridState", "K2BLoadGridState");
			result = result.Replace("K2BTransaccionContext", "K2BTrnContext");
			result = result.Replace("TopCompoment", "WebComponentTop");
			result = result.Replace("BottomCompoment", "WebComponentBottom");

			// The "K2BPgmDesc" rename applies only when the owning node is a workWith level.
			if (parentNode.LocalName == "workWith")
			{
				result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			foreach (string sdtName in sdtConvertedToDomain)
			{
				// For each name in sdtConvertedToDomain, a call such as "MySdt()" is shortened to
				// "()".
				result = result.Replace(string.Format("{0}()", sdtName), "()");
			}

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// Transformations run in list order on the accumulated text, so a later OldName
				// can also match text produced by an earlier NewName.
				result = result.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}

			// Runs last, so it sees code with every rename above already applied, parsed as
			// WebPanel source.
			result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.WebPanel);

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Link conversion takes the whole document, while the later passes take its root
			// element. The global user-code update runs before the key attribute conversion, so
			// that conversion works on already-renamed code.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// For each entity-manager events node holding both a SetWebComponent and a LoadAllTabs
			// sub, the first sub's code is woven into the second's endCode.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				// beginCode and endCode are joined with no separator between them.
				string webComponentCode = string.Empty;
				XmlElement setWebComponentSub = GetSubCodeBySubName("SetWebComponent", eventsNode);
				XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", eventsNode);

				if (setWebComponentSub != null && loadAllTabsSub != null)
				{
					if (GetChildNode(setWebComponentSub, "beginCode") != null)
					{
						webComponentCode += GetChildNode(setWebComponentSub, "beginCode").InnerText;
					}

					if (GetChildNode(setWebComponentSub, "endCode") != null)
					{
						webComponentCode += GetChildNode(setWebComponentSub, "endCode").InnerText;
					}

					if (GetChildNode(loadAllTabsSub, "endCode") != null)
					{
						string code = GetChildNode(loadAllTabsSub, "endCode").InnerText;
						GetChildNode(loadAllTabsSub, "endCode").InnerText = ParseExtendedTabsCode(code, webComponentCode);
						// SetWebComponent is removed only when its code was actually merged, that
						// is when LoadAllTabs has an endCode.
						eventsNode.RemoveChild(setWebComponentSub);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Both workWith and subWorkWith levels are handled; a level without an attributes
			// child is skipped.
			foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = GetChildNode(levelNode, "attributes");

				if (attributesNode != null)
				{
					PostConversionConvertAttributeLevelProperty(levelNode, attributesNode, "page");
					PostConversionConvertAttributeLevelProperty(levelNode, attributesNode, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (GetChildNode(eventNode, "beginCode") != null)
				{
					SetChildText(eventNode, "beginCode", ConvertEntityManagerParmAttributeToVariable(GetChildTextStr(eventNode, "beginCode")));
				}

				if (GetChildNode(eventNode, "endCode") != null)
				{
					SetChildText(eventNode, "endCode", ConvertEntityManagerParmAttributeToVariable(GetChildTextStr(eventNode, "endCode")));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Runs once per primary key attribute of the root level; with no key attributes the
			// value is returned untouched, spaces included.
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.RootLevel.PrimaryKey)
			{
				//Remove double whitespaces
				value = value.Replace("  ", " ");
				// Each pass halves runs of spaces, so two passes bring a run of up to four spaces
				// down to one; five spaces end as two.
				value = value.Replace("  ", " ");
				// Prefixes every occurrence of the key name, including inside longer words. A
				// doubled prefix on an existing variable is collapsed, and the later lines undo the
				// prefix only after "For Each Order" in these four casings, and normalise that
				// phrase to "For Each Order".
				value = value.Replace(attribute.Name, "&" + attribute.Name);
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
			string tabWebComponent;

			// This also turns "&TabOptions" into "&Tabs", which is how "&TabOptions.Add(" comes to
			// match the check further down.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			string[] loaLAllTabsCodeArray = loadAllTabsCode.Split('\n');
			BaseCollection<string> finalCodeList = new BaseCollection<string>();

			tabWebComponent = webComponentCode.Replace("&TabOption", "&Tab");
			// In the web-component code, "Data.Object" becomes "&Tab.WebComponent", so the
			// component is assigned to the tab variable.
			tabWebComponent = tabWebComponent.Replace("Data.Object", "&Tab.WebComponent");

			foreach (string line in loaLAllTabsCodeArray)
			{
				// Before each line that adds the tab, three entries are inserted: the link
				// placeholder, the component type and the whole web-component code. As a result
				// the tab is filled in before it is added. The code block is one entry and may
				// span several lines.
				if (line.Contains("&Tabs.Add("))
				{
					finalCodeList.Add("&Tab.Link = \"#EntityManagerLink#\"");
					finalCodeList.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					finalCodeList.Add(tabWebComponent);
				}

				finalCodeList.Add(line);
			}

			return string.Join("\n", finalCodeList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first eventOrSub whose type is exactly "Sub" and whose name matches
			// exactly, or null when there is none.
			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (GetChildTextStr(eventNode, "type") == "Sub")
				{
					if (GetChildTextStr(eventNode, "name") == subName)
					{
						return eventNode;
					}
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each reserved action name gets a "User" prefix, and the same plain substring
			// replacement is applied to the events code beside it. Text such as "DeleteAll"
			// therefore becomes "UserDeleteAll".
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");

				SetChildTextValue(actionNode, "name", "UserDelete");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");

				SetChildTextValue(actionNode, "name", "UserDisplay");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				SetChildTextValue(actionNode, "name", "UserInsert");

				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				SetChildTextValue(actionNode, "name", "UserUpdate");

				PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent is the node that owns both the actions list and the events
			// whose code is rewritten.
			foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (GetChildNode(eventNode, "beginCode") != null)
				{
					SetChildTextValue(eventNode, "beginCode", GetChildTextStr(eventNode, "beginCode").Replace(oldName, newName));
				}

				if (GetChildNode(eventNode, "endCode") != null)
				{
					SetChildTextValue(eventNode, "endCode", GetChildTextStr(eventNode, "endCode").Replace(oldName, newName));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// Builds an entityManager element in the level's document with one "General"
			// component. The element is returned unattached, so the caller must insert it.
			XmlElement EntityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement entityManagerComponents = EntityManager.OwnerDocument.CreateElement("components");
			EntityManager.AppendChild(entityManagerComponents);
			XmlElement general = entityManagerComponents.OwnerDocument.CreateElement("general");
			entityManagerComponents.AppendChild(general);
			general.AppendChild(general.OwnerDocument.CreateElement("code"));
			general.AppendChild(general.OwnerDocument.CreateElement("description"));

			general["code"].InnerText = "General";
			general["description"].InnerText = "General";

			return EntityManager;
		}

		#endregion Methods -> Post Conversion
	}
}
