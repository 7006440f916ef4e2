using System;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using System.Xml;
using GarmeLin.SELDAZO.Common;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Specific SELDAZO Import logic for the KB Conversion
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{    	
		#region HX Regions

        #region HX - Update User Code

		/// <summary>
		/// Make the modifications to the User Codes
		/// </summary>
		/// <param name="code"></param>
		/// <param name="objectTransformationList"></param>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters: "RptControlExcel" must be replaced before "RptControl", or it would
			// become "ReportExcel" and never turn into "Export".
			string result = code.Replace("RptControlExcel", "Export");
			result = result.Replace("RptControl", "Report");
			result = result.Replace("SELDAZORefresh", "Refresh");

			result = result.Replace("NewControl", "Insert");
			result = result.Replace("Grid1", "Grid");
            result = result.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
            result = result.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
            
            result = result.Replace("TopCompoment", "WebComponentTop");
            result = result.Replace("BottomCompoment", "WebComponentBottom");
            
            // The descriptor text block rename applies only to code directly under a workWith
            // node.
            if (parentNode.LocalName == "workWith")
            {
                result = result.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

			// A call such as "X()" on a converted SDT becomes a bare "()"; this runs before the
			// object renames so those renames cannot change the names being matched here.
			foreach (string sdtConverted in sdtConvertedToDomain)
			{
				result = result.Replace(string.Format("{0}()", sdtConverted), "()");
			}

			// Renames are applied in list order and each one sees the result of the ones before
			// it, so a rename whose new name contains a later old name gets renamed again.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				result = result.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            // The order conversion runs last, on code that already has every name replaced.
            result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.CSharp);

            return result;
		}


		#endregion        

		/// <summary>
		/// KB conversion to evolution 2 code
		/// </summary>
		/// <param name="instanceFile"></param>
		/// <param name="objectTransformationList"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Links
			PostConversionConvertLink(instanceFile);

            // User Code Fix
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			// Converting Entity Manager Parm attribute to variable &Attribute &&Variable
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);

			// Converting Extended Tabs code for Entity Managers
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			// Converting Paging properties to Grid properties
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}
		/// <summary>
		/// Merges the SetWebComponent sub of every entity manager into its LoadAllTabs sub and removes it
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabs, setWebComponent;

			string webComponentCode, parsedCode;

			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabs = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				setWebComponent = GetSubCodeBySubName("SetWebComponent", eventsNode);

				// An events node with only one of the two subs is left as it is, and its
				// SetWebComponent sub stays in place.
				if (loadAllTabs == null) continue;
				if (setWebComponent == null) continue;

				webComponentCode = string.Empty;

				// Code of the SetWebComponent sub
				if (setWebComponent.SelectSingleNode("beginCode") != null)
					webComponentCode = webComponentCode + setWebComponent.SelectSingleNode("beginCode").InnerText;

				if (setWebComponent.SelectSingleNode("endCode") != null)
					webComponentCode = webComponentCode + setWebComponent.SelectSingleNode("endCode").InnerText;

				// The SetWebComponent sub is removed only when LoadAllTabs has endCode to merge
				// into; otherwise both subs are kept.
				if (loadAllTabs.SelectSingleNode("endCode") == null) continue;

				parsedCode = ParseExtendedTabsCode(loadAllTabs.SelectSingleNode("endCode").InnerText, webComponentCode);
				loadAllTabs.SelectSingleNode("endCode").InnerText = parsedCode;

				eventsNode.RemoveChild(setWebComponent);
			}
		}
        
		
		/// <summary>
		/// Renames the paging parameters (page, pageCount) of every level
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode;

			foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				// A level with no attributes node keeps its paging parameter names.
				attributesNode = levelNode.SelectSingleNode("attributes");
				if (attributesNode == null) continue;

				DoReplaceParmName(levelNode, attributesNode, "page");
				DoReplaceParmName(levelNode, attributesNode, "pageCount");
			}

		}

		/// <summary>
		/// Converting Entity Manager Parm Attributes commands to variables equivalent | &Attribute ==> &&Variable
		/// </summary>
		/// <param name="documentElement"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Converting code from the events nodes
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (eventsNode.SelectSingleNode("beginCode") != null)
					eventsNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventsNode.SelectSingleNode("beginCode").InnerText);

				if (eventsNode.SelectSingleNode("endCode") != null)
					eventsNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventsNode.SelectSingleNode("endCode").InnerText);
			}
		}

		/// <summary>
		/// Gets the code for the pertinent sub or event, tranforms it and returns it
		/// </summary>
		/// <param name="value">Value o convert in to a variable of the equivalent for Attribute</param>
		/// <returns>Converted value from Attribute to variable supposed to be interpreted by Xpz Manager</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			foreach (TransactionAttribute trnAtt in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
                // Each primary key name is replaced throughout the code, so a name that is a
                // substring of another identifier is prefixed too, and a name that already carries
                // "&" becomes "&&Name". Only four casings of "For Each Order" are restored, so a
                // sort key in any other casing keeps the "&".
                value = value.Replace("  ", " ")
                    .Replace("  ", " ")
                    .Replace(trnAtt.Name, "&" + trnAtt.Name)
                    .Replace("For Each Order &" + trnAtt.Name, "For Each Order " + trnAtt.Name)
                    .Replace("for Each Order &" + trnAtt.Name, "For Each Order " + trnAtt.Name)
                    .Replace("for each Order &" + trnAtt.Name, "For Each Order " + trnAtt.Name)
                    .Replace("For each Order &" + trnAtt.Name, "For Each Order " + trnAtt.Name);
			}

			return value;
		}

		/// <summary>
		/// Converts an entity manager load all tabs and web componet code to new paradigam (extended tabs)
		/// </summary>
		/// <param name="loadAllTabsCode"></param>
		/// <param name="webComponentCode"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			string[] loadAllTabsCodeLines;
			BaseCollection<string> loadAllTabsList;
			string tab;

			int itab;

			// "&TabOption" becomes "&Tab", so "&TabOptions" becomes "&Tabs". The "&Tabs.Add("
			// check below relies on that rename.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting on '\n' keeps any '\r', and the join below uses '\n' again, so CRLF line
			// endings come through unchanged.
			loadAllTabsCodeLines = loadAllTabsCode.Split(new char[] { '\n' });

			loadAllTabsList = new BaseCollection<string>();

			tab = webComponentCode.Replace("&TabOption", "&Tab");
			// "Data.Object" in the web component code becomes the tab's WebComponent property, so
			// the copied code sets the component of the current tab.
			tab = tab.Replace("Data.Object", "&Tab.WebComponent");

			// Before each line that adds a tab, the link, component type and web component code
			// are inserted, so that code is repeated once for every tab added.
			for (itab = 0; itab < loadAllTabsCodeLines.Length; itab++)
			{
				if (loadAllTabsCodeLines[itab].Contains("&Tabs.Add("))
				{
					loadAllTabsList.Add("&Tab.Link = \"#EntityManagerLink#\"");
					loadAllTabsList.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
					loadAllTabsList.Add(tab);
				}

				loadAllTabsList.Add(loadAllTabsCodeLines[itab]);
			}

			return string.Join("\n", loadAllTabsList);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement componentCode in eventsNode.SelectNodes("eventOrSub"))
			{
				// This assumes every eventOrSub has type and name children; a missing one throws.
				if (componentCode.SelectSingleNode("type").InnerText != "Sub") continue;
				if (componentCode.SelectSingleNode("name").InnerText != subName) continue;

				return componentCode;
			}
			return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The XPath matches the "name" attribute, and the new name is written to that same
            // attribute. The event code under the grandparent of the action is then updated to
            // match.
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

            // The replace is a plain substring match, so any text containing "Insert", "Update",
            // "Delete" or "Display" is renamed as well, including names that are already
            // "UserInsert" and so on.
            foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventNode.SelectSingleNode("beginCode") != null)
                    eventNode.SelectSingleNode("beginCode").InnerText = eventNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);

                if (eventNode.SelectSingleNode("endCode") != null)
                    eventNode.SelectSingleNode("endCode").InnerText = eventNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);

            }
        }

        /// <summary>
        /// Generates an entity manager node with a general component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The new node is created in the level's document but not attached to it; the caller
            // has to insert it.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);

            XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalNode);
            generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("code"));
            generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("description"));
            // Code and description are both set to "General".
            generalNode.SelectSingleNode("code").InnerText = "General";
            generalNode.SelectSingleNode("description").InnerText = "General";

            return entityManagerNode;
        }
		#endregion
	}
}
