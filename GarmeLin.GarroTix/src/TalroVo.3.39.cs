/*
 * Rewrites a converted pattern instance XML document so that its structure and the user code
 * embedded in it match the target pattern. PostConversionMain runs a fixed sequence of passes over
 * the document. Among them, primary key attributes in entity manager code become variables, paging
 * elements are moved on each workWith and subWorkWith level, and a SetWebComponent sub is folded
 * into LoadAllTabs. Separately, actions named Delete, Insert, Update or Display are renamed and
 * their event code updated, and a default entityManager element can be built for a level.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using Artech.Common.Collections;
	using System.Xml;
	using Artech.Common.Xml;
	using System.Linq;
	using Artech.Common.Helpers;
	using GarmeLin.WorkWithDevices;
	using GarmeLin.K2B.Common;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common.Parts;
    using Artech.Packages.Patterns.Custom;
    using Artech.Udm.Framework;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Artech.Common.Helpers.Errors;
    using Artech.Architecture.Language.Parser;
    using Artech.Architecture.Language.Symbols;
    internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Renames identifiers in a code string with plain substring replacement. The order
		/// matters: RptControlExcel must be handled before RptControl, or it would become
		/// ReportExcel.
		/// </summary>
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string minorFixedCode = code.Replace("RptControlExcel", "Export");
			minorFixedCode = minorFixedCode.Replace("RptControl", "Report");
			minorFixedCode = minorFixedCode.Replace("K2BRefresh", "Refresh");
			minorFixedCode = minorFixedCode.Replace("NewControl", "Insert");
			minorFixedCode = minorFixedCode.Replace("Grid1", "Grid");
			minorFixedCode = minorFixedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			minorFixedCode = minorFixedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			minorFixedCode = minorFixedCode.Replace("TopCompoment", "WebComponentTop");
			minorFixedCode = minorFixedCode.Replace("BottomCompoment", "WebComponentBottom");

			// The PgmDescriptorTextBlock rename applies only when the code belongs directly to a
			// workWith node.
			if (parentNode.LocalName == "workWith")
			{
				minorFixedCode = minorFixedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			
			// Removes a domain name in front of an empty argument list, so "DomainName()" becomes
			// "()" for each entry in sdtConvertedToDomain.
			foreach (string domain in sdtConvertedToDomain)
			{
				minorFixedCode = minorFixedCode.Replace(string.Format("{0}()", domain), "()");
			}
			
			// Renames run in list order, so a later entry sees the text already produced by
			// earlier ones.
			foreach (ObjectTransformation element in objectTransformationList)
			{
				minorFixedCode = minorFixedCode.Replace(element.OldName, element.NewName);
			}
			
			minorFixedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(minorFixedCode, ParserType.CSharp);
			return minorFixedCode;
		}
		
		/// <summary>
		/// The parameter pass runs before the extended tabs pass, so SetWebComponent code is
		/// already rewritten when it is copied into LoadAllTabs.
		/// </summary>
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			this.PostConversionConvertLink(instanceFile);
			this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}
		
		/// <summary>
		/// For each entityManager events block, the block is changed only when both the LoadAllTabs
		/// and SetWebComponent subs exist. The SetWebComponent begin code and end code are joined
		/// with no separator.
		/// </summary>
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			string baseLoadAllTabsCode = string.Empty;
			XmlElement loadAllTabsNode;
			XmlElement setWebComponentNode;
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				setWebComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
				if(loadAllTabsNode != null && setWebComponentNode != null)
				{
					baseLoadAllTabsCode = string.Empty;
					if(setWebComponentNode["beginCode"] != null)
					{
						baseLoadAllTabsCode += setWebComponentNode["beginCode"].InnerText;
					}
					if(setWebComponentNode["endCode"] != null)
					{
						baseLoadAllTabsCode += setWebComponentNode["endCode"].InnerText;
					}

					// SetWebComponent is removed only after its code has been merged. If
					// LoadAllTabs has no endCode, both subs are left untouched.
					if(loadAllTabsNode["endCode"] != null)
					{
						loadAllTabsNode["endCode"].InnerText = ParseExtendedTabsCode(loadAllTabsNode["endCode"].InnerText, baseLoadAllTabsCode);
						eventsNode.RemoveChild(setWebComponentNode);
					}
				}
			}
		}
		
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode;
			
			// Levels without an attributes child are skipped. Otherwise the page and pageCount
			// names are passed to MoveNode together with the level node and its attributes node.
			foreach (XmlNode entityManagersNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributesNode = (XmlNode)entityManagersNode.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					MoveNode(entityManagersNode, attributesNode, "page");
					MoveNode(entityManagersNode, attributesNode,"pageCount");
				}
			}
		}
		
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Only eventOrSub entries under entityManager events are rewritten, in both beginCode
			// and endCode when present.
			foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (eventNode["beginCode"] != null)
				{
					eventNode["beginCode"].InnerText = this.ConvertEntityManagerParmAttributeToVariable((string)eventNode["beginCode"].InnerText);
				}
				if (eventNode["endCode"] != null)
				{
					eventNode["endCode"].InnerText = this.ConvertEntityManagerParmAttributeToVariable((string)eventNode["endCode"].InnerText);
				}
				
			}
		}
		
		/// <summary>
		/// For each primary key attribute, every occurrence of its name gets an ampersand prefix,
		/// except after the four listed spellings of "For Each Order", which are restored and
		/// normalized. With key CustomerId, "for each Order CustomerId ... Load(CustomerId)"
		/// becomes "For Each Order CustomerId ... Load(&amp;CustomerId)".
		/// </summary>
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute trnAttr in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Each pass halves runs of spaces, so two passes turn four spaces into one. This
				// lets the Order patterns match single spaced text.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(trnAttr.Name, "&" + trnAttr.Name);
				value = value.Replace("For Each Order &" + trnAttr.Name, "For Each Order " + trnAttr.Name);
				value = value.Replace("for Each Order &" + trnAttr.Name, "For Each Order " + trnAttr.Name);
				value = value.Replace("for each Order &" + trnAttr.Name, "For Each Order " + trnAttr.Name);
				value = value.Replace("For each Order &" + trnAttr.Name, "For Each Order " + trnAttr.Name);
			}
			
			return value;
		}
		
		/// <summary>
		/// Splits the code on line feeds only. Before each line containing "&amp;Tabs.Add(" it
		/// inserts three lines: a link placeholder, a user-defined component type and the adapted
		/// web component code. Input "&amp;Tab = new()\n&amp;Tabs.Add(&amp;Tab)" yields five lines,
		/// rejoined with "\n".
		/// </summary>
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode) 
		{
			string[] loadAllTabsCodeByRow;
			BaseCollection<string> newLoadAllTabsCode;
			string tempValue;
			int i;
			
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCodeByRow = loadAllTabsCode.Split(new char[] { (char)10 } );

			newLoadAllTabsCode = new BaseCollection<string>();
			
			tempValue = webComponentCode.Replace("&TabOption", "&Tab");
			// Redirects the web component code from Data.Object to the current tab's WebComponent
			// property.
			tempValue = tempValue.Replace("Data.Object", "&Tab.WebComponent");
            for(i = 0; i < loadAllTabsCodeByRow.Length; i++)
			{
				if (loadAllTabsCodeByRow[i].Contains("&Tabs.Add("))
				{
					newLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newLoadAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newLoadAllTabsCode.Add(tempValue);
				}
				 
				newLoadAllTabsCode.Add(loadAllTabsCodeByRow[i]);
			}
			
			return string.Join("\n", newLoadAllTabsCode.ToArray());
		}

		/// <summary>
		/// Returns the first eventOrSub whose type is Sub and whose name matches, or null if none
		/// does. Each entry is expected to have type and name children.
		/// </summary>
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventNode["type"].InnerText == "Sub" && eventNode["name"].InnerText == subName)
				{
					return eventNode;
				}
			}
			
			return null;
		}

		/// <summary>
		/// The leading "//" makes each query search the whole document that owns instanceNode, not
		/// only its subtree.
		/// </summary>
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			foreach (XmlNode deleteActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				// The attribute is renamed first, then the same old name is replaced in the event
				// code of the level holding this action.
				deleteActionNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Delete", "UserDelete");
			}
			
			foreach (XmlNode deleteActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				deleteActionNode.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Insert", "UserInsert");
			}
			
			foreach (XmlNode deleteActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				deleteActionNode.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Update", "UserUpdate");
			}
			
			foreach (XmlNode deleteActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				deleteActionNode.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Display", "UserDisplay");
			}
		}

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's grandparent is the level that owns both the actions and events
			// elements. The replacement is substring-based, so the old name is rewritten wherever
			// it appears, including inside longer identifiers.
			foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventNode["beginCode"] != null)
				{
					eventNode["beginCode"].InnerText = eventNode["beginCode"].InnerText.Replace(oldName, newName);
				}
				if (eventNode["endCode"] != null)
				{
					eventNode["endCode"].InnerText = eventNode["endCode"].InnerText.Replace(oldName, newName);
				}
			}
		}

		/// <summary>
		/// levelNode supplies only the owner document. The returned entityManager element holds a
		/// single General component and is not attached to the document, so the caller must insert
		/// it.
		/// </summary>
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement entityManagerComponentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(entityManagerComponentsNode);
			XmlElement entityManagerGeneralNode = entityManagerComponentsNode.OwnerDocument.CreateElement("general");
			entityManagerComponentsNode.AppendChild(entityManagerGeneralNode);
			entityManagerGeneralNode.AppendChild(entityManagerGeneralNode.OwnerDocument.CreateElement("code"));
			entityManagerGeneralNode.AppendChild(entityManagerGeneralNode.OwnerDocument.CreateElement("description"));
			entityManagerGeneralNode["code"].InnerText = "General";
			entityManagerGeneralNode["description"].InnerText = "General";
			return entityManagerNode;
		}
	}
}
