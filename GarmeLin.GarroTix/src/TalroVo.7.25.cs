/*
 * Converts a pattern instance XML document in place. GlobalReplacement runs a fixed chain of
 * conversion steps on one document, so each step reads the nodes left by the ones before it. The
 * report step copies the report paper type and orientation onto the sibling modes element. It then
 * merges report attributes into the attributes list and tags each entry with a UseIn value. The
 * events step renames event elements and normalizes subroutine names, and a separate
 * pre-validation hands variables, filter attributes and attributes to ValidateDomainProperty.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Report attributes, events and subroutines
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement reportAtt in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlNode parentNode = reportAtt.ParentNode;
				XmlAttribute paperTypeAtt = reportAtt.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientationAtt = reportAtt.OwnerDocument.CreateAttribute("orientation");
				parentNode.SelectSingleNode("modes").Attributes.Append(paperTypeAtt);
				parentNode.SelectSingleNode("modes").Attributes.Append(orientationAtt);
				// Assumes the report's parent has a modes child and the report carries both
				// values; appending an attribute whose name already exists replaces the old one,
				// so these values overwrite anything there.
				parentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportAtt.Attributes["paperType"].Value;
				parentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportAtt.Attributes["orientation"].Value;

				if (reportAtt.SelectNodes("reportAttribute").Count > 0) //If there are report attributes, every attribute is used in WorkWithAndExport.
				{
					// This tagging runs before matching, so attributes matched below move from
					// WorkWithAndExport to All, and the rest keep WorkWithAndExport.
					foreach (XmlNode mode in parentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInAtt = mode.OwnerDocument.CreateAttribute("UseIn");
						mode.Attributes.Append(useInAtt);
						mode.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in reportAtt.SelectNodes("reportAttribute"))
				{
					bool found = false;
					foreach (XmlNode att in parentNode.SelectNodes("attributes/attribute"))
					{
						// Only instance attributes marked noSkip can match. NormalizeName of the
						// report name is compared with GetAttributeName under currentModel, and
						// with no break every matching entry becomes All.
						if (att.Attributes["noSkip"] != null)
						{
							if (string.Equals(NormalizeName(reportAttribute.Attributes["name"].Value), GetAttributeName(att.Attributes["attribute"].Value, currentModel)))
							{
								// UseIn is always present here, because this loop only runs when
								// the branch above has tagged every attribute.
								att.Attributes["UseIn"].Value = "All";
								found = true;
							}
						}
					}
					// A report attribute with no match is appended as a new entry with UseIn
					// Report, so it shows only in the report. Its attribute property then goes
					// through ValidateAttributeProperty.
					if (!found)
					{
						XmlElement newAtt = reportAtt.OwnerDocument.CreateElement("attribute");
						parentNode.SelectSingleNode("attributes").AppendChild(newAtt);
						XmlAttribute attformat = newAtt.OwnerDocument.CreateAttribute("attribute");
						attformat.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute desc = newAtt.OwnerDocument.CreateAttribute("description");
						desc.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = newAtt.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";
						newAtt.Attributes.Append(useIn);
						newAtt.Attributes.Append(attformat);
						newAtt.Attributes.Append(desc);

						ValidateAttributeProperty(newAtt, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (string.Equals(eventOrSub.Attributes["type"].Value, "Subroutine"))
				{
					eventOrSub.Attributes["type"].Value = "Sub"; //Changes the Subroutine type value to Sub
					if (eventOrSub.Attributes["name"].Value.Contains("'") && eventOrSub.Attributes["name"].Value.StartsWith("'"))
					{
						// Drops the first and last character, so "'Load'" (length 6) becomes
						// Substring(1, 4) = "Load".
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2); //Removes the enclosing "'" from the subroutine name.
					}
				}
				else if (string.Equals(eventOrSub.Attributes["name"].Value, "NewControl.Click"))
				{
					// The NewControl click handler is renamed to the quoted 'DoInsert' name, and
					// its type stays as it was.
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}
		#endregion

		#region Global Pre Instance Validations
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
		}
		#endregion

		#region Templates
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Later steps work on what earlier steps produced, for example ConvertEventsAndSubs
			// sees the document after ConvertReportAttributes. Removing condition line breaks
			// comes last, so it also covers conditions left by every earlier step.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] != null)
				{
					// Only CRLF pairs are replaced: "A > 1\r\nand B" becomes "A > 1 and B", while
					// a lone \n stays.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
		#endregion
	}
}
