/*
 * Rewrites a converted pattern instance XML document in place. It renames controls, variables and
 * reserved action names inside the code stored in the document, and it folds an entity manager's
 * SetWebComponent sub into its LoadAllTabs sub. PostConversionMain runs five passes in a fixed
 * order over one XmlDocument. Most passes find nodes by XPath and rewrite the InnerText of their
 * beginCode and endCode children. Every rename is a plain substring Replace, so it also hits the
 * same text inside longer identifiers. ConvertEntityManagerParmAttributeToVariable reads
 * _mainTransactionObject, which must be set before that pass runs.
 */
using System;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.VisualStudio;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Generators;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.TransactionStructure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Helpers.VisualStudio;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Language;
using Artech.Packages.Patterns.Common;
using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Parser;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Works through members it inherits from PatternImportHelper: sdtConvertedToDomain,
    /// _mainTransactionObject, ChangeAttribute, PostConversionConvertLink and
    /// PostConversionGlobalUserCodeUpdate.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns a rewritten copy of one code block in five steps: fixed renames, a rename used
        /// only for workWith, stripping of domain prefixes, the per-object renames from
        /// objectTransformationList, and finally the Evolution3 conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            string newCode;

            // common
            newCode = code.Replace("RptControlExcel", "Export");
            // This must run after the RptControlExcel replacement, or "RptControlExcel" would
            // first become "ReportExcel" and never reach "Export".
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            // Substring replace: "PK2BLoadGridState" loses its leading P, while an existing
            // "K2BLoadGridState" is left unchanged.
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            // workwith
            if (parentNode.LocalName == "workWith")
            {
                // Runs only when parentNode is named exactly workWith, so a subWorkWith parent
                // keeps K2BPgmDesc.
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            foreach (string convertedToDomain in sdtConvertedToDomain)
            {
                // For an entry "X" in sdtConvertedToDomain, every "X()" becomes "()", so "new X()"
                // turns into "new ()".
                newCode = newCode.Replace(string.Format("{0}()", convertedToDomain), "()");
            }

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                // Transformations are applied in collection order, and each one sees the output of
                // the earlier ones: A→B followed by B→C turns A into C.
                newCode = newCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            // Runs after all the renames, so the converter receives fully renamed code.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.Evolution3);
            return newCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The order matters: parm conversion runs before the tabs merge, so the
            // SetWebComponent code that gets copied into LoadAllTabs has already been converted.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement handleLoadLoadAllTabs;
            XmlElement setWebComponentLoad;
            string loadAllTabsCode = string.Empty;
            string webComponentLoad;

            // Processes each entityManager events node on its own, and only when both the
            // LoadAllTabs and SetWebComponent subs exist there.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                handleLoadLoadAllTabs = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                setWebComponentLoad = GetSubCodeBySubName("SetWebComponent", eventsNode);
                if ((handleLoadLoadAllTabs != null) && (setWebComponentLoad != null))
                {
                    // Reset for each events node so that code from one entity manager never
                    // reaches another.
                    loadAllTabsCode = string.Empty;
                    if (setWebComponentLoad["beginCode"] != null)
                    {
                        // beginCode and endCode are concatenated with no separator between them.
                        loadAllTabsCode += setWebComponentLoad["beginCode"].InnerText;
                    }
                    if (setWebComponentLoad["endCode"] != null)
                    {
                        loadAllTabsCode += setWebComponentLoad["endCode"].InnerText;
                    }

                    if (handleLoadLoadAllTabs["endCode"] != null)
                    {
                        // LoadAllTabs endCode is the first argument; the merged SetWebComponent
                        // code is the second and gets inserted before each tab addition.
                        webComponentLoad = ParseExtendedTabsCode(handleLoadLoadAllTabs["endCode"].InnerText, loadAllTabsCode);
                        handleLoadLoadAllTabs["endCode"].InnerText = webComponentLoad;
                        // SetWebComponent is removed only when LoadAllTabs has an endCode.
                        // Otherwise both subs are left untouched.
                        eventsNode.RemoveChild(setWebComponentLoad);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode xmlAttributesNode;

            // The "|" union matches workWith and subWorkWith levels at any depth. Levels without
            // an attributes child are skipped.
            foreach (XmlNode level in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                xmlAttributesNode = level.SelectSingleNode("attributes");

                if (xmlAttributesNode != null)
                {
                    ChangeAttribute(level, xmlAttributesNode, "page");
                    ChangeAttribute(level, xmlAttributesNode, "pageCount");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Converts both code parts of every event or sub under any entityManager.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventOrSubNode["beginCode"] != null)
                {
                    eventOrSubNode["beginCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode["beginCode"].InnerText);
                }
                if (eventOrSubNode["endCode"] != null)
                {
                    eventOrSubNode["endCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode["endCode"].InnerText);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Runs once per primary key attribute of the root level of _mainTransactionObject, and
            // the results build on one another.
            foreach (TransactionAttribute transactionAttribute in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
            {
                // Two passes shrink runs of spaces: four become two, then one; five become three,
                // then two. The single-space "For Each Order" patterns below only match after
                // this.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Prefixes every occurrence, including matches inside longer names: for attribute
                // CustId, "CustIdName" becomes "&CustIdName".
                value = value.Replace(transactionAttribute.Name, "&" + transactionAttribute.Name);
                // Undoes the double prefix on names that were already variables: "&CustId" became
                // "&&CustId" above and returns to "&CustId".
                value = value.Replace("&&" + transactionAttribute.Name, "&" + transactionAttribute.Name);
                // Restores the attribute in order clauses for four casings, all normalised to "For
                // Each Order". Other casings such as "FOR EACH ORDER" keep the &.
                value = value.Replace("For Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("for Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("for each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
                value = value.Replace("For each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
            }

            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            string[] loadAllTabsLines;
            BaseCollection<string> loadAllTabsParsedCode = new BaseCollection<string>();
            string temporalParsedLine;
            int i = 0;
            // "&TabOptions" contains "&TabOption", so it becomes "&Tabs", which is the prefix the
            // loop below looks for.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // The web component code, with Data.Object pointed at the current tab, becomes the
            // block inserted before each tab addition.
            temporalParsedLine = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Splitting on '\n' leaves any '\r' at line ends. Those are kept and rejoined
            // unchanged.
            loadAllTabsLines = loadAllTabsCode.Split('\n');
            while (i < loadAllTabsLines.Length)
            {
                // StartsWith needs the line to begin exactly with "&Tabs.Add(", so indented lines
                // get nothing inserted. With two Add lines, the three-line block is inserted
                // twice, once before each.
                if (loadAllTabsLines[i].StartsWith("&Tabs.Add("))
                {
                    loadAllTabsParsedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    loadAllTabsParsedCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    loadAllTabsParsedCode.Add(temporalParsedLine);
                }
                loadAllTabsParsedCode.Add(loadAllTabsLines[i]);
                i++;
            }
            // Joined with "\n", so the line count grows by three for each matched Add line.
            return String.Join("\n", loadAllTabsParsedCode.ToArray());
        }
        
        /// <summary>
        /// Returns the first eventOrSub whose type is "Sub" and whose name equals subName, or null
        /// if none matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            XmlElement schLoadfldSecToUser = null;
            foreach (XmlElement actionNode in eventsNode.SelectNodes("eventOrSub"))
            {
                // Every eventOrSub must have type and name children, or reading InnerText throws a
                // NullReferenceException.
                if (actionNode["type"].InnerText == "Sub")
                {
                    if (actionNode["name"].InnerText == subName)
                    {
                        schLoadfldSecToUser = actionNode;
                        break;
                    }
                }
            }
            return schLoadfldSecToUser;
        }
        /// <summary>
        /// Renames the actions Insert, Update, Delete and Display to their User-prefixed forms and
        /// applies the same rename to the event code of the element that owns each action list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The "//" in the XPath searches the whole owning document, not only the part under
            // instanceNode.
            foreach (XmlNode insertNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                insertNode.Attributes["name"].Value = "UserInsert";
                // The code rename is a substring Replace, so "InsertMode" becomes
                // "UserInsertMode".
                PostConversionEventFixReservedWordsConversionChanged(insertNode, "Insert", "UserInsert");
            }
            foreach (XmlNode updateNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                updateNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(updateNode, "Update", "UserUpdate");
            }
            foreach (XmlNode deleteNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                deleteNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(deleteNode, "Delete", "UserDelete");
            }
            foreach (XmlNode displayNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                displayNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(displayNode, "Display", "UserDisplay");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // The grandparent of the action is the element that holds both the actions list and
            // the events node.
            foreach (XmlElement eventOrSubNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventOrSubNode["beginCode"] != null)
                {
                    eventOrSubNode["beginCode"].InnerText = eventOrSubNode["beginCode"].InnerText.Replace(oldName, newName);
                }
                if (eventOrSubNode["endCode"] != null)
                {
                    eventOrSubNode["endCode"].InnerText = eventOrSubNode["endCode"].InnerText.Replace(oldName, newName);
                }
            }
        }

        /// <summary>
        /// Builds entityManager &gt; components &gt; general, with code and description both set to
        /// "General". The element is created in the document of levelNode but not attached, so the
        /// caller must append it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            XmlElement generalNode;
            entityManagerNode.AppendChild(componentsNode);

            generalNode = componentsNode.OwnerDocument.CreateElement("general");

            componentsNode.AppendChild(generalNode);
            // Both children are appended first so that the indexer lookups below find them.
            // Without them, generalNode["code"] would return null.
            generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("code"));
            generalNode.AppendChild(generalNode.OwnerDocument.CreateElement("description"));

            generalNode["code"].InnerText = "General";
            generalNode["description"].InnerText = "General";
            return entityManagerNode;
        }
    }
}
