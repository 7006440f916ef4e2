/*
 * Rewrites a pattern instance XML document in place during import. GlobalPreInstanceValidation
 * checks domain properties on variables, filter attributes and attributes. GlobalReplacement then
 * runs a fixed sequence of conversion steps over the same document. Of those steps, the report
 * step moves paper settings onto the sibling modes element and merges report attributes into the
 * attributes list. The event step renames event nodes and normalizes subroutine names, and the
 * final step flattens line breaks in conditions.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// For every report element, copies paperType and orientation onto the modes element under
		/// the report's parent, then merges reportAttribute children into that parent's attributes
		/// list; both the modes element and the two report attributes must exist.
		/// </summary>
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement reportOfElement in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = reportOfElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = reportOfElement.OwnerDocument.CreateAttribute("orientation");
				reportOfElement.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				reportOfElement.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				reportOfElement.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportOfElement.Attributes["paperType"].Value;
				reportOfElement.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportOfElement.Attributes["orientation"].Value;
				// Reports with any reportAttribute first give every existing attribute UseIn
				// WorkWithAndExport, because the matching loop below assigns to an existing UseIn
				// attribute rather than creating one.
				if (reportOfElement.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attributeOfElement in reportOfElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = attributeOfElement.OwnerDocument.CreateAttribute("UseIn");
						attributeOfElement.Attributes.Append(useIn);
						attributeOfElement.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttributeOfElement in reportOfElement.SelectNodes("reportAttribute"))
				{
					bool attributeFound = false;
					foreach (XmlNode attributeOfElement in reportOfElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip can match; names are compared after
						// ResolveAttributeName and AttributeNameFromKey with currentModel, and
						// every match is upgraded to All.
						if (attributeOfElement.Attributes["noSkip"] != null)
						{
							if (ResolveAttributeName(reportAttributeOfElement.Attributes["name"].Value) == AttributeNameFromKey(attributeOfElement.Attributes["attribute"].Value, currentModel))
							{
								attributeOfElement.Attributes["UseIn"].Value = "All";
								attributeFound = true;
							}
						}
					}
					// A report attribute with no match becomes a new attribute entry marked UseIn
					// Report, appended at the end of the attributes list and then passed to
					// InsertLinkElement.
					if (!attributeFound)
					{
						XmlElement attributeElement = reportOfElement.OwnerDocument.CreateElement("attribute");
						reportOfElement.ParentNode.SelectSingleNode("attributes").AppendChild(attributeElement);
						XmlAttribute executeName = attributeElement.OwnerDocument.CreateAttribute("attribute");
						executeName.Value = reportAttributeOfElement.Attributes["name"].Value;
						XmlAttribute executeDescription = attributeElement.OwnerDocument.CreateAttribute("description");
						executeDescription.Value = reportAttributeOfElement.Attributes["description"].Value;
						XmlAttribute useIn = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";
						attributeElement.Attributes.Append(useIn);
						attributeElement.Attributes.Append(executeName);
						attributeElement.Attributes.Append(executeDescription);
						InsertLinkElement(attributeElement, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop selects eventOrSub elements, so it depends on this call having produced
			// them from the event nodes.
			ReplaceAttributeValues(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					// Enclosing single quotes are stripped, so 'Refresh' becomes Refresh; a name
					// quoted at only one end is kept as is.
					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
					{
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
				{
					// Non-subroutine events named NewControl.Click are renamed to the quoted
					// 'DoInsert'.
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		/// <summary>
		/// Custom validations to perform, before the model replacements are applied. 
		/// </summary>
		/// <param name="instanceFile">The xml containing the instance model to convert</param>
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		
		/// <summary>
		/// Custom replacements to perform on the instance file. 
		/// </summary>
		/// <param name="instanceFile">The xml containing the instance model to convert</param>
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Steps run in this order on the same document, with line breaks in conditions
			// flattened after all other rewrites.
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

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode expressionReplace in instanceFile.SelectNodes("//condition"))
			{
				if (expressionReplace.Attributes["value"] != null)
				{
					// Only CRLF pairs become one space, so "A = 1\r\nand B" becomes "A = 1 and B";
					// a lone newline is left unchanged and conditions without a value attribute
					// are skipped.
					expressionReplace.Attributes["value"].Value = expressionReplace.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
