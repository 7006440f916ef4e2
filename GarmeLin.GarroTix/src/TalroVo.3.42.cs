/*
 * Post-processes a converted pattern instance XML document, mostly by plain substring replacement
 * inside the beginCode and endCode attributes of eventOrSub elements. PostConversionMain runs its
 * steps in a fixed order over the same document. Entity manager code gets primary key names
 * prefixed as variables, and the SetWebComponent sub is merged into LoadAllTabs. UpdateUserCode
 * applies a fixed rename table, the sdtConvertedToDomain names and the caller's transformations,
 * then passes the text to an events-order converter. Reserved action names are renamed together
 * with the related event code, and GenerateSingleEntityManager builds a minimal entityManager
 * element.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Replacements run in sequence on the growing result, so "RptControlExcel" must be handled
		/// before its prefix "RptControl"; otherwise "RptControlExcel.Visible" would become
		/// "ReportExcel.Visible" instead of "Export.Visible". All matches are substrings, not whole
		/// words.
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
			// K2BPgmDesc is renamed only when the owning node is a workWith element.
			if (parentNode.LocalName == "workWith")
			{
				result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// A call such as "MySdt()" for a name in sdtConvertedToDomain is reduced to "()", so
			// "&x = MySdt()" becomes "&x = ()".
			foreach (string sdtName in sdtConvertedToDomain)
			{
				result = result.Replace(string.Format("{0}()", sdtName), "()");
			}
			// Caller transformations see text the fixed table has already renamed, and each one
			// sees the output of the ones before it.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				result = result.Replace(transformation.OldName, transformation.NewName);
			}
			// The fully renamed text goes through the events-order converter, and its output is
			// what is returned.
			result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.Events);
			return result;
		}

		/// <summary>
		/// Parameter conversion runs before the extended tabs merge, so the SetWebComponent code
		/// copied into LoadAllTabs already carries the "&amp;" prefixes added to primary key names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		/// <summary>
		/// Merging happens only when both subs exist and LoadAllTabs has an endCode. Without that
		/// endCode nothing changes and SetWebComponent stays.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				XmlElement setWebComponentSub = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabsSub == null || setWebComponentSub == null)
				{
					continue;
				}
				// The begin and end code are joined with no separator between them, and either may
				// be missing.
				string webComponentCode = string.Empty;
				if (setWebComponentSub.Attributes["beginCode"] != null)
				{
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["beginCode"].Value;
				}
				if (setWebComponentSub.Attributes["endCode"] != null)
				{
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["endCode"].Value;
				}
				if (loadAllTabsSub.Attributes["endCode"] != null)
				{
					string newCode = ParseExtendedTabsCode(loadAllTabsSub.Attributes["endCode"].Value, webComponentCode);
					loadAllTabsSub.Attributes["endCode"].Value = newCode;
					eventsNode.RemoveChild(setWebComponentSub);
				}
			}
		}

		/// <summary>
		/// Nodes without an attributes child are skipped; page and pageCount are converted
		/// separately through ConvertPagingProperty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = workWithNode.SelectSingleNode("attributes");
				if (attributesNode == null)
				{
					continue;
				}
				ConvertPagingProperty(workWithNode, attributesNode, "page");
				ConvertPagingProperty(workWithNode, attributesNode, "pageCount");
			}
		}

		/// <summary>
		/// Begin and end code are converted independently, and absent attributes are left
		/// untouched.
		/// </summary>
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

		/// <summary>
		/// The loop runs once per primary key attribute of the root level of
		/// _mainTransactionObject. With no key attributes the value is returned unchanged, without
		/// even collapsing spaces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute attribute in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
			{
				// Each pass halves runs of spaces, so two passes turn up to four spaces into one.
				// This lets "For Each Order    CustomerId" match the fixed single-space patterns
				// below.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Every occurrence of the attribute name not already preceded by "&" gets an "&"
				// prefix, including occurrences inside longer identifiers. The following lines strip
				// it again only in the four casings of "For Each Order" listed here.
				value = Regex.Replace(value, "(?<!&)" + Regex.Escape(attribute.Name), m => "&" + m.Value);
				// Example with attribute CustomerId: "For Each Order CustomerId" first becomes
				// "For Each Order &CustomerId" and is then restored here, while an existing
				// "&CustomerId" is left alone by the lookbehind.
				value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}
			return value;
		}

		/// <summary>
		/// "&amp;TabOption" becomes "&amp;Tab", which also turns "&amp;TabOptions.Add(" into
		/// "&amp;Tabs.Add(" before the line search.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Lines are split only on '\n', so any '\r' stays at the end of its line.
			string[] lines = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> newLines = new BaseCollection<string>();
			string componentCode = webComponentCode.Replace("&TabOption", "&Tab");
			componentCode = componentCode.Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < lines.Length; i++)
			{
				// Example: the lines "&Tab.Code = 'A'" and "&Tabs.Add(&Tab)" come out as the code
				// line, then the Link, ComponentType and component code lines, then the Add line.
				// The component code is inserted again before every Add.
				if (lines[i].Contains("&Tabs.Add("))
				{
					newLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					// The component code may hold several lines; it is added as one entry and
					// split back apart by the '\n' join.
					newLines.Add(componentCode);
				}
				newLines.Add(lines[i]);
			}
			return string.Join("\n", newLines.ToArray());
		}

		/// <summary>
		/// Returns the first eventOrSub whose type is "Sub" and whose name equals subName, or null
		/// if there is none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventNode.Attributes["type"].Value == "Sub" && eventNode.Attributes["name"].Value == subName)
				{
					return eventNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Each action named Insert, Update, Delete or Display gets a "User" prefix. The old name
		/// is replaced in the event code of the element holding its actions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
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
			// Going up two parents from the action reaches the element that contains both actions
			// and events.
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

		/// <summary>
		/// The new element belongs to levelNode's document but is not attached anywhere; the caller
		/// must append it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement components = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(components);
			XmlElement general = components.OwnerDocument.CreateElement("general");
			components.AppendChild(general);
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));
			general.Attributes["code"].Value = "General";
			general.Attributes["description"].Value = "General";
			return entityManager;
		}
	}
}
