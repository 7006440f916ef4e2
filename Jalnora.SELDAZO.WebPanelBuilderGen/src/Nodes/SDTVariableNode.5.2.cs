/*
 * Generates web form markup for an SDT variable control, placed either in a grid's columns or in
 * an attributes section, and picks default themes for it. GetWebForm and GetAbstractWebForm both
 * branch on whether the node has a GridColumnsNode ancestor. The grid path builds column
 * properties and the other path builds standalone variable properties. Each path then adds
 * view-specific extras before handing the property dictionary to a WebForm or WebLayoutHelper
 * call. The property builders create a fresh dictionary through an out parameter, so the append
 * helpers must run after them. Theme defaults depend on the control info type, the field's data
 * type and the kind of parent node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control, method and variable definitions name generated items through templates in which
    // {InternalName} is replaced by the node's internal name, so an internal name of City gives
    // the label control TextBlock_var_City. GenerateWebDescription and GetWebForm build the same
    // label names by hand, so a template changed here must be matched there.
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute("Variable", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}", true, "SDTVar_{InternalName}")]
    [ControlDefAttribute("RightText", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}_GridSettingsContainer", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Plain, ControlVisibilityType_Enum.InternalUse, "{InternalName}_ColumnsFilterSection", true)]
    [MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.ServerSide, MethodVisibilityType_Enum.AfterForm, "&{InternalName}.CreateItem", true)]
    [MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.AfterForm, "'{InternalName}_SetValues'", true)]
    [VariableDefAttribute("Iterator", VariableVisibilityType_Enum.InternalUse, "{InternalName}_Iterator", true)]
    [VariableDefAttribute("MatchCount", VariableVisibilityType_Enum.InternalUse, "{InternalName}_MatchCount", true)]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.InternalUse, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDefAttribute("SELDAZODynamicComboValues", VariableVisibilityType_Enum.InternalUse, "{InternalName}_DynamicComboValues", true)]
    [VariableDefAttribute("SELDAZODynamicComboValue", VariableVisibilityType_Enum.InternalUse, "{InternalName}_DynamicComboValue", true)]
    [VariableDefAttribute("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.InternalUse, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDefAttribute("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.InternalUse, "{InternalName}_SourceDPItem", true)]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.InternalUse, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.InternalUse, "S_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.InternalUse, "SelectionSummary_{InternalName}", true)]
    [NodeDefinitionAttribute("SDTVariable", false, "SDT",
            InternalNameVisible = true,
            InternalNameDescription = "Control Name",
            CaptionProperties = "Field",
            ShowInternalNamePropertyAfter = "Field",
            ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDefAttribute("SDT")]
    [IconDefAttribute("InvisibleSDTItem")]
    [IconDefAttribute("SDTItemRequired")]
    [IconDefAttribute("SDTItemSameRow")]
    [IconDefAttribute("SDTItemSameRowRequired")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Private Methods
        // Returns true when the referenced object is a Domain that the other overload judges to be
        // date-based, or, for an Attribute, whatever the overload given its BasedOnAttribute
        // returns. A null reference, an object that is neither, or a non-date domain gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                // If Get yields null, both casts below give null and the method falls through to
                // return false.
                KBObject obj = model.Objects.Get(basedOnRef.Reference);

                Domain domain = obj as Domain;

				//  Check first if sbdt item related to date domain
                if (domain != null)
                {
                    if (IsDateVariable(domain.BasedOn))
                    {
                        return true;
                    }
                }

                Attribute attribute = obj as Attribute;
				
				if (attribute != null)
                {
					//  Checking through its domains hierarchy
                    return IsDateVariable(attribute.BasedOnAttribute);
                }

                return false;
            }
            return false;
        }

        // Only DATE and DATETIME count as date types.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDateVariable(eDBType type)
        {
            return type == eDBType.DATE || type == eDBType.DATETIME;
        }

        // Chooses the default theme in priority order. A DateTimePicker control info wins
        // outright; otherwise a field whose GX type is DATE gets dateTheme unless a DatePicker is
        // configured; then a CheckBox control gets checkBoxTheme; anything else falls back to
        // defaultTheme. The first three cases return a ClassType built on model, while the
        // fallback returns the string itself, so callers receive an object of either type.
        // Example: a DATETIME field with no picker or checkbox fails the DATE test and gets
        // defaultTheme.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            if (IsControlInfo(LanviRaControlType_Enum.DateTimePicker))
            {
                return new ClassType(model, dateTimeTheme);
            }
            else
            {
                // GetEnum looks up the field's attribute property from StructureObject and
                // FieldSpecifier; when it returns null the type check is skipped and only the
                // CheckBox test remains.
                object attributeProperty = Services.Attributes.GetEnum(StructureObject, FieldSpecifier);
                if (attributeProperty != null)
                {
                    // The non-null result is cast to AttributePropertyType, so GetEnum must return
                    // that type here.
                    eDBType type = ((Attribute.AttributePropertyType)attributeProperty).GXValueBasedOn;
                    if (type == eDBType.DATE && !IsControlInfo(LanviRaControlType_Enum.DatePicker))
                    {
                        return new ClassType(model, dateTheme);
                    }
                }
                if (IsControlInfo(LanviRaControlType_Enum.CheckBox))
                {
                    return new ClassType(model, checkBoxTheme);
                }
            }

            return defaultTheme;
        }

        // Picks the description label theme from where the node sits, and the first matching test
        // wins: multiple-selection parent, any FiltersNode ancestor, grid parent, HTML_CSControls
        // web form, else the transaction-attribute style. Except in the filters case, a
        // DescriptionLayout of Top appends _Block, so TextBlock_BoxTitle becomes
        // TextBlock_BoxTitle_Block.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassType GetDefaultDescriptionThemeValue()
        {
            AttributesNode parentAttributesNode = GetParent<AttributesNode>();
            if (parentAttributesNode is MultipleSelectionNode)
            {
                return new ClassType(WorkingModel, "TextBlock_FilterDesc{0}".FormatWithInvariantCulture(DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else if (IsInsideParentType<FiltersNode>())
            {
                return new ClassType(WorkingModel, "Label");
            }
            else if (parentAttributesNode is BaseGridNode)
            {
                return new ClassType(WorkingModel, "TextBlock_BoxTitle{0}".FormatWithInvariantCulture(DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else if (GetParent<WebFormNode>().WebType == WebFormGenerators_Enum.HTML_CSControls)
            {
                return new ClassType(WorkingModel, "TextBlock_BoxTitle{0}".FormatWithInvariantCulture(DescriptionLayout == "Top" ? "_Block" : ""));
            }

            return new ClassType(WorkingModel, "TextBlock_TrnAttDesc{0}".FormatWithInvariantCulture(DescriptionLayout == "Top" ? "_Block" : ""));
        }
        #endregion

        #region IWebFormGenerator Members

        // Concatenates the description label and, only for an editable required field, a second
        // label carrying RequiredSymbol; a null theme becomes an empty string in both.
        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return WebForm.Label("TextBlock_var_{InternalName}".Replace("{InternalName}", InternalName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description) +
                    (!Readonly && Required ? WebForm.Label("TextBlock_var_Required_{0}".FormatWithInvariantCulture(InternalName), (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty), RequiredSymbol) : string.Empty);
            }
        }

        // Inside grid columns, the variable is emitted as a grid column whose title is the
        // description with " *" appended when it is editable and required. Elsewhere it is emitted
        // as a plain variable framed by optional left and right text labels, each added only when
        // its text is non-empty, in left, variable, right order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetParent<GridColumnsNode>() != null)
            {
                Dictionary<string, object> properties;
                string theme;

                GetPropertiesForGridVariable(out properties, out theme);

                // Must follow the builder call, because it writes into the dictionary that call
                // created.
                AppendWebFormSpecificProperties(properties);

                return WebForm.GridVariable(GetVariableSDT(), theme, Description + (!Readonly && Required ? " *" : ""), Visible, null, properties);
            }
            else
            {
                StringBuilder builder = new StringBuilder();

                Dictionary<string, object> properties;
                string theme;

                GetPropertiesForAttributesSectionVariable(out properties, out theme);

                AppendWebFormSpecificProperties(properties);

                if (!string.IsNullOrEmpty(LeftText))
                    builder.Append(WebForm.Label("{0}_var_LeftText".FormatWithInvariantCulture(InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

                builder.Append(WebForm.Variable(GetVariableSDT(), theme, null, properties));

                if (!string.IsNullOrEmpty(RightText))
                    builder.Append(WebForm.Label("{0}_var_RightText".FormatWithInvariantCulture(InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                
                return builder.ToString();
            }
        }

        // Adds the invite message and line limit only for editable controls, and a tooltip title
        // in every mode. inviteMessage and MaxTextNumberLines use the indexer and overwrite any
        // existing value, whereas title uses Add, which throws ArgumentException if a title key is
        // already present.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            // A MaxNumbersOfLines of zero or less writes no limit property.
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        }

        // With AutoResize on, Width and Height are ignored and the Format enum is written as
        // GxFormat through its type converter's string form. With it off, GxWidth and GxHeight are
        // written only when non-empty. When a ControlInfoNode child exists, it receives the same
        // dictionary and theme string to add its own entries.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties =
                new Dictionary<string, object>() {
                    {"readonly", Readonly}, 
                    {"AutoResize", AutoResize}, 
					{"FieldSpecifier", FieldSpecifier}, 
					{"ControlName", WebForm.GetVariableControlName("Variable", this)}
                };

            if (AutoResize)
            {
                properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));
            }
            else
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }

            // A null Theme yields an empty theme string.
            themeStr = Theme != null ? Theme.ToString() : string.Empty;

            ControlInfoNode controlInfo = GetFirstChild<ControlInfoNode>();
            if (controlInfo != null)
            {
                ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
            }
        }

        // Mirrors the attributes-section builder with column-prefixed keys, with these
        // differences: FieldSpecifier holds the attribute returned by Services.Attributes.Get
        // instead of the raw specifier, height goes under the unprefixed Height key, no format is
        // written when AutoResize is on, and ReturnOnClick is always included.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties =
                new Dictionary<string, object>() {
                    {"ColReadOnly", Readonly},
                    {"ColAutoResize", AutoResize},
                    {"FieldSpecifier", Services.Attributes.Get(StructureObject, FieldSpecifier)},
					{"ControlName", WebForm.GetVariableControlName("Variable", this)}
                };

            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", ReturnOnClick);            

            ControlInfoNode controlInfo = GetFirstChild<ControlInfoNode>();
            if (controlInfo != null)
            {
                ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme.ToString());
            }               
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        // Uses the same grid versus attributes-section split as GetWebForm; label position and
        // width reach only the attributes-section path, and the grid path ignores them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (GetParent<GridColumnsNode>() != null)
            {
                return GetAbstractWebFormForGrid();
            }
            else
            {
                return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
            }
        }

        // Passes null label position and width to the full overload.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // The label passed on is the theme string, with " Attribute_Required" appended for
        // required fields whether or not they are read-only. For example, a theme of Attribute
        // gives "Attribute Attribute_Required".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string theme;

            string label;
            string description;

            GetPropertiesForAttributesSectionVariable(out properties, out theme);

            // Must follow the builder, since it fills the dictionary the builder created.
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            if (Required)
            {
                label = theme + " Attribute_Required";

            }
            else
            {
                label = theme;
            }

            description = Description;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), label, description, null, properties);
        }

        // Unlike the web form variant, the invite message must contain non-whitespace text and is
        // stored without quote parsing. Alternate text and date picker settings are also added,
        // and label position and width are handled by WebFormHelper.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !string.IsNullOrWhiteSpace(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            AppendDatePickerProperties(properties);
        }
        #endregion
    }
}
