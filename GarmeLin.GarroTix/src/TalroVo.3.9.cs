/*
 * Rewrites a converted pattern instance XML document in place, mostly by string edits on event
 * code held in the beginCode and endCode attributes of eventOrSub elements. PostConversionMain is
 * the entry point: it converts links, rewrites user code across the tree, prefixes primary key
 * names with "&" in entityManager events, folds each SetWebComponent sub into LoadAllTabs, and
 * converts paging properties, in that order. UpdateUserCode reads the instance field
 * sdtConvertedToDomain, and the key conversion reads _mainTransactionObject, so both must hold
 * values before those steps run.
 */
namespace GarmeLin.GarroTix
{
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Artech.Packages.Patterns.Custom;
	using GarmeLin.K2B.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Common.Collections;
	using Artech.Architecture.Common.Exceptions;
    using Artech.Common.Errors;
    using Artech.Common.Exceptions;
    using Artech.Common.Resources;
    using Artech.Genexus.Common.Interfaces;
    using Artech.Common.Diagnostics;
    using Artech.Architecture.UI.Framework.ToolWindows;
    using Artech.Architecture.UI.Framework.Exceptions;
    using Artech.Common.Resources.Images;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Artech.Architecture.Common.Objects;
    using Artech.Packages.Patterns.UI;
    using GarmeLin.GarroTix.Properties;

    internal class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Plain substring renames applied in sequence, so order matters: "RptControlExcel"
			// must go first, otherwise the next line would turn it into "ReportExcel" instead of
			// "Export".
			string result = code.Replace("RptControlExcel", "Export");
            result = result.Replace("RptControl", "Report");
            result = result.Replace("K2BRefresh", "Refresh");
			result = result.Replace("NewControl", "Insert");
            result = result.Replace("Grid1", "Grid");
            result = result.Replace("PK2BLoadGridState", "K2BLoadGridState");
			result = result.Replace("K2BTransaccionContext", "K2BTrnContext");
			result = result.Replace("TopCompoment", "WebComponentTop");
			result = result.Replace("BottomCompoment", "WebComponentBottom");
            // The page descriptor rename applies only when the code belongs directly to a workWith
            // element.
            if (parentNode.LocalName == "workWith")
            {
                result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }
			// Drops the SDT name in front of an empty argument list, so "Foo()" becomes "()" for
			// each name in sdtConvertedToDomain.
			foreach (string sdtName in sdtConvertedToDomain)
			{
				result = result.Replace(string.Format("{0}()", sdtName), "()");
			}
            // Object renames run on text that has already had the fixed renames above applied.
            foreach (ObjectTransformation transf in objectTransformationList)
            {
                result = result.Replace(transf.OldName, transf.NewName);
            }
            
            // The event-syntax conversion runs last, on fully renamed code.
            result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, Jalnora.Architecture.Language.Parser.ParserType.Events);

            return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
            // Runs before the tabs merge, so the SetWebComponent code copied into LoadAllTabs
            // already carries the "&" key variables.
            PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            // An events block is changed only when it has both a LoadAllTabs sub and a
            // SetWebComponent sub, and LoadAllTabs has endCode; otherwise both subs are left
            // untouched.
            foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
            {
                string codeToBeAdd = string.Empty;
                
                var loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
                var webComponentNode = GetSubCodeBySubName("SetWebComponent", eventsNode);
                if (loadAllTabsNode == null)
                    continue;

                if (webComponentNode == null)
                    continue;

                if (webComponentNode.Attributes["beginCode"] != null)
                {
                    // beginCode and endCode are joined with no separator between them.
                    codeToBeAdd += webComponentNode.Attributes["beginCode"].InnerText;
                }

                if (webComponentNode.Attributes["endCode"] != null)
                {
                    codeToBeAdd += webComponentNode.Attributes["endCode"].InnerText;
                }

                if (loadAllTabsNode.Attributes["endCode"] == null)
                    continue;

                // The merged text replaces LoadAllTabs' endCode, and the SetWebComponent sub is
                // then removed, so its code now lives only inside LoadAllTabs.
                codeToBeAdd = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].InnerText, codeToBeAdd);
                loadAllTabsNode.Attributes["endCode"].InnerText = codeToBeAdd;

                eventsNode.RemoveChild(webComponentNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            // Both workWith and subWorkWith elements are handled; one without an attributes child
            // is skipped.
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                XmlNode attributesNode = workWithNode["attributes"];
                if (attributesNode == null)
                    continue;

                ConvertPagingProperties(workWithNode, attributesNode, "page");
                ConvertPagingProperties(workWithNode, attributesNode, "pageCount");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            // Both code attributes of every eventOrSub under an entityManager's events are
            // converted.
            foreach (XmlElement node in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (node.Attributes["beginCode"] != null)
                {
                    node.Attributes["beginCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(node.Attributes["beginCode"].InnerText);
                }

                if (node.Attributes["endCode"] != null)
                {
                    node.Attributes["endCode"].InnerText = ConvertEntityManagerParmAttributeToVariable(node.Attributes["endCode"].InnerText);
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
			// Makes one pass over the text per primary key attribute of the main transaction.
			foreach (TransactionAttribute pk in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
                // Each Replace roughly halves a run of spaces, so two calls bring runs of up to
                // four spaces down to one; that lets the "For Each Order" patterns below match
                // single-spaced text.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Every whole-word occurrence of the key name that is not already a variable gains
                // an "&".
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(pk.Name) + @"(?!\w)", "&" + pk.Name);
				// The regex also prefixes a key that follows "Order", so these lines undo it and
				// normalise the casing: for key CustomerId, "for Each Order CustomerId" becomes
				// "for Each Order &CustomerId", then "For Each Order CustomerId".
				value = value.Replace("For Each Order &" + pk.Name, "For Each Order " + pk.Name);
				value = value.Replace("for Each Order &" + pk.Name, "For Each Order " + pk.Name);
				value = value.Replace("for each Order &" + pk.Name, "For Each Order " + pk.Name);
				value = value.Replace("For each Order &" + pk.Name, "For Each Order " + pk.Name);
			}
			return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// A substring replace, so "&TabOptions" also becomes "&Tabs", which yields the
			// "&Tabs.Add(" text searched for below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			var splittedLoadAllTabsCode = loadAllTabsCode.Split('\n');

			var targetAllTabsCode = new BaseCollection<string>();
			string targetWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			// References to "Data.Object" in the web component code now point at the current tab's
			// WebComponent.
			targetWebComponentCode = targetWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < splittedLoadAllTabsCode.Length; i++)
			{
				// Before every line that adds a tab, inserts the Link and ComponentType settings
				// and a full copy of the web component code, so &Tab is filled in before it is
				// added; a file with no "&Tabs.Add(" lines comes back unchanged apart from the
				// renames.
				if (splittedLoadAllTabsCode[i].Contains("&Tabs.Add("))
				{
					targetAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					targetAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					targetAllTabsCode.Add(targetWebComponentCode);
				}

				targetAllTabsCode.Add(splittedLoadAllTabsCode[i]);
			}

			// Lines are rejoined with "\n", matching the split above.
			return string.Join("\n", targetAllTabsCode);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            // Searches only the direct eventOrSub children and returns the first element whose
            // type is "Sub" and whose name matches, or null if none does.
            foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
            {
                if (eventOrSubNode.Attributes["type"].InnerText == "Sub" && eventOrSubNode.Attributes["name"].InnerText == subName)
                    return eventOrSubNode;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // A path starting with "//" searches the whole owner document, not just the subtree
            // under instanceNode.
            foreach (XmlNode insertNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                PostConversionEventFixReservedWordsConversionChanged(insertNode, "Insert", "UserInsert");
                insertNode.Attributes["name"].InnerText = "UserInsert";
            }

            foreach (XmlNode updateNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                PostConversionEventFixReservedWordsConversionChanged(updateNode, "Update", "UserUpdate");
                updateNode.Attributes["name"].InnerText = "UserUpdate";
            }

            foreach (XmlNode deleteNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                PostConversionEventFixReservedWordsConversionChanged(deleteNode, "Delete", "UserDelete");
                deleteNode.Attributes["name"].InnerText = "UserDelete";
            }

            // Renaming the attribute before the code rewrite is harmless here, because the helper
            // uses only the names passed to it.
            foreach (XmlNode displayNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                displayNode.Attributes["name"].InnerText = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(displayNode, "Display", "UserDisplay");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // Goes up from action to its actions list and then to the element that owns it, and
            // edits every eventOrSub code attribute under that element's events with a plain
            // substring replace.
            foreach (XmlElement eventOrSub in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventOrSub.Attributes["beginCode"] != null)
                    eventOrSub.Attributes["beginCode"].InnerText = eventOrSub.Attributes["beginCode"].InnerText.Replace(oldName, newName);

                if (eventOrSub.Attributes["endCode"] != null)
                    eventOrSub.Attributes["endCode"].InnerText = eventOrSub.Attributes["endCode"].InnerText.Replace(oldName, newName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // levelNode only supplies the owner document; the new element is returned detached,
            // and the caller must insert it.
            XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement components = entityManager.OwnerDocument.CreateElement("components");
            entityManager.AppendChild(components);
            XmlElement generalProperties = components.OwnerDocument.CreateElement("general");
            components.AppendChild(generalProperties);

            //Set properties
            generalProperties.Attributes.Append(generalProperties.OwnerDocument.CreateAttribute("code"));
            generalProperties.Attributes.Append(generalProperties.OwnerDocument.CreateAttribute("description"));

            // Both the code and the description of the single component are set to "General".
            generalProperties.Attributes["code"].InnerText = "General";
            generalProperties.Attributes["description"].InnerText = "General";

            return entityManager;
        }
    }
}
