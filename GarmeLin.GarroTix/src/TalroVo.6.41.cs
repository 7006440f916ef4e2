/*
 * Rewrites an XML pattern instance document in place during import, moving and renaming nodes and
 * attributes into a new layout. GlobalReplacement runs a fixed sequence of conversion steps on one
 * shared XmlDocument, so each step sees the changes made by the steps before it.
 * ConvertReportAttributes and ConvertEventsAndSubs are two of those steps, and
 * RemoveLinesInAllConditions runs last. GlobalPreInstanceValidation is separate and passes
 * variable, filter attribute and attribute nodes to ValidateDomainProperty.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Each report element must have paperType and orientation attributes and a parent holding
		/// modes and attributes children; if any is absent, the indexer or SelectSingleNode returns
		/// null and the method throws.
		/// </summary>
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
				XmlAttribute xaReportPaperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute xaReportOrientation = report.OwnerDocument.CreateAttribute("orientation");

				// The attributes are appended before values are set because the
				// Attributes["paperType"] lookup below only finds them once they are in the
				// collection; Append also replaces any same-named attribute already on modes.
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(xaReportPaperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(xaReportOrientation);

				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				//Convert the use INCLUDES the attribute (move the use from the attribute to the report element
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode reportAttribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						var xaAttributeUseInAttribute = reportAttribute.OwnerDocument.CreateAttribute("UseIn");
						reportAttribute.Attributes.Append(xaAttributeUseInAttribute);
						reportAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool added = false;
					foreach (XmlNode attributeRelationship in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						// The report side has its model name removed and the relationship side is
						// qualified to currentModel's default model, so both names compare in the
						// same form.
						if (this.GetNoModelName(reportAttribute.Attributes["name"].Value) == attributeRelationship.Attributes["attribute"].Value.ModelQualifiedNameToDefaultModelQName(currentModel))
						{
							//Implict relationship: use=ALL
							if (attributeRelationship.Attributes["noSkip"] != null)
							{
								added = true;
								attributeRelationship.Attributes["UseIn"].Value = "All";
							}
						}
					}
					if (!added)
					{
						// An unmatched report attribute becomes a new attribute entry with its
						// name, description and UseIn=Report.
						var newAttributeRelationship = (XmlElement)report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttributeRelationship);

						var xaAttribute = newAttributeRelationship.OwnerDocument.CreateAttribute("attribute");
						xaAttribute.Value = reportAttribute.Attributes["name"].Value;

						var xaDescription = newAttributeRelationship.OwnerDocument.CreateAttribute("description");
						xaDescription.Value = reportAttribute.Attributes["description"].Value;

						var xaUseIn = newAttributeRelationship.OwnerDocument.CreateAttribute("UseIn");
						xaUseIn.Value = "Report";

						//INSERT Report attribute 
						newAttributeRelationship.Attributes.Append(xaUseIn);
						newAttributeRelationship.Attributes.Append(xaAttribute);
						newAttributeRelationship.Attributes.Append(xaDescription);

						ValidateRelationship(newAttributeRelationship, "attribute", ObjClass.Attribute);

					}
				}
			}
		}

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop below selects eventOrSub elements, so PullUpNodes must run first.
			this.PullUpNodes(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";

					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
					{
						// Quotes are removed from subroutine names, e.g. "'LoadGrid'" has Length
						// 10, so Substring(1, 8) gives "LoadGrid".
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
				{
					// Unlike subroutine names, the new event name keeps its quotes.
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
		/// The steps share and mutate one document, so changing their order changes what each later
		/// step finds.
		/// </summary>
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
			ConvertComponentSection(instanceFile);
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		//GeneXus does not support lines breaks inside the "if" condition. So to avoid breaking the generation, replace the "Enter" with "Space".
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					// Only "\r\n" pairs are replaced, e.g. "A = 1\r\nAND B" becomes "A = 1 AND B";
					// conditions without a value attribute are left as they are.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
