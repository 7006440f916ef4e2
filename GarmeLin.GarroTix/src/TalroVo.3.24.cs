/*
 * Post-processes a converted pattern instance held as an XmlDocument. It rewrites the procedural
 * code stored in beginCode and endCode elements and restructures entity manager and level nodes.
 * PostConversionMain runs the passes in a fixed order: link conversion, global user code update,
 * primary key names in entity manager events turned into &variables, merging of the
 * SetWebComponent sub into LoadAllTabs, then paging properties. UpdateUserCode applies fixed
 * renames, then the sdtConvertedToDomain and object transformation lists, then an order
 * conversion. The passes change the document in place, while GenerateSingleEntityManager returns a
 * new element for the caller to attach.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    class TalroVo : Packages.Patterns.Custom.PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Order matters here: RptControlExcel is replaced before RptControl, otherwise it
            // would become ReportExcel instead of Export. These are plain substring replaces, so
            // an identifier that contains one of the old names is changed too, e.g. MyGrid1
            // becomes MyGrid.
            string result = code.Replace("RptControlExcel", "Export");
            result = result.Replace("RptControl", "Report");
            result = result.Replace("K2BRefresh", "Refresh");
            result = result.Replace("NewControl", "Insert");
            result = result.Replace("Grid1", "Grid");
            result = result.Replace("PK2BLoadGridState", "K2BLoadGridState");
            result = result.Replace("K2BTransaccionContext", "K2BTrnContext");
            result = result.Replace("TopCompoment", "WebComponentTop");
            result = result.Replace("BottomCompoment", "WebComponentBottom");

            // Only code whose parent element is workWith gets the K2BPgmDesc rename; code under
            // other parents keeps it.
            if (parentNode.LocalName == "workWith")
            {
                result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // Each name in sdtConvertedToDomain is dropped before an empty call, e.g. with an
            // entry Foo the text '&x = Foo()' becomes '&x = ()'.
            foreach (string sdt in sdtConvertedToDomain)
            {
                result = result.Replace(string.Format("{0}()", sdt), "()");
            }

            // Runs after the fixed renames and in list order, so a later transformation sees text
            // already changed by earlier ones.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                result = result.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            // The order conversion runs last, on the fully renamed text, with the EvoLight parser
            // type.
            result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.EvoLight);

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

            // Runs before the extended tabs merge, so the SetWebComponent code has already had its
            // key names turned into variables when it is copied into LoadAllTabs.
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // Each events element under an entityManager is handled on its own. It is skipped
            // unless it has both a LoadAllTabs sub and a SetWebComponent sub and LoadAllTabs has
            // an endCode.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabSubNode = null, webComponentSubNode = null;
                string webComponentCode = string.Empty;
                string loadAllTabCode;

                loadAllTabSubNode = GetSubCodeBySubName(K2BESConstants.SubName.LoadAllTabs.ToString(), eventsNode);
                webComponentSubNode = GetSubCodeBySubName(K2BESConstants.SubName.SetWebComponent.ToString(), eventsNode);

                if (loadAllTabSubNode == null)
                    continue;

                if (webComponentSubNode == null)
                    continue;

                // beginCode then endCode are joined with no separator; a sub with neither gives an
                // empty string, which is still inserted.
                if (webComponentSubNode.SelectSingleNode("beginCode") != null)
                    webComponentCode += webComponentSubNode.SelectSingleNode("beginCode").InnerText;

                if (webComponentSubNode.SelectSingleNode("endCode") != null)
                    webComponentCode += webComponentSubNode.SelectSingleNode("endCode").InnerText;

                if (loadAllTabSubNode.SelectSingleNode("endCode") == null)
                    continue;

                loadAllTabCode = ParseExtendedTabsCode(loadAllTabSubNode.SelectSingleNode("endCode").InnerText, webComponentCode);
                loadAllTabSubNode.SelectSingleNode("endCode").InnerText = loadAllTabCode;

                // The SetWebComponent sub is removed only once its code is in LoadAllTabs; in
                // skipped events elements it stays.
                eventsNode.RemoveChild(webComponentSubNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributeNode;

            // Level Paging Translation
            foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                // Levels without an attributes child are left unchanged; otherwise both page and
                // pageCount go through FixConversionChangedForWorkWithProperty.
                attributeNode = levelNode.SelectSingleNode("attributes");
                if (attributeNode == null)
                    continue;

                FixConversionChangedForWorkWithProperty(levelNode, attributeNode, K2BESConstants.PropertyName.page.ToString());
                FixConversionChangedForWorkWithProperty(levelNode, attributeNode, K2BESConstants.PropertyName.pageCount.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Matches every eventOrSub in any entity manager's events, including the LoadAllTabs
            // and SetWebComponent subs that PostConversionMain merges afterwards.
            foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventNode.SelectSingleNode("beginCode") != null)
                    eventNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("beginCode").InnerText);

                if (eventNode.SelectSingleNode("endCode") != null)
                    eventNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("endCode").InnerText);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Needs _mainTransactionObject set; each primary key attribute is applied in turn to
            // the same text. With no key attributes the text comes back as is, without space
            // collapsing.
            foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
                // Each pass replaces non-overlapping pairs, so four spaces become two, then one;
                // the collapsing lets the fixed 'For Each Order &Name' strings below match.
                value = value.Replace("  ", " "); //While different replace result in unassortened blank spaces, we replace to unify all to 1
                value = value.Replace("  ", " "); //While different replace result in unassortened blank spaces, we replace to unify all to 1
                // This prefixes every standalone occurrence of the key name that is not already
                // prefixed; the next lines undo it after "For Each Order".
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(attribute.Name) + @"(?!\w)", String.Concat("&" , attribute.Name)); //OrderId -> &OrderId
                //&OrderId -> For Each Order OrderId
                value = value.Replace(String.Concat("For Each Order &" , attribute.Name), "For Each Order " + attribute.Name);
                // Four casings are restored and all written as 'For Each'. For key OrderId, 'x =
                // OrderId' becomes 'x = &OrderId', '&OrderId' and 'MyOrderId' stay, and 'for each
                // Order OrderId' ends as 'For Each Order OrderId'.
                value = value.Replace(String.Concat("for Each Order &" , attribute.Name), "For Each Order " + attribute.Name);
                value = value.Replace(String.Concat("for each Order &" , attribute.Name), "For Each Order " + attribute.Name);
                value = value.Replace(String.Concat("For each Order &" , attribute.Name), "For Each Order " + attribute.Name);
            }
        
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // Renaming &TabOption to &Tab also turns &TabOptions into &Tabs, which lets the
            // &Tabs.Add( check below find the add calls.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Split on '\n' only, so a '\r' stays at the end of each line and survives the '\n'
            // join.
            string[] fixCodeSplit = loadAllTabsCode.Split('\n');
            BaseCollection<string> newLineArray = new BaseCollection<string>();

            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // Data.Object in the web component code is retargeted to the current tab's
            // WebComponent property.
            webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < fixCodeSplit.Length; i++)
            {
                // Three lines go before each add line, e.g. '&Tab = new()' then '&Tabs.Add(&Tab)'
                // becomes '&Tab = new()', the Link line, the ComponentType line, the web component
                // code, then '&Tabs.Add(&Tab)'. Several add lines each get their own copy.
                if (fixCodeSplit[i].Contains("&Tabs.Add("))
                {
                    newLineArray.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newLineArray.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    newLineArray.Add(webComponentCode);
                }

                newLineArray.Add(fixCodeSplit[i]);
            }

            return String.Join("\n", newLineArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
            {
                // Expects every eventOrSub to have type and name children; returns the first Sub
                // whose name matches exactly, or null.
                if (eventOrSubNode.SelectSingleNode("type").InnerText != K2BESConstants.EventType.Sub.ToString())
                    continue;

                if (eventOrSubNode.SelectSingleNode("name").InnerText != subName)
                    continue;

                return eventOrSubNode;
            }

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // Each action renamed to its "User" form also has the old name replaced in all event
            // code of the level, as a whole-word replace.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // Action names are matched case-sensitively, so e.g. 'insert' is not renamed.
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


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // Goes up from the action to the element that holds the actions element, and rewrites
            // the code of that element's events/eventOrSub nodes.
            foreach (XmlElement endCodeWithUpdateTxtThisWillBeConverted in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                // The \b boundaries leave renamed text alone: in 'UserInsert' there is no boundary
                // before 'Insert', so a second run does not give 'UserUserInsert'. '&Insert' does
                // become '&UserInsert', since & is not a word character.
                if (endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("beginCode") != null)
                    endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("beginCode").InnerText = Regex.Replace(endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("beginCode").InnerText, @"\b" + Regex.Escape(oldName) + @"\b", newName);
                if (endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("endCode") != null)
                    endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("endCode").InnerText = Regex.Replace(endCodeWithUpdateTxtThisWillBeConverted.SelectSingleNode("endCode").InnerText, @"\b" + Regex.Escape(oldName) + @"\b", newName);
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {

            // The element is created by the level's document but not appended to it; the caller
            // must attach it.
            XmlElement levelEntityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement entityManagerComponentsNode = levelEntityManagerNode.OwnerDocument.CreateElement(K2BESConstants.XmlTag.components.ToString());
            levelEntityManagerNode.AppendChild(entityManagerComponentsNode);
            XmlElement componentsGeneralNode = entityManagerComponentsNode.OwnerDocument.CreateElement("general");
            entityManagerComponentsNode.AppendChild(componentsGeneralNode);

            componentsGeneralNode.AppendChild(componentsGeneralNode.OwnerDocument.CreateElement("code"));
            componentsGeneralNode.AppendChild(componentsGeneralNode.OwnerDocument.CreateElement("description"));
            // Both code and description are set to the General module type name.
            componentsGeneralNode.SelectSingleNode("code").InnerText = K2BESConstants.EntityInstanceModuleType.General.ToString();
            componentsGeneralNode.SelectSingleNode("description").InnerText = K2BESConstants.EntityInstanceModuleType.General.ToString();

            return levelEntityManagerNode;

        }
    }
}
