/*
 * Rewrites a pattern instance XML document in place during import. GlobalReplacement runs a fixed
 * sequence of conversion passes over one XmlDocument, and each pass sees the changes made by the
 * passes before it. The passes shown copy report paper settings onto the sibling modes element and
 * tag attributes with a UseIn value or add report-only attributes. They also rename subroutine and
 * click events and flatten line breaks in condition values. GlobalPreInstanceValidation is a
 * separate entry point that checks domain properties on attributes, filter attributes and
 * variables.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    using System.Linq;
    using Artech.Packages.Patterns.Custom;

    internal partial class TalroVo : PatternImportHelper
	{
		// modes.paperType=report.paperType
		// modes.orientation=report.orientation
		// report.attributes.attribute.UseIn contains All
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Every report found anywhere is expected to sit beside modes and attributes under the
			// same parent, because all lookups go through ParentNode.
			XmlNodeList reportList = instanceFile.DocumentElement.SelectNodes("//report");
			foreach (XmlElement report in reportList)
			{
				var xmlPaperTypeAttribute = report.OwnerDocument.CreateAttribute("paperType");
				var xmlOrientationAttribute = report.OwnerDocument.CreateAttribute("orientation");

				// Appending an attribute whose name already exists replaces the old one, so modes
				// keeps a single paperType and orientation; if report lacks either attribute,
				// reading its Value throws.
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(xmlPaperTypeAttribute);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(xmlOrientationAttribute);

				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				// When any reportAttribute exists, every attribute first gets UseIn
				// WorkWithAndExport, so the loop below can overwrite UseIn on matches without a
				// null check.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						var xmlUseInAttribute = attribute.OwnerDocument.CreateAttribute("UseIn");
						attribute.Attributes.Append(xmlUseInAttribute);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool alreadyInFilterAdded = false;
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip can be matched to a report attribute;
						// the rest keep WorkWithAndExport.
						if (attribute.Attributes["noSkip"] == null)
							continue;

						// Both names are normalized before comparing, the model side against
						// currentModel.
						if (GetAttributeName(reportAttribute.Attributes["name"].Value) != GetModelAttributeName(attribute.Attributes["attribute"].Value, currentModel))
							continue;

						attribute.Attributes["UseIn"].Value = "All";
						alreadyInFilterAdded = true;
					}

					// A report attribute with no match becomes a new attribute element with UseIn
					// Report, copying its name and description, then passed to CheckNode as
					// ObjClass.Attribute.
					if (alreadyInFilterAdded == false)
					{
						var attributeNode = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(attributeNode);
						var xmlAttributeName = attributeNode.OwnerDocument.CreateAttribute("attribute");
						xmlAttributeName.Value = reportAttribute.Attributes["name"].Value;
						var xmlDescription = attributeNode.OwnerDocument.CreateAttribute("description");
						xmlDescription.Value = reportAttribute.Attributes["description"].Value;
						var xmlUseIn = attributeNode.OwnerDocument.CreateAttribute("UseIn");
						xmlUseIn.Value = "Report";

						attributeNode.Attributes.Append(xmlUseIn);
						attributeNode.Attributes.Append(xmlAttributeName);
						attributeNode.Attributes.Append(xmlDescription);

						CheckNode(attributeNode, "attribute", ObjClass.Attribute);
					}
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Collects events under the eventOrSub name first; the loop below only sees nodes that
			// call produced.
			SearchForEventOrSub(instanceFile.DocumentElement, "//event", "eventOrSub");

			// Search inside Events or Subs
			XmlNodeList eventOrSubList = instanceFile.DocumentElement.SelectNodes("//eventOrSub");
			foreach (XmlElement eventOrSubNode in eventOrSubList)
			{
				// Subroutine = Sub
				if (eventOrSubNode.Attributes["type"].Value == "Subroutine")
				{
					eventOrSubNode.Attributes["type"].Value = "Sub";

					string subName = eventOrSubNode.Attributes["name"].Value;
					// Example: 'Refresh' becomes Refresh, while a name with only one quote is kept
					// as is.
					if (subName.StartsWith("'") && subName.EndsWith("'"))
						eventOrSubNode.Attributes["name"].Value = subName.Substring(1, subName.Length - 2);
					// Renamed subroutines skip the NewControl.Click check.
					continue;
				}

				// NewControl.Click
				if (eventOrSubNode.Attributes["name"].Value == "NewControl.Click")
				{
					// 'DoInsert'
					eventOrSubNode.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		// MR Domains validation
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute"); 
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
		}
		// Global replacments
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// All calls mutate the same document, so their order decides what each later pass
			// finds.
			ConvertLink(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertActions(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertComponentSection(instanceFile);
			AddEntityManager(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertReportAttributes(instanceFile);
			ConverParameters(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ReplaceUDPCondition(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConvertFilters(instanceFile);
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode linkGX17Node in instanceFile.SelectNodes("//condition"))
			{
				if (linkGX17Node.Attributes["value"] == null)
					continue;
				// Only CRLF pairs become a space, so "A = 1\r\nAND B = 2" turns into "A = 1 AND B
				// = 2", while a lone \n stays.
				linkGX17Node.Attributes["value"].Value = linkGX17Node.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
	}
}
