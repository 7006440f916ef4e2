/*
 * Rewrites a converted pattern instance XML in place, renaming identifiers in the event code held
 * in beginCode and endCode attributes and reshaping nodes. PostConversionMain runs its steps in a
 * fixed order on one document: links, user code, key attributes in entityManager code, merging
 * SetWebComponent into LoadAllTabs, then paging properties. Key attribute names come from the
 * inherited _mainTransactionObject, so its primary key must be available before the entityManager
 * steps run. Other public methods rename reserved action names, build a general entityManager
 * node, and rename TrnMode parameter names in the document they receive.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Esta clase se usa para modificar la Instancia y/o la base de datos luego de que se realiza la conversión 
	/// de la Instancia
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region Instance Conversions: PostConversion Instance Functions
		/// <summary>
		/// Returns a rewritten copy of one block of user event code; parentNode is used only for
		/// its local name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Replacements run one after another on the running result, so order matters:
			// RptControlExcel is handled before RptControl, otherwise it would first become
			// ReportExcel. These are plain substring replacements, so a longer name that contains
			// a search text also changes, e.g. Grid12 becomes Grid2.
			string result = code.Replace("RptControlExcel", "Export");
			result = result.Replace("RptControl", "Report");
			result = result.Replace("K2BRefresh", "Refresh");
			result = result.Replace("NewControl", "Insert");
			result = result.Replace("Grid1", "Grid");
			result = result.Replace("PK2BLoadGridState", "K2BLoadGridState");
			result = result.Replace("K2BTransaccionContext", "K2BTrnContext");
			result = result.Replace("TopCompoment", "WebComponentTop");
			result = result.Replace("BottomCompoment", "WebComponentBottom");
			// The K2BPgmDesc rename applies only when the owning node is workWith; subWorkWith and
			// other parents keep the name.
			if (parentNode.LocalName == "workWith")
			{
				result = result.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// For each name in the inherited sdtConvertedToDomain list, a call written as Name()
			// loses the name when no letter, digit or underscore comes before it: with Foo in the
			// list, "x = Foo()" becomes "x = ()" while "MyFoo()" is kept.
			foreach (string val in base.sdtConvertedToDomain)
			{
				result = Regex.Replace(result, @"(?<!\w)" + Regex.Escape(val) + @"\(\)", "()");
			}

			// Transformations run in list order as substring replacements after the fixed renames
			// above, so an OldName can match text those renames produced.
			foreach (ObjectTransformation item in objectTransformationList)
			{
				result = result.Replace(item.OldName, item.NewName);
			}

			// The event-code conversion runs last, on the fully renamed text.
			result = ToEvo3OrderConverter.ConvertCardalSourceToTilo(result, ParserType.Events);
			return result;
		}
		/// <summary>
		/// Key attributes are prefixed in every entityManager eventOrSub before the ExtendedTabs
		/// merge, so the SetWebComponent code copied into LoadAllTabs already carries the &amp;
		/// prefixes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Reemplaza los "Link"
			this.PostConversionConvertLink(instanceFile);

			// Actualiza el código del usuario
			this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

			// Convierte los atributos de Parm a variables en el EntityManager
			this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);

			// Convierte el codigo de los ExtendedTabs
			this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);

			// Paging properties go last and touch only workWith and subWorkWith nodes that have an
			// attributes child.
			this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]  
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement webComponentNode, loadAllTabsNode;
			string webComponentCode, finalLoadAllTabsCode;
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				// Both subs are looked up among the direct eventOrSub children of this events
				// node; the merge happens only when both exist.
				loadAllTabsNode = this.GetSubCodeBySubName("LoadAllTabs", eventsNode);
				webComponentNode = this.GetSubCodeBySubName("SetWebComponent", eventsNode);
				if (loadAllTabsNode != null && webComponentNode != null)
				{
					// SetWebComponent's beginCode and endCode are joined with no separator between
					// them; either may be missing.
					webComponentCode = string.Empty;
					if (webComponentNode.Attributes["beginCode"] != null)
						webComponentCode += webComponentNode.Attributes["beginCode"].Value;

					if (webComponentNode.Attributes["endCode"] != null)
						webComponentCode += webComponentNode.Attributes["endCode"].Value;

					// Without an endCode on LoadAllTabs nothing changes and SetWebComponent is
					// kept; with one, the code is spliced in and SetWebComponent is removed so
					// that code appears only once.
					if (loadAllTabsNode.Attributes["endCode"] != null)
					{
						finalLoadAllTabsCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, webComponentCode);
						loadAllTabsNode.Attributes["endCode"].Value = finalLoadAllTabsCode;
						eventsNode.RemoveChild(webComponentNode);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]  
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode;
			// The union query returns workWith and subWorkWith nodes anywhere in the document, in
			// document order.
			foreach (XmlNode parentNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				// Nodes without a direct attributes child are skipped.
				if ((attributesNode = parentNode.SelectSingleNode("attributes")) != null)
				{
					CreateOrUpdateProperty(parentNode, attributesNode, "page");
					CreateOrUpdateProperty(parentNode, attributesNode, "pageCount");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]  
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			// Both code attributes of every eventOrSub under any entityManager's events are
			// rewritten; a missing attribute is skipped.
			foreach (XmlElement xmlElement in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (xmlElement.Attributes["beginCode"] != null)
				{
					xmlElement.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["beginCode"].Value);
				}

				if (xmlElement.Attributes["endCode"] != null)
				{
					xmlElement.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(xmlElement.Attributes["endCode"].Value);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]  
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// Each primary key attribute of the main transaction is handled in turn, with every
			// pass applied to the text left by the previous attribute.
			foreach (TransactionAttribute transactionAttribute in this._mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes of double-to-single space replacement shrink runs of up to four
				// spaces to one (four become two, then one), so the For Each Order fixes below can
				// match with a single space.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Whole-name replace: only standalone occurrences of the key name get "&" prefixed.
				// Names inside longer identifiers and ones already written as "&Name" are kept.
				value = Regex.Replace(value, @"(?<![\w&])" + Regex.Escape(transactionAttribute.Name) + @"(?!\w)", "&" + transactionAttribute.Name);
				// Key attributes in a For Each Order clause stay attribute references: for these
				// four spellings the & added above is removed again, and the clause is written as
				// For Each Order.
				value = value.Replace("For Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("for Each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("for each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
				value = value.Replace("For each Order &" + transactionAttribute.Name, "For Each Order " + transactionAttribute.Name);
			}
			return value;
		}

		
		/// <summary>
		/// Separa el codigo del atributo endCode en un array de string, e inserta antes de cada &amp;Tabs.Add las lineas de Tab.Link, Tab.ComponentType y el codigo del WebComponent
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]  
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// Renaming &TabOption to &Tab also turns &TabOptions into &Tabs, so &TabOptions.Add(
			// lines are caught by the &Tabs.Add( check below.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// Lines are split on '\n' only; a trailing '\r' stays on each line and survives the
			// join with '\n'.
			string[] loadAllTabsCodeLines = loadAllTabsCode.Split('\n');
			BaseCollection<string> parsedLoadAllTabsCodeLines = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");
			for (int i = 0; i < loadAllTabsCodeLines.Length; i++)
			{
				// Example: for the lines "&Tab = new()" and "&Tabs.Add(&Tab)", the output is the
				// first line, then the Link, ComponentType and web component lines, then the Add
				// line. The web component code is added as one element, so its own line breaks are
				// kept.
				if (loadAllTabsCodeLines[i].Contains("&Tabs.Add("))
				{
					parsedLoadAllTabsCodeLines.Add("&Tab.Link = \"#EntityManagerLink#\"");
					parsedLoadAllTabsCodeLines.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					parsedLoadAllTabsCodeLines.Add(webComponentCode);
				}
				parsedLoadAllTabsCodeLines.Add(loadAllTabsCodeLines[i]);
			}
			return String.Join("\n", parsedLoadAllTabsCodeLines);
		}

		
		/// <summary>
		/// Obtiene el nodo eventOrSub de tipo Sub cuyo nombre es subName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			// Returns the first direct eventOrSub child whose type is Sub and whose name matches
			// exactly, case included, or null when none does. Every child is expected to carry
			// type and name attributes.
			foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (string.Equals(eventOrSubNode.Attributes["type"].Value, "Sub") && string.Equals(eventOrSubNode.Attributes["name"].Value, subName))
				{
					return eventOrSubNode;
				}
			}
			return null;
		}  
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// The XPath starts with //, so it matches action nodes anywhere in instanceNode's
			// owner document, not only below instanceNode. Each renamed action then has the same
			// name renamed in the events of the node that owns its actions list.
			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				actionNode.Attributes["name"].Value = "UserInsert";
				this.PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				actionNode.Attributes["name"].Value = "UserUpdate";
				this.PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDelete";
				this.PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
			}

			foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				actionNode.Attributes["name"].Value = "UserDisplay";
				this.PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Two levels up from the action is the node that owns both "actions" and "events".
			// Only standalone names are renamed; longer names such as "InsertMode" and member
			// references such as "TrnMode.Insert" are kept.
			foreach (XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				// beginCode and endCode are optional and rewritten independently. With Insert to
				// UserInsert, a standalone "Insert" becomes "UserInsert" while "&Insert" stays.
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = Regex.Replace(eventNode.Attributes["beginCode"].Value, @"(?<![\w.&])" + Regex.Escape(oldName) + @"(?!\w)", newName);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = Regex.Replace(eventNode.Attributes["endCode"].Value, @"(?<![\w.&])" + Regex.Escape(oldName) + @"(?!\w)", newName);
				}
			}
		}

		//Genera el nodo del General EntityManger
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The new nodes belong to levelNode's document but are not attached to it; the caller
			// has to insert the returned entityManager, which holds components and, inside it,
			// general.
			XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(componentsNode);

			XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
			componentsNode.AppendChild(generalNode);

			// Sets "General" as code and description
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));
			generalNode.Attributes["code"].Value = "General";
			generalNode.Attributes["description"].Value = "General";

			return entityManagerNode;
		}

		//Reemplaza TrnMode por K2BTrnMode en el nombre de los nodos parameter.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// The // XPath covers every parameter node in the document, and each is expected to
			// have a name attribute.
			XmlNodeList parameterNodeList = instanceFile.DocumentElement.SelectNodes("//parameter");

			foreach (XmlNode parameterNode in parameterNodeList)
			{
				// Only names holding TrnMode followed by a dot change, and then every TrnMode in
				// the name is replaced: TrnMode.Insert becomes K2BTrnMode.Insert.
				if (parameterNode.Attributes["name"].Value.Contains("TrnMode."))
				{
					parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}
		#endregion
	}
}
