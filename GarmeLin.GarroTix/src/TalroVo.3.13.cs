/*
 * Rewrites an imported pattern instance, held as an XmlDocument, into its newer form: it renames
 * identifiers inside event code, restructures entity manager tab subs, adds paging items, renames
 * reserved action names and TrnMode parameters, and builds entity manager skeletons. Event code is
 * kept as text in the beginCode and endCode attributes of eventOrSub elements under an events
 * node, so most steps are plain string replacements on those attributes. PostConversionMain runs
 * the document-wide steps in a fixed order, while the other public methods are called on their
 * own. The class reads inherited state: the sdtConvertedToDomain names and the primary key of
 * _mainTransactionObject.
 */
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using GarmeLin.K2B.Common;
using Artech.Architecture.Language.Parser;
using System.Linq;
using System;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Controls.RichTextBoxControl;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Builds on PatternImportHelper and uses the _mainTransactionObject and sdtConvertedToDomain
    /// members it does not declare; all edits are made in place on the XML passed in.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        #region Constants

#pragma warning disable CA1707
        #endregion

        #region Private Methods


        /// <summary>
        /// Returns the rewritten code text: a fixed set of renames first, then per-name cleanups,
        /// then the ObjectTransformation renames, and finally the order converter runs on the
        /// combined result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Order matters because Replace works on substrings: if "RptControl" were replaced
            // first, "RptControlExcel" would become "ReportExcel" and never reach "Export".
            string auxString = code.Replace("RptControlExcel", "Export");
            auxString = auxString.Replace("RptControl", "Report");
            auxString = auxString.Replace("K2BRefresh", "Refresh");
            auxString = auxString.Replace("NewControl", "Insert");
            auxString = auxString.Replace("Grid1", "Grid");
            auxString = auxString.Replace("PK2BLoadGridState", "K2BLoadGridState");
            auxString = auxString.Replace("K2BTransaccionContext", "K2BTrnContext");
            auxString = auxString.Replace("TopCompoment", "WebComponentTop");
            auxString = auxString.Replace("BottomCompoment", "WebComponentBottom");

            // Only code under a workWith element gets the K2BPgmDesc rename; code under any other
            // parent keeps that name.
            if (parentNode.LocalName == "workWith")
            {
                auxString = auxString.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            // Sdts that are used internally don't require casting to domains anymore on the back-end. Before Evo3, there was the concern about serialization of the sdt.
            foreach (string sdtToReplace in sdtConvertedToDomain)
            {
                // For example, with "MySdt" in the list, "MySdt()" becomes "()", while a bare
                // "MySdt" without parentheses is left alone.
                auxString = auxString.Replace(String.Format("{0}()", sdtToReplace), "()");
            }

            //The objectTransformation does not always has the new naming standars for attributes, this is so to avoid the replacement of attributes to variables
            foreach (ObjectTransformation currentObjectTransformation in objectTransformationList)
            {
                // These renames run after the fixed renames above, so an OldName must match text
                // as it looks after those earlier replacements; they are applied in the
                // collection's order.
                auxString = auxString.Replace(currentObjectTransformation.OldName, currentObjectTransformation.NewName);
            }
            // Runs last, so it receives text with all the renames applied, parsed as
            // ParserType.Backend.
            auxString = ToEvo3OrderConverter.ConvertCardalSourceToTilo(auxString, ParserType.Backend);
            return auxString;
        }
        #endregion

        #region PostConversion


        /// <summary>
        /// Entry point for the document-wide steps; the call order below is part of the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Post conversion to apply to the conversion of a Entity Services pattern from an external source.
                                                                /// </summary>
                                                                /// <param name="instanceFile">File where the changes must be applied.</param>
                                                                public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            // Link conversion and the global user code update run before the entity manager steps,
            // so those steps see the updated code.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

            // Runs before the extended tabs step, so the SetWebComponent code copied into
            // LoadAllTabs already has its primary key attributes turned into variables and is not
            // converted a second time.
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        /// <summary>
        /// Merges each entity manager's SetWebComponent sub into its LoadAllTabs sub and then drops
        /// SetWebComponent; an events node that lacks either sub, or whose LoadAllTabs has no
        /// endCode, is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Update code of extended tabs menu with the new implementation.
                                                                /// </summary>
                                                                /// <param name="documentElement">XMLElement of the imported pattern instance.</param>
                                                                public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            foreach (XmlElement currentEventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                XmlElement loadAllTabsSubNode = GetSubCodeBySubName("LoadAllTabs", currentEventsNode);
                XmlElement setWebComponent = GetSubCodeBySubName("SetWebComponent", currentEventsNode);
                if (loadAllTabsSubNode == null)
                {
                    continue;
                }
                if (setWebComponent == null)
                {
                    continue;
                }

                // SetWebComponent's beginCode and endCode are joined with nothing between them; a
                // missing attribute adds nothing, so webComponentCode can stay empty.
                string webComponentCode = string.Empty;
                if (setWebComponent.Attributes["beginCode"] != null)
                {
                    webComponentCode += setWebComponent.Attributes["beginCode"].Value;
                }
                if (setWebComponent.Attributes["endCode"] != null)
                {
                    webComponentCode += setWebComponent.Attributes["endCode"].Value;
                }

                // Checked after the web component code is built, so SetWebComponent is removed
                // only when there is an endCode to merge it into.
                if (loadAllTabsSubNode.Attributes["endCode"] == null)
                {
                    continue;
                }

                // The merged code must be written before the removal below, because
                // setWebComponent's attributes are read only once, into webComponentCode.
                loadAllTabsSubNode.Attributes["endCode"].Value = ParseExtendedTabsCode(loadAllTabsSubNode.Attributes["endCode"].Value, webComponentCode);
                currentEventsNode.RemoveChild(setWebComponent);
            }
        }

        /// <summary>
        /// Only workWith or subWorkWith elements with a direct attributes child are handled; the
        /// rest are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Adds the paging items (page and pageCount) to the attributes of every WorkWith and SubWorkWith node.
                                                                /// </summary>
                                                                /// <param name="documentElement">XMLElement of the imported pattern instance.</param>
                                                                public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            foreach (XmlNode currentVariablesNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                // The loop variable is the workWith or subWorkWith element itself, and this looks
                // up its direct attributes child.
                XmlNode currentAttributesNode = currentVariablesNode.SelectSingleNode("attributes");
                if (currentAttributesNode == null)
                {
                    continue;
                }
                // Called once for "page" and once for "pageCount", each with the owning element
                // and its attributes node.
                AddSourceItemNode(currentVariablesNode, currentAttributesNode, "page");
                AddSourceItemNode(currentVariablesNode, currentAttributesNode, "pageCount");
            }


        }

        /// <summary>
        /// Rewrites both code attributes of every eventOrSub under an entity manager's events; a
        /// missing beginCode is skipped, and a missing endCode ends the work for that node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Converts the primary key attributes used in the entity manager events code to variables.
                                                                /// </summary>
                                                                /// <param name="documentElement">XMLElement of the imported pattern instance.</param>
                                                                public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement currentEventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                // beginCode and endCode are converted separately, so each one is handled even when
                // the other attribute is absent.
                if(currentEventNode.Attributes["beginCode"]!=null)
                {
                    currentEventNode.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(currentEventNode.Attributes["beginCode"].Value);
                }
                if (currentEventNode.Attributes["endCode"] == null)
                {
                    continue;
                }
                currentEventNode.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(currentEventNode.Attributes["endCode"].Value);
            }
        }

        /// <summary>
        /// Prefixes each primary key attribute name of the main transaction with "&amp;" in the
        /// code text and returns the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Methods used in PostConversionConvertEntityManagerParmAttributeToVariable
                                                                /// </summary>
                                                                /// <param name="value">event code of the pattern instance.</param>
                                                                public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // Each pass handles one key attribute, so a key with two attributes rewrites the text
            // twice, once per name.
            foreach (TransactionAttribute att in _mainTransactionObject.Structure.Root.PrimaryKey)
            {
                //To avoid duplication
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");

                // Prefixes every occurrence; with key CustomerId, "where CustomerId = 1" becomes
                // "where &CustomerId = 1", and text that already had "&CustomerId" now holds
                // "&&CustomerId".
                value = value.Replace(att.QualifiedName, "&" + att.QualifiedName);
                // Undoes the doubled prefix, so "&&CustomerId" returns to "&CustomerId".
                value = value.Replace("&&" + att.QualifiedName, "&" + att.QualifiedName);
                // An attribute named right after "For Each Order" must stay an attribute, so the
                // prefix is taken off again and the keyword is written as "For Each Order" for the
                // four casings listed.
                value = value.Replace("For Each Order &" + att.QualifiedName, "For Each Order " + att.QualifiedName);
                value = value.Replace("for Each Order &" + att.QualifiedName, "For Each Order " + att.QualifiedName);
                value = value.Replace("for each Order &" + att.QualifiedName, "For Each Order " + att.QualifiedName);
                value = value.Replace("For each Order &" + att.QualifiedName, "For Each Order " + att.QualifiedName);
            }
            return value;
        }


        /// <summary>
        /// Rebuilds LoadAllTabs code so that each tab is given its link, component type and web
        /// component just before it is added to &amp;Tabs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]             /// <summary>
                                                               ///     Parse extended tabs SubCode of the pattern instance.
                                                               /// </summary>
                                                               /// <param name="loadAllTabsCode">code lines for add tabs of the pattern instance.</param>
                                                               /// <param name="webComponentCode">code lines for set webComponent to each tab.</param>
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            // The &TabOption variable becomes &Tab, and its typed constructor becomes "new()".
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Split on '\n' only, so a "\r" at the end of a line stays with that line and is
            // written back by the join.
            string[] loadAllTabsCodeLines = loadAllTabsCode.Split('\n');
            BaseCollection<string> newLines = new BaseCollection<string>();

            // The web component code gets the same variable rename, and Data.Object becomes
            // &Tab.WebComponent; this one text block is reused for every tab.
            string currentLine = webComponentCode.Replace("&TabOption", "&Tab");
            currentLine = currentLine.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < loadAllTabsCodeLines.Length; i++)
            {
                // For a line such as "&Tabs.Add(&Tab)", three lines are written before it: the
                // link, the UserDefined component type and the web component code.
                if (loadAllTabsCodeLines[i].Contains("&Tabs.Add("))
                {
                    newLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    newLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");

                    newLines.Add(currentLine);
                }
                // Every original line is kept in order; the inserted lines only come before the
                // &Tabs.Add lines.
                newLines.Add(loadAllTabsCodeLines[i]);
            }
            return String.Join("\n", newLines);
        }

        /// <summary>
        /// Returns the first direct eventOrSub child whose type is "Sub" and whose name matches, or
        /// null when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]             /// <summary>
                                                               ///     Get subCode node of the pattern instance by subName.
                                                               /// </summary>
                                                               /// <param name="subName">name of the main sub code to get.</param>
                                                               /// <param name="eventsNode">Events node, contains main code node and sub code nodes.</param>
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Only direct children are searched, not nested eventOrSub nodes.
            foreach (XmlElement currentNode in eventsNode.SelectNodes("eventOrSub"))
            {
                // The comparisons are exact and case-sensitive, so "sub" or "loadAllTabs" do not
                // match.
                if (currentNode.GetAttribute("type") != "Sub")
                {
                    continue;
                }
                if (currentNode.GetAttribute("name") != subName)
                {
                    continue;
                }
                return currentNode;
            }
            return null;
        }


        /// <summary>
        /// Renames the Update, Delete, Insert and Display actions to UserUpdate, UserDelete,
        /// UserInsert and UserDisplay, then rewrites the matching names in nearby event code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Post conversion to apply to the conversion of a Entity Services pattern from an external source.
                                                                /// </summary>
                                                                /// <param name="instanceNode">Actions node of the pattern instance.</param>
                                                                public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            #region ActionNodesNames Fix
            // The path starts with "//", so it matches actions anywhere in instanceNode's
            // document, not only below instanceNode.
            foreach (XmlNode currentNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
            {
                // The name is changed before the event code is updated, and the XPath predicate
                // ensures the name attribute is there.
                currentNode.Attributes["name"].Value = "UserUpdate";

                // Passes the action node itself; the method climbs from it to the element that
                // owns the actions list.
                PostConversionEventFixReservedWordsConversionChanged(currentNode, "Update", "UserUpdate");
            }

            foreach (XmlNode currentNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
            {
                currentNode.Attributes["name"].Value = "UserDelete";

                PostConversionEventFixReservedWordsConversionChanged(currentNode, "Delete", "UserDelete");
            }

            foreach (XmlNode currentNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
            {
                currentNode.Attributes["name"].Value = "UserInsert";

                PostConversionEventFixReservedWordsConversionChanged(currentNode, "Insert", "UserInsert");
            }

            foreach (XmlNode currentNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
            {
                currentNode.Attributes["name"].Value = "UserDisplay";

                PostConversionEventFixReservedWordsConversionChanged(currentNode, "Display", "UserDisplay");
            }
            #endregion
        }


        /// <summary>
        /// Replaces every occurrence of oldName with newName in the code of the events that sit
        /// beside this action's actions list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Post conversion to apply to the conversion of a Entity Services pattern from an external source.
                                                                /// </summary>
                                                                /// <param name="actionNode">Action node of the pattern instance.</param>
                                                                /// <param name="oldName">Old name to replace.</param>
                                                                /// <param name="newName">New name to replace.</param>
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // actionNode.ParentNode is the actions element and its parent owns the events node;
            // that owner must exist, or ParentNode.ParentNode is null.
            foreach (XmlElement currentEventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (currentEventNode.Attributes["beginCode"] != null)
                {
                    currentEventNode.Attributes["beginCode"].Value = currentEventNode.Attributes["beginCode"].Value.Replace(oldName, newName);
                }
                if (currentEventNode.Attributes["endCode"] != null)
                {
                    currentEventNode.Attributes["endCode"].Value = currentEventNode.Attributes["endCode"].Value.Replace(oldName, newName);
                }
            }
        }

        /// <summary>
        /// Builds an unattached entityManager element in levelNode's document, holding components
        /// and a general child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Generate an entity manager node.
                                                                /// </summary>
                                                                /// <param name="levelNode">levelNode (TransactionLevel nodeUDM)</param>
                                                                /// <returns>XmlElement</returns>
                                                                public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // Created with levelNode's OwnerDocument so that the caller can append the result into
            // that document.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);

            XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalNode);

            // The attributes are appended first because the Attributes indexer returns null for an
            // attribute that is absent, and setting its Value would then fail.
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
            generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));

            generalNode.Attributes["code"].Value = "General";
            generalNode.Attributes["description"].Value = "General";

            // The result is <entityManager><components><general code="General"
            // description="General"/></components></entityManager>, and the caller must insert it.
            return entityManagerNode;
        }


        /// <summary>
        /// Renames TrnMode to K2BTrnMode in parameter names that refer to a TrnMode value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]              /// <summary>
                                                                ///     Replace "TrnMode" node with "K2BTrnMode" node on TO-BE pattern instance.
                                                                /// </summary>
                                                                /// <param name="instanceFile">XmlDocument of the pattern instance TO-BE.</param>
                                                                /// <returns>Void</returns>
                                                                public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Covers parameter elements anywhere in the document, each of which must carry a name
            // attribute.
            foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Names that contain "TrnMode" with no following dot are left alone.
                if (!parameterNode.Attributes["name"].Value.Contains("TrnMode."))
                {
                    continue;
                }
                // Every "TrnMode" in the name is replaced, so "TrnMode.Insert" becomes
                // "K2BTrnMode.Insert".
                parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }
#pragma warning restore CA1707
        #endregion
    }
}
