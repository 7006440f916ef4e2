/*
 * Rewrites a pattern instance XML document in place during import, as part of the TalroVo helper
 * class. GlobalReplacement runs a fixed chain of conversions on one shared XmlDocument, so each
 * step sees the edits made by the steps before it. The methods here move report settings onto
 * modes, merge report attributes into the attribute list, rename events and subroutines, and
 * flatten condition text. GlobalPreInstanceValidation checks the domain property on variables,
 * filter attributes and attributes.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report copies its paperType and orientation values onto its modes child, so
			// every report is expected to have a modes element and both attributes.
			foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
				report.SelectSingleNode("modes").Attributes.Append(paperType);
				report.SelectSingleNode("modes").Attributes.Append(orientation);
				report.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				// When a report has any reportAttribute, every existing attribute is first marked
				// WorkWithAndExport; this gives each one a UseIn attribute that the matching loop
				// below can overwrite.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode selAttribute in report.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = selAttribute.OwnerDocument.CreateAttribute("UseIn");
						selAttribute.Attributes.Append(useIn);
						selAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				// Each reportAttribute is compared with the existing attributes that carry noSkip.
				// A match widens that attribute to UseIn All. If nothing matches, a new attribute
				// marked UseIn Report is appended and a view is generated for it.
				foreach(XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool hadObj = false;
					foreach(XmlNode att in report.SelectNodes("attributes/attribute"))
					{
						if (att.Attributes["noSkip"] != null)
						{
#pragma warning disable
							if (isAttributeEqual(reportAttribute.Attributes["name"].Value, currentModel, att.Attributes["attribute"].Value))
#pragma warning restore
							{
								att.Attributes["UseIn"].Value = "All";
								hadObj = true;
							}
						}
					}
					if (hadObj == false)
					{
						XmlElement attributeElement = report.OwnerDocument.CreateElement("attribute");
						report.SelectSingleNode("attributes").AppendChild(attributeElement);
						XmlAttribute attKey = attributeElement.OwnerDocument.CreateAttribute("attribute");
						attKey.InnerText = reportAttribute.Attributes["name"].Value;
						XmlAttribute description = attributeElement.OwnerDocument.CreateAttribute("description");
						description.InnerText = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						useIn.InnerText = "Report";
						attributeElement.Attributes.Append(useIn);
						attributeElement.Attributes.Append(attKey);
						attributeElement.Attributes.Append(description);
						generateViewForAttribute(attributeElement, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			variablesReplacePattern(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				// A subroutine becomes type Sub and loses one pair of surrounding quotes, so a
				// name 'Refresh' becomes Refresh.
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'")){
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value =="NewControl.Click"){
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The XPath expressions start with //, so matching nodes are found at any depth in the
			// document.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The steps run in this order on the same document. RemoveLinesInAllConditions comes
			// last, so it flattens the conditions left by all the earlier steps.
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertLink(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ConvertFilters(instanceFile);
			ConvertActions(instanceFile);
			ConvertComponentSection(instanceFile);
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			// Conditions without a value attribute are skipped. In the others, each CRLF pair
			// becomes one space, so "A = 1\r\nand B = 2" gives "A = 1 and B = 2"; a lone \n is
			// left as it is.
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}		
		}
	}
}
