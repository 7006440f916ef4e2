/*
 * Builds the markup and form variables for a node bound to one item of a structured data type
 * (SDT) variable, in either of two layouts. When the node's parent is a GridColumnsNode, the grid
 * property set and grid helpers are used; otherwise the attributes-section property set is used.
 * Both the web form path and the abstract path build a property dictionary, add entries of their
 * own, and pass it with the variable name from GetVariableSDT, which throws when no main action
 * container exists. Default themes are chosen from the SDT item's data type and the node's
 * position in the tree.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Nodes.Layout;
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enumerations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interface;
using Jalnora.SELDAZO.Common.Objects;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // Each attribute names a control or variable from a pattern keyed on the internal name. For
    // example, an internal name "Customer" gives "SDTVar_Customer" for the variable control and
    // "TextBlock_var_Customer" for its label. These are the same patterns that GetWebForm and
    // GenerateWebDescription format with GetName().
    [VariableDef("IsVisibleSDTVariable",
    VariableVisibilityType_Enum.VisibleNotEmpty,
    "IsVisibleSDTVar_{InternalName}",
        useInternalName: true)]
    [NodeDefinition("SDTVariable", false,
        "LanviRa.Resources.Icons, SDT",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]
    [ControlDef("TableContainer",
        ControlType_Enum.TextBlock,
        ControlVisibilityType_Enum.VisibleNotEmpty,
        "Table_Container_{InternalName}",
        useInternalName: true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleNotEmpty, "S_{InternalName}", useInternalName: true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleNotEmpty, "{InternalName}_var_RightText", useInternalName: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleNotEmpty, "{InternalName}_var_ContextHelpImage", useInternalName: true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleNotEmpty, "TextBlock_var_Required_{InternalName}", useInternalName: true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleNotEmpty, "{InternalName}_var_LeftText", useInternalName: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleNotEmpty, "SelectionSummary_{InternalName}", useInternalName: true)]
    [ControlDef("Variable",
        ControlType_Enum.TextBlock,
        ControlVisibilityType_Enum.VisibleNotEmpty,
        "SDTVar_{InternalName}",
        useInternalName: true)]
    [ControlDef("Label",
       ControlType_Enum.TextBlock,
       ControlVisibilityType_Enum.VisibleNotEmpty,
       "TextBlock_var_{InternalName}",
       useInternalName: true)]
    [VariableDef("GridKeySDT",
    VariableVisibilityType_Enum.VisibleNotEmpty,
    "GridKey_{InternalName}",
        useInternalName: true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleNotEmpty, "RunTimeSelector_TextBlock_{InternalName}", useInternalName: true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses {
        // The theme is picked by the SDT item type that FieldSpecifier selects, so the SDT
        // reference must resolve to an SDT that holds that item. Date-time and date items get
        // their own ClassType. For other types, checkbox and radio button controls both get
        // checkBoxTheme. Anything else returns defaultTheme as a plain string, which is why the
        // return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme) {
            switch (GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier).Type) {
                case eDBType.DATE_TIME:
                    return new ClassType(model, dateTimeTheme);
                case eDBType.DATE:
                    return new ClassType(model, dateTheme);
                default:
                    if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox))
                        return new ClassType(model, checkBoxTheme);
                    else if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
                        return new ClassType(model, checkBoxTheme);
                    else
                        return defaultTheme;
            }
        }
        // The checks run in order and the first match wins: default generator, then inside
        // filters, then by the parent of the nearest AttributesNode. A DescriptionLayout of "Top"
        // adds "_Block", so a field under a grid's attributes with a top description gets
        // "TextBlock_BoxTitle_Block".
        private ClassType GetDefaultDescriptionThemeValue() {
            AttributesNode attributesNode;

            // When the form's generator holds the enum's default value, it gets the plain "Label"
            // class before any tree position is looked at.
            if ((Instance.WebForm as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
                return new ClassType(Instance.Model, "Label");

            if (IsInsideParentType<FiltersNode>())
                return new ClassType(Instance.Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

            attributesNode = base.GetParent<AttributesNode>();

            // A field that is outside any AttributesNode falls back to the same class as one under
            // an ordinary attributes parent.
            if (attributesNode == null)
                return new ClassType(Instance.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            else if (attributesNode.Parent is BaseGridNode)
                return new ClassType(Instance.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            else if (attributesNode.Parent is MultipleSelectionNode)
                return new ClassType(Instance.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            else
                return new ClassType(Instance.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }
        // Returns the description text block, plus a second block holding RequiredSymbol only when
        // the field is editable and required. A null theme becomes an empty class string in both
        // blocks.
        public string GenerateWebDescription {
            get {
                return Jalnora.Genexus.Common.Helpers.WebForm.Text(String.Format("TextBlock_var_{0}", GetName()),
                    DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty,
                    Description) +
                (!Readonly && Required ?
                    Jalnora.Genexus.Common.Helpers.WebForm.Text(String.Format("TextBlock_var_Required_{0}", GetName()),
                        RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty,
                        RequiredSymbol)
                : string.Empty);
            }
        }
        // In a grid, the method returns early with a single grid column, and the required marker
        // is folded into the title. For example, Description "Name" with Required and not Readonly
        // gives "Name *". Elsewhere it joins the left text, the variable and the right text in
        // that order, and it leaves out each empty side text.
        public string GetWebForm(WebFormPart webFormPart) {
            Dictionary<string, object> properties;
            string webThemeStr;
            StringBuilder sb = new StringBuilder();

            if (Parent is GridColumnsNode) {
                Dictionary<string, object> allowableGridProperties;
                this.GetPropertiesForGridVariable(out allowableGridProperties, out webThemeStr);
                // The shared append runs after the base properties are built, so its indexer
                // writes replace any entry the builder or ControlInfo already set under the same
                // key.
                AppendWebFormSpecificProperties(allowableGridProperties);
                return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), webThemeStr, Description + (!Readonly && Required ? " *" : string.Empty), Visible, null, allowableGridProperties);
            }

            this.GetPropertiesForAttributesSectionVariable(out properties, out webThemeStr);
            AppendWebFormSpecificProperties(properties);

            if (!String.IsNullOrEmpty(this.LeftText))
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Text(String.Format("{0}_var_LeftText", GetName()), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, this.LeftText));

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), webThemeStr, null, properties));

            if (!String.IsNullOrEmpty(this.RightText))
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Text(String.Format("{0}_var_RightText", GetName()), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, this.RightText));

            return sb.ToString();
        }

        // The invite message and the line limit apply only to editable fields. Quotes in the
        // invite message and the tooltip are passed through ParseQuotesInText before they are
        // stored.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties) {
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        }

        // Width and height are written only when AutoResize is off, because auto-resized controls
        // size themselves. Format is stored as the enum value that matches its description text.
        // The theme goes out as an empty string when none is set.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr) {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetVariableName("Variable"));
            if (!AutoResize) {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }
            properties.Add("GxFormat", EnumStrings.GetValueFromDescription(typeof(Format_Enum), Format));


            // ControlInfo runs last, so the control-type properties it writes go into the
            // dictionary after the base entries.
            ControlInfoNode control = GetChild("ControlInfo") as ControlInfoNode;
            if (control != null)
                control.GetControlInfoProperties(properties);

            themeStr = this.Theme != null ? this.Theme.ToString() : String.Empty;
        }

        // Grid columns use "Col"-prefixed keys where the attributes-section set uses "Gx" or plain
        // ones. The field specifier here comes from GetFieldSpecifier() rather than the raw
        // property. The grid set also adds ReturnOnClick.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr) {
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetVariableName("Variable"));
            if (!this.AutoResize) {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }
            themeStr = this.Theme != null ? this.Theme.ToString() : String.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            ControlInfoNode control = GetChild("ControlInfo") as ControlInfoNode;
            if (control != null)
                control.GetControlInfoProperties(properties);
        }

        // Uses the same parent test as GetWebForm, so a node's abstract and classic output always
        // come from the same layout branch.
        public string GetAbstractWebForm(WebFormPart webFormPart) {
            if (Parent is GridColumnsNode)
                return GetAbstractWebFormForGrid();

            return GetAbstractWebFormForAttributesSection();
        }

        // The theme string doubles as the CSS class list. Required adds " Attribute_Required"
        // whether or not the field is read-only, so theme "Attribute" becomes "Attribute
        // Attribute_Required". The classic path marks only editable fields this way.
        private string GetAbstractWebFormForAttributesSection() {
            Dictionary<string, object> properties;
            string name, description;
            this.GetPropertiesForAttributesSectionVariable(out properties, out name);
            AppendAbstractSpecificProperties(properties);
            name = Required ? name + " Attribute_Required" : name;
            description = Description;

            return WebLayoutHelper.Variable(GetVariableSDT(), name, description, null, properties);
        }

        // The abstract layout uses the key "inviteMessage", where the classic one uses
        // "invitemsg".
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties) {
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            // The inline label is turned off when there is no description, or when WebFormHelper
            // decides the description is emitted as a separate control, so the label does not
            // appear twice.
            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
        }

        private string GetAbstractWebFormForGrid() {
            Dictionary<string, object> properties;
            string webTheme;
            this.GetPropertiesForGridVariable(out properties, out webTheme);
            // The four ShowIn flags become responsive column classes joined with spaces into one
            // ColumnClass value.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

            // ColVisible is written here because the grid property builder does not include
            // visibility.
            properties["ColVisible"] = Visible;

            if (!string.IsNullOrEmpty(this.InviteMessage) && !Readonly)
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), webTheme, Description + (!Readonly && Required ? " *" : string.Empty), null, properties);
        }

        // Resolves the SDT item selected by FieldSpecifier and lets Helper.DefineVariable shape
        // the given variable after it. The SDT reference must resolve for this to succeed.
        public void DefineVariableBasedOnSDTITem(Variable var) {
            SDTItem item = GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
            Helper.DefineVariable(var, item);
        }

        // This is an iterator, so nothing is checked until the result is enumerated. It yields at
        // most one IsVisible variable, and only for variables parts whose parent is a LevelNode;
        // every other case gives an empty sequence.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts) {
            if (varParts.Parent is LevelNode && NeedsIsVisibleVariable()) {
                yield return this.GenerateIsVisibleVariable(varParts);
            }
        }

        // A visibility variable is needed only in a grid that selects rows by a field checkbox,
        // and then only for the node marked as the selection field.
        private bool NeedsIsVisibleVariable() {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode != null && gridNode.GridSelection == Enumerations.GridSelections.ByFieldCheckbox)
                return this.IsSelectionField;
            return false;
        }

        // Being nested under a grid is not enough: the grid must also list this node among its
        // GridSDTVariables. Otherwise the result is null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid() {
            BaseGridNode component = GetParent<BaseGridNode>();
            if (component != null && component.GridSDTVariables.Contains(this))
                return component;
            return null;
        }

        // Returns null both when the reference is null and when the object it loads from the model
        // is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref) {
            KBObject sdtObj = null;
            if (objref != null)
                sdtObj = objref.Get(Instance.Model);
            return sdtObj as SDT;
        }

        // The error message carries Field, which identifies which node failed to find its main
        // action container. The overload then builds the name relative to that container.
        public string GetVariableSDT() {
            BaseDesignerNode mainContainer = this.GetMainActionContainer();
            if (mainContainer == null)
                throw new WebPanelDesignerException(String.Format(Resources._COULDNOT_GET_MAINACTIONCONTAINER, Field));
            return GetVariableSDT(mainContainer);
        }
    }
}
