/*
 * Post-processes a converted pattern instance XML document. It rewrites user code held in
 * beginCode/endCode attributes, renames reserved action names, merges the SetWebComponent sub into
 * LoadAllTabs and turns primary key attribute references into variables. PostConversionMain fixes
 * the step order, and each step walks the document by XPath and edits nodes in place. The rewrites
 * read sdtConvertedToDomain and _mainTransactionObject, which these methods use but never assign.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WPBF;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CoreSys;
using GarmeLin.SELDAZO.Common.Helpers;
using static GarmeLin.SELDAZO.Common.ToEvo3OrderConverter;

namespace GarmeLin.GarroTix
{
    class TalroVo : Packages.Patterns.Custom.PatternImportHelper
    {
        #region PostConversion

        /// <summary>
        /// Applies plain substring replacements in a fixed order, then renames, then parser-based
        /// conversion. Order matters: "RptControlExcel" is replaced before "RptControl", otherwise
        /// "RptControlExcel" would become "ReportExcel" instead of "Export". parentNode is read
        /// only for its LocalName.
        /// </summary>
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            string outCode = code.Replace("RptControlExcel", "Export");
            outCode = outCode.Replace("RptControl", "Report");
            outCode = outCode.Replace("SELDAZORefresh", "Refresh");
            outCode = outCode.Replace("NewControl", "Insert");
            outCode = outCode.Replace("Grid1", "Grid");
            outCode = outCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
            outCode = outCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
            outCode = outCode.Replace("TopCompoment", "WebComponentTop");
            outCode = outCode.Replace("BottomCompoment", "WebComponentBottom");

            // Only an element named exactly workWith qualifies, so subWorkWith levels keep
            // SELDAZOPgmDesc.
            if (parentNode.LocalName == "workWith")
            {
                //Esto solo lo tenemos que reemplazar en los WW
                outCode = outCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

            // Strips the name in front of an empty call, e.g. "&x = Foo()" becomes "&x = ()" when
            // Foo is in the list; any identifier ending in that name followed by "()" is shortened
            // the same way.
            foreach (var objTransform in sdtConvertedToDomain)
            {
                outCode = outCode.Replace(string.Format("{0}()", objTransform), "()");
            }

            // Renames run after the fixed replacements above, so OldName must match the
            // already-rewritten text; matches inside longer identifiers are replaced too.
            foreach (ObjectTransformation item in objectTransformationList)
            {
                outCode = outCode.Replace(item.OldName, item.NewName);
            }

            outCode = ConvertCardalSourceToTilo(outCode, ParserType.ObjectReference);

            return outCode;
        }
        /// <summary>
        /// Parm-to-variable conversion runs before the extended tabs merge, so SetWebComponent code
        /// is copied into LoadAllTabs with primary key names already prefixed by &amp;.
        /// </summary>
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement loadAllTabsCodeNode;
            XmlElement setWebComponentCodeNode;
            string webComponentCode;
            string evoLoadAllTabsCode;

            // Each events element under any entityManager is handled independently; nothing
            // changes unless both the LoadAllTabs and SetWebComponent subs exist there.
            foreach (XmlElement entityManager in documentElement.SelectNodes("//entityManager/events"))
            {
                loadAllTabsCodeNode = GetSubCodeBySubName("LoadAllTabs", entityManager);
                setWebComponentCodeNode = GetSubCodeBySubName("SetWebComponent", entityManager);
                if (loadAllTabsCodeNode != null && setWebComponentCodeNode != null)
                {
                    // beginCode and endCode are concatenated with no separator; a missing
                    // attribute simply contributes nothing.
                    webComponentCode = string.Empty;
                    if (setWebComponentCodeNode.Attributes["beginCode"] != null)
                    {
                        webComponentCode += setWebComponentCodeNode.Attributes["beginCode"].Value;
                    }
                    if (setWebComponentCodeNode.Attributes["endCode"] != null)
                    {
                        webComponentCode += setWebComponentCodeNode.Attributes["endCode"].Value;
                    }

                    // The SetWebComponent sub is removed only after its code has been merged; if
                    // LoadAllTabs has no endCode, both subs stay untouched.
                    if (loadAllTabsCodeNode.Attributes["endCode"] != null)
                    {
                        evoLoadAllTabsCode = ParseExtendedTabsCode(loadAllTabsCodeNode.Attributes["endCode"].Value, webComponentCode);
                        loadAllTabsCodeNode.Attributes["endCode"].Value = evoLoadAllTabsCode;
                        entityManager.RemoveChild(setWebComponentCodeNode);
                    }
                }
            }
        }

        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributesNode;

            // Covers both level kinds; a level without a direct attributes child is skipped, and
            // page is handled before pageCount.
            foreach (XmlNode levelNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                attributesNode = (XmlNode)levelNode.SelectSingleNode("attributes");
                if (attributesNode != null)
                {
                    ConvertAttributeToVariable(levelNode, attributesNode, "page");
                    ConvertAttributeToVariable(levelNode, attributesNode, "pageCount");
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
        /// <summary>
        /// For every primary key attribute, it first collapses double spaces twice, so runs of up
        /// to four spaces become one. It then prefixes every occurrence with &amp;, undoes
        /// resulting "&amp;&amp;", and restores the name inside For Each Order clauses. Example
        /// with CustomerId: "&amp;CustomerId = CustomerId" becomes "&amp;&amp;CustomerId =
        /// &amp;CustomerId", then "&amp;CustomerId = &amp;CustomerId". "for each Order CustomerId"
        /// ends as "For Each Order CustomerId". Only the four spellings listed are restored.
        /// </summary>
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            foreach (TransactionAttribute pk in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                value = value.Replace(pk.Name, $"&{pk.Name}");
                value = value.Replace($"&&{pk.Name}", $"&{pk.Name}");
                value = value.Replace($"For Each Order &{pk.Name}", $"For Each Order {pk.Name}");
                value = value.Replace($"for Each Order &{pk.Name}", $"For Each Order {pk.Name}");
                value = value.Replace($"for each Order &{pk.Name}", $"For Each Order {pk.Name}");
                value = value.Replace($"For each Order &{pk.Name}", $"For Each Order {pk.Name}");
            }
            return value;
        }

        /// <summary>
        /// Replacing "&amp;TabOption" also turns "&amp;TabOptions" into "&amp;Tabs", which is why
        /// the loop below looks for "&amp;Tabs.Add(".
        /// </summary>
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // Splitting on '\n' leaves any '\r' at line ends, and the join below uses '\n', so
            // line endings pass through unchanged.
            string[] codeLines = loadAllTabsCode.Split('\n');
            BaseCollection<string> newLoadAllTabsCode = new BaseCollection<string>();
            string tabVariable = webComponentCode.Replace("&TabOption", "&Tab");

            // In the copied SetWebComponent code, Data.Object refers to the tab's web component,
            // e.g. "Data.Object = Create(...)" becomes "&Tab.WebComponent = Create(...)".
            tabVariable = tabVariable.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < codeLines.Length; i++)
            {
                // Three setup lines are inserted before every Add call, not just the first one, so
                // each tab added gets its own Link, ComponentType and web component assignment.
                if (codeLines[i].Contains("&Tabs.Add("))
                {
                    newLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newLoadAllTabsCode.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
                    newLoadAllTabsCode.Add(tabVariable);
                }
                newLoadAllTabsCode.Add(codeLines[i]);
            }

            return string.Join("\n", newLoadAllTabsCode);
        }

        /// <summary>
        /// Searches only direct eventOrSub children and returns the first Sub with that name, or
        /// null when none matches. Every child must carry a type attribute, and a Sub must carry a
        /// name, or the lookup throws.
        /// </summary>
        XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSub.Attributes["type"].Value == "Sub")
                {
                    if (eventOrSub.Attributes["name"].Value == subName)
                    {
                        return eventOrSub;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// "//" makes each query run from the document root, so actions anywhere in the document
        /// are renamed, not just those under instanceNode. Each name gets a User prefix, and the
        /// event code of the action's level is updated to match.
        /// </summary>
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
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
        /// <summary>
        /// actionNode.ParentNode.ParentNode is the level that owns the actions element; only its
        /// direct events/eventOrSub entries are edited. Both beginCode and endCode are rewritten
        /// whenever present, and the else branch covers entries that have endCode alone.
        /// </summary>
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            foreach (XmlElement eventElementNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventElementNode.Attributes["beginCode"] != null)
                {
                    eventElementNode.Attributes["beginCode"].Value = eventElementNode.Attributes["beginCode"].Value.Replace(oldName, newName);
                    if (eventElementNode.Attributes["endCode"] != null)
                    {
                        eventElementNode.Attributes["endCode"].Value = eventElementNode.Attributes["endCode"].Value.Replace(oldName, newName);
                    }
                }
                else if (eventElementNode.Attributes["endCode"] != null)
                {
                    eventElementNode.Attributes["endCode"].Value = eventElementNode.Attributes["endCode"].Value.Replace(oldName, newName);
                }
            }
        }
        #endregion

        #region General Functions

        /// <summary>
        /// Builds entityManager/components/general with code and description set to "General".
        /// levelNode only supplies the owner document; the returned element is not attached
        /// anywhere, so the caller must append it.
        /// </summary>
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            var entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            var componentsNode = ((entityManagerNode as XmlElement).AppendChild(entityManagerNode.OwnerDocument.CreateElement("components")) as XmlElement);
            var generalNode = componentsNode.AppendChild(componentsNode.OwnerDocument.CreateElement("general")) as XmlElement;
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));

            generalNode.Attributes["code"].Value = "General";
            generalNode.Attributes["description"].Value = "General";

            return (entityManagerNode as XmlElement);
        }
        #endregion
    }
}
