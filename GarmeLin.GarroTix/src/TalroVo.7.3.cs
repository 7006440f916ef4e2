/*
 * Rewrites an instance XmlDocument in place through a chain of conversion passes that share that
 * one document. GlobalReplacement calls the passes in a fixed order, so each pass reads the tree
 * as the previous ones left it. GlobalPreInstanceValidation separately runs a domain-property
 * check over variables, filter attributes and attributes. ConvertReportAttributes moves report
 * paper settings onto the sibling modes element and merges report attributes into the sibling
 * attributes list. ConvertEventsAndSubs normalizes event and subroutine names, and
 * RemoveLinesInAllConditions flattens condition values onto one line.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using System.Xml.Serialization;
using Artech.Architecture.Common.Collections;
using System.Linq;
using System.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom.Objects;
using Artech.Architecture.Common.Objects.PackageConnectors;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.Layouts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Extensions;

namespace GarmeLin.GarroTix
{
	partial class TalroVo
	{
		#region Global Replacement

        /// <summary>
        /// Expects each report to carry paperType and orientation attributes and its parent to have
        /// modes and attributes children. A missing one surfaces as a NullReferenceException.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            IEnumerator reports = instanceFile.DocumentElement.SelectNodes("//report").GetEnumerator();

            while (reports.MoveNext())
            {
                XmlElement report = (XmlElement)reports.Current;

                // XmlAttributeCollection.Append replaces any attribute of the same name, so a
                // modes element that already has these two attributes is overwritten rather than
                // duplicated.
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");

                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].InnerText = report.Attributes["paperType"].InnerText;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].InnerText = report.Attributes["orientation"].InnerText;

                // Every existing attribute is first marked WorkWithAndExport. The matching loop
                // below only runs when this branch ran, so it always finds a UseIn attribute to
                // overwrite.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    IEnumerator attributes = report.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
                    while (attributes.MoveNext())
                    {
                        XmlNode attribute = (XmlNode)attributes.Current;
                        XmlAttribute UseIn = (XmlAttribute)attribute.OwnerDocument.CreateAttribute("UseIn");
                        attribute.Attributes.Append(UseIn);
                        attribute.Attributes["UseIn"].InnerText = "WorkWithAndExport";
                    }
                }

                IEnumerator reportAttributes = report.SelectNodes("reportAttribute").GetEnumerator();
                while (reportAttributes.MoveNext())
                {
                    XmlElement reportAttribute = (XmlElement)reportAttributes.Current;
                    // Reset for each reportAttribute. It ends true when at least one existing
                    // attribute refers to the same part, and then no new element is added.
                    bool exists = false;
                    IEnumerator attributes = report.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
                    while (attributes.MoveNext())
                    {
                        XmlNode attribute = (XmlNode)attributes.Current;
                        // Only attributes that carry a noSkip attribute qualify, whatever its
                        // value. The match compares resolved parts, not name strings, so
                        // differently written names that resolve to the same part still match.
                        if (attribute.Attributes["noSkip"] != null && GetPart(reportAttribute.Attributes["name"].InnerText) == currentModel.GetPart(attribute.Attributes["attribute"].InnerText))
                        {
                            attribute.Attributes["UseIn"].InnerText = "All";
                            exists = true;
                        }
                    }
                    if (!exists)
                    {
                        // The new element has no noSkip attribute, so later reportAttributes of
                        // the same report can never match it.
                        XmlElement att = (XmlElement)report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(att);
                        XmlAttribute name = (XmlAttribute)att.OwnerDocument.CreateAttribute("attribute");
                        name.InnerText = reportAttribute.Attributes["name"].InnerText;
                        XmlAttribute desc = (XmlAttribute)att.OwnerDocument.CreateAttribute("description");
                        desc.InnerText = reportAttribute.Attributes["description"].InnerText;
                        XmlAttribute UseIn = (XmlAttribute)att.OwnerDocument.CreateAttribute("UseIn");
                        UseIn.InnerText = "Report";

                        att.Attributes.Append(UseIn);
                        att.Attributes.Append(name);
                        att.Attributes.Append(desc);

                        // Called only after the element is in the tree and has its attribute name
                        // set.
                        this.ValidateGUID(att, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
            // AddGUID runs over the event nodes before the eventOrSub nodes are selected.
            AddGUID(instanceFile.DocumentElement, "//event", "eventOrSub");
			IEnumerator nodes = instanceFile.DocumentElement.SelectNodes("//eventOrSub").GetEnumerator();
			while(nodes.MoveNext())
			{
				XmlElement node = (XmlElement)nodes.Current;

                // Subroutines become Sub and lose their surrounding single quotes. For example,
                // "'Init'" has length 6, and Substring(1, 4) gives "Init".
                if (node.Attributes["type"].InnerText == "Subroutine")
                {
                    node.Attributes["type"].InnerText = "Sub";
                    // Remove'
                    if (node.Attributes["name"].InnerText.StartsWith("'") && node.Attributes["name"].InnerText.EndsWith("'"))
                    {
                        node.Attributes["name"].InnerText = node.Attributes["name"].InnerText.Substring(1, node.Attributes["name"].InnerText.Length - 2);
                    }
                }
                // Rename NewControl.Click event to 'DoInsert'
                else if (node.Attributes["name"].InnerText == "NewControl.Click")
                {
                    node.Attributes["name"].InnerText = "'DoInsert'";
                }
			}
		}

        /// <summary>
        /// The //attribute selection matches every attribute element anywhere in the document,
        /// including those under attributes lists.
        /// </summary>
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

		/// <summary>
		/// ConvertReportAttributes writes UseIn values, while ConvertEventsAndSubs and later passes
		/// work on the same modified tree. RemoveLinesInAllConditions comes last, so every
		/// condition present by then is flattened.
		/// </summary>
		public void GlobalReplacement(XmlDocument instanceFile)
		{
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

		#region Aux Methodes
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			IEnumerator conditions = instanceFile.SelectNodes("//condition").GetEnumerator();
			while(conditions.MoveNext())
			{
				XmlNode condition = (XmlNode)conditions.Current;
                if (condition.Attributes["value"] != null)
				{
                    // Only the CRLF pair is replaced, so "a\r\nb" becomes "a b", while a lone "\n"
                    // or "\r" is left as is.
                    condition.Attributes["value"].InnerText = condition.Attributes["value"].InnerText.Replace("\r\n", " ");
				}
			}
		}
		#endregion

		#endregion
	}
}
