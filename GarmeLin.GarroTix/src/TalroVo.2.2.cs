/*
 * Rewrites a converted pattern instance XML document so that its structure and the event code
 * stored in it fit the target pattern. PostConversionMain runs the passes in a fixed order: link
 * conversion on the whole document, then user code, entity manager code and paging passes on the
 * document element. Most passes read and rewrite the beginCode and endCode attributes of
 * eventOrSub elements by plain string replacement, so any matching substring is affected, not only
 * whole identifiers. Helpers find a Sub by name, rename reserved action names together with their
 * references in sibling events, and build a new entityManager element.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers.Error;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Architecture.Language.Parser;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Layout;
using Artech.Architecture.Common.Objects.UI;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Entities;
using Artech.Common.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.Types;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects.Actions;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Collections.Helpers;
using Artech.Common.Util.GraphDisplay;
using Artech.Template.Base;
using Artech.Template.Base.Exceptions;
using Artech.Template.Base.ParmMapper;
using Artech.Template.Base.Instantiation;
using Artech.Template.Base.Instantiation.Exceptions;
using Artech.Template.Base.Instantiation.DataManipulation;
using Artech.Template.Base.Instantiation.GXMLIntegration;
using Artech.Template.Base.Instantiation.GXMLIntegration.Entities.Model.Instance;
using Artech.Template.Base.Instantiation.GXMLIntegration.Entities.Model.Structure;
using Artech.Template.Base.Instantiation.GXMLIntegration.Template.Model.Instance;
using Artech.Template.Base.Instantiation.GXMLIntegration.Template.Model.Structure;
using Artech.Template.Base.Instantiation.GXMLIntegration.Util;
using Artech.Template.Base.Instantiation.ProcessHandler;
using Artech.Template.Base.Utils;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helper;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Xml.XPath;
using Artech.Packages.Patterns.UI.Workwith;
using Jalnora.SELDAZO.Common;
using Artech.Common.Security.Windows.Helper;
using Artech.Common.Util.FileManipulation;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Language;
using System.Windows.Forms.Design;
using Artech.Common.DTD;
using Artech.Common.Xml;
using Artech.Common.Util;
using Artech.Common.Services;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // The order of these replacements matters: "RptControlExcel" is handled before
            // "RptControl", because the reverse order would turn it into "ReportExcel" instead of
            // "Export".
            string updatedCode = code.Replace("RptControlExcel", "Export");
            updatedCode = updatedCode.Replace("RptControl", "Report");
            updatedCode = updatedCode.Replace("K2BRefresh", "Refresh");
            updatedCode = updatedCode.Replace("NewControl", "Insert");
            updatedCode = updatedCode.Replace("Grid1", "Grid");
            updatedCode = updatedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            updatedCode = updatedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
            updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");

            // Only a parent whose local name is workWith gets the descriptor rename; code under
            // any other parent keeps K2BPgmDesc.
            if (parentNode.LocalName == "workWith")
            {
                updatedCode = updatedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // Each name in sdtConvertedToDomain that is directly followed by "()" loses the name.
            // For example, with the name Foo, "new Foo()" becomes "new ()".
            foreach (string dom in sdtConvertedToDomain)
            {
                updatedCode = updatedCode.Replace(String.Format("{0}()", dom), "()");
            }
            // Transformations are applied in list order, so a later one can also match text
            // produced by an earlier one.
            foreach (ObjectTransformation objTrans in objectTransformationList)
            {
                updatedCode = updatedCode.Replace(objTrans.OldName, objTrans.NewName);
            }
            // The converter receives the code only after all the fixed and list-driven renames,
            // and it uses the K2BESLogic parser type.
            updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, ParserType.K2BESLogic);


            return updatedCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {

            // The parameter-to-variable pass runs before the tabs pass. Because of this, the
            // SetWebComponent code that the tabs pass copies already has & prefixes on its key
            // names.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(System.Xml.XmlElement documentElement)
        {
            // Each entityManager events element is changed only when it holds both a LoadAllTabs
            // Sub and a SetWebComponent Sub. If LoadAllTabs has no endCode, nothing is merged and
            // SetWebComponent is kept.
            foreach (XmlElement wwNode in documentElement.SelectNodes("//entityManager/events"))
            {
                // The begin code and end code of SetWebComponent are joined directly, with no
                // separator between them.
                string webComponentCode = string.Empty;
                XmlElement refreshEvent = GetSubCodeBySubName("LoadAllTabs", wwNode);
                XmlElement webLoad = GetSubCodeBySubName("SetWebComponent", wwNode);
                if (refreshEvent != null && webLoad != null)
                {
                    if (webLoad.Attributes["beginCode"] != null)
                    {
                        webComponentCode += webLoad.Attributes["beginCode"].Value;
                    }
                    if (webLoad.Attributes["endCode"] != null)
                    {
                        webComponentCode += webLoad.Attributes["endCode"].Value;
                    }
                    if (refreshEvent.Attributes["endCode"] != null)
                    {
                        refreshEvent.Attributes["endCode"].Value = ParseExtendedTabsCode(refreshEvent.Attributes["endCode"].Value, webComponentCode);
                        // The SetWebComponent Sub is removed only after its code has been merged
                        // into the LoadAllTabs end code.
                        webLoad.ParentNode.RemoveChild(webLoad);
                    }
                }
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(System.Xml.XmlElement documentElement)
        {
            // The pass covers both workWith and subWorkWith nodes. A node with no attributes child
            // is skipped.
            foreach (XmlNode ww in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesProps = ww.SelectSingleNode("attributes");
                if (attributesProps != null)
                {
                    XmlElementExtensions.SetProperty(ww, attributesProps , "page");
                    XmlElementExtensions.SetProperty(ww, attributesProps, "pageCount");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(System.Xml.XmlElement documentElement)
        {
            // Every eventOrSub under any entityManager events element has its begin code and end
            // code rewritten, and each attribute is handled only when it is present.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventsNode.Attributes["beginCode"] != null)
                {
                    eventsNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventsNode.Attributes["beginCode"].Value);
                }
                if (eventsNode.Attributes["endCode"] != null)
                {
                    eventsNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventsNode.Attributes["endCode"].Value);

                }

            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // The loop runs once for each primary key attribute of the root level of
            // _mainTransactionObject, and each pass rewrites the whole string again.
            foreach (TransactionAttribute attr in ((TransactionLevel)_mainTransactionObject.Structure.Root).PrimaryKey)
            {
                // Each replacement halves the runs of spaces, so a run of four spaces becomes two
                // and then one. This lets the "For Each Order" patterns below match with a single
                // space.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // First every occurrence gets an & prefix, then doubled && is undone. For a key
                // CustomerId, "CustomerId = &CustomerId" becomes "&CustomerId = &&CustomerId" and
                // then "&CustomerId = &CustomerId".
                value = value.Replace(attr.Name, "&" + attr.Name);
                value = value.Replace("&&" + attr.Name, "&" + attr.Name);
                // An attribute used in a For Each Order clause must stay an attribute, so the
                // prefix is removed again. The four casings are normalised to "For Each Order".
                value = value.Replace("For Each Order &" + attr.Name, "For Each Order " + attr.Name);
                value = value.Replace("for Each Order &" + attr.Name, "For Each Order " + attr.Name);
                value = value.Replace("for each Order &" + attr.Name, "For Each Order " + attr.Name);
                value = value.Replace("For each Order &" + attr.Name, "For Each Order " + attr.Name);
            }
            return value;
        }

        /// <summary>
        ///     Parse generated Tabs code to pattern compliant
        /// </summary>
        ///<param name="loadAllTabsCode"> Load All Tabs Code that will now be used as entityManager endCode</param>
        ///<param name="webComponentCode"> Web Component Code inserted for each tab</param>
        ///<returns>Code with Tab Syntax </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ParseExtendedTabsCode(string loadAllTabsCode,string webComponentCode)
        {
            // This is a substring replacement, so "&TabOptions" also becomes "&Tabs". That is the
            // text the loop below searches for.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            //Code will be split by line so we can locate and iterate the tab section
            string[] codeLines = loadAllTabsCode.Split('\n');
            //Declare collection to store modified code
            BaseCollection<string> newCode;

            newCode = new BaseCollection<string>();
            // The web component code gets the same rename, and Data.Object is pointed at the
            // current tab's WebComponent.
            webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
            // Before every line containing "&Tabs.Add(", three items are inserted: the link, the
            // component type and the whole web component code. With two Add lines, that block
            // appears twice.
            for (int i = 0; i < codeLines.Length; i++)
            {
                if (codeLines[i].Contains("&Tabs.Add("))
                {
                    newCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    newCode.Add(webComponentCode);
                }
                newCode.Add(codeLines[i]);
            }
            // Lines are joined back with "\n", which matches the separator used for the split. Any
            // "\r" at a line end stays with its line.
            return String.Join("\n", newCode.ToArray());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // This returns the first Sub with the given name, or null if there is none. Every
            // eventOrSub child is expected to carry both type and name attributes, because a
            // missing one throws here.
            foreach (XmlElement item in eventsNode.SelectNodes("eventOrSub"))
            {
                if (item.Attributes["type"].Value == "Sub" && item.Attributes["name"].Value == subName)
                {
                    return item;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // A path starting with "//" is evaluated from the document root, so actions anywhere
            // in the document are renamed, not only those under instanceNode.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // The action is renamed first, and then event code under the element that holds
                // this action's actions list is updated to the new name.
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
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode,string oldName, string newName)
        {
            // The grandparent of the action is the element that holds the actions list. Its
            // events/eventOrSub children get oldName replaced wherever it appears as a substring
            // in their begin code or end code.
            foreach (XmlElement evt in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (evt.Attributes["beginCode"] != null)
                {
                    evt.Attributes["beginCode"].Value =
                        evt.Attributes["beginCode"].Value.Replace(oldName, newName);
                }
                if (evt.Attributes["endCode"] != null)
                {
                    evt.Attributes["endCode"].Value =
                        evt.Attributes["endCode"].Value.Replace(oldName, newName);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The element is created in the same document as levelNode but is not attached. The
            // caller has to insert the returned node.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement components = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(components);
            XmlElement general = components.OwnerDocument.CreateElement("general");
            components.AppendChild(general);
            // The attributes are created and appended first, and then given the value "General" by
            // name.
            general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
            general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));
            general.Attributes["code"].Value = "General";
            general.Attributes["description"].Value = "General";
            
            return entityManagerNode;
        }

    }
}
