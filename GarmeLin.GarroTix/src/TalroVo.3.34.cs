/*
 * Rewrites a converted pattern instance XML document so its user code and structure fit the target
 * pattern. PostConversionMain runs the post-conversion passes in a fixed order on the document
 * element. The helpers edit the beginCode and endCode attributes of eventOrSub elements in place,
 * using plain, case-sensitive string replacement. ConvertEntityManagerParmAttributeToVariable
 * reads the primary key of the shared _mainTransactionObject, and UpdateUserCode reads the shared
 * sdtConvertedToDomain. The reserved-word, TrnMode and entityManager-building methods are not
 * called by PostConversionMain and work on their own.
 */
using System;
using System.Xml;

using Artech.Common.IO;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.LISTS;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin;
using GarmeLin.K2WSystem;
using GarmeLin.K2WDataSource;
using GarmeLin.K2BEventTransformation;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Services;
using Artech.Udm.Framework;
using Artech.Common.Framework.Selection;
using Artech.Common.Services.Insight;
using Artech.Architecture.Common.Helpers;
using Artech.UI.Framework;
using Artech.Architecture.Language.Parser;
using Jalnora.SELDAZO.Common;

using GarmeLin.K2B.Common;
using Artech.Udm.Framework.Calculations;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.UI.Framework.Packages;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Derives from PatternImportHelper and keeps no fields of its own; the shared state it reads
    /// comes from that base.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // RptControlExcel must be replaced before RptControl. Otherwise the next line would
            // turn it into ReportExcel, and this pattern would no longer match.
            string patternTransformedSource = code.Replace("RptControlExcel", "Export");
            patternTransformedSource = patternTransformedSource.Replace("RptControl", "Report");
            patternTransformedSource = patternTransformedSource.Replace("K2BRefresh", "Refresh");
            patternTransformedSource = patternTransformedSource.Replace("NewControl", "Insert");
            patternTransformedSource = patternTransformedSource.Replace("Grid1", "Grid"); // Grid Control
            patternTransformedSource = patternTransformedSource.Replace("PK2BLoadGridState", "K2BLoadGridState"); // Load grid State Action
            patternTransformedSource = patternTransformedSource.Replace("K2BTransaccionContext", "K2BTrnContext"); // change only references
            patternTransformedSource = patternTransformedSource.Replace("TopCompoment", "WebComponentTop");
            patternTransformedSource = patternTransformedSource.Replace("BottomCompoment", "WebComponentBottom");

            // The program description control is renamed only when the code belongs to a workWith
            // node; other parents keep K2BPgmDesc.
            if (parentNode.LocalName == "workWith")
                patternTransformedSource = patternTransformedSource.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");

            // Strips the type name in front of empty parentheses, so for a listed name MySdt the
            // text MySdt() becomes ().
            foreach (string sdt in sdtConvertedToDomain)
            {
                patternTransformedSource = patternTransformedSource.Replace(string.Format("{0}()", sdt), "()");
            }

            // Runs after the fixed renames above, so each OldName is matched against the already
            // renamed text. List order matters when one entry's NewName contains another entry's
            // OldName.
            foreach (ObjectTransformation ot in objectTransformationList)
            {
                patternTransformedSource = patternTransformedSource.Replace(ot.OldName, ot.NewName);
            }

            // The fully renamed source goes through ToEvo3OrderConverter with
            // ParserType.AnyEvoGeneration as the last step, and that result is what the method
            // returns.
            patternTransformedSource = ToEvo3OrderConverter.ConvertCardalSourceToTilo(patternTransformedSource, ParserType.AnyEvoGeneration);

            return patternTransformedSource;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Post Action Conversion
            PostConversionConvertLink(instanceFile);
            // Post Source Conversion
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

            // The primary-key conversion runs before the tabs merge. The LoadAllTabs and
            // SetWebComponent code therefore already carries the ampersand prefixes when it is
            // combined, and the combined text is not converted again.
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            string loadAllTabsCode;
            // The leading // searches the whole document, so every events element under any
            // entityManager is processed.
            foreach (XmlElement onCreateEvent in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", onCreateEvent);
                XmlElement webComponentSub = GetSubCodeBySubName("SetWebComponent", onCreateEvent);
                // Both subs must exist; otherwise this events element is left untouched.
                if (loadAllTabsSub == null || webComponentSub==null)
                    continue;

                // beginCode and endCode are joined with no separator between them; either one may
                // be missing.
                string webComponentTabSource = "";
                if (webComponentSub.Attributes["beginCode"] != null)
                    webComponentTabSource += webComponentSub.Attributes["beginCode"].Value;

                if (webComponentSub.Attributes["endCode"] != null)
                    webComponentTabSource += webComponentSub.Attributes["endCode"].Value;

                // Without an endCode on LoadAllTabs there is nothing to merge into, so
                // SetWebComponent is also kept.
                if (loadAllTabsSub.Attributes["endCode"] == null)
                    continue;

                loadAllTabsCode = ParseExtendedTabsCode(loadAllTabsSub.Attributes["endCode"].Value, webComponentTabSource);
                loadAllTabsSub.Attributes["endCode"].Value = loadAllTabsCode;
                                
                // The sub is removed only after its code has been copied into LoadAllTabs, so its
                // code now lives only there.
                onCreateEvent.RemoveChild(webComponentSub);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributeNode=null;
            // The union selects workWith and subWorkWith elements anywhere in the document.
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                // Only a direct attributes child counts; nodes without one are skipped.
                attributeNode= workWithNode.SelectSingleNode("attributes");
                if (attributeNode == null)
                    continue;

                // Hands page and then pageCount, each with the node and its attributes child, to
                // PostConversionPagingPropertyMove.
                PostConversionPagingPropertyMove(workWithNode, attributeNode, "page");
                PostConversionPagingPropertyMove(workWithNode, attributeNode, "pageCount");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Every eventOrSub under an entityManager's events is converted; each code attribute
            // is optional and handled separately.
            foreach (XmlElement evtElement in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (evtElement.Attributes["beginCode"] != null)
                    evtElement.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(evtElement.Attributes["beginCode"].Value);

                if (evtElement.Attributes["endCode"] != null)
                    evtElement.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(evtElement.Attributes["endCode"].Value);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // The loop runs once per primary key attribute; with an empty key the value comes back
            // unchanged.
            foreach (TransactionAttribute pk in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes collapse runs of up to four spaces into one, for example four become
                // two and then one. This lets a double-spaced order clause match the patterns
                // below.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");

                // Plain substring replacement: with key CustomerId, Where CustomerId = 1 becomes
                // Where &CustomerId = 1.
                value = value.Replace(pk.Name, "&" + pk.Name);

                // Undoes the prefix inside order clauses and normalises four casings to For Each
                // Order. For example, for each Order &CustomerId becomes For Each Order
                // CustomerId; other casings keep the ampersand.
                value = value.Replace("For Each Order &" + pk.Name, "For Each Order " + pk.Name);
                value = value.Replace("for Each Order &" + pk.Name, "For Each Order " + pk.Name);
                value = value.Replace("for each Order &" + pk.Name, "For Each Order " + pk.Name);
                value = value.Replace("For each Order &" + pk.Name, "For Each Order " + pk.Name);
            }
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // Because &TabOption is a prefix of &TabOptions, a line &TabOptions.Add( becomes
            // &Tabs.Add(, which the loop below looks for.
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            // Splitting on newline leaves any carriage return at the line ends, and joining with
            // newline puts the lines back as they were.
            string[] codeLines = loadAllTabsCode.Split('\n');
            
            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // References to Data.Object in the web component code are pointed at the current tab's
            // WebComponent.
            webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            BaseCollection<string> codeResult = new BaseCollection<string>();
            for (int i = 0; i < codeLines.Length; i++)
            {
                // Only lines that start exactly with &Tabs.Add( match, so indented ones do not.
                // Each match gets the link, the component type and the whole web component code
                // inserted before it; two Add lines get two copies.
                if (codeLines[i].StartsWith("&Tabs.Add("))
                {
                    codeResult.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    codeResult.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    codeResult.Add(webComponentCode);
                }

                codeResult.Add(codeLines[i]);
            }
            return string.Join("\n", codeResult.ToArray());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Searches only direct eventOrSub children, compares names case-sensitively, returns
            // the first match and returns null when none matches.
            foreach (XmlElement e in eventsNode.SelectNodes("eventOrSub"))
            {
                if (e.GetAttribute("type") == "Sub" && e.GetAttribute("name") == subName)
                {
                    return e;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The leading // searches from the document root, so the matching actions are found
            // anywhere in the document, not only under instanceNode.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // The action is renamed first, and then the same rename is applied to the event
                // code of its owning level.
                actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {

            // The action's grandparent is the element that holds both the actions list and its
            // events. Replacement is by substring, so the old name is replaced wherever it appears
            // in the code text.
            foreach (XmlElement evtElement in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (evtElement.Attributes["beginCode"] != null)
                    evtElement.Attributes["beginCode"].Value = evtElement.Attributes["beginCode"].Value.Replace(oldName, newName);

                if (evtElement.Attributes["endCode"] != null)
                    evtElement.Attributes["endCode"].Value = evtElement.Attributes["endCode"].Value.Replace(oldName, newName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerElement, componentsEl, generalEl;

            // The element is created in levelNode's document but is not attached to it; the caller
            // must insert the returned element.
            entityManagerElement = levelNode.OwnerDocument.CreateElement("entityManager");
            componentsEl = entityManagerElement.OwnerDocument.CreateElement("components");
            entityManagerElement.AppendChild(componentsEl);
            generalEl = componentsEl.OwnerDocument.CreateElement("general");
            componentsEl.AppendChild(generalEl);

            // Both attributes are created and appended empty, then set to General.
            generalEl.Attributes.Append(generalEl.OwnerDocument.CreateAttribute("code"));
            generalEl.Attributes.Append(generalEl.OwnerDocument.CreateAttribute("description"));
            generalEl.Attributes["code"].Value = "General";
            generalEl.Attributes["description"].Value = "General";
            return (XmlElement)entityManagerElement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Every parameter element in the document is checked; for example a name
            // TrnMode.Insert becomes K2BTrnMode.Insert.
            foreach (XmlNode paramNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (paramNode.Attributes["name"].Value != null && paramNode.Attributes["name"].Value.Contains("TrnMode."))
                    paramNode.Attributes["name"].Value = paramNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }
    }
}
