/*
 * Rewrites a pattern instance XML document in place during import. GlobalReplacement runs a fixed
 * sequence of conversion passes over the shared XmlDocument, so each pass sees the edits of the
 * ones before it. GlobalPreInstanceValidation checks domain properties separately. The passes
 * shown here select nodes by XPath and then edit attributes or append elements directly.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Copies each report's paperType and orientation onto its modes child, so every report
		/// must have both attributes and a modes element. It then reconciles the report's
		/// reportAttribute children with its attributes/attribute list through UseIn values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			IEnumerator reportsNode  = instanceFile.DocumentElement.SelectNodes("//report").GetEnumerator();
			while(reportsNode.MoveNext())
			{
				XmlElement report = (XmlElement)reportsNode.Current;
				XmlAttribute reportPaperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute reportOrientation = report.OwnerDocument.CreateAttribute("orientation");
				report["modes"].Attributes.Append(reportPaperType);
				report["modes"].Attributes.Append(reportOrientation);
				report["modes"].Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report["modes"].Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				// UseIn is added to the listed attributes only when reportAttribute children
				// exist. The loop below reads UseIn, and that loop only runs in this same case.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					IEnumerator reportAttributesNode = report.SelectNodes("attributes/attribute").GetEnumerator();
					while (reportAttributesNode.MoveNext())
					{
						XmlNode reportAttributeNode = (XmlNode)reportAttributesNode.Current;
						XmlAttribute attributeUseIn = reportAttributeNode.OwnerDocument.CreateAttribute("UseIn");
						reportAttributeNode.Attributes.Append(attributeUseIn);
						reportAttributeNode.Attributes["UseIn"].Value = "WorkWithAndExport";
					}				
				}
				IEnumerator reportAttributeElements = report.SelectNodes("reportAttribute").GetEnumerator();
				while (reportAttributeElements.MoveNext())
				{
					XmlElement reportAttribute = (XmlElement)reportAttributeElements.Current;
					bool exist = false;
					// The list is queried again for each reportAttribute, so attributes appended
					// for earlier unmatched reportAttributes are also scanned.
					IEnumerator attributesNode = report.SelectNodes("attributes/attribute").GetEnumerator();
					while(attributesNode.MoveNext())
					{
						XmlNode attributeNode = (XmlNode)attributesNode.Current;
						// A match needs a noSkip attribute and a true result from CheckRuleExist
						// for the reportAttribute's name and the linked model. Every matching
						// attribute becomes All.
						if(attributeNode.Attributes["noSkip"] != null && this.CheckRuleExist(reportAttribute.Attributes["name"].Value.ToString(), currentModel.GetLinkedModel( attributeNode.Attributes["attribute"].Value.ToString())))
						{
							attributeNode.Attributes["UseIn"].Value = "All";
							exist=true;
						}					
					}
					// For example, an unmatched reportAttribute named Total is appended as an
					// attribute with attribute="Total", its description and UseIn="Report", then
					// passed to PartHelper.
					if(exist==false)
					{
						XmlElement newReportAttribute = instanceFile.CreateElement("attribute");
						report["attributes"].AppendChild(newReportAttribute);
						XmlAttribute newReportAttributeAttributeName = newReportAttribute.OwnerDocument.CreateAttribute("attribute");
						newReportAttributeAttributeName.Value = reportAttribute.Attributes["name"].Value.ToString();
						XmlAttribute newReportAttributeAttributeDescription = newReportAttribute.OwnerDocument.CreateAttribute("description");
						newReportAttributeAttributeDescription.Value = reportAttribute.Attributes["description"].Value.ToString();
						XmlAttribute newReportAttributeAttributeUseIn = newReportAttribute.OwnerDocument.CreateAttribute("UseIn");
						newReportAttributeAttributeUseIn.Value = "Report";	
						newReportAttribute.Attributes.Append(newReportAttributeAttributeUseIn);
						newReportAttribute.Attributes.Append(newReportAttributeAttributeName);
						newReportAttribute.Attributes.Append(newReportAttributeAttributeDescription);
						this.PartHelper(newReportAttribute,"attribute",ObjClass.Attribute);
					}								
				}								
			}
		}

		/// <summary>
		/// Runs ConvertPatternPartToCData on //event before querying //eventOrSub. Subroutines
		/// become type Sub. A non-subroutine named NewControl.Click is renamed to the quoted
		/// 'DoInsert'.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{							
			ConvertPatternPartToCData(instanceFile.DocumentElement, "//event", "eventOrSub");

			IEnumerator eventOrSubsNode  = instanceFile.DocumentElement.SelectNodes("//eventOrSub").GetEnumerator();

			while(eventOrSubsNode.MoveNext())
			{
				XmlElement eventOrSub = (XmlElement)eventOrSubsNode.Current;
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
					{
						// A single pair of surrounding quotes is removed only when the name has
						// quotes at both ends, so 'PrintAll' becomes PrintAll.
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
				{
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}				
			}
		}		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			//ValidateImportedDomains
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable"); //ValidateVariableDomains
			// Filter attributes and all attribute elements are validated in addition to variables.
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");//ValidateFilterAttributeDomains		
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute"); //ValidateAttributeDomains
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			//Conversions of Naming
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			// Every later pass works on the document as already changed by these earlier calls.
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
			// Runs after the attribute, filter and action passes, and before the events pass.
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			// Runs last, so it sees every condition value left by the earlier passes.
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			IEnumerator conditions = instanceFile.SelectNodes("//condition").GetEnumerator();
			while(conditions.MoveNext())
			{
				XmlNode condition = (XmlNode)conditions.Current;
				if (condition.Attributes["value"] != null)
				{
					// Each CRLF pair becomes a space, so "A\r\nB" becomes "A B". A lone LF is
					// kept, and conditions with no value attribute are skipped.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n"," ");
				}
			}
		}		
	}
}
