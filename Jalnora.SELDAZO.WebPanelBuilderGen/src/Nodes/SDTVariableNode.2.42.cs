/*
 * Builds the markup for a designer node that shows one field of a structured data type (SDT) as a
 * variable. It has two targets: the web form (GetWebForm) and the abstract web form
 * (GetAbstractWebForm). Each target takes one path when the node's parent is a GridColumnsNode and
 * another for an attributes section. Both paths start from a shared property builder and then add
 * target-specific extras. The SDT reference and FieldSpecifier are resolved to an SDTItem to pick
 * themes and to define variables. Other members walk up the node tree to find the grid that
 * encloses the node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CodeGeneratorBase;
using Artech.Common.Extensions;
using Artech.Packages.Patterns;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.v19;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The templates below replace {InternalName} with the node's internal name. GetWebForm and
    // GenerateWebDescription build the same names by hand. For example, InternalName "Customer"
    // gives the Label control "TextBlock_var_Customer" and the LeftText control
    // "Customer_var_LeftText", so any change to a template here must also be made in those
    // methods.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, name: "{InternalName}_var_RightText", removable: true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ConditionalExport, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ConditionalExport, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ConditionalExport, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, name: "{InternalName}_var_LeftText", removable: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ConditionalExport, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Span, ControlVisibilityType_Enum.ConditionalExport, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // The return type is object because the result is either a ClassType or the raw
        // defaultTheme string. The DBType checks come before the control check, so a DATE field
        // shown as a checkbox still gets dateTheme. Expects SDT to resolve to an existing SDT and
        // FieldSpecifier to name a field in it that is an SDTItem.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetFieldByPath(FieldSpecifier);

            if (sdtItem.DBType == eDBType.DATE)
                return new ClassType(model, dateTheme);

            if (sdtItem.DBType == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);

            if (IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.Switch))
                return new ClassType(model, checkBoxTheme);

            return defaultTheme;
        }

        /// <summary>
        /// This method returns the default description theme (depending on the parent node and web form layout used)
        /// </summary>
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // A missing parent web form is mapped to None by the null-conditional and coalesce, so
            // it also yields the plain "Label" class. In the other cases, a DescriptionLayout of
            // "Top" appends "_Block". For example, inside a filters node with Top the class is
            // "TextBlock_FilterDesc_Block".
            if ((this.ParentWebForm()?.UserControl() ?? WebFormGenerators_Enum.None).Equals(WebFormGenerators_Enum.None))
                return new ClassType(this.KBModel(), "Label");
            else if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(this.KBModel(), $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

            // Only the direct parent of the nearest AttributesNode is checked. Under a grid or a
            // multiple selection node the class is BoxTitle. Otherwise it falls back to
            // TrnAttDesc, the same class used when there is no AttributesNode.
            AttributesNode parentAttributesNode = GetParent<AttributesNode>();
            if (parentAttributesNode == null)
                return new ClassType(this.KBModel(), $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
            else if (parentAttributesNode.GetParent() is BaseGridNode)
                return new ClassType(this.KBModel(), $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");
            else if (parentAttributesNode.GetParent() is MultipleSelectionNode)
                return new ClassType(this.KBModel(), $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");
            
            return new ClassType(this.KBModel(), $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
        }

        public string GenerateWebDescription
        {
            get
            {
                // Emits the label element first and then, only when the field is editable and
                // required, the required-symbol element. A null theme becomes an empty class
                // string rather than failing.
                return $"{WebFormHelper.GetWebElement($"TextBlock_var_{InternalName}", (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description)}{((!Readonly && Required) ? WebFormHelper.GetWebElement($"TextBlock_var_Required_{InternalName}", (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty), RequiredSymbol) : string.Empty)}";
            }
        }

        // Grid columns return a single grid-variable element. Every other placement returns the
        // left text, the variable and the right text joined in that order.
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;
            StringBuilder variables = null;
            Dictionary<string, object> attrSecProps;
            string attrSecThemeStr;
            if (this.GetParent() is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                // The column title carries the required star only for editable required fields.
                // For example, Description "Name" with Readonly false and Required true gives
                // "Name *".
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
                    GetVariableSDT(),
                    themeStr,
                    $"{Description}{(!Readonly && Required ? " *" : "")}",
                    Visible,
                    null,
                    properties);
            }

            // Left and right texts are omitted when empty. For example, an empty LeftText with
            // RightText "kg" yields the variable element followed by the "kg" element.
            variables = new StringBuilder();
            GetPropertiesForAttributesSectionVariable(out attrSecProps, out attrSecThemeStr);
            AppendWebFormSpecificProperties(attrSecProps);

            if (!LeftText.IsEmptyString())
            {
                variables.Append(WebFormHelper.GetWebElement($"{InternalName}_var_LeftText", (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), LeftText));
            }

            variables.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), attrSecThemeStr, null, attrSecProps));

            if (!RightText.IsEmptyString())
            {
                variables.Append(WebFormHelper.GetWebElement($"{InternalName}_var_RightText", (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), RightText));
            }

            return variables.ToString();
        }

        // The invite message and line limit apply only to editable fields and use the indexer, so
        // they overwrite any earlier value. "title" uses Add, so the dictionary must not already
        // hold that key.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        }

        // Returns a new dictionary on each call. ReadOnly and GxFormat are always present, while
        // GxWidth and GxHeight appear only when non-empty. The control name and the raw
        // FieldSpecifier are added only when a ControlInfo child exists, right after that child
        // has contributed its own properties. AutoResize is written only when true.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            if (!string.IsNullOrEmpty(Width))
                properties.Add("GxWidth", Width);
            if (!string.IsNullOrEmpty(Height))
                properties.Add("GxHeight", Height);
            properties.Add("GxFormat", EnumHelper.GetEnumDescription(typeof(Format_Enum), Format));
            ControlInfoNode controlInfoNode = GetChildNode("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
                properties.Add("ControlName", GetControlName("Variable"));
                properties.Add("FieldSpecifier", FieldSpecifier);
            }

            if (AutoResize)
                properties.Add("AutoResize", AutoResize);
            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // This is the grid counterpart of the attributes-section builder, with column-prefixed
        // keys (ColReadOnly, ColWidth, ColAutoResize), although Height keeps its plain name.
        // Unlike that builder, it uses GetFieldSpecifier() and always adds ReturnOnClick.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            if (!string.IsNullOrEmpty(Width))
                properties.Add("ColWidth", Width);
            if (!string.IsNullOrEmpty(Height))
                properties.Add("Height", Height);

            ControlInfoNode controlInfoNode = GetChildNode("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
                properties.Add("ControlName", GetControlName("Variable"));
                properties.Add("FieldSpecifier", GetFieldSpecifier());
            }

            if (AutoResize)
                properties.Add("ColAutoResize", AutoResize);
            themeStr = Theme != null ? Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", ReturnOnClick);
        }

        /// <summary>
        /// This method returns the AbstractWebForm model string for an SDTVariable node
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Branches on the same parent check as GetWebForm, so a node renders in the same
            // placement on both targets.
            if (this.GetParent() is GridColumnsNode)
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection();
        }

        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            string themeStr;

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);
            // Unlike the web-form star, this class is added whenever Required is set, even when
            // the field is read-only. For example, Theme "Attribute" becomes "Attribute
            // Attribute_Required".
            themeStr = themeStr + (Required ? " Attribute_Required" : "");

            string description = Description;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), themeStr, description, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // The abstract form uses the key "inviteMessage", while the web form writes
            // "invitemsg" for the same text.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            // Hides the variable's own label when there is no description or when the helper
            // reports that the description is generated separately.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
        }

        // Sets the invite message, tooltip and alternate text inline with the abstract-panel quote
        // parser instead of calling AppendAbstractSpecificProperties, so grid columns never
        // receive a labelPosition.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string themeStr;
            GetPropertiesForGridVariable(out properties, out themeStr);
            // Requires a GridNode ancestor, whose responsive info for this node together with the
            // four ShowIn flags produces the space-separated column classes.
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetResponsiveInfo(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            properties["ColVisible"] = Visible;
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = InviteMessage.ParseQuotesInAbstractPanel();
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip.ParseQuotesInAbstractPanel());
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = AlternateText.ParseQuotesInAbstractPanel();

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, $"{Description}{(!Readonly && Required ? " *" : "")}", null, properties);
        }

        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            // Resolves the field the same way as GetDefaultThemeForItem and leaves the variable's
            // definition to the helper.
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetFieldByPath(FieldSpecifier);
            VariableNodeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // Passes GetFieldSpecifier() rather than the raw FieldSpecifier, as the grid property
            // builder does.
            return VariableNodeHelper.GetVariableForSDTItem(varParts, this, GetFieldSpecifier());
        }

        /// <summary>
        /// This method returns true if the attribute belongs to a grid that requires using an IsVisible variable.
        /// </summary>
        private bool NeedsIsVisibleVariable()
        {
            // Walks every GridNode ancestor outward and stops at the first one that requires the
            // automatic column variable. A nested grid therefore needs the variable when any
            // enclosing grid requires it, even if its nearest grid does not.
            GridNode parentNode = this.GetParent<GridNode>();
            while (parentNode != null)
            {
                if (parentNode.RequiresIsAutomaticColumnVariable())
                    return true;
                parentNode = parentNode.GetParent<GridNode>();
            }
            return false;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlName("ColumnsFilterSection");
        }

        public BaseGridNode GetBaseGridNodeIfInsideGrid() //If not inside a grid, returns null
        {
            // Being a descendant is not enough. The method returns the nearest BaseGridNode
            // ancestor whose GridSDTVariables list contains this node and skips ancestors that do
            // not list it.
            BaseGridNode node = base.GetParent<BaseGridNode>();
            while (node != null)
            {
                if (node.GridSDTVariables.Contains(this))
                    return node;
                node = node.GetParent<BaseGridNode>();
            }
            return null;
        }

        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            // A null reference, an object that cannot be found in the model, and an object that is
            // not an SDT all give null.
            if (objref == null)
                return null;
            KBObject obj = objref.GetObject(this.KBModel());
            if (obj == null)
                return null;
            else if (obj is SDT)
                return (SDT)obj;
            return null;
        }
    }
}
