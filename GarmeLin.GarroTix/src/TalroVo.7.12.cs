/*
 * Rewrites a pattern instance XML document in place. GlobalReplacement runs a fixed sequence of
 * conversion steps on one document, so each step sees the changes left by the earlier ones. Three
 * of those steps are here: moving report settings and report attributes, renaming events and
 * subroutines, and flattening line breaks in condition values. GlobalPreInstanceValidation
 * separately passes three XPath selections to the domain-property validation.
 */
using System;
using System.Linq;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region Event Handlers

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report needs paperType and orientation attributes and a parent holding a modes
			// child, or the lookups below throw; both values are copied onto that modes element.
			foreach (XmlElement element in instanceFile.DocumentElement.SelectNodes("//report"))
			{

				XmlAttribute paperType = (XmlAttribute)element.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = (XmlAttribute)element.OwnerDocument.CreateAttribute("orientation");

				element.ParentNode["modes"].Attributes.Append(paperType);
				element.ParentNode["modes"].Attributes.Append(orientation);

				element.ParentNode["modes"].Attributes["paperType"].Value = element.Attributes["paperType"].Value;
				element.ParentNode["modes"].Attributes["orientation"].Value = element.Attributes["orientation"].Value;

				// When the report lists any reportAttribute, every existing attribute entry is
				// first marked WorkWithAndExport. The matching loop below only runs in that same
				// case, so it can set UseIn without creating it.
				if (element.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode n in element.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = (XmlAttribute)n.OwnerDocument.CreateAttribute("UseIn");
						n.Attributes.Append(useIn);
						n.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement report in element.SelectNodes("reportAttribute"))
				{
					bool found = false;

					// Only entries carrying noSkip are compared. Every entry whose resolved name
					// matches is switched to All, so one report attribute can promote several
					// entries.
					foreach (XmlNode node in element.ParentNode.SelectNodes("attributes/attribute"))
					{
						if (node.Attributes["noSkip"] == null)
							continue;

						if (this.GetAttributeName(report.Attributes["name"].Value) == ResolveExtension(node.Attributes["attribute"].Value, currentModel))
						{
							node.Attributes["UseIn"].Value = "All";
							found = true;
						}
					}

					// With no match, a new entry marked Report is appended, copying the name and
					// description. It has no noSkip, so later report attributes never match it.
					if (found == false)
					{
						XmlElement node = (XmlElement)element.OwnerDocument.CreateElement("attribute");
						element.ParentNode["attributes"].AppendChild(node);

						XmlAttribute attribute = (XmlAttribute)node.OwnerDocument.CreateAttribute("attribute");
						attribute.Value = report.Attributes["name"].Value;

						XmlAttribute description = (XmlAttribute)node.OwnerDocument.CreateAttribute("description");
						description.Value = report.Attributes["description"].Value;

						XmlAttribute useIn = (XmlAttribute)node.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";

						node.SetAttributeNode(useIn);
						node.SetAttributeNode(attribute);
						node.SetAttributeNode(description);

						this.SetIsNew(node, "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
					}
				}
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// The loop reads eventOrSub elements, so ConvertGeneric must run first with the event
			// path and that element name.
			this.ConvertGeneric(instanceFile.DocumentElement, "//event", "eventOrSub");

			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				// A subroutine's type becomes Sub and surrounding single quotes are dropped, so
				// 'Refresh' becomes Refresh. The name check below is skipped for it.
				if (node.Attributes["type"].Value == "Subroutine")
				{
					node.Attributes["type"].Value = "Sub";

					if (node.Attributes["name"].Value.StartsWith("'") && node.Attributes["name"].Value.EndsWith("'"))
					{
						node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1, node.Attributes["name"].Value.Length - 2);
					}
					continue;
				}

				if (node.Attributes["name"].Value == "NewControl.Click")
				{
					node.Attributes["name"].Value = "'DoInsert'";
					continue;
				}

			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty((XmlElement)instanceFile.DocumentElement, "//attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The order is fixed, and RemoveLinesInAllConditions runs last, so it sees condition
			// values as every earlier step left them.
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

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
			{
				if (condition.Attributes["value"] == null)
					continue;

				// Each CRLF pair becomes one space, so "A\r\nB" becomes "A B", while a lone "\n"
				// stays.
				condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

		#endregion Event Handlers
	}
}
