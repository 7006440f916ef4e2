/*
 * Converts a pattern instance XML document in place. GlobalReplacement runs a fixed chain of
 * conversion steps over one XmlDocument, and each step sees the edits made by the steps before it.
 * Report nodes move their paper settings onto the sibling modes element and merge their report
 * attributes into the attributes list. Events are turned into eventOrSub entries, and condition
 * values are flattened to single lines. GlobalPreInstanceValidation is a separate entry point that
 * checks domain properties.
 */
using System;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		/// <summary>
		/// For each report node, paperType and orientation are copied onto the parent's modes
		/// element, so modes and both source attributes must exist. Each reportAttribute then
		/// either marks matching parent attributes "All" or is appended as a new attribute marked
		/// "Report".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(System.Xml.XmlDocument instanceFile)
		{
			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = instanceFile.CreateAttribute("paperType");
				XmlAttribute orientation = instanceFile.CreateAttribute("orientation");
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				node.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = node.Attributes["paperType"].Value;
				node.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = node.Attributes["orientation"].Value;
				// convert Report attribute
				if (node.SelectNodes("reportAttribute").Count > 0)
				{
					// The marking runs once per report that has reportAttribute children and
					// happens before matching, so every existing attribute carries UseIn
					// "WorkWithAndExport" unless a match overrides it.
					foreach (XmlNode attribute in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = instanceFile.CreateAttribute("UseIn");
						attribute.Attributes.Append(useIn);
						attribute.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement reportAtt in node.SelectNodes("reportAttribute"))
				{
					bool found = false;
					foreach (XmlNode attribute in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes that carry noSkip take part in matching, whatever its
						// value; the rest keep the default set above.
						if (attribute.Attributes["noSkip"] == null)
							continue;
						// Several attributes can match one report attribute, and all of them
						// become "All".
						if (this.ExtractName(reportAtt.Attributes["name"].Value) == GetAttributeName(attribute.Attributes["attribute"].Value, currentModel))
						{
							attribute.Attributes["UseIn"].Value = "All";
							found = true;
						}
					}
					if (!found)
					{
						// The new element takes the report attribute's raw name and description
						// and is registered through AddPropertyToReferences as an Attribute
						// reference.
						XmlElement attribute = instanceFile.CreateElement("attribute");
						node.ParentNode.SelectSingleNode("attributes").AppendChild(attribute);
						XmlAttribute name = instanceFile.CreateAttribute("attribute");
						name.Value = reportAtt.Attributes["name"].Value;
						XmlAttribute description = instanceFile.CreateAttribute("description");
						description.Value = reportAtt.Attributes["description"].Value;
						XmlAttribute useIn = instanceFile.CreateAttribute("UseIn");
						useIn.Value = "Report";
						attribute.Attributes.Append(useIn);
						attribute.Attributes.Append(name);
						attribute.Attributes.Append(description);
						this.AddPropertyToReferences(attribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		/// <summary>
		/// Subroutines become type Sub and lose one pair of surrounding single quotes, so 'Refresh'
		/// becomes Refresh. Otherwise an event named NewControl.Click is renamed to 'DoInsert',
		/// quotes included.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(System.Xml.XmlDocument instanceFile)
		{
			UpdateEntityPropertiesWithMultiItemValue(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (node.Attributes["type"].Value == "Subroutine")
				{
					node.Attributes["type"].Value = "Sub";
					if (node.Attributes["name"].Value.StartsWith("'") && node.Attributes["name"].Value.EndsWith("'"))
					{
						node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1, node.Attributes["name"].Value.Length - 2);
					}
				}
				else if (node.Attributes["name"].Value == "NewControl.Click")
				{
					node.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(System.Xml.XmlDocument instanceFile)
		{
			// Variables, filter attributes and every attribute element anywhere in the document
			// are each checked by ValidateDomainProperty.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalReplacement(System.Xml.XmlDocument instanceFile)
		{
			// The order matters because each step reads the document as the earlier steps left it.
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
			// Running last means condition values are flattened as every earlier step left them.
			RemoveLinesInAllConditions(instanceFile);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(System.Xml.XmlDocument instanceFile)
		{
			// Each CRLF pair becomes one space, and a lone \r or \n stays as it is; conditions
			// without a value attribute are skipped.
			foreach (XmlNode node in instanceFile.SelectNodes("//condition"))
				if (node.Attributes["value"] != null) node.Attributes["value"].Value = node.Attributes["value"].Value.Replace("\r\n", " ");
		}
	}
}
