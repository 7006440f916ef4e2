/*
 * Rewrites a converted pattern instance XML in place: it renames identifiers inside user code held
 * in beginCode and endCode attributes, turns primary key attribute references into variables in
 * entity manager events, folds the SetWebComponent sub into the LoadAllTabs sub, and adjusts
 * paging values. PostConversionMain runs its passes in a fixed sequence over one XmlDocument, so
 * each pass sees the edits of the passes before it. The code also reads the fields
 * sdtConvertedToDomain and _mainTransactionObject.
 */
using System;
using System.Xml;

using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		#region TO CONVERT AFTER THE IMPORT

		/// <summary>
		/// Replacements run in sequence, so order matters: "RptControlExcel" is handled before
		/// "RptControl", otherwise "RptControlExcel" would become "ReportExcel" instead of
		/// "Export".
		/// </summary>
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string temp = code.Replace("RptControlExcel", "Export");
			temp = temp.Replace("RptControl", "Report");
			temp = temp.Replace("K2BRefresh", "Refresh");
			temp = temp.Replace("NewControl", "Insert");

			temp = temp.Replace("Grid1", "Grid");

			temp = temp.Replace("PK2BLoadGridState", "K2BLoadGridState");
			temp = temp.Replace("K2BTransaccionContext", "K2BTrnContext");
			temp = temp.Replace("TopCompoment", "WebComponentTop");
			temp = temp.Replace("BottomCompoment", "WebComponentBottom");

			// parentNode is read only for its element name, which decides whether the descriptor
			// rename applies.
			if (parentNode.LocalName == "workWith")
			{
				temp = temp.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			foreach (string function in sdtConvertedToDomain)
			{
				// Drops the function name in front of empty parentheses, so for a listed name "F",
				// the text "F()" becomes "()".
				temp = temp.Replace(string.Format("{0}()", function), "()");

			}
			//Needs to be replaced after all the prior transformations are done.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// Pairs apply in collection order, so a NewName written by one pair can still be
				// matched by the OldName of a later pair.
				temp = temp.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}

			temp = ToEvo3OrderConverter.ConvertCardalSourceToTilo(temp, ParserType.CrossMod);

			return temp;
		}

		/// <summary>
		/// PostActionConversionFixReservedWords and GenerateSingleEntityManager are not part of
		/// this sequence.
		/// </summary>
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			this.PostConversionConvertLink(instanceFile);
			this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabs;
			XmlElement setWebComponent;
			string webComponentCode;
			string loadAllTabsCode;

			XmlNodeList xmlNodeList = documentElement.SelectNodes("//entityManager/events");
			foreach (XmlElement events in xmlNodeList)
			{
				loadAllTabs = GetSubCodeBySubName("LoadAllTabs", events);
				setWebComponent = GetSubCodeBySubName("SetWebComponent", events);

				// Both subs must exist in the same events element; otherwise that element is left
				// unchanged.
				if (loadAllTabs == null)
				{
					continue;
				}

				if (setWebComponent == null)
				{
					continue;
				}

				// Begin and end code are joined with no separator between them.
				webComponentCode = string.Empty;
				if (setWebComponent.Attributes["beginCode"] != null)
				{
					webComponentCode += setWebComponent.Attributes["beginCode"].Value;
				}
				if (setWebComponent.Attributes["endCode"] != null)
				{
					webComponentCode += setWebComponent.Attributes["endCode"].Value;
				}

				// Without an endCode on LoadAllTabs nothing is merged, and SetWebComponent stays
				// in place.
				if (loadAllTabs.Attributes["endCode"] == null)
				{
					continue;
				}

				loadAllTabsCode = ParseExtendedTabsCode(loadAllTabs.Attributes["endCode"].Value, webComponentCode);
				loadAllTabs.Attributes["endCode"].Value = loadAllTabsCode;
				// The SetWebComponent code now appears before each tab, so the separate sub is
				// removed.
				events.RemoveChild(setWebComponent);
			}
		}

		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributes;

			// The union query matches workWith and subWorkWith elements at any depth, and each is
			// handled the same way.
			XmlNodeList xmlNodeList = documentElement.SelectNodes("//workWith | //subWorkWith");
			foreach (XmlNode workWith in xmlNodeList)
			{
				attributes = workWith.SelectSingleNode("attributes");

				if (attributes == null)
				{
					continue;
				}

				// "page" is handled before "pageCount", both against the same attributes child.
				ReplacePagingStringValues(workWith, attributes, "page");
				ReplacePagingStringValues(workWith, attributes, "pageCount");
			}
		}

		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Both events and subs under every entity manager are rewritten.
			XmlNodeList xmlNodeList = documentElement.SelectNodes("//entityManager/events/eventOrSub");
			foreach (XmlElement events in xmlNodeList)
			{
				if (events.Attributes["beginCode"] != null)
				{
					events.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(events.Attributes["beginCode"].Value);
				}

				if (events.Attributes["endCode"] != null)
				{
					events.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(events.Attributes["endCode"].Value);
				}
			}
		}

		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes collapse runs of up to four spaces to one. For example, four spaces
				// become two and then one, and three become two and then one. This lets the "For
				// Each Order" patterns below match text written with extra spaces.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");

				// Every occurrence of the key name gets an ampersand prefix, so for a key named
				// "Id", "Id" becomes "&Id".
				value = value.Replace(attribute.Name, string.Concat("&", attribute.Name));

				// The previous step also prefixed the attribute that follows "Order"; these lines
				// remove that prefix and normalise the keyword casing to "For Each Order".
				value = value.Replace(string.Concat("For Each Order &", attribute.Name), string.Concat("For Each Order ", attribute.Name));
				value = value.Replace(string.Concat("for Each Order &", attribute.Name), string.Concat("For Each Order ", attribute.Name));
				value = value.Replace(string.Concat("for each Order &", attribute.Name), string.Concat("For Each Order ", attribute.Name));
				value = value.Replace(string.Concat("For each Order &", attribute.Name), string.Concat("For Each Order ", attribute.Name));
			}

			return value;
		}

		/// <summary>
		/// Inserts the web component code before each tab added in the tabs code.
		/// </summary>
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] lines;
			BaseCollection<string> webComponentCollection;
			string tabscode;
			int i;

			// "&TabOptions" also matches here and becomes "&Tabs", which is the form the Add check
			// below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			// Splitting on '\n' leaves any '\r' on each line, and the final join with '\n' puts
			// the original line breaks back.
			lines = loadAllTabsCode.Split('\n');
			webComponentCollection = new BaseCollection<string>();

			tabscode = webComponentCode.Replace("&TabOption", "&Tab");
			tabscode = tabscode.Replace("Data.Object", "&Tab.WebComponent");

			i = 0;
			while (i < lines.Length)
			{
				// Only lines that begin exactly with "&Tabs.Add(" get the block; indented lines do
				// not match. For example, the lines "&Tab = new()" and "&Tabs.Add(&Tab)" come out
				// as "&Tab = new()", then the Link, ComponentType and web component code, then the
				// Add line.
				if (lines[i].StartsWith("&Tabs.Add("))
				{
					webComponentCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
					webComponentCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					webComponentCollection.Add(tabscode);
				}

				webComponentCollection.Add(lines[i]);

				i++;
			}

			return string.Join("\n", webComponentCollection);
		}

		/// <summary>
		/// Returns the first eventOrSub child whose type is "Sub" and whose name matches with
		/// case-sensitive comparison, or null if none does. Each child is expected to carry a type
		/// attribute, and a name attribute when its type is Sub.
		/// </summary>
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement subCode;

			foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventOrSub.Attributes["type"].Value == "Sub")
				{
					if (eventOrSub.Attributes["name"].Value == subName)
					{
						subCode = eventOrSub;

						return subCode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The "//" queries search the whole owner document, not just the subtree of instanceNode.
		/// Each of the four reserved action names is renamed with a "User" prefix.
		/// </summary>
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				action.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(action, "Insert", "UserInsert");
			}
			foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				action.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(action, "Update", "UserUpdate");
			}
			foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				action.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(action, "Delete", "UserDelete");
			}
			foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				action.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(action, "Display", "UserDisplay");
			}
		}

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent element holds the events. Replacement is by plain
			// substring, so any text containing the old name in that code is rewritten, for
			// example "InsertRow" becomes "UserInsertRow".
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
		/// Builds a detached entityManager element containing components/general, with code and
		/// description both set to "General". levelNode supplies only the owner document, so the
		/// caller must append the result itself.
		/// </summary>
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

		#endregion //TO CONVERT AFTER THE IMPORT
	}
}
