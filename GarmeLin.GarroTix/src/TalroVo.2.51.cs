/*
 * Post-processes a converted pattern instance XML document by rewriting the user code in its
 * events and reshaping some of its nodes. PostConversionMain runs the steps in a fixed order on
 * the same document, and most steps edit the text of beginCode and endCode elements under
 * eventOrSub nodes in place, by plain string or regex replacement. For entity managers, the code
 * of a SetWebComponent sub is merged into the LoadAllTabs sub and the sub is then removed. Actions
 * named with reserved words are renamed, and the code of their own level is updated to match.
 * GenerateSingleEntityManager builds a new entityManager skeleton that the caller must attach.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.BcHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.Patterns.Common.UpgradeUtils;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.SELDAZO.Common.Binding;
using Jalnora.Common.Framework.RenameSupport;
using GarmeLin.WorkWithDevices.Web.Action;
using Jalnora.Common.Framework.EventHandlers;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Applies case-sensitive substring replacements in sequence, so order matters:
        /// "RptControlExcel" must be handled before "RptControl", or "RptControlExcel" would become
        /// "ReportExcel" instead of "Export". The fixed renames run first, then the domain-call
        /// cleanup, then the caller's transformations in collection order, and the converter runs
        /// last on the fully renamed text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            string updatedCode = code.Replace("RptControlExcel", "Export");
            updatedCode = updatedCode.Replace("RptControl", "Report");
            updatedCode = updatedCode.Replace("SELDAZORefresh", "Refresh");
            updatedCode = updatedCode.Replace("NewControl", "Insert");
            updatedCode = updatedCode.Replace("Grid1", "Grid");
            updatedCode = updatedCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
            updatedCode = updatedCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
            updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
            updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");
            // The text-block rename applies only when the parent node is a workWith element, and
            // never under other node kinds.
            if (parentNode.LocalName == "workWith")
            {
                updatedCode = updatedCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

            // Drops a converted name that stands just before "()", so "Name()" becomes "()", for
            // each entry of sdtConvertedToDomain.
            foreach (string convertedDomainName in sdtConvertedToDomain)
            {
                updatedCode = updatedCode.Replace($"{convertedDomainName}()", "()");
            }
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                updatedCode = updatedCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, ParserType.EvolutionNet);

            return updatedCode;
        }
        /// <summary>
        /// The parm step runs before the tabs merge, so the SetWebComponent code copied into
        /// LoadAllTabs has already had its key attributes prefixed, since it is itself an
        /// eventOrSub under entityManager/events.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }
        /// <summary>
        /// Because the XPath starts with "//", every entityManager in the owning document is
        /// visited, not only those below documentElement. An events node is left untouched unless
        /// it has both the LoadAllTabs and the SetWebComponent subs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement loadAllTabsNode, webComponentNode;
            string webComponentCode, loadAllTabCode;
            foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events"))
            {
                loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", node);
                webComponentNode = GetSubCodeBySubName("SetWebComponent", node);
                if (loadAllTabsNode == null || webComponentNode == null)
                {
                    continue;
                }
                // The begin and end code of SetWebComponent are joined with no separator between
                // them, and either part may be missing.
                webComponentCode = string.Empty;
                if (webComponentNode.SelectSingleNode("beginCode") != null)
                {
                    webComponentCode += webComponentNode.SelectSingleNode("beginCode").InnerText;
                }
                if (webComponentNode.SelectSingleNode("endCode") != null)
                {
                    webComponentCode += webComponentNode.SelectSingleNode("endCode").InnerText;
                }
                // The SetWebComponent sub is removed only when its code has been merged. Without
                // an endCode in LoadAllTabs, both subs stay as they were.
                if (loadAllTabsNode.SelectSingleNode("endCode") != null)
                {
                    loadAllTabCode = ParseExtendedTabsCode(loadAllTabsNode.SelectSingleNode("endCode").InnerText, webComponentCode);
                    loadAllTabsNode.SelectSingleNode("endCode").InnerText = loadAllTabCode;
                    node.RemoveChild(webComponentNode);
                }
            }
        }
        /// <summary>
        /// Visits every workWith and subWorkWith element in the document and skips any without an
        /// attributes child. The "page" link is handled before "pageCount" for each element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributesNode;
            foreach (XmlNode pagingNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                attributesNode = pagingNode.SelectSingleNode("attributes");
                if (attributesNode == null)
                {
                    continue;
                }
                PostConversionReplaceBaseLink(pagingNode, attributesNode, "page");
                PostConversionReplaceBaseLink(pagingNode, attributesNode, "pageCount");
            }
        }
        /// <summary>
        /// Rewrites the begin and end code of every event or sub under any entityManager. Absent
        /// code elements are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (node.SelectSingleNode("beginCode") != null)
                {
                    node.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("beginCode").InnerText);
                }
                if (node.SelectSingleNode("endCode") != null)
                {
                    node.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(node.SelectSingleNode("endCode").InnerText);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Every key attribute name is prefixed with "&" wherever it stands alone, then the For Each
            // Order lines are put back, since an order clause must name the attribute, not a
            // variable. The four Replace calls cover the casings "For Each", "for Each", "for
            // each" and "For each", and each one rewrites to "For Each Order". Another casing
            // keeps its "&".
            foreach (var transactionAttribute in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Each pass halves runs of spaces, so two passes turn up to four spaces into one:
                // four become two, then one. This lets "For Each  Order" match the single-spaced
                // patterns below. The passes repeat for every key attribute, and the text is
                // unchanged when the primary key is empty.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Only whole names are matched, and a name already preceded by "&" is left as
                // it is.
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(transactionAttribute.Name) + @"(?!\w)", "&$0");
                // Example with key attribute CustId: "For Each Order CustId" became "For Each
                // Order &CustId" above and is restored here, while "CustId = 1" stays as "&CustId
                // = 1".
                value = value.Replace("For Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("for Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("for each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("For each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
            }
            return value;
        }
        /// <summary>
        /// The "&amp;TabOption" rename also turns "&amp;TabOptions" into "&amp;Tabs", which is what
        /// lets the "&amp;Tabs.Add(" check below find the add calls. Lines are split and joined on
        /// "\n" only, so any "\r" stays at the end of its line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            string[] tabsLines;
            BaseCollection<string> modifiedCode;
            string tabsCodeLine;
            int i;

            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            tabsLines = loadAllTabsCode.Split('\n');
            modifiedCode = new BaseCollection<string>();
            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab") ;
            // The web component code becomes a single block, possibly holding several lines, that
            // assigns the component to the current tab in place of Data.Object.
            tabsCodeLine = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
            for (i = 0; i < (tabsLines.Length); i++)
            {
                // Three setup lines are inserted before every line that adds a tab, so each tab
                // gets its link, component type and web component before it is added. Example: two
                // add calls give six inserted lines, and the original lines keep their order.
                if (tabsLines[i].Contains("&Tabs.Add("))
                {
                    modifiedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    modifiedCode.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
                    modifiedCode.Add(tabsCodeLine);
                }
                modifiedCode.Add(tabsLines[i]);
            }
            return String.Join("\n", modifiedCode);
        }
        /// <summary>
        /// Returns the first direct eventOrSub child whose type is exactly "Sub" and whose name
        /// equals subName, using case-sensitive matching, or null when none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            XmlElement subNode;
            foreach (XmlElement node in eventsNode.SelectNodes("eventOrSub"))
            {
                if (node.SelectSingleNode("type").InnerText == "Sub" && node.SelectSingleNode("name").InnerText == subName)
                {
                    subNode = node;
                    return subNode;
                }
            }
            return null;
        }
        /// <summary>
        /// Each of the four reserved names is handled in turn: the action's name attribute is
        /// renamed, and then the code of that action's level is rewritten. The predicates are
        /// case-sensitive, and the "//" path searches the whole owning document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                node.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(node, "Insert", "UserInsert");
            }
            
            foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                node.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(node, "Display", "UserDisplay");
            }

            foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                node.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(node, "Update", "UserUpdate");
            }

            foreach (XmlNode node in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                node.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(node, "Delete", "UserDelete");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // The two ParentNode steps climb from the action, past actions, to the level node, and
            // only that level's events are rewritten. The replace matches whole words only, so
            // longer words such as "InsertLine" are left as they are.
            foreach (XmlElement node in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (node.SelectSingleNode("beginCode") != null)
                {
                    node.SelectSingleNode("beginCode").InnerText = Regex.Replace(node.SelectSingleNode("beginCode").InnerText, @"\b" + Regex.Escape(oldName) + @"\b", newName);
                }
                if (node.SelectSingleNode("endCode") != null)
                {
                    node.SelectSingleNode("endCode").InnerText = Regex.Replace(node.SelectSingleNode("endCode").InnerText, @"\b" + Regex.Escape(oldName) + @"\b", newName);
                }
            }
        }
        /// <summary>
        /// The new elements are created in levelNode's document but never appended to it, and
        /// levelNode is used for nothing else. The caller must insert the returned entityManager,
        /// which holds components/general with a code and a description, both set to "General".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerNode = (XmlElement)levelNode.OwnerDocument.CreateNode(XmlNodeType.Element, "entityManager", null);
            XmlElement componentsNode = (XmlElement)entityManagerNode.OwnerDocument.CreateNode(XmlNodeType.Element, "components", null);
            entityManagerNode.AppendChild(componentsNode);
            XmlElement generalNode = (XmlElement)componentsNode.OwnerDocument.CreateNode(XmlNodeType.Element, "general", null);
            componentsNode.AppendChild(generalNode);
            generalNode.AppendChild(generalNode.OwnerDocument.CreateNode(XmlNodeType.Element, "code", null));
            generalNode.AppendChild(generalNode.OwnerDocument.CreateNode(XmlNodeType.Element, "description", null));
            // The texts are set after the children are appended, because they are found through
            // generalNode.
            generalNode.SelectSingleNode("code").InnerText = "General";
            generalNode.SelectSingleNode("description").InnerText = "General";

            return entityManagerNode;
        }
    }
    
}
