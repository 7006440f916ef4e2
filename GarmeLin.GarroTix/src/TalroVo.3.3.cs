/*
 * Rewrites a converted pattern instance XML document in place. PostConversionMain runs its steps
 * in a fixed order: link conversion, a rewrite of the beginCode and endCode text of every
 * eventOrSub, turning entity manager key attribute references into variables, merging the
 * SetWebComponent sub into LoadAllTabs, and renaming paging properties. Every code rewrite is a
 * plain string or regular-expression replacement on attribute values, so each step sees the text
 * left by the step before it. Action renaming is a separate public entry point that also rewrites
 * the event code of the element that owns the actions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

using Jalnora.Common.Collections;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Packages.Patterns.UI.InstanceDesigner;
using Jalnora.Packages.Patterns.Core;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.ManagedObjects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Models;
using Jalnora.Architecture.UI.Framework.Controls.RulesBinding;
using GarmeLin.K2B.Common;
using System.Linq;
using Jalnora.Architecture.Language.Parser;
using GarmeLin.K2B.Common.GxPatternWizard;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Reads inherited state: sdtConvertedToDomain in UpdateUserCode and _mainTransactionObject for
	/// the primary key attributes.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		//TRANSFORMATIONS
		//EVENTS
		//Delete - UserDelete
		//Insert - UserInsert
		//Update - UserUpdate
		//Display - UserDisplay

		#region PostConversionCodeUpdate

		//This method will update the events name from Update/Insert/Delete/Display to UserDelete/UserInsert/UserUpdate/UserDisplay
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// A path starting with "//" is resolved from the document root, so actions anywhere in
			// instanceNode's owning document match. Each action is renamed before the events of
			// its element are rewritten.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Rewrites the events of the action list's grandparent node, so every event of that
			// pattern element is affected, not only the renamed action's code. Only whole words that
			// are not variables are renamed, so "Insert" inside a longer word such as "UserInsert"
			// is left as it is.
			string oldNamePattern = $@"(?<![&\w]){Regex.Escape(oldName)}(?!\w)";
			// actionNode.ParentNode is the actions list, and its parent is the element whose
			// events are searched. With oldName "Insert", "Event Insert" becomes "Event
			// UserInsert" and "&Insert" is unchanged.
			foreach (XmlElement node in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				// A missing beginCode or endCode attribute is skipped.
				if (node.Attributes["beginCode"] != null)
					node.Attributes["beginCode"].Value = Regex.Replace(node.Attributes["beginCode"].Value, oldNamePattern, newName);

				if (node.Attributes["endCode"] != null)
					node.Attributes["endCode"].Value = Regex.Replace(node.Attributes["endCode"].Value, oldNamePattern, newName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			//ModelEventOrSub
			//beginCode
			//endCode

			//update all user code
			foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
			{
				// The grandparent is the element that owns the events list, and UpdateUserCode
				// uses it to detect workWith code.
				if (node.Attributes["beginCode"] != null)
					node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);

				if (node.Attributes["endCode"] != null)
					node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// These are case-sensitive substring replacements, not whole-word ones, and their
			// order matters. RptControlExcel must be replaced before RptControl, or
			// "RptControlExcel" would become "ReportExcel" instead of "Export".
			string updatedCode = code.Replace("RptControlExcel", "Export");
			updatedCode = updatedCode.Replace("RptControl", "Report");
			updatedCode = updatedCode.Replace("K2BRefresh", "Refresh");
			updatedCode = updatedCode.Replace("NewControl", "Insert");
			updatedCode = updatedCode.Replace("Grid1", "Grid");
			updatedCode = updatedCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			updatedCode = updatedCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			updatedCode = updatedCode.Replace("TopCompoment", "WebComponentTop");
			updatedCode = updatedCode.Replace("BottomCompoment", "WebComponentBottom");

			// The PgmDescriptorTextBlock rename applies only to code whose owning element is a
			// workWith.
			if (parentNode.LocalName == "workWith")
			{
				updatedCode = updatedCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// For example, if the collection holds "Customer", a call "Customer()" is rewritten to
			// "()".
			foreach (var transaction in sdtConvertedToDomain)
			{
				updatedCode = updatedCode.Replace($"{transaction}()", "()");
			}

			// This runs after the fixed renames, so an OldName has to match the already renamed
			// text.
			foreach (var item in objectTransformationList)
			{
				updatedCode = updatedCode.Replace(item.OldName, item.NewName);
			}

			// The event-code conversion runs last, on fully renamed text.
			updatedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(updatedCode, ParserType.Events);
			return updatedCode;
		}

		#endregion

		#region PostConversionMain

		/// <summary>
		/// The extended tabs step searches for "&amp;TabOption" and "&amp;Tabs.Add(" in the code
		/// left by the global user code update, so the steps must run in this order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			//Editable Grid + Commandbar + Paging + previous next
			PostConversionConvertLink(instanceFile);

			//Update all user code
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			//Convert EntityManager Parm Attribute to Variable
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);

			//Fix EntityManager Extended Tabs Code (generated code updated to new format, but user code still in old format)
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			// Each entityManager events list is handled on its own, and a list lacking either sub
			// is left untouched.
			foreach (XmlElement entityEvents in documentElement.SelectNodes("//entityManager/events"))
			{
				XmlElement loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", entityEvents);
				XmlElement setWebComponentNode = GetSubCodeBySubName("SetWebComponent", entityEvents);

				if (loadAllTabsNode == null || setWebComponentNode == null)
					continue;

				// The begin and end code are joined with no separator.
				string code = string.Empty;
				if (setWebComponentNode.Attributes["beginCode"] != null)
				{
					code = code + setWebComponentNode.Attributes["beginCode"].Value;
				}
				if (setWebComponentNode.Attributes["endCode"] != null)
				{
					code = code + setWebComponentNode.Attributes["endCode"].Value;
				}
				// SetWebComponent is removed only when LoadAllTabs has endCode to receive its
				// code; otherwise both subs stay as they were.
				if (loadAllTabsNode.Attributes["endCode"] != null)
				{
					string extendedTabCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, code);
					loadAllTabsNode.Attributes["endCode"].Value = extendedTabCode;
					entityEvents.RemoveChild(setWebComponentNode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			// Both workWith and subWorkWith elements are handled; an element without an attributes
			// child is skipped.
			foreach (XmlNode node in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				XmlNode attributesNode = (XmlNode)node.GetFirstChild("attributes");

				if (attributesNode != null)
				{
					RenameModelProperty(node, attributesNode, "page");
					RenameModelProperty(node, attributesNode, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Only code under entityManager events is affected; other eventOrSub code keeps bare
			// attribute names.
			foreach (XmlElement evOrSub in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (evOrSub.Attributes["beginCode"] != null)
				{
					evOrSub.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(evOrSub.Attributes["beginCode"].Value);
				}

				if (evOrSub.Attributes["endCode"] != null)
				{
					evOrSub.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(evOrSub.Attributes["endCode"].Value);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Each primary key attribute of the main transaction's root level is handled in turn,
			// and every pass works on the text left by the previous one.
			foreach (TransactionAttribute attribute in ((TransactionLevel)this._mainTransactionObject.Structure.Root).PrimaryKey)
			{
				// Two passes collapse runs of up to four spaces into one: four become two, then
				// one. This lets the "For Each Order" forms below match.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Every whole-word occurrence of the key attribute name that is not already a
				// variable gets prefixed with "&"; longer identifiers such as "CustomerId" are kept.
				value = Regex.Replace(value, $@"(?<![&\w]){Regex.Escape(attribute.Name)}(?!\w)", $"&{attribute.Name}");
				// Order clauses must keep the attribute itself. For example, with key CustomerId,
				// "for each Order CustomerId" first becomes "for each Order &CustomerId" and is
				// then restored as "For Each Order CustomerId". Only the four casings listed are
				// restored.
				value = value.Replace($"For Each Order &{attribute.Name}", $"For Each Order {attribute.Name}");
				value = value.Replace($"for Each Order &{attribute.Name}", $"For Each Order {attribute.Name}");
				value = value.Replace($"for each Order &{attribute.Name}", $"For Each Order {attribute.Name}");
				value = value.Replace($"For each Order &{attribute.Name}", $"For Each Order {attribute.Name}");
			}

			return value;
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// This replacement also turns "&TabOptions" into "&Tabs", so
			// "&TabOptions.Add(&TabOption)" becomes "&Tabs.Add(&Tab)", which the loop below
			// detects.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Splitting on '\n' leaves any '\r' at line ends, and joining with "\n" restores the
			// original line breaks.
			string[] linesLoadAllTabsCode = loadAllTabsCode.Split('\n');
			BaseCollection<string> lines = new BaseCollection<string>();
			string code = webComponentCode.Replace("&TabOption", "&Tab");
			code = code.Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < linesLoadAllTabsCode.Length; i++)
			{
				// For the lines "&Tab = new()" and "&Tabs.Add(&Tab)", the output is "&Tab =
				// new()", the Link line, the ComponentType line, the web component code, then
				// "&Tabs.Add(&Tab)". The insertion is repeated before every Add line.
				if (linesLoadAllTabsCode[i].Contains("&Tabs.Add("))
				{
					lines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					lines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					lines.Add(code);
				}
				lines.Add(linesLoadAllTabsCode[i]);
			}
			return String.Join("\n", lines);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Only direct eventOrSub children are searched. The first sub whose type and name
			// match exactly, with case counting, is returned, and null is returned when none
			// matches.
			foreach (XmlElement code in eventsNode.SelectNodes("eventOrSub"))
			{
				{
					if (code.GetAttribute("type") == "Sub")
					{
						if (code.GetAttribute("name") == subName)
							{
								return code;
							}
					}
				}
			}
			return null;
		}
	}
}
