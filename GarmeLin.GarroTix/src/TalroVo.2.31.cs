/*
 * Rewrites a pattern instance XML document after conversion, editing element attributes and the
 * code strings held in beginCode and endCode attributes. PostConversionMain is the entry point and
 * runs the rewrites in a fixed order: link conversion, global user code update, primary key names
 * in entity manager code becoming variables, the SetWebComponent sub being folded into
 * LoadAllTabs, and page properties being added to work-with nodes. The key rewrite reads the
 * primary key of _mainTransactionObject, so that object must be set before it runs. The remaining
 * public helpers rename reserved action names, build an empty entity manager element and rename
 * TrnMode parameters, and each is called on its own.
 */
#region  Using Directives

using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Win.SectionDescriptorFramework;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Controls.Gui.BasePatternWinUI;
using Jalnora.SELDAZO.Common.Objects.Gui.BasePatternWinUI;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Patterns.GenerationLevel;
using Jalnora.SELDAZO.Common.Controls.Gui;
using Jalnora.SELDAZO.Common.Objects.Gui;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Migration;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Patterns;
using Jalnora.SELDAZO.Common.Objects.Instance;
using Jalnora.SELDAZO.Common.Controls.Instance;
using Jalnora.SELDAZO.Common.SectionControls;
using Jalnora.SELDAZO.Common.Patterns.Migration;
using Component = Jalnora.SELDAZO.Common.Objects.Instance.Component;

#endregion

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Order matters here: the key-to-variable pass runs before the tabs merge, so
        /// SetWebComponent code moved into LoadAllTabs has already had its key names turned into
        /// variables. The document is changed in place.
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

        /// <summary>
        /// For each entity manager events element holding both a LoadAllTabs and a SetWebComponent
        /// sub, merges the web component code into the endCode of LoadAllTabs and deletes the
        /// SetWebComponent sub. An events element missing either sub is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            foreach (XmlElement entityManagerEventsElement in documentElement.SelectNodes("//entityManager/events"))
            {                
                XmlElement loadAllTabsSubCodeElement = GetSubCodeBySubName("LoadAllTabs", entityManagerEventsElement);                          
                XmlElement webComponentSubCodeElement = GetSubCodeBySubName("SetWebComponent", entityManagerEventsElement);                

				if (webComponentSubCodeElement == null)
                    continue;
      
                if (loadAllTabsSubCodeElement == null)
                    continue;

                string loadAllTabsExtendedCode, webComponentExtendedCode;               

                // beginCode and endCode are joined with no separator between them. Either may be
                // absent, and the result is an empty string when both are.
                webComponentExtendedCode = string.Empty;
                if (webComponentSubCodeElement.Attributes["beginCode"] != null)
                   webComponentExtendedCode += webComponentSubCodeElement.Attributes["beginCode"].Value;
                if (webComponentSubCodeElement.Attributes["endCode"] != null)
                    webComponentExtendedCode += webComponentSubCodeElement.Attributes["endCode"].Value;

                // This is checked after the web component code is read but before anything
                // changes, so when LoadAllTabs has no endCode, the SetWebComponent sub is kept.
                if (loadAllTabsSubCodeElement.Attributes["endCode"] == null)
                    continue;

                loadAllTabsExtendedCode = ParseExtendedTabsCode(loadAllTabsSubCodeElement.Attributes["endCode"].Value, webComponentExtendedCode);
                loadAllTabsSubCodeElement.Attributes["endCode"].Value = loadAllTabsExtendedCode;
               
                // The loop walks events elements rather than their children, so removing this
                // child does not disturb the iteration.
                entityManagerEventsElement.RemoveChild(webComponentSubCodeElement);
            }

        }

        /// <summary>
        /// Adds page and pageCount custom properties through AddCustomProperty to every workWith
        /// and subWorkWith element at any depth. Elements without a direct attributes child are
        /// skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            foreach (XmlNode transactionNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = (XmlNode)transactionNode.SelectSingleNode("attributes");

                if (attributesNode == null)
                    continue;

                AddCustomProperty(transactionNode, attributesNode, "page");

                AddCustomProperty(transactionNode, attributesNode, "pageCount");
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // The beginCode and endCode of each entity manager event and sub are rewritten
            // independently, and absent attributes are skipped.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode.Attributes["beginCode"].Value);
                }

                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSubNode.Attributes["endCode"].Value);
                }
            }
        }

        /// <summary>
        /// Turns each primary key name of the main transaction into a variable reference in a code
        /// string, except directly after "For Each Order". With no key attributes, the string is
        /// returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes shrink runs of up to four spaces to one (four become two, then one).
                // This lets the "For Each Order" patterns below, which expect a single space,
                // match.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Whole-identifier replace: each standalone occurrence of the key name that is not
                // already a variable gets an ampersand; longer identifiers are left as they are.
                value = Regex.Replace(value, @"(?<![\w&])" + Regex.Escape(attribute.Name) + @"(?!\w)", "&" + attribute.Name);
                // Removes the ampersand again in the ordering clause and normalizes the four
                // listed casings to "For Each Order". Example with key CustomerId: "For Each Order
                // CustomerId where CustomerId = 1" becomes "For Each Order CustomerId where
                // &CustomerId = 1".
                value = value.Replace("For Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for Each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("for each Order &" + attribute.Name, "For Each Order " + attribute.Name);
                value = value.Replace("For each Order &" + attribute.Name, "For Each Order " + attribute.Name);
            }

            return value;

        }

        /// <summary>
        /// Rewrites LoadAllTabs code line by line and inserts the web component setup before each
        /// line that adds a tab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            //Parse LoadAllTabCode from Main
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            // The previous replace also turns "&TabOptions" into "&Tabs", which produces the
            // "&Tabs.Add(" text the loop looks for. This line shortens the item constructor to
            // new().
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // The code is split on '\n' only, so a trailing '\r' stays on its line and survives
            // the join.
            string[] loadAllTabsCodeByParameters = loadAllTabsCode.Split('\n');

            BaseCollection<string> loadAllTabsCodeNewCode = new BaseCollection<string>();

            string tempWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // The same web component block is reused for every tab that is added.
            tempWebComponentCode = tempWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < loadAllTabsCodeByParameters.Length; i++)
            {
                // Example: "&TabOption = new TabOptions.TabOptionsItem()" followed by
                // "&TabOptions.Add(&TabOption)" becomes "&Tab = new()", then the Link,
                // ComponentType and web component lines, then "&Tabs.Add(&Tab)". An empty web
                // component string still inserts an empty line.
                if (loadAllTabsCodeByParameters[i].Contains("&Tabs.Add("))
                {
                    loadAllTabsCodeNewCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    loadAllTabsCodeNewCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    loadAllTabsCodeNewCode.Add(tempWebComponentCode);
                }
                loadAllTabsCodeNewCode.Add(loadAllTabsCodeByParameters[i]);
            }


            loadAllTabsCode = string.Join("\n", loadAllTabsCodeNewCode);

            return loadAllTabsCode;
        }

        /// <summary>
        /// Returns the first direct eventOrSub child whose type is "Sub" and whose name matches, or
        /// null. Every child it checks needs type and name attributes, because a missing one makes
        /// .Value throw NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSubNode.Attributes["type"].Value == "Sub" && eventOrSubNode.Attributes["name"].Value == subName)
                {
                    return (XmlElement)eventOrSubNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Renames actions named Delete, Insert, Update or Display anywhere in the instance to the
        /// same name with a "User" prefix. It also rewrites references to them in the events of
        /// each action's grandparent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                // Renamed one action at a time. The code rewrite below only replaces "Delete"
                // as a standalone name, not inside longer identifiers or as a property.
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }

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

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }

        /// <summary>
        /// Rewrites oldName to newName in the beginCode and endCode of every eventOrSub under the
        /// events child of the action's grandparent. Occurrences preceded by '&amp;' are variables
        /// and are left as they are. Repeating the rewrite for another action of the same name
        /// changes nothing, because "UserDelete" has a word character before "Delete" and is not
        /// matched again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            foreach (XmlElement eventOrSubNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                    eventOrSubNode.Attributes["beginCode"].Value = Regex.Replace(eventOrSubNode.Attributes["beginCode"].Value, @"(?<![\w&.])" + Regex.Escape(oldName) + @"(?!\w)", newName);

                if (eventOrSubNode.Attributes["endCode"] != null)
                    eventOrSubNode.Attributes["endCode"].Value = Regex.Replace(eventOrSubNode.Attributes["endCode"].Value, @"(?<![\w&.])" + Regex.Escape(oldName) + @"(?!\w)", newName);

            }

        }

        /// <summary>
        /// Builds a detached entityManager element with one components/general child whose code and
        /// description are "General". levelNode only supplies the owner document, so the caller
        /// must insert the returned element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManagerNode = (XmlElement) levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = (XmlElement) entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);
            XmlElement generalComponentNode = (XmlElement) componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalComponentNode);
            generalComponentNode.Attributes.Append(generalComponentNode.OwnerDocument.CreateAttribute("code"));
            generalComponentNode.Attributes.Append(generalComponentNode.OwnerDocument.CreateAttribute("description"));
            generalComponentNode.Attributes["code"].Value = "General";
            generalComponentNode.Attributes["description"].Value = "General";
            return (XmlElement) entityManagerNode;
        }

        /// <summary>
        /// Prefixes TrnMode references in the name of every parameter element, so "TrnMode.Insert"
        /// becomes "K2BTrnMode.Insert". Each parameter needs a name attribute. A second pass would
        /// prefix again, because "K2BTrnMode." still contains "TrnMode.".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (parameterNode.Attributes["name"].Value.Contains("TrnMode."))
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }
    }
}
