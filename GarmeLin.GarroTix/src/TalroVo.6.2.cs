/*
 * Rewrites a pattern instance XML document in place into a newer layout, with most helpers coming
 * from the PatternImportHelper base. GlobalReplacement runs a fixed chain of conversions on one
 * XmlDocument, and each step sees the tree the earlier ones left. GlobalPreInstanceValidation is a
 * separate entry that runs ValidateDomainProperty over variables, filter attributes and
 * attributes. The steps shown copy report paper settings into modes, merge report attributes into
 * the attribute list with a UseIn marker, rename events and flatten line breaks in condition
 * values.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

	

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report needs a modes child and paperType and orientation attributes, or these
			// lookups throw NullReferenceException.
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
				XmlAttribute modesAttPaper = instanceFile.CreateAttribute("paperType");
				XmlAttribute modesAttOri = instanceFile.CreateAttribute("orientation");

				// Appending an attribute whose name is already on modes replaces the old one, so
				// existing values are overwritten rather than duplicated.
				report.SelectSingleNode("modes").Attributes.Append(modesAttPaper);
				report.SelectSingleNode("modes").Attributes.Append(modesAttOri);
				
				report.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				// Existing attributes get a UseIn of WorkWithAndExport only when report attributes
				// exist. That guarantees UseIn is present when a match sets it to All below, since
				// that loop runs under the same condition.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attr in report.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInAtt = instanceFile.CreateAttribute("UseIn");
						attr.Attributes.Append(useInAtt);
						attr.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool doAdd = false;
					foreach (XmlNode attr in report.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip can match. Both names are normalized
						// through GetAttributeName and SpecifierAndName against currentModel
						// before comparing.
						if (attr.Attributes["noSkip"] == null)
						{
							continue;
						}
						if (GetAttributeName(reportAttribute.Attributes["name"].Value) == SpecifierAndName(attr.Attributes["attribute"].Value, currentModel))
						{
							attr.Attributes["UseIn"].Value = "All";
							doAdd = true;
						}
					}
					// An unmatched report attribute becomes a new attribute entry. For example,
					// name CustomerName gives an attribute element with UseIn Report, attribute
					// CustomerName and the copied description, whose specifier is then rewritten.
					if (!doAdd)
					{
						XmlElement newReportAttribute = instanceFile.CreateElement("attribute");
						report.SelectSingleNode("attributes").AppendChild(newReportAttribute);

						XmlAttribute attName = instanceFile.CreateAttribute("attribute");
						attName.Value = reportAttribute.Attributes["name"].Value; 
						XmlAttribute description = instanceFile.CreateAttribute("description");
						description.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = instanceFile.CreateAttribute("UseIn");
						useIn.Value = "Report";

						newReportAttribute.Attributes.Append(useIn);
						newReportAttribute.Attributes.Append(attName);
						newReportAttribute.Attributes.Append(description);

						ReplaceValueSpecifier(newReportAttribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Renaming comes first because the loop below selects by the new element name.
			Replace(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement item in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (item.Attributes["type"].Value.Equals("Subroutine"))
				{
					item.Attributes["type"].Value = "Sub";
					// For example, a Subroutine named 'Calc' becomes type Sub with name Calc. A
					// name quoted on one side only is left as is.
					if (item.Attributes["name"].Value.StartsWith("'") && item.Attributes["name"].Value.EndsWith("'"))
					{
						item.Attributes["name"].Value = item.Attributes["name"].Value.Substring(1, item.Attributes["name"].Value.Length - 2);
					}
				}
				else if (item.Attributes["name"].Value.Equals("NewControl.Click"))
				{
					// Any non-subroutine NewControl.Click event is renamed to the quoted
					// 'DoInsert'.
					item.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(System.Xml.XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Steps mutate the same document in this order, so moving one changes what the later
			// steps find.
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ChangeVariableDefinition(instanceFile);	
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertLink( instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ConvertFilters(instanceFile);
			ConvertActions(instanceFile);
			ConvertComponentSection( instanceFile);
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition( instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					// Only CRLF pairs are replaced, so "A\r\nB" becomes "A B", while a lone \n or
					// \r stays.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
 			}
		}
	}
}
