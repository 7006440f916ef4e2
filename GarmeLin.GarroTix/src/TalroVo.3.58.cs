/*
 * Rewrites a converted pattern instance XML document in place. It renames identifiers in user code
 * strings, rewrites event code held in beginCode and endCode attributes, merges one sub's code
 * into tab loading code, and builds a new entityManager element. PostConversionMain runs a fixed
 * sequence of passes over one document, and each pass sees the output of the passes before it. The
 * helpers rely on class state: the main transaction object's primary key and the
 * sdtConvertedToDomain name list.
 */
using GarmeLin.K2B.Common;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Parser;
using Artech.Common.ComponentModel;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using System.Runtime.CompilerServices;
using static GarmeLin.K2B.Common.WorkWithForWebConverter;
using System.Windows.Forms;
using Artech.Common.Helpers;
using System;
using Artech.Common.Diagnostics;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Builds the new code from a chain of plain substring replacements, applied in order, so
        /// each step works on the output of the previous one and can also match inside longer names
        /// and string literals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // This must run before the "RptControl" replacement; otherwise "RptControlExcel" would
            // become "ReportExcel" instead of "Export".
            string newCode = code.Replace("RptControlExcel", "Export");

            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");            
            newCode = newCode.Replace("Grid1", "Grid");

            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");            
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            // The program descriptor rename applies only when the parent element's local name is
            // exactly "workWith".
            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // For each listed name, "Name()" loses its name; for example "new Foo()" becomes "new
            // ()".
            foreach (string sdt in sdtConvertedToDomain)
            {
                newCode = newCode.Replace($"{sdt}()", "()");
            }

            // Transformations run in list order over the accumulated text, so a NewName containing
            // a later OldName is rewritten again.
            foreach (ObjectTransformation objTransform in objectTransformationList)
            {
                newCode = newCode.Replace(objTransform.OldName, objTransform.NewName);
            }

            // Runs last, on the fully renamed text, parsed as web panel expressions.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.WebPanelExpressions);
            return newCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Each pass changes the document in place. The parameter-attribute pass runs before
            // the extended tabs pass, so SetWebComponent code is already converted when it is
            // merged into LoadAllTabs and is not converted a second time.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement loadAllTabsCode, webComponentCode;
            string webComponentComplementCode;
            // An events element is changed only if it has both the LoadAllTabs and SetWebComponent
            // subs and LoadAllTabs has an endCode; otherwise it is left untouched.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                loadAllTabsCode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                webComponentCode = GetSubCodeBySubName("SetWebComponent", eventsNode);

                if (loadAllTabsCode == null)
                {
                    continue;
                }

                if (webComponentCode == null)
                {
                    continue;
                }

                // The web component code is beginCode followed directly by endCode, with no
                // separator: "A" and "B" give "AB".
                webComponentComplementCode = string.Empty;

                if (webComponentCode.Attributes["beginCode"] != null)
                {
                    webComponentComplementCode += webComponentCode.Attributes["beginCode"].Value;
                }

                if (webComponentCode.Attributes["endCode"] != null)
                {
                    webComponentComplementCode += webComponentCode.Attributes["endCode"].Value;
                }

                // When LoadAllTabs has no endCode, the SetWebComponent sub is kept, because the
                // removal below is skipped.
                if (loadAllTabsCode.Attributes["endCode"] == null)
                {
                    continue;
                }

                loadAllTabsCode.Attributes["endCode"].Value = ParseExtendedTabsCode(loadAllTabsCode.Attributes["endCode"].Value, webComponentComplementCode);

                // The sub is removed only after its code has been merged, so from then on that
                // code exists only inside LoadAllTabs.
                eventsNode.RemoveChild(webComponentCode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributes;
            // Matches workWith and subWorkWith elements anywhere in the document; those without a
            // direct "attributes" child are skipped.
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                attributes = workWithNode["attributes"];
                if (attributes == null)
                {
                    continue;
                }

                RemoveProperty(workWithNode, attributes, "page");              
                RemoveProperty(workWithNode, attributes, "pageCount");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Both code attributes of every eventOrSub under entityManager/events are rewritten,
            // whichever are present.
            foreach (XmlElement transactionPanelNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (transactionPanelNode.Attributes["beginCode"] != null)
                {
                    transactionPanelNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(transactionPanelNode.Attributes["beginCode"].Value);
                }

                if (transactionPanelNode.Attributes["endCode"] != null)
                {
                    transactionPanelNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(transactionPanelNode.Attributes["endCode"].Value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Loops over the primary key attributes of the main transaction's root level, and each
            // key rewrites the output of the previous one. With an empty key the value is returned
            // unchanged. Before the regex, two passes of double-space collapsing shrink runs of up
            // to four spaces to one, so "Order  CustomerId" can match the For Each patterns.
            foreach (TransactionAttribute attribute in ((TransactionLevel)_mainTransactionObject.Structure.GetRoot()).PrimaryKey)
            {
                // Only whole names gain "&". A key named "Id" is left alone inside longer names
                // such as "CustomerId", and an existing "&Id" stays as it is.
                value = value.Replace("  ", " ")
                    .Replace("  ", " ");
                // After the prefix is added, four casings of "For Each Order &Key" are turned back
                // into "For Each Order Key". For a key CustomerId, "for each Order CustomerId"
                // first becomes "for each Order &CustomerId" and then "For Each Order CustomerId".
                // Any other casing keeps the "&".
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(attribute.ToString()) + @"(?!\w)", "&$0")
                    .Replace("For Each Order &" + attribute.ToString(), "For Each Order " + attribute.ToString())
                    .Replace("for Each Order &" + attribute.ToString(), "For Each Order " + attribute.ToString())
                    .Replace("for each Order &" + attribute.ToString(), "For Each Order " + attribute.ToString())
                    .Replace("For each Order &" + attribute.ToString(), "For Each Order " + attribute.ToString());
            }

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // This also turns "&TabOptions" into "&Tabs", which is the text the "&Tabs.Add(" check
            // below looks for.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Splits on '\n' only, so any '\r' stays at the end of each line, and the join with
            // "\n" keeps the original line endings.
            string[] codeLines = loadAllTabsCode.Split('\n');
            BaseCollection<string> loadAlltabsCodeParsed = new BaseCollection<string>();
            string parserWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // The web component code is prepared once and reused for every tab.
            parserWebComponentCode = parserWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < codeLines.Length; i++)
            {
                // Before each line containing "&Tabs.Add(", three entries are inserted: the link,
                // the component type, and the whole web component code. Two Add calls therefore
                // add six entries.
                if (codeLines[i].Contains("&Tabs.Add("))
                {
                    loadAlltabsCodeParsed.Add($"&Tab.Link = \"#EntityManagerLink#\"");
                    loadAlltabsCodeParsed.Add($"&Tab.ComponentType = K2BComponentType.UserDefined");
                    loadAlltabsCodeParsed.Add(parserWebComponentCode);
                }

                loadAlltabsCodeParsed.Add(codeLines[i]);
            }

            return string.Join("\n", loadAlltabsCodeParsed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement subNode in eventsNode.SelectNodes("eventOrSub"))
            {
                // Requires every eventOrSub to carry name and type attributes, because a missing
                // one makes the access throw. Matching is exact and case-sensitive, and only the
                // first match is returned.
                if (((string)subNode.Attributes["name"].Value) != subName)
                {
                    continue;
                }

                if (((string)subNode.Attributes["type"].Value) != "Sub")
                {
                    continue;
                }

                return subNode;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The "//" path is evaluated from the document root, so actions outside instanceNode
            // are matched too.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // The action is renamed first, then the code in the events next to its actions
                // list is updated to the new name.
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
            // The actions element's parent holds the events. Every substring occurrence of the old
            // name is replaced, including those inside longer words.
            foreach (XmlNode eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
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
            // The element is created in levelNode's document but not attached, so the caller must
            // insert it.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement components = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(components);

            XmlElement generalComponent = components.OwnerDocument.CreateElement("general");
            components.AppendChild(generalComponent);

            // The attributes are appended before their values are set, so the indexer lookups
            // below find them.
            generalComponent.Attributes.Append(generalComponent.OwnerDocument.CreateAttribute("code"));
            generalComponent.Attributes.Append(generalComponent.OwnerDocument.CreateAttribute("description"));

            generalComponent.Attributes["code"].Value = "General";
            generalComponent.Attributes["description"].Value = "General";

            return (XmlElement)entityManagerNode;
        }
    }
}
