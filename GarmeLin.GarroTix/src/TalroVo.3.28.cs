/*
 * Rewrites an XML pattern instance after conversion so that the code and elements stored in it
 * follow newer naming and structure. PostConversionMain is the entry point for a whole document.
 * It runs link conversion, then the user-code update, then three passes over entityManager and
 * workWith nodes, in that order. Most passes edit code text in place inside the beginCode and
 * endCode attributes of eventOrSub elements, using plain string replacement. The class also reads
 * the instance field sdtConvertedToDomain and _mainTransactionObject, and the renaming of reserved
 * action names and the creation of an empty entityManager element are separate public entry
 * points.
 */
using System;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Editor;
using Jalnora.Common.Framework.KB;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework.Links;

using Jalnora.Architecture.Language.Parser;
using Jalnora.Language.Symbols;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects.WorkWith;

using GarmeLin.SELDAZO.Common;
using System.Linq;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Stateless apart from what it inherits from PatternImportHelper. Each method edits the
    /// XmlDocument it is given in place.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Order matters: "RptControlExcel" must be replaced before "RptControl". Otherwise
            // "RptControlExcel" would first become "ReportExcel" and never reach "Export".
            string updatedCode = code.Replace("RptControlExcel", "Export");
             updatedCode = updatedCode.Replace("RptControl", "Report");
             updatedCode = updatedCode.Replace("SELDAZORefresh", "Refresh");
             updatedCode = updatedCode.Replace("NewControl", "Insert");
             updatedCode = updatedCode.Replace("Grid1", "Grid");
             updatedCode = updatedCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
             updatedCode = updatedCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
             updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
             updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");
            // This rename applies only when the code belongs to a workWith element, not to other
            // parent kinds.
            if (parentNode.LocalName == "workWith")
            {
                updatedCode = updatedCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

             // For each name in sdtConvertedToDomain, a call such as "Foo()" loses its name prefix
             // and becomes "()".
             foreach (var attributeName in sdtConvertedToDomain)
             {
                updatedCode = updatedCode.Replace(string.Format("{0}()", attributeName), "()");
            }
            
            // The caller's transformations run after the fixed renames above, so each OldName must
            // match the text as it reads after those renames.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                updatedCode = updatedCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            // The last step passes the fully renamed text through ToEvo3OrderConverter with the
            // Cardinal parser type, and its output is the method's result.
            updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, ParserType.Cardinal);

            return updatedCode;
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Order matters. The parameter-to-variable pass runs before the extended-tabs merge,
            // so SetWebComponent code is already converted when it is copied into LoadAllTabs.
            this.PostConversionConvertLink(instanceFile);
            this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // The leading "//" makes the search cover the whole document. Each entityManager
            // events node is handled on its own.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                XmlElement setWebComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
                // An events node is left untouched unless both subs exist and LoadAllTabs has an
                // endCode.
                if (loadAllTabsNode == null)
                    continue;
                if (setWebComponentNode == null)
                    continue;

                string loadAllTabsCode = string.Empty;

                // The begin and end code of SetWebComponent are joined directly, with no separator
                // added. A missing attribute contributes nothing.
                if (setWebComponentNode.Attributes["beginCode"] != null)
                    loadAllTabsCode += setWebComponentNode.Attributes["beginCode"].Value;

                if (setWebComponentNode.Attributes["endCode"] != null)
                    loadAllTabsCode += setWebComponentNode.Attributes["endCode"].Value;

                if (loadAllTabsNode.Attributes["endCode"] == null)
                    continue;

                string extenedtTabCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, loadAllTabsCode);

                loadAllTabsNode.Attributes["endCode"].Value = extenedtTabCode;

                // Once its code has been merged into LoadAllTabs, the SetWebComponent sub is
                // removed so the code is not kept twice.
                eventsNode.RemoveChild(setWebComponentNode);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Each workWith or subWorkWith node that has an attributes child gets "page" and then
            // "pageCount" converted. Nodes without that child are skipped.
            foreach (XmlNode workwithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = workwithNode.SelectSingleNode("attributes");
                if (attributesNode == null)
                    continue;
                ConvertPagingPropertyReference(workwithNode, attributesNode, "page");
                ConvertPagingPropertyReference(workwithNode, attributesNode, "pageCount");
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Each eventOrSub under an entityManager has its endCode and beginCode rewritten
            // independently. A missing attribute is simply skipped.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode.Attributes["endCode"].Value);
                }
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode.Attributes["beginCode"].Value);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Runs once per primary-key attribute of the main transaction's root level, so every
            // key name gets the same treatment.
            foreach (TransactionAttribute primaryKeyReference in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes halve space runs twice: three spaces become two and then one, so runs
                // of up to four spaces shrink to a single space. This lets the "For Each Order"
                // patterns below match.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Turns each key-name reference into a variable reference. For example, with key
                // "CustId", "&x = CustId" becomes "&x = &CustId".
                value = value.Replace(primaryKeyReference.Name, "&" + primaryKeyReference.Name);
                // Undoes the prefix inside order clauses and normalizes their casing. For example,
                // "for Each Order CustId" becomes "for Each Order &CustId" above, and this line
                // group turns it back into "For Each Order CustId".
                value = value.Replace("For Each Order &" + primaryKeyReference.Name, "For Each Order " + primaryKeyReference.Name);
                value = value.Replace("for Each Order &" + primaryKeyReference.Name, "For Each Order " + primaryKeyReference.Name);
                value = value.Replace("for each Order &" + primaryKeyReference.Name, "For Each Order " + primaryKeyReference.Name);
                value = value.Replace("For each Order &" + primaryKeyReference.Name, "For Each Order " + primaryKeyReference.Name);
            }
            return value;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // Because "&TabOption" is a prefix of "&TabOptions", a line such as
            // "&TabOptions.Add(&TabOption)" becomes "&Tabs.Add(&Tab)", which the check below then
            // recognizes.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // Lines are split on '\n' only, so any '\r' stays at the end of each piece and
            // survives the join below.
            string[] loadAllTabsSplit = loadAllTabsCode.Split('\n');
            BaseCollection<string> parsedCode = new BaseCollection<string>();
            string workingCode = webComponentCode.Replace("&TabOption", "&Tab");
            // References to "Data.Object" in the merged SetWebComponent code are redirected to the
            // tab's WebComponent.
            workingCode = workingCode.Replace("Data.Object", "&Tab.WebComponent");
            for (int i = 0; i < loadAllTabsSplit.Length; i++)
            {
                // Before every line that adds a tab, three entries are inserted: the link
                // placeholder, the component type and the whole working code. With two Add lines,
                // the working code therefore appears twice.
                if (loadAllTabsSplit[i].Contains("&Tabs.Add("))
                {
                    parsedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    parsedCode.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
                    parsedCode.Add(workingCode);
                }
                parsedCode.Add(loadAllTabsSplit[i]);
            }
            return string.Join("\n", parsedCode);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Returns the first eventOrSub child whose type is "Sub" and whose name matches
            // exactly. Events and subs with other names are passed over, and null is returned when
            // none match.
            foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSubNode.GetAttribute("type") != "Sub")
                    continue;
                if (eventOrSubNode.GetAttribute("name") != subName)
                    continue;

                return eventOrSubNode;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // The leading "//" searches the whole owning document, not just instanceNode. Each of
            // the four reserved names is renamed with a "User" prefix in a separate pass.
            XmlNodeList actionNodeList = instanceNode.SelectNodes(@"//actions/action[@name=""Update""]");
            foreach (XmlNode actionNode in actionNodeList)
            {
                actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }
            actionNodeList = instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]");
            foreach (XmlNode actionNode in actionNodeList)
            {
                actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }
            actionNodeList = instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]");
            foreach (XmlNode actionNode in actionNodeList)
            {
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }
            actionNodeList = instanceNode.SelectNodes(@"//actions/action[@name=""Display""]");
            foreach (XmlNode actionNode in actionNodeList)
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // Goes from action to actions to their container, then rewrites every eventOrSub under
            // that container's events. The replacement is plain text, so every occurrence of
            // oldName in the code changes, including ones inside longer words.
            foreach (XmlElement eventOrSubNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = eventOrSubNode.Attributes["endCode"].Value.Replace(oldName, newName);
                }
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = eventOrSubNode.Attributes["beginCode"].Value.Replace(oldName, newName);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // levelNode supplies only the owning document. The new element is not attached
            // anywhere, so the caller must append it.
            XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement components = entityManager.OwnerDocument.CreateElement("components");
            entityManager.AppendChild(components);
            XmlElement general = components.OwnerDocument.CreateElement("general");
            components.AppendChild(general);
            // Builds entityManager, then components, then general, where general has code and
            // description both set to "General".
            general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
            general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));
            general.Attributes["code"].Value = "General";
            general.Attributes["description"].Value = "General";
            return entityManager;
        }
    }
}
