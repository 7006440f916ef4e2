/*
 * Rewrites a pattern instance XML document in place during import. GlobalReplacement runs a fixed
 * chain of conversion steps, each one querying by XPath the nodes left by the steps before it, so
 * their order matters. The methods defined here convert component sections, copy report settings
 * onto the sibling modes element and merge report attributes into the attributes list. They also
 * turn events into eventOrSub nodes and flatten line breaks in condition values.
 * GlobalPreInstanceValidation is a separate entry point that only checks domain properties on
 * variables, filter attributes and attributes.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Scripts;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
        {
			// Every query here names parameter and parameters, so these calls come before the
			// ReplaceNodesString calls on those same paths.
			ConvertNodesAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ReplaceNodesAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ReplaceNodesString(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ReplaceNodesString(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ChangeAttributeToBasedOn(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ReplaceNodesAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ChangeAttributeToBasedOn(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Each selection and each tab element anywhere in the document is handled with the
			// componentSection name.
			foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
				CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");

			foreach (XmlElement tab in instanceFile.SelectNodes("//tab"))
				CreateAttributeInFormAndWebComponentInFormFromPath(tab, "componentSection");

			// Only componentSection children of formSection whose type is WebComponent, Attributes
			// or FreeStyleGrid are renamed here; other types keep their element name.
			ReplaceNodesString(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ReplaceNodesString(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// A query starting with // searches the whole document. Each report's parent must have
			// a modes child, and the report must carry paperType and orientation, or a
			// NullReferenceException follows.
			foreach (XmlElement reportElement in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				// SetAttributeNode replaces any existing attribute of the same name on modes, and
				// the report's values are then copied into it.
				XmlAttribute paperType = reportElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = reportElement.OwnerDocument.CreateAttribute("orientation");

				((XmlElement)reportElement.ParentNode.SelectSingleNode("modes")).SetAttributeNode(paperType);
				((XmlElement)reportElement.ParentNode.SelectSingleNode("modes")).SetAttributeNode(orientation);

				reportElement.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("paperType").InnerText = reportElement.Attributes.GetNamedItem("paperType").InnerText;
				reportElement.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("orientation").InnerText = reportElement.Attributes.GetNamedItem("orientation").InnerText;

				// When the report has any reportAttribute, every sibling attribute gets UseIn set
				// to WorkWithAndExport. The matching loop below relies on this, because it writes
				// UseIn without creating it.
				if (reportElement.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode reportAttr in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInNode = reportAttr.OwnerDocument.CreateAttribute("UseIn");
						((XmlElement)reportAttr).SetAttributeNode(useInNode);
						reportAttr.Attributes.GetNamedItem("UseIn").InnerText = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAttribute in reportElement.SelectNodes("reportAttribute"))
				{
					// Records whether any existing attribute matched, so that a report attribute
					// is added only when none did.
					bool exists = false;

					foreach (XmlNode attributeNode in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						// A match needs a noSkip attribute and equal complete names. The report
						// name is resolved without currentModel, and the attribute name with it.
						if (attributeNode.Attributes.GetNamedItem("noSkip") != null && GetCompleteModelDefinitionName(reportAttribute.Attributes.GetNamedItem("name").InnerText) == GetCompleteModelDefinitionName(attributeNode.Attributes.GetNamedItem("attribute").InnerText, currentModel))
						{
							// Every matching attribute is set to All, not only the first one
							// found.
							attributeNode.Attributes.GetNamedItem("UseIn").InnerText = "All";
							exists = true;
						}
					}
					if (!exists)
					{
						// The parent must contain an attributes element. The new node has
						// attribute, description and UseIn set to Report.
						XmlElement newAttributeNode = (XmlElement)reportElement.ParentNode.SelectSingleNode("attributes").AppendChild(reportElement.OwnerDocument.CreateElement("attribute"));
						XmlAttribute newAttributeAttribute = newAttributeNode.OwnerDocument.CreateAttribute("attribute");
						newAttributeAttribute.InnerText = reportAttribute.Attributes.GetNamedItem("name").InnerText;
						XmlAttribute newAttributeDescription = newAttributeNode.OwnerDocument.CreateAttribute("description");
						newAttributeDescription.InnerText = reportAttribute.Attributes.GetNamedItem("description").InnerText;

						XmlAttribute newAttributeUseIn = newAttributeNode.OwnerDocument.CreateAttribute("UseIn");
						newAttributeUseIn.InnerText = "Report";
						newAttributeNode.SetAttributeNode(newAttributeUseIn);
						newAttributeNode.SetAttributeNode(newAttributeAttribute);
						newAttributeNode.SetAttributeNode(newAttributeDescription);

						ReplaceNodesRoot(newAttributeNode, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
        {
			// The event elements are renamed first so that the query below finds them under their
			// new name. Every node must carry type and name attributes.
			ReplaceNodesString(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement eventOrSub in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes.GetNamedItem("type").InnerText == "Subroutine")
				{
					eventOrSub.Attributes.GetNamedItem("type").InnerText = "Sub";

					// A quoted subroutine name loses its outer quotes; for example 'Refresh'
					// becomes Refresh.
					if (eventOrSub.Attributes.GetNamedItem("name").InnerText.StartsWith("'") && eventOrSub.Attributes.GetNamedItem("name").InnerText.EndsWith("'"))
						eventOrSub.Attributes.GetNamedItem("name").InnerText = eventOrSub.Attributes.GetNamedItem("name").InnerText.Substring(1, eventOrSub.Attributes.GetNamedItem("name").InnerText.Length - 2);
				}
				else if (eventOrSub.Attributes.GetNamedItem("name").InnerText == "NewControl.Click")
				{
					// The NewControl.Click event is renamed to the quoted user event 'DoInsert'.
					eventOrSub.Attributes.GetNamedItem("name").InnerText = "'DoInsert'";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
			// The //attribute query matches attribute elements at any depth, not just those in
			// attribute lists.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
        {
			// Later steps query names produced by earlier ones. RemoveLinesInAllConditions runs
			// last, so conditions written by any earlier step are flattened too.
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
			// Only CRLF pairs are replaced; for example "A\r\nB" becomes "A B", while a lone \n
			// stays. Conditions without a value attribute are skipped.
			XmlNodeList valueNodes = instanceFile.SelectNodes("//condition");
			foreach (XmlNode valueNode in valueNodes)
			{
				if (valueNode.Attributes.GetNamedItem("value") != null)
				{
					valueNode.Attributes.GetNamedItem("value").InnerText =
						valueNode.Attributes.GetNamedItem("value").InnerText.Replace("\r\n", " ");
				}
			}
		}
	}
}
