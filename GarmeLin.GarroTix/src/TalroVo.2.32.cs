/*
 * Post-processes a converted pattern instance XML document in place, mostly by rewriting the event
 * code held in beginCode and endCode attributes of eventOrSub elements. PostConversionMain runs
 * the steps in a fixed order: link conversion, global user code update, turning primary-key
 * attributes into variables in entity manager events, merging the SetWebComponent sub into
 * LoadAllTabs, and then paging properties. Code is edited with plain substring replacements, so
 * the order of replacements decides the result. Other members rename reserved action names along
 * with their code, and build a detached entityManager element.
 */
using System;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UIControls;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.CrossPlatform;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Descriptors;
using System.Xml;
using Artech.Architecture.Language.Parser;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework.Storage;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Depends on the _mainTransactionObject and sdtConvertedToDomain members. Both must be
	/// populated before the conversion methods run.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region PostConversionDataRules

		/// <summary>
		/// Rewrites a code string through successive substring replacements. Longer names go first,
		/// so "RptControlExcel" becomes "Export"; if "RptControl" were replaced first, it would
		/// become "ReportExcel" instead. Each name in sdtConvertedToDomain followed by "()"
		/// collapses to "()", so "Foo()" becomes "()". Object transformations are then applied in
		/// collection order. The result goes through ToEvo3OrderConverter last.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			string newCode = code.Replace("RptControlExcel", "Export");
			newCode = newCode.Replace("RptControl", "Report");
			newCode = newCode.Replace("K2BRefresh", "Refresh");
			newCode = newCode.Replace("NewControl", "Insert");
			newCode = newCode.Replace("Grid1", "Grid");
			newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			newCode = newCode.Replace("TopCompoment", "WebComponentTop");
			newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

			// The descriptor rename only applies when the parent element is a workWith node.
			if (parentNode.LocalName == "workWith")
			{
				newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			foreach (string resultObject in sdtConvertedToDomain)
			{
				newCode = newCode.Replace($"{resultObject}()", "()");
			}

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				newCode = newCode.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}

			newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.Cardinal);

			return newCode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The parm-to-variable step runs before the tabs merge, so the SetWebComponent code is
			// already converted when it is copied into LoadAllTabs.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabsCode = null, webCompCode = null;
			string endcode = string.Empty, parsedLoadAllTabsCode;

			// An events element is changed only when it has both a LoadAllTabs sub and a
			// SetWebComponent sub. LoadAllTabs must also carry an endCode attribute; otherwise
			// both subs stay as they are.
			foreach (XmlElement entityManagerNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsCode = this.GetSubCodeBySubName("LoadAllTabs", entityManagerNode);
				webCompCode = this.GetSubCodeBySubName("SetWebComponent", entityManagerNode);

				if (loadAllTabsCode == null)
					continue;

				if (webCompCode == null)
					continue;

				// This is reset for each events element so code from one entity manager never
				// leaks into the next.
				endcode = string.Empty;

				// The web component code is the SetWebComponent beginCode followed directly by its
				// endCode, with no separator between them.
				if (webCompCode.Attributes["beginCode"] != null)
				{
					endcode += webCompCode.Attributes["beginCode"].Value;
				}

				if (webCompCode.Attributes["endCode"] != null)
				{
					endcode += webCompCode.Attributes["endCode"].Value;
				}

				if (loadAllTabsCode.Attributes["endCode"] == null)
					continue;

				parsedLoadAllTabsCode = this.ParseExtendedTabsCode(loadAllTabsCode.Attributes["endCode"].Value, endcode);

				loadAllTabsCode.Attributes["endCode"].Value = parsedLoadAllTabsCode;

				// The SetWebComponent sub is removed only after its code has been merged, so a
				// skipped element keeps it.
				entityManagerNode.RemoveChild(webCompCode);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributes;

			// A widget without an attributes child is skipped. For the others, "page" and then
			// "pageCount" are handled by the same helper.
			foreach (XmlNode widgetNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributes = (XmlNode)widgetNode.SelectSingleNode("attributes");

				if (attributes == null)
					continue;

				this.PostConversionConvertToFalseBasedOnAttributeValue(widgetNode, attributes, "page");

				this.PostConversionConvertToFalseBasedOnAttributeValue(widgetNode, attributes, "pageCount");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Both code attributes of every eventOrSub under an entity manager are rewritten. A
			// missing attribute is simply left absent.
			foreach (XmlElement exprCodeNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (exprCodeNode.Attributes["beginCode"] != null)
				{
					exprCodeNode.Attributes["beginCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(exprCodeNode.Attributes["beginCode"].Value);
				}

				if(exprCodeNode.Attributes["endCode"] != null)
				{
					exprCodeNode.Attributes["endCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(exprCodeNode.Attributes["endCode"].Value);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Runs once per primary-key attribute of the main transaction root. Each of the first
			// two passes halves runs of spaces, so four spaces become two and then one. Every
			// occurrence of the name gets an "&" prefix, and "&&" from names already prefixed is
			// folded back. The prefix is then removed after "For Each Order" in the four casings
			// listed, which normalises them to "For Each Order". Example with key CustomerId: "For
			// Each Order CustomerId" becomes "For Each Order &CustomerId" and then returns to "For
			// Each Order CustomerId".
			foreach (TransactionAttribute transactionAttribute in this._mainTransactionObject.Structure.Root.PrimaryKey)
			{
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(transactionAttribute.Name, "&" + transactionAttribute.Name);
				value = value.Replace("&&" + transactionAttribute.Name, "&" + transactionAttribute.Name);
				value = value.Replace("For Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("for Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("for each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("For each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
			}

			return value;
		}

		#endregion

		#region HelperFunctions

		// Parse the subs related to the extendedTabs
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// Remove TabOptions
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			//Possible error when there is no () in the constructor
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			// Splitting on '\n' alone keeps any '\r' on each line, and the join below uses '\n',
			// so the original line endings survive.
			var codeLines = loadAllTabsCode.Split('\n');

			var returnCodeLines = new BaseCollection<string>();

			// "&TabOption" also matches inside "&TabOptions", so "&TabOptions.Add(&TabOption)"
			// becomes "&Tabs.Add(&Tab)". That rewritten form is what the loop below detects.
			var replaceNewWebComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			replaceNewWebComponentCode = replaceNewWebComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < codeLines.Length; i++)
			{
				// Before each line that adds a tab, the inserted lines set the link, set the
				// component type and add the web component code. Those lines therefore apply to
				// the &Tab value that is about to be added. Every other line is copied unchanged.
				if (codeLines[i].Contains("&Tabs.Add("))
				{
					returnCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					returnCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					returnCodeLines.Add(replaceNewWebComponentCode);
				}

				returnCodeLines.Add(codeLines[i]);
			}

			return string.Join("\n", returnCodeLines);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Only direct eventOrSub children are searched. The first child whose type is exactly
			// "Sub" and whose name matches the given name case-sensitively wins. Each child is
			// expected to carry type and name attributes. The method returns null when nothing
			// matches.
			foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (eventOrSubNode.Attributes["type"].Value != "Sub")
					continue;

				if (eventOrSubNode.Attributes["name"].Value != subName)
					continue;

				return eventOrSubNode;
			}

			return null;
		}

		#endregion

		#region "Fix Reserved Words"
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Because the XPath starts with "//", it searches the whole owner document rather than
			// only instanceNode. Each of the four reserved action names gets the "User" prefix,
			// and the same rename is applied to the code.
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

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The action's parent is the actions element, so the grandparent is the element that
			// owns both actions and events. Every substring occurrence of the old name in that
			// element's event and sub code is replaced.
			foreach (XmlElement subNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (subNode.Attributes["beginCode"] != null)
				{
					subNode.Attributes["beginCode"].Value = subNode.Attributes["beginCode"].Value.Replace(oldName, newName);
				}

				if (subNode.Attributes["endCode"] != null)
				{
					subNode.Attributes["endCode"].Value = subNode.Attributes["endCode"].Value.Replace(oldName, newName);
				}
			}
		}

		#endregion

		#region WP Converter
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// Only the owner document of levelNode is used; the new element is not attached
			// anywhere. The caller must insert it, and it holds components containing a single
			// general entry whose code and description are both "General".
			XmlNode entityNode = levelNode.OwnerDocument.CreateElement("entityManager");

			XmlElement componentsNode = (XmlElement)entityNode.AppendChild(entityNode.OwnerDocument.CreateElement("components"));

			XmlElement general = (XmlElement)componentsNode.AppendChild(componentsNode.OwnerDocument.CreateElement("general"));
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("code")).Value = "General";
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("description")).Value = "General";

			return (XmlElement)entityNode;
		}
		#endregion
	}
}
