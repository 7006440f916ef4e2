/*
 * Represents a variable typed by an SDT field in a web panel designer tree, and turns it into form
 * markup and helper variables. The SDT reference is resolved through GetSDTFromReference and
 * narrowed by FieldSpecifier to pick default themes and to set the generated variable's
 * properties. Markup comes in two flavours, classic WebForm and abstract layout. Each has a
 * grid-column shape and an attributes-section shape, chosen by whether the nearest NodeGroup
 * ancestor is a GridColumnsNode. Each shape builds a property dictionary, adds flavour-specific
 * entries, then passes it to a layout helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Core.UI.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Collections;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Identifiers;
using Artech.Genexus.Common.Objects.Clausures;
using Artech.Architecture.UI.Framework.ContextProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The literal control names built below follow the Label, RequiredTextBlock, LeftText and
    // RightText templates, with Name in place of {InternalName}, so changing a template without
    // those strings makes them disagree.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
    InternalNameDescription = "Name",
    InternalNameVisible = false,
    CaptionProperties = "SDT:Field")]

    // Variables Defintions
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisibleForDesigner, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NotVisibleForDesigner, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotVisibleForDesigner, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisibleForDesigner, "SelectionSummary_{InternalName}", true)]

    // Controls Definitions
    [ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "SDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleForDesigner, "{InternalName}_var_RightText", true)]
    
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
                                             INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
                                             IGetAvailableConditionalColumnClasses
    {
        // Resolves the SDT item for FieldSpecifier and picks a theme. DATE or DATETIME items win
        // over the checkbox and radio check, so a DATE field shown as a checkbox still gets
        // dateTheme. The last fallback returns the plain defaultTheme string rather than a
        // ClassType, which is why the return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // The explicit cast assumes the resolved item is an SDTItem.
            SDTItem fieldSDT = (SDTItem)SDTHelper.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            switch (fieldSDT.Type)
            {                
                case eDBType.DATE:                    
                    return new ClassType(model, dateTheme);                    
                case eDBType.DATETIME:                    
                    return new ClassType(model, dateTimeTheme);                    
                default:
                    break;
            }
            // Only reached for types other than DATE and DATETIME.
            if (IsControlInfo(LanviRaControlType_Enum.BooleanRadio) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);
            return defaultTheme;
        }

        /// <summary>
        /// Method to try get the Theme
        /// </summary>
        /// <returns><see cref="ClassType"/> instance</returns>
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // The abstract generator always uses the "Label" theme, whatever the node's position,
            // because this check comes first.
            if ((Designer.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
                return new ClassType(Model, "Label");

            // DescriptionLayout "Top" appends "_Block", giving "TextBlock_FilterDesc_Block". Any
            // other value, null included, gives "TextBlock_FilterDesc".
            if (IsInsideParentType<FiltersNode>())
                return new ClassType(Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

            // The box title theme applies only when the nearest AttributesNode ancestor sits
            // directly under a BaseGridNode or MultipleSelectionNode. Everything else falls
            // through to the transaction attribute theme.
            AttributesNode parent = GetParent<AttributesNode>(); 
            if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
                return new ClassType(Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");

            return new ClassType(Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
        }

        /// <summary>
        /// Property used to generate the complete web description widget
        /// </summary>
        public string GenerateWebDescription
        {
            get
            {
                // Null themes become empty strings. For Name "Amount", editable and required, this
                // yields the TextBlock_var_Amount block followed by TextBlock_var_Required_Amount
                // showing RequiredSymbol. A read-only or optional field yields only the first
                // block.
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"TextBlock_var_{Name}", DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description)
                    + (!Readonly && Required ? Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"TextBlock_var_Required_{Name}", RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
            }
        }

        #region IWebFormGenerator
        /// <summary>
        /// Gets WebForm control declaration.
        /// </summary>
        /// <param name="webFormPart">The WebForm part that calls the method</param>
        /// <returns>WebForm control declaration.</returns>
        #region IAbstractWebFormGenerator
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The same dispatch as GetWebForm: a grid column when the nearest NodeGroup is a
            // GridColumnsNode, otherwise an attributes-section control.
            return (GetParent<NodeGroup>() is GridColumnsNode) ? GetAbstractWebFormForGrid() : GetAbstractWebFormForAttributesSection();
        }


        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string theme, description;

            // Base properties come first so that the abstract-specific step can overwrite them
            // through the indexer.
            GetPropertiesForAttributesSectionVariable(out properties, out theme);
            AppendAbstractSpecificProperties(properties);

            // The required class is appended even for read-only fields, unlike the grid caption,
            // which checks !Readonly. A theme of "Attribute" becomes "Attribute
            // Attribute_Required".
            theme += Required ? " Attribute_Required" : string.Empty;
            description = Description;
            return WebLayoutHelper.Variable(GetVariableSDT(), theme, description, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // The invite message and line limit apply only to editable fields. A MaxNumbersOfLines
            // of zero or less leaves the key out.
            if (!Readonly)
            {
                if (!string.IsNullOrEmpty(InviteMessage))
                    properties["inviteMessage"] = InviteMessage;
                if (MaxNumbersOfLines > 0)
                    properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            // Suppresses the built-in label when there is no description, or when the helper
            // reports that the description is generated separately.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";
            // Tooltip and alternate text have their quotes parsed before they go into the markup.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
        }

        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string theme;

            GetPropertiesForGridVariable(out properties, out theme);
            // The value starts with a space and merges the grid's responsive classes for this
            // column with the four ShowIn size flags.
            properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetResponsiveColumnClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToColumnsClassesString();
            properties["ColVisible"] = Visible;
            // The grid path uses the key "invitemsg" and the GetWithParsedQuotes extension, where
            // the attributes-section abstract path uses "inviteMessage". No MaxTextNumberLines
            // entry is added here.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = InviteMessage.GetWithParsedQuotes();
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip.GetWithParsedQuotes());
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = AlternateText.GetWithParsedQuotes();

            // The caption gets " *" only for editable required columns, so Description "Price"
            // becomes "Price *".
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), theme,
                $"{Description}{(!Readonly && Required ? " *" : string.Empty)}", null, properties);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder;
            Dictionary<string, object> properties = null;
            string colTheme = null;
            // The grid branch returns immediately, so stringBuilder is created and read only on
            // the default branch.
            switch ((GetParent<NodeGroup>()) is GridColumnsNode)
            {
                case true:
                    GetPropertiesForGridVariable(out properties, out colTheme);
                    AppendWebFormSpecificProperties(properties);
                    // Column visibility goes to the helper as an argument, not as a dictionary
                    // entry as in the abstract grid path.
                    return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), colTheme, $"{Description}{(!Readonly && Required ? " *" : string.Empty)}", Visible, null, properties);

                default:

                    stringBuilder = new StringBuilder();

                    GetPropertiesForAttributesSectionVariable(out properties, out colTheme);
                    AppendWebFormSpecificProperties(properties);
                    // The output is the optional left text block, then the variable, then the
                    // optional right text block, concatenated in that order.
                    if (!string.IsNullOrEmpty(LeftText))
                    {
                        stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{Name}_var_LeftText", LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
                    }

                    stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), colTheme, null, properties));

                    if (!string.IsNullOrEmpty(RightText))
                    {
                        stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{Name}_var_RightText", RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                    }

                    break;
            }
            return stringBuilder.ToString();
        }

        // Unlike the abstract step, this adds no labelPosition or alt entries.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly)
            {
                if (!string.IsNullOrEmpty(InviteMessage))
                    properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);
                if (MaxNumbersOfLines > 0)
                    properties["MaxTextNumberLines"] = MaxNumbersOfLines;                    
            }

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
        }

        // Builds the shared non-grid properties. Width and Height are added as GxWidth and
        // GxHeight only when AutoResize is off and the value is non-empty.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetInternalUniqueName("Variable"));
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("GxHeight", Height);
            }

            // Stores the Format_Enum member name of Format. Enum.GetName gives null for a value
            // with no named member.
            properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), Format));


            // An attached ControlInfo node, when present, writes its own entries into the same
            // dictionary after the base ones.
            ControlInfoNode controlInfoNode = GetInternalUniqueNameNode("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // This is the grid counterpart of the method above. It uses Col-prefixed keys,
        // GetFieldSpecifier() instead of FieldSpecifier, an unprefixed "Height", and an extra
        // ReturnOnClick entry.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetInternalUniqueName("Variable"));
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("ColWidth", Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("Height", Height);
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", ReturnOnClick);

            ControlInfoNode controlInfoNode = GetInternalUniqueNameNode("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }
        #endregion   
        #endregion

        #region IVariablesGenerator

        /// <summary>
        /// Creates the variable associated with this node and defines its properties depending on the SDTItem its
        /// associated with.
        /// </summary>
        /// <param name="var">The Variable to define.</param>
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            // Resolves the same SDT item as GetDefaultThemeForItem and hands the property copying
            // to VariableHelper.
            SDTItem sdtItem = (SDTItem)SDTHelper.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            Helpers.VariableHelper.SetPropertiesBasedOnSDTItem(var, sdtItem);
        }

        #endregion

        #region IVariablesGenerator

        // Being an iterator, nothing runs until the result is enumerated. It yields zero, one or
        // two variables, because the visibility flag and the row-selection collection are decided
        // independently.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // Needs visibility control.
            if (NeedsIsVisibleVariable())
            {
                // The boolean is needed only when the enclosing grid depends on a visible
                // property.
                yield return
                    new FormVariable
                    {
                        Name = GeneratedVariableNames.IsVisibleSDTVariable,
                        DataType = DBType.BOOLEAN
                    };
            }

            // Needs SDT row selection - Grids with SingleRowSelection.
            GridNode gridNode = GetParent<GridNode>();
            // The row-selection collection is designer-only and is produced only for grids with
            // selection enabled and the single-row selection type.
            if (gridNode != null && (gridNode.Selection && gridNode.SelectionType.SingleRow))
                yield return
                    new FormVariable
                    {
                        Name = GeneratedVariableNames.RowSelectionVariable,
                        DataType = DBType.GxCollection,
                        OnlyDesigner = true,
                        IsCollection = true
                    };
        }

        /// <summary>
        /// Get visibility control.
        /// </summary>
        /// <returns></returns>
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();

            // With no GridNode ancestor, the null-conditional makes this false.
            return (gridNode?.HasVisiblePropertyDependency() ?? false);
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses

        /// <summary>
        /// Get the internal name of Container control
        /// </summary>
        /// <returns>Returns the internal name of Container control</returns>
        public string GetColumnFiltersSectionControlName()
        {
            // Resolves the unique name for the "{InternalName}_ColumnsFilterSection" control
            // definition.
            return GetInternalUniqueName("ColumnsFilterSection");
        }

        /// <summary>
        /// Get BaseGridNode in case of it is inside the grid.
        /// </summary>
        /// <returns><see cref="BaseGridNode"/></returns>
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            // The nearest BaseGridNode ancestor counts only if it lists this node in
            // GridSDTVariables. A node nested in a grid but not listed gets null.
            BaseGridNode baseGridNode = GetParent<BaseGridNode>();

            if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
                return baseGridNode;

            return null;
        }
        #endregion

        // Returns null for a null reference, an object that does not resolve in Model, or a
        // resolved object that is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
                return null;

            KBObject gxObjectSDT = objref.Get(Model);

            switch (gxObjectSDT)
            {
                case null:
                    return null;
                default:
                    // Switching on the bool is equivalent to an is-check with a cast. The false
                    // case breaks out and reaches the final null.
                    switch (gxObjectSDT is SDT)
                    {
                        case true:
                            return (SDT)gxObjectSDT;
                    }
                    break;
            }
            return null;
        }        
    }
}
