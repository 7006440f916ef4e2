/*
 * Rewrites a pattern instance XML document in place into a different layout, with every step
 * mutating the same XmlDocument. GlobalReplacement runs the conversion steps in a fixed order, so
 * each step sees the output of the steps before it. GlobalPreInstanceValidation runs domain checks
 * over variables, filter attributes and attributes. The report conversion moves paper settings
 * from each report node onto its sibling modes node and merges report attributes into the sibling
 * attribute list, tagging each entry with a UseIn value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Handlers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Validations;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Handlers;
using LanviRa.FileUtilities;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRaModels;
using Artech.Architecture.Common.IDE;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Managers;
using Artech.Packages.Patterns.Custom.AdvancedStepWizard;
using Artech.GXplorer.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region METHODS
		//-----------------------------------------------------------
		// Methods
		//-----------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report anywhere in the document must have a parent with modes and attributes
			// children, and must carry paperType and orientation itself, or the lookups below
			// dereference null.
			foreach (XmlElement reportElement in instanceFile.SelectNodes("//report"))
			{
				// Both attributes are created empty and appended first, and their values are then
				// set through the modes collection by name.
				XmlAttribute paperTypeAttribute = reportElement.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientationAttribute = reportElement.OwnerDocument.CreateAttribute("orientation");

				//Copy paperType and orientation from "report" to "modes"
				reportElement.ParentNode.SelectSingleNode("modes").Attributes.Append(paperTypeAttribute);
				reportElement.ParentNode.SelectSingleNode("modes").Attributes.Append(orientationAttribute);

				reportElement.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportElement.Attributes["paperType"].Value;
				reportElement.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportElement.Attributes["orientation"].Value;

				// UseIn tagging happens only when the report lists at least one reportAttribute.
				if (reportElement.SelectNodes("reportAttribute").Count > 0)
				{
					#region Add UseIn property to each level
					// Every existing attribute defaults to WorkWithAndExport, and a match below
					// upgrades it to All.
					foreach (XmlNode attribute in reportElement.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInAttribute = attribute.OwnerDocument.CreateAttribute("UseIn");

						attribute.Attributes.Append(useInAttribute);

						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
					#endregion

					foreach (XmlElement reportAttributes in reportElement.SelectNodes("reportAttribute"))
					{
						bool isLevel = false;
						// Only attributes that carry noSkip, whatever its value, are compared.
						// Names are normalized by the two helpers before comparing, and every
						// match is marked, not just the first.
						foreach (XmlNode attribute in reportElement.ParentNode.SelectNodes("attributes/attribute"))
						{
							if (attribute.Attributes["noSkip"] == null)
								continue;

							if (GetReportAttributeName(reportAttributes.Attributes["name"].Value) == GetAttributeName(attribute.Attributes["attribute"].Value, currentModel))
							{
								attribute.Attributes["UseIn"].Value = "All";
								isLevel = true;
							}
						}

						// An unmatched report attribute becomes a new attribute entry with UseIn
						// set to Report. It has no noSkip, so later report attributes of the same
						// report never match it.
						if (!isLevel)
						{
							XmlElement attributeElement = instanceFile.CreateElement("attribute");
							reportElement.ParentNode.SelectSingleNode("attributes").AppendChild(attributeElement);

							XmlAttribute attribute = instanceFile.CreateAttribute("attribute");
							attribute.Value = reportAttributes.Attributes["name"].Value;

							XmlAttribute description = instanceFile.CreateAttribute("description");
							description.Value = reportAttributes.Attributes["description"].Value;

							XmlAttribute attrUseIn = instanceFile.CreateAttribute("UseIn");
							attrUseIn.Value = "Report";

							attributeElement.Attributes.Append(attrUseIn);
							attributeElement.Attributes.Append(attribute);
							attributeElement.Attributes.Append(description);

							SetNewIdToElement(attributeElement, "attribute", ObjClass.Attribute);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop below selects only eventOrSub elements, so it relies on this call running
			// first.
			TransformNodesFromName(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement eventOrSub in instanceFile.SelectNodes("//eventOrSub"))
			{
				// For a Subroutine, type becomes Sub and one pair of enclosing quotes is stripped,
				// so "'Refresh'" (length 9) becomes Substring(1, 7), which is "Refresh". A
				// non-subroutine named NewControl.Click is renamed to the quoted 'DoInsert'. The
				// type and name attributes must exist.
				if (eventOrSub.Attributes["type"].Value == "Subroutine")
				{
					eventOrSub.Attributes["type"].Value = "Sub";

					if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
						eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);	// Remove enclosing quotes
				}
				else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
					eventOrSub.Attributes["name"].Value = "'DoInsert'";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The //attribute path also matches attribute elements nested at any depth, not just
			// top-level ones.
			ValidateDomainProperty(instanceFile.DocumentElement, @"//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, @"//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, @"//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// Order matters: ConvertReportAttributes reads the attributes list after the earlier
			// attribute conversions, and ConvertEventsAndSubs runs after it.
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
			// This runs last, so condition values left by all earlier steps are flattened too.
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes(@"//condition"))
			{
				// Conditions without a value attribute are skipped.
				if (condition.Attributes["value"] == null)
					continue;

				// Only CRLF pairs are replaced, each by one space, so "A\r\nB" becomes "A B",
				// while a lone "\n" stays.
				condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
		#endregion
	}
}
