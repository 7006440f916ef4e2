/*
 * Rewrites a converted pattern instance XML document in place so that its event code, entity
 * manager subs, actions and paging properties match the new pattern's names and shape.
 * PostConversionMain runs five passes over the same XmlDocument in a fixed order: links, user
 * code, primary-key attributes to variables, extended tabs code, then paging properties.
 * UpdateUserCode turns one code string into its converted form through fixed renames,
 * sdtConvertedToDomain stripping, the caller's ObjectTransformation renames and a final reordering
 * step. The action renaming and the entityManager skeleton builder are separate entry points that
 * PostConversionMain does not call.
 */
using System;

using System.Xml;

using System.Linq;



using System.Runtime.CompilerServices;

using Jalnora.Common.Collections;

using Jalnora.Genexus.Common.Parts;

using Jalnora.Architecture.Common.Objects;


using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.Architecture.Common.Descriptors;

using Jalnora.Architecture.Common.Properties;

using Jalnora.Architecture.Language.Parser;

using Jalnora.Packages.Patterns.Custom;

using Jalnora.Architecture.Common.Services;

using Jalnora.Common.Framework.Properties;

using Jalnora.SELDAZO.Common;

using LanviRa.Utils;

using GarmeLin.SELDAZO.Common;





namespace GarmeLin.GarroTix

{
	internal class TalroVo : PatternImportHelper 

	{

		#region PATTERN IMPORT HELPER CODE CONVERSION

 



		[MethodImpl(MethodImplOptions.NoInlining)]

		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList,XmlNode parentNode)

		{

			// These are plain substring replaces applied in sequence, so order matters:
			// "RptControlExcel" is replaced before "RptControl", otherwise "RptControlExcel" would
			// become "ReportExcel" instead of "Export".
			string callParmsReplaced = code.Replace("RptControlExcel", "Export");

			callParmsReplaced = callParmsReplaced.Replace("RptControl", "Report");

			callParmsReplaced = callParmsReplaced.Replace("SELDAZORefresh", "Refresh");

			callParmsReplaced = callParmsReplaced.Replace("NewControl", "Insert");

			callParmsReplaced = callParmsReplaced.Replace("Grid1", "Grid");

			callParmsReplaced = callParmsReplaced.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");

			callParmsReplaced = callParmsReplaced.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");

			callParmsReplaced = callParmsReplaced.Replace("TopCompoment", "WebComponentTop");

			callParmsReplaced = callParmsReplaced.Replace("BottomCompoment", "WebComponentBottom");



		    // The program descriptor rename applies only when the code belongs to a workWith node,
		    // so code under any other parent keeps SELDAZOPgmDesc.
		    if (parentNode.LocalName == "workWith")

		    {

		        callParmsReplaced = callParmsReplaced.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");

		    }



			foreach (string attribute in sdtConvertedToDomain)

			{

				// Strips the name in front of empty parentheses, for example with attribute
				// "Customer" the text "Customer()" becomes "()".
				callParmsReplaced = callParmsReplaced.Replace(String.Format("{0}()", attribute), "()");

			}



			// Caller-supplied renames run after the fixed renames, so their OldName is matched
			// against text that has already been renamed above.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)

			{

				callParmsReplaced = callParmsReplaced.Replace(objectTransformation.OldName, objectTransformation.NewName);

			}



			// The reordering runs last, on code that already has every rename applied, and its
			// result is what gets returned.
			callParmsReplaced = ToEvo3OrderConverter.ConvertCardalSourceToTilo(callParmsReplaced, ParserType.Events);



			return callParmsReplaced;

		}



		/// <summary>
		/// The parm-attribute pass runs before the tabs pass, so the LoadAllTabs and
		/// SetWebComponent code merged later already has primary-key names turned into variables.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)

		{

			// Converts all link properties

			PostConversionConvertLink(instanceFile);

			// Updates all user code

			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			// Converts entityManager parms attributes to variables

			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);

			// Convert entityManager tabs code

			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			// Convert work with paging properties

			PostConversionConvertPagingProperties(instanceFile.DocumentElement);

		}



		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)

		{

			// The path starts with //, so it matches entityManager events anywhere in the
			// document, not only under documentElement.
			XmlNodeList entityManagerEventsNodeList = documentElement.SelectNodes("//entityManager/events");

			XmlElement entityManagerWebComponentSubNode = null;

			XmlElement entityManagerTabsSubNode = null;

			string webComponentCode = string.Empty;

			string tabsCode = string.Empty;



			foreach (XmlElement eventsNode in entityManagerEventsNodeList)

			{

				// Gets the sub where the tabs are loaded

				entityManagerTabsSubNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);



				// Gets the sub where the web component is set

				entityManagerWebComponentSubNode = GetSubCodeBySubName("SetWebComponent", eventsNode);



				// Both the LoadAllTabs and the SetWebComponent subs must exist; if either is
				// missing, that events node is left untouched.
				if (entityManagerWebComponentSubNode == null || entityManagerTabsSubNode == null)

				{

					continue;

				}



				// Reset for each events node so that code from a previous entity manager is not
				// carried over.
				webComponentCode = string.Empty;



				// beginCode and endCode are joined directly with no separator between them.
				if (entityManagerWebComponentSubNode.Attributes["beginCode"] != null)

				{

					webComponentCode = webComponentCode + entityManagerWebComponentSubNode.Attributes["beginCode"].Value;

				}



				if (entityManagerWebComponentSubNode.Attributes["endCode"] != null)

				{

					webComponentCode = webComponentCode + entityManagerWebComponentSubNode.Attributes["endCode"].Value;

				}



				// SetWebComponent is removed only when LoadAllTabs has endCode to merge into;
				// otherwise both subs stay as they were.
				if (entityManagerTabsSubNode.Attributes["endCode"] != null)

				{

					tabsCode = ParseExtendedTabsCode(entityManagerTabsSubNode.Attributes["endCode"].Value, webComponentCode);

					entityManagerTabsSubNode.Attributes["endCode"].Value = tabsCode;

					eventsNode.RemoveChild(entityManagerWebComponentSubNode);

				}

			}

		}



		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostConversionConvertPagingProperties(XmlElement documentElement)

		{

			XmlNode attributes;



			// Converts the paging properties in all work with levels

			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))

			{

				// Only a direct child named attributes is used; levels without one are skipped.
				attributes = (XmlNode)node.SelectSingleNode("attributes");



				if (attributes == null)

				{

					continue;

				}



				// The same conversion is applied twice, once for the "page" property and once for
				// the "pageCount" property.
				EntityManagerAttributeConversionChanged(node, attributes, "page");

				EntityManagerAttributeConversionChanged(node, attributes, "pageCount");

			}

		}



		/// <summary>

		/// Searches sub and fix the code where there are calls to generated parms attributes

		/// </summary>

		/// <param name="documentElement"></param>

		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)

		{

			// Converts all subs code in entityManager event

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

		/// Converts the calls of a generated parm attribute calls to a variable defined at entity manager level

		/// </summary>

		/// <param name="value">code to be converted</param>

		/// <returns>code with all parm attribute converted</returns>

		[MethodImpl(MethodImplOptions.NoInlining)]

		public string ConvertEntityManagerParmAttributeToVariable(string value)

		{

			// With no primary key attributes the loop body never runs, so the code is returned
			// unchanged and its double spaces are not collapsed.
			foreach (TransactionAttribute attribute in _mainTransactionObject.Structure.Root.PrimaryKey)

			{

				// Each pass halves runs of spaces, so the two passes turn a run of four spaces
				// into one. This keeps "For Each  Order" with extra spaces matchable by the
				// restore lines below.
				value = value.Replace("  ", " ");

				value = value.Replace("  ", " ");

				// Every occurrence of the key name gets an ampersand, for example "CustomerId = 5"
				// becomes "&CustomerId = 5". The next four lines restore the name after "Order" in
				// four casings and always write it back as "For Each Order CustomerId".
				value = value.Replace(attribute.Name, "&" + attribute.Name);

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

			string[] loadAllTabsCodeLines;

			BaseCollection<string> commitedCode;

			string tempWebComponentCode;



			// Because this is a substring replace, "&TabOptions.Add(" also becomes "&Tabs.Add(",
			// which is the text the loop below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");

			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");



			// Only '\n' splits lines, so any '\r' stays at the end of each piece and survives the
			// "\n" join at the end.
			loadAllTabsCodeLines = loadAllTabsCode.Split('\n');



			commitedCode = new BaseCollection<string>();

			tempWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");

			// References to "Data.Object" in the web component code are redirected to the current
			// tab's WebComponent property.
			tempWebComponentCode = tempWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");



			for (int index = 0; index < loadAllTabsCodeLines.Length; index++)

			{

				// Three lines are inserted before every line that adds a tab. For ["&Tab = new()",
				// "&Tabs.Add(&Tab)"] the result is "&Tab = new()", then the Link line, the
				// ComponentType line and the web component code, then "&Tabs.Add(&Tab)". This sets
				// the tab's properties before it is added.
				if (loadAllTabsCodeLines[index].Contains("&Tabs.Add("))

				{

					commitedCode.Add("&Tab.Link = \"#EntityManagerLink#\"");

					commitedCode.Add("&Tab.ComponentType = SELDAZOComponentType.UserDefined");

					commitedCode.Add(tempWebComponentCode);

				}



				commitedCode.Add(loadAllTabsCodeLines[index]);

			}



			return string.Join("\n", commitedCode);

		}



		[MethodImpl(MethodImplOptions.NoInlining)]

		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)

		{

			foreach (XmlElement subNode in eventsNode.SelectNodes("eventOrSub"))

			{

				// The match is exact and case-sensitive, and the first Sub found wins. The type
				// and name attributes are read through the indexer, so each eventOrSub is expected
				// to carry both.
				if ((subNode.Attributes["type"].Value == "Sub") && (subNode.Attributes["name"].Value == subName))

				{

					return subNode;

				}

			}

			return null;

		}



		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostActionConversionFixReservedWords(XmlNode instanceNode)

		{

			// The leading // makes the search cover the whole document that instanceNode belongs
			// to, not just its subtree.
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))

			{

				// The action is renamed first, and then the same rename is applied to the event
				// code of the level that owns the action.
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





		/// <summary>

		/// Replaces the action name in all events of the level that holds the action.

		/// </summary>

		/// <param name="actionNode">Action node</param>

		/// <param name="oldName">action node name</param>

		/// <param name="newName">new node name</param>

		[MethodImpl(MethodImplOptions.NoInlining)]

		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)

		{

			// Two ParentNode steps go from the action up through its actions node to the owning
			// level, so only that level's events are changed. The replace is a plain substring
			// match, so "Insert" inside longer words changes too.
			foreach (XmlElement eventsNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))

			{

				if (eventsNode.Attributes["beginCode"] != null)

				{

					eventsNode.Attributes["beginCode"].Value = eventsNode.Attributes["beginCode"].Value.Replace(oldName, newName);

				}



				if (eventsNode.Attributes["endCode"] != null)

				{

					eventsNode.Attributes["endCode"].Value = eventsNode.Attributes["endCode"].Value.Replace(oldName, newName);

				}

			}

		}



		/// <summary>
		/// The element is created in levelNode's document but is not attached anywhere, so the
		/// caller must append it. It holds one components node with a single general entry whose
		/// code and description are both "General".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]

		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)

		{

			//Creates the entityManager node 

			XmlNode entityManagerElement = levelNode.OwnerDocument.CreateElement("entityManager");



			// Creates the components node

			XmlElement entityManagerComponents = entityManagerElement.OwnerDocument.CreateElement("components");

			entityManagerElement.AppendChild(entityManagerComponents);



			// Generates the general node

			XmlElement entityManagerGeneralNode = entityManagerComponents.OwnerDocument.CreateElement("general");

			entityManagerComponents.AppendChild(entityManagerGeneralNode);

			entityManagerGeneralNode.Attributes.Append(entityManagerGeneralNode.OwnerDocument.CreateAttribute("code"));

			entityManagerGeneralNode.Attributes.Append(entityManagerGeneralNode.OwnerDocument.CreateAttribute("description"));



			entityManagerGeneralNode.Attributes["code"].Value = "General";

			entityManagerGeneralNode.Attributes["description"].Value = "General";



			return (XmlElement)entityManagerElement;

		}

		#endregion



	}

}
