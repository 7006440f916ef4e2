/*
 * Rewrites an imported pattern instance XML document in place. It moves each report's paper
 * settings onto its sibling modes element, merges report attributes into the attributes list,
 * renames events and subroutines, and turns line breaks inside conditions into spaces.
 * GlobalReplacement runs every conversion step in a fixed order on the same document, so each step
 * works on the output of the steps before it. GlobalPreInstanceValidation checks the domain
 * property on attributes, variables and filter attributes.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using System.Xml.Schema;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structures;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement xOutput in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute attPaperType = xOutput.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute attOrientation = xOutput.OwnerDocument.CreateAttribute("orientation");
				// The report's parent must have a modes child, and the report must carry both
				// paperType and orientation; otherwise these lines throw.
				xOutput.ParentNode.SelectSingleNode("modes").Attributes.Append(attPaperType);
				xOutput.ParentNode.SelectSingleNode("modes").Attributes.Append(attOrientation);
				xOutput.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = xOutput.Attributes["paperType"].Value;
				xOutput.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = xOutput.Attributes["orientation"].Value;
				// When the report has any reportAttribute, every existing attribute is first
				// tagged WorkWithAndExport. The matching loop below then raises matched entries to
				// All.
				if (xOutput.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attr in xOutput.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute attuseIn = attr.OwnerDocument.CreateAttribute("UseIn"); 
						attr.Attributes.Append(attuseIn);
						attr.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement n in xOutput.SelectNodes("reportAttribute"))
				{
					bool isAtt = false;
					foreach (XmlNode a in xOutput.ParentNode.SelectNodes("attributes/attribute"))
					{						
						// Only entries that carry noSkip are compared; every other entry keeps the
						// UseIn value it already has.
						if (a.Attributes["noSkip"] == null)
						{
							continue;
						}
						// A match sets UseIn to All, and more than one list entry can match the
						// same report attribute.
						if (GetAttributeByName(n.Attributes["name"].Value) == K2BAttributesExtractor.GetKbModelAttribute(a.Attributes["attribute"].Value, this.currentModel))
						{
							a.Attributes["UseIn"].Value = "All";
							isAtt = true;
						}
					}
					// A report attribute with no matching entry is added as a new attribute
					// element with UseIn set to Report, copying its name and description.
					if (!isAtt)
					{
						XmlElement newAtt = xOutput.OwnerDocument.CreateElement("attribute");
						xOutput.ParentNode.SelectSingleNode("attributes").AppendChild(newAtt);
						XmlAttribute xAtt = newAtt.OwnerDocument.CreateAttribute("attribute");
						xAtt.Value = n.Attributes["name"].Value;
						XmlAttribute xAttDs = newAtt.OwnerDocument.CreateAttribute("description");
						xAttDs.Value = n.Attributes["description"].Value;
						XmlAttribute xAttAtt = newAtt.OwnerDocument.CreateAttribute("UseIn");
						xAttAtt.Value = "Report";
						newAtt.Attributes.Append(xAttAtt);
						newAtt.Attributes.Append(xAtt);
						newAtt.Attributes.Append(xAttDs);
						ReplaceElement(newAtt, "attribute", ObjClass.Attribute);
					}
				}

			}
		}

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Event elements are converted to eventOrSub first, so the loop below finds them.
			ConvertTextToTabs(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement e in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (e.Attributes["type"].Value == "Subroutine")
				{
					e.Attributes["type"].Value = "Sub";
					// Quotes are stripped only when they wrap the whole name: 'Refresh' becomes
					// Refresh.
					if (e.Attributes["name"].Value.StartsWith("'") && e.Attributes["name"].Value.EndsWith("'"))
					{
						e.Attributes["name"].Value = e.Attributes["name"].Value.Substring(1, e.Attributes["name"].Value.Length - 2);
					}
					continue;
				}
				if (e.Attributes["name"].Value == "NewControl.Click")
				{
					// The click event of the new control becomes the quoted user event 'DoInsert'.
					e.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
		}

		public void GlobalReplacement(XmlDocument instanceFile)
		{
			ConvertActions(instanceFile);
			ConvertFilters(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConverParameters(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			AddEntityManager(instanceFile);
			ConvertComponentSection(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			// ConvertReportAttributes runs after the standard print and Excel actions are
			// converted to modes, so it can rely on the modes element those steps leave behind.
			ConvertReportAttributes(instanceFile);
			ConvertLink(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode xCond in instanceFile.SelectNodes("//condition"))
			{
				if(xCond.Attributes["value"] !=null)
				{
					// Only CRLF pairs are replaced, so a lone newline stays in the value;
					// conditions without a value attribute are skipped.
					xCond.Attributes["value"].Value = xCond.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
