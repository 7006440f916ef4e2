/*
 * Rewrites a pattern instance XML document in place as part of a partial helper class used for
 * pattern import. GlobalPreInstanceValidation runs domain property checks over variables, filter
 * attributes and attributes. GlobalReplacement runs a fixed sequence of conversion steps over one
 * shared XmlDocument, so each step sees the changes made by the steps before it. Report settings
 * move onto the sibling modes node, report attributes are merged into the attributes list, events
 * are renamed and normalized, and line breaks are flattened out of condition values as the last
 * step.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects.GX;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using GarmeLin.GarroTix.Properties;
using Artech.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Resources.Patterns;
using LanviRa.Resources.EntityServices;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.UI.Framework.Services;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using System.CodeDom;
using Artech.Genexus.Common.CodeDom.Descriptions;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.CodeDom;
using System.Security.Cryptography;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework.IO.FileSystem;
using Artech.Common.Framework.Property;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Objects;
using Artech.Common.Properties;
using Artech.Common.Util;
using System.CodeDom.Compiler;
using LanviRa.Utils.Forms;
using SELDAZO.Packages.Editors.Adapter;

using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix {
    partial class TalroVo : PatternImportHelper {

        /// <summary>
        /// For each report element, copies its paperType and orientation onto the modes node beside
        /// it, then merges its reportAttribute children into the sibling attributes list. It
        /// expects the report to have a parent with modes and attributes children, and to carry
        /// both attributes itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        { 
            foreach (XmlElement report in instanceFile.SelectNodes("//report"))
            {
                // The new attributes are created empty and filled in through XPath once appended.
                // XmlAttributeCollection.Append replaces any paperType or orientation that modes
                // already has.
                XmlAttribute paperType = (XmlAttribute)report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = (XmlAttribute)report.OwnerDocument.CreateAttribute("orientation");

                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);

                report.ParentNode.SelectSingleNode("modes/@paperType").Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes/@orientation").Value = report.Attributes["orientation"].Value;
                // Changing report properties

                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportDefTab in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInDefTab = (XmlAttribute)reportDefTab.OwnerDocument.CreateAttribute("UseIn");
                        reportDefTab.Attributes.Append(useInDefTab);
                        reportDefTab.SelectSingleNode("@UseIn").Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement attr in report.SelectNodes("reportAttribute"))
                {
                    // An existing entry counts as a match only if it carries noSkip and both names
                    // resolve to the same model attribute. A match has its UseIn widened to "All"
                    // and suppresses the creation of a new entry.
                    bool alreadyExists = false;
                    foreach (XmlNode att in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Entries appended below for earlier report attributes have no noSkip
                        // attribute, so later report attributes never match them.
                        if (att.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // Names are compared by resolving both to attribute objects, not by
                        // comparing the strings directly.
                        if (!GetAttribute(attr.Attributes["name"].Value).Equals(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, att.Attributes["attribute"].Value)))
                        {
                            continue;
                        }
                        att.SelectSingleNode("@UseIn").Value = "All";
                        alreadyExists = true;
                    }
                    if (!alreadyExists)
                    {
                        // An unmatched report attribute becomes a new attribute entry with
                        // UseIn="Report", copying its name and description. The entry is then
                        // passed to AddReportAttributeToCollection.
                        XmlElement newAttr = (XmlElement)report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(newAttr);
                        XmlAttribute attName = (XmlAttribute)newAttr.OwnerDocument.CreateAttribute("attribute");
                        attName.Value = attr.Attributes["name"].Value;
                        XmlAttribute attDescription = (XmlAttribute)newAttr.OwnerDocument.CreateAttribute("description");
                        attDescription.Value = attr.Attributes["description"].Value;
                        XmlAttribute attUseIn = (XmlAttribute)newAttr.OwnerDocument.CreateAttribute("UseIn");
                        attUseIn.Value = "Report";
                        newAttr.Attributes.Append(attUseIn);
                        newAttr.Attributes.Append(attName);
                        newAttr.Attributes.Append(attDescription);

                        AddReportAttributeToCollection(newAttr, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Renames event nodes to eventOrSub and then normalizes them. Type Subroutine becomes Sub,
        /// and a name wrapped in single quotes loses them, so "'Load'" becomes "Load". Other events
        /// keep their names, except NewControl.Click, which becomes the quoted name 'DoInsert'.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertEventsAndSubs(XmlDocument instanceFile)
        { 
            RenameNodes(instanceFile.DocumentElement, "//event", "eventOrSub");
            foreach (XmlElement item in instanceFile.SelectNodes("//eventOrSub"))
            {
                if (item.Attributes["type"].Value.Equals("Subroutine"))
                {
                    item.Attributes["type"].Value = "Sub";
                    if (item.Attributes["name"].Value.StartsWith("'") && item.Attributes["name"].Value.EndsWith("'"))
                    {
                        item.Attributes["name"].Value = item.Attributes["name"].Value.Substring(1, item.Attributes["name"].Value.Length - 2);
                    }
                    // Skipping ahead here keeps a sub's name from reaching the NewControl.Click
                    // check.
                    continue;
                }
                if (item.Attributes["name"].Value.Equals("NewControl.Click"))
                {
                    item.Attributes["name"].Value = "'DoInsert'";
                }
            }
        }

        /// <summary>
        /// Runs ValidateDomainProperty over variables, filter attributes and attribute elements.
        /// Note that "//attribute" matches attribute elements at any depth.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalPreInstanceValidation(XmlDocument instanceFile)
        {
            ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
            ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
            ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
        }

        /// <summary>
        /// The order matters because every step mutates the same document. For example,
        /// ConvertReportAttributes adds entries only after ConvertAttributesAndVariables and
        /// ConvertOrderAttributes have run. RemoveLinesInAllConditions comes last, so it sees
        /// conditions as every earlier step left them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GlobalReplacement(XmlDocument instanceFile)
        {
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

        /// <summary>
        /// Replaces each CRLF pair in a condition's value with one space, so "A &gt; 1\r\nand B =
        /// 2" becomes "A &gt; 1 and B = 2". A lone LF or CR is left as it is, and conditions
        /// without a value attribute are skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveLinesInAllConditions(XmlDocument instanceFile)
        {
            foreach (XmlNode condition in instanceFile.SelectNodes("//condition"))
            {
                if (condition.Attributes["value"] == null)
                {
                    continue;
                }
                condition.Attributes["value"].Value = condition.Attributes["value"].Value.Replace("\r\n", " ");
            }
        }
    }
}
