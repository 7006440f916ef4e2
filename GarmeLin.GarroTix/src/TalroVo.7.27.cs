/*
 * Rewrites a pattern instance XML document in place through a chain of conversion steps.
 * GlobalReplacement runs these steps in a fixed order, and each step works on the document left by
 * the steps before it. ConvertReportAttributes copies a report's paper settings onto its modes
 * node and merges its reportAttribute entries into its attributes list, tagging each entry with a
 * UseIn value. GlobalPreInstanceValidation is a separate pass that checks domain properties on
 * variables, filter attributes and attributes.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Udm.Framework;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Before conversions.
		/// Puts reportAttributes as attribute nodes of the report itself in order to preserve order.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
				// The attributes are created empty, attached to the report's modes child, and then
				// filled from the report element's own paperType and orientation.
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");

				report.SelectSingleNode("modes").Attributes.Append(paperType);
				report.SelectSingleNode("modes").Attributes.Append(orientation);
				report.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				// Only when the report has a reportAttribute child does every existing attribute
				// get a UseIn of WorkWithAndExport; matches found below raise it to All.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attribute in report.SelectNodes("attributes/attribute"))
					{
						XmlAttribute attributeType = attribute.OwnerDocument.CreateAttribute("UseIn");
						attribute.Attributes.Append(attributeType);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool found = false;
					// Only attributes carrying noSkip take part in matching. A match occurs when
					// the report attribute's trimmed name contains the model's base attribute
					// name, so several attributes can match one reportAttribute.
					foreach (XmlNode attribute in report.SelectNodes("attributes/attribute"))
					{
						if (attribute.Attributes["noSkip"] == null)
						{
							continue;
						}
						if (TrimAttributePrefix(reportAttribute.Attributes["name"].Value).Contains(VirtualSdtUtils.GetBaseAttribute(attribute.Attributes["attribute"].Value, currentModel)))
						{
							// UseIn is already present here, because this loop runs only when a
							// reportAttribute exists, which is the same condition that added UseIn
							// above.
							attribute.Attributes["UseIn"].Value = "All";
							found = true;
						}
					}
					// An unmatched report attribute becomes a new attribute node marked UseIn
					// Report, carrying its name and description, and is then converted to the
					// attribute target type.
					if (!found)
					{
						#region MOVE_ATTRIBUTE_NODE_TO_PATTERN

						XmlElement newjNode = report.OwnerDocument.CreateElement("attribute");
						report.SelectSingleNode("attributes").AppendChild(newjNode);
						XmlAttribute nameAttr = newjNode.OwnerDocument.CreateAttribute("attribute");
						nameAttr.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute description = newjNode.OwnerDocument.CreateAttribute("description");
						description.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = newjNode.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";
						newjNode.Attributes.Append(useIn);
						newjNode.Attributes.Append(nameAttr);
						newjNode.Attributes.Append(description);
						ConvertElementAndParametersToTargetType(newjNode, "attribute", ObjClass.Attribute);
						#endregion
					}
				}
			}
		}

		/// <summary>
		/// First conversion.
		/// Changes `event` nodes to `eventOrSub`.
		/// Changes subroutine types to `Sub` and removes quotes from their names.
		/// Changes events `NewControl.Click` to `DoInsert`.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Every event element is renamed first, so the loop below selects all former events by
			// their new tag.
			ChangeTagName(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSubs in instanceFile.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubs.Attributes["type"].Value.Contains("Subroutine"))
				{
					eventOrSubs.Attributes["type"].Value = "Sub";
					// Quotes are removed only when the name both starts and ends with one, so a
					// name such as 'Load' (six characters) becomes Substring(1, 4), which gives
					// Load.
					if (eventOrSubs.Attributes["name"].Value.StartsWith("'") && eventOrSubs.Attributes["name"].Value.EndsWith("'"))
					{
						eventOrSubs.Attributes["name"].Value = eventOrSubs.Attributes["name"].Value.Substring(1, eventOrSubs.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSubs.Attributes["name"].Value.Contains("NewControl.Click"))
				{
					// The new name keeps its surrounding quotes, unlike the subroutine names
					// above, which lose theirs.
					eventOrSubs.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		/// <summary>
		/// Before conversions.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The //attribute path matches attribute elements at any depth, including those under
			// report attributes lists.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		/// <summary>
		/// Global replacement.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Report attributes are converted before events and subs, and condition line breaks
			// are flattened last, so conditions already present after every earlier step are
			// included.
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
		/// Replaces "\r\n" with a space in "value" of all conditions.
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode conditionNode in instanceFile.SelectNodes("//condition"))
			{
				if (conditionNode.Attributes["value"] != null)
				{
					// Only the two-character sequence "\r\n" is replaced with a space; a lone "\n"
					// or "\r" stays as it is.
					conditionNode.Attributes["value"].Value = conditionNode.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
