/*
 * Post-processes an imported pattern instance XML document so that its structure and embedded user
 * code fit the target pattern. PostConversionMain runs a fixed sequence of passes over one
 * XmlDocument, and each pass rewrites it in place. Most passes find elements by XPath, read the
 * beginCode and endCode text of event or sub nodes, and write back text changed by plain string
 * replacement. The entity-manager passes take their key attributes from the root level of the main
 * transaction, and GenerateSingleEntityManager builds a new, detached entityManager skeleton.
 */
using Artech.Architecture.Common.Basic;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Helping;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parser;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Engine;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Converter;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Systems;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Properties;
using GarmeLin.K2B.Common.UI.Helper;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Instances;
using Artech.Packages.Patterns.UI;
using GarmeLin.WorkWithDevices.Custom;
using Artech.Udm.Framework;
using Artech.Common.Framework.Navigation;
using Artech.Common.Framework.Commands.Actions;
using LanviRa.ComponentModel;
using LanviRa.Legacy.Resources;
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Helping.Legacy;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        #region Post Conversion Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Replacements run in sequence on the output of the step before, so the order matters:
            // RptControlExcel must come before RptControl, or "RptControlExcel" would become
            // "ReportExcel" instead of "Export".
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");
            // The PgmDescriptorTextBlock rename applies only when the owning element is a workWith
            // node.
            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }
            // Drops each name listed in sdtConvertedToDomain that comes right before "()". For
            // example, with a listed name Foo, "new Foo()" becomes "new ()".
            foreach (string currentSTDTConversion in sdtConvertedToDomain)
            {
                newCode = newCode.Replace(String.Format("{0}()", currentSTDTConversion), "()");
            }
            // Object renames run after the fixed renames, so they see code that already uses the
            // new control names.
            foreach (ObjectTransformation currentOT in objectTransformationList)
            {
                newCode = newCode.Replace(currentOT.OldName, currentOT.NewName);
            }

            // The final order conversion works on the fully renamed source.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.Source);

            return newCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // The passes share and mutate the same document. Each later pass reads the text the
            // earlier passes left behind.
            this.PostConversionConvertLink(instanceFile);
            this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // Works per events element of an entityManager. The code of its SetWebComponent sub is
            // merged into the LoadAllTabs sub, and then SetWebComponent is removed.
            foreach (XmlElement entityManagerNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsNode = this.GetSubCodeBySubName("LoadAllTabs", entityManagerNode);
                XmlElement webComponentNode = this.GetSubCodeBySubName("SetWebComponent", entityManagerNode);

                if (loadAllTabsNode != null && webComponentNode != null)
                {
                    // SetWebComponent's begin and end code are joined with no separator. A missing
                    // part adds nothing.
                    string webComponentCode = string.Empty;

                    if (webComponentNode["beginCode"] != null)
                        webComponentCode += webComponentNode["beginCode"].InnerText;

                    if (webComponentNode["endCode"] != null)
                        webComponentCode += webComponentNode["endCode"].InnerText;

                    // The merge and the removal happen only when LoadAllTabs has an endCode.
                    // Otherwise SetWebComponent stays and nothing changes. LoadAllTabs beginCode
                    // is never touched.
                    if (loadAllTabsNode["endCode"] != null)
                    {
                        string loadAllTabsCode = this.ParseExtendedTabsCode(loadAllTabsNode["endCode"].InnerText, webComponentCode);
                        loadAllTabsNode["endCode"].InnerText = loadAllTabsCode;
                        entityManagerNode.RemoveChild(webComponentNode);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Nodes with no attributes child are skipped. For the others, the page and pageCount
            // entries are handled in that order.
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = workWithNode.SelectSingleNode("attributes");

                if (attributesNode != null)
                {
                    this.RenameAttributes(workWithNode, attributesNode, "page");
                    this.RenameAttributes(workWithNode, attributesNode, "pageCount");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Each eventOrSub under an entityManager's events has its beginCode and endCode
            // rewritten separately, and a missing part is left absent.
            foreach (XmlElement entityManagerNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (entityManagerNode["beginCode"] != null)
                    entityManagerNode["beginCode"].InnerText = this.ConvertEntityManagerParmAttributeToVariable(entityManagerNode["beginCode"].InnerText);

                if (entityManagerNode["endCode"] != null)
                    entityManagerNode["endCode"].InnerText = this.ConvertEntityManagerParmAttributeToVariable(entityManagerNode["endCode"].InnerText);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Only the primary key attributes of the root transaction level are converted to
            // variables.
            TransactionLevel level = _mainTransactionObject.Structure.Root;

            foreach (TransactionAttribute attribute in level.PrimaryKey)
            {
                // Two passes collapse runs of spaces. For example, four spaces become two and then
                // one, so a split "For Each  Order" can still match the patterns below. This runs
                // again for each key attribute.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Every occurrence of the attribute name gets an & prefix. The For Each Order
                // clauses below then undo this, because an order clause must name the attribute
                // itself. For example, with key CustomerId, "for each Order CustomerId" becomes
                // "for each Order &CustomerId", and then "For Each Order CustomerId". Only the
                // four casings listed are restored, and all of them are written back as "For Each
                // Order".
                value = value.Replace(attribute.Name, String.Format("&{0}", attribute.Name));
                value = value.Replace(String.Format("For Each Order &{0}", attribute.Name), String.Format("For Each Order {0}", attribute.Name));
                value = value.Replace(String.Format("for Each Order &{0}", attribute.Name), String.Format("For Each Order {0}", attribute.Name));
                value = value.Replace(String.Format("for each Order &{0}", attribute.Name), String.Format("For Each Order {0}", attribute.Name));
                value = value.Replace(String.Format("For each Order &{0}", attribute.Name), String.Format("For Each Order {0}", attribute.Name));
            }

            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // &TabOption is renamed to &Tab before the split, so each line already uses the new
            // names.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            string[] loadAllTabsCodeLines = loadAllTabsCode.Split(new char[] { '\n' });
            BaseCollection<string> linesCollection = new BaseCollection<string>();
            // The merged SetWebComponent code becomes the inserted line, with its variable renamed
            // and Data.Object pointed at the tab's web component.
            string newTabToAddLine = webComponentCode.Replace("&TabOption", "&Tab");
            newTabToAddLine = newTabToAddLine.Replace("Data.Object", "&Tab.WebComponent");

            // Before every line that contains "&Tabs.Add(", three lines are inserted that set the
            // link, the component type and the web component on &Tab. For example, "&Tab = new()"
            // followed by "&Tabs.Add(&Tab)" becomes five lines, and the Add line comes last.
            for (int index = 0; index < loadAllTabsCodeLines.Length; index++)
            {
                if (loadAllTabsCodeLines[index].Contains("&Tabs.Add("))
                {
                    linesCollection.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    linesCollection.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    linesCollection.Add(newTabToAddLine);
                }

                // Original lines are kept unchanged. Any trailing '\r' from CRLF input stays on
                // them, because the split and join use only '\n'.
                linesCollection.Add(loadAllTabsCodeLines[index]);
            }

            return String.Join("\n", linesCollection);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Returns the first direct eventOrSub child whose type is exactly "Sub" and whose name
            // matches, with case-sensitive comparison. It returns null when there is none, and
            // callers check for that null.
            foreach (XmlElement eventNode in eventsNode.SelectNodes("eventOrSub"))
                if (eventNode["type"].InnerText == "Sub" &&
                    eventNode["name"].InnerText == subName)
                {
                    return eventNode;
                }

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // Actions are selected by their name attribute, and then their name child element is
            // rewritten with the User prefix. The same old and new names are then replaced in the
            // events of the owning element.
            foreach (XmlNode insertActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
            {
                // The element text changes first, then the event code. The two are independent, so
                // either order gives the same result.
                insertActionNode["name"].InnerText = "UserInsert";

                this.PostConversionEventFixReservedWordsConversionChanged(insertActionNode, "Insert", "UserInsert");
            }

            foreach (XmlNode updateActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
            {
                updateActionNode["name"].InnerText = "UserUpdate";

                this.PostConversionEventFixReservedWordsConversionChanged(updateActionNode, "Update", "UserUpdate");
            }

            foreach (XmlNode deleteActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
            {
                deleteActionNode["name"].InnerText = "UserDelete";

                this.PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Delete", "UserDelete");
            }

            foreach (XmlNode displayActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
            {
                displayActionNode["name"].InnerText = "UserDisplay";

                this.PostConversionEventFixReservedWordsConversionChanged(displayActionNode, "Display", "UserDisplay");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // actionNode's grandparent is the element that holds both actions and events. Every
            // beginCode and endCode under its eventOrSub nodes gets a plain substring replace. For
            // example, "Event 'Insert'" becomes "Event 'UserInsert'".
            foreach (XmlElement subNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (subNode["beginCode"] != null)
                    subNode["beginCode"].InnerText = subNode["beginCode"].InnerText.Replace(oldName, newName);

                if (subNode["endCode"] != null)
                    subNode["endCode"].InnerText = subNode["endCode"].InnerText.Replace(oldName, newName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(System.Xml.XmlNode levelNode)
        {
            // levelNode supplies only the owner document. The new entityManager is not attached
            // anywhere, so the caller must insert the returned element.
            XmlElement entityManagerElement = (XmlElement)levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement newComponentsElement = (XmlElement)levelNode.OwnerDocument.CreateElement("components");
            entityManagerElement.AppendChild(newComponentsElement);
            // The skeleton is entityManager/components/general, with code and description
            // children. Both children are set to "General".
            XmlElement newGeneralElement = (XmlElement)levelNode.OwnerDocument.CreateElement("general");
            newComponentsElement.AppendChild(newGeneralElement);
            newGeneralElement.AppendChild(levelNode.OwnerDocument.CreateElement("code"));
            newGeneralElement.AppendChild(levelNode.OwnerDocument.CreateElement("description"));
            newGeneralElement["code"].InnerText = "General";
            newGeneralElement["description"].InnerText = "General";

            return entityManagerElement;
        }

        #endregion
    }
}
