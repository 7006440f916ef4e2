/*
 * Rewrites imported pattern instance XML in place, so that each node kind matches the layout the
 * pattern now expects. Print and Excel actions become Report and Export attributes on a modes
 * element. Link, selection, view and tab parameters, attributes and variables, order attributes
 * and filter attributes each go through a fixed sequence of inherited helper calls. In each
 * sequence, the calls that select nodes by an old element name run before the rename that changes
 * it. PostConversionConvertLink checks link targets against currentModel and falls back to
 * _dummyWebPanelObject when a target is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Visualization;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Genexus.Common.Objects.Domains;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.BindingsConversion;
using GarmeLin.K2B.Common.Helpers;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Common.Helpers.Structure;


namespace GarmeLin.GarroTix
{
    /// <summary>
    /// A set of conversion steps built on the inherited helpers (ReorderElements,
    /// FixPropertyBasedOn, AddParameterName, RenameXmlNamespace, RemovePrint, logging), each acting
    /// on a whole instance document or on one node.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Scans actions/action children of objectNode, records whether a Print or an Excel action
        /// exists and its condition, then writes them to the modes element as Report and Export.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        { 
            //search for "Print" and "Excel" actions in the <actions> section
            XmlNode modesNode = null;

            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes") as XmlNode;
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }
            
            // Creates an empty modes child when none exists, and selects it again so
            // AddStandardMode always gets a node.
            if (modesNode==null)
            {
                objectNode.AppendChild(objectNode.OwnerDocument.CreateElement("modes"));
                modesNode = objectNode.SelectSingleNode("modes");
            }

            bool hasReport = false;
            string reportCondition = string.Empty;
            bool hasExport = false;
            string exportCondition = string.Empty;
                        
            // Manual enumeration with a disposing finally, as foreach would do. The same pattern
            // recurs below.
            IEnumerator enumerator = objectNode.SelectNodes("actions/action").GetEnumerator();

            try
            {
                
                while (enumerator.MoveNext())
                {
                    XmlNode actionNode=(XmlNode)enumerator.Current;
                    //search for the <action name="Print">
                    if (actionNode.Attributes["name"].Value=="Print")
                    {
                        hasReport=true;
                        // Only a present condition overwrites the stored one. With two Print
                        // actions, the first with condition A and the second with none,
                        // reportCondition stays A.
                        if (actionNode.Attributes["condition"]!=null)
                        {
                            reportCondition= (string)actionNode.Attributes["condition"].Value;
                        }                       
                    }

                    //search for the <action name="Excel">
                    if (actionNode.Attributes["name"].Value == "Excel")
                    {
                        hasExport = true;
                        if (actionNode.Attributes["condition"] != null)
                        {
                            exportCondition = (string)actionNode.Attributes["condition"].Value;
                        }
                    }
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

            //creates the new modes for Print and Excel in 
            AddStandardMode(modesNode, "Report", hasReport, reportCondition);
            AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }

        /// <summary>
        /// Writes mode as an attribute on modesNode, valued "&lt;default&gt;" when present and
        /// "False" when absent. It adds mode+"Condition" only for a non-empty condition; for
        /// example, Report with condition X gives Report="&lt;default&gt;" ReportCondition="X".
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modeAttribute = (XmlAttribute) modesNode.OwnerDocument.CreateAttribute(mode);

            if (hasMode)
            {
                modeAttribute.Value = "<default>";
            }
            else
            {
                modeAttribute.Value = "False";
            }
            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // repeated calls don't duplicate it.
            modesNode.Attributes.Append(modeAttribute);

            if (!String.Equals(condition, string.Empty))
            {
                XmlAttribute conditionAttribute = (XmlAttribute) modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttribute.Value = condition;
                modesNode.Attributes.Append(conditionAttribute);
            }
        }

        /// <summary>
        /// The two renames come last because the earlier calls select by the old
        /// //link/parameters/parameter path.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            //should convert <link> control and its parameters to new standard
            AddParameterName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            ReorderElements(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameXmlNamespace(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameXmlNamespace(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Runs on an already converted document and checks each link's webpanel against web panels
        /// in currentModel.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            IEnumerator enumerator = instanceFile.SelectNodes("//link").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlElement linkNode = (XmlElement)enumerator.Current;
                    string logErrorMessage;

                    // The lookup name is a fixed prefix plus the webpanel value passed through
                    // RemovePrint.
                    if (currentModel.Objects.Get(ObjClass.WebPanel,
                            new QualifiedName("H" + RemovePrint(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                    {
                        logErrorMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                        LogWarning(logErrorMessage);
                        // The error is logged against the link's great-grandparent node.
                        LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, logErrorMessage);

                        // A missing target is replaced by _dummyWebPanelObject, so
                        // FixPropertyBasedOn below always runs, whether on the original value or
                        // on the replacement.
                        linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                    }

                    FixPropertyBasedOn(linkNode, "webpanel", ObjClass.WebPanel);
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
        /// Applies the same three steps to selection, view and tab parameters: reorder domain to
        /// basedOn, fix basedOn against domains, then add a name.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            ReorderElements(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            AddParameterName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            ReorderElements(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            AddParameterName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            ReorderElements(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            AddParameterName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Attributes whose name starts with &amp; are variables. They are renamed to variable
        /// elements partway through, which splits the later steps between the two kinds.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            // These two steps run before the rename, so variables get the domain handling too.
            ReorderElements(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");

            FixPropertyBasedOn(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

            RenameXmlNamespace(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            //should add the attribute "onLoadValue" in the variables
            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode variableNode = (XmlNode)enumerator.Current;
                    //Remove the leading "&" from the variable name
                    if (variableNode.Attributes["name"].Value.StartsWith("&"))
                    {
                        // Strips only the first character. For example, &Customer becomes
                        // Customer.
                        variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                    }

                    // A variable without a value, or with an empty one, gets no onLoadValue.
                    if (variableNode.Attributes["value"] == null)
                    {
                        continue;
                    }

                    if (String.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                    {
                        continue;
                    }

                    XmlAttribute onLoadValueAttribute = (XmlAttribute)variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    onLoadValueAttribute.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(onLoadValueAttribute);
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

            // After the rename, //attribute no longer matches variables, so only real attributes
            // get the name-to-attribute reorder and attribute lookup.
            ReorderElements(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            // Variables instead get FixVariableBasedOnProperty, keyed on their now &-less name.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// The rename runs last, since the first two calls select by //orderAttribute.
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            ReorderElements(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameXmlNamespace(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// For each filterAttribute: sets saveState, strips the print part from the name, marks it
        /// read-only, and converts its controlInfo. Document-wide fixes follow, then the container
        /// rename.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode filterAttributeNode = (XmlNode) enumerator.Current;
                    XmlAttribute readOnlyAttribute = null;

                    // A saveState of "<default>" becomes an explicit True.
                    if (String.Equals(filterAttributeNode.Attributes["saveState"].Value, "<default>"))
                    {
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }

                    if (String.Equals(filterAttributeNode.Attributes["saveState"].Value, "<defautl>"))
                    {
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }

                    //Remove the "print" for the name of the attribute
                    filterAttributeNode.Attributes["name"].Value = RemovePrint(filterAttributeNode.Attributes["name"].Value);

                    // Enable is compared case-insensitively. False, FALSE and false all add
                    // readOnly="True".
                    if (String.Equals(filterAttributeNode.Attributes["Enable"].Value.ToLower(), "false"))
                    {
                        readOnlyAttribute = (XmlAttribute)filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                        readOnlyAttribute.Value = "True";
                        filterAttributeNode.Attributes.Append(readOnlyAttribute);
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

            // These run after the loop, on every filterAttribute node, and before filterAttributes
            // is renamed. The rename must come last because the third call's path includes
            // filterAttributes.
            ReorderElements(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            FixPropertyBasedOn(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameXmlNamespace(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Does nothing when the filter has no controlInfo child. Otherwise it reorders itemValues
        /// to itemValue and resolves itemValue and itemDescription as attributes within that
        /// element.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement cntrlInfoElement = null;
            if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
                return;
            cntrlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

            ReorderElements(cntrlInfoElement, "itemValues", "itemValue");
            FixPropertyBasedOn(cntrlInfoElement, "itemValue", ObjClass.Attribute);
            FixPropertyBasedOn(cntrlInfoElement, "itemDescription", ObjClass.Attribute);
        }
    }
}
