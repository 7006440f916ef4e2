/*
 * Rewrites a converted pattern instance XML document by editing the code text stored in its begin
 * and end code nodes and by adjusting its elements. PostConversionMain runs a fixed sequence of
 * passes over one document. The entity-manager passes merge the SetWebComponent sub into
 * LoadAllTabs and prefix the main transaction's primary-key attribute names with "&". Other
 * methods rename the reserved action names Insert, Update, Delete and Display and build a bare
 * entityManager element. The inherited sdtConvertedToDomain list and _mainTransactionObject must
 * be filled before the code-rewriting methods run.
 */
using System;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Packages.Patterns.WiseStructures;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Exceptions;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Exceptions;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.GXplorer.Common.AttributesBrowser;


using Artech.Architecture.Language.AssemblyLoader;

using Artech.Architecture.Common.Utils;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Services;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Language.Services.DataObjectsGenerator;
using Artech.Common.Helpers.Threading;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.BuildServices;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts.Attribute;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Common;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;
using Artech.Architecture.Language.Parser.Module;
using Artech.Genexus.Common.Objects.Transactions;
using GarmeLin.GarroTix;
using Artech.Architecture.Language.Parser.Common;
using Artech.Genexus.Common.Objects.DataViews;
using System.Runtime.CompilerServices;

namespace  GarmeLin.GarroTix
{
    
	/// <summary>
	/// Stateless apart from what PatternImportHelper supplies, so each method works only on the XML
	/// node it is handed.
	/// </summary>
	internal class TalroVo : PatternImportHelper 
	{		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			// Order matters: RptControlExcel must become Export before RptControl is replaced,
			// otherwise it would turn into ReportExcel. The same holds for PK2BLoadGridState
			// against any shorter match.
			string tempCode = code.Replace("RptControlExcel", "Export");
			tempCode = tempCode.Replace("RptControl", "Report");
			tempCode = tempCode.Replace("K2BRefresh", "Refresh");			
			tempCode = tempCode.Replace("NewControl", "Insert");
			// Every replacement is a plain substring match with no word boundaries, so for example
			// Grid12 becomes Grid2.
			tempCode = tempCode.Replace("Grid1", "Grid");
			tempCode = tempCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
			tempCode = tempCode.Replace("K2BTransaccionContext", "K2BTrnContext");
			tempCode = tempCode.Replace("TopCompoment", "WebComponentTop");
			tempCode = tempCode.Replace("BottomCompoment", "WebComponentBottom");
			// The rename of the program descriptor applies only when the code belongs to a
			// workWith node.
			if (parentNode.LocalName == "workWith")
			{
				tempCode = tempCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			foreach (var sdt in sdtConvertedToDomain)
			{
				// Drops the SDT name from constructor-style calls, so with an SDT named MySdt,
				// "new MySdt()" becomes "new ()".
				tempCode = tempCode.Replace(String.Format("{0}()", sdt), "()");
			}

			foreach (var xx in objectTransformationList)
			{
				// Transformations apply in list order on the running text, so a later entry can
				// rewrite the output of an earlier one.
				tempCode = tempCode.Replace(xx.OldName, xx.NewName);
			}

			tempCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(tempCode, ParserType.TransactionLayoutBlock);
			return tempCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The first pass receives the whole document and the rest receive its root element.
			// Each pass sees the edits of the passes before it.
			this.PostConversionConvertLink(instanceFile);
			this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			string webComponentBeginCode = string.Empty;
			XmlElement loadAllTabsSubNode = null;
			XmlElement subEndCodeNode = null;
			string finalCodeToInsert = null;			
			
			// For each entityManager events node, the pass needs both a LoadAllTabs sub and a
			// SetWebComponent sub. When either is missing, that node is left untouched.
			foreach (XmlElement eventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsSubNode = GetSubCodeBySubName("LoadAllTabs", eventsNode);
				subEndCodeNode = GetSubCodeBySubName("SetWebComponent", eventsNode);

				if (loadAllTabsSubNode == null || subEndCodeNode == null)
				{
					continue;
				}

				// Reset for each events node so that code from a previous node is not carried into
				// the next one.
				webComponentBeginCode = string.Empty;

				if (subEndCodeNode.SelectSingleNode("beginCode") != null)
				{
					webComponentBeginCode += subEndCodeNode.SelectSingleNode("beginCode").InnerText;					
				}

				if (subEndCodeNode.SelectSingleNode("endCode") != null )
				{
					webComponentBeginCode += subEndCodeNode.SelectSingleNode("endCode").InnerText;
				}

				// Without a LoadAllTabs endCode there is nothing to merge into, so SetWebComponent
				// is kept.
				if (loadAllTabsSubNode.SelectSingleNode("endCode") == null)
				{
					continue;
				}

				finalCodeToInsert = ParseExtendedTabsCode(loadAllTabsSubNode.SelectSingleNode("endCode").InnerText, webComponentBeginCode);
				loadAllTabsSubNode.SelectSingleNode("endCode").InnerText = finalCodeToInsert;
				// The SetWebComponent sub is removed only after its begin and end code have been
				// copied into LoadAllTabs.
				eventsNode.RemoveChild(subEndCodeNode);
			}
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			XmlNode attributesNode = null;
			
			// The XPath union selects workWith and subWorkWith elements anywhere in the document,
			// not just under documentElement.
			foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				attributesNode = (XmlNode)workWithNode.GetOrCreateNodeByPath("attributes");
				
				if (attributesNode == null)
				{
					continue;
				}

				AddMissingAttribute(workWithNode, attributesNode, "page");
				AddMissingAttribute(workWithNode, attributesNode, "pageCount");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{	
			// Rewrites the begin and end code of every entity-manager event or sub. Each node that
			// is absent is skipped.
			foreach (XmlElement eventNode in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				if (eventNode.SelectSingleNode("beginCode") != null)
				{
					eventNode.SelectSingleNode("beginCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("beginCode").InnerText);
				}
				if (eventNode.SelectSingleNode("endCode") != null)
				{
					eventNode.SelectSingleNode("endCode").InnerText = ConvertEntityManagerParmAttributeToVariable(eventNode.SelectSingleNode("endCode").InnerText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// With no primary-key attributes the text comes back unchanged, including its double
			// spaces.
			foreach (TransactionAttribute attribute in this._mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two halving passes reduce space runs of up to four to one, for example 4 spaces
				// to 2 to 1. This lets the "For Each Order" patterns below match.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				// Example with key CustomerId: "For each Order CustomerId where CustomerId = 1"
				// first becomes "For each Order &CustomerId where &CustomerId = 1". The next lines
				// then restore the order clause to "For Each Order CustomerId", normalizing its
				// case.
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
			// Because &TabOptions also contains &TabOption, "&TabOptions.Add(" turns into
			// "&Tabs.Add(", which is the text the loop below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
			// The text is split on line feeds only, so any carriage returns stay on the original
			// lines. The three inserted lines carry none.
			string[] codeByLines = loadAllTabsCode.Split('\n');
			BaseCollection<string> newLoadAllCode = new BaseCollection<string>();
			string auxLine = webComponentCode.Replace("&TabOption", "&Tab");
			// The merged SetWebComponent code goes through the same &TabOption rename, and its
			// Data.Object references are redirected to &Tab.WebComponent.
			auxLine = auxLine.Replace("Data.Object", "&Tab.WebComponent");
			for (int c = 0; c < codeByLines.Length; c++)
			{
				// Before each line that adds a tab, the link, the component type and the web
				// component code are inserted. Every original line is still kept, in order.
				if (codeByLines[c].Contains("&Tabs.Add("))
				{
					newLoadAllCode.Add("&Tab.Link = \"#EntityManagerLink#\"");					
					newLoadAllCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newLoadAllCode.Add(auxLine);
				}

				newLoadAllCode.Add(codeByLines[c]);

			}

			return String.Join("\n", newLoadAllCode.ToArray());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			
			// Returns the first eventOrSub whose type is exactly "Sub" and whose name equals
			// subName, using case-sensitive comparison. Returns null when none matches.
			foreach (XmlElement subNode in eventsNode.SelectNodes("eventOrSub"))
			{
				if (subNode.SelectSingleNode("type").InnerText == "Sub" && subNode.SelectSingleNode("name").InnerText == subName)
				{
					return subNode;
				}
			}			
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// The leading "//" makes the search run over the whole owner document, not just
			// instanceNode. Nodes are matched on their name attribute, but the text of the name
			// child element is what gets rewritten.
			foreach (XmlNode insertActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				insertActionNode.SelectSingleNode("name").InnerText = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(insertActionNode, "Insert", "UserInsert");
			}

			foreach (XmlNode updateActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				updateActionNode.SelectSingleNode("name").InnerText = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(updateActionNode, "Update", "UserUpdate");
			}

			foreach (XmlNode deleteActionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				deleteActionNode.SelectSingleNode("name").InnerText = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(deleteActionNode, "Delete", "UserDelete");
			}

			foreach (XmlNode displayEventNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				displayEventNode.SelectSingleNode("name").InnerText = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(displayEventNode, "Display", "UserDisplay");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// Climbs from the action to the element that holds its actions list and edits that
			// element's events. Replacement is by substring, so "UpdateCount" would also become
			// "UserUpdateCount".
			foreach (XmlElement eventSubNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				if (eventSubNode.SelectSingleNode("beginCode") != null)
				{
					eventSubNode.SelectSingleNode("beginCode").InnerText = eventSubNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName);
				}
				if (eventSubNode.SelectSingleNode("endCode") != null)
				{
					eventSubNode.SelectSingleNode("endCode").InnerText = eventSubNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// levelNode only supplies the owner document. The element is not attached to it, so
			// the caller must append it. The result holds a single "General" component whose code
			// and description are both "General".
			XmlElement entityManager  = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement compoments = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild ( compoments );

			XmlElement general = compoments.OwnerDocument.CreateElement("general");
			compoments.AppendChild(general);

			general.AppendChild(general.OwnerDocument.CreateElement("code"));
			general.AppendChild(general.OwnerDocument.CreateElement("description"));

			general.SelectSingleNode("code").InnerText = "General";
			general.SelectSingleNode("description").InnerText = "General";
		
			return entityManager;
		}
	}
}
