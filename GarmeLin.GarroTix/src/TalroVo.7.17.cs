/*
 * Rewrites a pattern instance XML document in place during import, working directly on the DOM.
 * GlobalReplacement is the entry point: it runs a fixed sequence of conversion steps on the same
 * document, so each step sees the changes made by the steps before it. The report step copies each
 * report's paper settings onto its sibling modes element and merges its reportAttribute children
 * into the sibling attributes list. The event step renames event elements and normalizes
 * subroutine names. The last step flattens line breaks in condition values.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Copies the paperType and orientation of each report element to the modes element beside it and adds the report attributes to the attributes element
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// The "//report" path matches report elements at any depth; each one is handled
			// against its own parent's modes and attributes children.
			var reportAttributeElements = instanceFile.SelectNodes("//report");
			foreach (XmlElement reportAttributeElement in reportAttributeElements)
			{
				//Creates paperType attribute.
				XmlAttribute paperType = instanceFile.CreateAttribute("paperType");
				//Creates orientation attribute.
				XmlAttribute orientation = instanceFile.CreateAttribute("orientation");
				//Adds them to the modes element
				reportAttributeElement.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				// XmlAttributeCollection.Append replaces an attribute with the same name, so
				// running this again on a modes element does not create duplicates.
				reportAttributeElement.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				//Sets values
				reportAttributeElement.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportAttributeElement.Attributes["paperType"].Value;
				reportAttributeElement.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportAttributeElement.Attributes["orientation"].Value;

				//Sets UseIn=WorkWithAndExport in every attribute when the report has report attributes.
				if (reportAttributeElement.SelectNodes("reportAttribute").Count > 0)
				{
					// The query is lazy and runs when the loop below enumerates it, so it covers
					// the attributes present at that moment.
					var attributesElements = from XmlNode att in reportAttributeElement.ParentNode.SelectNodes("attributes/attribute")
											 select att;
					foreach (var attribute in attributesElements)
					{
						// Append replaces any existing UseIn, so every listed attribute ends up
						// with the default value even if it had one before.
						XmlAttribute attname = attribute.Attributes.Append(instanceFile.CreateAttribute("UseIn"));
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				//Adds the report attributes to the attributes element
				foreach (XmlElement reportAttr in reportAttributeElement.SelectNodes("reportAttribute"))
				{
					bool attributeFound = false;
					foreach (XmlNode attr in reportAttributeElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes that carry noSkip can match, and names are compared
						// after each side goes through its own name conversion. There is no break,
						// so every matching attribute is marked, not only the first.
						if (attr.Attributes["noSkip"] != null && Name(reportAttr.Attributes["name"].Value) == Importer.ToValidName(attr.Attributes["attribute"].Value, currentModel))
						{
							// UseIn is present here because this loop only has iterations when
							// reportAttribute children exist, and the earlier block then set UseIn
							// on every listed attribute.
							attr.Attributes["UseIn"].Value = "All";
							attributeFound = true;
						}
					}

					// A report attribute with no matching entry is appended as a new attribute
					// with UseIn=Report, using the report's name and description. It is then
					// passed to AddError as an attribute object.
					if (!attributeFound)
					{
						XmlElement newAtt = instanceFile.CreateElement("attribute");
						reportAttributeElement.ParentNode.SelectSingleNode("attributes").AppendChild(newAtt);

						XmlAttribute attAttribute = instanceFile.CreateAttribute("attribute");
						attAttribute.Value = reportAttr.Attributes["name"].Value;

						XmlAttribute attDescription = instanceFile.CreateAttribute("description");
						attDescription.Value = reportAttr.Attributes["description"].Value;

						XmlAttribute useIn = instanceFile.CreateAttribute("UseIn");
						useIn.Value = "Report";

						newAtt.Attributes.Append(useIn);
						newAtt.Attributes.Append(attAttribute);
						newAtt.Attributes.Append(attDescription);

						AddError(newAtt, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			//Renames all events to eventOrSub.
			RenameElementWithTag(instanceFile.DocumentElement, "//event", "eventOrSub");

			// The query runs after the rename, so it picks up the elements that were just renamed.
			XmlNodeList eventOrSubs = instanceFile.DocumentElement.SelectNodes("//eventOrSub");

			foreach (XmlElement eventOrSub in eventOrSubs)
			{
				// Subroutines get type "Sub" and lose their surrounding quotes; for example,
				// "'Refresh'" (length 9) becomes Substring(1, 7) = "Refresh". A non-subroutine
				// named NewControl.Click is renamed to 'DoInsert'.
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";

					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
						eventOrSub.Attributes["name"].Value =
							eventOrSub.Attributes["name"].Value.Substring(
							1, eventOrSub.Attributes["name"].Value.Length - 2);
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		/// <summary>
		/// The steps run in this order on the same document. RemoveLinesInAllConditions comes last,
		/// so it also sees condition values written by any earlier step.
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

			ConvertComponentSection(instanceFile);

			ConvertReportAttributes(instanceFile);

			ConvertEventsAndSubs(instanceFile);

			ReplaceUDPCondition(instanceFile);

			AddEntityManager(instanceFile);

			ConverParameters(instanceFile);

			RemoveLinesInAllConditions(instanceFile);
		}

		/// <summary>
		/// Replaces the line breaks in the value of every condition with spaces.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
			{
				if (conditionNode.Attributes["value"] != null)
				{
					// Only the exact Environment.NewLine sequence is replaced. For example, where
					// that sequence is CRLF, "A = 1\r\nand B = 2" becomes "A = 1 and B = 2".
					conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace(
						Environment.NewLine, " ");
				}
			}
		}
	}
}
