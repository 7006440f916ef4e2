/*
 * Rewrites an XML instance document in place during a pattern import. Report paper settings and
 * report attributes are moved into the report's modes element and attribute list, events and
 * subroutines are renamed, domain properties are validated, and condition values lose their line
 * breaks. GlobalReplacement runs the conversion steps in a fixed sequence on the same document, so
 * each step sees the edits made by the steps before it. Name formatting depends on the
 * currentModel value, and several helpers called here are not defined in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using GarmeLin.SELDAZO;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.Common;
using Jalnora.Udm;
using System.Windows.Forms;
using GarmeLin.SELDAZO.Settings;
using System.Runtime.CompilerServices;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Packages.Patterns.UI;
using LanviRa.UtilsUI;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region Pre-Global

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report must have a modes child and paperType and orientation attributes.
			// Otherwise the lookups below return null and throw.
			foreach (XmlElement report in instanceFile.SelectNodes("//report"))
			{
				XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");

				report.SelectSingleNode("modes").Attributes.Append(paperType);
				report.SelectSingleNode("modes").Attributes.Append(orientation);

				report.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;



				// When a report has any reportAttribute, every existing attribute entry first gets
				// UseIn set to WorkWithAndExport. This guarantees that a UseIn attribute exists
				// before the matching loop below overwrites it with All.
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode att in report.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = (XmlAttribute)report.OwnerDocument.
							CreateNode(XmlNodeType.Attribute, "UseIn", "");
						att.Attributes.Append(useIn);
						att.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement element in report.SelectNodes("reportAttribute"))
				{
					bool containsAttribute = false;
					foreach (XmlNode attribute in report.SelectNodes("attributes/attribute"))
					{
						// Only attribute entries that carry a noSkip attribute are compared; the
						// others keep their current UseIn.
						if (attribute.Attributes["noSkip"] == null)
						{
							continue;
						}
						// The report attribute's converted name is compared with the formatted
						// attribute name. Several entries can match, and each match is set to All.
						if (TypeDesciptorHelpers.ConvertReportAttribute(this, element.Attributes["name"].Value).Equals(Services.Names.GetFormatted(attribute.Attributes["attribute"].Value, currentModel)))
						{
							attribute.Attributes["UseIn"].Value = "All";
							containsAttribute = true;
						}
					}
					// With no match, a new attribute entry is appended. It copies the report
					// attribute's name and description and gets UseIn set to Report, so it is used
					// only by the report.
					if (containsAttribute == false)
					{
						XmlElement newAttribute = report.OwnerDocument.CreateElement("attribute");
						report.SelectSingleNode("attributes").AppendChild(newAttribute);
						XmlAttribute attribute2 = (XmlAttribute)report.OwnerDocument.CreateNode(XmlNodeType.Attribute, "attribute", "");
						attribute2.Value = element.Attributes["name"].Value;
						XmlAttribute description = (XmlAttribute)report.OwnerDocument.CreateNode(XmlNodeType.Attribute, "description", "");
						description.Value = element.Attributes["description"].Value;
						XmlAttribute useIn = (XmlAttribute)report.OwnerDocument.CreateNode(XmlNodeType.Attribute, "UseIn", "");
						useIn.Value = "Report";
						newAttribute.Attributes.Append(useIn);
						newAttribute.Attributes.Append(attribute2);
						newAttribute.Attributes.Append(description);

						AddNonExistantReferences(newAttribute, "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
					}


				}

			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// After FilterRedirect runs, every eventOrSub element in the document is visited once.
			this.FilterRedirect(instanceFile.DocumentElement, "//event", "eventOrSub");
			IEnumerator enumerator = instanceFile.SelectNodes("//eventOrSub").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement eventOrSub = (XmlElement)enumerator.Current;
				switch (eventOrSub.Attributes["type"].Value)
				{
					case "Subroutine":
						eventOrSub.Attributes["type"].Value = "Sub";
						// The surrounding quotes are stripped from a subroutine name, so 'Load'
						// becomes Load.
						if (eventOrSub.Attributes["name"].Value.StartsWith("'") && eventOrSub.Attributes["name"].Value.EndsWith("'"))
						{
							eventOrSub.Attributes["name"].Value = eventOrSub.Attributes["name"].Value.Substring(1, eventOrSub.Attributes["name"].Value.Length - 2);
						}
						continue;
					default:
						// Other types keep their type value. Only the NewControl.Click event is
						// renamed, to the quoted 'DoInsert'.
						if (eventOrSub.Attributes["name"].Value.Equals("NewControl.Click"))
						{
							eventOrSub.Attributes["name"].Value = "'DoInsert'";
						}
						continue;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The same domain check is applied to variables, filter attributes and all attribute
			// elements.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}
		#endregion Pre-Global
		#region Global
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The steps run in this order on the one document, so moving a step changes which
			// nodes the later steps find.
			ReplaceTrnNodeWithSELDAZOTrnNode(instanceFile);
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
			// This runs last, so condition values written by the earlier steps are also flattened.
			RemoveLinesInAllConditions(instanceFile);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				// Conditions without a value attribute are left unchanged.
				if (condition.Attributes["value"] == null) continue;
				// Only CR LF pairs are replaced, so "A\r\nB" becomes "A B" and a lone line feed
				// stays.
				condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}
		#endregion Global
	}
}
