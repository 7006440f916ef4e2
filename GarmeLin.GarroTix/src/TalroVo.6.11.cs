/*
 * Rewrites a pattern instance XML document in place while it is imported. Two handlers are
 * registered for the replacement pre-import stage. One passes a few variable and attribute nodes
 * to domain validation. The other runs a fixed chain of conversions on the same XmlDocument.
 * Report conversion copies paper settings onto the modes node and merges reportAttribute entries
 * into the attributes list, and event conversion renames event nodes to eventOrSub and normalizes
 * subroutine names; both use the env and currentModel members.
 */
using System;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Logging;
using System.Windows.Forms;
using Artech.Common.Helpers.Errors;
using GarmeLin.WorkWithDevices.K2B.Controls.Types;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.K2B.Actions;
using GarmeLin.WorkWithDevices.K2B.Objects;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		//----------------------------------------------------------------------------
		// Global document modifications.
 
        [CustomConversionHandler(PreImportStage.Replacement)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // SelectSingleNode returns only the first match in document order, so at most one node
            // per path is passed here, and null when the path matches nothing.
            ValidateDomainProperty((XmlElement)instanceFile.SelectSingleNode("//variables/variable"));
            ValidateDomainProperty((XmlElement)instanceFile.SelectSingleNode("//attribute"));
            ValidateDomainProperty((XmlElement)instanceFile.SelectSingleNode("//filterAttribute"));
        }

 
		[CustomConversionHandler(PreImportStage.Replacement)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The steps run in the order written, each on the document as the step before it left
			// it, so a later step sees nodes that earlier ones renamed or added; for example event
			// nodes are already eventOrSub once ConvertEventsAndSubs has run.
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);			
			// Attributtes
			ConvertAttributesAndVariables(instanceFile);

            ConvertReportAttributes(instanceFile);

            // Events and subs
            ConvertEventsAndSubs(instanceFile);
 
            ConverParameters(instanceFile);

            ConvertFilters(instanceFile);

			ConvertOrderAttributes(instanceFile);

			ConvertActions(instanceFile);

            ReplaceUDPCondition(instanceFile);
			
			ConvertSelectionViewAndTabsParameters(instanceFile);

			ConvertLink(instanceFile);

			ChangeVariableDefinition(instanceFile);

			ConvertStandardActionPrintAndExcelToModes(instanceFile);

			RemoveLinesInAllConditions(instanceFile);

			ConvertComponentSection(instanceFile);

			ReplaceEmptyValueParametersWithEmptyString(instanceFile);

            AddEntityManager(instanceFile);
 		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{

			// Only the CRLF pair is replaced, so "a\r\nb" becomes "a b", while a lone \n or \r
			// stays; conditions without a value attribute are skipped.
			foreach (XmlNode element in instanceFile.SelectNodes("//condition"))
			{
				if (element.Attributes["value"] != null)
					element.Attributes["value"].Value = element.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

 
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement xenReport in instanceFile.SelectNodes("//report"))
			{
				// The two attributes are created empty, added to modes and then given the report's
				// own paperType and orientation values, so every report needs a modes child and
				// both attributes.
				XmlAttribute paperType = xenReport.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = xenReport.OwnerDocument.CreateAttribute("orientation");

				// modes is guaranteed to exists
				xenReport.SelectSingleNode("modes").Attributes.Append(paperType);
				xenReport.SelectSingleNode("modes").Attributes.Append(orientation);
			
				// Set Default Values
				xenReport.SelectSingleNode("modes").Attributes["paperType"].Value = xenReport.Attributes["paperType"].Value;
				xenReport.SelectSingleNode("modes").Attributes["orientation"].Value = xenReport.Attributes["orientation"].Value;

				if (xenReport.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode xnAttr in xenReport.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = xnAttr.OwnerDocument.CreateAttribute("UseIn");
						xnAttr.Attributes.Append(useIn);
						xnAttr.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement xn in xenReport.SelectNodes("reportAttribute"))
				{
					bool attributeExists = false;
					foreach (XmlNode xnAttr in xenReport.SelectNodes("attributes/attribute"))
					{
						// An attribute counts as the same one only if it has noSkip and the type
						// that SdtConversion.ObjId gives for the report attribute's name equals
						// the entity type that the attribute references in currentModel.
						if (xnAttr.Attributes["noSkip"] != null && SdtConversion.ObjId(env, xn.Attributes["name"].Value) == K2BCommon.SDText.Tools.Helpers.GenexusHelper.GetReferencedEntityTypeFullName(xnAttr.Attributes["attribute"].Value, currentModel))
						{
							xnAttr.Attributes["UseIn"].Value = "All";
							attributeExists = true;
						}
					}

					// When no listed attribute matched, a new one is appended with UseIn set to
					// Report and with the report attribute's name and description, and the GUID
					// conversion then runs on it.
					if (!attributeExists)
					{
						XmlElement attributeElement = (XmlElement)xenReport.OwnerDocument.CreateElement("attribute");
						xenReport.SelectSingleNode("attributes").AppendChild(attributeElement);
						XmlAttribute UseIn;

						XmlAttribute attributeGUID = attributeElement.OwnerDocument.CreateAttribute("attribute");
						attributeGUID.Value = xn.Attributes["name"].Value;

						XmlAttribute description = attributeElement.OwnerDocument.CreateAttribute("description");
						description.Value = xn.Attributes["description"].Value;

						UseIn = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						UseIn.Value = "Report";

						attributeElement.Attributes.Append(UseIn);

						attributeElement.Attributes.Append(attributeGUID);

						attributeElement.Attributes.Append(description);

						// Call Function that sets the guid
						ConvertDescriptionAndGuidAttributes(attributeElement, "attribute", ObjClass.Attribute);
					}
				}
			}
		}


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
            // The event nodes are renamed to eventOrSub first, so the loop below selects them
            // under the new name.
            SdtConversion.ConvertChildNodesFormat(instanceFile, env, "//event", "eventOrSub");

            foreach (XmlElement xn in instanceFile.SelectNodes("//eventOrSub"))
			{
				// For example a Subroutine named 'Load' becomes type Sub named Load, and the outer
				// quotes are removed only when both ends have one.
				if (xn.Attributes["type"].Value == "Subroutine")
				{
					xn.Attributes["type"].Value =  "Sub";

					if (xn.Attributes["name"].Value.EndsWith("'") && xn.Attributes["name"].Value.StartsWith("'"))
						xn.Attributes["name"].Value = xn.Attributes["name"].Value.Substring(1, xn.Attributes["name"].Value.Length - 2);
				}
				else if (xn.Attributes["name"].Value == "NewControl.Click")
				{
					// This rename applies only to entries that are not subroutines, and the new
					// name keeps its quotes.
					xn.Attributes["name"].Value = "'DoInsert'";
				}
			}

		}    
   }
}
