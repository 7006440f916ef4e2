/*
 * Rewrites a pattern instance XML document in place after a conversion step. PostConversionMain
 * runs five passes in a fixed order over one document. The passes rename action names and
 * parameter values and rewrite the beginCode and endCode attributes of eventOrSub elements. The
 * tab pass moves the SetWebComponent sub's code into the LoadAllTabs sub, and primary-key
 * attribute names in entity manager code become variables.
 * ConvertEntityManagerParmAttributeToVariable reads _mainTransactionObject, so that field must be
 * set before the passes run, and GenerateSingleEntityManager builds a detached default
 * entityManager element.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Definition;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Environment.Platforms;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers.StaticEnvironments;
using Artech.Common.Helpers.Structure;
using Artech.Common.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.SpecificObjects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Variables;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Logger = Artech.Common.Diagnostics.Logger;
using Artech.Architecture.Common.Objects.Exportable;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Preferences;
using Jalnora.SELDAZO.Common.Pages.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.Common.ObjectDesigner.Controls;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Categories;
namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Every method here works on XmlDocument nodes, changing them in place or returning a
    /// rewritten string or a new element.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        //ENTITY-MANAGER POST CONVERSION

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            this.PostConversionConvertLink(instanceFile);
            this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            // This pass runs before the tab pass on the next line, so the SetWebComponent code
            // already has its primary-key names rewritten when it is copied into LoadAllTabs.
            this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement loadAllTabsSub;
            XmlElement webComponentSub;
            string loadAllTabsCode;
            string newCode;

            // For each entityManager events element, the SetWebComponent sub's code is merged into
            // the LoadAllTabs sub and the SetWebComponent sub is then removed. If either sub is
            // missing, or LoadAllTabs has no endCode, nothing changes and SetWebComponent is kept.
            foreach (XmlElement rootNode in documentElement.SelectNodes("//entityManager/events"))
            {
                loadAllTabsSub = null;
                webComponentSub = null;
                loadAllTabsCode = string.Empty;

                loadAllTabsSub = GetSubCodeBySubName("LoadAllTabs", rootNode);
                if (loadAllTabsSub == null) continue;

                webComponentSub = GetSubCodeBySubName("SetWebComponent", rootNode);
                if (webComponentSub == null) continue;

                // beginCode and endCode are joined with no separator, so a beginCode of "A" and an
                // endCode of "B" give "AB".
                if (webComponentSub.Attributes["beginCode"] != null)
                {
                    loadAllTabsCode = (string)webComponentSub.Attributes["beginCode"].Value;
                }
                if (webComponentSub.Attributes["endCode"] != null)
                {
                    loadAllTabsCode += (string)webComponentSub.Attributes["endCode"].Value;
                }

                // The check comes before any change, so a skipped events element is left exactly
                // as it was.
                if (loadAllTabsSub.Attributes["endCode"] == null) continue;

                newCode = ParseExtendedTabsCode((string)loadAllTabsSub.Attributes["endCode"].Value, loadAllTabsCode);
                loadAllTabsSub.Attributes["endCode"].Value = newCode;
                // The sub is removed only after its code has been copied into LoadAllTabs.
                rootNode.RemoveChild(webComponentSub);
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributesElement;
            // The indexer returns the first child element named "attributes". Elements without one
            // are skipped.
            foreach (XmlNode workWithElement in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                attributesElement = null;
                attributesElement = workWithElement["attributes"];
                if (attributesElement != null)
                {
                    UpdatePagingCountAttribute(workWithElement, attributesElement, "page");
                    UpdatePagingCountAttribute(workWithElement, attributesElement, "pageCount");
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Only eventOrSub elements under entityManager/events are rewritten. Each code
            // attribute is handled only if it is present.
            foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventOrSubNode.Attributes["beginCode"] != null)
                {
                    eventOrSubNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable((string)eventOrSubNode.Attributes["beginCode"].Value);
                }
                if (eventOrSubNode.Attributes["endCode"] != null)
                {
                    eventOrSubNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable((string)eventOrSubNode.Attributes["endCode"].Value);
                }
            }
        }
        /// <summary>
        /// Runs one pass per primary-key attribute of the main transaction, in key order, over the
        /// same string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            
            // PrimaryKey attribute references 
            foreach (TransactionAttribute pkAtt in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                // Two passes shrink any run of two to four spaces to one space. For example, four
                // spaces become two and then one, while five become three and then two. The "For
                // Each Order &Name" literals below need a single space to match.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Each whole occurrence of the attribute name is prefixed with "&". Occurrences
                // inside longer names or already written with "&" are left as they are.
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(pkAtt.Name) + @"(?!\w)", "&" + pkAtt.Name);
                // These four replacements take the "&" back off a key that follows "Order" in a
                // For Each clause, and they write the keyword as "For Each Order". Only these four
                // spellings match, so other spellings keep the "&".
                value = value.Replace("For Each Order &" + pkAtt.Name, "For Each Order " + pkAtt.Name);
                value = value.Replace("for Each Order &" + pkAtt.Name, "For Each Order " + pkAtt.Name);
                value = value.Replace("for each Order &" + pkAtt.Name, "For Each Order " + pkAtt.Name);
                value = value.Replace("For each Order &" + pkAtt.Name, "For Each Order " + pkAtt.Name);
            }

            return value;
        }
        /// <summary>
        /// Returns the LoadAllTabs code with three lines placed before every line that contains
        /// "&amp;Tabs.Add(": a Link assignment, a ComponentType assignment and the rewritten web
        /// component code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            String[] loadAllTabs;
            BaseCollection<string> newLoadAllTabs;
            string newWebComponentCode;

            // This is a plain substring replace, so "&TabOptions" also becomes "&Tabs". That is
            // the form the Add check below looks for.
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // The code is split on '\n' alone and joined with '\n' again, so any '\r' stays at the
            // end of each original line. The inserted lines carry no '\r'.
            loadAllTabs = loadAllTabsCode.Split('\n');
            newLoadAllTabs = new BaseCollection<string>();
            newWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
            // Data.Object in the web component code is pointed at the current tab's WebComponent
            // member.
            newWebComponentCode = newWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < loadAllTabs.Length; i++)
            {
                // For the lines "&Tab = new()" and "&Tabs.Add(&Tab)", the result is the first
                // line, the three inserted lines, and then the Add line. Each Add line gets its
                // own copy of the block.
                if (loadAllTabs[i].Contains("&Tabs.Add("))
                {
                    newLoadAllTabs.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newLoadAllTabs.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    newLoadAllTabs.Add(newWebComponentCode);
                }
                newLoadAllTabs.Add(loadAllTabs[i]);
            }

            return string.Join("\n", (string[])newLoadAllTabs.ToArray());
        }
        /// <summary>
        /// Returns the first direct eventOrSub child whose name matches exactly, with case
        /// counting, and whose type is "Sub", or null if there is none. Every child needs a name
        /// attribute, and a matching child also needs a type attribute, or the Value read throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            foreach (XmlElement eventOrSub in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSub.Attributes["name"].Value == subName)
                {
                    if (eventOrSub.Attributes["type"].Value == "Sub")
                    {
                        return eventOrSub;
                    }
                }
            }
            return null;
        }

        // POST ACTIONS
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {

            // The "//" path starts at the document root, so every matching action in the document
            // is renamed, whichever node is passed in. Each of the four names gets its own loop,
            // with the same rename and code rewrite.
            foreach (XmlNode deleteActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
            {
                deleteActionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Delete", "UserDelete");
            }

            foreach (XmlNode updateActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
            {
                updateActionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(updateActionNode, "Update", "UserUpdate");
            }

            foreach (XmlNode insertActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
            {
                insertActionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(insertActionNode, "Insert", "UserInsert");
            }

            foreach (XmlNode displayActionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
            {
                displayActionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(displayActionNode, "Display", "UserDisplay");
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // The grandparent of the action is the element that holds the actions list. The code
            // of its events is rewritten with a plain substring replace, so "DeleteAll" would also
            // become "UserDeleteAll".
            foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventNode.Attributes["beginCode"] != null)
                {
                    eventNode.Attributes["beginCode"].Value = ((String)eventNode.Attributes["beginCode"].Value).Replace(oldName, newName);
                }
                if (eventNode.Attributes["endCode"] != null)
                {
                    eventNode.Attributes["endCode"].Value = ((String)eventNode.Attributes["endCode"].Value).Replace(oldName, newName);
                }
            }
        }

        //ENTITYMANAGER PRECONVERSION


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // levelNode supplies only the owner document. The returned element is not attached
            // anywhere, so the caller must insert it.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);

            XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalNode);

            // The attributes are created empty and then set, so the general component gets
            // "General" as both its code and its description.
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));
            generalNode.Attributes["code"].Value = "General";
            generalNode.Attributes["description"].Value = "General";

            return entityManagerNode;
        }
        //K2BTRANSACTION PRECONVERSION

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Each parameter element in the document needs a name attribute. For a name that
            // starts with "TrnMode.", every "TrnMode" in it is replaced, so "TrnMode.Insert"
            // becomes "K2BTrnMode.Insert".
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

    }
}
