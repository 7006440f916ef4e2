/*
 * Rewrites a converted pattern instance XML document and the user code strings stored in its
 * attributes, mostly by plain substring replacement. PostConversionMain runs a fixed sequence of
 * passes over the document. The entity-manager passes find `events/eventOrSub` nodes and rewrite
 * their `beginCode` and `endCode` attributes. The extended-tabs pass also merges one sub's code
 * into another and removes the merged sub. UpdateUserCode renames controls in a code string, and
 * the reserved-word pass renames actions along with their uses in code.
 * GenerateSingleEntityManager builds a detached skeleton element.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Expressions.Variables;
using Artech.Architecture.Language.Parser;
using Artech.Common.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Language.Visitor;
using Artech.Architecture.Language.ANTLRCommon;
using Artech.Architecture.Language.ANTLRCommon.SemanticModel;
using Artech.Architecture.Language.ANTLRCommon.Utils;
using Artech.Packages.Patterns.UI;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Common.Util;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.SD;
using Artech.Common.Resources;
using Artech.Common.Util.XmlUtil;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Dialogs;
using Artech.Architecture.Common.Exceptions;
using GarmeLin.K2B.Common;


using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus;
using Artech.Genexus.Common.Resources;
using LanviRa.Utils;
namespace GarmeLin.GarroTix {
	internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string @code, BaseCollection<ObjectTransformation> @objectTransformationList, System.Xml.XmlNode @parentNode) {
			// Each Replace is an ordinal substring replacement, so order matters.
			// "RptControlExcel" must be handled before "RptControl", or "RptControlExcel" would
			// become "ReportExcel" instead of "Export".
			string @codeUpdated = code.Replace("RptControlExcel", "Export");
			@codeUpdated = @codeUpdated.Replace("RptControl", "Report");
			@codeUpdated = @codeUpdated.Replace("K2BRefresh", "Refresh");
			@codeUpdated = @codeUpdated.Replace("NewControl", "Insert");
			// Being a substring match, this also changes any longer identifier that contains
			// "Grid1".
			@codeUpdated = @codeUpdated.Replace("Grid1", "Grid");
			@codeUpdated = @codeUpdated.Replace("PK2BLoadGridState", "K2BLoadGridState");
			@codeUpdated = @codeUpdated.Replace("K2BTransaccionContext", "K2BTrnContext");
			@codeUpdated = @codeUpdated.Replace("TopCompoment", "WebComponentTop");
			@codeUpdated = @codeUpdated.Replace("BottomCompoment", "WebComponentBottom");
			// This rename applies only when the code belongs to a node whose local name is
			// `workWith`.
			if (@parentNode.@LocalName == "workWith") {
				@codeUpdated = @codeUpdated.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}
			// For each name in `sdtConvertedToDomain`, the name is dropped before "()". For
			// example, "new MySdt()" becomes "new ()".
			foreach (string @sdtName in sdtConvertedToDomain) {
				@codeUpdated = @codeUpdated.Replace(string.Format("{0}()", @sdtName), "()");
			}
			// Transformations apply in collection order, so each later entry sees the text already
			// changed by earlier ones.
			foreach (ObjectTransformation @objectTransformation in @objectTransformationList) {
				@codeUpdated = @codeUpdated.Replace(@objectTransformation.OldName, @objectTransformation.NewName);
			}
			// The order converter runs last, with the default parser, on the fully renamed text.
			@codeUpdated = ToEvo3OrderConverter.ConvertCardalSourceToTilo(@codeUpdated, ParserType.Default);
			return @codeUpdated;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(System.Xml.XmlDocument @instanceFile, BaseCollection<ObjectTransformation> @objectTransformationList) {
			// Attribute-to-variable conversion runs before the extended-tabs merge. As a result,
			// the LoadAllTabs and SetWebComponent code is already rewritten when it gets merged.
			PostConversionConvertLink(@instanceFile);
			PostConversionGlobalUserCodeUpdate(@instanceFile.DocumentElement, @objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(@instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(@instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(@instanceFile.DocumentElement);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(System.Xml.XmlElement @documentElement) {
			// Each `events` element under any `entityManager` is handled on its own.
			foreach (System.Xml.XmlElement @eventsNode in @documentElement.SelectNodes("//entityManager/events")) {
				XmlElement @loadAllTabsSubNode = GetSubCodeBySubName("LoadAllTabs", @eventsNode);
				XmlElement @webComponentSubNode = GetSubCodeBySubName("SetWebComponent", @eventsNode);
				// The merge happens only when both subs exist. SetWebComponent's begin and end
				// code are joined with no separator between them.
				if (@loadAllTabsSubNode != null && @webComponentSubNode != null) {
					string @endCode = String.Empty;
					if (@webComponentSubNode.Attributes["beginCode"] != null) {
						@endCode += (string)@webComponentSubNode.Attributes["beginCode"].@InnerText;
					}
					if (@webComponentSubNode.Attributes["endCode"] != null) {
						@endCode += (string)@webComponentSubNode.Attributes["endCode"].@InnerText;
					}
					// If LoadAllTabs has no `endCode`, nothing is written and the SetWebComponent
					// sub stays in place. That sub is removed only after its code has been merged.
					if (@loadAllTabsSubNode.Attributes["endCode"] != null) {
						@endCode = ParseExtendedTabsCode((string)@loadAllTabsSubNode.Attributes["endCode"].@InnerText, @endCode);
						@loadAllTabsSubNode.Attributes["endCode"].@InnerText = @endCode;
						@eventsNode.RemoveChild(@webComponentSubNode);
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(System.Xml.XmlElement @documentElement) {
			// The XPath union picks up both `workWith` and `subWorkWith` elements at any depth in
			// the document.
			foreach (System.Xml.XmlNode @workWithNode in @documentElement.SelectNodes("//workWith | //subWorkWith")) {
				// Only the first `attributes` child is used, and nodes without one are skipped.
				// The `page` and `pageCount` values are passed to CopyAttribute together with both
				// nodes.
				XmlNode @pagingNode = @workWithNode.SelectSingleNode("attributes");
				if (@pagingNode != null) {
					K2BXMLParser.CopyAttribute(@workWithNode, @pagingNode, "page");
					K2BXMLParser.CopyAttribute(@workWithNode, @pagingNode, "pageCount");
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(System.Xml.XmlElement @documentElement) {
			// `beginCode` and `endCode` are converted independently, and a missing attribute is
			// simply skipped.
			foreach (System.Xml.XmlElement @eventOrSubNode in @documentElement.SelectNodes("//entityManager/events/eventOrSub")) {
				if (@eventOrSubNode.Attributes["beginCode"] != null) {
					@eventOrSubNode.Attributes["beginCode"].@InnerText = ConvertEntityManagerParmAttributeToVariable((string)@eventOrSubNode.Attributes["beginCode"].@InnerText);
				}
				if (@eventOrSubNode.Attributes["endCode"] != null) {
					@eventOrSubNode.Attributes["endCode"].@InnerText = ConvertEntityManagerParmAttributeToVariable((string)@eventOrSubNode.Attributes["endCode"].@InnerText);
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string @value) {
			// For each primary key attribute of the main transaction's root level, every
			// occurrence of the name gets an "&" prefix. "For Each Order Name" in four casings is
			// then restored to the bare attribute. For example, with key CustomerId, "Where
			// CustomerId = 1" becomes "Where &CustomerId = 1", while "for each Order CustomerId"
			// ends as "For Each Order CustomerId".
			foreach (TransactionAttribute @attribute in this._mainTransactionObject.Structure.Root.PrimaryKey) {
				string @s = "For Each Order " + @attribute.Name;
				// Two passes of double-space collapsing turn runs of up to four spaces into one.
				// This lets "For Each  Order" match the single-spaced patterns below.
				@value = @value.Replace("  ", " ");
				@value = @value.Replace("  ", " ");
				@value = @value.Replace(@attribute.Name, "&" + @attribute.Name);
				@value = @value.Replace("For Each Order &" + @attribute.Name, @s);
				@value = @value.Replace("for Each Order &" + @attribute.Name, @s);
				@value = @value.Replace("for each Order &" + @attribute.Name, @s);
				@value = @value.Replace("For each Order &" + @attribute.Name, @s);
			}
			return @value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string @loadAllTabsCode, string @webComponentCode) {
			// Renaming "&TabOption" also turns "&TabOptions" into "&Tabs". So
			// "&TabOptions.Add(&TabOption)" becomes "&Tabs.Add(&Tab)" before the line check below.
			loadAllTabsCode = @loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = @loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Lines are split on '\n' alone, so a trailing '\r' stays on each line and is kept
			// when the lines are rejoined.
			string[] @loadAllTabsCodeLineArray = @loadAllTabsCode.Split('\n');
			BaseCollection<string> @newLoadAllTabsCode = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
			for (int @i = 0; @i < @loadAllTabsCodeLineArray.Length; @i++) {
				// The check needs "&Tabs.Add(" at the very start of the line, so an indented line
				// gets no insertion. Before each matching line, three lines are inserted: the
				// link, the component type, and the web component code. For example, "&Tab =
				// new()", "&Tabs.Add(&Tab)" becomes "&Tab = new()", link, type, component code,
				// "&Tabs.Add(&Tab)".
				if (@loadAllTabsCodeLineArray[@i].StartsWith("&Tabs.Add(", StringComparison.InvariantCulture)) {
					@newLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					@newLoadAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					@newLoadAllTabsCode.Add(webComponentCode);
				}
				@newLoadAllTabsCode.Add(@loadAllTabsCodeLineArray[@i]);
			}
			// The lines are rejoined with "\n", which keeps the original line order.
			return String.Join("\n", @newLoadAllTabsCode);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string @subName, System.Xml.XmlElement @eventsNode) {
			// Only direct `eventOrSub` children are searched. The first one with type "Sub" and an
			// exactly matching, case-sensitive name is returned, or null if there is none.
			foreach (System.Xml.XmlElement @eventOrSubNode in @eventsNode.SelectNodes("eventOrSub")) {
				if (@eventOrSubNode.GetAttribute("type") == "Sub" && @eventOrSubNode.GetAttribute("name") == @subName) {
					return @eventOrSubNode;
				}
			}
			return null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(System.Xml.XmlNode @instanceNode) {
			// A path starting with "//" searches the whole owner document, not just the subtree
			// under `instanceNode`. Each matching action is renamed to its "User" form, and its
			// owner's event code is then rewritten.
			foreach (System.Xml.XmlNode @deleteActionNode in @instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]")) {
				@deleteActionNode.Attributes["name"].@InnerText = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(@deleteActionNode, "Delete", "UserDelete");
			}
			foreach (System.Xml.XmlNode @displayActionNode in @instanceNode.SelectNodes("//actions/action[@name=\"Display\"]")) {
				@displayActionNode.Attributes["name"].@InnerText = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(@displayActionNode, "Display", "UserDisplay");
			}
			foreach (System.Xml.XmlNode @insertActionNode in @instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]")) {
				@insertActionNode.Attributes["name"].@InnerText = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(@insertActionNode, "Insert", "UserInsert");
			}
			foreach (System.Xml.XmlNode @updateActionNode in @instanceNode.SelectNodes("//actions/action[@name=\"Update\"]")) {
				@updateActionNode.Attributes["name"].@InnerText = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(@updateActionNode, "Update", "UserUpdate");
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(System.Xml.XmlNode @actionNode, string @oldName, string @newName) {
			// Two levels up from the action is the element holding `actions`, and its
			// `events/eventOrSub` nodes are rewritten. The replacement is a plain substring
			// replacement of the old name with the new one.
			foreach (System.Xml.XmlElement @eventOrSubNode in @actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub")) {
				// Both branches give the same result: each code attribute that is present gets the
				// replacement, and a missing one is left alone.
				if (@eventOrSubNode.Attributes["beginCode"] != null && @eventOrSubNode.Attributes["endCode"] != null) {
					@eventOrSubNode.Attributes["beginCode"].@InnerText = ((string)@eventOrSubNode.Attributes["beginCode"].@InnerText).Replace(@oldName, @newName);
					@eventOrSubNode.Attributes["endCode"].@InnerText = ((string)@eventOrSubNode.Attributes["endCode"].@InnerText).Replace(@oldName, @newName);
				}
				else {
					if (@eventOrSubNode.Attributes["beginCode"] != null) {
						@eventOrSubNode.Attributes["beginCode"].@InnerText = ((string)@eventOrSubNode.Attributes["beginCode"].@InnerText).Replace(@oldName, @newName);
					}
					if (@eventOrSubNode.Attributes["endCode"] != null) {
						@eventOrSubNode.Attributes["endCode"].@InnerText = ((string)@eventOrSubNode.Attributes["endCode"].@InnerText).Replace(@oldName, @newName);
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode @levelNode) {
			// The elements are created in `levelNode`'s document but never attached to it, so the
			// caller must append the returned element. The shape is `entityManager` > `components`
			// > `general`, with `code` and `description` both set to "General".
			XmlElement @component = (XmlElement)levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement @componentsNode = (XmlElement)@component.OwnerDocument.CreateElement("components");
			@component.AppendChild(@componentsNode);
			XmlElement @componentEntity = (XmlElement)@componentsNode.OwnerDocument.CreateElement("general");
			@componentsNode.AppendChild(@componentEntity);
			@componentEntity.Attributes.Append(@componentEntity.OwnerDocument.CreateAttribute("code"));
			@componentEntity.Attributes.Append(@componentEntity.OwnerDocument.CreateAttribute("description"));
			@componentEntity.Attributes["code"].@InnerText = "General";
			@componentEntity.Attributes["description"].@InnerText = "General";
			return @component;
		}
	}
}
