/*
 * Rewrites a pattern instance XML document in place during import, moving report settings,
 * attribute usage, event names and condition text into the layout the importer expects.
 * GlobalReplacement runs the conversion steps on one shared document in a fixed order, so each
 * step sees the edits of the steps before it. GlobalPreInstanceValidation is a separate entry
 * point that checks the domain property on variables, filter attributes and attributes.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report element is handled on its own, and its edits go to the modes and
			// attributes elements that are its siblings under the same parent.
			foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				// The report's paper type and orientation are copied as attributes onto the
				// sibling modes element.
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				//if the report defines its own attributes,
				//the "UseIn" property of all attributes should be exported
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInAttr = attribute.OwnerDocument.CreateAttribute("UseIn");
						attribute.Attributes.Append(useInAttr);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				// Every attribute in the loop above got a UseIn value, so setting it to All below
				// cannot meet a missing UseIn when a match is found.
				foreach (XmlElement repAtt in report.SelectNodes("reportAttribute"))
				{
					bool attFound = false;
					foreach (XmlNode att in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes that carry a noSkip attribute can match a report
						// attribute. The others keep UseIn WorkWithAndExport.
						if (att.Attributes["noSkip"] == null)
							continue;
						// Several matches are all set to All. The new elements made below have no
						// noSkip, so a second reportAttribute with the same name adds another
						// element instead of matching the first.
						if (ResolveAttributeName(repAtt.Attributes["name"].Value) == GetAttributeName(att.Attributes["attribute"].Value, currentModel))
						{
							att.Attributes["UseIn"].Value = "All";
							attFound = true;
						}
					}
					if (!attFound)
					{   
						//add the attribute to the attributes section
						XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
						XmlAttribute newAttributeAttr = newAttribute.OwnerDocument.CreateAttribute("attribute");
						newAttributeAttr.Value = repAtt.Attributes["name"].Value;
						XmlAttribute newAttributeDesc = newAttribute.OwnerDocument.CreateAttribute("description");
						newAttributeDesc.Value = repAtt.Attributes["description"].Value;
						XmlAttribute newAttributeUseIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
						newAttributeUseIn.Value = "Report";
						newAttribute.Attributes.Append(newAttributeUseIn);
						newAttribute.Attributes.Append(newAttributeAttr);
						newAttribute.Attributes.Append(newAttributeDesc);

						// The new element is registered with the helper so later steps can look it
						// up as an attribute object.
						AddObjectToKnownObjects(newAttribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}
		
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
			CreateAlternativeSection(instanceFile.DocumentElement, "//event", "eventOrSub");

			// Works on the eventOrSub elements made by the line above.
			foreach(XmlElement item in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (item.Attributes["type"].Value == "Subroutine")
				{
					item.Attributes["type"].Value = "Sub";

					//remove the quotes around the subroutine name
					if (item.Attributes["name"].Value.StartsWith("'") && item.Attributes["name"].Value.EndsWith("'"))
					{
						// Drops the first and last characters, so a name of 'Init' (length 6)
						// becomes Substring(1, 4), giving Init.
						item.Attributes["name"].Value = item.Attributes["name"].Value.Substring(1, item.Attributes["name"].Value.Length - 2);
					}
				}
				else if (item.Attributes["name"].Value == "NewControl.Click")
				{
					// The new name keeps its quotes, unlike the subroutine names above.
					item.Attributes["name"].Value = "'DoInsert'";
				}
			}
        }

		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
		}

		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The order matters: ConvertReportAttributes reads the attributes section that earlier
			// steps have already converted, and RemoveLinesInAllConditions runs last so it also
			// sees conditions added by earlier steps.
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
			// Conditions without a value attribute are skipped. Only the pair \r\n becomes one
			// space, so "A\r\nB" becomes "A B", while a lone \n is left as it is.
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] == null)
					continue;
				condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n"," ");
			}
		}
	}	
}
