/*
 * Rewrites a pattern instance XML document in place during import. GlobalPreInstanceValidation
 * runs domain checks on variables, filter attributes and attributes. GlobalReplacement then
 * applies a fixed sequence of conversions to the same XmlDocument, so each step sees the changes
 * made by the steps before it. ConvertReportAttributes moves report settings onto the sibling
 * modes element and merges report attributes into the sibling attributes list.
 * ConvertEventsAndSubs normalizes event and subroutine names, and RemoveLinesInAllConditions runs
 * last to flatten condition values onto one line.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each report needs a sibling modes element and its own paperType and orientation
		/// attributes; if either is missing, the value lookups below dereference null.
		/// </summary>
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// if the report has report attributes, add them to the attributes node
			foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");

				report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				// Existing attributes get a UseIn of WorkWithAndExport only when the report lists
				// at least one reportAttribute; otherwise they get no UseIn at all.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode currentAttribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = currentAttribute.OwnerDocument.CreateAttribute("UseIn");
						currentAttribute.Attributes.Append(useIn);
						currentAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool found = false;
					foreach (XmlNode currentAttribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Setting UseIn here relies on the loop above having created it, which
						// holds because this loop runs only when reportAttribute nodes exist; a
						// match also needs a noSkip attribute.
						if (currentAttribute.Attributes["noSkip"] != null && this.GetAttributeName(reportAttribute.Attributes["name"].Value) == GetQualifiedAttributeName(currentAttribute.Attributes["attribute"].Value, currentModel))
						{
							currentAttribute.Attributes["UseIn"].Value = "All";
							found = true;
						}
					}

					// A report attribute with no matching grid attribute is appended as a new
					// attribute marked Report, copying its name and description, then passed to
					// DumpWPB.
					if (!found)
					{
						XmlElement attributeWpa = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(attributeWpa);

						XmlAttribute attributeName = attributeWpa.OwnerDocument.CreateAttribute("attribute");
						attributeName.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute description = attributeWpa.OwnerDocument.CreateAttribute("description");
						description.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = attributeWpa.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";

						attributeWpa.Attributes.Append(useIn);
						attributeWpa.Attributes.Append(attributeName);
						attributeWpa.Attributes.Append(description);

						DumpWPB(attributeWpa, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		/// <summary>
		/// ConvertEvents turns event nodes into eventOrSub nodes, which the loop below then
		/// rewrites.
		/// </summary>
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			this.ConvertEvents(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement elem in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (elem.Attributes["type"].Value == "Subroutine")
				{
					elem.Attributes["type"].Value = "Sub";

					// Surrounding quotes are stripped from subroutine names, so "'Refresh'"
					// (length 9) becomes Substring(1, 7), which is "Refresh".
					if (elem.Attributes["name"].Value.StartsWith("'") && elem.Attributes["name"].Value.EndsWith("'"))
					{
						elem.Attributes["name"].Value = elem.Attributes["name"].Value.Substring(1, elem.Attributes["name"].Value.Length - 2);
					}
				}
				else if (elem.Attributes["name"].Value == "NewControl.Click")
				{
					// Non-subroutine entries keep their names, except NewControl.Click, which is
					// renamed to the quoted 'DoInsert'.
					elem.Attributes["name"].Value = "'DoInsert'";
				}
			}

		}

		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			//Property Domain applies for Variables, Attributes and Filter Attributes
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		public void GlobalReplacement(XmlDocument instanceFile)
		{
			this.ReplaceTrnNodeWithK2BTrnNode(instanceFile); // this must go first, because it relies on certain structures that get renamed by other methods

			// Every step mutates the same document, so reordering them changes what later XPath
			// queries find.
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
			// Running last means it sees the document after all earlier conversions.
			this.RemoveLinesInAllConditions(instanceFile);
		}
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					// Only CRLF pairs are replaced, so "A\r\nB" becomes "A B", while a lone "\n"
					// stays.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}

			}
		}
	}
}
