/*
 * Rewrites a converted pattern instance held as an XmlDocument, first by renaming identifiers
 * inside user code strings and then by post-conversion passes that edit nodes and event code in
 * place. Event code sits in the beginCode and endCode attributes of eventOrSub elements, and
 * several passes rewrite those attributes with plain string replacement. PostConversionMain runs
 * its passes in a fixed order over one document. The entity manager variable pass runs before the
 * tab merge, so SetWebComponent code is already prefixed when it is folded into LoadAllTabs. The
 * reserved-word pass and GenerateSingleEntityManager are not called from PostConversionMain.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Language.Parser;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Applies plain substring replacements in sequence, so the order matters.
		/// "RptControlExcel" must be replaced before "RptControl", or it would turn into
		/// "ReportExcel" instead of "Export". Renames from objectTransformationList are applied
		/// last, in list order, just before the final source conversion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string newCode = code.Replace("RptControlExcel", "Export");
			newCode = newCode.Replace("RptControl", "Report");
			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			newCode = newCode.Replace("TopCompoment", "WebComponentTop");
			newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");
			// The K2BPgmDesc rename applies only when the owning node is a workWith element.
			if (parentNode.LocalName == "workWith")
			{
				newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// Drops each listed name where it is written right before "()", for example "MySdt()"
			// becomes "()".
			foreach (string sdtName in sdtConvertedToDomain)
			{
				newCode = newCode.Replace(string.Format("{0}()", sdtName), "()");
			}
			foreach (ObjectTransformation objTransf in objectTransformationList)
			{
				newCode = newCode.Replace(objTransf.OldName, objTransf.NewName);
			}
			// Runs on the code after every rename above, so it receives the new names.
			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.SDPanel);
			return newCode;
		}

		#region PostConversion
		/// <summary>
		/// Each pass edits the document in place and sees the changes made by the passes before it.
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
		/// Merges the SetWebComponent sub code into the LoadAllTabs sub code
		/// and removes the SetWebComponent sub.
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// Only events elements that are direct children of an entityManager element are
			// handled.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabs = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				XmlElement setWebComponent = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabs != null && setWebComponent != null)
				{
					// The SetWebComponent code is its beginCode followed directly by its endCode,
					// with no separator; an attribute that is missing adds nothing.
					string newLoadAllTabsCode = string.Empty;
					if (setWebComponent.Attributes["beginCode"] != null)
					{
						newLoadAllTabsCode = newLoadAllTabsCode + setWebComponent.Attributes["beginCode"].Value;
					}
					if (setWebComponent.Attributes["endCode"] != null)
					{
						newLoadAllTabsCode = newLoadAllTabsCode + setWebComponent.Attributes["endCode"].Value;
					}
					// SetWebComponent is removed only after its code has been merged. If
					// LoadAllTabs has no endCode, SetWebComponent stays and nothing changes.
					if (loadAllTabs.Attributes["endCode"] != null)
					{
						loadAllTabs.Attributes["endCode"].Value = ParseExtendedTabsCode(loadAllTabs.Attributes["endCode"].Value, newLoadAllTabsCode);
						eventsNode.RemoveChild(setWebComponent);
					}
				}
			}
		}

		/// <summary>
		/// Moves the paging properties of the WorkWith and SubWorkWith
		/// nodes to the LoadAll definition.
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Matches workWith and subWorkWith elements at any depth; nodes without a direct
			// attributes child are skipped.
			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = null;
				attributesNode = node.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					// Both the page and pageCount fields are passed together with the node and its
					// attributes element.
					MoveFieldFromNodeToLoadAll(node, attributesNode, "page");
					MoveFieldFromNodeToLoadAll(node, attributesNode, "pageCount");
				}
			}
		}

		/// <summary>
		/// Here we convert all entity manager attributes to variables
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Rewrites both code attributes of every event and sub under an entity manager, and
			// leaves any missing attribute untouched.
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
			// Runs once for each primary key attribute of the lowest level of the main
			// transaction. Each pass takes the string left by the previous one, so a name already
			// prefixed with "&" is skipped by the lookbehind.
			foreach (TransactionAttribute att in _mainTransactionObject.Structure.LowestLevel.PrimaryKey)
			{
				// Each call halves runs of spaces. Two calls reduce four spaces to one (4 to 2 to
				// 1), so "For Each  Order" matches the fixed patterns below.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Prefixes each occurrence of the name that stands alone and has no "&" yet.
				// Names in an Order clause are then put back as attributes, and the four spellings
				// are written as "For Each Order". Other spellings keep the "&".
				value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(att.Name) + @"(?!\w)", "&$0");
				// For an attribute CustomerId, "for each Order CustomerId" first becomes "for each
				// Order &CustomerId" and then "For Each Order CustomerId", while "Where CustomerId
				// = 1" keeps "&CustomerId".
				value = value.Replace("For Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for Each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("for each Order &" + att.Name, "For Each Order " + att.Name);
				value = value.Replace("For each Order &" + att.Name, "For Each Order " + att.Name);
			}

			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// This replacement also turns "&TabOptions" into "&Tabs", so
			// "&TabOptions.Add(&TabOption)" becomes "&Tabs.Add(&Tab)" and is matched below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// The code is split only on '\n', so any '\r' stays at the end of its line and is kept
			// by the join.
			string[] lines = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> newCode = new BaseCollection<string>();
			string tabOptionsWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			// References to Data.Object in the web component code are pointed at the WebComponent
			// member of the current tab.
			tabOptionsWebComponentCode = tabOptionsWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < lines.Length; i++)
			{
				// Before each line that adds a tab, three lines are inserted: the link, the
				// component type and the web component code. Two Add lines get two copies.
				if (lines[i].Contains("&Tabs.Add("))
				{
					newCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newCode.Add(tabOptionsWebComponentCode);
				}
				newCode.Add(lines[i]);
			}
			return String.Join("\n", newCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Searches only direct eventOrSub children, in document order, and returns the first
			// one whose type is "Sub" and whose name matches; events with the same name are
			// ignored.
			foreach (XmlElement sub in eventsNode.SelectNodes("eventOrSub"))
			{
				if (sub.Attributes["type"].Value == "Sub")
				{
					if (sub.Attributes["name"].Value == subName)
					{
						return sub;
					}
				}
			}
			// Null signals that no sub of that name exists, and callers check for it before
			// merging.
			return null;
		} 

		/// <summary>
		/// Renames the actions whose names are reserved words
		/// and updates the related event code.
		/// </summary>
		/// <param name="instanceNode"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each action named Insert, Update, Delete or Display is renamed with a "User" prefix,
			// and the event code of its owner is rewritten to match.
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
			// Goes up from the action to the element that holds its actions list and edits that
			// element's events. The replacement is a plain substring one, so every occurrence of
			// the old name in the code changes.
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
		#endregion

		#region Pattern customizations

		/// <summary>
		/// Creates an entity manager node with a general component
		/// whose code and description are "General".
		/// </summary>
		/// <param name="levelNode"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The new elements belong to the document of levelNode but are not attached to it; the
			// caller must append the returned element.
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");

			XmlElement entityManagerComp = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(entityManagerComp);

			XmlElement entityManagerGeneral = entityManagerComp.OwnerDocument.CreateElement("general");
			entityManagerComp.AppendChild(entityManagerGeneral);

			// The result is entityManager, holding components, holding general with code and
			// description both set to "General".
			entityManagerGeneral.Attributes.Append(entityManagerGeneral.OwnerDocument.CreateAttribute("code"));
			entityManagerGeneral.Attributes.Append(entityManagerGeneral.OwnerDocument.CreateAttribute("description"));

			entityManagerGeneral.Attributes["code"].Value = "General";
			entityManagerGeneral.Attributes["description"].Value = "General";

			return entityManager;
		}
		#endregion
	}
}
