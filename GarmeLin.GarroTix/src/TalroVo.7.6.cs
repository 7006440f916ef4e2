/*
 * Rewrites an XML pattern instance document in place: report settings move into the modes and
 * attributes lists, event and subroutine names are normalised, domain properties are validated,
 * and condition values are flattened to one line. GlobalReplacement runs a fixed sequence of
 * conversion steps on the same document, and the three shown here are among them. The class relies
 * on PatternImportHelper members such as ValidateDomainProperty, RenameNodes, TableAttributeName
 * and currentModel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Collections;
using System.Xml.XPath;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        /// <summary>
        /// this method converts the new standard report attributes to the mode security of the patterns
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            // Each report's parent must hold modes and attributes elements, and the report must
            // carry paperType and orientation, because these are read without null checks.
            foreach (XmlElement report in instanceFile.SelectNodes("//report"))
            {
				XmlAttribute attrName = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute attrValue = report.OwnerDocument.CreateAttribute("orientation");
                // XmlAttributeCollection.Append removes any attribute of the same name first, so
                // any earlier paperType or orientation on modes is replaced rather than
                // duplicated.
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(attrName);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(attrValue);
                ((XmlAttribute)report.ParentNode.SelectSingleNode("modes").Attributes["paperType"]).Value = (string)report.Attributes["paperType"].Value;
                ((XmlAttribute)report.ParentNode.SelectSingleNode("modes").Attributes["orientation"]).Value = (string)report.Attributes["orientation"].Value;
                // When the report lists any reportAttribute, every existing grid attribute first
                // gets UseIn set to WorkWithAndExport, and the loop below upgrades the matches to
                // All.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode att in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute attr = att.OwnerDocument.CreateAttribute("UseIn");
                        att.Attributes.Append(attr);
                        ((XmlAttribute)att.Attributes["UseIn"]).Value = "WorkWithAndExport";
                    }
                }
                // This body only runs when reportAttribute children exist, so the block above has
                // already given each attribute the UseIn that the match step overwrites.
                foreach (XmlElement repAttr in report.SelectNodes("reportAttribute"))
                {
					bool found=false;
					// The query is re-run for each report attribute, so it also sees attributes
					// appended in earlier passes. Those lack noSkip and can never match.
					foreach (XmlNode att in report.ParentNode.SelectNodes("attributes/attribute"))
					{
                        if (att.Attributes["noSkip"] != null)
						{
                            // Both sides are reduced to table attribute names before comparing, so
                            // differing spellings of the same attribute still match.
                            if (TableAttributeName(repAttr.Attributes["name"].Value) == AttributeNameHelper.GetTableAttributeName((string)att.Attributes["attribute"].Value, currentModel))
                            {
                                ((XmlAttribute)att.Attributes["UseIn"]).Value = "All";
                                // The search does not stop at the first hit, so every matching
                                // attribute is set to All.
                                found = true;
                            }
						}
					}
					if (!found)
					{
						// An unmatched report attribute becomes a new attribute used only in the
						// report. Its name and description are copied, and it is then checked with
						// ValidateDomainProperty.
						XmlElement attribute = report.OwnerDocument.CreateElement("attribute");
						report.ParentNode.SelectSingleNode("attributes").AppendChild(attribute);
                        XmlAttribute nameAtt = attribute.OwnerDocument.CreateAttribute("attribute");
                        nameAtt.Value = repAttr.Attributes["name"].Value;
                        XmlAttribute label = attribute.OwnerDocument.CreateAttribute("description");
                        label.Value = repAttr.Attributes["description"].Value;
                        XmlAttribute useIn = attribute.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";
                        attribute.Attributes.Append(useIn);
                        attribute.Attributes.Append(nameAtt);
                        attribute.Attributes.Append(label);
                        ValidateDomainProperty(attribute, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }
        /// <summary>
        /// this method converts the name of non coded events and subs to the new pattern event and sub requeriments
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
            // Renaming must come first so the query below finds both former event elements and any
            // existing eventOrSub nodes.
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement eventOrSub in instanceFile.SelectNodes("//eventOrSub"))
            {
                if ((((string)eventOrSub.Attributes["type"].Value)=="Subroutine"))
                {
                    eventOrSub.Attributes["type"].Value = "Sub";
                    // One pair of enclosing single quotes is removed. For example, "'Init'" has
                    // length 6, so Substring(1, 4) gives "Init".
                    if (((string)eventOrSub.Attributes["name"].Value).StartsWith("'") && ((string)eventOrSub.Attributes["name"].Value).EndsWith("'"))
                        eventOrSub.Attributes["name"].Value = ((string)eventOrSub.Attributes["name"].Value).Substring(1, ((string)eventOrSub.Attributes["name"].Value).Length - 2);
                }
                else if (((string)eventOrSub.Attributes["name"].Value) == "NewControl.Click")
                    eventOrSub.Attributes["name"].Value = "'DoInsert'";
            }
        }

        /// <summary>
        /// ValidateDomainProperties
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            // Variables, filter attributes and every attribute element are validated, including
            // attributes nested in other sections.
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }


        /// <summary>
        /// GlobalReplacement
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
            // The steps run in this order on the same document, so each one sees the edits made
            // before it. Condition line breaks are flattened last.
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
            RemoveLinesInAllConditions(instanceFile);
        }




        /// <summary>
        /// RemoveLinesInAllConditions
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode cond in instanceFile.SelectNodes("//condition"))
            {
                // Conditions without a value are skipped. Only CRLF pairs become spaces, so
                // "A=1\r\nB=2" gives "A=1 B=2", while a lone LF or CR stays.
                if (cond.Attributes["value"] != null)
                    cond.Attributes["value"].Value = ((string)cond.Attributes["value"].Value).Replace("\r\n", " ");
            }
        }
    }
}
