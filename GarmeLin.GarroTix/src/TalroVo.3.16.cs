/*
 * Rewrites a converted pattern instance XML document in place, mostly by plain text substitution
 * in event code held in the beginCode and endCode attributes of eventOrSub elements.
 * PostConversionMain runs the post-conversion steps in a fixed order over the whole document.
 * PostActionConversionFixReservedWords and GenerateSingleEntityManager are separate entry points.
 * The class also reads state kept elsewhere in it: the primary key of _mainTransactionObject and
 * the names in sdtConvertedToDomain.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.Common;
using System.Xml;
using Artech.Common.XmlHelpers;
using Artech.Genexus.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Windows.Forms;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structures;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // The replacement order matters: "RptControlExcel" must go first, or the following
            // "RptControl" rule would turn it into "ReportExcel".
            string convertedCode = code.Replace("RptControlExcel", "Export");
            convertedCode = convertedCode.Replace("RptControl", "Report");
            convertedCode = convertedCode.Replace("K2BRefresh", "Refresh");
            convertedCode = convertedCode.Replace("NewControl", "Insert");
            convertedCode = convertedCode.Replace("Grid1", "Grid");
            convertedCode = convertedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            convertedCode = convertedCode.Replace("K2BTransaccionContext", "K2BTrnContext");

            // usercontrol name change
            convertedCode = convertedCode.Replace("TopCompoment", "WebComponentTop");
            convertedCode = convertedCode.Replace("BottomCompoment", "WebComponentBottom");

            // The program description rename applies only to code that belongs to a workWith node.
            if (parentNode.LocalName == "workWith")
            {
                convertedCode = convertedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // Each listed name followed by "()" loses its prefix, so "Name()" becomes a bare "()".
            foreach (string domainName in sdtConvertedToDomain)
            {
                convertedCode = convertedCode.Replace($"{domainName}()", "()");
            }

            // Caller-supplied renames run after the fixed renames, in collection order. A later
            // rule can therefore rewrite the output of an earlier one.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                convertedCode = convertedCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }
            // The fully renamed code goes through ConvertCardalSourceToTilo with the K2BESW parser
            // as the last step.
            convertedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(convertedCode, ParserType.K2BESW);
            return convertedCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The link step gets the whole document, while the later steps get its root element.
            // Parm attributes are converted before the SetWebComponent code is merged, so the
            // merged code already carries the "&" prefixes.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsEventNode;
                XmlElement setWebComponentEventNode;
                // Both subs must exist in the same events node. If either is missing, that node is
                // left unchanged.
                if ((loadAllTabsEventNode = GetSubCodeBySubName("LoadAllTabs", eventsNode)) != null
                    && (setWebComponentEventNode = GetSubCodeBySubName("SetWebComponent", eventsNode)) != null)
                {
                    // beginCode and endCode are joined with no separator between them.
                    string webComponentCode = String.Empty;

                    if (setWebComponentEventNode.Attributes["beginCode"] != null)
                        webComponentCode += setWebComponentEventNode.Attributes["beginCode"].Value;

                    if (setWebComponentEventNode.Attributes["endCode"] != null)
                        webComponentCode += setWebComponentEventNode.Attributes["endCode"].Value;

                    // The SetWebComponent sub is removed only when its code was actually merged
                    // into LoadAllTabs' endCode. Otherwise it stays in place.
                    if (loadAllTabsEventNode.Attributes["endCode"] != null)
                    {
                        loadAllTabsEventNode.Attributes["endCode"].Value = ParseExtendedTabsCode(loadAllTabsEventNode.Attributes["endCode"].Value, webComponentCode);
                        eventsNode.RemoveChild(setWebComponentEventNode);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Nodes without an attributes child are skipped. Otherwise "page" is handled first,
            // then "pageCount".
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode;
                if ((attributesNode = workWithNode.SelectSingleNode("attributes")) != null)
                {
                    PostConversionRemoveProperty(workWithNode, attributesNode, "page");
                    PostConversionRemoveProperty(workWithNode, attributesNode, "pageCount");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventNode.Attributes["beginCode"] != null)
                {
                    eventNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventNode.Attributes["beginCode"].Value);
                }

                if (eventNode.Attributes["endCode"] != null)
                {
                    eventNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventNode.Attributes["endCode"].Value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // If the primary key is empty, the loop never runs and the text comes back unchanged,
            // double spaces included.
            foreach (TransactionAttribute attribute in this._mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Each pass halves runs of spaces, so four spaces become two and then one. A run
                // of five ends as two.
                value = value.Replace("  ", " ");//double space to single
                value = value.Replace("  ", " ");//double space to single
                // Every occurrence of the name, even inside a longer word, gets "&". The next line
                // collapses "&&" so names that were already variables keep a single "&". For
                // example, with CustomerId, "&CustomerId" becomes "&&CustomerId" and then
                // "&CustomerId" again.
                value = value.Replace(attribute.Name, "&" + attribute.Name);
                value = value.Replace("&&" + attribute.Name, "&" + attribute.Name);
                // An order clause needs the attribute, not a variable, so the "&" is removed again
                // there. Four casing variants are covered, and all are normalised to "For Each
                // Order".
                value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            string[] DocLines;
            BaseCollection<string> newLoadAllTabsCode;
            string tabOptionReplacedWebComponentCode;

            // This also turns "&TabOptions.Add(" into "&Tabs.Add(", which the loop below detects.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // Splitting on '\n' leaves any '\r' at the end of each line. Joining with "\n" then
            // restores the original line breaks.
            DocLines = loadAllTabsCode.Split('\n');
            newLoadAllTabsCode = new BaseCollection<string>();
            tabOptionReplacedWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // "Data.Object" in the web component code is pointed at the current tab's
            // WebComponent.
            tabOptionReplacedWebComponentCode = tabOptionReplacedWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");
            for (int i = 0; i < DocLines.Length; i++)
            {
                // Before each Add line, three lines are inserted: the link, the component type and
                // the whole web component code. For example, "&Tab = new()" followed by
                // "&Tabs.Add(&Tab)" becomes the first line, the three inserted lines, then the Add
                // line. With several Add lines, the code is repeated once per line.
                if (DocLines[i].Contains("&Tabs.Add("))
                {
                    newLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newLoadAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    newLoadAllTabsCode.Add(tabOptionReplacedWebComponentCode);
                }
                newLoadAllTabsCode.Add(DocLines[i]);
            }

            return String.Join("\n", newLoadAllTabsCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            XmlElement returnElement = null;
            foreach (XmlElement child in eventsNode.SelectNodes("eventOrSub"))
            {
                // Every eventOrSub is expected to carry type and name attributes. Matching is
                // exact and case-sensitive, and the first match wins. The result is null when
                // nothing matches.
                if (!child.Attributes["type"].Value.Equals("Sub"))
                {
                    continue;
                }
                if (child.Attributes["name"].Value.Equals(subName))
                {
                    returnElement = child;
                    break;
                }
            }
            return returnElement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // An XPath starting with "//" searches the whole owner document, not just
            // instanceNode's subtree.
            foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                // The action is renamed first, and then the same rename is applied to the event
                // code of the element that owns the actions list.
                action.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(action, "Insert", "UserInsert");
            }
            foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                action.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(action, "Update", "UserUpdate");
            }
            foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                action.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(action, "Delete", "UserDelete");
            }
            foreach (XmlNode action in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                action.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(action, "Display", "UserDisplay");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // The grandparent is the element that contains the actions list, and its
            // events/eventOrSub children are edited. The replacement is a plain substring
            // replacement, so "InsertRow" would become "UserInsertRow".
            foreach (XmlElement event_node in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (event_node.Attributes["beginCode"] != null)
                {
                    event_node.Attributes["beginCode"].Value = event_node.Attributes["beginCode"].Value.Replace(oldName, newName);
                }
                if (event_node.Attributes["endCode"] != null)
                {
                    event_node.Attributes["endCode"].Value = event_node.Attributes["endCode"].Value.Replace(oldName, newName);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The elements are created in levelNode's document but are never attached. The caller
            // must insert the returned element. The result has the shape
            // entityManager/components/general, with code and description both set to "General".
            XmlNode entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsElement = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsElement);
            XmlElement generalElement = (XmlElement)componentsElement.OwnerDocument.CreateElement("general");
            componentsElement.AppendChild(generalElement);
            generalElement.Attributes.Append(generalElement.OwnerDocument.CreateAttribute("code"));
            generalElement.Attributes.Append(generalElement.OwnerDocument.CreateAttribute("description"));
            generalElement.Attributes["code"].Value = "General";
            generalElement.Attributes["description"].Value = "General";
            return (XmlElement)entityManagerNode;
        }

    }
}
