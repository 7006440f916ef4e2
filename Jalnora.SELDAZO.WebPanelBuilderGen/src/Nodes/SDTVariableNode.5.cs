/*
 * Builds the web form markup for a node bound to one field of a structured data type variable,
 * shown either as a grid column or in an attribute section. There are two output paths: the
 * concrete form (GetWebForm, built with WebForm) and the abstract form (GetAbstractWebForm, built
 * with WebLayoutHelper). Each path picks its grid or attribute-section branch by checking whether
 * the direct parent is a GridColumnsNode. Each branch first fills a property dictionary with one
 * of the two base builders and then adds the properties specific to its path, so the base builder
 * has to run first. The field's data type is resolved from StructureObject through FieldSpecifier,
 * and it drives the default themes, the date picker flags and the declared variable type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Builtin;
using Jalnora.SELDAZO.Common.K2BWrapper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Fragments;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Resources.Strings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The Label, RequiredTextBlock, LeftText and RightText name patterns declared here match the
	// ids that GenerateWebDescription and GetWebForm build by hand, with {InternalName} replaced
	// by ControlName. Renaming a pattern without changing those format strings would make them
	// differ.
	[IconDef("SDT")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	[IconDef("SDTItemSameRowRequired")]
    [ControlDef("Label", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}", true,new string[] { "SDTVar_{InternalName}" })]
    [ControlDef("LeftText", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.None, ControlVisibilityType_Enum.Code, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Code, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Code, "{InternalName}_Iterator", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Code, "{InternalName}_SourceDPItem", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Code, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Code, "SelectionSummary_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Code, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Code, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Code, "{InternalName}_MatchCount", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Code, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Code, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.inSuper, MethodVisibilityType_Enum.Code, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.prevEvent, MethodVisibilityType_Enum.Code, "'{InternalName}_SetValues'", true)]
    [NodeDefinition("SDTVariable", false, "SDT",
    InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGridSDTVariableNode, IGridItem, INodeGetDefaultValue, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// DATETIME counts as a date here, so the date picker switch in AppendDatePickerProperties
		// applies to both kinds.
		private bool IsDateVariable(eDBType type)
		{
			return type == eDBType.DATE || type == eDBType.DATETIME;
		}

		// The return type is object because the fallback returns the defaultTheme string
		// unchanged, while every other case wraps a theme name in a ClassType. The field type is
		// checked before control info, so a DATE field that also has Switch control info gets
		// dateTheme. A field whose type can't be resolved goes straight to the control info
		// checks. Switch and CheckBox both map to checkBoxTheme.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			var fieldType = StructureObject.GetFieldType(FieldSpecifier);
			if (fieldType != null)
			{
				eDBType dBType = fieldType.Type;
				if (dBType == eDBType.DATE)
					return new ClassType(model, dateTheme);
				if (dBType == eDBType.DATETIME)
					return new ClassType(model, dateTimeTheme);
			}
			if (IsControlInfo(LanviRaControlType_Enum.Switch))
				return new ClassType(model, checkBoxTheme);
			if (IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

        // The checks run in priority order and the first match wins. A web form generating Filters
        // gives "Label". Inside a FiltersNode gives TextBlock_FilterDesc. Inside an AttributesNode
        // whose direct parent is a grid or multiple selection gives TextBlock_BoxTitle. Anything
        // else gives TextBlock_TrnAttDesc. The "_Block" suffix is added only when
        // DescriptionLayout is exactly "Top"; for example, "Top" inside a FiltersNode yields
        // "TextBlock_FilterDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            WebFormNode webFormNode = this.Instance.Root as WebFormNode;
            if (webFormNode.GenerationObject == WebFormGenerators_Enum.Filters)
            {
                return new ClassType(this.Model, "Label");
            }

            if (this.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(this.Model, string.Format("TextBlock_FilterDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
            }

            // GetParent finds the enclosing AttributesNode, and then only that node's direct
            // parent is tested for the grid case.
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
            {
                return new ClassType(this.Model, string.Format("TextBlock_BoxTitle{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
            }

            return new ClassType(this.Model, string.Format("TextBlock_TrnAttDesc{0}", (DescriptionLayout == "Top") ? "_Block" : ""));
        }


        // IWebFormGenerator Members
        public string GenerateWebDescription
        {
            get
            {
                // The description label always comes first. The required-symbol label is appended
                // only when the field is editable and required, so a read-only required field
                // shows no symbol. A null theme becomes an empty class string.
                return WebLayoutHelper.Label("TextBlock_var_{InternalName}".Replace("{InternalName}", ControlName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), this.Description) +
                    (!this.Readonly && this.Required ?
                    WebLayoutHelper.Label(string.Format("TextBlock_var_Required_{0}", ControlName), (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty), this.RequiredSymbol) : string.Empty);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            Dictionary<string, object> gridProperties;
            string themeStr;
            string gridThemeStr;
            StringBuilder html = new StringBuilder();
            // Only the direct parent is checked. When it is a GridColumnsNode, the grid branch
            // returns early and never emits the left or right text labels.
            if (this.GetParent() is GridColumnsNode)
            {
                this.GetPropertiesForGridVariable(out gridProperties, out gridThemeStr);
                this.AppendWebFormSpecificProperties(gridProperties);

                // The column title gets " *" when the field is editable and required; for example,
                // Description "Name" becomes "Name *".
                return WebForm.GridVariable(this.GetVariableSDT(), gridThemeStr, string.Format("{0}{1}", this.Description, (!this.Readonly && this.Required) ? " *" : ""), this.Visible, null, gridProperties);
            }
            html = new StringBuilder();
            this.GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            this.AppendWebFormSpecificProperties(properties);
            // Output order is left text, variable, right text. Each text label is left out when
            // its text is null or empty.
            if (!string.IsNullOrEmpty(this.LeftText))
            {
                html.Append(WebLayoutHelper.Label(string.Format("{0}_var_LeftText", this.ControlName), (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty), this.LeftText));
            }
            html.Append(WebForm.Variable(this.GetVariableSDT(), themeStr, null, properties));
            if (!string.IsNullOrEmpty(this.RightText))
            {
                html.Append(WebLayoutHelper.Label(string.Format("{0}_var_RightText", this.ControlName), (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty), this.RightText));
            }
            return html.ToString();
        }

        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // The readOnly property is already added in GetPropertiesForAttributesSectionVariable and GetPropertiesForGridVariable 
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                // The indexer is used so that a value already placed by control info is replaced.
                // Read-only fields get neither an invite message nor a line limit.
                properties["inviteMessage"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
            {
                // Zero or a negative value means no line limit, so the key is not set.
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Unlike the keys above, this uses Add, so "title" must not already be in the
                // dictionary at this point.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
        }
        
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            // These keys are the attribute-section names. The grid builder uses different names
            // for the same settings (ColReadOnly, ColAutoResize, ColWidth), so the two
            // dictionaries are not interchangeable.
            properties = new Dictionary<string, object> { { "readonly", this.Readonly }, { "AutoResize", this.AutoResize }, { "FieldSpecifier", this.FieldSpecifier}, { "ControlName" , this.GetControlName("Variable") } };
            // Width and Height are sent only when auto-resize is off, and blank values are skipped
            // even then.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrWhiteSpace(Width))
                {
                    properties.Add("GxWidth", this.Width);
                }
                if (!string.IsNullOrWhiteSpace(Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }
            properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), this.Format));
            ControlInfoNode controlInfo = this.GetComponent("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                // Control info may overwrite the base properties set above. This runs after them
                // on purpose, so control info has the last word. A null theme is passed as an
                // empty string, as with themeStr below.
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
            }
            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            // In a grid the field specifier is converted by GetFieldSpecifierForGrid instead of
            // being passed as stored. Height keeps its plain key while width uses ColWidth.
            properties = new Dictionary<string, object> { { "ColReadOnly", this.Readonly }, { "ColAutoResize", this.AutoResize }, { "FieldSpecifier", this.StructureObject.GetFieldSpecifierForGrid(this.FieldSpecifier) }, { "ControlName", this.GetControlName("Variable") } };
            if (!this.AutoResize)
            {
                if (!string.IsNullOrWhiteSpace(Width))
                {
                    properties.Add("ColWidth", this.Width);
                }
                if (!string.IsNullOrWhiteSpace(Height))
                {
                    properties.Add("Height", this.Height);
                }
            }

            // Here the theme string is computed before control info runs, and ReturnOnClick is
            // added before it too, so control info can replace ReturnOnClick.
            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            ControlInfoNode controlInfo = this.GetComponent("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
            }
        }
        
        // IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            // The same direct-parent test as GetWebForm decides between grid and attribute-section
            // output.
            if (this.GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }

            return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // With null position and width, SetLabelPositionProperty receives nulls for both.
            return GetAbstractWebForm(webFormPart, null, null);
        }

        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string themeStr, caption;
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

            // The class is appended after a space, whatever Readonly is. For example, theme
            // "Attribute" becomes "Attribute Attribute_Required", and a null theme becomes "
            // Attribute_Required".
            if (Required)
                themeStr += " Attribute_Required";

            // In the abstract attribute section the caption carries no asterisk; being required is
            // shown only by the added class.
            caption = Description;

            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
            return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, caption, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!this.Readonly && !string.IsNullOrWhiteSpace(this.InviteMessage))
            {
                // Unlike the concrete path, the invite message is stored without quote parsing,
                // and a whitespace-only message is skipped.
                properties["inviteMessage"] = this.InviteMessage;
            }

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            // The label position is set before the tooltip and alternate text, so those keys are
            // not touched by it.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            }

            // The date picker flags are added last, using Add, after every other key in this path.
            AppendDatePickerProperties(properties);
        }

        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string gridThemeStr;

            GetPropertiesForGridVariable(out properties, out gridThemeStr);

            // GetParent must find an enclosing GridNode. Its classes for this column are combined
            // with the four ShowIn flags into one space-separated string.
            properties["ColumnClass"] = "" + string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            // Visibility goes in as a property here, whereas GetWebForm passes Visible as an
            // argument.
            properties["ColVisible"] = this.Visible;
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                // The grid abstract form uses the key "invitemsg", not "inviteMessage" as the
                // other paths do.
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            }
            AppendDatePickerProperties(properties);
            // The caption follows the same rule as GetWebForm, adding " *" only when the field is
            // editable and required.
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), gridThemeStr, string.Format("{0}{1}", this.Description, (!this.Readonly && this.Required) ? " *" : ""), null, properties);
        }

        // A date field with the picker turned off gets USE_DATEPICKER=false. Every other field,
        // including non-date fields, gets FLAT_DATEPICKER. An unresolvable field type counts as a
        // non-date field, as in GetDefaultThemeForItem.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            var fieldType = StructureObject.GetFieldType(FieldSpecifier);
            // USE_DATEPICKER=false is set only when all three conditions hold: the type is
            // resolved, it is DATE or DATETIME, and DatePicker is off. Otherwise FLAT_DATEPICKER
            // carries DisplayFlat.
            if (fieldType != null && IsDateVariable(fieldType.Type) && !this.DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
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

        public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            // The variable gets the type of the structure field named by FieldSpecifier, resolved
            // the same way as in the theme and date picker logic.
            VariableTypeHelper.SetVariableType(var, this.StructureObject.GetFieldType(this.FieldSpecifier));
        }
    }
}
