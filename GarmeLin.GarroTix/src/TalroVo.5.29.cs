/*
 * Converts pattern instance XML in place by rewriting attributes and nodes on an XmlDocument or
 * XmlNode. Each Convert method handles one kind of node: standard actions, links, selection, view
 * and tab parameters, attributes and variables, order attributes, or filters. Most of the work is
 * passed to base-class helpers. ConvertStandardActionPrintAndExcelToModes hands its findings to
 * AddStandardMode, and ConvertFilters calls ConvertFilterControlInfo for each filter.
 * PostConversionConvertLink checks each link's "webpanel" value against currentModel through the
 * base-class indexer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modes = null;
			bool reportMode, exportMode;
			string condExport, condReport;

			if (isTabular)
			{
				// Both branches run the same steps, so isTabular does not change the outcome; an
				// existing "modes" child is reused, otherwise one is appended so the mode
				// attributes have a host.
				modes = objectNode.SelectSingleNode("modes");
				if (modes == null)
				{
					modes = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modes);
				}
			}
			else
			{
				modes = objectNode.SelectSingleNode("modes");
				if (modes == null)
				{
					modes = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modes);
				}
			}

			exportMode = false;
			reportMode = false;
			condReport = string.Empty;
			condExport = string.Empty;
			// Every action must carry a "name" attribute or this throws. If several actions share
			// a name, the last condition read wins. Example: Print with condition "X" and Excel
			// without one give Report="<default>", ReportCondition="X", Export="<default>" and no
			// ExportCondition.
			foreach (XmlNode standardAction in objectNode.SelectNodes("actions/action"))
			{
				if (standardAction.Attributes["name"].InnerText == "Excel")
				{
					exportMode = true;
					if (standardAction.Attributes["condition"] != null)
					{
						condExport = standardAction.Attributes["condition"].InnerText;
					}
				}
				if (standardAction.Attributes["name"].InnerText == "Print")
				{
					reportMode = true;
					if (standardAction.Attributes["condition"] != null)
					{
						condReport = standardAction.Attributes["condition"].InnerText;
					}
				}
			}

			// Both modes are always written, so a missing action is recorded explicitly as "False"
			// rather than left absent.
			AddStandardMode(modes, "Report", reportMode, condReport);
			AddStandardMode(modes, "Export", exportMode, condExport);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attribute;
			// XmlAttributeCollection.Append replaces an attribute of the same name, so calling
			// this twice for one mode keeps only the last value.
			attribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				attribute.InnerText = "<default>";
			}
			else
			{
				attribute.InnerText = "False";
			}
			modesNode.Attributes.Append(attribute);
			// Condition
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.InnerText = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile) 
		{
			// The "name" attribute is handled before it is renamed to "value", and the node
			// renames come last because the earlier XPath expressions still use "parameter" and
			// "parameters".
			BaseConvertAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			BaseConvertChangeName(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			BaseConvertNodeName(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			BaseConvertNodeName(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			// Validate that link destinations exit.
			foreach (XmlElement element in instanceFile.SelectNodes("//link"))
			{
				// Web Panel
				if (this.currentModel.GetObject(ObjClass.WebPanel, new QualifiedName("H" + this[element.Attributes["webpanel"].InnerText].ToString())) == null)
				{
					// A missing target is logged as a warning and as an error on the link's
					// great-grandparent node. The value is then replaced by _dummyWebPanelObject
					// so the BaseConvertLink call below still receives a name.
					String strError = "Link to web panel " + element.Attributes["webpanel"].InnerText + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(strError);
					this.LogInstanceError(element.ParentNode.ParentNode.ParentNode, strError);
					element.Attributes["webpanel"].InnerText = _dummyWebPanelObject.ToString();
				}
				BaseConvertLink(element, "webpanel", ObjClass.WebPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps repeat for selection, view and tab parameters. "domain" is
			// renamed to "basedOn" first so the link step finds it under its new name.
			BaseConvertChangeName(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			BaseConvertLink(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			BaseConvertAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			BaseConvertChangeName(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			BaseConvertLink(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			BaseConvertAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			BaseConvertChangeName(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			BaseConvertLink(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			BaseConvertAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			BaseConvertChangeName(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			BaseConvertLink(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attribute nodes whose name begins with "&" become "variable" nodes here, so the loop
			// below and the later "//attribute" steps act on disjoint sets.
			BaseConvertNodeName(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Example: a variable with name "&Count" and value "0" ends with name "Count" and
				// a new onLoadValue="0". An empty or absent value adds no onLoadValue.
				if (attribute.Attributes["name"].InnerText.StartsWith("&"))
				{
					attribute.Attributes["name"].InnerText = attribute.Attributes["name"].InnerText.Substring(1);
				}
				if (attribute.Attributes["value"] != null)
				{
					if (!String.IsNullOrEmpty(attribute.Attributes["value"].InnerText))
					{
						XmlAttribute onLoadValue = attribute.OwnerDocument.CreateAttribute("onLoadValue");
						onLoadValue.InnerText = attribute.Attributes["value"].InnerText;
						attribute.Attributes.Append(onLoadValue);
					}
				}
			}

			// Attribute
			BaseConvertChangeName(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			BaseConvertLink(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// This runs after the "&" prefix is stripped, so it sees plain variable names.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			BaseConvertChangeName(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			BaseConvertLink(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			// The node rename runs last because the two steps before it select "orderAttribute".
			BaseConvertNodeName(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Each filter must have saveState, name and Enable attributes, or this loop throws.
			// Both "<default>" and "<defautl>" become "True". Enable is compared
			// case-insensitively, so "False" also adds readOnly="True".
			foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filter.Attributes["saveState"].InnerText == "<default>")
				{
					filter.Attributes["saveState"].InnerText = "True";
				}
				if (filter.Attributes["saveState"].InnerText == "<defautl>")
				{
					filter.Attributes["saveState"].InnerText = "True";
				}
				filter.Attributes["name"].InnerText = this[filter.Attributes["name"].InnerText].ToString();

				if (filter.Attributes["Enable"].InnerText.ToLower() == "false")
				{
					XmlAttribute readOnlyState = filter.OwnerDocument.CreateAttribute("readOnly");
					readOnlyState.InnerText = "True";
					filter.Attributes.Append(readOnlyState);
				}
				this.ConvertFilterControlInfo(filter);
			}

			BaseConvertChangeName(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			BaseConvertLink(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			// This still uses the "filterAttributes" path, so it must run before the next line
			// renames that node to "attributes".
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			BaseConvertNodeName(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Filters without a controlInfo child are left unchanged. Otherwise its item value and
			// description references are converted through the BaseConvertLink overloads.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				var controlProperties = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				BaseConvertLink(controlProperties, "itemValues", "itemValue");
				BaseConvertLink(controlProperties, "itemValue", ObjClass.Attribute);
				BaseConvertLink(controlProperties, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
