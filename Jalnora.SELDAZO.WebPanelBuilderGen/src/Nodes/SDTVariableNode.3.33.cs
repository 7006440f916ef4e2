/*
 * Generates a web-panel variable bound to one field of a structured data type, and fills in that
 * variable's default themes. Output comes in two forms, a concrete web form and an abstract
 * layout, and in both the node first checks whether it sits under grid columns or in an attributes
 * section. Each path builds a property dictionary with the shared helpers, adds the extras
 * specific to that form, then passes it with a theme string to a WebForm or WebLayoutHelper
 * renderer. The variable these controls name is declared through the IVariablesGenerator members,
 * typed from the selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WinForms.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Domain = Artech.Genexus.Common.Objects.Domain;
using Variable = Artech.Genexus.Common.Variable;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control and variable name template has an {InternalName} placeholder; for example,
    // InternalName "Customer" yields the control "SDTVar_Customer" and the variable "S_Customer".
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "Table_Container_{InternalName}", true)]

    [ControlDef("Label", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "{InternalName}_var_RightText", true)]

    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ClassAndId, "S_{InternalName}", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ClassAndId, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ClassAndId, "SelectionSummary_{InternalName}", true)]

    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.ClassAndId, "{InternalName}_ColumnsFilterSection", true)]
                        
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ClassAndId, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, 
        INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {

        #region IsDateVariable
        /// <summary>
        /// Checks if the reference is a Date or DateTime domain/attribute.
        /// </summary>
        /// <returns>Returns true if the referenced object is a DateTime/Date domain or an attribute with type DateTime/Date</returns>
        bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            // With no reference there is nothing to resolve, so the variable counts as not
            // date-typed.
            if (basedOnRef == null) { return false; }

            // Every branch in the body returns, so the loop runs once, on the object looked up
            // from the reference key.
            for (KBObject evaluatedObject = model.Objects.Get(basedOnRef.Key); ; evaluatedObject = model.Objects.Get(basedOnRef.Key))
            {
                // A key that no longer resolves to an object in the model is treated as not a
                // date.
                if (evaluatedObject == null) { return false; }
                // Only Domain and Attribute objects are checked, and either one matches when its
                // base type is DATE or DATETIME.
                if (evaluatedObject is Domain && new Domain(evaluatedObject).Type.BaseType == eDBType.DATE) { return true; }
                if (evaluatedObject is Domain && new Domain(evaluatedObject).Type.BaseType == eDBType.DATETIME) { return true; }
                if (evaluatedObject is Attribute && new Attribute(evaluatedObject).Type.BaseType == eDBType.DATE) { return true; }
                if (evaluatedObject is Attribute && new Attribute(evaluatedObject).Type.BaseType == eDBType.DATETIME) { return true; }
                return false;
            }
        }
        #endregion

        #region GetDefaultValue
        // Picks a default theme from the SDT item chosen by FieldSpecifier, checking in order: a
        // DATE base type, then DATETIME, then checkbox or radio control info, and otherwise the
        // plain default.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {


            // The body returns on its first pass, so the item is read once from the SDT reference
            // and FieldSpecifier.
            for (SDTItem item = (SDTItem)GetSDTFromReference(SDT).Item(FieldSpecifier); ; item = (SDTItem)GetSDTFromReference(SDT).Item(FieldSpecifier))
            {
                if (((Domain)item.Domain).Type.BaseType == eDBType.DATE)
                {
                    return new ClassType(model, dateTheme);

                }
                if (((Domain)item.Domain).Type.BaseType == eDBType.DATETIME)
                {
                    return new ClassType(model, dateTimeTheme);
                }
                // Checkbox and radio controls share checkBoxTheme, and the date checks above win
                // over both.
                if (IsControlInfo(LanviRaControlType_Enum.Checkbox))
                {
                    return new ClassType(model, checkBoxTheme);
                }

                if (IsControlInfo(LanviRaControlType_Enum.Radio))
                {
                    return new ClassType(model, checkBoxTheme);

                }

                // This fallback returns the default theme string as given, while every other
                // branch wraps its theme in a ClassType.
                return  defaultTheme;

            }
           
        }
        #endregion

        #region Default Properties

        // Picks the label class by context, in order of precedence: no data selector, then a
        // filters parent, then a grid or multiple-selection parent, then the general
        // attribute-description class.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            AttributesNode nodeItem;

            // The model-wide web form defaults decide the first case, before the node's own
            // position is considered.
            WebFormNode webForm = GetSingleKBModelObject().WebFormDefaults;
            if (webForm.DataSelector == WebFormGenerators_Enum.None)
            {
                return new ClassType(GetSingleKBModelObject(), "Label");
            }

            if (IsInsideParentType<FiltersNode>())
            {
                // A DescriptionLayout containing "Top" adds the "_Block" suffix, so a filter label
                // becomes "TextBlock_FilterDesc_Block"; any other layout gives
                // "TextBlock_FilterDesc".
                return new ClassType(GetSingleKBModelObject(), string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
            }

            // Only the nearest AttributesNode ancestor is checked, and the grid class applies only
            // when that node is a BaseGridNode or a MultipleSelectionNode.
            nodeItem = GetParent<AttributesNode>();
            if (nodeItem != null && (nodeItem is BaseGridNode || nodeItem is MultipleSelectionNode))
            {
                return new ClassType(GetSingleKBModelObject(), string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
            }
            return new ClassType(GetSingleKBModelObject(), string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
        }

        #endregion
       
        #region WebFormGenerator
        public string GenerateWebDescription
        {
            get
            {
                // With InternalName "Amount" and description theme "Lbl" this produces a div with
                // class "TextBlock_var_Amount Lbl" around the description; a required-symbol div
                // follows only when the variable is editable and required.
                return string.Format(@"<div class=""{0} {1}"">{2}</div>{3}",
                $"TextBlock_var_{this.InternalName}", $"{(this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty)}", this.Description,
                (this.Readonly == false && this.Required == true ? $@"<div class=""TextBlock_var_Required_{this.InternalName}{(this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty)}"">{this.RequiredSymbol}</div>" : string.Empty));
            }
        }

        // Grid columns produce a single grid variable, while an attributes section produces the
        // variable framed by optional left and right text divs.
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;

            if (GetParent<ILayoutItemNode>() is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                // The column title gets " *" when editable and required, so "Total" becomes "Total
                // *".
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description, (this.Readonly == false && this.Required == true) ? " *" : ""), this.Visible, null, properties);
            }
            else
            {
                StringBuilder webForm = new StringBuilder();

                GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                // Left and right text divs are emitted only when their text is non-empty, each
                // carrying a class built from InternalName plus any theme.
                if (string.IsNullOrEmpty(LeftText) == false)
                {
                    webForm.Append($@"<div class=""{this.InternalName}_var_LeftText {(this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty)}"">{this.LeftText}</div>");
                }

                webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

                if (string.IsNullOrEmpty(RightText) == false)
                {
                    webForm.Append($@"<div class=""{this.InternalName}_var_RightText {(this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty)}"">{this.RightText}</div>");
                }

                return webForm.ToString();
            }

        }

        // Sets the invite message and the line limit only on editable variables; indexer
        // assignment overwrites any value already present under those keys.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (Readonly == false && (string.IsNullOrEmpty(InviteMessage) == false))
            { properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage); }

            if ((Readonly == false && MaxNumbersOfLines > 0))
            { properties["MaxTextNumberLines"] = MaxNumbersOfLines; }



            // Dictionary.Add throws if "title" is already in the dictionary, so no earlier step
            // may set that key.
            if (string.IsNullOrEmpty(Tooltip) == false)
            { properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip)); }
        }


        // The attributes-section form of the properties uses unprefixed keys such as ReadOnly and
        // GxWidth, where the grid form uses Col-prefixed ones.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode controlInfoNode;

            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", GetVariableSDT());

            // Width and height are sent only when AutoResize is off, and only when non-empty, so
            // an empty value leaves sizing to the renderer.
            if (this.AutoResize == false)
            {
                if (string.IsNullOrEmpty(Width) == false)
                {
                    properties.Add("GxWidth", Width);
                }
                if (string.IsNullOrEmpty(Height) == false)
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            // The format is sent as the description text of its Format_Enum value, not as the enum
            // name.
            properties.Add("GxFormat", $"{typeof(Format_Enum).GetDescription(this.Format)}");

            // Properties from a ControlInfo child are added after the base entries, through the
            // child's own method.
            controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
        }
        // Builds the grid-column form of the properties; the field specifier comes from
        // GetFieldSpecifier() rather than the raw property used in the attributes section.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode controlInfoNode;

            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.GetFieldSpecifier());
            properties.Add("ControlName", GetVariableSDT());

            if (this.AutoResize == false)
            {
                if (string.IsNullOrEmpty(Width) == false)
                {
                    properties.Add("ColWidth", Width);
                }

                if (string.IsNullOrEmpty(Height) == false)
                {
                    properties.Add("Height", this.Height);
                }
            }

            themeStr = (Theme != null) ? Theme.ToString() : string.Empty;
            // ReturnOnClick is sent only for grid columns.
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }
        #endregion

        #region AbstractWebFormGenerator
        // Uses the same grid-versus-section test as GetWebForm, so both outputs place the variable
        // in the same kind of container.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetParent<ILayoutItemNode>() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            return GetAbstractWebFormForAttributesSection();


        }
        private string GetAbstractWebFormForAttributesSection()
        {

            Dictionary<string, object> properties;
            string themeStr;
            string description;

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);

            // The required class is appended whatever the Readonly value, so a theme "Attribute"
            // becomes "Attribute Attribute_Required".
            themeStr = Required ? themeStr + " Attribute_Required" : themeStr;
            description = Description;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), themeStr, description, null, properties);
         
        }
        // Uses the key "inviteMessage" with the raw text, where the web form path uses "invitemsg"
        // with quotes parsed.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (Readonly == false && (string.IsNullOrEmpty(InviteMessage) == false))
            { properties["inviteMessage"] = InviteMessage; }

            if ((Readonly == false && MaxNumbersOfLines > 0))
            { properties["MaxTextNumberLines"] = MaxNumbersOfLines; }

            // The inline label is hidden when there is no description, or when the description is
            // generated as its own element.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }

            if (string.IsNullOrEmpty(Tooltip) == false)
            { properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip)); }

            if (string.IsNullOrEmpty(AlternateText) == false)
            { properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText); }

            AppendDatePickerProperties(properties);
        }
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);

            // The parent grid's responsive classes are trimmed and given one leading space; this
            // call assumes a GridNode ancestor exists.
            properties["ColumnClass"] = " " + GetParent<GridNode>().GetResponsiveColumnClasses(this, showValidationOnNormalText : false).Trim();

            // Column visibility goes into the properties here, whereas the concrete grid path
            // passes Visible as a separate argument.
            properties["ColVisible"] = Visible;

            if (Readonly == false && string.IsNullOrEmpty(InviteMessage) == false)
            { properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage); }

            if (string.IsNullOrEmpty(Tooltip) == false)
            { properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip)); }

            if (string.IsNullOrEmpty(AlternateText) == false)
            { properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText); }
                        
            AppendDatePickerProperties(properties);

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description, (this.Readonly == false && this.Required == true) ? " *" : ""), null, properties);
         
        }

        // A date-typed SDT item with DatePicker turned off gets USE_DATEPICKER false; every other
        // item gets FLAT_DATEPICKER set from DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The item is resolved through CommonHelpers with FieldSpecifier and is read without a
            // null check.
            SDTItem secItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            // The date test runs only when the item has a BasedOn reference, and it resolves that
            // reference in the model of the form's designer part.
            if (secItem.BasedOn != null && IsDateVariable(secItem.BasedOn, this.FormDesignerPart.Model) && this.DatePicker == false)
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }


            else
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);

                }
            }
        }
        #endregion

        #region IVariablesGenerator Members

        // Types the given variable from the selected SDT item, copying its key as BasedOn along
        // with its length and decimals.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem item = (SDTItem)GetSDTFromReference(SDT).Item(FieldSpecifier);

            var.BasedOn
                = new BasedOnReference(item.Key, var.KBModel);
            var.Length = item.Length;
            var.Decimals = item.Decimals;
        }

        // Yields exactly one form variable, named by GetVariableSDT(), the same name the web form
        // properties pass as ControlName.
        public virtual IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            yield return new FormVariable(this.GetVariableSDT());
        }
        #endregion




    }
}
