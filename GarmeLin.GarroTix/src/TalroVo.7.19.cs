/*
 * Rewrites a pattern instance XML document in place. GlobalReplacement runs a fixed sequence of
 * conversion steps on one shared XmlDocument, so each step sees the changes made by the steps
 * before it. The steps shown here move report settings onto the modes element, merge report
 * attributes into the attribute list, rename events and subroutines, and flatten line breaks in
 * condition values. GlobalPreInstanceValidation separately checks domain properties on variables,
 * filter attributes and attributes.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using System.Xml;
namespace GarmeLin.GarroTix { 
internal partial class TalroVo: PatternImportHelper {
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public  void ConvertReportAttributes(XmlDocument instanceFile)
	{
		// Each report element needs a sibling modes element and both paperType and orientation
		// attributes, because their values are copied onto modes.
		foreach (XmlElement ReportNode in instanceFile.DocumentElement.SelectNodes("//report"))
		{
			XmlAttribute paperTypeAttr = ReportNode.OwnerDocument.CreateAttribute("paperType");
			XmlAttribute orientationAttr = ReportNode.OwnerDocument.CreateAttribute("orientation");
			// Appending an attribute whose name already exists on modes replaces the old one, so
			// the value is then set through the indexer.
			ReportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(paperTypeAttr);
			ReportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(orientationAttr);
			ReportNode.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value =
			ReportNode.Attributes["paperType"].Value;
			ReportNode.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value =
			ReportNode.Attributes["orientation"].Value;
			// When the report lists any attributes, every work-with attribute is first marked
			// WorkWithAndExport. The matching loop below can then raise matches to All, and
			// unmatched ones keep that mark.
			if (ReportNode.SelectNodes("reportAttribute").Count > 0)
			{
				foreach (XmlNode WWAttributeNode in ReportNode.ParentNode.SelectNodes("attributes/attribute"))
				{
					XmlAttribute useInAttr = WWAttributeNode.OwnerDocument.CreateAttribute("UseIn");
					WWAttributeNode.Attributes.Append(useInAttr);
					WWAttributeNode.Attributes["UseIn"].Value = "WorkWithAndExport";
				}
			}
			foreach (XmlElement RepOverAttributeNode in ReportNode.SelectNodes("reportAttribute"))
			{
				bool inReportAttributes = false;
				foreach (XmlNode WWAttributeNode in ReportNode.ParentNode.SelectNodes("attributes/attribute"))
				{
					// Only attributes that carry noSkip are considered for a match.
					if (WWAttributeNode.Attributes["noSkip"] == null)
					{
						continue;
					}
					// Both names are normalized before comparing, the work-with side against
					// currentModel, so differently written references to the same attribute still
					// match.
					if (this.NormalizeAttributeName(RepOverAttributeNode.Attributes["name"].Value) != K2BHelper.GetAttributeName(WWAttributeNode.Attributes["attribute"].Value, currentModel))
					{
						continue;
					}
					// UseIn is present here because this loop only runs when reportAttribute nodes
					// exist, which set it above.
					WWAttributeNode.Attributes["UseIn"].Value = "All";
					inReportAttributes = true;
				}
				// A report attribute with no work-with counterpart is added as a new attribute
				// element used only in the report, then registered through AddTag.
				if (!inReportAttributes)
				{
					XmlElement newNode = (XmlElement)ReportNode.OwnerDocument.CreateElement("attribute");
					ReportNode.ParentNode.SelectSingleNode("attributes").AppendChild(newNode);
					XmlAttribute nameAttr = (XmlAttribute)newNode.OwnerDocument.CreateAttribute("attribute");
					nameAttr.Value = RepOverAttributeNode.Attributes["name"].InnerText;
					XmlAttribute descriptionAttr = (XmlAttribute)newNode.OwnerDocument.CreateAttribute("description");
					descriptionAttr.Value = RepOverAttributeNode.Attributes["description"].InnerText;
					XmlAttribute useInAttr = (XmlAttribute)newNode.OwnerDocument.CreateAttribute("UseIn");
					useInAttr.Value = "Report";
					newNode.Attributes.Append(useInAttr);			
					newNode.Attributes.Append(nameAttr);
					newNode.Attributes.Append(descriptionAttr);
					AddTag(this,newNode, "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
				}
			}
		}
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public  void ConvertEventsAndSubs(XmlDocument instanceFile)
	{
		// Event elements are renamed first so that the selection below finds them under their new
		// name.
		this.RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
		foreach (XmlElement EventNode in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
		{
			if ((EventNode.Attributes["type"].InnerText)=="Subroutine")
			{
				EventNode.Attributes["type"].InnerText="Sub";
				// A quoted subroutine name loses its outer quotes, for example 'Refresh' becomes
				// Refresh, because Substring(1, 9 - 2) keeps the 7 inner characters.
				if (EventNode.Attributes["name"].InnerText.StartsWith("'") && EventNode.Attributes["name"].InnerText.EndsWith("'"))
				{
				EventNode.Attributes["name"].InnerText = EventNode.Attributes["name"].InnerText.Substring(
				1,EventNode.Attributes["name"].InnerText.Length - 2);
				}
			}
			else if ((EventNode.Attributes["name"].InnerText)== "NewControl.Click")
			{
				// The new-control click event becomes the quoted 'DoInsert' event.
				EventNode.Attributes["name"].InnerText = "'DoInsert'";
			}
		}
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public  void GlobalPreInstanceValidation(XmlDocument instanceFile)
	{
		// Each XPath selects its nodes anywhere in the document.
		ValidateDomainProperty(instanceFile.DocumentElement,"//variables/variable");
		ValidateDomainProperty(instanceFile.DocumentElement,"//filterAttribute");
		ValidateDomainProperty(instanceFile.DocumentElement,"//attribute");
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public  void GlobalReplacement(XmlDocument instanceFile)
	{
		// The steps run in this order on the same document. Because RemoveLinesInAllConditions
		// runs last, it also covers conditions that earlier steps produce.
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
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public  void RemoveLinesInAllConditions(XmlDocument instanceFile)
	{
		foreach (XmlNode ConditionNode in instanceFile.SelectNodes("//condition"))
		{
			// Conditions without a value attribute are skipped.
			if ((ConditionNode.Attributes["value"])!=null)
			{
				// Only CRLF pairs are replaced, so "A\r\nB" becomes "A B", but a lone "\n" stays
				// as it is.
				ConditionNode.Attributes["value"].Value = ConditionNode.Attributes["value"].Value.Replace("\r\n"," ");
			}
			else 
			{
				continue;
			}
		}
	}
}
}
