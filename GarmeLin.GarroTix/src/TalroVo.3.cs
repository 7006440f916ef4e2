/*
 * Rewrites a converted pattern instance XML document so that object references, event and sub
 * code, entity manager tab code and paging properties match the names the current model expects.
 * PostConversionMain runs the document-wide steps in a fixed order: link conversion, user code
 * renames, turning primary key attributes into variables, merging the SetWebComponent sub into
 * LoadAllTabs, then copying paging properties. ObjectInActionUpdate and
 * PostActionConversionFixReservedWords work on action nodes and are called on their own. The steps
 * share the rename list passed in, plus the fields currentModel, _mainTransactionObject and
 * sdtConvertedToDomain.
 */
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using System;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.ImportExport;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebForm.Value;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Tasks;
using Artech.Packages.Patterns.Connections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Layout;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		#region New Methods

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The gxobject reference is converted to a name here and again on the next line; a
			// null name leaves the action untouched.
			if ((actionNode.Attributes["gxobject"] != null) && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
			{
				string gxObjectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				//First try to read the tag attribute as is...
				if (gxObjectName != string.Empty &&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectName)) == null &&
					(KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObjectName)) == null) &&
					(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectName)) == null) &&
					(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectName)) == null))
				{
					//Then see if it was imported as a different name.
					bool isReferenceUpdated = false;
					// Every transformation whose OldName matches is applied, not just the first,
					// and the match ignores case; for example "customerview" matches an OldName of
					// "CustomerView", and the attribute then gets NewName with its stored casing.
					foreach (ObjectTransformation transformation in objectTransformationList)
					{
						if (transformation.OldName.ToLower() == gxObjectName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = transformation.NewName;
							isReferenceUpdated = true;
						}
					}

					// Fallback when no rename matched. Trace for "WWCustomerView": it becomes
					// "WWCustomerEntityManager" and is looked up as a web panel, then
					// "WWTCustomerEntityManagerT" and is looked up again; only web panels are
					// checked at this stage.
					if (!isReferenceUpdated)
					{
						//In 67 (aprox), the standard changed the sufix of the panels from "View" to "EntityManager".
						gxObjectName = gxObjectName.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObjectName;
							// Returning here skips the second rewrite and the warning.
							return;
						}

						//Transactions change the EntityView from "WWT" and the EntityManager from "WWTT" 
						gxObjectName = gxObjectName.Replace("WW", "WWT");
						gxObjectName = gxObjectName.Replace("EntityManager", "EntityManagerT");

						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObjectName;
							return;
						}

						// The message reports the name after both rewrites (for example
						// "WWTCustomerEntityManagerT"), not the value the attribute held.
						string warningMsg = "Object " + gxObjectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
						LogWarning(warningMsg);
						// The error is attached to the action's grandparent, which is the element
						// that holds the actions list.
						LogInstanceError(actionNode.ParentNode.ParentNode, warningMsg);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The "//" query searches the whole owner document, not only below documentElement.
			// The grandparent is passed along so UpdateUserCode can tell whether the code belongs
			// to a workWith.
			foreach (XmlElement eventOrSub in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["beginCode"] != null)
				{
					eventOrSub.Attributes["beginCode"].Value = UpdateUserCode(eventOrSub.Attributes["beginCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
				}
				if (eventOrSub.Attributes["endCode"] != null)
				{
					eventOrSub.Attributes["endCode"].Value = UpdateUserCode(eventOrSub.Attributes["endCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
		{
			//in Evo 3 the long name of some methods were changed
			string newString = code.Replace("RptControlExcel", "Export");
			newString = newString.Replace("RptControl", "Report");
			newString = newString.Replace("K2BRefresh", "Refresh");
			newString = newString.Replace("NewControl", "Insert");
			newString = newString.Replace("Grid1", "Grid");
			newString = newString.Replace("PK2BLoadGridState", "K2BLoadGridState");
			newString = newString.Replace("K2BTransaccionContext", "K2BTrnContext");
			newString = newString.Replace("TopCompoment", "WebComponentTop");
			newString = newString.Replace("BottomCompoment", "WebComponentBottom");

			//In EVO 32.1, we started to use independ programs in tables.
			if (parentNode.LocalName == "workWith")
			{
				newString = newString.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
			}

			// For each converted domain name X, a call written "X()" is reduced to "()".
			foreach (string domainDefinitionName in sdtConvertedToDomain)
			{
				newString = newString.Replace(string.Format("{0}()", domainDefinitionName), "()");
			}

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// Object renames run after the fixed renames above, so OldName is matched against
				// text that has already been rewritten, and here the match is case-sensitive.
				newString = newString.Replace(objectTransformation.OldName, objectTransformation.NewName);
			}

			//Cardinality Source to Evo3 Order
			newString = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newString, ParserType.Genexus);
			return newString;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The order counts: user code is renamed before primary key attributes become
			// variables, and the tab merge then reads the endCode that both earlier steps
			// produced.
			PostConversionConvertLink(instanceFile);
			PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);
			PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
			PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
			PostConversionConvertPagingProperties(instanceFile.DocumentElement);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
		{
			XmlElement loadAllTabsNode;
			XmlElement webComponentNode;
			string webComponentSetCode = string.Empty;
			string newLoadAllTabsCode;

			// Only events nodes that contain both a LoadAllTabs sub and a SetWebComponent sub are
			// changed.
			foreach (XmlElement currentEventsNode in documentElement.SelectNodes("//entityManager/events"))
			{
				loadAllTabsNode = GetSubCodeBySubName("LoadAllTabs", currentEventsNode);
				webComponentNode = GetSubCodeBySubName("SetWebComponent", currentEventsNode);

				if ((loadAllTabsNode != null) && (webComponentNode != null))
				{
					// Reset for each events node so that one entity manager's web component code
					// does not carry into the next.
					webComponentSetCode = string.Empty;
					if (webComponentNode.Attributes["beginCode"] != null)
					{
						webComponentSetCode = webComponentSetCode + webComponentNode.Attributes["beginCode"].Value;
					}
					if (webComponentNode.Attributes["endCode"] != null)
					{
						webComponentSetCode = webComponentSetCode + webComponentNode.Attributes["endCode"].Value;
					}

					// SetWebComponent is removed only when LoadAllTabs has an endCode; otherwise
					// both subs stay as they are.
					if (loadAllTabsNode.Attributes["endCode"] != null)
					{
						newLoadAllTabsCode = ParseExtendedTabsCode(loadAllTabsNode.Attributes["endCode"].Value, webComponentSetCode);

						loadAllTabsNode.Attributes["endCode"].Value = newLoadAllTabsCode;
						currentEventsNode.RemoveChild(webComponentNode);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertPagingProperties(XmlElement documentElement)
		{
			foreach (XmlNode parentNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
			{
				// Workwith nodes without an attributes child are skipped.
				XmlNode attributesNode = (XmlNode)parentNode.SelectSingleNode("attributes");
				if (attributesNode != null)
				{
					CopyPropertyFromOneXmlNodeToAnother(parentNode, attributesNode, "page");
					CopyPropertyFromOneXmlNodeToAnother(parentNode, attributesNode, "pageCount");
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
		{
			foreach (XmlElement eventOrSub in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
			{
				//beginCode
				if (eventOrSub.Attributes["beginCode"] != null)
				{
					eventOrSub.Attributes["beginCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSub.Attributes["beginCode"].Value);
				}
				//endCode
				if (eventOrSub.Attributes["endCode"] != null)
				{
					eventOrSub.Attributes["endCode"].Value = ConvertEntityManagerParmAttributeToVariable(eventOrSub.Attributes["endCode"].Value);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertEntityManagerParmAttributeToVariable(string value)
		{
			// The loop runs once for each primary key attribute. Trace for CustomerId:
			// "&CustomerId = CustomerId" becomes "&&CustomerId = &CustomerId" and then
			// "&CustomerId = &CustomerId". An attribute whose name contains the key name, such as
			// CustomerIdOld, also gets the "&" prefix.
			foreach (TransactionAttribute attr in _mainTransactionObject.Structure.Root.PrimaryKey)
			{
				// Two passes collapse runs of up to four spaces into one, so "For Each Order  &X"
				// written with extra spaces still matches the restore lines below.
				value = value.Replace("  ", " ");
				value = value.Replace("  ", " ");
				value = value.Replace(attr.Name, "&" + attr.Name);
				value = value.Replace("&&" + attr.Name, "&" + attr.Name);
				// Order clauses need the attribute, not the variable, so the "&" added above is
				// removed again for the four capitalisations handled here, and each is normalised
				// to "For Each Order".
				value = value.Replace("For Each Order &" + attr.Name, "For Each Order " + attr.Name);
				value = value.Replace("for Each Order &" + attr.Name, "For Each Order " + attr.Name);
				value = value.Replace("for each Order &" + attr.Name, "For Each Order " + attr.Name);
				value = value.Replace("For each Order &" + attr.Name, "For Each Order " + attr.Name);
			}
			return value;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
		{
			// Because this is a substring replace, "&TabOptions" also becomes "&Tabs", which
			// produces the "&Tabs.Add(" lines that the loop below looks for.
			loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
			loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");

			// Lines are split on '\n' only, so any '\r' stays at the end of each line and is kept
			// when the lines are joined again.
			string[] loadAllTabsCodeLines = loadAllTabsCode.Split('\n');

			BaseCollection<string> newLoadAllTabsCode = new BaseCollection<string>();
			webComponentCode = webComponentCode.Replace("&TabOption", "&Tab");
			// The web component code is rewritten to target the current tab, so each inserted copy
			// sets &Tab.WebComponent.
			webComponentCode = webComponentCode.Replace("Data.Object", "&Tab.WebComponent");

			for (int i = 0; i < loadAllTabsCodeLines.Length; i++)
			{
				// Only lines that begin with "&Tabs.Add(", after any leading whitespace, trigger
				// the insertion. The three setup lines go in before each Add, so every tab gets the
				// same web component code.
				if (loadAllTabsCodeLines[i].TrimStart().StartsWith("&Tabs.Add("))
				{
					newLoadAllTabsCode.Add("&Tab.Link = \"#EntityManagerLink#\"");
					newLoadAllTabsCode.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
					newLoadAllTabsCode.Add(webComponentCode);
				}
				// The original line is always kept, and it follows any block inserted for it.
				newLoadAllTabsCode.Add(loadAllTabsCodeLines[i]);
			}

			// webComponentCode can itself span several lines; it is inserted as a single entry and
			// joined as is.
			return string.Join("\n", newLoadAllTabsCode);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
		{
			foreach (XmlElement eventOrSubNode in eventsNode.SelectNodes("eventOrSub"))
			{
				// Every eventOrSub child must have both type and name attributes. The first
				// matching Sub is returned, and null is returned when none matches.
				if ((eventOrSubNode.Attributes["type"].Value == "Sub") && (eventOrSubNode.Attributes["name"].Value == subName))
				{
					return eventOrSubNode;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostActionConversionFixReservedWords(XmlNode instanceNode)
		{
			// Each of the four standard action names gets a "User" prefix, and the helper receives
			// the old and new names so it can update what refers to them. The "//" query searches
			// the whole document, not only below instanceNode.
			foreach (XmlNode insert in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
			{
				insert.Attributes["name"].Value = "UserInsert";
				PostConversionEventFixReservedWordsConversionChanged(insert, "Insert", "UserInsert");
			}

			foreach (XmlNode update in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
			{
				update.Attributes["name"].Value = "UserUpdate";
				PostConversionEventFixReservedWordsConversionChanged(update, "Update", "UserUpdate");
			}

			foreach (XmlNode deleteNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
			{
				deleteNode.Attributes["name"].Value = "UserDelete";
				PostConversionEventFixReservedWordsConversionChanged(deleteNode, "Delete", "UserDelete");
			}

			foreach (XmlNode display in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
			{
				display.Attributes["name"].Value = "UserDisplay";
				PostConversionEventFixReservedWordsConversionChanged(display, "Display", "UserDisplay");
			}
		}
		#endregion
	}
}
