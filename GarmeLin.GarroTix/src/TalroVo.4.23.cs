/*
 * Converts imported pattern instance XML in place, as a set of steps over different element kinds.
 * Print and Excel actions become Report and Export attributes on a modes element. The other
 * Convert methods each run a fixed sequence of inherited XPath helpers over links, parameters,
 * attributes, variables, order attributes and filters. Within each sequence, the name and value
 * parsing call comes before the reference update on the same attribute. PostConversionConvertLink
 * then checks each link's web panel against currentModel and swaps in the dummy web panel's name
 * when the lookup fails.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{


		#region PrintAndExcel to PrintAndExport conversion -------------
		/// <summary>
		/// Scans every actions/action child. A Print action enables Report mode and an Excel action
		/// enables Export mode, and each carries over its condition. If several actions share a
		/// name, the last condition read wins. An action without a name attribute throws a
		/// NullReferenceException here.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool reportMode = false;
			bool hasReportMode = false;
			string reportCondition = string.Empty;
			string exportCondition = string.Empty;
			
			// Reuses an existing modes child; otherwise it creates one in the empty namespace and
			// appends it, so AddStandardMode always has a target.
			modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateNode(XmlNodeType.Element, "modes", "");
				objectNode.AppendChild(modesNode);
			}
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Print")
				{
					reportMode = true;
					if (actionNode.Attributes["condition"] != null)
					{
						reportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasReportMode = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}
			// Both modes are always written, so a missing action produces an explicit False rather
			// than leaving the attribute absent.
			AddStandardMode(modesNode, "Report", reportMode, reportCondition);
			AddStandardMode(modesNode, "Export", hasReportMode, exportCondition);
		}
		/// <summary>
		/// Writes an attribute named after the mode, "False" when absent and "&lt;default&gt;" when
		/// present. It adds mode plus "Condition" only for a non-empty condition. For example, mode
		/// "Export" with condition "&amp;x&gt;0" gives Export="&lt;default&gt;"
		/// ExportCondition="&amp;x&gt;0". XmlAttributeCollection.Append replaces any same-named
		/// attribute, so a repeat call overwrites.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute conditionAttribute;
			XmlAttribute modeAttribute;
			modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (!hasMode)
			{
				modeAttribute.InnerText = "False";
			}
			else
			{
				modeAttribute.InnerText = "<default>";
			}
			modesNode.Attributes.Append(modeAttribute);
			if (condition != string.Empty)//The action had conditions 
			{
				conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.InnerText = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}

		}
		#endregion

		#region Link objects conversion -------------
		#region Links Conversion
		public void ConvertLink(XmlDocument instanceFile)
		{
			XmlListAllElementsWithNameContained(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			XmlListAllElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			XmlListAllElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}
		
		/// <summary>
		/// For each link, looks up a web panel named "H" followed by the translated webpanel value.
		/// For example, "Orders" is looked up as "H" plus TranslateToValidGUIdentifier("Orders").
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string instanceErrorMsg;
			XmlNodeList linkNodeList = instanceFile.SelectNodes("//link");
			foreach (XmlElement linkElement in linkNodeList)
			{
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + TranslateToValidGUIdentifier(linkElement.GetAttribute("webpanel")).ToString())) == null)
				{
					instanceErrorMsg = "Link to web panel " + linkElement.GetAttribute("webpanel").ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(instanceErrorMsg);
					// The error is recorded against the link's great-grandparent node, not the
					// link itself.
					LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, instanceErrorMsg);
					// Redirecting to the dummy web panel before the reference call below lets a
					// missing panel still resolve to an object.
					linkElement.SetAttribute("webpanel", _dummyWebPanelObject.Name);
				}
				SetPropertyReferenceFromXml(linkElement, "webpanel", ObjClass.WebPanel);
			}
		}
		#endregion
		#endregion
		#region Selection, Tab and Perspective parameter conversion
		/// <summary>
		/// Applies the same three calls, in the same order, to selection, view and tab parameters.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile) 
		{
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			XmlListAllElementsWithNameContained(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			XmlListAllElementsWithNameContained(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			XmlListAllElementsWithNameContained(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}
		#endregion

		#region Attribute and variables conversion
		public void ConvertAttributesAndVariables(XmlDocument instanceFile) 
		{
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attribute elements whose name begins with "&" go to the variable pass; the loop
			// below then handles attributes/variable elements.
			XmlListAllElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			
			XmlNodeList InitializedVariableNodes = instanceFile.DocumentElement.SelectNodes("//attributes/variable");
			foreach (XmlNode VariableNode in InitializedVariableNodes)
			{
				// Drops one leading "&". For example, name="&Count" value="0" becomes name="Count"
				// with onLoadValue="0".
				if (VariableNode.Attributes["name"].Value.StartsWith("&"))
				{
					VariableNode.Attributes["name"].Value = VariableNode.Attributes["name"].Value.Substring(1);
				}
				// A missing or empty value leaves the variable without an onLoadValue attribute.
				if (VariableNode.Attributes["value"] == null || string.IsNullOrEmpty(VariableNode.Attributes["value"].Value))
				{
					continue;
				}
				XmlAttribute resultAttribute = VariableNode.OwnerDocument.CreateAttribute("onLoadValue");
				resultAttribute.InnerText = VariableNode.Attributes["value"].Value;
				VariableNode.Attributes.Append(resultAttribute);
			}

			// This pass runs after the variable names lose their "&", so the attribute references
			// and FixVariableBasedOnProperty see the stripped names.
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}
		#endregion

		#region OrderAttributes
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			XmlListAllElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
		#endregion

		#region FilterAttribute
		/// <summary>
		/// Each filterAttribute must carry saveState, name and Enable attributes, or the indexer
		/// returns null and the access throws.
		/// </summary>
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlNodeList filterAttributeNodes = instanceFile.DocumentElement.SelectNodes("//filterAttribute");
			XmlAttribute NewAttribute;
			foreach (XmlNode filterAttributeNode in filterAttributeNodes)
			{
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				// The name is translated before FixVariableBasedOnProperty below matches on it.
				filterAttributeNode.Attributes["name"].Value = TranslateToValidGUIdentifier(filterAttributeNode.Attributes["name"].Value);
				// ToLower makes "False" and "FALSE" match too. The readOnly flag is added only for
				// a false value.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					NewAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					NewAttribute.InnerText = "True";
					filterAttributeNode.Attributes.Append(NewAttribute);
				}
				// Runs per node inside the loop, so each filter's controlInfo is handled after its
				// own name translation.
				ConvertFilterControlInfo(filterAttributeNode);
			}
			// These calls run after the loop, so they operate on the already normalized filter
			// attributes.
			XmlParseAttributeNamesAndValues(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			XmlUpdateAttributeReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			XmlListAllElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}
		/// <summary>
		/// Does nothing when the filter has no controlInfo child. Otherwise it parses itemValues,
		/// then resolves itemValue and itemDescription as attribute references.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoElement;
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				XmlParseAttributeNamesAndValues(controlInfoElement, "itemValues", "itemValue");
				
				SetPropertyReferenceFromXml(controlInfoElement, "itemValue", ObjClass.Attribute);
				SetPropertyReferenceFromXml(controlInfoElement, "itemDescription", ObjClass.Attribute);
			}
		}
		#endregion
	}
}
