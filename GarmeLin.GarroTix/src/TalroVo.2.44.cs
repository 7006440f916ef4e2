/*
 * Rewrites pattern instance XML and the user code held in its beginCode and endCode attributes
 * after a conversion. PostConversionMain runs a fixed sequence of passes over the whole document,
 * and most passes edit code through plain string replacement. The entity manager passes prefix
 * primary key attribute names with "&", then merge each SetWebComponent sub into the LoadAllTabs
 * sub. UpdateUserCode applies a chain of renames that ends with the Tilo order converter. Other
 * methods rename reserved action names along with the code that refers to them, and build a fresh
 * entityManager element.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Services.VersionControl;
using Jalnora.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.Attributes;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.CoreServices;

using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Queries;
using Jalnora.Genexus.Common.Parts.Controls;
using GarmeLin.K2B.Common;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts.Images;
using Jalnora.Genexus.Common.Entities;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Simple replacements
			string newCode = code.Replace("RptControlExcel", "Export");
			// Order matters here because "RptControlExcel" must be replaced first; otherwise it
			// would become "ReportExcel" instead of "Export".
			newCode = newCode.Replace("RptControl", "Report");

			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");

			//Always convert TopCompoment -> WebComponentTop
			newCode = newCode.Replace("TopCompoment", "WebComponentTop");
			newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

			//Special sK2B pgmdesc
			if (parentNode.LocalName == "workWith")
			{
				// Only code whose parent node is named workWith gets this rename; subWorkWith and
				// other parents keep K2BPgmDesc.
				newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			//SDT replacements
			foreach (string domain in sdtConvertedToDomain)
			{
				// Strips each converted name in front of an empty argument list, so with Foo in
				// sdtConvertedToDomain, "&x = Foo()" becomes "&x = ()".
				newCode = newCode.Replace(string.Format("{0}()", domain),"()");
			}

			//Replacements of the object transformation list
			foreach (ObjectTransformation objectTrans in objectTransformationList)
			{
				// Pairs apply in list order, so a later pair can rewrite text that an earlier pair
				// produced.
				newCode = newCode.Replace(objectTrans.OldName, objectTrans.NewName);
			}

			//Tilo order convert
			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.Tilo);

			// The returned code has gone through every rename and the Tilo order conversion, in
			// that order.
			return newCode;
		}

		/// <summary>
		/// The pass order carries meaning: parameter attributes become variables in every entity
		/// manager sub before the tab merge copies SetWebComponent code into LoadAllTabs, so the
		/// copied code already has its "&amp;" prefixes.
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
		/// In each entityManager events list that has a SetWebComponent sub, that sub's code is
		/// merged into LoadAllTabs and the sub is removed. If LoadAllTabs is missing or has no
		/// endCode, SetWebComponent stays where it is and nothing changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement webComponentLoadAllTabsSubEvent;
			XmlElement webComponentSetWebComponentSubEvent;
			string webComponentSetTabsCode;
			string newWebComponentLoadAllTabsCode;
			foreach (XmlElement subList in documentElement.SelectNodes("//entityManager/events"))
			{
				webComponentSetWebComponentSubEvent = GetSubCodeBySubName("SetWebComponent", subList);
				if (webComponentSetWebComponentSubEvent != null)
				{
					webComponentLoadAllTabsSubEvent = GetSubCodeBySubName("LoadAllTabs", subList);
					// Reset for each events list so code from one entity manager never leaks into
					// another.
					webComponentSetTabsCode = string.Empty;
					if (webComponentSetWebComponentSubEvent.Attributes["beginCode"] != null)
					{
						webComponentSetTabsCode = webComponentSetTabsCode + GetInnerXml(webComponentSetWebComponentSubEvent.Attributes["beginCode"]);
					}
					if (webComponentSetWebComponentSubEvent.Attributes["endCode"] != null)
					{
						// The begin and end code are concatenated with no separator between them.
						webComponentSetTabsCode = webComponentSetTabsCode + GetInnerXml(webComponentSetWebComponentSubEvent.Attributes["endCode"]);
					}
					if (webComponentLoadAllTabsSubEvent != null)
					{
						if (webComponentLoadAllTabsSubEvent.Attributes["endCode"] != null)
						{
							newWebComponentLoadAllTabsCode = ParseExtendedTabsCode(GetInnerXml(webComponentLoadAllTabsSubEvent.Attributes["endCode"]), webComponentSetTabsCode);
							SetInnerXml(webComponentLoadAllTabsSubEvent.Attributes["endCode"], newWebComponentLoadAllTabsCode);
							subList.RemoveChild(webComponentSetWebComponentSubEvent);
						}
					}
				}
			}
		}
		/// <summary>
		/// For each workWith or subWorkWith level, page and pageCount are handled separately by
		/// PostConversionSplitWorkWithLevelName; a level with no attributes child is skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributes;
			foreach (XmlNode workwith in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributes = workwith.SelectSingleNode("attributes");
				if (attributes == null)
				{
					continue;
				}
				PostConversionSplitWorkWithLevelName(workwith, attributes, "page");
				PostConversionSplitWorkWithLevelName(workwith, attributes, "pageCount");
			}
		}

		/// <summary>
		/// Runs the key-to-variable conversion on the beginCode and endCode of every eventOrSub
		/// under any entityManager events list, reading and writing through GetInnerXml and
		/// SetInnerXml.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement subEvent in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{				
				if (subEvent.Attributes["beginCode"] != null)
				{
					SetInnerXml(subEvent.Attributes["beginCode"], ConvertEntityManagerParmAttributeToVariable(GetInnerXml(subEvent.Attributes["beginCode"])));
				}
				if (subEvent.Attributes["endCode"] != null)
				{
					SetInnerXml(subEvent.Attributes["endCode"], ConvertEntityManagerParmAttributeToVariable(GetInnerXml(subEvent.Attributes["endCode"])));
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Runs once per primary-key attribute, so the space collapsing and prefixing repeat
			// each pass. Each pair of passes turns runs of up to four spaces into one. The replace
			// is plain substring matching; a doubled "&" before a key name is collapsed.
			// "For Each Order" clauses are put back to the bare attribute name, because ordering
			// needs the attribute, not a variable.
			foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{				
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// For key CustomerId, "Where CustomerId = 5" becomes "Where &CustomerId = 5"; text
				// already holding "&CustomerId" first becomes "&&CustomerId" and is restored by
				// the next line.
				value = value.Replace(attribute.Name, "&" + attribute.Name);
				value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);
				// Only these four capitalizations are matched, and all of them come out as "For
				// Each Order". The space collapsing above lets "For Each Order  &X" with a double
				// space match too.
				value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}
			return value;
		}
		/// <summary>
		/// "&amp;TabOption" is renamed before splitting, so "&amp;TabOptions.Add(" becomes
		/// "&amp;Tabs.Add(" and is then matched. For example, with code "&amp;Tab =
		/// new()\n&amp;Tabs.Add(&amp;Tab)" and web component code "Data.Object = X", three lines
		/// are inserted before the Add line: the Link, the ComponentType, and
		/// "&amp;Tab.WebComponent = X".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] lines;
			BaseCollection<string> newLines;
			string productVarName;
			int i;
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			// Splitting happens only on '\n', so a trailing '\r' stays on the original lines; the
			// inserted lines have none.
			lines = loadAllTabsCode.Split(new char[] { '\n' });
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			newLines = new BaseCollection<string>();
			for (i = 0; i < lines.Length; i++)
			{
				if (lines[i].Contains("&Tabs.Add("))
				{
					// The result is the same on every pass; it is rebuilt each time an Add line is
					// found.
					productVarName = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
					newLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newLines.Add(productVarName);
				}
				// The original line always follows any inserted lines, so every line of the input
				// survives in the output.
				newLines.Add(lines[i]);
			}
			return string.Join("\n", newLines);
		}
		/// <summary>
		/// Returns the first direct eventOrSub child whose name equals subName and whose type is
		/// "Sub", or null if none does. Every child must carry name and type attributes, because
		/// reading InnerXml from a missing attribute throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement returnSub;
			foreach (XmlElement childNode in eventsNode.SelectNodes("eventOrSub"))
			{
				returnSub = childNode;
				if (returnSub.Attributes["name"].InnerXml == subName)
				{					
					if (returnSub.Attributes["type"].InnerXml == "Sub")
					{
						return returnSub;
					}
				}
				
			}
			return null;
		}

		/// <summary>
		/// The "//" paths search the whole owner document, not just instanceNode. Each matching
		/// action is renamed to its User-prefixed form, and the event code of its level is
		/// rewritten to match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			foreach (XmlNode actionNodeInsert in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				actionNodeInsert.Attributes["name"].InnerXml = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(actionNodeInsert, "Insert", "UserInsert");
			}
			foreach (XmlNode actionNodeDelete in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNodeDelete.Attributes["name"].InnerXml = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(actionNodeDelete, "Delete", "UserDelete");
			}
			foreach (XmlNode actionNodeUpdate in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				actionNodeUpdate.Attributes["name"].InnerXml = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(actionNodeUpdate, "Update", "UserUpdate");
            }
			foreach (XmlNode actionNodeList in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				actionNodeList.Attributes["name"].InnerXml = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(actionNodeList, "Display", "UserDisplay");
			}
		}
		/// <summary>
		/// actionNode.ParentNode.ParentNode is the level that owns the actions list, so only that
		/// level's events are rewritten. The replacement is a plain substring match over both code
		/// attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			foreach (XmlElement subNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (subNode.Attributes["endCode"] != null)
				{
					subNode.Attributes["endCode"].InnerXml = subNode.Attributes["endCode"].InnerXml.Replace(oldName, newName);
				}
				if (subNode.Attributes["beginCode"] != null)
				{
					subNode.Attributes["beginCode"].InnerXml = subNode.Attributes["beginCode"].InnerXml.Replace(oldName, newName);
				}
			}
		}

		/// <summary>
		/// The element is created in levelNode's document but is not appended; the caller must
		/// insert it. It holds a components child with a single general entry whose code and
		/// description are both "General".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManagerElement = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsElement = entityManagerElement.OwnerDocument.CreateElement("components");
			entityManagerElement.AppendChild(componentsElement);
			XmlElement generalElement = componentsElement.OwnerDocument.CreateElement("general");
			componentsElement.AppendChild(generalElement);
			generalElement.Attributes.Append(generalElement.OwnerDocument.CreateAttribute("code"));
			generalElement.Attributes.Append(generalElement.OwnerDocument.CreateAttribute("description"));
			generalElement.Attributes["code"].InnerXml = "General";
			generalElement.Attributes["description"].InnerXml = "General";
			return entityManagerElement;
		}
	}
}
