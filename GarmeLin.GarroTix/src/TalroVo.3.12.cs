/*
 * Post-processes pattern instance XML after conversion, mainly by plain text replacement inside
 * user code blocks. PostConversionMain runs a fixed sequence of passes over the instance document.
 * Those passes rewrite entity manager event code, merge the SetWebComponent sub into LoadAllTabs,
 * and handle the page and pageCount attributes of work-with nodes. UpdateUserCode renames controls
 * and variables in a code string and applies the sdtConvertedToDomain and object-transformation
 * renames. PostActionConversionFixReservedWords renames the Insert, Update, Delete and Display
 * actions and the matching text in sibling event code, and GenerateSingleEntityManager builds a
 * detached skeleton entityManager element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Common.Framework.AtomicServices;
using Artech.Common.Helpers;
using Artech.Common.Helpers.AtomicServices;
using Artech.Common.Helpers.XML;
using Artech.Common.Utility.Helpers.UniqueId;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Utils;
using Artech.Packages.Common;
using Artech.Packages.Common.Operations;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Extensions;
using Artech.Packages.Patterns.Objects.Structures;
using Artech.Packages.Patterns.Operations;
using Artech.Genexus.Common.Entities;
using System.Linq;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Panels;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Packages.Patterns.UI.Properties;
using System.Windows.Forms;
using Artech.Packages.Patterns.Exceptions;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.UI.Controls;
using Artech.Packages.Patterns.UI;
using Artech.Genexus.Common.Help;
using Artech.Packages.Common.Constants;
using Artech.Packages.Patterns.UI.Editors;
using Artech.Packages.Patterns.UI.Editors.DynamicBindings;
using Artech.Packages.Patterns.UI.Editors.TransactionPanels;
using Artech.Packages.Patterns.UI.Forms;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        #region Code Conversion
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Replacements are ordinal substring matches, so order matters: "RptControlExcel" must
            // go before "RptControl", or it would become "ReportExcel" instead of "Export".
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext"); 
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");
            // The program descriptor rename applies only when the code belongs to a workWith node.
            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }
            // Removes the type name in front of an empty constructor call for each SDT turned into
            // a domain, e.g. "new MySdt()" becomes "new ()".
            foreach (string sdtName in sdtConvertedToDomain)
                newCode = newCode.Replace(String.Format("{0}()",sdtName), "()");
            // Object renames run after the fixed renames, so they see text that has already been
            // rewritten above.
            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                newCode = newCode.Replace(transformation.OldName, transformation.NewName);
            }
            // The order converter runs last, on fully renamed text, parsing it as GeneXus source.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.GeneXus);
            return newCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Pass order matters: the parm-attribute pass converts every eventOrSub, including the
            // SetWebComponent sub. It runs before the extended-tabs pass copies that sub's code
            // into LoadAllTabs and removes it.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement,objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // Each entityManager events element is handled on its own; the merge needs both subs
            // in the same events element.
            XmlNodeList objectsList = documentElement.SelectNodes("//entityManager/events");
            foreach (XmlElement eventsNode in objectsList)
            {
                XmlElement EMTabs = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                XmlElement EMWebComponent = GetSubCodeBySubName("SetWebComponent", eventsNode);
                // If either sub is missing, the events element is left unchanged.
                if (EMTabs == null || EMWebComponent == null)
                    continue;

                // Begin and end code are joined directly, with no separator, and either part may
                // be absent.
                string webComponentCode = string.Empty;
                if (EMWebComponent["beginCode"] != null)
                    webComponentCode += EMWebComponent["beginCode"].InnerText;
                if (EMWebComponent["endCode"] != null)
                    webComponentCode += EMWebComponent["endCode"].InnerText;

                // SetWebComponent is removed only when LoadAllTabs has endCode to merge into;
                // otherwise both subs stay.
                if (EMTabs["endCode"] != null)
                {
                    string newEmTabs = ParseExtendedTabsCode(EMTabs["endCode"].InnerText, webComponentCode);
                    EMTabs["endCode"].InnerText = newEmTabs;
                    eventsNode.RemoveChild(EMWebComponent);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // The union selects both workWith and subWorkWith nodes anywhere in the document.
            XmlNodeList objectsList = documentElement.SelectNodes("//workWith | //subWorkWith");
            foreach (XmlNode objectNode in objectsList)
            {
                XmlNode attributes = (XmlNode)objectNode.SelectSingleNode("attributes");
                // Nodes without an attributes child are skipped.
                if (attributes == null)
                    continue;
                // "page" is handled before "pageCount".
                ConvertAndDeleteXmlAttribute(objectNode, attributes, "page");
                ConvertAndDeleteXmlAttribute(objectNode, attributes, "pageCount");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            XmlNodeList objectsList = documentElement.SelectNodes("//entityManager/events/eventOrSub");
            foreach (XmlElement eventsNode in objectsList)
            {
                if (eventsNode["beginCode"] != null)
                    eventsNode["beginCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(eventsNode["beginCode"].InnerText);
                if (eventsNode["endCode"] != null)
                    eventsNode["endCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(eventsNode["endCode"].InnerText);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Runs once for each primary key attribute of the main transaction's root level, so
            // the text is rewritten once per key attribute.
            foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two halving passes turn runs of up to four spaces into one. This lets the "For
                // Each Order" patterns below match text written with extra spaces.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Prefixes every occurrence of the qualified name with "&", turning attribute
                // references into variables, e.g. "CustomerId" becomes "&CustomerId".
                value = value.Replace(attribute.QualifiedName, "&" + attribute.QualifiedName);
                // Undoes the prefix inside an Order clause and normalizes it to "For Each Order".
                // Only these four casings are restored; others keep the "&".
                value = value.Replace("For Each Order &" + attribute.QualifiedName, "For Each Order " + attribute.QualifiedName);
                value = value.Replace("for Each Order &" + attribute.QualifiedName, "For Each Order " + attribute.QualifiedName);
                value = value.Replace("for each Order &" + attribute.QualifiedName, "For Each Order " + attribute.QualifiedName);
                value = value.Replace("For each Order &" + attribute.QualifiedName, "For Each Order " + attribute.QualifiedName);
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // Renames the tab variable and shortens the typed constructor, so the lines match the
            // "&Tabs.Add(" check below.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // Splitting on '\n' leaves any '\r' at line ends, and the join with '\n' puts it back
            // unchanged.
            String[] tabStrings = loadAllTabsCode.Split('\n');
            var tabsRestrictions = new BaseCollection<string>();
            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
            // Before each line containing "&Tabs.Add(", inserts three entries: the link, the
            // component type and the web component code. For example, two Add lines yield six
            // extra entries ahead of their own lines.
            for (int i = 0; i < tabStrings.Length; i++)
            {
                if (tabStrings[i].Contains("&Tabs.Add("))
                {
                    tabsRestrictions.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    tabsRestrictions.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    tabsRestrictions.Add(webComponentCode);
                }
                tabsRestrictions.Add(tabStrings[i]);
            }
            // The web component code may span several lines; it is joined in as one entry.
            return String.Join("\n", tabsRestrictions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement subNode in eventsNode.SelectNodes("eventOrSub"))
            {
                // Each eventOrSub must carry both type and name attributes, or reading Value
                // throws. The first Sub with a matching name is returned.
                if (subNode.Attributes["type"].Value == "Sub" && subNode.Attributes["name"].Value == subName)
                {
                    return subNode;
                }
            }
            // Returns null when no Sub has that name, which callers treat as "skip".
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The "//" path searches the whole owner document, not only the part under
            // instanceNode.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // The action is renamed first, then the same old-to-new substring rename is
                // applied to the event code of the object that owns the actions list.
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
            // The action's parent is the actions element. Its grandparent holds the
            // events/eventOrSub code rewritten here.
            XmlNodeList eventNodes = actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub");
            foreach (XmlElement eventNode in eventNodes)
            {
                if (eventNode["beginCode"] != null)
                    eventNode["beginCode"].InnerText = eventNode["beginCode"].InnerText.Replace(oldName, newName);
                if (eventNode["endCode"] != null)
                    eventNode["endCode"].InnerText = eventNode["endCode"].InnerText.Replace(oldName, newName);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The element is created in levelNode's document but not attached; the caller must
            // append it.
            XmlElement EM = levelNode.OwnerDocument.CreateElement("entityManager");

            XmlElement components = (XmlElement)EM
                        .AppendChild(EM.OwnerDocument.CreateElement("components"));
            XmlElement generalComponent = (XmlElement)components
                        .AppendChild(components.OwnerDocument.CreateElement("general"));
            // The general component gets a code and a description child, both set to "General"
            // below.
            generalComponent.AppendChild(generalComponent.OwnerDocument.CreateElement("code"));
            generalComponent.AppendChild(generalComponent.OwnerDocument.CreateElement("description"));
            generalComponent["code"].InnerText = "General";
            generalComponent["description"].InnerText = "General";
            return EM;
        }
        #endregion
    }
}
