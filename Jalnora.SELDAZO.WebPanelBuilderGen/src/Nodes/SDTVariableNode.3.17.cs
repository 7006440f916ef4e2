/*
 * Decides default themes for an SDT variable node and renders it as markup for either a classic
 * web form or an abstract web form. Both entry points, GetWebForm and GetAbstractWebForm, branch
 * on whether the parent is a GridColumnsNode. The grid path fills a property dictionary with
 * Col-prefixed keys, and the attributes-section path uses plain keys. Each dictionary is created
 * fresh per call, merged with any ControlInfo ancestor's properties, and then extended by a
 * flavor-specific Append method before the layout helper turns it into markup. Theme values that
 * are null become empty strings throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Genexus.Common.Parts.Web;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Context;
using Jalnora.Genexus.Common.Dependencies;
using Jalnora.Common;
using Jalnora.SELDAZO.Common.Controls.Windows;
using Jalnora.SELDAZO.Common.Controls.WebPanel;
using Jalnora.SELDAZO.Common.BindingProperties;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Helpers.WebPanel;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.Common.API;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.UI.ThemeSelection;
using Jalnora.SELDAZO.Common.Helpers.CSharp;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes list the controls, variables and
    // methods this node contributes, each with a name pattern containing {InternalName}. The
    // labels emitted below write the same TextBlock_var_ and _var_LeftText / _var_RightText
    // prefixes by hand with UniqueID, so keep the patterns and those literals in step.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "\'{InternalName}_SetValues\'", true)]

    public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator,
        IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Common.CommonGenerationHelpers.ICustomizableColumn,
        IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn, IElementRelativePosition
    {
        #region DefaultProperties

        // Resolves the based-on reference in the model and reports whether it is a Domain or an
        // Attribute of type IMAGE. A null reference gives false, and so does a lookup that yields
        // null, because the is checks fail on null.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;

            KBObject varDefinition = model.Objects.Get(basedOnRef);

            // && binds tighter than ||, so each line is one complete alternative: Domain with
            // IMAGE, or Attribute with IMAGE.
            return varDefinition is Domain && ((Domain)varDefinition).Type == Genexus.Common.eDBType.IMAGE ||
                        varDefinition is Genexus.Common.Objects.Attribute && ((Genexus.Common.Objects.Attribute)varDefinition).Type == Genexus.Common.eDBType.IMAGE;
        }
        // Same lookup as IsImageVariable, but accepts DATE or DATETIME on either a Domain or an
        // Attribute, giving four alternatives joined by ||.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;

            KBObject varDefinition = model.Objects.Get(basedOnRef);

            return varDefinition is Domain && ((Domain)varDefinition).Type == Genexus.Common.eDBType.DATE ||
                varDefinition is Domain && ((Domain)varDefinition).Type == Genexus.Common.eDBType.DATETIME ||
                varDefinition is Genexus.Common.Objects.Attribute && ((Genexus.Common.Objects.Attribute)varDefinition).Type == Genexus.Common.eDBType.DATE ||
                varDefinition is Genexus.Common.Objects.Attribute && ((Genexus.Common.Objects.Attribute)varDefinition).Type == Genexus.Common.eDBType.DATETIME;
        }
        // Picks the default theme for this field in a fixed order: DATE, then DATETIME, then radio
        // button or check box controls, then the fallback. Type wins over control kind, so a DATE
        // item shown as a check box gets dateTheme. The first three cases return a ClassType and
        // the fallback returns the plain defaultTheme string, which is why the return type is
        // object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // FieldSpecifier must name an item of the SDT, because the direct cast throws if
            // GetAttribute returns something that is not an SDTItem.
            Genexus.Common.Parts.SDT.SDTItem sdtItem = (Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetAttribute(FieldSpecifier);
            if (sdtItem.Type == Genexus.Common.eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (sdtItem.Type == Genexus.Common.eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (IsControlInfo(LanviRaControlType_Enum.RadioButton) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
            {
                return new ClassType(model, checkBoxTheme);
            }
            return defaultTheme;
        }

        // Chooses the description label class by precedence: abstract generator, then a
        // FiltersNode ancestor, then an AttributesNode directly under a grid or multiple
        // selection, then the transaction-style default. In every case after the first, a Top
        // description layout adds "_Block". For example, a Top layout in a plain section yields
        // "TextBlock_TrnAttDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // The root must be a WebFormNode. Otherwise the as cast gives null and reading
            // Generator throws.
            if ((Instance.Root as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
                return new ClassType(Model, "Label");

            if (IsInsideParentType<FiltersNode>())
            {
                string b = DescriptionLayout == WebPanelDepActions.DescriptionLayout_Enum.Top.ToString() ? "_Block" : string.Empty;
                return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", b));
            }

            AttributesNode parentAttributesNode = GetParent<AttributesNode>();
            if (parentAttributesNode != null
                && (parentAttributesNode.Parent is BaseGridNode || parentAttributesNode.Parent is MultipleSelectionNode))
                return new ClassType(Model, String.Format("TextBlock_BoxTitle{0}",
                    DescriptionLayout == WebPanelDepActions.DescriptionLayout_Enum.Top.ToString() ? "_Block" : string.Empty));

            return new ClassType(Model, String.Format("TextBlock_TrnAttDesc{0}",
                DescriptionLayout == WebPanelDepActions.DescriptionLayout_Enum.Top.ToString() ? "_Block" : string.Empty));
        }

        // Builds the description label and, only for an editable required field, a second label
        // holding RequiredSymbol. The result is the two label strings concatenated, or just the
        // first when the field is read-only or optional.
        public string GenerateWebDescription
        {
            get
            {
                return
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Label(string.Format("TextBlock_var_{0}", this.UniqueID),
                        DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description)
                        + (!this.Readonly && this.Required
                              ? Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Label(string.Format("TextBlock_var_Required_{0}", this.UniqueID),
                                RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty,
                                this.RequiredSymbol)
                              : string.Empty);
            }
        }

        // Inside grid columns, the node renders as one grid column whose caption gets " *" when
        // editable and required, so "Name" becomes "Name *". Otherwise it renders as LeftText
        // label, then the variable, then RightText label in that order, and each label is skipped
        // when its text is null or empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties;
                string theme;
                GetPropertiesForGridVariable(out properties, out theme);
                // Must run after GetPropertiesForGridVariable, because it writes into the
                // dictionary that call creates.
                AppendWebFormSpecificProperties(properties);
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableSDT(), theme, this.Description + (!this.Readonly && this.Required ? " *" : string.Empty), this.Visible, null, properties);
            }

            StringBuilder stringResult = new StringBuilder();
            Dictionary<string, object> sectionProperties;
            string sectionTheme;
            GetPropertiesForAttributesSectionVariable(out sectionProperties, out sectionTheme);
            // The section dictionary likewise needs the base keys before the web-form extras are
            // added.
            AppendWebFormSpecificProperties(sectionProperties);

            if (!(string.IsNullOrEmpty(this.LeftText)))
                stringResult.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Label(string.Format("{0}_var_LeftText", this.UniqueID),
                    LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

            stringResult.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableSDT(), sectionTheme, null, sectionProperties));
            if (!string.IsNullOrEmpty(this.RightText))
                stringResult.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Label(string.Format("{0}_var_RightText", this.UniqueID),
                    RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            return stringResult.ToString();
        }

        // Adds the classic web form's extra keys. The invite message and the line limit apply only
        // to editable controls, while the tooltip is added regardless. A MaxNumbersOfLines of zero
        // or less adds nothing.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines; 

            // Add, unlike the indexer above, throws ArgumentException if "title" is already in the
            // dictionary.
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
        }

        // Base properties for a variable outside a grid. Width and height are written as
        // GxWidth/GxHeight only when AutoResize is off and the value is non-empty, so an
        // auto-resized control carries neither.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.GetVariableName("Variable"));
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }
            // The Format enum value is stored as the string produced by its TypeDescriptor
            // converter, not as the enum itself.
            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

            ControlInfoNode parentControlInfo;
            // The nearest ControlInfo ancestor, if any, receives the dictionary after the node's
            // own keys are in place.
            if ((parentControlInfo = this.GetParent("ControlInfo") as ControlInfoNode) != null)
                parentControlInfo.GetControlInfoProperties(properties);

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        // Grid counterpart of GetPropertiesForAttributesSectionVariable. It uses Col-prefixed keys
        // for read-only, auto-resize and width, but a plain "Height". It takes the field specifier
        // from GetFieldSpecifier() instead of the FieldSpecifier property and also records
        // ReturnOnClick.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.GetFieldSpecifier());
            properties.Add("ControlName", this.GetVariableName("Variable"));
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode parentControlInfo;
            if ((parentControlInfo = this.GetParent("ControlInfo") as ControlInfoNode) != null)
                parentControlInfo.GetControlInfoProperties(properties);
        }

        // Dispatches on the parent the same way GetWebForm does. labelPosition and labelWidth
        // reach only the attributes-section path; the grid path ignores them.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }

        // Overload without label settings; it passes null for both label position and label width.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // The theme string doubles as the class name. A required field appends "
        // Attribute_Required", so "Attribute" becomes "Attribute Attribute_Required", and an empty
        // theme leaves a leading space. Unlike the classic form, this check does not look at
        // Readonly.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string theme;
            GetPropertiesForAttributesSectionVariable(out properties, out theme);

            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            string name = theme;
            if (this.Required)
                name = name + " Attribute_Required";
            string description = this.Description;
            return WebLayoutHelper.Variable(this.GetVariableSDT(), name, description, null, properties);
        }

        // Abstract-form counterpart of AppendWebFormSpecificProperties. The invite message goes
        // under "inviteMessage" rather than "invitemsg" and without quote parsing. Label position
        // settings, the alt text and the date picker properties are added here as well.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;

            if (!this.Readonly && this.MaxNumbersOfLines >0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines; 

            // Label position and width are handed to WebFormHelper together with the dictionary it
            // writes into.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            // Like the invite message, alt uses the indexer and replaces an existing value, while
            // "title" above uses Add.
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            // Date picker settings are added last, after every other key.
            AppendDatePickerProperties(properties);
        }
        #endregion
    }
}
