/*
 * Rewrites a converted pattern instance XML document so that its embedded event code and structure
 * match the newer pattern format. PostConversionMain runs the fixes in a fixed order over the same
 * XmlDocument, editing it in place. Most of the steps find event code in beginCode and endCode
 * elements under events/eventOrSub and rewrite that text with ordered string replacements. Entity
 * manager events get two passes: key attribute names become variables, then the SetWebComponent
 * sub is merged into LoadAllTabs and removed. Reserved action names are renamed together with the
 * event code that uses them, and a default entity manager element can be built for a level.
 */
using System;
using System.Windows.Forms;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.History;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Classes;
using Jalnora.Architecture.Common.Web;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.UI.Custom.ContentPanel;
using Jalnora.UI.Framework;
using Jalnora.Common.Helpers.UI.Property;
using Jalnora.Common.Framework.Pipeline;
using Jalnora.Common.Framework.Pipeline.Events;
using Jalnora.UI.Framework.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Language.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Packages.Patterns.UI;
using Jalnora.Architecture.Common;
using Jalnora.Genexus.Common.Layout;
using Jalnora.UI.Framework.Build;
using Jalnora.UI.Framework.Delegates;
using Jalnora.Packages.Patterns.UI.Controls.NestedTable;
using Jalnora.UI.Framework.ToolWindow;
using Jalnora.Udm.Framework;
using Jalnora.UI.Framework.Utility;
using System.Xml;
using SELDAZO.Packages.Editors.UI.Controls;
using System.Windows;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Services;
using Jalnora.UI.Framework.Forms;
using Jalnora.UI.Framework.Util;
using Jalnora.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.Language.Parser.AST;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.UI;
using Jalnora.Packages.Patterns.Custom.ConversionComponents;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.SmartDevices;
using Artec.SELDAZO.Common.Services;
using Jalnora.Common.Framework;
using Jalnora.Architecture.BuildTypes.Web.NET;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Language.UI.Services;
using Jalnora.Architecture.UI.Framework.Dialogs;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils.UI;
using Jalnora.Common.Urm.Model.Identity;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region WorkWith Functions

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters: RptControlExcel is replaced before RptControl, otherwise
			// RptControlExcel would first become ReportExcel and never turn into Export.
			string newUserCode = code.Replace("RptControlExcel", "Export");
			newUserCode = newUserCode.Replace("RptControl", "Report");
			newUserCode = newUserCode.Replace("SELDAZORefresh", "Refresh");
			newUserCode = newUserCode.Replace("NewControl", "Insert");
			newUserCode = newUserCode.Replace("Grid1", "Grid");
			newUserCode = newUserCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
			newUserCode = newUserCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");
            newUserCode = newUserCode.Replace("TopCompoment", "WebComponentTop");
            newUserCode = newUserCode.Replace("BottomCompoment", "WebComponentBottom");

            // Only parentNode's LocalName is read; the descriptor rename applies just when the
            // code belongs to a workWith element.
            if (parentNode.LocalName == "workWith")
            {
                newUserCode = newUserCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

            // Drops the name before an empty argument list for each entry in sdtConvertedToDomain:
            // if the list holds Foo, "Foo()" becomes "()".
            foreach (string domainToReplace in sdtConvertedToDomain)
            {
                newUserCode = newUserCode.Replace(string.Format("{0}()", domainToReplace), "()");
            }

            // Applied in collection order, so a later transformation sees the text already changed
            // by earlier ones.
            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                newUserCode = newUserCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
            }

            // Runs last, so the converter receives code that already carries all the renames
            // above.
            newUserCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newUserCode, ParserType.Support);
        
            return newUserCode;
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
            // The steps share and edit one document. The parameter rewrite runs before the tabs
            // merge, so it still reaches the SetWebComponent sub's code before that sub is folded
            // into LoadAllTabs and removed.
            PostConversionConvertLink(instanceFile);
            PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            string webCompCode;

            // webCompCode is reset per events node, so code from one entity manager never leaks
            // into another.
            foreach (XmlElement levelNode in documentElement.SelectNodes(@"//entityManager/events"))
            {
                XmlElement loadAllTabsEvent = GetSubCodeBySubName(@"LoadAllTabs", levelNode);
                if (loadAllTabsEvent != null)
                {
                    XmlElement setWebComponentEvent = GetSubCodeBySubName(@"SetWebComponent", levelNode);
                    if (setWebComponentEvent != null)
                    {
                        webCompCode = "";
                        // beginCode and endCode are joined with no separator; either may be
                        // absent, leaving an empty string.
                        if (setWebComponentEvent.SelectSingleNode("beginCode") != null)
                        {
                            webCompCode += (string)setWebComponentEvent.SelectSingleNode("beginCode").InnerText;
                        }

                        if (setWebComponentEvent.SelectSingleNode("endCode") != null)
                        {
                            webCompCode += (string)setWebComponentEvent.SelectSingleNode("endCode").InnerText;
                        }

                        // The merge and the removal of SetWebComponent only happen when
                        // LoadAllTabs has an endCode; otherwise both subs stay untouched.
                        if (loadAllTabsEvent.SelectSingleNode("endCode") != null)
                        {
                            loadAllTabsEvent.SelectSingleNode("endCode").InnerText = ParseExtendedTabsCode(loadAllTabsEvent.SelectSingleNode("endCode").InnerText, webCompCode);
                            levelNode.RemoveChild(setWebComponentEvent);
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Each workWith or subWorkWith level that has an attributes child gets its page and
            // pageCount moved; levels without one are skipped.
            foreach (XmlNode levelNode in documentElement.SelectNodes(@"//workWith | //subWorkWith"))
            {
                XmlNode transactionNode = null;
                transactionNode = (XmlNode)levelNode.SelectSingleNode(@"attributes");

                if (transactionNode != null)
                {
                    MovePagingProperty(levelNode, transactionNode, @"page");
                    MovePagingProperty(levelNode, transactionNode, @"pageCount");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Only beginCode and endCode text is changed; an event missing either element keeps
            // the other converted.
            foreach (XmlElement levelNode in documentElement.SelectNodes(@"//entityManager/events/eventOrSub"))
            {
                if (levelNode.SelectSingleNode("beginCode") != null)
                {
                    levelNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable((string)levelNode.SelectSingleNode("beginCode").InnerText);
                }

                if (levelNode.SelectSingleNode("endCode") != null)
                {
                    levelNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable((string)levelNode.SelectSingleNode("endCode").InnerText);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // An empty PrimaryKey returns the text unchanged, without even the space collapsing.
            foreach (TransactionAttribute levelNode in _mainTransactionObject.Level.PrimaryKey)
            {
                // Each pass halves runs of spaces, so two passes reduce runs of up to four to one
                // (4→2→1, 3→2→1); this lets the single-spaced "For Each Order &" patterns below
                // match.
                value = value.Replace(@"  ", @" ");

                value = value.Replace(@"  ", @" ");

                //Case: "VehicleId" -> "&VehicleId"
                value = value.Replace(levelNode.Name, "&" + levelNode.Name);

                //Case: "For Each Order &VehicleId" -> "For Each Order VehicleId"
                value = value.Replace(@"For Each Order &" + levelNode.Name,
                                                  @"For Each Order " + levelNode.Name);

                // The three lower- and mixed-case spellings are all normalized to "For Each Order"
                // while the added ampersand is stripped.
                value = value.Replace(@"for Each Order &" + levelNode.Name,
                                                  @"For Each Order " + levelNode.Name);

                value = value.Replace(@"for each Order &" + levelNode.Name,
                                                   @"For Each Order " + levelNode.Name);

                value = value.Replace(@"For each Order &" + levelNode.Name,
                                                  @"For Each Order " + levelNode.Name);
            }
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            //Change TabOption to Tab
            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");

            //Replace new TabOptions.TabOptionsItem() with new();
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

            // Splitting on '\n' leaves any '\r' at line ends, and the join below uses '\n', so
            // CRLF line endings survive unchanged.
            string[] linesOfWC = loadAllTabsCode.Split('\n');
            BaseCollection<string> result = new BaseCollection<string>();

            // The web component code gets the same &TabOption rename, and its Data.Object
            // references are pointed at the current tab's WebComponent.
            string toAdd = webComponentCode.Replace("&TabOption", "&Tab");
            toAdd = toAdd.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < linesOfWC.Length; i++)
            {
                // Because of the rename above, an original "&TabOptions.Add(" line now reads
                // "&Tabs.Add(" and is matched here. Example: lines [&Tab = new(), &Tabs.Add(&Tab)]
                // become [&Tab = new(), link line, component type line, web component code,
                // &Tabs.Add(&Tab)].
                if (linesOfWC[i].Contains("&Tabs.Add("))
                {
                    result.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    result.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");
                    // toAdd may span several lines; it is inserted as one entry and the join keeps
                    // its own line breaks.
                    result.Add(toAdd);
                }
                result.Add(linesOfWC[i]);
            }

            return String.Join("\n", result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Returns the first eventOrSub whose type is exactly Sub and whose name matches
            // subName case-sensitively, or null. Every eventOrSub is expected to have type and
            // name children.
            foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes(@"eventOrSub"))
            {
                if (eventOrSubNode.SelectSingleNode("type").InnerText == "Sub")
                {
                    if (eventOrSubNode.SelectSingleNode("name").InnerText == subName)
                        return eventOrSubNode;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // An XPath starting with // searches the whole owner document, not just descendants of
            // instanceNode.
            foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Delete""]"))
            {
                // The attribute is renamed first, then the same rename is carried into the event
                // code of the level that owns the action.
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Insert""]"))
            {
                actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Update""]"))
            {
                actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes(@"//actions/action[@name=""Display""]"))
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // actionNode's grandparent is the element that holds the actions list, so this walks
            // that level's events/eventOrSub.
            foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes(@"events/eventOrSub"))
            {
                if (eventNode.SelectSingleNode("beginCode") != null)
                {
                    // A plain substring replace: every occurrence changes, including inside longer
                    // words, e.g. DeleteAll becomes UserDeleteAll.
                    eventNode.SelectSingleNode("beginCode").InnerText = eventNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
                }

                if (eventNode.SelectSingleNode("endCode") != null)
                {
                    eventNode.SelectSingleNode("endCode").InnerText = eventNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
                }
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // levelNode is used only for its owner document; the returned element is created
            // detached and the caller must append it.
            var newEntityManager = levelNode.OwnerDocument.CreateElement("entityManager");

            var components = newEntityManager.OwnerDocument.CreateElement("components");
            newEntityManager.AppendChild(components);
            var newComponentGeneral = components.OwnerDocument.CreateElement("general");
            components.AppendChild(newComponentGeneral);
            // The entity manager gets a single components/general entry whose code and description
            // are both "General".
            newComponentGeneral.AppendChild(newComponentGeneral.OwnerDocument.CreateElement("code"));
            newComponentGeneral.AppendChild(newComponentGeneral.OwnerDocument.CreateElement("description"));

            newComponentGeneral.SelectSingleNode("code").InnerText = "General";
            newComponentGeneral.SelectSingleNode("description").InnerText = "General";

            return newEntityManager;
        }

        #endregion
    }
}
