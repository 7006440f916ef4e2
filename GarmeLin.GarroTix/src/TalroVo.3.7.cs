/*
 * Rewrites a pattern instance XML document after conversion, working mostly on the event code
 * stored as text in the beginCode and endCode children of eventOrSub elements. PostConversionMain
 * runs the post-conversion steps in a fixed order on one document, changing it in place. The steps
 * rename controls and subs, turn primary key attribute names into "&" variables, fold the entity
 * manager's SetWebComponent sub into LoadAllTabs, rename reserved action names, and move paging
 * attributes. The steps read two pieces of class state: the primary key of _mainTransactionObject
 * and the name list sdtConvertedToDomain.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Writer.CodeDom;
using Artech.Architecture.Language.Writer;
using Artech.Architecture.Language.Writer.Traverser;
using Artech.Template.Base.Util;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Architecture.Language.Visitor;
using Artech.Architecture.Language.Traverser;
using Artech.Architecture.Language.Traverser.Custom;
using Artech.Architecture.Language.Traverser.Block.Custom;
using Artech.Architecture.UI.Framework.Services;



namespace GarmeLin.GarroTix
{
     class TalroVo : PatternImportHelper
    {  
        
         

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Replace is an ordinal, case-sensitive substring match, not a whole-word match, so
            // the order matters. "RptControlExcel" has to be handled before "RptControl", or it
            // would turn into "ReportExcel" instead of "Export".
            string codeC = code.Replace("RptControlExcel", "Export");
            codeC = codeC.Replace("RptControl", "Report");
            codeC = codeC.Replace("K2BRefresh", "Refresh");
            codeC = codeC.Replace("NewControl", "Insert");
            codeC = codeC.Replace("Grid1", "Grid");
            codeC = codeC.Replace("PK2BLoadGridState", "K2BLoadGridState");
            codeC = codeC.Replace("K2BTransaccionContext", "K2BTrnContext");
            codeC = codeC.Replace("TopCompoment", "WebComponentTop");
            codeC = codeC.Replace("BottomCompoment", "WebComponentBottom");

            // The descriptor rename applies only when the code belongs to a workWith node.
            if (parentNode.LocalName.Equals("workWith"))
            {
                //Replace workwin Main Code
                codeC = codeC.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }


            // For each name X in sdtConvertedToDomain, the text "X()" becomes "()", so "new X()"
            // ends up as "new ()".
            foreach (string sdtName in sdtConvertedToDomain)
            {
                codeC = codeC.Replace(string.Format("{0}()", sdtName), "()");
            }
            
            // Transformations are applied in list order, so each entry sees the text left by the
            // earlier ones.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                codeC = codeC.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            codeC = ToEvo3OrderConverter.ConvertCardalSourceToTilo(codeC, ParserType.K2BWorkWithDevices);
            return codeC;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The parameter-to-variable step runs before the extended-tabs merge, so
            // SetWebComponent code is already converted when it is copied into LoadAllTabs.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            var entityManagerEventsNodes = documentElement.SelectNodes("//entityManager/events");

            foreach (XmlElement entityManagerEventsNode in entityManagerEventsNodes)
            {
                XmlElement loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", entityManagerEventsNode);
                XmlElement webComponentSub = GetSubCodeBySubName("SetWebComponent", entityManagerEventsNode);
                // Both subs are required; if either is missing, that events block is left
                // unchanged.
                if (loadAllTabsSub == null || webComponentSub == null)
                {
                    continue;
                }

                // The SetWebComponent code is its beginCode followed directly by its endCode, with
                // no separator added between them.
                string loadAllTabsCode = string.Empty;
                if (webComponentSub.SelectSingleNode("beginCode") != null)
                {
                    loadAllTabsCode += webComponentSub.SelectSingleNode("beginCode").InnerText;
                }

                if (webComponentSub.SelectSingleNode("endCode") != null)
                {
                    loadAllTabsCode += webComponentSub.SelectSingleNode("endCode").InnerText;
                }

                // The merge happens only when LoadAllTabs has an endCode. Only then is
                // SetWebComponent removed, and the beginCode of LoadAllTabs is never touched.
                if (loadAllTabsSub.SelectSingleNode("endCode") != null)
                {
                    string webComponentCode = ParseExtendedTabsCode(loadAllTabsSub.SelectSingleNode("endCode").InnerText, loadAllTabsCode);

                    loadAllTabsSub.SelectSingleNode("endCode").InnerText = webComponentCode;
                    entityManagerEventsNode.RemoveChild(webComponentSub);
                }
                
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Paging is converted on every workWith and subWorkWith node in the document. Levels
            // with no direct "attributes" child are skipped.
            var levelNodes = documentElement.SelectNodes("//workWith | //subWorkWith");

            foreach (XmlNode levelNode in  levelNodes)
            {
                XmlNode toRemove = levelNode["attributes"];
                if (toRemove == null)
                {
                    continue;
                }
                ConvertPageAttribute(levelNode, toRemove, "page");
                ConvertPageAttribute(levelNode, toRemove, "pageCount");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // beginCode and endCode are converted independently, and a missing one is simply
            // skipped.
            var entityManagerEventsNodes = documentElement.SelectNodes("//entityManager/events/eventOrSub");

            foreach (XmlElement entityManagerEventNode in entityManagerEventsNodes)
            {
                if (entityManagerEventNode.SelectSingleNode("beginCode") != null)
                {
                    entityManagerEventNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(entityManagerEventNode.SelectSingleNode("beginCode").InnerText);
                }

                if (entityManagerEventNode.SelectSingleNode("endCode") != null)
                {
                    entityManagerEventNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(entityManagerEventNode.SelectSingleNode("endCode").InnerText);

                }

            }        
        }


        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes shrink a run of up to four spaces to a single space, which lets the
                // "For Each Order " patterns below match. The passes repeat for every key
                // attribute.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Every occurrence of the name gets an "&" prefix, and the next line undoes the
                // doubling for names that were already variables. For example, with key
                // CustomerId, "CustomerId = 1" becomes "&CustomerId = 1", and "&CustomerId" goes
                // to "&&CustomerId" and back to "&CustomerId".
                value = value.Replace(attribute.Name, "&" + attribute.Name);
                value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);

                // Order clauses must keep the attribute itself, so these four casings get their
                // "&" removed and are normalized to "For Each Order ". Any other casing keeps the
                // prefix.
                value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
            }
            return value;
        }





        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // This rename also turns "&TabOptions" into "&Tabs", which is why the loop below looks
            // for "&Tabs.Add(".
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Lines are split on '\n' only, so any '\r' stays at the end of its line. Joining with
            // '\n' therefore gives back the original line breaks.
            string[] lines = loadAllTabsCode.Split(new char[] { '\n' });

            BaseCollection<string> webComponentCodeBC = new BaseCollection<string>();
            // The web component code receives the same variable rename, and "Data.Object" is
            // pointed at the tab's WebComponent property.
            string codeToAdd = webComponentCode.Replace("&TabOption", "&Tab");
            codeToAdd = codeToAdd.Replace("Data.Object", "&Tab.WebComponent");

            foreach (string line in lines)
            {
                // Before each line that adds a tab, the link, the component type and the web
                // component code are inserted, so these properties are set before the Add. With
                // two Add lines, the block is inserted twice.
                if (line.Contains("&Tabs.Add("))
                {
                    webComponentCodeBC.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    webComponentCodeBC.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    webComponentCodeBC.Add(codeToAdd);
                }
                webComponentCodeBC.Add(line);
            }

            return string.Join("\n", webComponentCodeBC);
        
        }
   

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // The first direct eventOrSub child whose type text is "Sub" and whose name equals
            // subName (case-sensitive) is returned, or null if there is none. Each eventOrSub is
            // expected to have both type and name children.
            foreach (XmlElement loadAllTabsNode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (loadAllTabsNode.SelectNodes("type")[0].InnerText.Equals("Sub"))
                {
                    if (loadAllTabsNode.SelectNodes("name")[0].InnerText.Equals(subName))
                    {
                        return loadAllTabsNode;
                    }
                }
            }

            return null;
        }


        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // Each action named Delete, Display, Insert or Update gets a "User" prefix. A "name"
            // child element takes precedence over the name attribute when one exists. The level's
            // event code is then rewritten to use the new name.
            foreach (XmlNode attNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                (attNode.SelectSingleNode("name") ?? attNode.Attributes["name"]).InnerText = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(attNode, "Delete", "UserDelete");
            }

            foreach (XmlNode attNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                (attNode.SelectSingleNode("name") ?? attNode.Attributes["name"]).InnerText = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(attNode, "Display", "UserDisplay");
            }

            foreach (XmlNode attNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                (attNode.SelectSingleNode("name") ?? attNode.Attributes["name"]).InnerText = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(attNode, "Insert", "UserInsert");
            }

            foreach (XmlNode attNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                (attNode.SelectSingleNode("name") ?? attNode.Attributes["name"]).InnerText = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(attNode, "Update", "UserUpdate");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode,string oldName,string newName)
        {
            // The action's parent is the actions element, and that element's parent is the level
            // whose events are searched. The rename is a plain substring replace over beginCode
            // and endCode.
            foreach (XmlElement actCodeXml in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (actCodeXml.SelectSingleNode("beginCode") != null)
                    actCodeXml.SelectSingleNode("beginCode").InnerText = actCodeXml.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
                if (actCodeXml.SelectSingleNode("endCode") != null)
                    actCodeXml.SelectSingleNode("endCode").InnerText = actCodeXml.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The element is created in the level's document but is not attached to it, so the
            // caller must append it. It is returned as entityManager/components/general, with code
            // and description both set to "General".
            var entityManager = levelNode.OwnerDocument.CreateElement("entityManager");

            //Inicializa partes del ENTITY MANAGER campos GENERAL con la descripcion y el code que no está
            var componentParts = entityManager.OwnerDocument.CreateElement("components");
            entityManager.AppendChild(componentParts);

            var entityGeneralPart = componentParts.OwnerDocument.CreateElement("general");
            componentParts.AppendChild(entityGeneralPart);

            
            entityGeneralPart.AppendChild(entityGeneralPart.OwnerDocument.CreateElement("code"));
            entityGeneralPart.AppendChild(entityGeneralPart.OwnerDocument.CreateElement("description"));

            entityGeneralPart["code"].InnerText = "General";
            entityGeneralPart["description"].InnerText = "General";

            return (XmlElement)entityManager;
        }
    }
}
