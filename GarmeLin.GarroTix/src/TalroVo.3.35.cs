/*
 * Rewrites a converted pattern instance XML document in place, mostly by plain string replacement
 * on code held in the beginCode and endCode attributes of eventOrSub elements. PostConversionMain
 * runs a fixed chain of passes over one document: two inherited passes, then primary-key
 * references in entityManager events become variables, the SetWebComponent sub is merged into
 * LoadAllTabs, and paging properties are handled for each workWith and subWorkWith node.
 * UpdateUserCode applies ordered literal renames and then ToEvo3OrderConverter. Reserved action
 * names are renamed along with their uses in event code, and a bare entityManager skeleton can be
 * built for a caller to attach.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// The renames run in order, and each one matches substrings. "RptControlExcel" has to
			// come before "RptControl", or it would turn into "ReportExcel" instead of "Export".
			string text = code.Replace("RptControlExcel", "Export");
			text = text.Replace("RptControl", "Report");
			text = text.Replace("K2BRefresh", "Refresh");
			text = text.Replace("NewControl", "Insert");
			text = text.Replace("Grid1", "Grid");
			text = text.Replace("PK2BLoadGridState", "K2BLoadGridState");
			text = text.Replace("K2BTransaccionContext", "K2BTrnContext");
			text = text.Replace("TopCompoment", "WebComponentTop");
			text = text.Replace("BottomCompoment", "WebComponentBottom");
			if (parentNode.LocalName == "workWith")
			{
				text = text.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// Each name in sdtConvertedToDomain loses its name before an empty call. With a name
			// Foo, "x = Foo()" becomes "x = ()".
			foreach (string sdt in sdtConvertedToDomain)
			{
				text = text.Replace(string.Format("{0}()", sdt), "()");
			}
			// The object renames run after the fixed renames above, so each OldName is matched
			// against text those renames have already changed.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				text = text.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}
			// The order conversion runs last, on the fully renamed text.
			text = ToEvo3OrderConverter.ConvertCardalSourceToTilo(text, ParserType.CardalGenerator);
			return text;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The order of these calls matters. The parm-attribute pass runs before the tabs
			// merge, so the SetWebComponent code has already had its key references rewritten when
			// it is copied into LoadAllTabs.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// An events node is changed only when it has both a LoadAllTabs sub and a
			// SetWebComponent sub, and LoadAllTabs has an endCode. In every other case, both subs
			// are left as they were.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				XmlElement setWebComponentSub = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabsSub == null)
				{
					continue;
				}
				if (setWebComponentSub == null)
				{
					continue;
				}
				// beginCode and endCode are joined with a line break between them when both are
				// present.
				string webComponentCode = string.Empty;
				if (setWebComponentSub.Attributes["beginCode"] != null)
				{
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["beginCode"].Value;
				}
				if (setWebComponentSub.Attributes["endCode"] != null)
				{
					if (webComponentCode.Length > 0)
					{
						webComponentCode = webComponentCode + "\n";
					}
					webComponentCode = webComponentCode + setWebComponentSub.Attributes["endCode"].Value;
				}
				if (loadAllTabsSub.Attributes["endCode"] == null)
				{
					continue;
				}
				string endCode = ParseExtendedTabsCode(loadAllTabsSub.Attributes["endCode"].Value, webComponentCode);
				loadAllTabsSub.Attributes["endCode"].Value = endCode;
				// SetWebComponent is removed only after its code has been merged into LoadAllTabs.
				eventsNode.RemoveChild(setWebComponentSub);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// A workWith or subWorkWith node is skipped unless it has a direct attributes child.
			// The page and pageCount properties are then handled by the inherited copy helper.
			foreach (XmlNode xmlNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode xmlNode2 = xmlNode.SelectSingleNode("attributes");
				if (xmlNode2 == null)
				{
					continue;
				}
				PostConversionPropertyCopy(xmlNode, xmlNode2, "page");
				PostConversionPropertyCopy(xmlNode, xmlNode2, "pageCount");
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement xmlElement in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (xmlElement.Attributes["beginCode"] != null)
				{
					xmlElement.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["beginCode"].Value);
				}
				if (xmlElement.Attributes["endCode"] != null)
				{
					xmlElement.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["endCode"].Value);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// For each primary-key attribute of the main transaction, every occurrence gets an
			// ampersand prefix. A prefix that was already there is then collapsed back to one
			// ampersand, and the prefix is removed again after "For Each Order". With a key
			// CustomerId, "where CustomerId = 1" becomes "where &CustomerId = 1", while
			// "&CustomerId" goes to "&&CustomerId" and back to "&CustomerId".
			foreach (TransactionAttribute current in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes shrink runs of up to four spaces down to one: four spaces become two,
				// and two become one. This lets the single-spaced "For Each Order" patterns match.
				// The four casings below are all normalised to "For Each Order".
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(current.Name, "&" + current.Name);
				value = value.Replace("&&" + current.Name, "&" + current.Name);
				value = value.Replace("For Each Order &" + current.Name, "For Each Order " + current.Name);
				value = value.Replace("for Each Order &" + current.Name, "For Each Order " + current.Name);
				value = value.Replace("for each Order &" + current.Name, "For Each Order " + current.Name);
				value = value.Replace("For each Order &" + current.Name, "For Each Order " + current.Name);
			}
			return value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// This prefix replace also turns "&TabOptions.Add(" into "&Tabs.Add(", which is the
			// marker the loop below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Three lines are inserted before each line that contains "&Tabs.Add(": the Link line,
			// the ComponentType line, and the rewritten web component code. So "&Tabs.Add(&Tab)"
			// ends up preceded by the Link line, the ComponentType line and that code, in that
			// order.
			string[] array = loadAllTabsCode.Split(new char[] { '\n' });
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			string text = webComponentCode.Replace("&TabOption", "&Tab");
			text = text.Replace("Data.Object", "&Tab.WebComponent");
			for (int num = 0; num < array.Length; num++)
			{
				if (array[num].Contains("&Tabs.Add("))
				{
					baseCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
					baseCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					baseCollection.Add(text);
				}
				baseCollection.Add(array[num]);
			}
			return string.Join("\n", baseCollection);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first direct eventOrSub child whose type is exactly "Sub" and whose name
			// matches subName, with a case-sensitive comparison. Returns null if there is none.
			foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
			{
				if (item.Attributes["type"].Value.Equals("Sub") && item.Attributes["name"].Value.Equals(subName))
				{
					return item;
				}
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each action named Insert, Update, Delete or Display is renamed with a User prefix.
			// The same rename is then carried into the event code next to it.
			foreach (XmlNode xmlNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				xmlNode.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Insert", "UserInsert");
			}
			foreach (XmlNode xmlNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				xmlNode.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Update", "UserUpdate");
			}
			foreach (XmlNode xmlNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				xmlNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Delete", "UserDelete");
			}
			foreach (XmlNode xmlNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				xmlNode.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Display", "UserDisplay");
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Climbs from the action to the parent of its actions element and rewrites every
			// events/eventOrSub code attribute there. The replace is by substring, so "DoInsert"
			// also becomes "DoUserInsert".
			foreach (XmlElement xmlElement in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (xmlElement.Attributes["beginCode"] != null)
				{
					xmlElement.Attributes["beginCode"].Value = xmlElement.Attributes["beginCode"].Value.Replace(oldName, newName);
				}
				if (xmlElement.Attributes["endCode"] != null)
				{
					xmlElement.Attributes["endCode"].Value = xmlElement.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode is used only for its owner document. The new entityManager element is not
			// attached to the tree, so the caller must append it.
			XmlElement entityManagerElement = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement xmlElement = entityManagerElement.OwnerDocument.CreateElement("components");
			entityManagerElement.AppendChild(xmlElement);
			XmlElement xmlElement2 = xmlElement.OwnerDocument.CreateElement("general");
			xmlElement.AppendChild(xmlElement2);
			// The general component carries code and description attributes, and both are set to
			// "General".
			xmlElement2.Attributes.Append(xmlElement2.OwnerDocument.CreateAttribute("code"));
			xmlElement2.Attributes.Append(xmlElement2.OwnerDocument.CreateAttribute("description"));
			xmlElement2.Attributes["code"].Value = "General";
			xmlElement2.Attributes["description"].Value = "General";
			return entityManagerElement;
		}
	}
}
