/*
 * Rewrites a pattern instance XML document in place while it is imported. It adds a modes element
 * whose Report and Export settings come from Print and Excel actions. It also renames parameter,
 * link and attribute nodes and attributes, and turns domain, attribute and web panel names into
 * object references through inherited helpers. Each public method walks the whole document with
 * XPath, and the class keeps no fields of its own. Within a method the step order matters, because
 * later XPath queries rely on names that earlier renames produce.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Encoding;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Every selection is converted as non-tabular, and each view tab passes true only when its
		/// type attribute is exactly "Tabular".
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
				ConvertStandardActionPrintAndExcelToModes(node, false);

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				if (node.Attributes["type"].Value == "Tabular")
					ConvertStandardActionPrintAndExcelToModes(node, true);
				else
					ConvertStandardActionPrintAndExcelToModes(node, false);
			}
		}
		/// <summary>
		/// Reuses an existing modes child or appends a new one. It then scans the actions for the
		/// fixed names Excel and Print. Both modes are always written, so a node with neither
		/// action gets Report="False" and Export="False". If a name repeats, the last action that
		/// carries a condition attribute supplies the condition.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool isExportActionModeByCondition;
			bool isReportActionModeByCondition;
			string exportActionCondition;
			string reportActionCondition;
			if (!isTabular)
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			isExportActionModeByCondition = false;
			isReportActionModeByCondition = false;
			reportActionCondition = string.Empty;
			exportActionCondition = string.Empty;
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel") //The action name is a fixed name
				{
					isExportActionModeByCondition = true;
					if (actionNode.Attributes["condition"] != null)
						exportActionCondition = actionNode.Attributes["condition"].Value;
				}
				if (actionNode.Attributes["name"].Value == "Print") //The action name is a fixed name
				{
					isReportActionModeByCondition = true;
					if (actionNode.Attributes["condition"] != null)
						reportActionCondition = actionNode.Attributes["condition"].Value;
				}
			}
			AddStandardMode(modesNode, "Report", isReportActionModeByCondition, reportActionCondition);
			AddStandardMode(modesNode, "Export", isExportActionModeByCondition, exportActionCondition);
		}

		/// <summary>
		/// A present mode gets "&lt;default&gt;" and an absent one gets "False". For example, mode
		/// "Export" with condition "&amp;x&gt;0" yields Export="&lt;default&gt;" and
		/// ExportCondition="&amp;x&gt;0". An empty condition adds no condition attribute. Appending
		/// an attribute whose name already exists replaces the old one, so a second run leaves no
		/// duplicates.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute xmlAttr;
			XmlAttribute xmlAttrCondition;
			xmlAttr = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				xmlAttr.InnerText = "<default>";
			}
			else
			{
				xmlAttr.InnerText = "False";
			}
			modesNode.Attributes.Append(xmlAttr);
			if (condition != string.Empty)
			{
				xmlAttrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				xmlAttrCondition.InnerText = condition;
				modesNode.Attributes.Append(xmlAttrCondition);
			}
		}
		/// <summary>
		/// The parent parameters element is renamed last. This keeps the path
		/// //link/parameters/parameter matching for the three earlier steps.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			FixVariableName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string errorText;
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				// The target is looked up under "H" plus the name that GetObjectName derives from
				// the webpanel value.
				if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + GetObjectName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					errorText = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(errorText);
					// The error is attached three levels above the link element, not to the link
					// itself.
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, errorText);
					// A missing target is swapped for the dummy web panel's name, so the reference
					// conversion below still resolves to an existing object.
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertObjectReference(linkNode, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
			}
		}
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// For each of selection, view and tab, domain is renamed to basedOn first, because the
			// reference conversion reads basedOn.
			RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertObjectReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertObjectReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertObjectReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}
		public void ConvertAttributesAndVariables(XmlDocument instanceFile) {
			RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertObjectReferences(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			// Attribute elements whose name begins with "&" become variable elements here. This
			// takes them out of later //attribute queries, so they are not resolved as attributes.
			RenameNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips the leading "&", so "&Total" becomes "Total".
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				// A non-empty value is copied into onLoadValue, and the original value attribute
				// is kept.
				if (variableNode.Attributes["value"] != null && !String.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					XmlAttribute valueAttribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					valueAttribute.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(valueAttribute);
				}
			}
			// At this point //attribute matches only real attributes, so name becomes attribute
			// and is resolved against attribute objects.
			RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertObjectReferences(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// The rename and the conversion use //orderAttribute anywhere in the document. The
			// element rename below applies only to elements directly under order.
			RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertObjectReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			RenameNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
	}
}
