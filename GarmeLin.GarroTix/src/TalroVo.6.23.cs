/*
 * Rewrites a pattern instance XML document in place so that older report, event, attribute and
 * condition markup takes the shape the importer expects. GlobalReplacement is the entry point for
 * conversion: it runs a fixed chain of rewrite steps on one XmlDocument, and each step sees the
 * edits of those before it. GlobalPreInstanceValidation separately applies ValidateDomainProperty
 * to variables, filter attributes and attributes. Attribute names are compared through the
 * currentModel field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		#region Reports

		/// <summary>
		/// Each report's paper type and orientation are copied onto the sibling modes element. Its
		/// reportAttribute children are then merged into the sibling attributes list, so the
		/// report's parent must hold both a modes and an attributes element.
		/// </summary>
		[
		MethodImpl(MethodImplOptions.NoInlining)
		]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement oReport_Element in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute oPaper = oReport_Element.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute oOri = oReport_Element.OwnerDocument.CreateAttribute("orientation");
				// XmlAttributeCollection.Append removes any attribute of the same name already on
				// modes, so rerunning this overwrites rather than duplicates.
				oReport_Element.ParentNode.SelectSingleNode("modes").Attributes.Append(oPaper);
				oReport_Element.ParentNode.SelectSingleNode("modes").Attributes.Append(oOri);
				oReport_Element.ParentNode.SelectSingleNode("modes").Attributes["paperType"].InnerText = oReport_Element.Attributes["paperType"].InnerText;
				oReport_Element.ParentNode.SelectSingleNode("modes").Attributes["orientation"].InnerText = oReport_Element.Attributes["orientation"].InnerText;

				// Once a report lists its own attributes, every existing attribute defaults to
				// WorkWithAndExport. The matching below then widens only shared ones to All.
				if (oReport_Element.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode oReportAttribute_Element in oReport_Element.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute oUseIn = oReportAttribute_Element.OwnerDocument.CreateAttribute("UseIn");
						oReportAttribute_Element.Attributes.Append(oUseIn);
						oReportAttribute_Element.Attributes["UseIn"].InnerText = "WorkWithAndExport";
					}
				}

				foreach (XmlElement oReportAttributeElement in oReport_Element.SelectNodes("reportAttribute"))
				{
					bool bFoundMatch = false;
					// Only attributes carrying noSkip can match. The loop does not stop at the
					// first match, so every matching attribute is set to All.
					foreach (XmlNode oAttributeElement in oReport_Element.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (oAttributeElement.Attributes["noSkip"] == null)
						{
							continue;
						}

						// The report name and the listed attribute are each normalised before
						// comparison, the latter qualified against currentModel.
						if (this.GetAttributeName(oReportAttributeElement.Attributes["name"].InnerText) == GetQualifiedAttributeName(oAttributeElement.Attributes["attribute"].InnerText, currentModel))
						{
							oAttributeElement.Attributes["UseIn"].InnerText = "All";
							bFoundMatch = true;
							continue;
						}
					}
					// Attributes found only in the report are appended with UseIn Report. New
					// elements lack noSkip, so a repeated report attribute name adds another
					// element rather than matching this one.
					if (!bFoundMatch)
					{
						XmlElement oNewAttributeElement = oReport_Element.OwnerDocument.CreateElement("attribute");
						oReport_Element.ParentNode.SelectSingleNode("attributes").AppendChild(oNewAttributeElement);

						XmlAttribute oAttribute = oNewAttributeElement.OwnerDocument.CreateAttribute("attribute");
						oAttribute.InnerText = oReportAttributeElement.Attributes["name"].InnerText;
						XmlAttribute oDescription = oNewAttributeElement.OwnerDocument.CreateAttribute("description");
						oDescription.InnerText = oReportAttributeElement.Attributes["description"].InnerText;
						XmlAttribute oUseIn = oNewAttributeElement.OwnerDocument.CreateAttribute("UseIn");
						oUseIn.InnerText = "Report";

						oNewAttributeElement.Attributes.Append(oUseIn);
						oNewAttributeElement.Attributes.Append(oAttribute);
						oNewAttributeElement.Attributes.Append(oDescription);
						this.CheckObjectConversion(oNewAttributeElement, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		#endregion

		#region EventsAndSubs

		[
		MethodImpl(MethodImplOptions.NoInlining)
		]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			this.RenameTag(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement oElement in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				// Subroutine names lose their wrapping quotes, for example 'Export' becomes
				// Export, and their type becomes Sub.
				if (oElement.Attributes["type"].InnerText == "Subroutine")
				{
					oElement.Attributes["type"].InnerText = "Sub";
					if (oElement.Attributes["name"].InnerText.StartsWith("'") && oElement.Attributes["name"].InnerText.EndsWith("'"))
					{
						oElement.Attributes["name"].InnerText = oElement.Attributes["name"].InnerText.Substring(1, oElement.Attributes["name"].InnerText.Length - 2);
					}
					continue;
				}
				else if (oElement.Attributes["name"].InnerText == "NewControl.Click")
				{
					// The quotes are kept here, so the click handler becomes a quoted
					// subroutine-style name.
					oElement.Attributes["name"].InnerText = "'DoInsert'";
					continue;
				}
			}
		}

		#endregion

		#region ValidationReplacement

		[
		System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		#endregion

		#region GlobalReplacement

		[
		System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Order matters: ConvertEventsAndSubs relies on event tags still being named event,
			// and RemoveLinesInAllConditions runs last so it sees condition values left by every
			// earlier step.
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
		#endregion

		[
		System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			// Only CRLF pairs become spaces, so "A > 1\r\nand B" becomes "A > 1 and B", while a
			// lone newline is left as is. Conditions without a value attribute are skipped.
			foreach (XmlNode oConditionNode in instanceFile.SelectNodes("//condition"))
			{
				if (oConditionNode.Attributes["value"] != null)
				{
					oConditionNode.Attributes["value"].InnerText = oConditionNode.Attributes["value"].InnerText.Replace("\r\n", " ");
				}
			}
		}
	}
}
