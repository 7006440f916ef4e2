/*
 * Describes a designer node bound to one field of an SDT and turns it into web form markup,
 * choosing a layout by whether the direct parent is a GridColumnsNode. Both the classic and the
 * abstract paths use the same steps: a helper creates a fresh property dictionary and theme string
 * from the node's settings, a second helper adds keys for that form style, and a WebForm or
 * WebLayoutHelper call renders the result. Readonly and Required are checked at many points, so
 * editable required fields get markers, invite messages and line limits that read-only fields do
 * not. GetVariables separately lists the form variables that the node and its enclosing grid need.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.CSharpInvoke;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CSharpInvokes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef name patterns match names built by hand below: "TextBlock_var_{0}",
    // "TextBlock_var_Required_{0}", "{0}_var_LeftText" and "{0}_var_RightText" use InternalName. A
    // pattern changed in one place and not the other gives the controls different names.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Optional, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        // Picks a theme by looking up the SDT item named by FieldSpecifier. DATE and DATETIME
        // items are checked first, so a date field shown as a combo still gets dateTheme. A combo
        // or check box control gets checkBoxTheme. Every other case returns the plain defaultTheme
        // string and not a ClassType, which is why the return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem attr = (SDTItem)GetSDTFromReference(SDT).GetItemOrNull(FieldSpecifier);
            if (attr.Type == eDBType.DATE)
            {
                return new ClassType(model, dateTheme);
            }
            else if (attr.Type == eDBType.DATETIME)
            {
                return new ClassType(model, dateTimeTheme);
            }
            else if (IsControlInfo(LanviRaControlType_Enum.COMBO) || IsControlInfo(LanviRaControlType_Enum.CHECK_BOX))
            {
                return new ClassType(model, checkBoxTheme);
            }

            return defaultTheme;
        }

        // The checks run in order and the first match wins. The abstract generator always gets
        // "Label". Inside a FiltersNode, DescriptionLayout "top" in any letter case gives
        // "TextBlock_FilterDesc_Block", and any other layout gives "TextBlock_FilterDesc". Under
        // an AttributesNode whose parent is a grid or multiple selection node, the BoxTitle theme
        // is used. All other cases get TrnAttDesc.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if (GetWebFormGenerator() == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(Model, "Label");
            }

            if (IsInsideParentType<FiltersNode>())
            {
                return new ClassType(Model, "TextBlock_FilterDesc{0}".Format(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
            }

            AttributesNode attsNode = base.GetParent<AttributesNode>();
            if (attsNode != null)
            {
                if (attsNode.Parent is BaseGridNode || attsNode.Parent is MultipleSelectionNode)
                {
                    return new ClassType(Model, "TextBlock_BoxTitle{0}".Format(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
                }
            }

            return new ClassType(Model, "TextBlock_TrnAttDesc{0}".Format(DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
        }

        // Emits the label text block and then, only for an editable required field, a second block
        // with RequiredSymbol. A null theme becomes an empty string, so the block is rendered
        // without a class.
        public string GenerateWebDescription => WebForm.TextBlock(
            "TextBlock_var_{0}".Format(InternalName),
            (DescriptionTheme != null ? DescriptionTheme.ToString() : String.Empty),
                Description)
            + (!Readonly && Required ? WebForm.TextBlock(
                "TextBlock_var_Required_{0}".Format(InternalName),
                (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : String.Empty),
                RequiredSymbol) : String.Empty);

        // A variable placed directly in grid columns renders as one grid variable whose title gets
        // " *" when the field is editable and required. For example, Description "Name" with
        // Required true and Readonly false gives "Name *". Any other parent gives a left text
        // block, the variable and a right text block, each on its own line, and the text blocks
        // appear only when their text is non-empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;
            // The type pattern tests only the immediate Parent. A GridColumnsNode further up the
            // tree does not select the grid layout.
            switch (Parent)
            {
                case GridColumnsNode gridColumnsNode:
                    GetPropertiesForGridVariable(out properties, out themeStr);
                    // This must run after GetPropertiesForGridVariable, because that call creates
                    // the dictionary it fills.
                    AppendWebFormSpecificProperties(properties);
                    return WebForm.GridVariable(GetVariableSDT(), themeStr, "{0}{1}".Format(Description, !Readonly && Required ? " *" : ""), Visible, controlInfo: null, properties: properties);

                default:
                    break;
            }

            StringBuilder webForm = new StringBuilder();
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);
            if (!LeftText.IsNullOrEmpty())
            {
                webForm.AppendLine(WebForm.TextBlock("{0}_var_LeftText".Format(InternalName), (LeftTextTheme != null ? LeftTextTheme.ToString() : String.Empty), LeftText));
            }
            webForm.AppendLine(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));
            if (RightText.IsNotNullOrEmpty())
            {
                webForm.AppendLine(WebForm.TextBlock("{0}_var_RightText".Format(InternalName), (RightTextTheme != null ? RightTextTheme.ToString() : String.Empty), RightText));
            }
            return webForm.ToString();
        }

        // invitemsg and MaxTextNumberLines are set with the indexer and overwrite any value the
        // ControlInfo node put there. title uses Add, which throws if the key already exists.
        // Texts pass through ParseQuotesInText before they go into the markup.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }

            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Builds the dictionary for a variable outside a grid. Width and height are included only
        // when AutoResize is off, and an empty string counts as unset. Format is stored by its
        // enum member name, not its numeric value. Any ControlInfo properties are added after
        // these base keys.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            ControlInfoNode controlInfoNode;
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetProperty("Variable"));
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }
            // EnumMemberNameAttribute maps the Format value to the name written into the GxFormat
            // property.
            properties.Add("GxFormat", EnumMemberNameAttribute.GetName(typeof(Format_Enum), Format));
            if ((controlInfoNode = GetProperty("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            themeStr = ((Theme != null) ? Theme.ToString() : string.Empty);
        }

        // Same role as the attributes-section builder, but the keys use the column names
        // ColReadOnly, ColAutoResize and ColWidth, while height stays "Height". The field
        // specifier comes from GetFieldSpecifier() instead of the FieldSpecifier property.
        // ReturnOnClick is added and GxFormat is not.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode controlInfoNode;
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetProperty("Variable"));
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }
            themeStr = ((Theme != null) ? Theme.ToString() : string.Empty);
            properties.Add("ReturnOnClick", ReturnOnClick);
            if ((controlInfoNode = GetProperty("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }

        // Dispatches on the direct parent just as GetWebForm does, but the abstract form has no
        // left or right text blocks.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            switch(Parent)
            {
                case GridColumnsNode gridColumnsNode:
                    return GetAbstractWebFormForGrid();

                default:
                    return GetAbstractWebFormForAttributesSection();
            }
        }

        // Renders one abstract variable whose label comes from Description through the layout
        // helper, not from a separate text block.
        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);

            // Required adds the class even for read-only fields. For example, theme "Attribute"
            // becomes "Attribute Attribute_Required", and an empty theme becomes "
            // Attribute_Required".
            themeStr = string.Concat(themeStr, Required ? " Attribute_Required" : String.Empty);
            string description = Description;

            return SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), themeStr, description, properties: properties);
        }

        // Unlike the classic path, the invite message goes in raw under "inviteMessage".
        // labelPosition is "None" when Description is empty or when WebFormHelper reports that the
        // description is generated separately. alt is set only here and in the grid variant.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }

            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }
        }

        // Needs a GridNode ancestor, because its Mobile flag feeds the responsive column classes.
        // A leading space is put before those classes in ColumnClass. ColVisible carries Visible
        // as a property, whereas the classic grid path passes Visible as an argument.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForGridVariable(out properties, out themeStr);
            properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().Mobile, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            properties["ColVisible"] = Visible;

            if (!Readonly)
            {
                if (!string.IsNullOrEmpty(InviteMessage))
                {
                    properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
                }
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, "{0}{1}".Format(Description, !Readonly && Required ? " *" : ""), properties: properties);
        }

        // Makes the given variable take its definition from the SDT item that FieldSpecifier
        // selects.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem attr = (SDTItem)GetSDTFromReference(SDT).GetItemOrNull(FieldSpecifier);
            var.DefineAsItem(attr);
        }

        // Yields lazily, so the conditions are checked only as the caller enumerates. The main
        // variable always comes first, typed CHARACTER when IsMultiradio is set and
        // eDBType.INVALID otherwise. The IsVisible boolean is added only inside a grid with
        // IsVisibleSpecified. Selection, summary and grid key variables are added only when
        // attributesNodeIsGrid() holds.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // The HTML-encoded VariableDescription goes into the variable's generated description
            // text, and the raw text goes into the Description argument.
            yield return new FormVariable(this, GenerationScope.Form, FormVariableNamePropertyName, FormVariableBasedOnSdt, AssignedNodeName, GetVariableDescription(), IsMultiradio ? eDBType.CHARACTER : eDBType.INVALID, Description: VariableDescription);
            if (NeedsIsVisibleVariable())
            {
                yield return new FormVariable(this, GenerationScope.Form, IsVisibleSDTVariableNamePropertyName, null, IsVisibleSDTVariable, "IsVisible for Form.{0}".Format(TextUtils.HtmlEncode(VariableDescription)), eDBType.BOOLEAN, Description: "IsVisible for Form.{0}".Format(VariableDescription));
            }

            if (attributesNodeIsGrid())
            {
                GXExtRule rule = GetExtRule();
                // The out argument of IsMultipleSelectionTypesVariable sets type. When that helper
                // returns false, the row selection variable falls back to VARCHAR.
                eDBType type = GetDBType();

                if (!Jalnora.Genexus.Common.Helpers.RulesHelpers.IsMultipleSelectionTypesVariable(rule, this, out type))
                {
                    type = eDBType.VARCHAR;
                }

                // The description repeats VariableDescription, once raw and once HTML-encoded. For
                // "Cust" this gives "Cust Selection for Grid.Cust".
                yield return new FormVariable(this, GenerationScope.Form, RowSelectionVariableNamePropertyName, null, RowSelectionVariable, "{0} Selection for Grid.{1}".Format(VariableDescription, TextUtils.HtmlEncode(VariableDescription)), type, Description: "{0} Selection for Grid.{1}".Format(VariableDescription, VariableDescription));

                if (NeedsSelectionSummaryVariable())
                {
                    yield return new FormVariable(this, GenerationScope.Form, SelectionSummaryVariableNamePropertyName, null, SelectionSummaryVariable, "{0} Selection Summary for Grid.{1}".Format(VariableDescription, TextUtils.HtmlEncode(VariableDescription)), eDBType.VARCHAR, Description: "{0} Selection Summary for Grid.{1}".Format(VariableDescription, VariableDescription));
                }

                // The grid key variable needs both conditions: the node is assigned to a grid, and
                // that grid reports through NeedPKSDT that it needs a primary key SDT. It is typed
                // UDT with an empty description.
                if (IsAssignedToGrid())
                {
                    GridNode parentGrid = GetParent<GridNode>();
                    if(parentGrid.NeedPKSDT())
                    {
                        yield return new FormVariable(this, GenerationScope.Form, GridKeySDTNamePropertyName, null, GridKeySDT, "Grid.GridKey({0})".Format(TextUtils.HtmlEncode(VariableDescription)), eDBType.UDT, Description: "");
                    }
                }
            }
        }

        // Returns false outside any grid, so no IsVisible variable is produced there.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();
            return gridNode != null && gridNode.IsVisibleSpecified;
        }

        // Reads the generated control name for the columns filter section. The cast assumes the
        // property holds a string.
        public string GetColumnFiltersSectionControlName()
        {
            return (string)GetProperty("ColumnsFilterSection");
        }

        // Returns the nearest BaseGridNode ancestor only if its GridSDTVariables list contains
        // this node. A node inside a grid but not in that list gets null, the same as a node with
        // no grid ancestor.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode parentBaseGridNode = GetParent<BaseGridNode>();
            if (parentBaseGridNode != null && parentBaseGridNode.GridSDTVariables.Contains(this))
            {
                return parentBaseGridNode;
            }

            return null;
        }
    }
}
