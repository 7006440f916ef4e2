/*
 * Rewrites a converted pattern instance XML document in place. Most of the work is text
 * substitution on the GeneXus code stored in the beginCode and endCode attributes of eventOrSub
 * elements, plus a few structural edits. PostConversionMain runs the passes in a fixed order: link
 * conversion, global renames, primary-key-to-variable conversion, merging tab code, then paging
 * properties. Because the primary-key pass runs before the tab merge, the SetWebComponent code it
 * copies is already converted. The reserved-word pass and GenerateSingleEntityManager are separate
 * entry points that PostConversionMain does not call.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.Services;
using Jalnora.SELDAZO.Common.Dependencies;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Every eventOrSub anywhere in the document is visited. Its grandparent is passed on so
		/// that pattern-specific renames can depend on it, and absent code attributes are skipped.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventsCode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventsCode.Attributes["beginCode"] != null)
					eventsCode.Attributes["beginCode"].Value = UpdateUserCode(eventsCode.Attributes["beginCode"].Value, objectTransformationList, eventsCode.ParentNode.ParentNode);
				if (eventsCode.Attributes["endCode"] != null)
					eventsCode.Attributes["endCode"].Value = UpdateUserCode(eventsCode.Attributes["endCode"].Value, objectTransformationList, eventsCode.ParentNode.ParentNode);
			}
		}

		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// These are plain substring replacements, so order matters: "RptControlExcel" must go
			// before "RptControl", or "RptControlExcel" would become "ReportExcel" instead of
			// "Export".
			string updatedCode = code.Replace("RptControlExcel", "Export");
			updatedCode = updatedCode.Replace("RptControl", "Report");
			updatedCode = updatedCode.Replace("K2BRefresh", "Refresh");
			updatedCode = updatedCode.Replace("NewControl", "Insert");
			updatedCode = updatedCode.Replace("Grid1", "Grid");
			updatedCode = updatedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			updatedCode = updatedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
			updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");
			// Only code whose grandparent element is workWith gets this rename.
			if (parentNode.LocalName == "workWith")
			{
				updatedCode = updatedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// For each name in sdtConvertedToDomain, "Name()" collapses to "()", leaving just the
			// empty constructor call.
			foreach (string converted in sdtConvertedToDomain)
			{
				updatedCode = updatedCode.Replace(String.Format("{0}()", converted), "()");
			}

			// Renames are applied in list order, so a later transformation sees the output of
			// earlier ones.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				updatedCode = updatedCode.Replace(transformation.OldName, transformation.NewName);
			}


			// The final conversion runs only after every text rename, so it receives the fully
			// renamed code.
			updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, Architecture.Language.Parser.ParserType.Genexus);

			return updatedCode;
		}

		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		/// <summary>
		/// For each entityManager events block, the SetWebComponent sub's code (beginCode then
		/// endCode) is spliced into LoadAllTabs' endCode, and the sub is then removed. A block
		/// missing either sub, or whose LoadAllTabs has no endCode, is left untouched,
		/// SetWebComponent included.
		/// </summary>
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabsEventNode, webComponentTopCodeNode;
			String finalCode = String.Empty, webComponentTopCode = String.Empty;
			foreach (XmlElement entityManagerEventsCode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsEventNode = GetSubCodeBySubName("LoadAllTabs", entityManagerEventsCode);
				webComponentTopCodeNode = GetSubCodeBySubName("SetWebComponent", entityManagerEventsCode);
				if (loadAllTabsEventNode == null || webComponentTopCodeNode == null)
					continue;

				// Reset for each block so one entity manager's code does not leak into the next.
				webComponentTopCode = String.Empty;
				if (webComponentTopCodeNode.Attributes["beginCode"] != null)
					webComponentTopCode += webComponentTopCodeNode.Attributes["beginCode"].Value;
				if (webComponentTopCodeNode.Attributes["endCode"] != null)
					webComponentTopCode += webComponentTopCodeNode.Attributes["endCode"].Value;

				if (loadAllTabsEventNode.Attributes["endCode"] == null)
					continue;

				finalCode = ParseExtendedTabsCode(loadAllTabsEventNode.Attributes["endCode"].Value, webComponentTopCode);
				loadAllTabsEventNode.Attributes["endCode"].Value = finalCode;
				entityManagerEventsCode.RemoveChild(webComponentTopCodeNode);
			}
		}

		/// <summary>
		/// Only workWith and subWorkWith nodes that have a direct attributes child are processed,
		/// for both the page and pageCount properties.
		/// </summary>
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = (XmlNode)node.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					ConvertPagingProperty(node, attributesNode, "page");
					ConvertPagingProperty(node, attributesNode, "pageCount");
				}
			}
		}

		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement commandElement in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (commandElement.Attributes["beginCode"] != null)
					commandElement.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(commandElement.Attributes["beginCode"].Value);
				if (commandElement.Attributes["endCode"] != null)
					commandElement.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(commandElement.Attributes["endCode"].Value);
			}
		}

		/// <summary>
		/// Each primary key attribute of the main transaction's root level is turned into a
		/// variable reference, except directly after "For Each Order". Example for CustomerId:
		/// "&amp;CustomerId = CustomerId" becomes "&amp;&amp;CustomerId = &amp;CustomerId", then
		/// "&amp;CustomerId = &amp;CustomerId". With no key attributes the text comes back
		/// unchanged.
		/// </summary>
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute attribute in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
			{
				// Each pass halves runs of spaces, so four spaces become one after both lines. The
				// "For Each Order" matches below rely on single spaces.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(attribute.Name, "&" + attribute.Name);
				value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);
				// Undoes the prefix in order clauses for four casings, normalising each to "For
				// Each Order".
				value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
				value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}
			return value;
		}

		/// <summary>
		/// Renaming "&amp;TabOption" also turns "&amp;TabOptions.Add(" into "&amp;Tabs.Add(", which
		/// is what the line check below matches. Example: "&amp;TabOption = new
		/// TabOptions.TabOptionsItem()" becomes "&amp;Tab = new()".
		/// </summary>
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting is on '\n' only, and the result is rejoined with '\n'.
			string[] loadAllTabsCodeLines = loadAllTabsCode.Split(new char[] { '\n' });
			string webComponetInstruction;
			BaseCollection<string> parsedLoadAllTabsCodeLines = new BaseCollection<string>();

			webComponetInstruction = webComponentCode.Replace("&TabOption", "&Tab");
			webComponetInstruction = webComponetInstruction.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < loadAllTabsCodeLines.Length; i++)
			{
				// Three lines are inserted before each Add: the link, the component type, and the
				// SetWebComponent code with Data.Object retargeted to &Tab.WebComponent.
				if (loadAllTabsCodeLines[i].Contains("&Tabs.Add("))
				{
					parsedLoadAllTabsCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					parsedLoadAllTabsCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					parsedLoadAllTabsCodeLines.Add(webComponetInstruction);
				}

				parsedLoadAllTabsCodeLines.Add(loadAllTabsCodeLines[i]);
			}

			return String.Join("\n", parsedLoadAllTabsCodeLines.ToArray());
		}

		/// <summary>
		/// Only direct eventOrSub children are searched, and the first Sub with the given name
		/// wins; null means none was found. Each child must have type and name attributes, or
		/// reading Value throws.
		/// </summary>
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventNode.Attributes["type"].Value == "Sub" && eventNode.Attributes["name"].Value == subName)
					return eventNode;
			}

			return null;
		}

		#region Fix Reserved Words Conversion Changes

		/// <summary>
		/// Each action named Insert, Update, Delete or Display gets a "User" prefix, and the same
		/// rename is applied to the event code next to it.
		/// </summary>
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Insert -> UserInsert
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				item.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(item, "Insert", "UserInsert");
			}

			// Update -> UserUpdate
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				item.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(item, "Update", "UserUpdate");
			}

			// Delete -> UserDelete
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				item.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(item, "Delete", "UserDelete");
			}

			// Display -> UserDisplay
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				item.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(item, "Display", "UserDisplay");
			}
		}

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent is the element holding both the actions list and the events
			// list, so only that element's event code is rewritten.
			foreach (XmlElement item in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (item.Attributes["beginCode"] != null)
					item.Attributes["beginCode"].Value = item.Attributes["beginCode"].Value.Replace(oldName, newName);
				if (item.Attributes["endCode"] != null)
					item.Attributes["endCode"].Value = item.Attributes["endCode"].Value.Replace(oldName, newName);
			}
		}
		#endregion

		#region generate XPZ manually

		/// <summary>
		/// Builds an entityManager element holding components/general with code and description set
		/// to "General". It is created in levelNode's document but not appended, so the caller must
		/// insert it; levelNode only supplies the owner document.
		/// </summary>
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement result = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = result.OwnerDocument.CreateElement("components");
			result.AppendChild(componentsNode);
			XmlElement eventsNode = componentsNode.OwnerDocument.CreateElement("general");
			componentsNode.AppendChild(eventsNode);
			eventsNode.Attributes.Append(eventsNode.OwnerDocument.CreateAttribute("code"));
			eventsNode.Attributes.Append(eventsNode.OwnerDocument.CreateAttribute("description"));

			eventsNode.Attributes["code"].Value = "General";
			eventsNode.Attributes["description"].Value = "General";

			return (XmlElement)result;
		}
		#endregion
	}
}
