/*
 * Builds the designer output for one SDT-field variable, as a concrete web form (GetWebForm) and
 * as an abstract web form (GetAbstractWebForm). Both entry points take the grid-column path when
 * the parent is a GridColumnsNode and the attributes-section path otherwise. Each path first fills
 * a fresh property dictionary through GetPropertiesForGridVariable or
 * GetPropertiesForAttributesSectionVariable, where a ControlInfo child may add entries. A web-form
 * or abstract append step then adds its extras to that same dictionary before the markup helper is
 * called. The node also supplies default theme classes, the variables it declares, and its
 * enclosing grid when it is one of that grid's SDT variables.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Common.WebLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names "Variable" and "ColumnsFilterSection" declared here are the ones later passed to
    // GetChildControlName.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VariableOrControl, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VariableOrControl, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.VariableOrControl, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VariableOrControl, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.VariableOrControl, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
                                   INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        // Checks run in a fixed order: the SDT item's type comes first, so a DATE item shown as a
        // combo box still gets dateTheme. Only when no case matches is the plain defaultTheme
        // string returned rather than a ClassType, which is why the return type is object.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // The cast throws InvalidCastException when the field specifier resolves to something
            // other than an SDTItem.
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
            if (sdtItem.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);
            else if (sdtItem.Type == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);
            else if (IsControlInfo(LanviRaControlType_Enum.Attribute))
                return new ClassType(model, checkBoxTheme);
            else if (IsControlInfo(LanviRaControlType_Enum.ComboBox))
                return new ClassType(model, checkBoxTheme);
            return defaultTheme;
        }

        // Picks the description text block class, with the first matching rule winning: React
        // output, then filters, then attributes inside a grid or multiple selection, then the
        // transaction default.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // React output gets "Label" whatever DescriptionLayout holds, so the "_Block" suffix
            // below never applies to it.
            if (GuxControlFactory.Instance.GetCodeType(Instance.RootNode as WebFormNode) == WebFormGenerators_Enum.React)
                return new ClassType(Instance.Model, "Label");
            // The "Top" check is an ordinal, case-sensitive substring test. For example,
            // DescriptionLayout "Top" inside a FiltersNode gives "TextBlock_FilterDesc_Block", and
            // "Left" gives "TextBlock_FilterDesc".
            if (IsInsideParentType<FiltersNode>())
                return new ClassType(Instance.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));

            // An AttributesNode whose parent is neither grid kind falls through to the TrnAttDesc
            // default.
            var attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null)
            {
                if (attributesNode.Parent is BaseGridNode)
                    return new ClassType(Instance.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
                if (attributesNode.Parent is MultipleSelectionNode)
                    return new ClassType(Instance.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
            }
            return new ClassType(Instance.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.Contains("Top") ? "_Block" : ""));
        }

        /// <summary>
        /// Returns the control for the Web Description.
        /// </summary>
        public string GenerateWebDescription
        {
            get
            {
                // The required-symbol block is appended only when the field is editable and
                // required. A null theme becomes an empty class string rather than throwing.
                return WebForm.Text(
                    string.Format("TextBlock_var_{0}", WebControlName),
                    (DescriptionTheme is null ? string.Empty : DescriptionTheme.ToString()),
                    Description) + (!Readonly && Required ? WebForm.Text(string.Format("TextBlock_var_Required_{0}", WebControlName), (RequiredSymbolTheme is null ? string.Empty : RequiredSymbolTheme.ToString()), RequiredSymbol) : string.Empty);
            }
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;

            // A grid column is emitted as one GridVariable whose title carries the required
            // marker. For example, Description "Name" that is required and not read-only becomes
            // "Name *".
            if (Parent is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                return WebForm.GridVariable(GetVariableSDT(), themeStr, (string.Format("{0}{1}", Description, !Readonly && Required ? " *" : "")), Visible, webControlInfo: null, controlProperties: properties);
            }
            else
            {
                // Outside a grid, the output is the optional left text, then the variable, then
                // the optional right text, concatenated in that order. Each text block is skipped
                // when its text is null or empty.
                System.Text.StringBuilder strFormatted = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(LeftText))
                    strFormatted.Append(WebForm.Text(string.Format("{0}_var_LeftText", WebControlName), LeftTextTheme is null ? string.Empty : LeftTextTheme.ToString(), LeftText));
                Dictionary<string, object> propertiescontrol;
                string controlthemeStr;
                GetPropertiesForAttributesSectionVariable(out propertiescontrol, out controlthemeStr);
                AppendWebFormSpecificProperties(propertiescontrol);
                strFormatted.Append(WebForm.Variable(GetVariableSDT(), controlthemeStr, webControlInfo: null, controlProperties: propertiescontrol));
                if (!string.IsNullOrEmpty(RightText))
                    strFormatted.Append(WebForm.Text(string.Format("{0}_var_RightText", WebControlName), RightTextTheme is null ? string.Empty : RightTextTheme.ToString(), RightText));
                return strFormatted.ToString();
            }
        }

        // The indexer writes for invitemsg and MaxTextNumberLines overwrite any earlier value. The
        // "title" entry uses Add, which throws ArgumentException if the key is already present,
        // for instance from the ControlInfo child. The invite message and line limit apply only to
        // editable fields, while the tooltip applies always.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        }
        // Both outputs are fresh dictionaries, so callers can mutate them freely before rendering.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode controlInfo;

            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetChildControlName("Variable"));

            // With AutoResize on, width and height are left out entirely. Each one is also skipped
            // when its string is empty.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }
            // Format is converted to the enum's underlying integral type, so the value is stored
            // as a number rather than as the enum member.
            properties.Add("GxFormat", Convert.ChangeType(Format, Enum.GetUnderlyingType(typeof(Format_Enum))));

            // The ControlInfo child receives the dictionary after the base keys are in place.
            if ((controlInfo = GetChildByType("ControlInfo") as ControlInfoNode) != null)
                controlInfo.GetControlInfoProperties(properties);

            // A non-null Theme is turned into its string form by concatenating it with an empty
            // string.
            themeStr = (Theme is null ? string.Empty : "" + Theme);
        }

        // Grid columns use "Col"-prefixed keys (ColReadOnly, ColAutoResize, ColWidth), but height
        // is stored as plain "Height". FieldSpecifier comes from GetFieldSpecifier() instead of
        // the property, and ReturnOnClick is added only on this path.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {

            ControlInfoNode controlInfo;

            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetChildControlName("Variable"));

            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }

            themeStr = (Theme is null ? string.Empty : "" + Theme);

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            if ((controlInfo = GetChildByType("ControlInfo") as ControlInfoNode) != null)
                controlInfo.GetControlInfoProperties(properties);
        }

        /// <summary>
        /// Returns the abstract WebForm for the node.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // This is the same parent test as in GetWebForm, so the concrete and abstract forms
            // always take matching paths.
            if (Parent is GridColumnsNode)
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection();
        }

        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> controlProperties;
            string themeStr;

            string styleClass;
            GetPropertiesForAttributesSectionVariable(out controlProperties, out themeStr);
            // The required class is added even for read-only fields, unlike the " *" marker
            // elsewhere. For example, theme "Attribute" gives "Attribute Attribute_Required", and
            // an empty theme gives " Attribute_Required".
            if (Required)
                styleClass = themeStr + " Attribute_Required";
            else
                styleClass = themeStr;

            AppendAbstractSpecificProperties(controlProperties);

            return WebLayoutHelper.Variable(GetVariableSDT(), styleClass, Description, webControlInfo: null, controlProperties: controlProperties);
        }

        // Unlike the web-form variant, the invite message is stored raw under "inviteMessage"
        // rather than quote-parsed under "invitemsg". This step also hides the built-in label and
        // adds alternate text.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            // The label is suppressed either when there is no description or when the description
            // is generated as a separate control, which avoids showing it twice.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
        }

        // The grid path adds responsive column classes and visibility, but it sets no
        // MaxTextNumberLines or labelPosition.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> controlProperties;
            string themeStr;

            GetPropertiesForGridVariable(out controlProperties, out themeStr);

            // The class list is prefixed with a space so it can be appended to an existing class
            // string.
            controlProperties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>()
                , this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            controlProperties["ColVisible"] = Visible;

            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                controlProperties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            if (!string.IsNullOrEmpty(Tooltip))
                controlProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                controlProperties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, controlProperties);
        }

        // The SDT item is resolved the same way as in GetDefaultThemeForItem, and the variable's
        // definition is copied from it.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
            var.InitializeFromSDTItem(sdtItem);
        }

        // This is a lazy iterator, so none of the variables is built until the result is
        // enumerated. It yields three or four variables: the visibility variable only when
        // NeedsIsVisibleVariable is true, then the SDT variable, the selection summary and the
        // grid key.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (NeedsIsVisibleVariable())
                yield return new FormVariable(this, varParts.GetDefaultVariableGrid(NameIsVisibleVariable, GetIsVisibleValueVariables(this, varParts)));

            yield return new FormVariable(this, VariableSDT);

            var selectionSummaryVar = new FormVariable(this, VariableSelectionSummary);
            // The selection summary is marked for encoding and given plain-text format.
            selectionSummaryVar.Variable.GXProps.Add(Properties.Resources.VariableEncode, true);
            selectionSummaryVar.Variable.GXProps.Add(Properties.Resources.VariableFormat, ((int)Format_Enum.PlainText).ToString());
            yield return selectionSummaryVar;

            var gridKeyVar = varParts.GetDefaultVariableGrid(NameGridKeySDT, false);
            gridKeyVar.GXProps.Add(Properties.Resources.VariableFormat, ((int)Format_Enum.PlainText).ToString());
            yield return new FormVariable(this, gridKeyVar);
        }

        // This is true only when the node sits inside a GridNode that allows runtime column
        // selection and has conditional column visibility.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode == null)
                return false;
            if (!gridNode.AllowRuntimeColumnSelection)
                return false;
            return gridNode.HasConditionalColumnVisibility;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetChildControlName("ColumnsFilterSection");
        }

        // This returns null when the node is nested inside a grid but is not listed in that grid's
        // GridSDTVariables.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            var baseGridNode = GetParent<BaseGridNode>();
            if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
                return baseGridNode;

            return null;
        }
    }
}
