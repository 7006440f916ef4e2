/*
 * Converts a pattern instance XML document in place. GlobalReplacement runs a fixed chain of
 * conversion steps on it, and GlobalPreInstanceValidation checks domain properties on three node
 * paths. The report step copies paper settings onto the report's sibling modes element. It then
 * merges report attributes into the sibling attributes list and tags each entry with a UseIn
 * value.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using GarmeLin.K2B.Common;
using System;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Actions;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			XmlNodeList reportList = instanceFile.SelectNodes("//report");
			foreach (XmlElement reportElement in reportList)
			{
				XmlAttribute paperType = reportElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = reportElement.OwnerDocument.CreateAttribute("orientation");
				// Needs a modes element under the report's parent, and paperType and orientation
				// attributes on the report, because their values are copied over next.
				reportElement.ParentNode["modes"].Attributes.Append(paperType);
				reportElement.ParentNode["modes"].Attributes.Append(orientation);
				reportElement.ParentNode["modes"].Attributes["paperType"].InnerText = reportElement.Attributes["paperType"].InnerText;
				reportElement.ParentNode["modes"].Attributes["orientation"].InnerText = reportElement.Attributes["orientation"].InnerText;

				//Add UseIn="WorkWithAndExport" to the attributes.
				if(reportElement.SelectNodes("reportAttribute").Count > 0)
				{ 
					// Every existing attribute starts as WorkWithAndExport whenever the report
					// lists any reportAttribute. The loop below can then raise matched ones to
					// All.
					foreach (XmlNode attrNode in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInAttr = attrNode.OwnerDocument.CreateAttribute("UseIn");
						attrNode.Attributes.Append(useInAttr);
						attrNode.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in reportElement.SelectNodes("reportAttribute"))
				{
					bool existsInAttributes = false;

					// Only attributes carrying noSkip can match, by comparing the
					// GetNameForAttribute results. A report attribute that matches only entries
					// without noSkip is added as a new entry instead.
					foreach (XmlNode attribute in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (attribute.Attributes["noSkip"] == null)
							continue;

						if (!GetNameForAttribute(reportAttribute.Attributes["name"].Value).Equals(GetNameForAttribute(attribute.Attributes["attribute"].Value, currentModel)))
							continue;

						attribute.Attributes["UseIn"].Value = "All";
						existsInAttributes = true;
					}
					

					// For example, a reportAttribute named CustomerName with no matching noSkip
					// attribute becomes a new attribute element with attribute="CustomerName", its
					// description, and UseIn="Report".
					if (!existsInAttributes)
					{
						XmlElement newReportAttribute = reportElement.OwnerDocument.CreateElement("attribute");
						reportElement.ParentNode["attributes"].AppendChild(newReportAttribute);

						XmlAttribute newName = newReportAttribute.OwnerDocument.CreateAttribute("attribute");
						newName.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute newDescription = newReportAttribute.OwnerDocument.CreateAttribute("description");
						newDescription.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute newUse = newReportAttribute.OwnerDocument.CreateAttribute("UseIn");
						newUse.Value = "Report";

						newReportAttribute.Attributes.Append(newUse);
						newReportAttribute.Attributes.Append(newName);
						newReportAttribute.Attributes.Append(newDescription);

						CheckForModelNavigateToConvert(newReportAttribute, "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// This must run before the selection below, which looks only for eventOrSub elements.
			ConvertXmlNodeTypeAttributeToSubroutine(instanceFile.DocumentElement, "//event", "eventOrSub");
			var eventOrSubList = instanceFile.SelectNodes("//eventOrSub");
			foreach (XmlElement eventOrSubElement in eventOrSubList)
			{
				if (eventOrSubElement.Attributes["type"].Value == "Subroutine")
				{
					eventOrSubElement.Attributes["type"].Value = "Sub";
					string name = eventOrSubElement.Attributes["name"].Value;
					// Quoted subroutine names lose their outer quotes, so 'Refresh' becomes
					// Refresh.
					if (name.StartsWith("'") && name.EndsWith("'"))
						eventOrSubElement.Attributes["name"].Value = name.Substring(1, name.Length - 2);
				}
				else if (eventOrSubElement.Attributes["name"].Value == "NewControl.Click")
				{
					// Only non-Subroutine entries reach this rename, and the new name is written
					// with quotes.
					eventOrSubElement.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Each step edits the same document in this order and sees the changes made by earlier
			// steps. Condition line breaks are removed last, so conditions written by earlier
			// steps are covered too.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
			{
				if (conditionNode.Attributes["value"] == null)
					continue;
				// Only the CRLF pair is replaced, so "a\r\nb" becomes "a b" while a lone "\n"
				// stays.
				conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
	}
}
