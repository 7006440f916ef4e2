/*
 * Post-processes an imported pattern instance held as an XmlDocument by rewriting the user code
 * stored in beginCode and endCode elements and by reshaping parts of the element tree.
 * PostConversionMain is the entry point. It runs its steps in a fixed sequence on one document,
 * and each step changes nodes in place rather than returning a copy. Code is rewritten with
 * literal, case-sensitive string replacement, plus a regular expression for primary key
 * attributes. The entity manager step merges the SetWebComponent sub into LoadAllTabs and then
 * deletes that sub.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Util;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Helpers.Imports;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.Language.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework.Lowcode.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using GarmeLin.GarroTix.TransactionSections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.Genexus.Common.Enum;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.Events;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Genexus.Common.Parts.Attribute;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// UpdateUserCode reads sdtConvertedToDomain and ConvertEntityManagerParmAttributeToVariable
    /// reads _mainTransactionObject, so both must be populated before those methods run.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns a rewritten copy of a code block in this order: fixed control renames, a rename
        /// made only under workWith, removal of converted entity names before "()", the caller's
        /// OldName/NewName pairs in list order, and finally ToEvo3OrderConverter. Each step sees
        /// the output of the one before it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // RptControlExcel must be replaced before RptControl. In the opposite order it would
            // first become "ReportExcel" and never reach "Export".
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }


            foreach (string entity in sdtConvertedToDomain)
            {
                // For an entry Customer, "new Customer()" becomes "new ()", while a bare
                // "Customer" without parentheses is left as it is.
                newCode = newCode.Replace(string.Format("{0}()", entity), "()");
            }

            foreach (ObjectTransformation transformation in objectTransformationList)
            {
                newCode = newCode.Replace(transformation.OldName, transformation.NewName);
            }

            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.GeneXus);

            return newCode;
        }

        /// <summary>
        /// The steps share one document, so later steps see earlier edits. For example, the
        /// extended tabs merge copies SetWebComponent code whose key attributes the previous step
        /// has already turned into variables.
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
        /// Handles every entityManager events block that has both a LoadAllTabs sub and a
        /// SetWebComponent sub. Blocks lacking either sub, or whose LoadAllTabs has no endCode
        /// element, are left entirely unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsEvent = null;
                XmlElement webcomponentEvent = null;
                string lofOfExceptions = string.Empty;
                string newLoadAllTabsCode = null;

                loadAllTabsEvent = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                webcomponentEvent = GetSubCodeBySubName("SetWebComponent", eventsNode);


                if (loadAllTabsEvent == null)
                    continue;

                if (webcomponentEvent == null)
                    continue;

                if (webcomponentEvent.SelectSingleNode("beginCode") != null)
                    lofOfExceptions += webcomponentEvent.SelectSingleNode("beginCode").InnerText;

                // A newline is added only between non-empty begin code that lacks a trailing
                // newline and the end code. Begin "A" with end "B" gives "A\nB", and an empty
                // begin gives just "B".
                if (webcomponentEvent.SelectSingleNode("endCode") != null)
                    lofOfExceptions += (lofOfExceptions.Length > 0 && !lofOfExceptions.EndsWith("\n") ? "\n" : "") + webcomponentEvent.SelectSingleNode("endCode").InnerText;

                if (loadAllTabsEvent.SelectSingleNode("endCode") == null)
                    continue;


                // The begin and end code of SetWebComponent are joined on separate lines and
                // copied into LoadAllTabs before each tab is added.
                newLoadAllTabsCode = ParseExtendedTabsCode(loadAllTabsEvent.SelectSingleNode("endCode").InnerText, lofOfExceptions);

                loadAllTabsEvent.SelectSingleNode("endCode").InnerText = newLoadAllTabsCode;

                // The sub is removed only after the merge, so its code is kept whenever
                // LoadAllTabs has no end code.
                eventsNode.RemoveChild(webcomponentEvent);
            }
        }

        /// <summary>
        /// Adds page and pageCount through AppendAttributeIfDoesntExist to every workWith or
        /// subWorkWith element in the document that has an attributes child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = null;
                attributesNode = node.SelectSingleNode("attributes");
                if (attributesNode == null)
                {
                    continue;
                }
                AppendAttributeIfDoesntExist(node, attributesNode, "page");
                AppendAttributeIfDoesntExist(node, attributesNode, "pageCount");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventNode.SelectSingleNode("beginCode") != null)
                {
                    eventNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("beginCode").InnerText);
                }
                if (eventNode.SelectSingleNode("endCode") != null)
                {
                    eventNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("endCode").InnerText);
                }
            }
        }

        /// <summary>
        /// Turns references to each primary key attribute of the main transaction into variables.
        /// With no key attributes, the text comes back unchanged, and its spaces are not collapsed
        /// either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            TransactionLevel _mainTransaction = _mainTransactionObject.Structure.Root;
            foreach (TransactionAttribute pkAttribute in _mainTransaction.PrimaryKey)
            {
                // Each Replace halves runs of spaces, so four spaces become two and then one. This
                // lets "For Each  Order" match the literal restores below.
                value = value.Replace("  ", " ").Replace("  ", " ");
                // Every whole-word occurrence of the key attribute name that is not already a
                // variable gets an "&" prefix.
                value = Regex.Replace(value, $@"(?<![&\w]){Regex.Escape($"{pkAttribute}")}(?!\w)", $"&{pkAttribute}");
                // The regex also prefixed the key in order clauses, so these lines undo that for
                // four casings. With a key whose string form is CustomerId, "for each Order
                // CustomerId where CustomerId = 1" ends as "For Each Order CustomerId where
                // &CustomerId = 1".
                value = value.Replace($"For Each Order &{pkAttribute}", $"For Each Order {pkAttribute}").Replace($"for Each Order &{pkAttribute}", $"For Each Order {pkAttribute}").Replace($"for each Order &{pkAttribute}", $"For Each Order {pkAttribute}").Replace($"For each Order &{pkAttribute}", $"For Each Order {pkAttribute}");
            }
            return value;
        }

        /// <summary>
        /// Before every line containing "&amp;Tabs.Add(", inserts the link placeholder, the
        /// user-defined component type and the adapted SetWebComponent code. The &amp;TabOption
        /// rename runs first, so "&amp;TabOptions.Add(&amp;TabOption)" becomes
        /// "&amp;Tabs.Add(&amp;Tab)" and is then matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            string[] codeLines = loadAllTabsCode.Split('\n');
            BaseCollection<string> newCodeLines = new BaseCollection<string>();
            string componentCode = webComponentCode.Replace("&TabOption", "&Tab");
            componentCode = componentCode.Replace("Data.Object", "&Tab.WebComponent");
            int index = 0;

            while (index < codeLines.Length)
            {
                if (codeLines[index].Contains("&Tabs.Add("))
                {
                    //append new properties before the Collection append
                    newCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    // The whole block is repeated for each Add. An empty componentCode still adds
                    // an empty line, and because only '\n' is split on, any '\r' stays on the
                    // original lines.
                    newCodeLines.Add($"{componentCode}");
                }
                newCodeLines.Add(codeLines[index]);
                index += 1;
            }

            return string.Join("\n", newCodeLines);
        }

        /// <summary>
        /// Returns the first direct eventOrSub child whose type is exactly "Sub" and whose name
        /// equals subName, or null if there is none. A missing type element, or a missing name on a
        /// Sub, makes InnerText throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSub.SelectSingleNode("type").InnerText.Equals("Sub") && eventOrSub.SelectSingleNode("name").InnerText.Equals(subName))
                {
                    return eventOrSub;
                }
            }
            return null;
        }

        /// <summary>
        /// The leading "//" makes each query search the whole document that instanceNode belongs
        /// to. Matching is on the name attribute, while only the name child element is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            //actions override
            foreach (XmlNode update in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                update.SelectSingleNode("name").InnerText = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(update, "Update", "UserUpdate");
            }

            foreach (XmlNode update in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                update.SelectSingleNode("name").InnerText = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(update, "Insert", "UserInsert");
            }

            foreach (XmlNode update in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                update.SelectSingleNode("name").InnerText = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(update, "Delete", "UserDelete");
            }

            foreach (XmlNode update in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                update.SelectSingleNode("name").InnerText = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(update, "Display", "UserDisplay");
            }
        }

        /// <summary>
        /// Rewrites beginCode and endCode of every events/eventOrSub under the action's
        /// grandparent. The substring replacement also changes longer identifiers, so UpdateGrid
        /// becomes UserUpdateGrid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            foreach (XmlElement eventOrSub in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventOrSub.SelectSingleNode("beginCode") != null)
                {
                    eventOrSub.SelectSingleNode("beginCode").InnerText = eventOrSub.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
                }
                if (eventOrSub.SelectSingleNode("endCode") != null)
                {
                    eventOrSub.SelectSingleNode("endCode").InnerText = eventOrSub.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
                }
            }
        }
        /// <summary>
        /// levelNode only supplies the owner document. The new element is returned detached, so the
        /// caller must insert it into that same document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsElement = (XmlElement)entityManagerNode.AppendChild(entityManagerNode.OwnerDocument.CreateElement("components"));

            XmlElement generalElement = (XmlElement)componentsElement.AppendChild(componentsElement.OwnerDocument.CreateElement("general"));
            generalElement.AppendChild(generalElement.OwnerDocument.CreateElement("code"));
            generalElement.AppendChild(generalElement.OwnerDocument.CreateElement("description"));
            generalElement.SelectSingleNode("code").InnerText = "General";
            generalElement.SelectSingleNode("description").InnerText = "General";


            return (XmlElement)entityManagerNode;
        }
    }
}
