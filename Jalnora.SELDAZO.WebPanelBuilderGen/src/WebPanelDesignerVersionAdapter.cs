/*
 * Upgrades a stored web panel designer document from an older format version to the current one.
 * ConvertBeforeRead edits the raw XmlDocument by XPath, renaming, adding or rewriting attributes
 * and elements. ConvertAfterRead works mostly on the loaded FormDesignerPart and its node objects,
 * and in some steps on the related web form, layout objects and events source. Each step is gated
 * by comparing the document version with a threshold constant, so a document gets only the steps
 * for versions it predates. Steps run in ascending version order, so later steps see the output of
 * earlier ones, and both entry points report whether anything changed.
 */
using SELDAZO.Packages.SELDAZOCommonProperties;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PropertyDefinitions = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// Implements the designer's version adapter contract with static fields only, so all per-call
    /// data travels in the document, model or part passed in.
    /// </summary>
    internal class WebPanelDesignerVersionAdapter : IFormDesignerVersionAdapter
    {
        private static readonly Version LANVIRA_8_1_6 = new Version("10.8.1.6");
        private static readonly Version LANVIRA_8_3_0 = new Version("10.8.3.0");
        private static readonly Version LANVIRA_8_3_3 = new Version("10.8.3.3");
        private static readonly Version LANVIRA_8_3_4 = new Version("10.8.3.4");
        private static readonly Version LANVIRA_10_0_0 = new Version("10.10.0.0");
        private static readonly Version LANVIRA_10_2_0 = new Version("10.10.2.0");
        private static readonly Version LANVIRA_10_2_1 = new Version("10.10.2.1");
        private static readonly Version LANVIRA_11_0_0_2 = new Version("11.0.0.2");
        private static readonly Version LANVIRA_11_2_0_2 = new Version("11.2.0.2");
        private static readonly Version LANVIRA_11_3_0_1 = new Version(11, 3, 0, 1);
        private static readonly Version LanviRa_12_1_0_0 = new Version(12, 1, 0, 0);
        private static readonly Version LanviRa_12_1_1_0 = new Version(12, 1, 1, 0);
        private static readonly Version LanviRa_13_0_0_0 = new Version(13, 0, 0, 0);
        private static readonly Version LanviRa_13_1_0_0 = new Version(13, 1, 0, 0);
        private static readonly Version LanviRa_13_2_0_0 = new Version(13, 2, 0, 0);
        private static readonly Version LanviRa_14_0_0_0 = new Version(14, 0, 0, 0);
        private static readonly Version LanviRa_14_1_0_0 = new Version(14, 1, 0, 0);
        private static readonly Version LanviRa_14_1_2_0 = new Version(14, 1, 2, 0);

        private static readonly Version V14_3 = new Version(14, 3);
        private static readonly Version V14_4 = new Version(14, 4);
        private static readonly Version V14_5 = new Version(14, 5);

        /// <summary>
        /// Pairs old attribute names with current property names from the common definitions.
        /// AddSecurityAttribute moves each old attribute's value over to the new name.
        /// </summary>
        private static Dictionary<string, string> Maps = new Dictionary<string, string>()
        {
            { "EntityName", Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameProperty.Instance.Name },
            { "TransactionName", Jalnora.SELDAZO.Common.PropertyDefinitions.TransactionNameProperty.Instance.Name },
            { "StandardActivityType", Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypeProperty.Instance.Name },
            { "ActivityName", Jalnora.SELDAZO.Common.PropertyDefinitions.ActivityNameProperty.Instance.Name },
        };

        /// <summary>
        /// Grid attribute holding the entity key string of the grid's base transaction. It is used
        /// both as the XPath filter and as the key that is parsed.
        /// </summary>
        private const string BaseTrnAttribute = "BaseTrn";

        public bool ConvertBeforeRead(XmlDocument document, Version documentVersion, Version currentVersion, KBModel model)
        {
            bool convertionApplied = false;

            if (documentVersion <= LANVIRA_8_3_0)
            {
                this.UpdateVariableEnableProperty(document);
                convertionApplied = true;
            }

            if (documentVersion < LANVIRA_11_2_0_2)
            {
                this.InitializePositionProperty(document);
                convertionApplied = true;
            }

            // Runs before the 13.2 combo conversion, so the position step it triggers still finds
            // ComboNode element names.
            if (documentVersion < LANVIRA_11_3_0_1)
            {
                this.ConvertAttributeListProperties(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_12_1_0_0)
            {
                this.UpdateNumericManualInputTypeProperty(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_12_1_1_0)
            {
                this.UpdateDateRangeInputTypeProperty(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_13_0_0_0)
            {
                this.ConvertBaseGridPropertiesToChildren(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_13_2_0_0)
            {
                // Combo elements become action group elements here, before ConvertNoSkipProperty
                // below, whose same-cell check recognizes action group names but not combo names.
                this.ConvertComboActionToActionGroup(document);
                this.ConvertAttributesControlName(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_14_0_0_0)
            {
                this.ConvertNoSkipProperty(document, model);
                this.ConvertUseInCSVProperty(document);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_14_1_2_0)
            {
                // On a bool, `|=` does not short-circuit, so the helper runs whatever the flag
                // already holds, and the flag stays true once set.
                convertionApplied |= this.ConvertControlInfoProperties(document);
            }

            if (documentVersion < V14_3 && currentVersion >= V14_3)
            {
                convertionApplied |= this.ConvertItemDescriptionDefault(model, document);
            }

            if (documentVersion < V14_4 && currentVersion >= V14_4)
            {
                convertionApplied |= this.InitializeSecurityProperty(model, document);
            }

            if (documentVersion < V14_5 && currentVersion >= V14_5)
            {
                convertionApplied |= this.SetGenericFilterValue(model, document);
            }

            return convertionApplied;
        }

        /// <summary>
        /// Adds IncludeGenericFilter="True" to every filters element that lacks it. Elements that
        /// already carry a value, including False, are left alone. The model argument is not read.
        /// </summary>
        private bool SetGenericFilterValue(KBModel model, XmlDocument document)
        {
            bool modified = false;

            foreach (XmlNode node in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode"))
            {
                if (node.Attributes["IncludeGenericFilter"] == null)
                {
                    var attr = node.OwnerDocument.CreateAttribute("IncludeGenericFilter");
                    attr.Value = "True";
                    node.Attributes.Append(attr);
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Web form and action elements get a security attribute only when they name an entity,
        /// transaction or activity. Business analysis view elements may also take the value of
        /// their enclosing web form. Web forms are handled first, so the attribute written for a
        /// form is already there when a view reads it. Each `call || modified` evaluates the call
        /// first, so it runs on every element.
        /// </summary>
        private bool InitializeSecurityProperty(KBModel model, XmlDocument document)
        {
            bool modified = false;
            foreach (XmlNode wfnode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode"))
            {
                modified = AddSecurityAttribute(wfnode, false) || modified;
            }

            foreach (XmlNode actionNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNode"))
            {
                modified = AddSecurityAttribute(actionNode, false) || modified;
            }

            foreach (XmlNode actionNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BusinessAnalysisViewNode"))
            {
                bool securityValue = false;
                XmlNode wfNode = this.FindParent(actionNode, "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode");
                if (wfNode?.Attributes[Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.Name] != null)
                {
                    // bool.TryParse accepts "true" in any case, matching the lower-case text
                    // AddSecurityAttribute writes. Unparsable text leaves securityValue false.
                    bool.TryParse(wfNode.Attributes[Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.Name].Value, out securityValue);
                }
                modified = AddSecurityAttribute(actionNode, securityValue) || modified;
            }
            return modified;
        }

        /// <summary>
        /// Walks up the ancestors comparing element names and returns the nearest match. It returns
        /// null once it passes the document node, whose parent is null.
        /// </summary>
        private XmlNode FindParent(XmlNode xmlNode, string name)
        {
            XmlNode parent = xmlNode.ParentNode;
            while (parent != null && parent.Name != name)
            {
                parent = parent.ParentNode;
            }
            return parent;
        }

        /// <summary>
        /// With defaultValue false, this first renames the mapped attributes. It then writes the
        /// security attribute only if the entity, transaction or activity name is non-empty;
        /// otherwise it returns false and adds nothing. With defaultValue true, both steps are
        /// skipped. Either way the written text is lower-cased, so it is always "true".
        /// </summary>
        private bool AddSecurityAttribute(XmlNode xmlNode, bool defaultValue)
        {
            if (!defaultValue)
            {
                foreach (var map in Maps)
                {
                    if (xmlNode.Attributes[map.Key] != null)
                    {
                        // XmlAttributeCollection.Append replaces any attribute that already has
                        // the new name. The old attribute is removed afterwards, so only the new
                        // name remains.
                        var attribute = xmlNode.OwnerDocument.CreateAttribute(map.Value);
                        attribute.Value = xmlNode.Attributes[map.Key].Value;
                        xmlNode.Attributes.Append(attribute);
                        xmlNode.Attributes.Remove(xmlNode.Attributes[map.Key]);
                    }
                }

                // StandardActivityType is renamed above but not included in this check. A node
                // naming only a standard activity type therefore gets no security attribute.
                if (string.IsNullOrEmpty(xmlNode.Attributes[Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameProperty.Instance.Name]?.Value) && string.IsNullOrEmpty(xmlNode.Attributes[Jalnora.SELDAZO.Common.PropertyDefinitions.TransactionNameProperty.Instance.Name]?.Value) && string.IsNullOrEmpty(xmlNode.Attributes[Jalnora.SELDAZO.Common.PropertyDefinitions.ActivityNameProperty.Instance.Name]?.Value))
                {
                    return false;
                }
                else
                {
                    defaultValue = true;
                }
            }
            var devNode = xmlNode.OwnerDocument.CreateAttribute(Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.Name);
            devNode.Value = defaultValue.ToString().ToLower(CultureInfo.InvariantCulture);
            xmlNode.Attributes.Append(devNode);
            return true;
        }

        /// <summary>
        /// For grids carrying a base transaction key, resolves the Transaction in the model and
        /// passes variable elements to the shared helper with the BasedOn and Description attribute
        /// names. An unparsable key ends the whole pass and returns false. A key that does not
        /// resolve to a Transaction ends the pass and returns whatever was modified so far.
        /// </summary>
        private bool ConvertItemDescriptionDefault(KBModel model, XmlDocument document)
        {
            bool modified = false;
            // The predicate selects only grid elements that have a BaseTrn attribute.
            foreach (XmlNode gridNode in document.SelectNodes($"//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode[@{BaseTrnAttribute}]"))
            {
                if (!EntityKey.TryParse(gridNode.Attributes[BaseTrnAttribute]?.Value, out var EKey))
                {
                    return false;
                }

                // KBObject.Get may give null or an object of another type; the `as` cast turns
                // both into null.
                var trn = KBObject.Get(model, EKey) as Transaction;
                if (trn == null)
                {
                    return modified;
                }

                foreach (XmlNode variableNode in gridNode.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode"))
                {
                    modified = Jalnora.SELDAZO.Common.Helpers.VersionAdapters.ConvertNodeItemDescriptionDefault(variableNode, model, trn, "BasedOn", "Description", true) || modified;
                }
            }
            return modified;
        }

        /// <summary>
        /// On control info elements, rewrites stored enum values from compact identifiers to their
        /// spaced text form. It also renames the three stepper properties to the numeric control
        /// type names. Each helper call comes before `|| modified`, so every helper runs on every
        /// element.
        /// </summary>
        private bool ConvertControlInfoProperties(XmlDocument document)
        {
            bool modified = false;

            foreach (XmlNode controlInfo in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode"))
            {
                modified = FixControlTypeValues(controlInfo) || modified;
                modified = FixSuggestValues(controlInfo) || modified;
                modified = FixFilterOperatorValues(controlInfo) || modified;
                modified = XmlHelpers.RenameXmlProperty(controlInfo, "StepperStep", "NumericControlTypeStep") || modified;
                modified = XmlHelpers.RenameXmlProperty(controlInfo, "StepperMaxValue", "NumericControlTypeMax") || modified;
                modified = XmlHelpers.RenameXmlProperty(controlInfo, "StepperMinValue", "NumericControlTypeMin") || modified;
            }
            return modified;
        }

        /// <summary>
        /// Maps only BeginsWith to "Begins with". A missing attribute gives null, matches no case
        /// and reports no change.
        /// </summary>
        private static bool FixFilterOperatorValues(XmlNode controlInfo)
        {
            string filterOperator = controlInfo.Attributes["FilterOperator"]?.Value;
            string newValue = null;

            switch (filterOperator)
            {
                case "BeginsWith":
                    newValue = "Begins with";
                    break;
            }

            if (newValue != null)
            {
                XmlHelpers.SetXmlProperty(controlInfo, "FilterOperator", newValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as the filter operator mapping above, turning OnRequest into "On Request".
        /// </summary>
        private static bool FixSuggestValues(XmlNode controlInfo)
        {
            string suggest = controlInfo.Attributes["Suggest"]?.Value;
            
            string newValue = null;
            switch (suggest)
            {
                case "OnRequest":  newValue = "On Request"; break;
            }

            if (newValue != null)
            {
                XmlHelpers.SetXmlProperty(controlInfo, "Suggest", newValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: "DynamicComboBox" becomes "Dynamic Combo Box". Values already spelled the same,
        /// such as Edit, Image and Switch, are still written back and counted as a change. Unlisted
        /// or missing values are left untouched.
        /// </summary>
        private static bool FixControlTypeValues(XmlNode controlInfo)
        {
            string controlType = controlInfo.Attributes["ControlType"]?.Value;
            string newValue = null;
            switch (controlType)
            {
                case "ComboBox": newValue = "Combo Box"; break;
                case "RadioButton": newValue = "Radio Button"; break;
                case "Edit": newValue = "Edit"; break;
                case "CheckBox": newValue = "Check Box"; break;
                case "DynamicComboBox": newValue = "Dynamic Combo Box"; break;
                case "ListBox": newValue = "List Box"; break;
                case "DynamicListBox": newValue = "Dynamic List Box"; break;
                case "Image": newValue = "Image"; break;
                case "Switch": newValue = "Switch"; break;
                case "StepperLanviRa": newValue = "Stepper LanviRa"; break;
                case "DynamicComboBoxLanviRa": newValue = "Dynamic Combo Box LanviRa"; break;
                case "ToggleLanviRa": newValue = "Toggle LanviRa"; break;
                case "SuggestLanviRa": newValue = "Suggest LanviRa"; break;
                case "MaskedInputLanviRa": newValue = "Masked Input LanviRa"; break;
                case "NumericInputLanviRa": newValue = "Numeric Input LanviRa"; break;
                case "ImageRegionSelectorLanviRa": newValue = "Image Region Selector LanviRa"; break;
                case "NumericSliderLanviRa": newValue = "Numeric Slider LanviRa"; break;
            }

            if (newValue != null)
            {
                XmlHelpers.SetXmlProperty(controlInfo, "ControlType", newValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing UseInExport or Visible counts as True. If either is exactly "False" (ordinal,
        /// so "false" does not match), the CSV import/export property is set to "False"; otherwise
        /// nothing is written. Example: Visible="False" with no UseInExport sets the property to
        /// "False".
        /// </summary>
        private bool ConvertUseInCSVProperty(XmlDocument document)
        {
            bool modified = false;
            string exportPropName = "UseInExport";
            string visiblePropName = "Visible";

            foreach (XmlNode variableNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode | //Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode"))
            {
                string isExport = variableNode.Attributes[exportPropName]?.Value ?? bool.TrueString;
                string isVisible = variableNode.Attributes[visiblePropName]?.Value ?? bool.TrueString;

                if ((isExport == bool.FalseString || isVisible == bool.FalseString))
                {
                    XmlHelpers.SetXmlProperty(variableNode, Jalnora.SELDAZO.Common.PropertyDefinitions.UseInCSVImportExportProperty.PropertyName, bool.FalseString);
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Every element carrying NoSkip, of any type, gets a relative position attribute. NoSkip
        /// false, in any case, gives NewCell. Otherwise text blocks, actions, action groups, and
        /// elements whose Description is explicitly empty or absent with an empty default, give
        /// NewRow. All others get Default. The NoSkip attribute itself stays on the element.
        /// </summary>
        private void ConvertNoSkipProperty(XmlDocument tmpDocument, KBModel model)
        {
            foreach (XmlNode node in tmpDocument.SelectNodes("//*[@NoSkip]"))
            {
                // The attribute is appended before its value is chosen; exactly one branch below
                // assigns the value.
                var attribute = tmpDocument.CreateNode(XmlNodeType.Attribute, PropertyDefinitions.ElementRelativePositionProperty.Instance.Name, "") as XmlAttribute;
                node.Attributes.Append(attribute);

                if (node.Attributes["NoSkip"].Value.ToLower() == bool.FalseString.ToLower())
                {
                    attribute.Value = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.NewCell);
                }
                else if (IsSameCellDefault(node) || ((node.Attributes["Description"] == null && DefaultDescriptionIsEmpty(node, model)) || (node.Attributes["Description"] != null && node.Attributes["Description"].Value == "")))
                {
                    attribute.Value = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.NewRow);
                }
                else
                {
                    attribute.Value = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.GetStoredValue(Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Default);
                }
            }
        }

        /// <summary>
        /// Consulted only when an element has no Description attribute. Attribute and variable
        /// elements count as having a non-empty default. For SDT variable elements, it looks up the
        /// SDT from the entity key string in SDT and the item named by Field, and returns true when
        /// that item's description is empty. If the SDT, field or item cannot be found, or the
        /// element is any other type, the default counts as empty.
        /// </summary>
        private bool DefaultDescriptionIsEmpty(XmlNode nodeWithNoSkip, KBModel model)
        {
            if (nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode" || nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode")
            {
                return false;
            }
            else if (nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDTVariableNode")
            {
                var sdt = Jalnora.SELDAZO.Common.Helpers.Helpers.GetKBObjectFromEntityKeyString(nodeWithNoSkip.Attributes["SDT"]?.Value, model);

                if (sdt != null && sdt is SDT)
                {
                    string field = nodeWithNoSkip.Attributes["Field"]?.Value;
                    if (field != null)
                    {
                        var sdtItem = LanviRa.Utils.KBObjectUtils.SdtStructure.GetSDTItem(sdt as SDT, field);
                        if (sdtItem != null)
                        {
                            return string.IsNullOrEmpty(sdtItem.Description);
                        }
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Element types that take NewRow when NoSkip is true, whatever their description.
        /// </summary>
        private bool IsSameCellDefault(XmlNode nodeWithNoSkip)
        {
            if (nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.TextBlockNode" || nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNode" || nodeWithNoSkip.Name == "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prefixes the InternalName of every attributes element with
        /// "ResponsiveTable_MainAttributes_". Each such element is expected to carry InternalName.
        /// A second run would add the prefix again, so the version gate must limit this to one run
        /// per document.
        /// </summary>
        private void ConvertAttributesControlName(XmlDocument document)
        {
            foreach (XmlNode attributesNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributesNode"))
            {
                attributesNode.Attributes["InternalName"].Value = "ResponsiveTable_MainAttributes_" + attributesNode.Attributes["InternalName"].Value;
            }
        }

        /// <summary>
        /// Rebuilds each combo element as an action group element, copying every attribute and
        /// deep-copying every child. It then swaps the new element into the same place in its
        /// parent, so sibling order is kept.
        /// </summary>
        private void ConvertComboActionToActionGroup(XmlDocument document)
        {
            foreach (XmlNode comboNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ComboNode"))
            {
                XmlNode newActionGroupNode = document.CreateNode(XmlNodeType.Element, "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode", "");

                //Attributes
                foreach (XmlAttribute attribute in comboNode.Attributes)
                {
                    newActionGroupNode.Attributes.Append((XmlAttribute)attribute.Clone());
                }

                //Children
                foreach (XmlNode child in comboNode.ChildNodes)
                {
                    newActionGroupNode.AppendChild(child.CloneNode(true));
                }

                comboNode.ParentNode.ReplaceChild(newActionGroupNode, comboNode);
            }
        }

        /// <summary>
        /// nameof yields the simple type name, such as "GridNode", which the overload prefixes with
        /// the namespace to form the serialized element name.
        /// </summary>
        private void ConvertBaseGridPropertiesToChildren(XmlDocument document)
        {
            ConvertBaseGridPropertiesToChildren(document, $"{nameof(GridNode)}", $"{nameof(GridColumnsNode)}");
            ConvertBaseGridPropertiesToChildren(document, $"{nameof(FreeStyleGridNode)}", $"{nameof(FreeStyleSectionNode)}");
            ConvertBaseGridPropertiesToChildren(document, $"{nameof(LayoutGridNode)}", $"{nameof(LayoutContentNode)}");
        }

        /// <summary>
        /// For each grid element of the given kind, copies the paging settings down to its direct
        /// child of the paired kind. Free-style grids also pass their column counts, and standard
        /// grids pass column selection and conditional row classes. Grids without that child are
        /// skipped. The grid keeps its own attributes.
        /// </summary>
        private void ConvertBaseGridPropertiesToChildren(XmlDocument document, string gridNodeName, string childNondeName)
        {
            foreach (XmlNode gridNode in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes." + gridNodeName))
            {
                var columnChild = gridNode.SelectSingleNode("Jalnora.SELDAZO.WebPanelBuilderGen.Nodes." + childNondeName);
                if (columnChild != null)
                {
                    SetXmlPropertyToChild(gridNode, columnChild, "Page");
                    SetXmlPropertyToChild(gridNode, columnChild, "PageOptions");

                    if (gridNodeName == $"{nameof(FreeStyleGridNode)}")
                    {
                        SetXmlPropertyToChild(gridNode, columnChild, "Columns");
                        SetXmlPropertyToChild(gridNode, columnChild, "ColumnsExtraSmall");
                        SetXmlPropertyToChild(gridNode, columnChild, "ColumnsSmall");
                        SetXmlPropertyToChild(gridNode, columnChild, "ColumnsMedium");
                        SetXmlPropertyToChild(gridNode, columnChild, "ColumnsLarge");
                    }
                    else if (gridNodeName == $"{nameof(GridNode)}")
                    {
                        SetXmlPropertyToChild(gridNode, columnChild, "AllowRuntimeColumnSelection");
                        SetXmlPropertyToChild(gridNode, columnChild, "ConditionalRowClasses");
                    }
                }
            }
        }

        /// <summary>
        /// Copies only when the parent has the attribute. The child attribute is created if
        /// missing; otherwise its value is overwritten.
        /// </summary>
        private void SetXmlPropertyToChild(XmlNode parent, XmlNode child, string property)
        {
            if (parent.Attributes[property] != null && parent.Attributes[property].Value != null)
            {
                var childProp = child.Attributes[property];
                if (childProp == null)
                {
                    childProp = child.OwnerDocument.CreateAttribute(property);
                    child.Attributes.Append(childProp);
                }
                childProp.Value = parent.Attributes[property].Value;
            }
        }

        /// <summary>
        /// Every date-range variable element gets TwoFields, replacing any existing manual input
        /// type value.
        /// </summary>
        private void UpdateDateRangeInputTypeProperty(XmlDocument document)
        {
            foreach (XmlNode dr in document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode[@Type='DateRange']"))
            {
                XmlHelpers.SetXmlProperty(dr, "DateRangeManualInputType", "TwoFields");
            }
        }

        /// <summary>
        /// Switches list separators from semicolons to commas on variable condition attributes and
        /// on filters' generic filter condition attributes. Example: "A;B;C" becomes "A,B,C".
        /// Absent attributes are skipped.
        /// </summary>
        private void ConvertAttributeListProperties(XmlDocument tmpDocument)
        {
            foreach (XmlNode variableNode in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode"))
            {
                XmlAttribute attr = variableNode.Attributes["ConditionAttributes"];
                if (attr != null)
                {
                    attr.Value = attr.Value.Replace(";", ",");
                }
            }

            foreach (XmlNode filtersNode in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode"))
            {
                XmlAttribute attr = filtersNode.Attributes["GenericFilterConditionAttributes"];
                if (attr != null)
                {
                    attr.Value = attr.Value.Replace(";", ",");
                }
            }
        }

        /// <summary>
        /// Works mostly on the deserialized part and its nodes rather than on XML. The label size
        /// step still reads tmpDocument to find the elements that had LabelSize. The two blocks
        /// sharing the 10.2.0 threshold convert internal names and multirow logic before orders.
        /// </summary>
        public bool ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, Version documentVersion, Version currentVersion, bool isImporting)
        {
            bool convertionApplied = false;

            if (documentVersion <= LANVIRA_8_1_6)
            {
                this.UpdateLabelSizePropertyAfterRead(formDesignerPart, tmpDocument);
                convertionApplied = true;
            }
            if (documentVersion < LANVIRA_8_3_4)
            {
                UpdateControlNamesInWebFormPart(formDesignerPart);
                // On import, the KB object's UpdateWebFormControlNamesOnImport property is also
                // set to true, silently.
                if (isImporting)
                {
                    formDesignerPart.KBObject.SilentSetPropertyValue("UpdateWebFormControlNamesOnImport", true);
                }
                convertionApplied = true;
            }
            // No flag is set for this block, although UpdateBasicLayouts may save layout objects
            // directly.
            if (documentVersion < LANVIRA_10_0_0)
            {
                this.UpdateBasicLayouts(formDesignerPart);
            }

            if (documentVersion < LANVIRA_10_2_0)
            {
                this.UpdateInternalNames(formDesignerPart);
                this.SetUseDeprecatedMultiRowLogic(formDesignerPart);
                convertionApplied = true;
            }

            if (documentVersion < LANVIRA_10_2_0)
            {
                this.UpdateOrdersToSimpleOrders(formDesignerPart);
                convertionApplied = true;
            }

            if (documentVersion < LANVIRA_11_0_0_2)
            {
                this.UpdateConfirmPropertyToExpression(formDesignerPart);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_13_0_0_0)
            {
                this.UpdateDescriptions(formDesignerPart);
                convertionApplied = true;
            }

            if (documentVersion < LanviRa_13_1_0_0)
            {
                convertionApplied = this.UpdateGenerateGridSettings(formDesignerPart) || convertionApplied;
            }

            return convertionApplied;
        }

        /// <summary>
        /// Applies only to web forms using the legacy generator. It turns GenerateGridSettings off
        /// on each grid, free-style grid and layout grid where IsGeneratingGridSettings finds
        /// nothing to generate. It reports whether any grid changed and expects the root element to
        /// be a WebFormNode.
        /// </summary>
        private bool UpdateGenerateGridSettings(FormDesignerPart formDesignerPart)
        {
            bool convertionApplied = false;
            var webformNode = formDesignerPart.RootElement as WebFormNode;
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Legacy)
            {
                foreach (BaseGridNode gridNode in formDesignerPart.SelectElements("//Grid|//FreeStyleGrid|//LayoutGrid"))
                {
                    if (!this.IsGeneratingGridSettings(gridNode))
                    {
                        gridNode.GenerateGridSettings = false;
                        convertionApplied = true;
                    }
                }
            }
            return convertionApplied;
        }

        /// <summary>
        /// True when the grid persists its view, offers a rows-per-page choice, generates an
        /// order-by UI, or has at least one runtime column selection column.
        /// </summary>
        private bool IsGeneratingGridSettings(BaseGridNode baseGridNode)
        {
            return baseGridNode.AllowGridViewPersistence || IsGeneratingRowsPerPage(baseGridNode) || baseGridNode.ShouldGenerateOrderByUI() || baseGridNode.GetRuntimeColumnSelectionColumns().Any();
        }

        /// <summary>
        /// Rows per page counts only when paging is generated and the page options value is
        /// non-empty.
        /// </summary>
        private bool IsGeneratingRowsPerPage(BaseGridNode baseGridNode)
        {
            return baseGridNode.ShouldGeneratePaging() && !string.IsNullOrEmpty(baseGridNode.GetPageOptionsValue());
        }

        /// <summary>
        /// Handles attribute and variable nodes whose Description is still at its default. It
        /// compares the text the older rules produced with what the current resolver gives for the
        /// stored default, and sets the old text explicitly when they differ. Example: if the old
        /// rule yields X and the resolver yields Y, Description becomes X.
        /// </summary>
        private void UpdateDescriptions(FormDesignerPart part)
        {
            string propertyName = "Description";
            foreach (BaseDesignerNode node in part.SelectElements("//Attribute|//Variable"))
            {
                // Null values are skipped, and IsPropertyDefault limits this to descriptions still
                // at their default.
                if (node.Attributes.GetPropertyValue(propertyName) != null && node.Attributes.IsPropertyDefault(propertyName))
                {
                    string oldDescription = GetOldDescription(node);
                    if (oldDescription != DynamicDescriptionResolver.GetDescriptionValue(node.Attributes.GetPropertyValueString(propertyName), part.Model))
                    {
                        node.Attributes.SetPropertyValue(propertyName, oldDescription);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the old description rule by node type, using the part's web panel designer
        /// settings. Any other type yields an empty string.
        /// </summary>
        private string GetOldDescription(BaseDesignerNode designerNode)
        {
            var settings = designerNode.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
            if (designerNode is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode)
            {
                return VersionAdapterDescriptionHelper.GetAttributeOldDescription(designerNode as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode, settings);
            }

            if (designerNode is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode)
            {
                return VersionAdapterDescriptionHelper.GetVariableOldDescription(designerNode as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode, settings);
            }
            return string.Empty;
        }

        /// <summary>
        /// Wraps each non-default confirm message in double quotes, so the stored text becomes a
        /// quoted string literal. Example: Are you sure? becomes "Are you sure?". Only nodes
        /// selected by //Action that are BaseStandaloneAction instances are visited.
        /// </summary>
        private void UpdateConfirmPropertyToExpression(FormDesignerPart part)
        {
            foreach (Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction actionNode in part.SelectElements("//Action").OfType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction>())
            {
                if (!actionNode.Attributes.IsPropertyDefault("ConfirmMessage"))
                {
                    actionNode.ConfirmMessage = "\"" + actionNode.ConfirmMessage + "\"";
                }
            }
        }

        /// <summary>
        /// Within each orders node, groups single-child order nodes by attribute key and replaces
        /// each group with one simple order. One ascending plus one descending order gives Both
        /// with both captions; a lone order keeps its direction and caption. Groups of two with the
        /// same direction, groups of more than two, and multi-child orders stay unchanged.
        /// </summary>
        private void UpdateOrdersToSimpleOrders(FormDesignerPart formDesignerPart)
        {
            foreach (OrdersNode ordersNode in formDesignerPart.SelectElements("//Orders").OfType<OrdersNode>())
            {
                //We create a dictionary where the key is the attribute of the order and the value is the order node
                Dictionary<EntityKey, List<OrderNode>> orderNodes = new Dictionary<EntityKey, List<OrderNode>>();
                //Gather in a dictionary according to the selected attribute
                foreach (OrderNode node in ordersNode.Children.OfType<OrderNode>())
                {
                    //we need to evaluate only single order nodes
                    if (node.Children.Count == 1)
                    {
                        // The single child of such an order node is expected to be an
                        // OrderAttributeNode.
                        EntityKey key = node.GetChildByType<OrderAttributeNode>().Attribute.EntityKey;
                        if (!orderNodes.ContainsKey(key))
                        {
                            orderNodes[key] = new List<OrderNode>();
                        }
                        //We store this potential order to be changed into a simple order
                        orderNodes[key].Add(node);
                    }
                }

                //For all the attributes used to sort
                foreach (EntityKey ekey in orderNodes.Keys)
                {
                    // orderList follows the children order, so its first entry has the lowest
                    // index. Removing the group, all at or after that index, leaves the index at
                    // the group's start. Example: entries at positions 2 and 5 are removed and the
                    // simple order is inserted at 2.
                    var orderList = orderNodes[ekey];
                    //if there are at most 2 sorting for this attribute
                    if (orderList.Count <= 2)
                    {
                        //We try to find any of the directions to the current order
                        var ascOrder = orderList.FirstOrDefault(order => order.GetChildByType<OrderAttributeNode>().Ascending);
                        var descOrder = orderList.FirstOrDefault(order => !order.GetChildByType<OrderAttributeNode>().Ascending);
                        bool shouldChange = false;
                        // Built before it is known whether it will be used; it joins the tree only
                        // through the later Insert.
                        var simpleOrder = new SimpleOrderNode(ordersNode, ordersNode.FormDesignerPart);
                        simpleOrder.Attribute = new KBObjectReference(ekey);
                        // With two same-direction entries, ascOrder or descOrder is null, and the
                        // Count checks keep the single-order branches from matching either, so
                        // nothing changes.
                        if (ascOrder != null && descOrder != null && orderList.Count == 2)
                        {
                            //We move to a both direction option since there is already an ascending and a descending order
                            simpleOrder.Direction = OrderDirection_Enum.Both;
                            simpleOrder.AscendingCaption = ascOrder.OrderName;
                            simpleOrder.DescendingCaption = descOrder.OrderName;
                            shouldChange = true;
                        }
                        else if (ascOrder != null && orderList.Count == 1)
                        {
                            //We move to a ascending option since there is only an ascending order
                            simpleOrder.Direction = OrderDirection_Enum.Ascending;
                            simpleOrder.AscendingCaption = ascOrder.OrderName;
                            shouldChange = true;
                        }
                        else if (descOrder != null && orderList.Count == 1)
                        {
                            //We move to a descending option since there is only a descending order
                            simpleOrder.Direction = OrderDirection_Enum.Descending;
                            simpleOrder.DescendingCaption = descOrder.OrderName;
                            shouldChange = true;
                        }

                        //if we created something valid
                        if (shouldChange)
                        {
                            //We get the position of where the current sorts were
                            int index = ordersNode.Children.IndexOf(orderList.First());
                            //we remove the old sorts from the Orders node
                            ordersNode.Children.RemoveAll(orderList.Select(o => o as BaseDesignerNode));
                            //we add the new simple order instead
                            ordersNode.Children.Insert(index, simpleOrder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each grid element, when an ActionsNode element exists in the document, every action
        /// and combo element whose Region is Left or Right gets the matching grid-associated
        /// Position. Other regions are untouched. Repeating this for several grids writes the same
        /// values again.
        /// </summary>
        private void InitializePositionProperty(XmlDocument tmpDocument)
        {
            foreach (XmlNode gridNode in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode | //Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FreeStyleGridNode | //Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutGridNode"))
            {
                if (gridNode.SelectSingleNode("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode") != null)
                {
                    foreach (XmlNode actionNode in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNode | //Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ComboNode"))
                    {
                        if (actionNode.Attributes["Region"] != null)
                        {
                            switch (actionNode.Attributes["Region"].Value)
                            {
                                case "Left": XmlHelpers.SetXmlProperty(actionNode, "Position", "Grid-Associated (Left)"); break;
                                case "Right": XmlHelpers.SetXmlProperty(actionNode, "Position", "Grid-Associated (Right)"); break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Readonly to the negation of Enable on variable and SDT variable elements; for
        /// example, Enable="False" gives Readonly="True". Enable is kept. bool.Parse accepts True
        /// or False in any case and throws on other text.
        /// </summary>
        private void UpdateVariableEnableProperty(XmlDocument tmpDocument)
        {
            foreach (XmlNode node in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode"))
            {
                if (node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)] != null && node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)].Value != null)
                {
                    node.Attributes.Append(tmpDocument.CreateAttribute(nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Readonly)));
                    node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Readonly)].Value = (!bool.Parse(node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)].Value)).ToString();
                }
            }
            foreach (XmlNode node in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDTVariableNode"))
            {
                if (node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)] != null && node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)].Value != null)
                {
                    node.Attributes.Append(tmpDocument.CreateAttribute(nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Readonly)));
                    node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Readonly)].Value = (!bool.Parse(node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.Enable)].Value)).ToString();
                }
            }
        }

        /// <summary>
        /// Changes the Fields value of NumericRangeManualInputType to TwoFields on variable
        /// elements; other values are untouched.
        /// </summary>
        private void UpdateNumericManualInputTypeProperty(XmlDocument tmpDocument)
        {
            foreach (XmlNode node in tmpDocument.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode[@NumericRangeManualInputType='Fields']"))
            {
                node.Attributes["NumericRangeManualInputType"].Value = "TwoFields";
            }
        }

        /// <summary>
        /// Moves each element's LabelSize percentage from the XML into the responsive cell sizes of
        /// its parent. The first digit run before a percent sign is parsed, so "30%" gives 30, and
        /// LabelSize must contain such a run. The element is found in the part by its InternalName,
        /// which must match. Elements whose parent is not row-and-cell based are skipped.
        /// </summary>
        private void UpdateLabelSizePropertyAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument)
        {
            Regex sizeRegex = new Regex(@"(\d+)%");

            foreach (XmlNode node in tmpDocument.SelectNodes("//*[@LabelSize]"))
            {
                string internalName = node.Attributes[nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.InternalName)].Value;
                string labelSize = node.Attributes["LabelSize"].Value;
                uint widthPercentage = uint.Parse(sizeRegex.Matches(labelSize)[0].Groups[1].Value);

                BaseDesignerNode element = formDesignerPart.SelectSingleElement($"//*[@{nameof(Jalnora.SELDAZO.ObjectDesigner.Interop.INodeAttribute.InternalName)}=\"{internalName}\"]");
                var parent = element.Parent;
                if (parent is IGetRowsCells)
                {
                    ResponsiveSizes parentSizes = WebFormHelper.GetResponsiveSizes(parent as IGetRowsCells);
                    int[] rowCellCounts = (parent as IGetRowsCells).GetRowsCells().Select(ro => ro.Length).ToArray();
                    // Defaults are expanded using the per-row cell counts before cells are
                    // addressed by row and cell index.
                    parentSizes.PropagateDefaults(rowCellCounts);

                    WebFormHelper.GetItemPositionInParent(element, out int rowIndex, out int cellIndex);
                    // Each scale other than None gets a fixed, non-default label width at the
                    // element's row and cell, when those indexes are in range.
                    foreach (var scaleSpecific in parentSizes.Values.Where(sv => sv.Scale != ResponsiveScale.None))
                    {
                        if (rowIndex < scaleSpecific.Rows.Count && cellIndex < scaleSpecific.Rows[rowIndex].Cells.Count)
                        {
                            var cell = scaleSpecific.Rows[rowIndex].Cells[cellIndex];
                            cell.LabelWidthIsDefault = false;
                            cell.LabelWidthPercentage = widthPercentage;
                        }
                    }

                    // The adjusted sizes are stored back on the parent.
                    WebFormHelper.SetResponsiveSizes(parent as IGetRowsCells, parentSizes);
                }
            }
        }

        /// <summary>
        /// Applies to web panels whose web form XML has a GxMultiForm root. Each control with an
        /// empty controlName, then each unnamed table, textblock, image, group, action, tab or
        /// section element, gets "Convertion" plus a running counter. Example: two empty names and
        /// one unnamed table become Convertion0, Convertion1 and Convertion2. The XML is written
        /// back and converted to stored form only if something changed.
        /// </summary>
        public static void UpdateControlNamesInWebFormPart(FormDesignerPart formDesignerPart)
        {
            if (formDesignerPart.KBObject is WebPanel)
            {
                var webForm = ((formDesignerPart.KBObject as WebPanel).Parts.Get<WebFormPart>());
                XmlDocument xmlDoc = new XmlDocument();

                if (webForm.EditableContent != null)
                {
                    xmlDoc.LoadXml(webForm.EditableContent);
                    int counter = 0;
                    const string ControlNameBase = "Convertion";
                    bool convertionApplied = false;

                    if (xmlDoc.DocumentElement.Name == "GxMultiForm")
                    {
                        // Empty names are filled before missing ones are added. One counter spans
                        // both passes, so suffixes do not repeat within a call.
                        foreach (XmlNode controlName in xmlDoc.SelectNodes(@"//*[@controlName='']"))
                        {
                            controlName.Attributes["controlName"].Value = ControlNameBase + counter.ToString().Trim();
                            counter++;
                            convertionApplied = true;
                        }

                        string[] controllerTypesToEvaluate = new string[] { "table", "textblock", "image", "group", "action", "tab", "section" };

                        foreach (string controlerType in controllerTypesToEvaluate)
                        {
                            foreach (XmlNode node in xmlDoc.SelectNodes($"//{controlerType}[not (@controlName)]"))
                            {
                                XmlAttribute attControlNode = node.OwnerDocument.CreateAttribute("controlName");
                                attControlNode.Value = ControlNameBase + counter.ToString().Trim();
                                node.Attributes.Append(attControlNode);
                                counter++;
                                convertionApplied = true;
                            }
                        }

                        if (convertionApplied)
                        {
                            // EditableContent is replaced by the whole re-serialized document,
                            // then EditableToStored updates the stored form. The collected output
                            // messages are not inspected.
                            webForm.EditableContent = xmlDoc.OuterXml;
                            OutputMessages outputMessages = new OutputMessages();
                            webForm.EditableToStored(outputMessages);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips read-only and extractor models. Otherwise it converts the standard and responsive
        /// layout objects referenced by the root web form and by the designer settings.
        /// </summary>
        private void UpdateBasicLayouts(FormDesignerPart formDesignerPart)
        {
            if (formDesignerPart.Model.IsReadOnly || formDesignerPart.Model.Type == ModelType.Extractor)
            {
                return;
            }

            this.ConvertToPELRETECBasicLayout((formDesignerPart.RootElement as WebFormNode).LayoutObject, formDesignerPart.Model);
            this.ConvertToPELRETECBasicLayout((formDesignerPart.RootElement as WebFormNode).ResponsiveLayoutObject, formDesignerPart.Model);
            this.ConvertToPELRETECBasicLayout(formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject, formDesignerPart.Model);
            this.ConvertToPELRETECBasicLayout(formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject, formDesignerPart.Model);
        }

        /// <summary>
        /// A null reference is ignored. When the reference resolves to a web panel that is not yet
        /// a layout and is not read-only, it is marked as a layout with the basic layout type and
        /// saved immediately, apart from the part being converted.
        /// </summary>
        private void ConvertToPELRETECBasicLayout(KBObjectReference kbref, KBModel model)
        {
            if (kbref != null)
            {
                var layout = kbref.GetKBObject(model);
                if (layout is WebPanel && !layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout) && !layout.IsReadOnly)
                {
                    layout.SetPropertyValue(PropertiesConstants.IsLayout, true);
                    layout.SetPropertyValue("LanviRa_LayoutType", LanviRa.Utils.Constants.LayoutType_Enum.BasicPELRETEC_500);
                    layout.Save();
                }
            }
        }

        /// <summary>
        /// Sets UseDeprecatedMultirowLogic on the web form as soon as one grid with row selection
        /// needs it, then stops; it never sets the flag to false. A grid needs it when an action
        /// with single or multiple row selection calls the grid's iteration subroutines from its
        /// user event. Failing that, it also needs it when none of the grid's items is a selected
        /// key.
        /// </summary>
        private void SetUseDeprecatedMultiRowLogic(FormDesignerPart formDesignerPart)
        {
            WebFormNode webform = formDesignerPart.RootElement as WebFormNode;

            foreach (var gridNode in webform.SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid"))
            {
                if (gridNode.ShouldIncludeRowSelection())
                {
                    //now we need to determine whether or not the events parts should use the deprecated logic
                    //if the control did not have any actions we have nothing to check, so if find at least
                    //one action using a multirow-related event we remain with deprecated logic.
                    bool shouldUseMultirowDeprecatedLogic = false;
                    // The events source is parsed once per selecting grid into method blocks,
                    // which InvokesIterationSubInUserId searches.
                    string source = ((EventsPart)formDesignerPart.KBObject.Parts.Get<EventsPart>()).Source;

                    //we need to collect all method blocks from the events sources
                    var methodBlocks = CodeFragment.GetParsedEventLines(source);

                    //We check first if the actions implement a multirow iteration logic from the user event
                    //we check first since it is the one that has extra code,
                    //the checkboxes/rb for just the selection also have the UserID event that just calls the Command event (that actually picks and copies the selection)
                    //but those cases won't get any deprecated logic attached
                    if (gridNode.GetAllActions().Any(a => (a.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single || a.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Multiple) && this.InvokesIterationSubInUserId(gridNode, a, methodBlocks)))
                    {
                        shouldUseMultirowDeprecatedLogic = true;
                    }
                    else if (!gridNode.GridItems.Any(att => att.IsSelectedKey()))
                    {
                        shouldUseMultirowDeprecatedLogic = true;
                    }

                    if (shouldUseMultirowDeprecatedLogic)
                    {
                        webform.UseDeprecatedMultirowLogic = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the user-type method block named after the action's UserSub event. With no such
        /// block, the action does not count.
        /// </summary>
        private bool InvokesIterationSubInUserId(BaseGridNode gridNode, BaseStandaloneAction a, List<CodeFragment> eventBlocks)
        {
            MethodCode code = eventBlocks.FirstOrDefault(codeFragment => codeFragment is MethodCode && ((MethodCode)codeFragment).Type == MethodType_Enum.User && ((MethodCode)codeFragment).Name == a.GetEventNameFromId("UserSub")) as MethodCode;
            if (code == null)
            {
                return false;
            }

            return this.InvokesIterationSubInUserId(code.Source, gridNode.GetEventNameFromId("GetNextMultirowItem"), gridNode.GetEventNameFromId("ResetMultirowIterator"));
        }

        /// <summary>
        /// Comment lines are removed first, so commented-out calls are ignored. The pattern matches
        /// Do, whitespace, then the unquoted subroutine name between single or double quotes, as in
        /// Do 'Name'. The name is regex-escaped to match literally. The next-item subroutine is
        /// tried before the reset one.
        /// </summary>
        private bool InvokesIterationSubInUserId(string source, string getNexMultiRowItemSubName, string resetMultiRowSubName)
        {
            //better ignore comment lines
            string processed = CodeFragment.RemoveCommentedLines(source);

            //Since it can invoke either with quotes or single-quotes in some cases, the regex contends for both cases
            string subRegex = @"Do[\s\t]+['""](" + Regex.Escape(CodeFragment.GetUnQuottedSubroutineName(getNexMultiRowItemSubName)) + @")['""]";
            if (Regex.IsMatch(processed, subRegex))
            {
                return true;
            }

            subRegex = @"Do[\s\t]+['""](" + Regex.Escape(CodeFragment.GetUnQuottedSubroutineName(resetMultiRowSubName)) + @")['""]";
            return Regex.IsMatch(processed, subRegex);
        }

        /// <summary>
        /// Each attribute node's candidate internal name is set to the name of its referenced
        /// attribute object. The part then assigns the node's internal name from that candidate.
        /// </summary>
        private void UpdateInternalNames(FormDesignerPart formDesignerPart)
        {
            //Since the properties were removed, we need to calculate this once
            foreach (AttributeNode attNode in (formDesignerPart.RootElement as WebFormNode).SelectElements<AttributeNode>("//Attribute"))
            {
                attNode.CandidateInternalName = attNode.Attribute.GetKBObject(formDesignerPart.Model).Name;
                formDesignerPart.SetNewInternalName(attNode);
            }
        }
    }
}
