/*
 * Rewrites a pattern instance XML document in place during import. GlobalReplacement runs a fixed
 * chain of conversion steps on one shared XmlDocument, including the report, event and condition
 * conversions shown here. ConvertReportAttributes copies report paper settings onto the sibling
 * modes element and tags sibling attribute elements with a UseIn value. ConvertEventsAndSubs
 * renames event elements and then normalizes subroutine names. GlobalPreInstanceValidation calls
 * ValidateDomainProperty on three XPath node sets.
 */
using System;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes (XmlDocument instanceFile)
		{
			// Each report's parent must have modes and attributes children, and the report must
			// carry paperType and orientation. If any is missing, a null lookup throws
			// NullReferenceException.
			foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes ("//report")) {
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute ("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute ("orientation");

				// Appending an attribute whose name already exists replaces the old one, so
				// re-running this keeps a single paperType and a single orientation.
				report.ParentNode.SelectSingleNode ("modes").Attributes.Append (paperType);
				report.ParentNode.SelectSingleNode ("modes").Attributes.Append (orientation);
				report.ParentNode.SelectSingleNode ("modes").Attributes ["paperType"].Value = report.Attributes ["paperType"].Value;
				report.ParentNode.SelectSingleNode ("modes").Attributes ["orientation"].Value = report.Attributes ["orientation"].Value;

				// When a report lists any reportAttribute, every sibling attribute first gets
				// UseIn "WorkWithAndExport". This guarantees that UseIn exists when a match sets
				// it to "All" below.
				if (report.SelectNodes ("reportAttribute").Count > 0) {
					foreach (XmlNode attribute in report.ParentNode.SelectNodes ("attributes/attribute")) {
						XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute ("UseIn");
						attribute.Attributes.Append (useIn);
						attribute.Attributes ["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in report.SelectNodes ("reportAttribute")) {
					bool atrFound = false;

					foreach (XmlNode atribute in report.ParentNode.SelectNodes ("attributes/attribute")) {
						// Attributes without noSkip are never matched and keep
						// "WorkWithAndExport".
						if (atribute.Attributes ["noSkip"] == null)
							continue;

						// There is no break after a match, so every matching attribute is promoted
						// to "All", not just the first.
						if (GetAttributeName (reportAttribute.Attributes ["name"].Value) == AttributeNameFromReference (atribute.Attributes ["attribute"].Value, currentModel)) {
							atribute.Attributes ["UseIn"].Value = "All";
							atrFound = true;
						}
					}

					// An unmatched report attribute becomes a new attribute element with UseIn
					// "Report", its name and its description. AddTransactionLevelAttribute then
					// receives this element.
					if (!atrFound) {
						XmlElement newAtribute = report.OwnerDocument.CreateElement ("attribute");
						report.ParentNode.SelectSingleNode ("attributes").AppendChild (newAtribute);

						XmlAttribute atributeNode = newAtribute.OwnerDocument.CreateAttribute ("attribute");
						atributeNode.Value = reportAttribute.Attributes ["name"].Value;

						XmlAttribute atributeDescription = newAtribute.OwnerDocument.CreateAttribute ("description");
						atributeDescription.Value = reportAttribute.Attributes ["description"].Value;

						XmlAttribute useInDefinition = newAtribute.OwnerDocument.CreateAttribute ("UseIn");
						useInDefinition.Value = "Report";

						newAtribute.Attributes.Append (useInDefinition);
						newAtribute.Attributes.Append (atributeNode);
						newAtribute.Attributes.Append (atributeDescription);

						AddTransactionLevelAttribute (newAtribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs (XmlDocument instanceFile)
		{
			// The rename must come first, because the loop below only selects eventOrSub elements.
			ChangeNodeName (instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement esub in instanceFile.DocumentElement.SelectNodes ("//eventOrSub")) {
				// For example, type "Subroutine" with name "'Refresh'" becomes type "Sub" with
				// name "Refresh". Names without both quotes are left as they are.
				if (esub.Attributes ["type"].Value == "Subroutine") {
					esub.Attributes ["type"].Value = "Sub";

					if (esub.Attributes ["name"].Value.StartsWith ("'") && esub.Attributes ["name"].Value.EndsWith ("'"))
						esub.Attributes ["name"].Value = esub.Attributes ["name"].Value.Substring (1, esub.Attributes ["name"].Value.Length - 2);
				} else if (esub.Attributes ["name"].Value == "NewControl.Click") {
					// Non-subroutine events named NewControl.Click are renamed to the quoted
					// "'DoInsert'".
					esub.Attributes ["name"].Value = "'DoInsert'";
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation (XmlDocument instanceFile)
		{
			ValidateDomainProperty (instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty (instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty (instanceFile.DocumentElement, "//attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalReplacement (XmlDocument instanceFile)
		{
			// The steps run in this fixed order on one shared document, so each step sees every
			// change made before it.
			ReplaceTrnNodeWithSELDAZOTrnNode (instanceFile);
			ReplaceEmptyValueParametersWithEmptyString (instanceFile);

			ChangeVariableDefinition (instanceFile);

			ConvertStandardActionPrintAndExcelToModes (instanceFile);
			ConvertLink (instanceFile);
			ConvertSelectionViewAndTabsParameters (instanceFile);

			ConvertAttributesAndVariables (instanceFile);
			ConvertOrderAttributes (instanceFile);
			ConvertFilters (instanceFile);

			ConvertActions (instanceFile);
			ConvertComponentSection (instanceFile);
			ConvertReportAttributes (instanceFile);
			ConvertEventsAndSubs (instanceFile);

			ReplaceUDPCondition (instanceFile);
			AddEntityManager (instanceFile);
			ConverParameters (instanceFile);
			RemoveLinesInAllConditions (instanceFile);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions (XmlDocument instanceFile)
		{
			foreach (XmlNode element in instanceFile.SelectNodes ("//condition")) {
				if (element.Attributes ["value"] != null) {
					// Only CRLF pairs are replaced. For example, "a\r\nb" becomes "a b", while a
					// lone "\n" or "\r" stays.
					element.Attributes ["value"].Value = element.Attributes ["value"].Value.Replace ("\r\n", " ");
				}
			}
		}
	}
}
