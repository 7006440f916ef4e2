/*
 * Builds the web form and abstract web form markup for a variable node bound to one field of a
 * structured data type, choosing a grid-column layout or an attributes-section layout from the
 * node's parent. Both paths first fill a property dictionary through one of the two
 * GetPropertiesFor methods, then add form-specific entries, then hand the dictionary and a theme
 * string to a layout helper. Smaller helpers resolve the SDT item behind the node, test whether a
 * based-on attribute or domain is image or date typed, and pick default themes. The class
 * attributes register the generated controls, variables and methods whose names are templates
 * containing {InternalName}.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Builtins;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.Common;
    using Jalnora.Genexus.Common.CustomTypes;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.Attributes;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.WebVisuals;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.Genexus.Common.Parts.SDT;
    using System.Linq;
    using Jalnora.SELDAZO.Common.GxHelpers;
    using LanviRa.Resources;
    using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
    #endregion

    #region Generator variables
    // Each definition pairs a builtin name with a name template. GetBuiltinControlName("Variable")
    // further down looks up the "Variable" control by its builtin name.
    [ControlDef("Variable", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Normal, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Normal, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Normal, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Normal, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Normal, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Normal, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "{InternalName}_GridSettingsContainer", true)]
    #endregion
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

    [ControlDef("RightText", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Normal, "{InternalName}_ColumnsFilterSection", true)]

    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn 
    {
        // Returns the SDT item named by the bag's "FieldSpecifier" inside the SDT from the bag's
        // "SDT" reference. It returns null when either property is missing or the SDT does not
        // resolve. A found element that is not an SDTItem makes the cast throw
        // InvalidCastException.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = null;
            var sdtRef = properties.GetPropertyValue<KBObjectReference>("SDT");
            if (sdtRef != null)
                sdt = GetSDTFromReference(sdtRef);
            var fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
            if (fieldSpecifier != null && sdt != null)
            {
                return (SDTItem)sdt.GetByHierarchicalName(fieldSpecifier);
            }
            return null;
        }

        // True only when the referenced object is an Attribute whose DomainBasedOnName is IMAGE,
        // or a Domain whose DomainActualType is IMAGE. A null reference or any other kind of
        // object gives false.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                var kbObject = model.GetObject(basedOnRef.AsReference());
                if (kbObject is Attribute && ((Attribute)kbObject).DomainBasedOnName == eDBType.IMAGE)
                {
                    return true;
                }
                else if (kbObject is Domain && ((Domain)kbObject).DomainActualType == eDBType.IMAGE)
                {
                    return true;
                }
            }

            return false;
        }

        // Same lookup as IsImageVariable, but it accepts both DATE and DATETIME. Either the
        // Attribute's DomainBasedOnName or the Domain's DomainActualType can match.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                var kbObject = model.GetObject(basedOnRef.AsReference());
                if (kbObject is Attribute && ((Attribute)kbObject).DomainBasedOnName == eDBType.DATE)
                {
                    return true;
                }
                else if (kbObject is Domain && ((Domain)kbObject).DomainActualType == eDBType.DATE)
                {
                    return true;
                }
                else if (kbObject is Attribute && ((Attribute)kbObject).DomainBasedOnName == eDBType.DATETIME)
                {
                    return true;
                }
                else if (kbObject is Domain && ((Domain)kbObject).DomainActualType == eDBType.DATETIME)
                {
                    return true;
                }
            }
            return false;
        }

        // Resolves the item from this node's own SDT and FieldSpecifier, so both must resolve
        // here. Checks run in order: DATE, then DATETIME, then checkbox control info. A date field
        // shown as a checkbox therefore still gets dateTheme. The three matched cases return a
        // ClassType, but the fallback returns the plain defaultTheme string, which is why the
        // return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetByHierarchicalName(FieldSpecifier);
            if (sdtItem.DomainActualType == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (sdtItem.DomainActualType == eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (IsControlInfo(LanviRaControlType_Enum.DynamicCheckBox) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
        }

        // Picks the description class by placement, and the first match wins. The HTML generator
        // always gets "Label". Otherwise it picks a filter description inside a FiltersNode, a box
        // title when the enclosing AttributesNode sits directly in a grid or a multiple selection,
        // and a transaction attribute description in all other cases.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if ((this.GetRoot() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html)
            {
                return new ClassType(this.Model, "Label");
            }
            if (base.IsInsideParentType<FiltersNode>())
            {
                // "_Block" is appended only for a "Top" description layout. For example, a filter
                // field with Top layout gets "TextBlock_FilterDesc_Block", and with any other
                // layout "TextBlock_FilterDesc".
                return new ClassType(this.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            AttributesNode attributesNodeParent = base.GetParent<AttributesNode>();
            if (attributesNodeParent != null && (attributesNodeParent.GetParent() is BaseGridNode || attributesNodeParent.GetParent() is MultipleSelectionNode))
            {
                return new ClassType(this.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else
            {
                return new ClassType(this.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
        }

        // Joins control name, theme text and description with no separators. A null theme adds
        // nothing. The required-symbol part appears only when the variable is both editable and
        // required.
        public string GenerateWebDescription
        {
            get
            {
                // Example: InternalName "Total", no themes, Description "Amount" gives
                // "TextBlock_var_TotalAmount". If required and editable with RequiredSymbol "*",
                // "TextBlock_var_Required_Total*" follows.
                string description = String.Format("TextBlock_var_{0}", this.InternalName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) + Description;
                string requiredSymbol = (!this.Readonly && this.Required ? String.Format("TextBlock_var_Required_{0}", this.InternalName) + (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty) + this.RequiredSymbol : "");
                return description + requiredSymbol;
            }
        }

        // Inside grid columns it returns a single grid variable. Anywhere else it concatenates, in
        // this order, the optional left text, the variable itself and the optional right text.
        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> dic;

            string themeStr = string.Empty;
            StringBuilder fullWebForm = new StringBuilder();
            if (this.GetParent() is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out dic, out themeStr);
                // Runs after the base properties are filled, so the invite message and line limit
                // are layered onto the grid dictionary too.
                AppendWebFormSpecificProperties(dic);
                // In a grid the required marker is folded into the column title as " *", only for
                // an editable required variable. For example, "Amount" becomes "Amount *".
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, Description + (!this.Readonly && this.Required ? " *" : ""), Visible, null, dic);
            }
            else
            {
                // Left text is emitted only when non-empty. It uses the same pattern as the
                // description: control name, then theme text, then the text.
                if (!string.IsNullOrEmpty(LeftText))
                {
                    fullWebForm.Append(String.Format("{0}_var_LeftText", this.InternalName) + (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty) + LeftText);
                }
                

                Dictionary<string, object> attributesSectionDic;
                // Variable
                GetPropertiesForAttributesSectionVariable(out attributesSectionDic, out themeStr);
                AppendWebFormSpecificProperties(attributesSectionDic);
                var webform = Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, attributesSectionDic);

                fullWebForm.Append(webform);

                // Right text mirrors the left text and goes after the variable so the markup reads
                // left to right.
                if (!string.IsNullOrEmpty(RightText))
                {
                    fullWebForm.Append(String.Format("{0}_var_RightText", this.InternalName) + (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty) + RightText);
                }

                return fullWebForm.ToString();
            }
        }

        // The invite message and line limit apply only to editable variables and are set through
        // the indexer, which replaces any earlier value for the key. The tooltip uses Add, which
        // throws ArgumentException if "title" is already in the dictionary.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> dic)
        {
            if (!Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                dic["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }
            // Zero or a negative line count leaves "MaxTextNumberLines" out.
            if (!Readonly && this.MaxNumbersOfLines > 0)
            {
                dic["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }
            if (!string.IsNullOrEmpty(this.Tooltip)) dic.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
        }

        // Fills the attributes-section keys without the "Col" prefix used in grids. Width and
        // height are written only when AutoResize is off and the value is not blank. For example,
        // AutoResize false, Width "200" and an empty Height add only "GxWidth".
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", this.GetBuiltinControlName("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrWhiteSpace(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrWhiteSpace(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }
            properties.Add("GxFormat", Format_Enum.GetValue(this.Format));
            // The ControlInfo child, when present, adds its properties after all the basic ones.
            ControlInfoNode controlInfo = this.FindFirstChild("ControlInfo") as ControlInfoNode;
            if (controlInfo != null) controlInfo.GetControlInfoProperties(properties);
            // A null Theme yields an empty theme string rather than null.
            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // Grid counterpart of the attributes-section builder. It uses the "ColReadOnly",
        // "ColAutoResize" and "ColWidth" keys but an unprefixed "Height". It takes the field
        // specifier from GetFieldSpecifier() rather than the property, and it adds
        // "ReturnOnClick".
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", this.GetBuiltinControlName("Variable"));
            if (!AutoResize)
            {
                if (!string.IsNullOrWhiteSpace(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrWhiteSpace(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", ReturnOnClick);

            // Control info is merged last, after ReturnOnClick, as in the attributes-section
            // builder.
            ControlInfoNode controlInfo = this.FindFirstChild("ControlInfo") as ControlInfoNode;
            if (controlInfo != null) controlInfo.GetControlInfoProperties(properties);
        }

        // Chooses the layout by parent, the same way GetWebForm does. labelPosition and labelWidth
        // reach only the attributes-section path; the grid path ignores them.
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            else
            {
                return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
            }
        }

        // Callers without label settings pass null for both, so no label position or width is
        // forwarded.
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Builds the abstract layout from the same base properties as GetWebForm plus the
        // abstract-specific entries. The description is passed as its own argument instead of
        // being joined into the markup.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> dic;
            string descriptionClass = Description;

            string themeStr = string.Empty;
            GetPropertiesForAttributesSectionVariable(out dic, out themeStr);
            AppendAbstractSpecificProperties(dic, labelPosition, labelWidth);
            // Unlike GetWebForm, this marks the field on Required alone, even when it is
            // read-only. For example, themeStr "Attribute" becomes "Attribute Attribute_Required".
            if (this.Required)
                themeStr += " Attribute_Required";
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), themeStr, descriptionClass, null, dic);
        }
    }
}
