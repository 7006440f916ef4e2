/*
 * Rewrites a pattern instance XML document in place. GlobalReplacement runs a fixed chain of
 * conversion steps over one shared XmlDocument, so each step sees the edits made by the steps
 * before it. Report settings and report attributes are merged into the sibling modes and
 * attributes elements, and each attribute gets a UseIn marker. Subroutine events are renamed, and
 * line breaks inside condition values are flattened. GlobalPreInstanceValidation checks the domain
 * property of variables, filter attributes and attributes in three separate passes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers; 
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Language.Commands;
using Artech.Architecture.Language.Expressions;
using Artech.Architecture.Language.Parser;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{

        #region ConvertReportAttributes

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
                // Appending a new attribute to modes replaces any existing one of the same name,
                // so earlier paperType and orientation values are overwritten. If the report
                // element lacks either attribute, GetNamedItem returns null and the copy below
                // throws.
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                report.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("paperType").Value = report.Attributes.GetNamedItem("paperType").Value;
                report.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("orientation").Value = report.Attributes.GetNamedItem("orientation").Value;
				if (report.SelectNodes("reportAttribute").Count > 0) {
					foreach (XmlNode attr in report.ParentNode.SelectNodes("attributes/attribute")) {
                        XmlAttribute useInAttr = attr.OwnerDocument.CreateAttribute("UseIn");
                        attr.Attributes.Append(useInAttr);
                        attr.Attributes.GetNamedItem("UseIn").Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool existsInLST = false;
                    
					// Only list attributes that carry noSkip are compared. Names are normalised
					// through GetAttributeName, and only the list side is passed currentModel.
					foreach (XmlNode lstAttr in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (lstAttr.Attributes.GetNamedItem("noSkip") == null)
						{
							continue;
						}
						if (GetAttributeName(reportAttribute.Attributes.GetNamedItem("name").Value) == GetAttributeName(lstAttr.Attributes.GetNamedItem("attribute").Value, currentModel))
                        {                            
                            lstAttr.Attributes.GetNamedItem("UseIn").Value = "All";
                            // The loop does not break after a match, so every matching noSkip
                            // entry is set to "All", not just the first.
                            existsInLST = true;
                        }
					}
					// A report attribute with no match is appended as a new attribute element
					// marked UseIn="Report". Its name and description are copied from the
					// reportAttribute, and it is then completed by UpdateAttributeDefaults.
					if (!existsInLST)
					{
                        XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);

                        XmlAttribute attribute = newAttribute.OwnerDocument.CreateAttribute("attribute");
                        attribute.Value = reportAttribute.Attributes.GetNamedItem("name").Value;
                        XmlAttribute description = newAttribute.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes.GetNamedItem("description").Value;
                        XmlAttribute UseIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
                        UseIn.Value = "Report";

                        newAttribute.Attributes.Append(UseIn);
                        newAttribute.Attributes.Append(attribute);
                        newAttribute.Attributes.Append(description);

                        UpdateAttributeDefaults(newAttribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}
		#endregion

		#region ConvertEventsAndSubs
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Runs before the loop, which then selects eventOrSub elements across the whole
			// document.
			SortNode(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement eventOrSubElement in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubElement.Attributes.GetNamedItem("type").Value == "Subroutine")
				{
					eventOrSubElement.Attributes.GetNamedItem("type").Value = "Sub";
					// Quotes are stripped only when the name both starts and ends with one. For
					// example, "'Refresh'" becomes "Refresh", while "Refresh" is left unchanged.
					if (eventOrSubElement.Attributes.GetNamedItem("name").Value.StartsWith("'") && eventOrSubElement.Attributes.GetNamedItem("name").Value.EndsWith("'"))
					{
						eventOrSubElement.Attributes.GetNamedItem("name").Value = eventOrSubElement.Attributes.GetNamedItem("name").Value.Substring(1, eventOrSubElement.Attributes.GetNamedItem("name").Value.Length - 2);
					}
				}
				else if (eventOrSubElement.Attributes.GetNamedItem("name").Value == "NewControl.Click")
				{
					// Only non-subroutine entries reach this branch, and the new name keeps its
					// surrounding quotes.
					eventOrSubElement.Attributes.GetNamedItem("name").Value = "'DoInsert'";
				}
			}
		}
		#endregion

		#region GlobalPreInstanceValidation
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// Each call validates one XPath selection on its own, so one node set's result does
			// not depend on another's.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");

			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");

			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		#endregion
		
		#region GlobalReplacement

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
            // The order is fixed because the steps share and mutate one document.
            // RemoveLinesInAllConditions runs last, so it also flattens any condition values
            // produced by earlier steps such as ReplaceUDPCondition.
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
		#endregion	
     
        #region RemoveLinesInAllConditions
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value attribute are skipped rather than failing.
                if (node.Attributes.GetNamedItem("value") == null) continue;
                // Only CRLF pairs become spaces: "A = 1\r\nand B = 2" becomes "A = 1 and B = 2". A
                // lone "\n" or "\r" is kept.
                node.Attributes.GetNamedItem("value").Value = node.Attributes.GetNamedItem("value").Value.Replace("\r\n", " ");
            }
        }
        #endregion


    }

}
