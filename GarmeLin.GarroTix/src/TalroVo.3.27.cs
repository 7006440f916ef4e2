/*
 * Rewrites a pattern instance XML document after conversion, mostly by plain, case-sensitive
 * string replacement on the beginCode and endCode attributes of eventOrSub elements.
 * PostConversionMain runs five passes in a fixed order: link conversion, the global user-code
 * update, primary-key-to-variable conversion in entityManager code, merging of the extended-tab
 * subroutines, and paging properties. ConvertEntityManagerParmAttributeToVariable reads
 * _mainTransactionObject, and UpdateUserCode reads sdtConvertedToDomain, so both must be filled
 * before those methods run. Other helpers rename reserved action names together with their event
 * code and build a detached entityManager element.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.SourceCodeParser;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Events;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Utilities;
using Artech.Udm.Framework;
using LanviRa.Utils;
using GarmeLin.K2B.Common;
using System.Collections.Generic;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Applies fixed renames to one code string, then Data Provider call trimming, then
		/// caller-supplied renames, then ConvertCardalSourceToTilo. Replacements are substring
		/// matches, so order matters: "RptControlExcel" must go before "RptControl", or
		/// "RptControlExcel" would become "ReportExcel" instead of "Export".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string codeReplaced = code.Replace("RptControlExcel", "Export");
			codeReplaced = codeReplaced.Replace("RptControl", "Report");
			codeReplaced = codeReplaced.Replace("K2BRefresh", "Refresh");
			codeReplaced = codeReplaced.Replace("NewControl", "Insert");
			codeReplaced = codeReplaced.Replace("Grid1", "Grid");
			codeReplaced = codeReplaced.Replace("PK2BLoadGridState", "K2BLoadGridState");
			codeReplaced = codeReplaced.Replace("K2BTransaccionContext", "K2BTrnContext");
			codeReplaced = codeReplaced.Replace("TopCompoment", "WebComponentTop");
			codeReplaced = codeReplaced.Replace("BottomCompoment", "WebComponentBottom");

			// The K2BPgmDesc rename is applied only when the parent node is a workWith element.
			if (parentNode.LocalName == "workWith")
			{
				codeReplaced = codeReplaced.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// Removes the names of the DataProviders replaced by a Domain from their calls
			foreach (string dataProviderName in sdtConvertedToDomain)
			{
				// For example, with a name MyDP in sdtConvertedToDomain, "MyDP()" becomes "()".
				codeReplaced = codeReplaced.Replace(string.Format("{0}()", dataProviderName), "()");
			}

			// Transformations run in list order, so a later OldName can match text produced by an
			// earlier NewName.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				codeReplaced = codeReplaced.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}

			codeReplaced = ToEvo3OrderConverter.ConvertCardalSourceToTilo(codeReplaced, ParserType.ObjectParser);

			return codeReplaced;
		}

		/// <summary>
		/// Method that groups all post-conversion tasks to be done
		/// </summary>
		/// <param name="instanceFile">Instance XmlDocument</param>
		/// <param name="objectTransformationList">List of objectTransformations</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// PostConversionConvertLink takes the whole document, while the later passes take its
			// root element.
			PostConversionConvertLink(instanceFile);

			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			// The primary-key conversion runs on every entityManager eventOrSub, including
			// SetWebComponent, before the next pass copies that sub's code into LoadAllTabs.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);

			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// Each entityManager/events element is handled independently. Nothing changes unless
			// both the LoadAllTabs and SetWebComponent subs exist in it.
			foreach (XmlElement entityManagerEvent in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSub;
				XmlElement setWebComponentSub;
				string webComponentSetCode;
				string loadAllTabsCode;

				loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", entityManagerEvent);
				setWebComponentSub = GetSubCodeBySubName("SetWebComponent", entityManagerEvent);

				if (loadAllTabsSub == null || setWebComponentSub == null)
				{
					continue;
				}

				// Joins begin and end code without a separator. Either part may be absent.
				webComponentSetCode = string.Empty;
				if (setWebComponentSub.Attributes["beginCode"] != null)
				{
					webComponentSetCode += setWebComponentSub.Attributes["beginCode"].Value;
				}
				if (setWebComponentSub.Attributes["endCode"] != null)
				{
					webComponentSetCode += setWebComponentSub.Attributes["endCode"].Value;
				}

				// SetWebComponent is removed only when its code was merged. If LoadAllTabs has no
				// endCode, both subs stay unchanged.
				if (loadAllTabsSub.Attributes["endCode"] != null)
				{
					loadAllTabsCode = ParseExtendedTabsCode(loadAllTabsSub.Attributes["endCode"].Value, webComponentSetCode);
					loadAllTabsSub.Attributes["endCode"].Value = loadAllTabsCode;
					entityManagerEvent.RemoveChild(setWebComponentSub);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// For levels with no attributes child, the paging properties are left alone.
			foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode levelAttributes = levelNode.SelectSingleNode("attributes");
				if(levelAttributes != null)
				{
					DocumentHelper.SetAttribute(levelNode, levelAttributes, "page");
					DocumentHelper.SetAttribute(levelNode, levelAttributes, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement entityManagerEventOrSubroutine in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (entityManagerEventOrSubroutine.Attributes["beginCode"] != null)
				{
					entityManagerEventOrSubroutine.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(entityManagerEventOrSubroutine.Attributes["beginCode"].Value);
				}
				if (entityManagerEventOrSubroutine.Attributes["endCode"] != null)
				{
					entityManagerEventOrSubroutine.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(entityManagerEventOrSubroutine.Attributes["endCode"].Value);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Each primary-key attribute makes one pass over the text. For example, with
			// CustomerId, "&CustomerId = CustomerId" becomes "&&CustomerId = &CustomerId", then
			// "&CustomerId = &CustomerId".
			foreach (TransactionAttribute att in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes of double-to-single space reduce runs of up to four spaces to one,
				// for example four to two to one. This lets "For Each  Order" match the patterns
				// below.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");

				value = value.Replace(att.Name,
										"&" + att.Name);
				value = value.Replace("&&" + att.Name, "&" + att.Name);
				// In For Each Order clauses the attribute itself is restored. The four listed
				// casings are all normalized to "For Each Order".
				value = value.Replace("For Each Order &" + att.Name,
										"For Each Order " + att.Name);
				value = value.Replace("for Each Order &" + att.Name,
										"For Each Order " + att.Name);
				value = value.Replace("for each Order &" + att.Name,
										"For Each Order " + att.Name);
				value = value.Replace("For each Order &" + att.Name,
										"For Each Order " + att.Name);
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			// Splitting on '\n' leaves any '\r' at line ends, and the join below uses '\n' again,
			// so CRLF endings survive.
			string[] splittedLoadAllTabsCode = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> parsedLoadAllTabsCode = new BaseCollection<string>();

			string extTabName = webComponentCode.Replace("&TabOption", "&Tab");
			// The whole SetWebComponent code, which may be several lines, becomes one inserted
			// entry with Data.Object pointing at the tab's WebComponent.
			extTabName = extTabName.Replace("Data.Object", "&Tab.WebComponent");

			for (int lineIndex = 0; lineIndex < splittedLoadAllTabsCode.Length; lineIndex++)
			{
				// Three entries go before every line containing "&Tabs.Add(", so two Add calls
				// produce six extra entries.
				if (splittedLoadAllTabsCode[lineIndex].Contains("&Tabs.Add("))
				{
					parsedLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					parsedLoadAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					parsedLoadAllTabsCode.Add(extTabName);
				}

				parsedLoadAllTabsCode.Add(splittedLoadAllTabsCode[lineIndex]);
			}

			return String.Join("\n", parsedLoadAllTabsCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first direct eventOrSub child whose type is "Sub" and whose name matches
			// exactly, or null. Every child must carry both type and name attributes.
			foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
			{
				if (!string.Equals(eventOrSub.Attributes["type"].Value, "Sub"))
					continue;

				if (!string.Equals(eventOrSub.Attributes["name"].Value, subName))
					continue;

				return eventOrSub;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// A path starting with "//" searches the whole document, not only instanceNode. Each
			// loop matches one exact name, so renamed nodes are not picked up again.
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
			// The events are taken from the grandparent of the action, the level that owns the
			// actions element. Replace also hits the old name inside longer identifiers.
			foreach (XmlElement eventOrSub in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventOrSub.Attributes["beginCode"] != null)
				{
					eventOrSub.Attributes["beginCode"].Value = eventOrSub.Attributes["beginCode"].Value.Replace(oldName, newName);
				}
				if (eventOrSub.Attributes["endCode"] != null)
				{
					eventOrSub.Attributes["endCode"].Value = eventOrSub.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}

		/// <summary>
		/// Generates a new EntityManager XmlNode for the level
		/// <param name="levelNode">the xml node that contains the level</param>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The element is created in levelNode's document but not appended. The caller must
			// insert it. It holds components/general with code and description both set to
			// "General".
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
