/*
 * Rewrites a pattern instance XML document in place so that it fits the layout the import expects.
 * GlobalReplacement is the entry point: it runs a fixed sequence of conversion steps over one
 * XmlDocument, so each step sees the output of the steps before it. The report step compares names
 * with the help of currentModel. GlobalPreInstanceValidation is a separate pass that checks domain
 * properties on variables, filter attributes and attributes.
 */
using System;

using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// For each report element, copies paperType and orientation onto the sibling modes
		/// element. It then sets UseIn on the sibling attributes: attributes named by the report
		/// get All, the others get WorkWithAndExport, and report attributes with no match are added
		/// with UseIn Report.
		/// </summary>
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.DocumentElement
				.SelectNodes("//report"))
			{
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
				// Appending an attribute with a name already on modes replaces the existing one,
				// so any earlier paperType or orientation there is overwritten by the report's
				// value.
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				// UseIn is only set when the report lists at least one reportAttribute. The
				// matching loop below reads UseIn on existing attributes, and this step makes sure
				// it is present first.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute("UseIn");
						attribute.Attributes.Append(useIn);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool attributeFound = false;
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip can be upgraded to All. Others keep
						// WorkWithAndExport even when their names match.
						if (attribute.Attributes["noSkip"] == null)
						{
							continue;
						}
						// Both sides are reduced to simple names, so a qualified name and an
						// unqualified one for the same attribute still match.
						if (this.GetAttributeSimpleName(reportAttribute.Attributes["name"].Value) != KBNamingHelper.GetKBObjectSimpleName(attribute.Attributes["attribute"].Value, currentModel))
						{
							continue;
						}
						attribute.Attributes["UseIn"].Value = "All";
						// The loop does not stop at the first match, so every matching attribute
						// is set to All.
						attributeFound = true;
					}
					if (!attributeFound)
					{
						XmlElement attributeElement = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes")
						.AppendChild(attributeElement);
						XmlAttribute attributeAttr = attributeElement.OwnerDocument.CreateAttribute("attribute");
						attributeAttr.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute descriptionAttr = attributeElement.OwnerDocument.CreateAttribute("description");
						descriptionAttr.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useinAttr = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						useinAttr.Value = "Report";
						attributeElement.Attributes.Append(useinAttr);
						attributeElement.Attributes.Append(attributeAttr);
						attributeElement.Attributes.Append(descriptionAttr);

						// The new element gets UseIn, attribute and description before it is
						// passed to ConvertObjectReference.
						this.ConvertObjectReference(attributeElement, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Renames event elements to eventOrSub first, so the loop below also handles the
			// converted events.
			this.ConvertElement(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					// Surrounding quotes are stripped, so 'Refresh' becomes Refresh.
					// NewControl.Click instead gains quotes as 'DoInsert'.
					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
					{
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
				{
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}


		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		/// <summary>
		/// Order matters because every step changes the same document. RemoveLinesInAllConditions
		/// runs last, so it also sees conditions written by the earlier steps.
		/// </summary>
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			this.ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			this.ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			this.ChangeVariableDefinition(instanceFile);
			this.ConvertStandardActionPrintAndExcelToModes(instanceFile);
			this.ConvertLink(instanceFile);
			this.ConvertSelectionViewAndTabsParameters(instanceFile);
			this.ConvertAttributesAndVariables(instanceFile);
			this.ConvertOrderAttributes(instanceFile);
			this.ConvertFilters(instanceFile);
			this.ConvertActions(instanceFile);
			this.ConvertComponentSection(instanceFile);
			this.ConvertReportAttributes(instanceFile);
			this.ConvertEventsAndSubs(instanceFile);
			this.ReplaceUDPCondition(instanceFile);
			this.AddEntityManager(instanceFile);
			this.ConverParameters(instanceFile);
			this.RemoveLinesInAllConditions(instanceFile);
		}

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] == null)
				{
					continue;
				}
				// Only CRLF pairs are replaced. For example, "A\r\nB" becomes "A B", while a lone
				// "\n" stays as it is.
				condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

	}
}
