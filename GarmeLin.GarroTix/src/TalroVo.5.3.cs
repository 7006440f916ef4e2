/*
 * Rewrites an XML instance document from an older layout into a newer one by editing the
 * XmlDocument in place. Each public Convert method handles one kind of element: action modes,
 * links, selection/view/tab parameters, attributes and variables, order attributes, or filters.
 * Each either walks nodes picked by XPath or calls inherited helpers in a fixed sequence for one
 * path. ConvertStandardActionPrintAndExcelToModes feeds AddStandardMode twice, and ConvertFilters
 * calls ConvertFilterControlInfo for each filter node. PostConversionConvertLink looks link
 * targets up in currentModel and points missing ones at _dummyWebPanelObject.
 */
using System;
using System.Collections;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Converts instance files of the previous pattern version into the current instance format.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// This action converts the standard action Print to the mode Report and the standard action Export To Excel to the mode Export
        /// </summary>
        /// <param name="objectNode">object node</param>
        /// <param name="isTabular">whether the object is tabular</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            // The path is relative, so only a modes element that is a direct child of objectNode
            // is found.
            modesNode = objectNode.SelectSingleNode("modes");

            if (modesNode == null)
            {
                // Creating an empty modes element when none exists guarantees AddStandardMode
                // below always has a node to write its attributes on.
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            // Both flags start false, so an object with no actions still gets Report="False" and
            // Export="False".
            bool foundExcelAction = false;
            bool foundPrintAction = false;
            string reportCondition = String.Empty;
            string exportCondition = String.Empty;

            // Only action elements under a direct actions child are scanned; the try/finally
            // disposes the enumerator if it implements IDisposable, as foreach would.
            System.Collections.IEnumerator actionNodes = objectNode.SelectNodes("actions/action").GetEnumerator();
            try
            {
                while (actionNodes.MoveNext())
                {
                    XmlNode xactionNode = (XmlNode)actionNodes.Current;
                    // String.Equals is ordinal and case-sensitive, so "excel" or "EXCEL" does not
                    // count as the Excel action. Each action must carry a name attribute, since
                    // .Value is read without a null check.
                    if (String.Equals(xactionNode.Attributes["name"].Value, "Excel"))
                    {
                        foundExcelAction = true;
                        if (xactionNode.Attributes["condition"] != null)
                        {
                            // With several Excel actions the last condition seen wins; a later
                            // match without a condition leaves the earlier one in place.
                            exportCondition = xactionNode.Attributes["condition"].Value;
                        }
                    }

                    // Checked independently of the Excel test; a name cannot equal both strings,
                    // so at most one branch runs per node.
                    if (String.Equals(xactionNode.Attributes["name"].Value, "Print"))
                    {
                        foundPrintAction = true;
                        if (xactionNode.Attributes["condition"] != null)
                        {
                            reportCondition = xactionNode.Attributes["condition"].Value;
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = actionNodes as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            // Example: a Print action with condition "&x>1" yields Report="<default>" and
            // ReportCondition="&x>1"; no Excel action yields only Export="False".
            AddStandardMode(modesNode, "Report", foundPrintAction, reportCondition);
            AddStandardMode(modesNode, "Export", foundExcelAction, exportCondition);
        }

        /// <summary>
        /// Adds the mode attribute to the modes node and, when a condition is given, its condition attribute
        /// </summary>
        /// <param name="modesNode">modes node</param>
        /// <param name="mode">mode name</param>
        /// <param name="hasMode">whether the mode is enabled</param>
        /// <param name="condition">mode condition</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            // The mode string becomes the attribute name itself, so "Report" produces an attribute
            // named Report on the modes element.
            XmlAttribute modeNode = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                modeNode.Value = "<default>";
            }
            else
            {
                modeNode.Value = "False";
            }
            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // calling this on a modes node that already has Report overwrites it rather than
            // duplicating it.
            modesNode.Attributes.Append(modeNode);

            // An empty condition adds no Condition attribute. The attribute name is the mode plus
            // "Condition", e.g. ExportCondition.
            if (condition != String.Empty)
            {
                XmlAttribute modeConditionNode = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeConditionNode.Value = condition;
                modesNode.Attributes.Append(modeConditionNode);
            }
        }

        /// <summary>
        /// Converts the link parameters into arguments.
        /// </summary>
        /// <param name="instanceFile">instanceFile</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // All four calls start at the document element with a descendant path, so link
            // parameters anywhere in the instance are affected, in the order shown.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            SetAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            SetAttributeValue(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Checks that the linked web panels exist in the model and updates their names.
        /// </summary>
        /// <param name="instanceFile">instanceFile</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            // Selects every link element in the document, at any depth.
            IEnumerator linkNodes = instanceFile.SelectNodes("//link").GetEnumerator();
            try
            {
                while (linkNodes.MoveNext())
                {
                    XmlElement linkNode = (XmlElement)linkNodes.Current;
                    // A link counts as missing when the lookup returns null. The name looked up is
                    // "H" followed by the ConvertKBName result for the webpanel attribute. The
                    // webpanel attribute must exist on every link.
                    if (currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(("H" + this.ConvertKBName(linkNode.Attributes["webpanel"].Value.ToString())))) == null)
                    {
                        string warning = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                        LogWarning(warning);
                        // The error is attached to the element three levels above the link node,
                        // so every link must have at least three ancestors.
                        LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, warning);
                        // The webpanel value is replaced by the placeholder's string form, so the
                        // warning above is the only record of the old name.
                        linkNode.Attributes["webpanel"].Value = this._dummyWebPanelObject.ToString();
                    }
                    // Runs for every link, found or not, and after any placeholder substitution,
                    // so it sees the placeholder name for missing panels.
                    UpdateObjectNames(linkNode, "webpanel", ObjClass.WebPanel);
                }
            }
            finally
            {
                IDisposable disposable = linkNodes as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        /// <summary>
        /// The selection, view and tab parameters need the basedOn attribute within its nodes.
        /// </summary>
        /// <param name="instanceFile">instanceFile</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // The same three-call sequence repeats for selection, view and tab. Each
            // UpdateObjectNames call reads basedOn, the attribute the
            // FixAttributeValueBasedOnProperty call just before it received as its last argument.
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            UpdateObjectNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            UpdateObjectNames(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            UpdateObjectNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Process extended attributes and variables
        /// 1- update the basedOn domain and convert the instances variables into variable nodes
        /// 2- remove the "&" prefix from the variables name and add the onLoadValue property from the value
        /// 3- update the attribute names and the variables basedOn property
        /// </summary>
        /// <param name="instanceFile">instance</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            // attributes conversion
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            // Reads basedOn, the target passed to the call just above, so the two calls must stay
            // in this order.
            UpdateObjectNames(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // variables conversion
            SetAttributeValue(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            // Walks variable elements that sit directly under an attributes element; each must
            // carry a name attribute.
            IEnumerator variableNodes = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();
            try
            {
                while (variableNodes.MoveNext())
                {
                    XmlNode variableNode = (XmlNode)variableNodes.Current;
                    if (variableNode.Attributes["name"].Value.StartsWith("&"))
                    {
                        // Only the first character is removed: "&CustomerId" becomes "CustomerId",
                        // and "&&x" becomes "&x".
                        variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1); // remove & prefix from variables name
                    }

                    // Attributes["value"] is null when the attribute is absent; such variables,
                    // and those with an empty value, get no onLoadValue.
                    if (variableNode.Attributes["value"] == null)
                        continue;
                    if (String.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                        continue;

                    // The value is copied, and the original value attribute stays on the node; an
                    // existing onLoadValue would be replaced by Append.
                    XmlAttribute variableOnLoadValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    variableOnLoadValue.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(variableOnLoadValue);
                }
            }
            finally
            {
                IDisposable disposable = variableNodes as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            // Runs after the loop, so the & prefixes are already gone from variable names when
            // these passes run.
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            UpdateObjectNames(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            // This call passes a fourth argument, basedOn, unlike the three-argument calls on
            // parameter paths.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }
        
        /// <summary>
        /// The static Rule in the OrderAttribute is converted into the name node, so we need to fix it.
        /// </summary>
        /// <param name="instanceFile">instanceFile</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // Reads name and writes attribute on every orderAttribute. UpdateObjectNames then
            // reads that same attribute, and SetAttributeValue runs last on the narrower
            // order/orderAttribute path.
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            UpdateObjectNames(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            SetAttributeValue(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }
      
        /// <summary>
        /// Convert the filter attributes: saveState, name, readOnly and controlInfo.
        /// </summary>
        /// <param name="instanceFile">instanceFile</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            IEnumerator filterAttributeNodes = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();
            try
            {
                while (filterAttributeNodes.MoveNext())
                {
                    // Every filterAttribute must carry saveState, name and Enable attributes,
                    // since each is read through .Value with no null check.
                    XmlNode filterAttributeNode = (XmlNode)filterAttributeNodes.Current;

                    // convert saveState
                    if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                    {
                        // The <default> marker becomes an explicit "True"; any other saveState
                        // value is left unchanged.
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }

                    if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                    {
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    }

                    // Converted in place, before the document-wide passes below run on the same
                    // nodes.
                    filterAttributeNode.Attributes["name"].Value = ConvertKBName(filterAttributeNode.Attributes["name"].Value);

                    // disabled filters become read only
                    if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                    {
                        // Reached when Enable equals "false" in any letter case, e.g. "False".
                        // Enable itself stays on the node, and readOnly="True" is added next to
                        // it.
                        XmlAttribute readOnlyNode = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                        readOnlyNode.Value = "True";
                        filterAttributeNode.Attributes.Append(readOnlyNode);
                    }

                    // Control info is restructured per node inside the loop, before the domain and
                    // basedOn passes that follow it.
                    ConvertFilterControlInfo(filterAttributeNode);
                }
            }
            finally
            {
                IDisposable disposable = filterAttributeNodes as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
                
            // Same domain-to-basedOn pair as for attributes and parameters; the name update reads
            // the attribute the first call wrote to.
            FixAttributeValueBasedOnProperty(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            UpdateObjectNames(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

            // The path is narrower than the loop's //filterAttribute, so filter attributes outside
            // filter/filterAttributes are skipped here.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            SetAttributeValue(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Restructure the controlInfo node of the filterAttributeNode.
        /// </summary>
        /// <param name="filterAttributeNode">filterAttributeNode</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            // Only the first controlInfo child is handled; a filter without one is left unchanged.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                XmlElement controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                // The two UpdateObjectNames calls after it act on itemValue and itemDescription
                // within this controlInfo element only.
                NodeToChildNodes(controlInfoElement, "itemValues", "itemValue");
                UpdateObjectNames(controlInfoElement, "itemValue", ObjClass.Attribute);
                UpdateObjectNames(controlInfoElement, "itemDescription", ObjClass.Attribute);
            }
        }
    }
}
