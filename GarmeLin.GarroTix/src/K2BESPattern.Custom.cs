/*
 * Rewrites a converted pattern instance XML document in place, working mostly on the code text
 * held in the beginCode and endCode attributes of eventOrSub elements. PostConversionMain runs
 * five steps in a fixed order: link conversion, general identifier renaming, turning
 * entity-manager key attribute names into variables, merging the SetWebComponent sub into
 * LoadAllTabs, and moving paging properties. PostActionConversionFixReservedWords is a separate
 * entry point. It renames the Insert, Update, Delete and Display actions and patches the event
 * code next to each one.
 */
using System;
using System.Windows.Forms;
using Artech.Common.Framework.Wizard;
using Artech.Architecture.Common.Events;
using GxClasses.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Services;
using System.Xml;
using LanviRa.UIControls.Tables;
using Artech.Packages.Patterns.Export;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Templates.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Transformation;
using Artech.Common.Structures;
using Artech.Genexus.Common.Parts;

using Artech.Architecture.Common.Properties.Services;
using Artech.Architecture.UI.Framework.Properties;
using GarmeLin.K2B.Common;

using Artech.Architecture;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;

using Artech.Packages.Patterns.Images;
using Artech.Packages.Patterns.Tool;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// UpdateUserCode reads sdtConvertedToDomain and ConvertEntityManagerParmAttributeToVariable
	/// reads _mainTransactionObject, so both must hold values before those methods run.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The leading // makes the query search the whole document, so every eventOrSub is
			// rewritten, including those under entityManager that a later step edits again.
			XmlNodeList eventList = documentElement.SelectNodes("//eventOrSub");

			foreach (XmlElement eventNode in eventList)
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					// ParentNode.ParentNode steps from eventOrSub through its events container to
					// the owning object element, whose LocalName decides the workWith-only rename.
					eventNode.Attributes["beginCode"].Value = UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters: RptControlExcel must be replaced before RptControl, or
			// "RptControlExcel.Visible" would become "ReportExcel.Visible" instead of
			// "Export.Visible".
			string converted = code.Replace("RptControlExcel", "Export");
			converted = converted.Replace("RptControl", "Report");
			converted = converted.Replace("K2BRefresh", "Refresh");
			converted = converted.Replace("NewControl", "Insert");
			converted = converted.Replace("Grid1", "Grid");
			converted = converted.Replace("PK2BLoadGridState", "K2BLoadGridState");
			converted = converted.Replace("K2BTransaccionContext", "K2BTrnContext");
			converted = converted.Replace("TopCompoment", "WebComponentTop");
			converted = converted.Replace("BottomCompoment", "WebComponentBottom");

			//When it's Object is WorkWith, K2BPgmDesc() is converted to PgmDescriptorTextBlock()        
			if (parentNode.LocalName == "workWith")
			{
				converted = converted.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			//WW uses some variables of the ES Object. These variables were converted to domains but the conversion does not rename their usages 
			foreach (string domain in sdtConvertedToDomain)
			{
				// For a domain named Status, any "Status()" in the code becomes "()", leaving only
				// the parentheses.
				converted = converted.Replace(string.Format("{0}()", domain), "()");
			}

			foreach (ObjectTransformation ot in objectTransformationList)
			{
				// Renames from the transformation list run after the fixed renames, so they also
				// see text those renames produced.
				converted = converted.Replace(ot.OldName, ot.NewName);
			}
			// The fully renamed text is passed to ToEvo3OrderConverter, parsed as an expression,
			// and its result is returned.
			return ToEvo3OrderConverter.ConvertCardalSourceToTilo(converted, Jalnora.Architecture.Language.Parser.ParserType.Expression);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Later steps read and rewrite the code produced by earlier ones. For example, the tab
			// merge works on code that the global rename and the key-to-variable step have already
			// changed.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			foreach (XmlElement eventElement in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventElement);
				XmlElement webComponentNode = GetSubCodeBySubName("SetWebComponent", eventElement);
				// Entity managers that lack either sub are left unchanged.
				if (loadAllTabsNode == null || webComponentNode == null)
				{
					continue;
				}

				// The begin and end code are joined with no separator between them.
				string webComponentCode = string.Empty;
				if (webComponentNode.Attributes["beginCode"] != null)
				{
					webComponentCode += webComponentNode.Attributes["beginCode"].Value;
				}
				if (webComponentNode.Attributes["endCode"] != null)
				{
					webComponentCode += webComponentNode.Attributes["endCode"].Value;
				}

				if (loadAllTabsNode.Attributes["endCode"] != null)
				{
					// If LoadAllTabs has no endCode, nothing is merged and SetWebComponent stays
					// in place. The sub is removed only after its code has been copied in.
					string parsedCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, webComponentCode);
					loadAllTabsNode.Attributes["endCode"].Value = parsedCode;

					eventElement.RemoveChild(webComponentNode);
				}
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// The code is split on '\n' and later joined with '\n', so any '\r' stays at the end
			// of each line.
			string[] loadAllTabsCodeLines = loadAllTabsCode.Split('\n');
			BaseCollection<string> parsedLines = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < loadAllTabsCodeLines.Length; i++)
			{
				// StartsWith checks from the first character, so an indented "&Tabs.Add(" line
				// does not match. For "&Tab = new()" followed by "&Tabs.Add(&Tab)", the Link,
				// ComponentType and web component lines are inserted just before the Add line.
				if (loadAllTabsCodeLines[i].StartsWith("&Tabs.Add(") == true)
				{
					parsedLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					parsedLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					parsedLines.Add(webComponentCode);
				}
				parsedLines.Add(loadAllTabsCodeLines[i]);
			}
			return string.Join("\n", parsedLines);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement subcodeNode in eventsNode.SelectNodes("eventOrSub"))
			{
				// Both attributes are read without null checks. A child without type or name makes
				// the indexer return null, and reading .Value then throws NullReferenceException.
				// Only the first matching sub is returned.
				if (subcodeNode.Attributes["type"].Value == "Sub" && subcodeNode.Attributes["name"].Value == subName)
				{
					return subcodeNode;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			var workWithNodes = documentElement.SelectNodes("//workWith | //subWorkWith");

			foreach (XmlNode wwNode in workWithNodes)
			{
				XmlNode attributesNode = wwNode.SelectSingleNode("attributes");

				// Objects without an attributes child are skipped. Otherwise the page and
				// pageCount entries are moved by MovePropertyNodeToAttribute, which receives both
				// the object node and its attributes child.
				if (attributesNode != null)
				{
					MovePropertyNodeToAttribute(wwNode, attributesNode, "page");
					MovePropertyNodeToAttribute(wwNode, attributesNode, "pageCount");
				}

			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// This covers only event code under entityManager elements and uses the key attributes
			// of the single _mainTransactionObject for all of them.
			XmlNodeList eventNodeList = documentElement.SelectNodes("//entityManager/events/eventOrSub");

			foreach (XmlElement eventNode in eventNodeList)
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

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// The two passes collapse runs of up to four spaces into one. This lets "For Each
				// Order  CustomerId" match the restore patterns. For a key CustomerId, "For Each
				// Order CustomerId" first becomes "For Each Order &CustomerId" and then returns to
				// "For Each Order CustomerId". Any of the four listed casings is normalised to
				// "For Each Order". All other occurrences keep the & prefix.
				value = value.Replace("  ", " ")
							 .Replace("  ", " ")
							 .Replace(attribute.Name, "&" + attribute.Name)
							 .Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							 .Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							 .Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name)
							 .Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
			}
			return value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Although the search starts from instanceNode, an XPath expression beginning with //
			// searches from the document root, so matching actions anywhere in the document are
			// renamed.
			XmlNodeList insertActionNodeList = instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]");
			foreach (XmlNode insertActionNode in insertActionNodeList)
			{
				insertActionNode.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(insertActionNode, "Insert", "UserInsert");
			}

			XmlNodeList updateActionNodeList = instanceNode.SelectNodes("//actions/action[@name=\"Update\"]");
			foreach (XmlNode updateActionNode in updateActionNodeList)
			{
				updateActionNode.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(updateActionNode, "Update", "UserUpdate");
			}

			XmlNodeList deleteActionNodeList = instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]");
			foreach (XmlNode deleteActionNode in deleteActionNodeList)
			{
				deleteActionNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Delete", "UserDelete");
			}

			XmlNodeList displayActionNodeList = instanceNode.SelectNodes("//actions/action[@name=\"Display\"]");
			foreach (XmlNode displayActionNode in displayActionNodeList)
			{
				displayActionNode.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(displayActionNode, "Display", "UserDisplay");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent is the object that owns the actions list, and that object's
			// events/eventOrSub children are rewritten. Replace is a plain substring match, so a
			// longer identifier that contains oldName is changed as well.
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
	}
}
