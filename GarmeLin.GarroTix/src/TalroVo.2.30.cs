/*
 * Rewrites a pattern instance XML document after conversion, mostly by text replacement in the
 * beginCode and endCode of eventOrSub elements. PostConversionMain runs the steps in a fixed
 * order, ending with the entity manager rewrites and the paging attributes for each workWith and
 * subWorkWith level. The key-attribute rewrite reads the primary key of _mainTransactionObject, so
 * that field must be set first. Renaming reserved action names, building an empty entity manager
 * and renaming TrnMode parameters are separate public entry points.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			this.PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			// This runs before the tabs merge, so the SetWebComponent code that step 23 folds into
			// LoadAllTabs already has its key attributes prefixed with &.
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement xml_eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				string entityManagerCode = string.Empty;
				XmlElement loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", xml_eventsNode);
				XmlElement webComponentNode = GetSubCodeBySubName("SetWebComponent", xml_eventsNode);
				// A merge happens only when both subs exist in the same events element; otherwise
				// that element is left as it is.
				if (loadAllTabsNode != null && webComponentNode != null)
				{
					if (webComponentNode.SelectSingleNode("beginCode") != null)
					{
						// The begin and end code are joined with no separator between them.
						entityManagerCode += webComponentNode.SelectSingleNode("beginCode").InnerText;
					}

					if (webComponentNode.SelectSingleNode("endCode") != null)
					{
						entityManagerCode += webComponentNode.SelectSingleNode("endCode").InnerText;
					}

					// The SetWebComponent sub is removed only when LoadAllTabs has an endCode to
					// receive its text, so no code is dropped.
					if (loadAllTabsNode.SelectSingleNode("endCode") != null)
					{
						string code = ParseExtendedTabsCode(loadAllTabsNode.SelectSingleNode("endCode").InnerText, entityManagerCode);

						loadAllTabsNode.SelectSingleNode("endCode").InnerText = code;
						// The removal changes the children of the current events element, not the
						// node list being iterated.
						xml_eventsNode.RemoveChild(webComponentNode);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode xml_workWithLevel in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attrNode = xml_workWithLevel.SelectSingleNode("attributes");
				// Levels without an attributes child are skipped.
				if (attrNode == null)
				{
					continue;
				}
				Util.AddAttributeNode(xml_workWithLevel, attrNode, "page");
				Util.AddAttributeNode(xml_workWithLevel, attrNode, "pageCount");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement xml_eventOrSub in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (xml_eventOrSub.SelectSingleNode("beginCode") != null)
				{
					xml_eventOrSub.SelectSingleNode("beginCode").InnerText = this.ConvertEntityManagerParmAttributeToVariable(xml_eventOrSub.SelectSingleNode("beginCode").InnerText);
				}

				if (xml_eventOrSub.SelectSingleNode("endCode") != null)
				{
					xml_eventOrSub.SelectSingleNode("endCode").InnerText = this.ConvertEntityManagerParmAttributeToVariable(xml_eventOrSub.SelectSingleNode("endCode").InnerText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Each key attribute is handled in turn, so the text is rewritten once per primary key
			// attribute.
			foreach (TransactionAttribute k2bAttribute in _mainTransactionObject.Level.PrimaryKey)
			{
				// Two passes of collapsing double spaces shrink a run of four spaces to one, so
				// "For Each Order  Id" matches the single-spaced patterns below. Runs longer than
				// four spaces keep more than one space.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Replace is case-sensitive and matches substrings, so every occurrence of the
				// name gets the & prefix, including inside order clauses.
				value = value.Replace(k2bAttribute.Name, "&" + k2bAttribute.Name);
				// These lines undo the prefix for an attribute used in an order clause and
				// normalize it to "For Each Order". Other spellings, such as "FOR EACH ORDER",
				// keep the &.
				value = value.Replace("For Each Order &" + k2bAttribute.Name, "For Each Order " + k2bAttribute.Name);
				value = value.Replace("for Each Order &" + k2bAttribute.Name, "For Each Order " + k2bAttribute.Name);
				value = value.Replace("for each Order &" + k2bAttribute.Name, "For Each Order " + k2bAttribute.Name);
				value = value.Replace("For each Order &" + k2bAttribute.Name, "For Each Order " + k2bAttribute.Name);
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			const string TAB_OPTION_ITEM_NEW = "new TabOptions.TabOptionsItem()";
			const string TAB_OPTIONS_ADD = "&Tabs.Add(";
			const string TAB_OPTIONS = "&TabOption";
			const string TAB_OPTIONS_ITEM = "&Tab";
			const string WEB_COMPONENT = "Data.Object";
			const string K2B_WEB_COMPONENT = "&Tab.WebComponent";
			const string K2B_COMPONENT_TYPE = "&Tab.ComponentType = K2BComponentType.UserDefined";
			const string K2B_LINK = @"&Tab.Link = ""#EntityManagerLink#""";

			// "&TabOptions" contains "&TabOption", so "&TabOptions.Add(" becomes "&Tabs.Add("
			// here, which is what the Contains check below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace(TAB_OPTIONS, TAB_OPTIONS_ITEM);
			// The constructor text has no &, so the replacement above leaves it intact for this
			// one.
			loadAllTabsCode = loadAllTabsCode.Replace(TAB_OPTION_ITEM_NEW, "new()");

			// Splitting on '\n' leaves any '\r' at the end of each line, and the join below
			// restores the same separators.
			string[] lineCode = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> codeLines = new BaseCollection<string>();
			string componentValue = webComponentCode.Replace(TAB_OPTIONS, TAB_OPTIONS_ITEM);
			// "Data.Object" becomes "&Tab.WebComponent", which points the web component assignment
			// at the tab item.
			componentValue = componentValue.Replace(WEB_COMPONENT, K2B_WEB_COMPONENT);

			for (int i = 0; i < lineCode.Length; i++)
			{
				if (lineCode[i].Contains(TAB_OPTIONS_ADD))
				{
					// For a line "&Tabs.Add(&Tab)", the output is the link line, the component
					// type line, the component code and then the original line.
					codeLines.Add(K2B_LINK);
					codeLines.Add(K2B_COMPONENT_TYPE);
					codeLines.Add(componentValue);
					codeLines.Add(lineCode[i]);
				}
				else
				{
					codeLines.Add(lineCode[i]);
				}
			}

			return String.Join("\n", codeLines.ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement subCode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (subCode.SelectSingleNode("type").InnerText == "Sub" && subCode.SelectSingleNode("name").InnerText.Equals(subName))
				{
					return subCode;
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// The XPath filters on the name attribute, while the rename writes the name child
			// element.
			foreach (XmlNode xml_action in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
			{
				xml_action.SelectSingleNode("name").InnerText = "UserInsert";
				// The event code is changed by plain substring replacement, so "InsertRecord"
				// would also become "UserInsertRecord".
				PostConversionEventFixReservedWordsConversionChanged(xml_action, "Insert", "UserInsert");
			}

			foreach (XmlNode xml_action in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
			{
				xml_action.SelectSingleNode("name").InnerText = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(xml_action, "Update", "UserUpdate");
			}

			foreach (XmlNode xml_action in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
			{
				xml_action.SelectSingleNode("name").InnerText = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(xml_action, "Delete", "UserDelete");
			}

			foreach (XmlNode xml_action in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
			{
				xml_action.SelectSingleNode("name").InnerText = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(xml_action, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Goes up from the action to its actions element and then to that element's parent,
			// and rewrites the begin and end code of every eventOrSub under its events.
			foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventNode.SelectSingleNode("beginCode") != null)
				{
					eventNode.SelectSingleNode("beginCode").InnerText = eventNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				}

				if (eventNode.SelectSingleNode("endCode") != null)
				{
					eventNode.SelectSingleNode("endCode").InnerText = eventNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManager = (XmlElement)levelNode.OwnerDocument.CreateNode(XmlNodeType.Element, "entityManager", string.Empty);
			XmlElement components = (XmlElement)entityManager.OwnerDocument.CreateNode(XmlNodeType.Element, "components", string.Empty);
			entityManager.AppendChild(components);
			XmlElement general = (XmlElement)components.OwnerDocument.CreateNode(XmlNodeType.Element, "general", string.Empty);
			components.AppendChild(general);
			general.AppendChild(general.OwnerDocument.CreateNode(XmlNodeType.Element, "code", string.Empty));
			general.AppendChild(general.OwnerDocument.CreateNode(XmlNodeType.Element, "description", string.Empty));
			general.SelectSingleNode("code").InnerText = "General";
			general.SelectSingleNode("description").InnerText = "General";

			return entityManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Every parameter element in the document must have a name child.
			foreach (XmlNode n_param in instanceFile.SelectNodes("//parameter"))
			{
				// Only names starting with "TrnMode." are changed, so "TrnMode.Insert" becomes
				// "K2BTrnMode.Insert". Replace changes every occurrence in the name.
				if (n_param.SelectSingleNode("name").InnerText.StartsWith("TrnMode."))
				{
					n_param.SelectSingleNode("name").InnerText = n_param.SelectSingleNode("name").InnerText.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}
	}
}
