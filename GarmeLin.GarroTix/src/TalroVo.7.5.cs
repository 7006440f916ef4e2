/*
 * Rewrites a pattern instance XML document in place during import. GlobalReplacement runs a fixed
 * sequence of conversion steps on one XmlDocument, so each step sees the edits made by the steps
 * before it. ConvertReportAttributes copies each report's paper settings onto the sibling modes
 * node and merges report attributes into the sibling attributes list, tagging each with a UseIn
 * value. ConvertEventsAndSubs normalizes subroutine types and names, and
 * RemoveLinesInAllConditions flattens condition text.
 */
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;


namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements a class that helps to custom 
	/// the import process from EntityServices 
	/// pattern
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Moves the paper type and orientation of each report 
		/// to the modes node and merges the report attributes 
		/// into the attributes list.
		/// </summary>
		/// <param name="instanceFile">Instance file</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// The XPath "//report" is absolute, so every report element in the document is
			// visited, not only those under FirstChild.
			foreach (XmlElement reportElement in instanceFile.FirstChild.SelectNodes("//report"))
			{
				XmlAttribute reportType = reportElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute reportOrientation = reportElement.OwnerDocument.CreateAttribute("orientation");
				// Each report's parent must have a modes child. Append replaces an existing
				// attribute of the same name, so repeated runs do not duplicate paperType or
				// orientation. A report missing either attribute makes the value copy below throw.
				reportElement.ParentNode.SelectSingleNode("modes").Attributes.Append(reportType);
				reportElement.ParentNode.SelectSingleNode("modes").Attributes.Append(reportOrientation);
				reportElement.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = 
					reportElement.Attributes["paperType"].Value;
				reportElement.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = 
					reportElement.Attributes["orientation"].Value;

				if (reportElement.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attributeElement in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						attributeElement.Attributes.Append(useIn);
						attributeElement.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in reportElement.SelectNodes("reportAttribute"))
				{
					// Reset for each report attribute. Several list entries can match, and each
					// match is set to All.
					bool found = false;
					foreach (XmlNode attributeElement in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only entries carrying noSkip are compared. Other entries keep the UseIn
						// value they already have.
						if (attributeElement.Attributes["noSkip"] == null)
							continue; 

						// Both names are passed through the helper lookups, using the current
						// model, before they are compared.
						if (this.GetPatternAttributeName(reportAttribute.Attributes["name"].Value) ==
							GetAttributeName(attributeElement.Attributes["attribute"].Value, base.currentModel)) 
							{
								attributeElement.Attributes["UseIn"].Value = "All";
								found = true;
							}
					}

					// A report attribute with no match becomes a new attribute entry marked
					// Report, with its name and description copied. For example, a reportAttribute
					// named CustomerName that matches nothing is appended to the attributes list
					// with UseIn="Report".
					if (!found)
					{
						XmlElement attributeElem = reportElement.OwnerDocument.CreateElement("attribute");
						reportElement.ParentNode.SelectSingleNode("attributes").AppendChild(attributeElem);

						XmlAttribute attributeName = attributeElem.OwnerDocument.CreateAttribute("attribute");
						attributeName.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute attributeDescription = attributeElem.OwnerDocument.CreateAttribute("description");
						attributeDescription.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute attributeUseIn = attributeElem.OwnerDocument.CreateAttribute("UseIn");
						attributeUseIn.Value = "Report";
						attributeElem.Attributes.Append(attributeUseIn);
						attributeElem.Attributes.Append(attributeName);
						attributeElem.Attributes.Append(attributeDescription);

						// Only the newly created element is passed here, so entries that matched
						// are left unchanged.
						this.ReplaceReferencesInCondition(attributeElem, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		/// <summary>
		/// Renames the event nodes, changes the subroutine
		/// type and removes the quotes from subroutine names.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			this.ReplaceReferencesInCondition(instanceFile.FirstChild, "//event", "eventOrSub");

			foreach (XmlElement eventOrSubElement in instanceFile.FirstChild.SelectNodes("//eventOrSub"))
			{
				// Subroutines become Sub. A name that starts with a quote loses its first and last
				// characters, for example "'Load'" (length 6) gives Substring(1, 4), which is
				// "Load".
				if (eventOrSubElement.Attributes["type"].Value == "Subroutine")
				{
					eventOrSubElement.Attributes["type"].Value = "Sub";
					if (eventOrSubElement.Attributes["name"].Value.Contains("'") &&
						eventOrSubElement.Attributes["name"].Value.StartsWith("'"))
					{
						eventOrSubElement.Attributes["name"].Value = 
							eventOrSubElement.Attributes["name"].Value.Substring(1, eventOrSubElement.Attributes
							["name"].Value.Length - 2);
					}
				}
				else if (eventOrSubElement.Attributes["name"].Value == "NewControl.Click")
				{
					// A non-subroutine NewControl.Click handler is renamed to the quoted user
					// event 'DoInsert'.
					eventOrSubElement.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		/// <summary>
		/// The explicit XmlElement cast throws if the document's first child is not an element,
		/// such as an XML declaration.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			this.ValidateDomainProperty((XmlElement)instanceFile.FirstChild, "//variables/variable");
			this.ValidateDomainProperty((XmlElement)instanceFile.FirstChild, "//filterAttribute");
			this.ValidateDomainProperty((XmlElement)instanceFile.FirstChild, "//attribute");
		}

		/// <summary>
		/// Global replacements
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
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
			ConvertComponentSection(instanceFile); //Do after ConvertActions
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			// Runs last in GlobalReplacement, so conditions written by earlier steps are flattened
			// too. Only CRLF pairs become spaces. A lone CR or LF is kept.
			foreach (XmlNode conditionElement in instanceFile.SelectNodes("//condition"))
			{
				if (conditionElement.Attributes["value"] != null)
				{
					conditionElement.Attributes["value"].Value = 
						conditionElement.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
