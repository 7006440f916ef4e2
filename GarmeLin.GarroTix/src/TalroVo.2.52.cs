/*
 * Rewrites a converted pattern instance, held as an XmlDocument, by text substitution on the event
 * code stored in the beginCode and endCode attributes of eventOrSub elements, and by editing
 * elements in place. PostConversionMain runs most passes in a fixed sequence over the same
 * document; each pass finds its targets by XPath and changes them directly. Primary-key attribute
 * names come from _mainTransactionObject, so that field must be set before the parm conversion
 * runs. Reserved action renaming and single entity-manager creation are separate entry points that
 * PostConversionMain does not call.
 */
namespace GarmeLin.GarroTix
{
        using System;
        using System.Xml;
        using System.Xml.Serialization;
        using System.Runtime.CompilerServices;
        using Artech.Common.Framework;
        using Artech.Common.Framework.Diagnostics;
        using Artech.Packages.Patterns.Resources;
        using Artech.Genexus.Common;
        using System.Linq;
        using Artech.Architecture.Common.Web;
        using Artech.Common.Helpers.Structure;
        using Artech.Architecture.Common.Objects;
        using Artech.Architecture.Common.Descriptors;
        using Artech.Genexus.Common.Objects.Patterns;
        using Artech.Common.Helpers;
        using Artech.Architecture.UI.Framework.Helpers;
        using GarmeLin.SELDAZO.Common;
        using Artech.Genexus.Common.Objects.UserInterface;
        using Artech.Genexus.Common.Objects;
        using Artech.Genexus.Common.Parts.UserInterface;
        using Artech.Genexus.Common.Parts.WebForm;
        using Artech.Packages.Patterns;
        using Artech.Common.Collections;
        using GarmeLin.SELDAZO.Common.Helpers;
        using Artech.Architecture.Language.Services.Editor;
        using Artech.Architecture.Language.Services.Project;
        using Artech.Architecture.Language.Management;
        using Artech.Architecture.Language.Parser;
        using Artech.Architecture.BL.Framework;
        using LanviRa.Utils;
        using Artech.Architecture.Language;
        using Artech.Packages.Patterns.Custom;

        /// <summary>
        /// Holds the post-import conversion passes; the sdtConvertedToDomain and
        /// _mainTransactionObject values they read are set outside the methods here.
        /// </summary>
        internal class TalroVo : PatternImportHelper
        {
                #region  PostConversionMain
                /// <summary>
                /// Runs the conversions in a fixed order. Link conversion gets the whole document
                /// and the rest get its root element. Because the parm-to-variable pass runs before
                /// the extended-tabs merge, SetWebComponent code already carries the &amp; prefixes
                /// when it is spliced into LoadAllTabs.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
                {
                        this.PostConversionConvertLink(instanceFile);
                        this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
                        this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
                        this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
                        this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
                }
                #endregion  PostConversionMain
                #region  PostConversionGlobalUserCodeUpdate
                /// <summary>
                /// Maps old control, procedure and component names in a block of event code to
                /// their new names. Each step is a case-sensitive substring replacement, and each
                /// step sees the output of the steps before it.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
                {
                        // Order matters: replacing "RptControl" first would leave "ReportExcel"
                        // where "Export" is wanted.
                        string replacedCode = code.Replace("RptControlExcel", "Export");
                        replacedCode = replacedCode.Replace("RptControl", "Report"); //First RptControlExcel then RptControl to avoid replacing RptControlExcel
                        replacedCode = replacedCode.Replace("SELDAZORefresh", "Refresh");
                        replacedCode = replacedCode.Replace("NewControl", "Insert");
                        replacedCode = replacedCode.Replace("Grid1", "Grid"); // It was: 'Grid1'.<Instancename> so is replacing it for the grid object name.
                        //convert SELDAZOLoadGridState
                        replacedCode = replacedCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
                        replacedCode = replacedCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
                        replacedCode = replacedCode.Replace("TopCompoment", "WebComponentTop");
                        replacedCode = replacedCode.Replace("BottomCompoment", "WebComponentBottom");
                        // The program-description text block is renamed only in code whose parent
                        // element is workWith; other parents keep "SELDAZOPgmDesc".
                        if (parentNode.LocalName == "workWith")
                        {
                                replacedCode = replacedCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
                        }
                        // For each SDT turned into a domain, strips its name before an empty
                        // argument list. For example, with an SDT named Item, "new Item()" becomes
                        // "new ()".
                        foreach (string SDT in sdtConvertedToDomain)
                        {
                                replacedCode = replacedCode.Replace(string.Format("{0}()", SDT), "()");
                        }
                        // Applied after the fixed renames and in list order, so a later pair can
                        // match text produced by an earlier one.
                        foreach (ObjectTransformation objTransf in objectTransformationList)
                        {
                                replacedCode = replacedCode.Replace(objTransf.OldName, objTransf.NewName);
                        }
                        // Final pass over the renamed code, using the default parser type.
                        replacedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(replacedCode, ParserType.Default);
                        return replacedCode;
                }
                #endregion  PostConversionGlobalUserCodeUpdate
                #region  PostConversionConvertEntityManagerExtendedTabsCode
                /// <summary>
                /// For each entityManager events element, merges the SetWebComponent sub into the
                /// LoadAllTabs sub and then removes SetWebComponent. Events elements that lack
                /// either sub are left as they are. If LoadAllTabs has no endCode, nothing changes
                /// and SetWebComponent stays.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
                {
                        XmlElement setWebComponetNode, loadAllTabsNode;
                        string beginCode;
                        foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
                        {
                                loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                                setWebComponetNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
                                if (loadAllTabsNode == null || setWebComponetNode == null)
                                {
                                        continue;
                                }
                                // Reset for every events element, so code from one entity manager
                                // never leaks into the next.
                                beginCode = string.Empty;
                                if (setWebComponetNode.Attributes["beginCode"] != null)
                                {
                                        // The begin and end code are joined with no separator
                                        // between them, so each must already end and start on its
                                        // own line for the result to stay readable.
                                        beginCode += setWebComponetNode.Attributes["beginCode"].Value;
                                }
                                if (setWebComponetNode.Attributes["endCode"] != null)
                                {
                                        beginCode += setWebComponetNode.Attributes["endCode"].Value;
                                }
                                if (loadAllTabsNode.Attributes["endCode"] != null)
                                {
                                        string loadAllTabsEndCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, beginCode);
                                        loadAllTabsNode.Attributes["endCode"].Value = loadAllTabsEndCode;
                                        // Removed only after its code has been copied into
                                        // LoadAllTabs, so the sub's logic is kept in the merged
                                        // code.
                                        eventsNode.RemoveChild(setWebComponetNode);
                                }
                        }
                }
                #endregion  PostConversionConvertEntityManagerExtendedTabsCode
                #region  PostConversionConvertPagingProperties
                /// <summary>
                /// Visits every workWith and subWorkWith element at any depth. Those without a
                /// direct attributes child are skipped. Otherwise "page" is converted first and
                /// then "pageCount".
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostConversionConvertPagingProperties(XmlElement documentElement)
                {
                        XmlNode attributesParentNode;
                        foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
                        {
                                attributesParentNode = workWithNode.SelectSingleNode("attributes");
                                if (attributesParentNode == null)
                                {
                                        continue;
                                }
                                ConvertPagingAttributeToProperty(workWithNode, attributesParentNode, "page");
                                ConvertPagingAttributeToProperty(workWithNode, attributesParentNode, "pageCount");
                        }
                }
                #endregion  PostConversionConvertPagingProperties
                #region  PostConversionConvertEntityManagerParmAttributeToVariable
                /// <summary>
                /// Converts the parm attribute references to variables. This helper
                /// replaces the attribute references with the corresponding PK variables.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
                {
                        // Only event code under entityManager/events is rewritten; each attribute
                        // that is present is replaced by its converted value.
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
                /// Prefixes each primary-key attribute name of the main transaction's root level
                /// with &amp; so the name becomes a variable reference. After this, "CustomerId =
                /// 1" becomes "&amp;CustomerId = 1".
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public string ConvertEntityManagerParmAttributeToVariable(string value)
                {
                        foreach (var attr in _mainTransactionObject.Structure.Root.PrimaryKey)
                        {
                                // The space-collapsing Replace is applied twice, so runs of up to
                                // four spaces shrink to one; that lets the single-spaced patterns
                                // below match "For Each  Order". Occurrences after "For Each
                                // Order", written in any of the four listed capitalizations, lose
                                // the & again and are normalized to "For Each Order"; other
                                // spellings keep the &.
                                value = value.Replace("  ", " ").
                                        Replace("  ", " ").
                                        Replace(attr.ToString(), "&" + attr.ToString()).
                                        Replace("For Each Order &" + attr.ToString(), "For Each Order " + attr.ToString()).
                                        Replace("for Each Order &" + attr.ToString(), "For Each Order " + attr.ToString()).
                                        Replace("for each Order &" + attr.ToString(), "For Each Order " + attr.ToString()).
                                        Replace("For each Order &" + attr.ToString(), "For Each Order " + attr.ToString());
                        }
                        return value;
                }
                #endregion  PostConversionConvertEntityManagerParmAttributeToVariable
                #region Private Methods
                #region  ConvertEntityManagerExtendedTabsCode

                /// <summary>
                /// Splices the SetWebComponent code into LoadAllTabs before each line that adds a
                /// tab. Renaming "&amp;TabOption" to "&amp;Tab" also turns "&amp;TabOptions.Add("
                /// into "&amp;Tabs.Add(", which is the marker tested below. The input is split and
                /// rejoined on '\n' only, so any '\r' stays at the end of its original line.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
                {
                        loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
                        loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
                        string[] codeParts = loadAllTabsCode.Split('\n');
                        BaseCollection<string> loadAllTabsParsedCode = new BaseCollection<string>();

                        // "Data.Object" in the SetWebComponent code is retargeted to the current
                        // tab's WebComponent, so each inserted block sets up the tab it precedes.
                        webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
                        webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

                        for (int i = 0; i < codeParts.Length; i++)
                        {
                                // Before an "&Tabs.Add(&Tab)" line, the output gets three lines in
                                // order: the link placeholder, the user-defined component type,
                                // then the web-component code. The Add line itself comes after
                                // them.
                                if (codeParts[i].Contains("&Tabs.Add("))
                                {
                                        loadAllTabsParsedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                                        loadAllTabsParsedCode.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
                                        loadAllTabsParsedCode.Add(webComponentCode);
                                }
                                loadAllTabsParsedCode.Add(codeParts[i]);
                        }

                        return String.Join("\n", loadAllTabsParsedCode);
                }

                /// <summary>
                /// Returns the first direct eventOrSub child whose type is "Sub" and whose name
                /// equals subName, or null if there is none. Every child is expected to carry both
                /// type and name attributes. Comparison is ordinal and case-sensitive.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
                {
                        foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
                        {
                                if (eventOrSub.Attributes["type"].Value != "Sub")
                                {
                                        continue;
                                }
                                if (eventOrSub.Attributes["name"].Value != subName)
                                {
                                        continue;
                                }
                                return eventOrSub;
                        }
                        return null;
                }
                #endregion  ConvertEntityManagerExtendedTabsCode
                #endregion  Private Methods
                #region  ConvertFixReservedWords
                /// <summary>
                /// Renames actions named Insert, Update, Delete and Display to their "User" forms.
                /// These names are checked separately in that order, and matching actions may sit
                /// under any actions element in the document. Event code is rewritten before each
                /// rename.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostActionConversionFixReservedWords(XmlNode instanceNode)
                {
                        foreach (XmlNode insertNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
                        {
                                PostConversionEventFixReservedWordsConversionChanged(insertNode, "Insert", "UserInsert");
                                insertNode.Attributes["name"].Value = "UserInsert";
                        }
                        foreach (XmlNode updateNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
                        {
                                PostConversionEventFixReservedWordsConversionChanged(updateNode, "Update", "UserUpdate");
                                updateNode.Attributes["name"].Value = "UserUpdate";
                        }
                        foreach (XmlNode deleteNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
                        {
                                PostConversionEventFixReservedWordsConversionChanged(deleteNode, "Delete", "UserDelete");
                                deleteNode.Attributes["name"].Value = "UserDelete";
                        }
                        foreach (XmlNode displayNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
                        {
                                PostConversionEventFixReservedWordsConversionChanged(displayNode, "Display", "UserDisplay");
                                displayNode.Attributes["name"].Value = "UserDisplay";
                        }
                }

                /// <summary>
                /// Goes up from the action to its actions container and then to the container's
                /// parent, and rewrites the code of that parent's events. Matching is a plain
                /// substring match, so longer identifiers that contain oldName change too:
                /// "InsertLine" becomes "UserInsertLine".
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
                {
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
                #endregion  ConvertFixReservedWords
                /// <summary>
                /// Builds an entityManager element with one components/general child whose code and
                /// description are both "General". The element is created by the level's owner
                /// document but not attached to it, so the caller must insert it.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
                {
                        XmlElement entityManagerNode = (XmlElement)levelNode.OwnerDocument.CreateElement("entityManager");
                        XmlElement componentsNode = (XmlElement)levelNode.OwnerDocument.CreateElement("components");
                        entityManagerNode.AppendChild(componentsNode);
                        XmlElement generalNode = (XmlElement)levelNode.OwnerDocument.CreateElement("general");
                        componentsNode.AppendChild(generalNode);
                        // The attributes are appended before their values are set, because the
                        // indexer lookup below returns null for an attribute that is not present.
                        generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
                        generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));
                        generalNode.Attributes["code"].Value = "General";
                        generalNode.Attributes["description"].Value = "General";
                        return entityManagerNode;
                }
        }
}
