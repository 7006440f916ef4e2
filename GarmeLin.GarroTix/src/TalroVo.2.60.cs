/*
 * Rewrites a converted pattern instance XML document and the user code inside it.
 * PostConversionMain is the entry point: it runs the link, user-code, primary-key, extended-tab
 * and paging passes in a fixed order over the same document. Entity manager passes locate event
 * code through `eventOrSub` elements and edit their `beginCode` and `endCode` attributes in place.
 * The primary-key rewrite reads the root level of `_mainTransactionObject`, and the user-code
 * rewrite reads `sdtConvertedToDomain`.
 */
using System;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{

			// Renames run in sequence, so the longer name goes first: if "RptControl" were
			// replaced first, "RptControlExcel" would become "ReportExcel" and never reach
			// "Export".
			string newCode = code.Replace("RptControlExcel", "Export");

			newCode = newCode.Replace("RptControl", "Report");
			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			newCode = newCode.Replace("TopCompoment", "WebComponentTop");
			newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

			// The program descriptor is renamed only when the code belongs to an element whose
			// local name is `workWith`.
			if (parentNode.LocalName == "workWith")
			{
				newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// Strips each converted domain name from a call with empty parentheses, so "Name()"
			// becomes "()".
			foreach (string domainName in sdtConvertedToDomain)
			{
				string pattern = string.Format("{0}()", domainName);
				newCode = newCode.Replace(pattern, "()");
			}

			// Per-object renames run after the fixed renames, so they also see names those renames
			// produced.
			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				newCode = newCode.Replace(transformation.OldName, transformation.NewName);
			}

			// This runs last, on code that already carries every textual rename.
			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, Jalnora.Architecture.Language.Parser.ParserType.WorkWith);

			return newCode;
		}

		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Link conversion works on the whole document; the later passes start from its root
			// element.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabsCode = null;
			XmlElement webComponentCode = null;
			string webComponentConvertedCode = null;
			string loadAllConvertedCode = null;

			// The working variables are reassigned for every `events` node, so nothing carries
			// over between entity managers.
			foreach (XmlElement events in documentElement.SelectNodes("//entityManager/events"))
			{
				//first The Load All Tabs
				loadAllTabsCode = GetSubCodeBySubName("LoadAllTabs", events);

				//second The WebComponent
				webComponentCode = GetSubCodeBySubName("SetWebComponent", events);

				// Without a LoadAllTabs sub there is nothing to merge into, and any
				// SetWebComponent sub is left as it is.
				if (loadAllTabsCode == null)
				{
					continue;
				}

				if (webComponentCode != null)
				{
					// The web component body is its begin code followed by its end code, and
					// either part may be absent.
					webComponentConvertedCode = string.Empty;

					if (webComponentCode.Attributes["beginCode"] != null)
					{
						webComponentConvertedCode = webComponentConvertedCode + webComponentCode.Attributes["beginCode"].Value;
					}

					if (webComponentCode.Attributes["endCode"] != null)
					{
						webComponentConvertedCode = webComponentConvertedCode + webComponentCode.Attributes["endCode"].Value;
					}

					// If LoadAllTabs has no end code, the SetWebComponent sub is kept rather than
					// removed.
					if (loadAllTabsCode.Attributes["endCode"] == null)
					{
						continue;
					}

					loadAllConvertedCode = ParseExtendedTabsCode(loadAllTabsCode.Attributes["endCode"].Value, webComponentConvertedCode);

					loadAllTabsCode.Attributes["endCode"].Value = loadAllConvertedCode;

					// After its code has been merged into LoadAllTabs, the SetWebComponent sub is
					// deleted so the same code does not stay in two places.
					events.RemoveChild(webComponentCode);
				}
			}
		}

		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			// Works line by line. Each line containing "&Tabs.Add(" gets three blocks inserted
			// before it: the link, the component type and the web component code. For example, two
			// Add lines yield two copies of the web component code.
			string[] codeLines = loadAllTabsCode.Split('\n');
			BaseCollection<string> convertedLines = new BaseCollection<string>();

			// The web component code is rewritten once, so every inserted copy points at
			// `&Tab.WebComponent`.
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < codeLines.Length; i++)
			{
				if (codeLines[i].Contains("&Tabs.Add("))
				{
					convertedLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					convertedLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					convertedLines.Add(webComponentCode);
				}

				convertedLines.Add(codeLines[i]);
			}

			return string.Join("\n", convertedLines.ToArray());
		}

		XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			XmlElement toReturn = null;
			// Only direct `eventOrSub` children are searched, and the first Sub with a matching
			// name wins. Each child must have `type` and `name` attributes, because both are read
			// without a null check.
			foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
			{
				if (item.Attributes["type"].Value != "Sub")
				{
					continue;
				}

				if (item.Attributes["name"].Value != subName)
				{
					continue;
				}

				toReturn = item;
				break;
			}

			return toReturn;

		}

		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attibutes = null;
			// Covers `workWith` and `subWorkWith` elements anywhere in the document. Those without
			// an `attributes` child are skipped.
			foreach (XmlNode workWith in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attibutes = (XmlNode)workWith.SelectSingleNode("attributes");

				if (attibutes != null)
				{
					UpdatePropertyValue(workWith, attibutes, "page");
					UpdatePropertyValue(workWith, attibutes, "pageCount");
				}
			}
		}

		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement eventOrSub in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (eventOrSub.Attributes["beginCode"] != null)
				{
					eventOrSub.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSub.Attributes["beginCode"].Value);
				}

				if (eventOrSub.Attributes["endCode"] != null)
				{
					eventOrSub.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSub.Attributes["endCode"].Value);
				}
			}
		}

		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Runs once for each primary-key attribute of the main transaction's root level, so a
			// key with no attributes leaves the value unchanged.
			foreach (TransactionAttribute primaryKeyAttribute in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
			{
				// The two passes shrink runs of up to four spaces to one. This lets the "For Each
				// Order" patterns below match text that had extra spacing.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Trace for key "CustomerId": "&CustomerId" becomes "&&CustomerId" and is then
				// restored. "For Each Order CustomerId" becomes "For Each Order &CustomerId" and
				// is then restored as an attribute, with the casing normalised.
				value = value.Replace(primaryKeyAttribute.Name, "&" + primaryKeyAttribute.Name);
				value = value.Replace("&&" + primaryKeyAttribute.Name, "&" + primaryKeyAttribute.Name);
				value = value.Replace("For Each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
				value = value.Replace("for Each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
				value = value.Replace("for each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
				value = value.Replace("For each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
			}

			return value;
		}

		#region PostActionConversionMethods

		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// A query starting with "//" searches the whole owner document, not only the subtree
			// under `instanceNode`.
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				// The action's own name is changed first. Then the same old name is replaced
				// throughout the event code of that instance.
				item.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(item, "Insert", "UserInsert");
			}

			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				item.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(item, "Update", "UserUpdate");
			}
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				item.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(item, "Delete", "UserDelete");
			}
			foreach (XmlNode item in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				item.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(item, "Display", "UserDisplay");
			}
		} 

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent is the element that holds both the `actions` and the
			// `events` collections.
			foreach (XmlElement eventNodeItem in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventNodeItem.Attributes["beginCode"] != null)
				{
					// This is a plain substring replacement, so "Insert" becomes "UserInsert"
					// everywhere it appears, including inside longer words.
					eventNodeItem.Attributes["beginCode"].Value = eventNodeItem.Attributes["beginCode"].Value.Replace(oldName, newName);
				}

				if (eventNodeItem.Attributes["endCode"] != null)
				{
					eventNodeItem.Attributes["endCode"].Value = eventNodeItem.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}
		#endregion



		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The returned element is created in the level's document but is not attached to it.
			// The caller must append it.
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");

			XmlElement components = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(components);

			XmlElement general = components.OwnerDocument.CreateElement("general");
			components.AppendChild(general);


			// Adds a single `general` component with code and description "General".
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));

			general.Attributes["code"].Value = "General";
			general.Attributes["description"].Value = "General";

			return entityManager;

		}

	}
}
