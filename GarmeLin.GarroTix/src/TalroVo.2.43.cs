/*
 * Rewrites an imported pattern instance XML document and the user code embedded in it after a
 * conversion. PostConversionMain fixes links over the whole document, then updates user code, then
 * rewrites entity manager events, then converts paging properties. Most steps are ordered string
 * replacements on code held in the beginCode and endCode attributes of eventOrSub elements, so
 * each step works on the previous step's output. PostActionConversionFixReservedWords and
 * GenerateSingleEntityManager are separate entry points that PostConversionMain does not call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;


namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Applies a fixed chain of plain substring replacements, then the custom transformations,
        /// then passes the text to ToEvo3OrderConverter. Order matters: "RptControlExcel" must
        /// become "Export" before "RptControl" is replaced, or it would end up as "ReportExcel".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            //rename methods
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");

            //grid change name replace   
            newCode = newCode.Replace("Grid1", "Grid");

            //old method prefix change
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");

            //Entity context renamed
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");

            //Gera old components renamed
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            // "K2BPgmDesc" is renamed only when the owning node is a workWith element.
            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // change sdts to domains
            foreach (string sdt in sdtConvertedToDomain)
            {
                // Drops the type name before empty parentheses for each name in
                // sdtConvertedToDomain; for a name "Abc", "Abc()" becomes "()".
                newCode = newCode.Replace(string.Format("{0}()", sdt), "()");
            }

            //CustomTransformationReplacement
            foreach (var objectTransformation in objectTransformationList)
            {
                // Custom transformations run after the built-in renames and in collection order,
                // so a later entry sees the text an earlier one produced.
                newCode = newCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.V2SD);
            return newCode;
        }


        #region Post Conversion Actions
        /// <summary>
        /// Steps run in this order on the same document, so each conversion sees the edits made by
        /// the ones before it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            //fix structure
            this.PostConversionConvertLink(instanceFile);

            this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            // This runs before the extended tabs step, so the SetWebComponent code merged there
            // already has its key attributes rewritten as variables.
            this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // Each entity manager events node is handled on its own. It is skipped when it lacks
            // either sub, or when LoadAllTabs has no endCode.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsEvent = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                XmlElement webComponentEvent = GetSubCodeBySubName("SetWebComponent", eventsNode);

                if (loadAllTabsEvent == null)
                    continue;

                if (webComponentEvent == null)
                    continue;

                // The SetWebComponent begin and end code are joined with no separator, and a
                // missing part counts as empty.
                string webComponentCode = String.Empty;

                if (webComponentEvent.Attributes["beginCode"] != null)
                    webComponentCode += webComponentEvent.Attributes["beginCode"].Value;

                if (webComponentEvent.Attributes["endCode"] != null)
                    webComponentCode += webComponentEvent.Attributes["endCode"].Value;

                if (loadAllTabsEvent.Attributes["endCode"] == null)
                    continue;

                string extendedTabsCode = ParseExtendedTabsCode(loadAllTabsEvent.Attributes["endCode"].Value, webComponentCode);
                loadAllTabsEvent.Attributes["endCode"].Value = extendedTabsCode;

                // The SetWebComponent sub is removed only after its code has been merged into
                // LoadAllTabs.
                eventsNode.RemoveChild(webComponentEvent);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Only workWith and subWorkWith nodes that have an attributes child get their page and
            // pageCount properties converted; the rest are left unchanged.
            foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = node.SelectSingleNode("attributes");

                if (attributesNode != null)
                {
                    ConvertNodeProperty(node, attributesNode, "page");
                    ConvertNodeProperty(node, attributesNode, "pageCount");
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Both code attributes of every entity manager event or sub are rewritten, and a
            // missing attribute is skipped.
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
            // Key attribute names come from the root level of _mainTransactionObject, so only its
            // primary key attributes are turned into variables.
            Jalnora.Genexus.Common.Parts.TransactionLevel level = _mainTransactionObject.Structure.Root;

            foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute attribute in level.PrimaryKey)
            {
                // Each replace pass halves runs of spaces, so two passes turn four spaces into
                // one. They run again for each key attribute.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Every standalone occurrence of the key name becomes a variable; occurrences
                // inside longer identifiers or already prefixed with "&" are kept. The lines that follow put the attribute back only
                // after "For Each Order" in four casings, and each of them writes the "For Each
                // Order" casing.
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(attribute.Name) + @"(?!\w)", "&" + attribute.Name);
                // For key "CustomerId", "for each Order &CustomerId" becomes "For Each Order
                // CustomerId".
                value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
            }

            return value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Returns the first direct eventOrSub child whose type is "Sub" and whose name matches
            // exactly, case included, or null when none matches. If a child has no type attribute,
            // or a Sub has no name attribute, reading Value throws NullReferenceException.
            foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventNode.Attributes["type"].Value == "Sub")
                {
                    if (eventNode.Attributes["name"].Value == subName)
                    {
                        return eventNode;
                    }
                }
            }

            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // This replacement also turns "&TabOptions" into "&Tabs", so
            // "&TabOptions.Add(&TabOption)" becomes "&Tabs.Add(&Tab)" and the check below then
            // matches it.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            string[] tabsCode = loadAllTabsCode.Split(new char[] { '\n' });
            BaseCollection<string> newTabsCode = new BaseCollection<string>();

            // The web component code is renamed the same way, and "Data.Object" becomes the
            // current tab's WebComponent property.
            string newWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            newWebComponentCode = newWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < tabsCode.Length; i++)
            {
                // A line is matched only if it begins exactly with "&Tabs.Add(", so indented lines
                // are not matched. The Link line, the ComponentType line and the whole web
                // component code are inserted before every match, so two Add calls yield two
                // copies.
                if (tabsCode[i].StartsWith("&Tabs.Add("))
                {
                    newTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    newTabsCode.Add(newWebComponentCode);
                }

                // Every original line is kept; for "&Tab.Name = 'A'" followed by
                // "&Tabs.Add(&Tab)", the three inserted lines go between them.
                newTabsCode.Add(tabsCode[i]);
            }

            // Lines are split on '\n' and rejoined with '\n', so any '\r' stays at the end of its
            // line.
            return String.Join("\n", newTabsCode);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The "//" path searches the whole document, not just instanceNode. Each action named
            // Insert, Update, Delete or Display gets a "User" prefix, and the event code near it
            // is updated to match.
            foreach (XmlNode xmlNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
            {
                xmlNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Insert", "UserInsert");
            }

            foreach (XmlNode xmlNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
            {
                xmlNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Update", "UserUpdate");
            }

            foreach (XmlNode xmlNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
            {
                xmlNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Delete", "UserDelete");
            }

            foreach (XmlNode xmlNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
            {
                xmlNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(xmlNode, "Display", "UserDisplay");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // Code is updated in events/eventOrSub under the action's grandparent, the node that
            // holds its actions list. The replacement is a plain substring one, so "Inserted" also
            // becomes "UserInserted".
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // Builds an entityManager with components/general, both code and description set to
            // "General". The element is created in levelNode's document but not appended, so the
            // caller must insert it.
            XmlElement xmlElement = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement xmlComponents = xmlElement.OwnerDocument.CreateElement("components");
            xmlElement.AppendChild(xmlComponents);
            XmlElement xmlGeneral = xmlComponents.OwnerDocument.CreateElement("general");
            xmlComponents.AppendChild(xmlGeneral);
            xmlGeneral.Attributes.Append(xmlGeneral.OwnerDocument.CreateAttribute("code"));
            xmlGeneral.Attributes.Append(xmlGeneral.OwnerDocument.CreateAttribute("description"));
            xmlGeneral.Attributes["code"].Value = "General";
            xmlGeneral.Attributes["description"].Value = "General";

            return xmlElement;
        }
        #endregion
    }
}
