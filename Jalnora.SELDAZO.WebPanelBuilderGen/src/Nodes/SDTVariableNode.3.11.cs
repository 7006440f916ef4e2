/*
 * Builds the web form markup and default themes for a designer node bound to one field of an SDT,
 * as part of a partial class. GetWebForm and GetAbstractWebForm both branch on whether the parent
 * is a GridColumnsNode: grid columns get a single grid-variable entry, and other placements get a
 * standalone variable with optional left and right text blocks. Each branch first fills a fresh
 * property dictionary through its own builder and then layers shared editing, invite and tooltip
 * settings on top. Small helpers resolve the SDT item and check whether a based-on attribute or
 * domain is of image or date type.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Nodes.GridHelpers;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;

    // Each attribute declares a variable, method, control or icon this node contributes, and most
    // give a name pattern with the {InternalName} placeholder; the Label, RequiredTextBlock,
    // LeftText and RightText patterns match the control names built in GenerateWebDescription and
    // GetWebForm.
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Definition, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Call, MethodVisibilityType_Enum.Definition, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Statement, MethodVisibilityType_Enum.Definition, "&{InternalName}.CreateItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Definition, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Definition, "{InternalName}_Iterator", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Definition, "GridKey_{InternalName}", true)]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Definition, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("Label", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "SDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Definition, "{InternalName}_SourceDPItem", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "{InternalName}_var_RightText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Definition, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Definition, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.AbsoluteColumnPanel, ControlVisibilityType_Enum.Definition, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Definition, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Definition, "{InternalName}_DynamicComboValue", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns null when the SDT reference cannot be resolved or FieldSpecifier is null.
        // Otherwise it calls GetOrInsert with the specifier, so an empty but non-null specifier
        // still reaches that call.
        private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            return sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null ? sdt.GetOrInsert<Jalnora.Genexus.Common.Parts.SDT.SDTItem>(properties.GetPropertyValue<string>("FieldSpecifier")) : null;
        }

        // A null reference gives false. A lookup that finds nothing also gives false, because both
        // `is` tests fail on null. Only an Attribute or a Domain whose Type is IMAGE gives true;
        // any other object kind gives false.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject kbObject = model.KBModelObjects.Get(basedOnRef.ReferenceObjectId);
                if (kbObject is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)kbObject).Type == eDBType.IMAGE)
                {
                    return true;
                }
                else if (kbObject is Domain && ((Domain)kbObject).Type == eDBType.IMAGE)
                {
                    return true;
                }
            }
            return false;
        }

        // Works like IsImageVariable but accepts both DATE and DATETIME. The Domain and Attribute
        // tests are independent, so either kind of object can match; an unresolved object returns
        // false early.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject kbObject = model.KBModelObjects.Get(basedOnRef.ReferenceObjectId);
                if (kbObject == null)
                {
                    return false;
                }
                if (kbObject is Domain)
                {
                    if (((Domain)kbObject).Type == eDBType.DATE || ((Domain)kbObject).Type == eDBType.DATETIME)
                    {
                        return true;
                    }
                }
                if (kbObject is Jalnora.Genexus.Common.Objects.Attribute && (((Jalnora.Genexus.Common.Objects.Attribute)kbObject).Type == eDBType.DATE || ((Jalnora.Genexus.Common.Objects.Attribute)kbObject).Type == eDBType.DATETIME))
                {
                    return true;
                }
            }
            return false;
        }

        // The return type is object because the date, datetime and checkbox/radio cases wrap their
        // theme name in a ClassType, while the fallback returns the defaultTheme string unchanged,
        // so callers must handle both. The item type is checked before the control type, so a DATE
        // item shown as a checkbox still gets dateTheme.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            Jalnora.Genexus.Common.Parts.SDT.SDTItem item = GetSDTFromReference(SDT).GetOrInsert<Jalnora.Genexus.Common.Parts.SDT.SDTItem>(FieldSpecifier);
            if (item.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);
            else if (item.Type == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);
            else if (IsControlInfo(LanviRaControlType_Enum.Checkbox) || IsControlInfo(LanviRaControlType_Enum.RadioButton))
                return new ClassType(model, checkBoxTheme);
            return defaultTheme;
        }

        // The checks run in priority order. An Abstract root generator always yields "Label",
        // before placement is looked at. Next comes a filters ancestor, then an AttributesNode
        // whose parent is a grid or multiple-selection node, then the general
        // transaction-attribute class. Example: DescriptionLayout "top" (matched
        // case-insensitively) inside a FiltersNode gives "TextBlock_FilterDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if ((this.Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(this.GetKBModel(), "Label");
            }
            if (this.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(this.GetKBModel(), "TextBlock_FilterDesc" + (this.DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
            }
            AttributesNode attributes = this.GetParent<AttributesNode>();
            if (attributes != null && (attributes.GetParent() is BaseGridNode || attributes.GetParent() is MultipleSelectionNode))
            {
                return new ClassType(this.GetKBModel(), "TextBlock_BoxTitle" + (this.DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
            }
            return new ClassType(this.GetKBModel(), "TextBlock_TrnAttDesc" + (this.DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
        }

        // Always emits the description text block named TextBlock_var_{Name}. It appends a second
        // block with RequiredSymbol only when the node is editable and Required. A null theme
        // becomes an empty string rather than being omitted.
        public string GenerateWebDescription
        {
            get
            {
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock_var_{0}".Frmt(Name), DescriptionTheme == null ? String.Empty : DescriptionTheme.ToString(), Description) +
                    (!Readonly && Required ? Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock_var_Required_{0}".Frmt(Name), RequiredSymbolTheme == null ? string.Empty : RequiredSymbolTheme.ToString(), RequiredSymbol) : string.Empty);
            }
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string theme;

            // Inside a grid the variable is emitted as a column with a title. Anywhere else it is
            // a free-standing control that may be flanked by text blocks.
            if (GetParent() is GridColumnsNode)
            {
                this.GetPropertiesForGridVariable(out properties, out theme);
                // Runs after the grid builder so that the invite message and line limit replace
                // any value already stored under those keys.
                this.AppendWebFormSpecificProperties(properties);

                // The column title marks required editable fields by suffixing " *", e.g.
                // Description "Amount" with Required true and Readonly false gives "Amount *". A
                // read-only column never gets the marker.
                string result = Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
                    this.GetVariableSDT(),
                    theme,
                    "{0}{1}".Frmt(Description, (!Readonly && Required) ? " *" : ""),
                    this.Visible,
                    null,
                    properties);
                return result;
            }
            else
            {
                // Output order is left text, variable, right text. An empty or null LeftText or
                // RightText adds nothing, so the result may be just the variable markup.
                StringBuilder builder = new StringBuilder();

                this.GetPropertiesForAttributesSectionVariable(out properties, out theme);
                this.AppendWebFormSpecificProperties(properties);

                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    builder.Append(
                        Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(
                            "{0}_var_LeftText".Frmt(this.Name),
                            this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty,
                            this.LeftText));
                }

                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(
                    this.GetVariableSDT(),
                    theme,
                    null,
                    properties));

                if (!string.IsNullOrEmpty(this.RightText))
                {
                    builder.Append(
                        Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(
                            "{0}_var_RightText".Frmt(this.Name),
                            this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty,
                            this.RightText));
                }

                return builder.ToString();
            }
        }

        // The invite message and the maximum line count apply only to editable variables; the
        // tooltip applies in both modes. Those first two use indexer assignment, which replaces a
        // value already set. The tooltip uses Add, which requires that "title" not be present yet.
        // Text values pass through ParseQuotesInText before being stored.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                properties["invitemsg"] =
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }

            // A MaxNumbersOfLines of zero or less leaves the key out entirely instead of writing
            // 0.
            if (!this.Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Uses the attributes-section key names (ReadOnly, AutoResize, GxWidth, GxHeight,
        // GxFormat). These differ from the grid names, so the two builders are not
        // interchangeable.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", this.Readonly);

            properties.Add("AutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", this.FieldSpecifier);

            properties.Add("ControlName", "Variable".ToChild(this));

            // With AutoResize on, explicit Width and Height are ignored. With it off, each
            // dimension is added only when it is non-empty.
            if (!this.AutoResize)
            {
                if (!this.Width.IsNullOrEmpty())
                {
                    properties.Add("GxWidth", this.Width);
                }

                if (!this.Height.IsNullOrEmpty())
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            properties.Add("GxFormat", this.Format.VGet<Format_Enum>());

            ControlInfoNode controlInfo;
            // Control-info settings are merged after the base keys are in place, using the first
            // ControlInfoNode descendant, so they can read or adjust those entries. Without such a
            // node the base keys stand.
            if ((controlInfo = this.GetFirstDescendant<ControlInfoNode>()) != null)
            {
                Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        // Grid counterpart of the attributes-section builder, using column key names (ColReadOnly,
        // ColAutoResize, ColWidth, Height). It takes the specifier from GetFieldSpecifier() rather
        // than the FieldSpecifier property. It also adds ReturnOnClick, which the
        // attributes-section builder does not set.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", this.Readonly);

            properties.Add("ColAutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", this.GetFieldSpecifier());

            properties.Add("ControlName", "Variable".ToChild(this));

            if (!this.AutoResize)
            {
                if (!this.Width.IsNullOrEmpty())
                {
                    properties.Add("ColWidth", this.Width);
                }

                if (!this.Height.IsNullOrEmpty())
                {
                    properties.Add("Height", this.Height);
                }
            }

            // The theme string is computed before control info is merged, because
            // ControlInfoProperties receives it as an argument.
            themeStr = (this.Theme != null) ? this.Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            ControlInfoNode controlInfo;
            if ((controlInfo = (this.GetFirstDescendant<ControlInfoNode>())) != null)
            {
                Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
            }
        }

        // Uses the same parent test as GetWebForm. Label position and width are passed on only to
        // the attributes-section variant; the grid variant takes no arguments.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            else
            {
                return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
            }
        }
    }
}
