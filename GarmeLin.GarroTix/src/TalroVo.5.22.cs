/*
 * Rewrites XML pattern instance definitions into a newer shape, with each public method handling
 * one area: standard Print and Excel actions, links, selection, view and tab parameters,
 * attributes and variables, order attributes, and filters. Most methods run a fixed sequence of
 * path-based rename and name-to-key helper calls. A later call often selects an attribute by the
 * name an earlier call gave it, so the steps inside a method must keep their order. Link handling
 * is split in two: ConvertLink reshapes link parameters, and PostConversionConvertLink checks each
 * target web panel against currentModel and substitutes _dummyWebPanelObject's name when the panel
 * is not found.
 */
using System;
using System.Collections;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UIModel;
using Artech.Packages.Patterns.UIModel.Expansions;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.UI.API;
using GarmeLin.K2B.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Every method changes the nodes or document passed to it in place and returns nothing.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
        /// <summary>
        /// Reads the Print and Excel actions under objectNode and records them as Report and Export
        /// attributes on its modes child.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = (XmlNode)objectNode.SelectSingleNode("modes");

            bool hasModeExport = false;
            bool hasModeReport = false;
            string reportCondition = "";
            string exportCondition = "";

            // The modes element is created when it is absent, so AddStandardMode always has an
            // element to add attributes to.
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            // Each action must have a name attribute, because its Value is read without a null
            // check. When several actions are named Excel, the last condition found wins: Excel
            // "A" then Excel "B" leaves "B", while Excel "A" then an Excel action with no
            // condition leaves "A".
            IEnumerator enumerator = objectNode.SelectNodes("actions/action").GetEnumerator();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    XmlNode reportActionNode = (XmlNode)((IEnumerator)enumerator).Current;
                    if (reportActionNode.Attributes["name"].Value == "Excel")
                    {
                        hasModeExport = true;
                        if (reportActionNode.Attributes["condition"] != null)
                        {
                            exportCondition = reportActionNode.Attributes["condition"].Value;
                        }
                    }
                    if (reportActionNode.Attributes["name"].Value == "Print")
                    {
                        hasModeReport = true;
                        if (reportActionNode.Attributes["condition"] != null)
                        {
                            reportCondition = reportActionNode.Attributes["condition"].Value;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator is IDisposable d)
                {
                    d.Dispose();
                }
            }

            // Both modes are always written, so an object with no Print action still gets
            // Report="False".
            AddStandardMode(modesNode, "Report", hasModeReport, reportCondition);
			AddStandardMode(modesNode, "Export", hasModeExport, exportCondition);
        }

        /// <summary>
        /// Writes "&lt;default&gt;" when the action existed and "False" otherwise; for example,
        /// Export with hasMode true gives Export="&lt;default&gt;". A condition also adds an
        /// attribute named after the mode, such as ExportCondition.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modesAttrEnable = modesNode.OwnerDocument.CreateAttribute(mode);
            modesAttrEnable.Value = (hasMode ? "<default>" : "False");
            modesNode.Attributes.Append(modesAttrEnable);

            // The condition stays empty when the source action had no condition attribute, and
            // then no condition attribute is written.
            if (condition != string.Empty)
            {
                XmlAttribute modesAttrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modesAttrCondition.Value = condition;
                modesNode.Attributes.Append(modesAttrCondition);
            }
        }

        /// <summary>
        /// Names are converted while they are still in the name attribute and are then moved to
        /// value. Only after that are the parameter and parameters elements renamed, because each
        /// call selects by the paths and names the previous call left.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            ConvertAttributeOrVariableName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Each link element must carry a webpanel attribute, since it is read without a null
        /// check.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            IEnumerator enumerator = instanceFile.SelectNodes("//link").GetEnumerator();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    XmlElement linkNode = (XmlElement)((IEnumerator)enumerator).Current;
                    String errorMessage;

                    // The lookup prefixes the normalized name with "H". If no such web panel
                    // exists, a warning is logged and the error is recorded on the node three
                    // levels above the link. The webpanel value is then replaced with
                    // _dummyWebPanelObject's name, so the key conversion below works on that name
                    // instead.
                    if (currentModel.Get(ObjClass.WebPanel, new QualifiedName("H" + NormalizeName(linkNode.Attributes["webpanel"].Value))) == null)
                    {
                        errorMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";

                        LogWarning(errorMessage);
                        this.LogInstanceError((XmlNode)linkNode.ParentNode.ParentNode.ParentNode, errorMessage);

                        linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                    }

                    ConvertNodeNameToKey(linkNode, "webpanel", ObjClass.WebPanel);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Selection, view and tab parameters each go through the same three steps in the same
        /// order. First domain becomes basedOn, then that basedOn is converted to a Domain key, and
        /// finally the parameter name is converted.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertNameToKey(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttributeOrVariableName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ConvertNameToKey(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttributeOrVariableName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertNameToKey(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttributeOrVariableName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Domain-to-basedOn conversion runs on every attribute element first. Only then are
        /// elements whose name starts with "&amp;" renamed to variable elements.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ConvertNameToKey(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            // The first character is dropped from any variable name that contains "&"; for
            // example, "&Count" becomes "Count". A non-empty value is copied into a new
            // onLoadValue attribute, while a missing or empty value leaves the node without one.
            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    XmlNode variableNode = (XmlNode)((IEnumerator)enumerator).Current;
                    if (variableNode.Attributes["name"].Value.Contains("&"))
                    {
                        variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Remove(0, 1);
                    }
                    if (variableNode.Attributes["value"] == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                    {
                        continue;
                    }
                    XmlAttribute attr = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    attr.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(attr);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Only the remaining attribute elements match here, because the variables were renamed
            // above and no longer match //attribute.
            RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ConvertNameToKey(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// The name attribute becomes attribute and is converted to an Attribute key before the
        /// element itself is renamed from orderAttribute to attribute, because the first two calls
        /// still select by //orderAttribute.
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertNameToKey(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Each filterAttribute must have saveState, name and Enable attributes, because all three
        /// are read without null checks.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();
            try
            {
                while (((IEnumerator)enumerator).MoveNext())
                {
                    XmlNode filterAttributeNode = (XmlNode)((IEnumerator)enumerator).Current;
                    // A saveState of either "<default>" or "<defautl>" becomes "True"; any other
                    // value is kept.
                    if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<default>"))
                    {
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }
                    if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<defautl>"))
                    {
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }
                    filterAttributeNode.Attributes["name"].Value = NormalizeName(filterAttributeNode.Attributes["name"].Value);
                    // Enable is compared case-insensitively, so "False" and "FALSE" both add
                    // readOnly="True".
                    if (string.Equals(filterAttributeNode.Attributes["Enable"].Value.ToLower(), "false"))
                    {
                        XmlAttribute attr = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                        attr.Value = "True";
                        filterAttributeNode.Attributes.Append(attr);
                    }
                    ConvertFilterControlInfo(filterAttributeNode);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // These steps run after the loop. The filterAttributes container is renamed last,
            // because FixVariableBasedOnProperty still selects its children by the old path.
            RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertNameToKey(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Does nothing unless the filter has a controlInfo child. When it does, the itemValues
        /// list is passed to ConvertValueListToElements with itemValue as the element name, and
        /// then the itemValue and itemDescription nodes are converted to Attribute keys.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfo = null;
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                ConvertValueListToElements(controlInfo, "itemValues", "itemValue");
                ConvertNodeNameToKey(controlInfo, "itemValue", ObjClass.Attribute);
                ConvertNodeNameToKey(controlInfo, "itemDescription", ObjClass.Attribute);
            }
        }
	}
}
