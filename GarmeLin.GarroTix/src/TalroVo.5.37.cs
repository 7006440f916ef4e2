/*
 * Rewrites an XML pattern-instance document in place so that older element and attribute layouts
 * take the shapes later steps expect. GlobalReplacement runs a fixed chain of conversions over one
 * shared XmlDocument, and GlobalPreInstanceValidation checks domain properties beforehand. The
 * steps in this part rename component-section parameters to arguments, fill default alignments,
 * and move report paper settings onto the sibling modes node. They also merge report attributes
 * into the attributes list, turn events into eventOrSub nodes, and flatten line breaks in
 * condition values. Several steps select by names that an earlier step created, so their order
 * matters.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Forms;
using GarmeLin.WorkWithDevices.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.GarroTix.Properties;
using Jalnora.Packages.Patterns.Overrides;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Properties;
using GarmeLin.K2B.Common.Utils;
using GarmeLin.K2B.Common.K2BImporter;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			// Only an align value of "<default>" is replaced; such a section is expected to also
			// carry a layout attribute, which is read without a null check.
			foreach (XmlElement section in documentElement.SelectNodes(xpath))
			{
				if (section.Attributes["align"] != null && section.Attributes["align"].Value == "<default>")
				{
					// A Bottom layout centres the section; any other layout gets the value
					// "Rigth", spelled exactly as stored.
					if (section.Attributes["layout"].Value == "Bottom")
					{
						section.Attributes["align"].Value = "Center";
					}
					else
					{
						section.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// The order is required: the name attribute is converted, then renamed to value, then
			// parameter becomes argument, and only then does parameters become arguments, since
			// renaming the parent first would stop the child xpaths from matching.
			ConvertAttributeOrVariableName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain name is turned into a guid while the attribute is still called domain,
			// and only then is it renamed to basedOn.
			ConvertNameToGuid(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertNameToGuid(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Selections and tabs are processed before the formSection renames below, while their
			// sections still match the name componentSection.
			foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
			}
			foreach (XmlElement tab in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(tab, "componentSection");
			}
			// Types other than WebComponent, Attributes and FreeStyleGrid keep the
			// componentSection element name.
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				// Each report's parent must have a modes child, and the report must carry
				// paperType and orientation, because both values are copied there without null
				// checks.
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
				// Every sibling attribute gets UseIn set to WorkWithAndExport first, so the
				// matching loop below can overwrite UseIn. With no reportAttribute children, this
				// step and that loop are both skipped.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute("UseIn");
						attribute.Attributes.Append(useIn);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
				{
					bool found = false;
					// Only attributes with a noSkip attribute are considered, and a match needs
					// equal editor types. Every match is set to All, not just the first, so two
					// matching attributes both become All.
					foreach (XmlNode attribute in report.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (attribute.Attributes["noSkip"] == null)
						{
							continue;
						}
						if (ConvertEditorType(reportAttribute.Attributes["name"].Value) != EditorTypeHelper.GetEditorType(attribute.Attributes["attribute"].Value, currentModel))
						{
							continue;
						}
						attribute.Attributes["UseIn"].Value = "All";
						found = true;
					}
					// With no match, a new attribute element is appended that copies the report
					// attribute's name and description, with UseIn set to Report. Its name is then
					// converted to a guid.
					if (!found)
					{
						XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
						XmlAttribute nameAttribute = newAttribute.OwnerDocument.CreateAttribute("attribute");
						nameAttribute.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute descriptionAttribute = newAttribute.OwnerDocument.CreateAttribute("description");
						descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useInAttribute = newAttribute.OwnerDocument.CreateAttribute("UseIn");
						useInAttribute.Value = "Report";
						newAttribute.Attributes.Append(useInAttribute);
						newAttribute.Attributes.Append(nameAttribute);
						newAttribute.Attributes.Append(descriptionAttribute);
						ConvertNodeNameToGuid(newAttribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			RenameNode(instanceFile.DocumentElement, "//event", "eventOrSub");
			// The selection runs after the rename, so it sees every former event element. For
			// example, a Subroutine named 'Refresh' becomes type Sub with the name Refresh.
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";
					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
					{
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
					}
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
				{
					// This is the reverse of the subroutine case: this event name gains
					// surrounding quotes rather than losing them.
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The //attribute path matches attribute elements anywhere in the document, not just
			// those under a report or section.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The steps share and mutate one document in this order. RemoveLinesInAllConditions
			// runs last, so it flattens condition values as every earlier step left them.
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
					// Only CRLF pairs are replaced, so "A\r\nB" becomes "A B", while a lone \n or
					// \r is left in place.
					condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
		}
	}
}
