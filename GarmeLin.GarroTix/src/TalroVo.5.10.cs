/*
 * Rewrites a pattern instance's XML in place for an import conversion. Each public method takes an
 * instance document or node, picks elements by XPath and passes them to helpers called on this
 * that rename attributes, resolve object names and rewrite expressions.
 * ConvertStandardActionPrintAndExcelToModes scans the Print and Excel actions and hands each
 * result to AddStandardMode, which writes attributes onto a modes element.
 * PostConversionConvertLink looks up each link's web panel in currentModel through KBObject.Get,
 * and logs a warning and swaps in _dummyWebPanelObject when none is found. Within each method the
 * calls run in a fixed order, because later steps select attributes by the names earlier steps
 * assign.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Collections;
    using System.Xml;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Packages.Patterns.Custom;

    /// <summary>
    /// Helper class for K2BES conversions.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Converts the Print and Excel standard actions to the Report and Export modes.
        /// </summary>
        /// <param name="objectNode">XmlNode</param>
        /// <param name="isTabular">bool</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            bool hasExport = false;
            bool hasReport = false;
            string exportCondition = string.Empty;
            string reportCondition = string.Empty;

            // Both branches reuse an existing modes child or create and append an empty one, so
            // modesNode is never null when AddStandardMode runs.
            if (!isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }

            // The path is relative, so only action elements under this node's own actions child
            // are scanned.
            IEnumerator enumerator = objectNode.SelectNodes("actions/action").GetEnumerator();

            try
            {
                // Every action must carry a name attribute, since its value is read without a null
                // check. With two Excel actions, a later condition overwrites an earlier one, but
                // a later action without a condition keeps the earlier value.
                while (enumerator.MoveNext())
                {
                    XmlNode node = (XmlNode)enumerator.Current;
                    if (string.Equals(node.Attributes["name"].Value, "Excel"))
                    {
                        hasExport = true;
                        if (node.Attributes["condition"] != null)
                        {
                            exportCondition = node.Attributes["condition"].Value;
                        }
                    }

                    if (string.Equals(node.Attributes["name"].Value, "Print"))
                    {
                        hasReport = true;
                        if (node.Attributes["condition"] != null)
                        {
                            reportCondition = node.Attributes["condition"].Value;
                        }
                    }
                }
            }
            finally
            {
                // This disposes the enumerator the same way a foreach loop would, whether or not
                // the loop ends normally.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // Report is written before Export. For example, a Print action with condition "A>1"
            // and no Excel action gives Report="<default>", ReportCondition="A>1" and
            // Export="False".
            this.AddStandardMode(modesNode, "Report", hasReport, reportCondition);
            this.AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }

        /// <summary>
        /// Adds a mode attribute and, when there is a condition, its condition attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modeAttribute = null;
            XmlAttribute conditionAttribute = null;

            // The mode name itself becomes the attribute name on the modes element.
            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // repeated calls leave one attribute per mode.
            modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
            // A mode that was found keeps the "<default>" value, and a missing one is written as
            // "False".
            if (hasMode)
            {
                modeAttribute.Value = "<default>";
            }
            else
            {
                modeAttribute.Value = "False";
            }

            modesNode.Attributes.Append(modeAttribute);

            // The condition attribute is added only for a non-empty condition and is named after
            // the mode, e.g. mode "Export" gives ExportCondition.
            if (!(string.Equals(condition, string.Empty)))
            {
                conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttribute.Value = condition;
                modesNode.Attributes.Append(conditionAttribute);
            }
        }

        /// <summary>
        /// Converts link parameters.
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // The steps key on different attribute names. The name attribute is handled in
            // expressions before the rename to value, then the argument and arguments attributes
            // are handled on parameter and parameters nodes.
            this.ReplaceAttributeNameInExpression(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            this.RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            this.ReplaceAttributeValueInExpression(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            this.ReplaceAttributeValueInExpression(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Checks that linked web panels exist and converts their names.
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string warningMessage;
            // Every link element in the document is visited, wherever it sits, and each must have
            // a webpanel attribute.
            foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
            {
                // The lookup name is "H" followed by the FixAttributeName result for the webpanel
                // value. A null result from KBObject.Get is taken to mean no such web panel exists
                // in currentModel.
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + this.FixAttributeName(linkElement.Attributes["webpanel"].Value.ToString()).ToString())) == null)
                {
                    warningMessage = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMessage);
                    // The instance error is attached three child levels below the link, so the
                    // link is expected to have at least that depth of first children.
                    LogInstanceError(linkElement.FirstChild.FirstChild.FirstChild, warningMessage);
                    // Replacing a missing name with _dummyWebPanelObject lets the
                    // ConvertNameUpdateNode call below still run on every link.
                    linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }

                // This runs for every link, including those whose webpanel was just replaced.
                this.ConvertNameUpdateNode(linkElement, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Converts parameter domains (domain=Domain -> basedOn=Domain)
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // Selection, view and tab parameters go through the same three steps. The domain is
            // renamed to basedOn before ConvertNameUpdateNode reads basedOn as a Domain.
            this.RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ReplaceAttributeNameInExpression(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            this.RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ReplaceAttributeNameInExpression(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            this.RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ReplaceAttributeNameInExpression(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Converts attribute domains (domain=Domain -> basedOn=Domain) and variables
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            // ++ convert domain -> "basedOn" refering to a Domain
            this.RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            // This reads basedOn, so it depends on the rename just above having run first.
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

            // Only attribute elements whose name begins with "&" are selected here. This runs
            // before name is renamed to attribute below, while the XPath can still test @name.
            this.ReplaceAttributeValueInExpression(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode node = (XmlNode)enumerator.Current;
                    // A leading ampersand is removed, so "&Count" becomes "Count". That is the
                    // form FixVariableBasedOnProperty later reads from name.
                    if (node.Attributes["name"].Value.StartsWith("&"))
                    {
                        node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1);
                    }

                    // Variables without a value attribute are skipped, and an empty value adds
                    // nothing. A non-empty value is copied into onLoadValue and the original value
                    // attribute stays in place.
                    if (node.Attributes["value"] == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(node.Attributes["value"].Value))
                    {
                        XmlAttribute valueAttribute = node.OwnerDocument.CreateAttribute("onLoadValue");
                        valueAttribute.Value = node.Attributes["value"].Value;
                        node.Attributes.Append(valueAttribute);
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

            // ++ convert "name" -> "attribute" refering to an Attribute
            this.RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            // The rename to attribute must come first, because this call resolves the attribute
            // attribute as an Attribute object.
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

            // ++ convert name=variables with a basedOn=Domain
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// Convert orderAttribute name to attribute
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // The name is renamed to attribute and resolved as an Attribute. Expressions in the
            // attribute value are then handled only for orderAttribute elements under an order
            // element.
            this.RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            this.ReplaceAttributeValueInExpression(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Converts name and basedOn for FilterAttributes
        /// </summary>
        /// <param name="instanceFile">XmlDocument</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode node = (XmlNode)enumerator.Current;
                    // Every filterAttribute needs saveState, name and Enable attributes, since all
                    // three are read without null checks. A saveState of "<default>" becomes
                    // "True", and any other value is kept.
                    if (string.Equals(node.Attributes["saveState"].Value, "<default>"))
                    {
                        node.Attributes["saveState"].Value = "True";
                    }

                    if (string.Equals(node.Attributes["saveState"].Value, "<defautl>"))
                    {
                        node.Attributes["saveState"].Value = "True";
                    }

                    // The name is rewritten on each node here, before FixVariableBasedOnProperty
                    // reads it at the end of the method.
                    node.Attributes["name"].Value = this.FixAttributeName(node.Attributes["name"].Value);

                    // Enable is compared case-insensitively, so "False" or "FALSE" both add
                    // readOnly="True". Enable itself is left on the node.
                    if (string.Equals(node.Attributes["Enable"].Value.ToLower(), "false"))
                    {
                        XmlAttribute readOnlyAttribute = node.OwnerDocument.CreateAttribute("readOnly");
                        readOnlyAttribute.Value = "True";
                        node.Attributes.Append(readOnlyAttribute);
                    }

                    this.ConvertFilterControlInfo(node);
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

            // These steps run after the loop, over all filterAttribute elements. Domain becomes
            // basedOn and is resolved as a Domain. Variable basedOn values are then fixed only for
            // filterAttributes under filter/filterAttributes.
            this.RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            this.ConvertNameUpdateNode(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            this.ReplaceAttributeValueInExpression(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Only the first controlInfo child of a filter attribute is converted, and a node without
        /// one returns unchanged. itemValues is passed to ConvertCollectionItems with itemValue
        /// before itemValue and itemDescription are resolved as Attribute names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoElement;
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            }
            else
            {
                return;
            }

            this.ConvertCollectionItems(controlInfoElement, "itemValues", "itemValue");
            this.ConvertNameUpdateNode(controlInfoElement, "itemValue", ObjClass.Attribute);
            this.ConvertNameUpdateNode(controlInfoElement, "itemDescription", ObjClass.Attribute);
        }
    }
}
