/*
 * Rewrites a pattern instance XML document in place, using helpers inherited from
 * PatternImportHelper. GlobalReplacement is the entry point: it runs a fixed chain of conversions
 * over one XmlDocument. Three of those conversions are defined here. One copies report paper
 * settings onto modes and merges report attributes into the attribute list, one normalizes event
 * and subroutine entries, and one flattens line breaks in conditions. GlobalPreInstanceValidation
 * separately applies ValidateDomainProperty to three node sets. Each step edits the shared
 * document, so each later step sees what the earlier ones left.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using static GarmeLin.K2B.Common.Utils.LanviRa;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(System.Xml.XmlDocument instanceFile)
		{
			// The "//report" query matches report elements at any depth. Each match must have
			// paperType and orientation attributes and a parent with a modes child, otherwise the
			// code below throws NullReferenceException.
			foreach (System.Xml.XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				System.Xml.XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
				System.Xml.XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
				// Both report settings are copied onto the sibling modes element as new
				// attributes, then their values are assigned.
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
				report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

				// create the list of default attributes
				if (report.SelectNodes("reportAttribute").Count > 0)
				{
					// Every listed attribute defaults to WorkWithAndExport only when the report
					// has reportAttribute children. This also guarantees a UseIn attribute exists
					// before the matching loop below writes to it.
					IEnumerator reportAttributeEnumerator = report.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
					try
					{
						// The explicit enumerator with disposal in finally behaves like a foreach
						// loop, and the same pattern repeats below.
						while (reportAttributeEnumerator.MoveNext())
						{
							XmlNode attributeNode = (XmlNode)reportAttributeEnumerator.Current;
							System.Xml.XmlAttribute NextAttribute = attributeNode.OwnerDocument.CreateAttribute("UseIn");
							attributeNode.Attributes.Append(NextAttribute);
							attributeNode.Attributes["UseIn"].Value = "WorkWithAndExport";
						}
					}
					finally
					{
						if (reportAttributeEnumerator is System.IDisposable) (reportAttributeEnumerator as System.IDisposable).Dispose();
					}
				}

				// Each reportAttribute either upgrades matching existing attributes to All or is
				// appended as a new Report-only attribute.
				IEnumerator reportEnumerator = report.SelectNodes("reportAttribute").GetEnumerator();
				try
				{
					while (reportEnumerator.MoveNext())
					{
						System.Xml.XmlElement reportAttribute = (System.Xml.XmlElement)reportEnumerator.Current;
						bool attributeFound = false;
						IEnumerator enumerator = report.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								XmlNode attributeNode = (XmlNode)enumerator.Current;
								// Only entries carrying a noSkip attribute can match. Elements
								// appended below carry none, so a later reportAttribute never
								// matches them.
								if (attributeNode.Attributes["noSkip"] == null)
								{
									continue;
								}
								// Names are compared after GetReportAttributeName and
								// GetAttributeName with currentModel. Every match is updated, not
								// just the first.
								if (GetReportAttributeName(reportAttribute.Attributes["name"].Value) != GetAttributeName(attributeNode.Attributes["attribute"].Value, currentModel))
								{
									continue;
								}
								attributeNode.Attributes["UseIn"].Value = "All";
								attributeFound = true;
							}
						}
						finally
						{
							if (enumerator is System.IDisposable) (enumerator as System.IDisposable).Dispose();
						}

						// No noSkip entry matched, so a new attribute element is added with the
						// report's name and description and UseIn set to Report.
						if (!attributeFound)
						{
							System.Xml.XmlElement NewAttribute = report.OwnerDocument.CreateElement("attribute");
							report.ParentNode.SelectSingleNode("attributes").AppendChild(NewAttribute);
							System.Xml.XmlAttribute xmlAttribute = NewAttribute.OwnerDocument.CreateAttribute("attribute");
							xmlAttribute.Value = reportAttribute.Attributes["name"].Value;
							System.Xml.XmlAttribute attributeDescription = NewAttribute.OwnerDocument.CreateAttribute("description");
							attributeDescription.Value = reportAttribute.Attributes["description"].Value;
							System.Xml.XmlAttribute attributeUseIn = NewAttribute.OwnerDocument.CreateAttribute("UseIn");
							attributeUseIn.Value = "Report";
							NewAttribute.Attributes.Append(attributeUseIn);
							NewAttribute.Attributes.Append(xmlAttribute);
							NewAttribute.Attributes.Append(attributeDescription);
							findAttribute(NewAttribute, "attribute", ObjClass.Attribute);
						}
					}
				}
				finally
				{
					if (reportEnumerator is System.IDisposable) (reportEnumerator as System.IDisposable).Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(System.Xml.XmlDocument instanceFile)
		{
			// After the rename call, the query targets eventOrSub elements. Each one needs a type
			// and a name attribute.
			RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//eventOrSub").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Xml.XmlElement eventOrSub = (System.Xml.XmlElement)enumerator.Current;
					if (eventOrSub.Attributes["type"].Value == "Subroutine")
					{
						eventOrSub.Attributes["type"].Value = "Sub";
						string name = eventOrSub.Attributes["name"].Value;
						// Surrounding single quotes are stripped from subroutine names, so
						// "'Load'" becomes "Load". A name lacking either quote is kept as is.
						if (name.StartsWith("'") && name.EndsWith("'"))
						{
							eventOrSub.Attributes["name"].Value = name.Substring(1, name.Length - 2);
						}
					}
					else if (eventOrSub.Attributes["name"].Value == "NewControl.Click")
					{
						// Only non-subroutine entries named exactly NewControl.Click are renamed.
						// The new name keeps its quotes, unlike subroutine names.
						eventOrSub.Attributes["name"].Value = "'DoInsert'";
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(System.Xml.XmlDocument instanceFile)
		{
			// The same validation runs over variables, filter attributes and every attribute
			// element, in that order.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(System.Xml.XmlDocument instanceFile)
		{
			// The conversions run in this fixed order on one document, and
			// RemoveLinesInAllConditions runs last.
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
		public void RemoveLinesInAllConditions(System.Xml.XmlDocument instanceFile)
		{
			// Conditions without a value attribute are skipped. Each CRLF pair becomes one space,
			// so "A = 1\r\nand B" becomes "A = 1 and B". A lone "\n" or "\r" is left unchanged.
			IEnumerator enumerator = instanceFile.SelectNodes("//condition").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode xmlNode = (XmlNode)enumerator.Current;
					if (xmlNode.Attributes["value"] == null)
					{
						continue;
					}
					xmlNode.Attributes["value"].Value = xmlNode.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
		}
	}
}
