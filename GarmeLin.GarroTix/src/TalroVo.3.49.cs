/*
 * Rewrites an imported pattern instance XML document after conversion, so its actions, event code
 * and paging settings fit the newer pattern model. PostConversionMain runs the document passes in
 * a fixed order: link conversion, a global rewrite of user code, turning primary key attribute
 * references into variables inside entityManager events, merging the SetWebComponent sub into
 * LoadAllTabs, and moving page and pageCount into the attributes node. ObjectInActionUpdate and
 * PostActionConversionFixReservedWords work on action nodes and are called on their own. Every
 * pass edits attribute values or nodes in place and relies on plain string replacement. The passes
 * therefore build on each other: a later pass sees code that an earlier one already rewrote.
 * currentModel, _mainTransactionObject and sdtConvertedToDomain are inherited members.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Common.Helpers.Environment;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Implements the post conversion logic of imported patterns instance files.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        #region PostConvertion

        /// <summary>
        /// Updates the reference to the main transaction if they are referenced in actions
        /// </summary>
        /// <param name="actionNode">Action XMLNode</param>
        /// <param name="objectTransformationList">List of objects that were transformanded</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The gxobject attribute must exist and resolve to a name; ConvertReferenceToName is
            // called once for this check and again to get the value.
            if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
            {
                string gxobject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
                if (gxobject != string.Empty)
                {
                    // A reference is remapped only when no web panel, transaction or procedure
                    // with that name exists in the current model; a reference to an existing
                    // object is left untouched.
                    if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) == null &&
                        KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxobject)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null &&
                        KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null
                        )
                    {
                        bool found = false;
                        // The loop does not break, so when several entries match, the NewName of
                        // the last matching entry is what stays in the attribute.
                        foreach (ObjectTransformation entry in objectTransformationList)
                        {
                            // OldName is lower-cased and gxobject is lower-cased invariantly, so
                            // the match ignores case; the written NewName keeps the casing from
                            // the list.
                            if (entry.OldName.ToLower() == gxobject.ToLowerInvariant())
                            {
                                actionNode.Attributes["gxobject"].Value = entry.NewName;
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            // First fallback tries the entity manager name, for example
                            // CustomerView becomes CustomerEntityManager, and is used if a web
                            // panel with that name exists.
                            gxobject = gxobject.Replace("View", "EntityManager");
                            if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
                            {
                                actionNode.Attributes["gxobject"].Value = gxobject;
                            }
                            else
                            {
                                // Second fallback works on the already modified name, for example
                                // WWCustomer becomes WWTCustomer and CustomerEntityManager becomes
                                // CustomerEntityManagerT; Replace changes every occurrence of the
                                // text, not only a prefix or suffix.
                                gxobject = gxobject.Replace("WW", "WWT");
                                gxobject = gxobject.Replace("EntityManager", "EntityManagerT");
                                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
                                {
                                    actionNode.Attributes["gxobject"].Value = gxobject;
                                }
                                else
                                {
                                    // The message shows the last candidate name tried, not the
                                    // original reference. The error is attached to the action's
                                    // grandparent node, which is the instance element that owns
                                    // the action list.
                                    string warningMessage = "Object " + gxobject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                                    LogWarning(warningMessage);
                                    LogInstanceError(actionNode.ParentNode.ParentNode, warningMessage);
                                }
                            }
                        }
                    }
                }

            }

        }


        /// <summary>
        /// Updates the user code for the use of the previous coding constants and some native functions and properties
        /// </summary>
        /// <param name="documentElement">XML root document of the instance file</param>
        /// <param name="objectTransformationList">List of objects that were transformanded</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Because the path starts with //, XPath searches from the document root, so every
            // eventOrSub in the whole document is visited, not only those under documentElement.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    // The grandparent is passed so UpdateUserCode can tell which instance type
                    // owns the code; for workWith/events/eventOrSub it is the workWith element.
                    eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// Updates an user code for the use of the previous coding constants and some native functions and properties
        /// </summary>
        /// <param name="code">Code of the property to update</param>
        /// <param name="objectTransformationList">List of objects that were transformanded</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // The order of these replacements matters: RptControlExcel must be handled before
            // RptControl, or it would turn into ReportExcel. Replace is ordinal, case-sensitive
            // and works on substrings, so any identifier that contains these texts is changed too.
            string updatedCode = code.Replace("RptControlExcel", "Export");
            updatedCode = updatedCode.Replace("RptControl", "Report");
            updatedCode = updatedCode.Replace("K2BRefresh", "Refresh");
            updatedCode = updatedCode.Replace("NewControl", "Insert");
            updatedCode = updatedCode.Replace("Grid1", "Grid");
            updatedCode = updatedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            updatedCode = updatedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
            updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");
            
            // The program description is only converted inside work with
            if (parentNode.LocalName == "workWith")
            {
              // K2BPgmDesc is renamed only when the owning instance element is workWith; code in
              // other instance types keeps that name.
              updatedCode = updatedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // For each type listed in sdtConvertedToDomain, a constructor-like call loses its type
            // name; for example new MySdt() becomes new ().
            foreach (string sdtType in sdtConvertedToDomain)
            {
                updatedCode = updatedCode.Replace(string.Format("{0}()", sdtType), "()");
            }

            // Object renames are plain substring replacements applied in list order, so an OldName
            // that is part of a longer name also changes that longer name.
            foreach (ObjectTransformation entry in objectTransformationList)
            {
                updatedCode = updatedCode.Replace(entry.OldName, entry.NewName);
            }


            // The event parser converter runs last, so it receives code in which all the text
            // substitutions above are already done; its result is the returned code.
            updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, ParserType.Events);
          
          return updatedCode;
        }

        /// <summary>
        /// General post conversion function
        /// </summary>
        /// <param name="instanceFile">Instance file XML</param>
        /// <param name="objectTransformationList">List of objects that were transformanded</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Order matters: user code gets the global replacements first, then the ParmAttribute
            // pass, and only after both does the tabs merge combine LoadAllTabs and
            // SetWebComponent code.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        /// <summary>
        /// Post conversion of the SetWebCommponent and LoadAllTabs sub in EntityManager
        /// </summary>
        /// <param name="documentElement">XML root document of the instance file</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // Each entityManager events node is handled on its own; the subs are looked up only
            // among its direct eventOrSub children.
            foreach (XmlElement entityMangerInstance in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsEventNode = null, setWebComponentEventNode = null;
                string setWebComponentCode = null, loadAllCode = null;

                setWebComponentEventNode = GetSubCodeBySubName("SetWebComponent", entityMangerInstance);

                loadAllTabsEventNode = GetSubCodeBySubName("LoadAllTabs", entityMangerInstance);

                // The merge happens only when both subs exist; if either is missing, that instance
                // is left unchanged.
                if (loadAllTabsEventNode != null && setWebComponentEventNode != null)
                {
                    // SetWebComponent begin and end code are joined with no separator between
                    // them; a missing attribute adds nothing.
                    setWebComponentCode = string.Empty;

                    if(setWebComponentEventNode.Attributes["beginCode"] != null)
                    {
                        setWebComponentCode = setWebComponentCode + setWebComponentEventNode.Attributes["beginCode"].Value;
                    }

                    if (setWebComponentEventNode.Attributes["endCode"] != null)
                    {
                        setWebComponentCode = setWebComponentCode + setWebComponentEventNode.Attributes["endCode"].Value;
                    }

                    // The merge is written, and SetWebComponent removed, only when LoadAllTabs has
                    // endCode; otherwise both subs stay as they were.
                    if (loadAllTabsEventNode.Attributes["endCode"] != null)
                    {
                        loadAllCode = ParseExtendedTabsCode(loadAllTabsEventNode.Attributes["endCode"].Value, setWebComponentCode);
                        loadAllTabsEventNode.Attributes["endCode"].Value = loadAllCode;

                        // SetWebComponent is removed only after its code has been copied into
                        // LoadAllTabs.
                        entityMangerInstance.RemoveChild(setWebComponentEventNode);
                    }
                }
            }
        }

        /// <summary>
        /// Post conversion of workWith and subWorkWith for the page and pageCount properties. Both moves to attributes node from external
        /// </summary>
        /// <param name="documentElement">XML root document of the instance file</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // The union path selects workWith and subWorkWith elements anywhere in the document.
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = workWithNode.SelectSingleNode("attributes");

                // Instances without an attributes child are skipped, so their page and pageCount
                // stay where they are.
                if (attributesNode != null)
                {
                    EventHelper.MoveAttributePropertyFromExternalToAttributes(workWithNode, attributesNode, "page");
                    EventHelper.MoveAttributePropertyFromExternalToAttributes(workWithNode, attributesNode, "pageCount");
                }
            }
        }

        /// <summary>
        /// Post conversion of EntityManager to change the ParmAttribute references to variables since it is not supported 
        /// </summary>
        /// <param name="documentElement">XML root document of the instance file</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement eventOrsubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventOrsubNode.Attributes["beginCode"] != null)
                {
                    eventOrsubNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrsubNode.Attributes["beginCode"].Value);
                }

                if (eventOrsubNode.Attributes["endCode"] != null)
                {
                    eventOrsubNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrsubNode.Attributes["endCode"].Value);
                }
            }
        }

        /// <summary>
        /// Post conversion of EntityManager to change the ParmAttribute references to variables since it is not supported 
        /// </summary>
        /// <param name="value">Code to be replace</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Every primary key attribute of the main transaction's root level is processed in
            // turn, and each one reapplies the whole replacement chain to the result of the
            // previous one.
            foreach (TransactionAttribute att in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes of double-space collapse shrink runs of up to four spaces to one, so
                // the For Each Order patterns below match. Then every occurrence of the attribute
                // name gets an ampersand, names that already had one are repaired from && back to
                // a single ampersand, and the Order clause is restored. For CustomerId, the code
                // &CustomerId = CustomerId becomes &&CustomerId = &CustomerId and then &CustomerId
                // = &CustomerId, while for each Order CustomerId becomes For Each Order
                // CustomerId.
                value = value.Replace("  ", " ")
                             .Replace("  ", " ")
                             .Replace(att.Name, "&" + att.Name)
                             .Replace("&&" + att.Name, "&" + att.Name)
                             .Replace("For Each Order &" + att.Name, "For Each Order " + att.Name)
                             .Replace("for Each Order &" + att.Name, "For Each Order " + att.Name)
                             .Replace("for each Order &" + att.Name, "For Each Order " + att.Name)
                             .Replace("For each Order &" + att.Name, "For Each Order " + att.Name);
            }

            return value;
        }
        #endregion

        #region Extra Methods
        /// <summary>
        /// Returns the code for the extended tabs implementation
        /// </summary>
        /// <param name="loadAllTabsCode">Code of LoadAllTabs sub</param>
        /// <param name="webComponentCode">Code of SetWebComponent sub</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // Merges the SetWebComponent code in front of each tab addition in LoadAllTabs and
            // returns the combined code.
            string[] lines;
            BaseCollection<string> codeLines;
            string tabCode;

            // The tab variable is renamed in LoadAllTabs code so that it matches the inserted
            // lines, which use &Tab.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Splitting on the newline only leaves any carriage return at the end of each line,
            // and the join puts the newline back, so the original line endings survive.
            lines = loadAllTabsCode.Split('\n');
            codeLines = new BaseCollection<string>();

            tabCode = webComponentCode.Replace("&TabOption", "&Tab");
            // The SetWebComponent code gets the same variable rename, and its Data.Object target
            // is redirected to the tab's WebComponent property.
            tabCode = tabCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < lines.Length; i++)
            {
                // Before every line that adds a tab, three entries are inserted: the link
                // placeholder, the user-defined component type and the SetWebComponent code. One
                // Add line therefore becomes four entries, and a multi-line tabCode keeps its own
                // newlines inside one entry.
                if (lines[i].Contains("&Tabs.Add("))
                {
                    codeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    codeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    codeLines.Add(tabCode);
                }

                codeLines.Add(lines[i]);
            }

            // When no line contains &Tabs.Add(, the result is the renamed LoadAllTabs code with no
            // SetWebComponent code added.
            return string.Join("\n", codeLines);
        }

        /// <summary>
        /// Get first subcode node matching the sub name
        /// </summary>
        /// <param name="subName">Name of the sub that references the sub</param>
        /// <param name="eventsNode">eventNode</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            XmlElement subNode = null;

            // Returns the first direct eventOrSub child whose name matches exactly and whose type
            // is Sub, or null if there is none; an event with the same name is not matched.
            foreach (XmlElement subCode in eventsNode.SelectNodes("eventOrSub"))
            {
                if(subCode.GetAttribute("name") == subName && subCode.GetAttribute("type") == "Sub")
                {
                    subNode = subCode;
                    break;
                }
            }

            return subNode;
        }
        /// <summary>
        /// Post action conversion method to fix reserved words. Renames actions whose names are reserved keywords in GX, for example Update to UserUpdate
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The name test in the XPath is case-sensitive, and the path starts with //, so it
            // searches the whole document of instanceNode. Each of the four reserved names gets
            // the User prefix, and the old and new names are then passed to
            // PostConversionEventFixReservedWordsConversionChanged.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                if (actionNode.Attributes["name"] != null)
                    actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }
            // Same rename for Insert, which becomes UserInsert.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                if (actionNode.Attributes["name"] != null)
                    actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }
            // Same rename for Delete, which becomes UserDelete.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                if (actionNode.Attributes["name"] != null)
                    actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }
            // Same rename for Display, which becomes UserDisplay.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                if (actionNode.Attributes["name"] != null)
                    actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }
        #endregion
    }
}
