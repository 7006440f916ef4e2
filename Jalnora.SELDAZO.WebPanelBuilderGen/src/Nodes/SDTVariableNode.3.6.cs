/*
 * Builds the web form markup for a designer node that shows one item of an SDT as a variable,
 * either as a grid column or as a control in an attributes section, and picks its default themes.
 * GetWebForm and GetAbstractWebForm both branch on whether the node sits under a GridColumnsNode.
 * Each GetWebForm path first fills a property dictionary from the node's own settings and any
 * ControlInfo child, then adds the invite message, line limit and tooltip, and hands the result to
 * the WebForm helpers. The theme helpers inspect the SDT item's data type, the based-on object's
 * type or the node's position in the tree to choose a class name. The class attributes declare the
 * controls, variables and methods the node owns as name templates keyed on InternalName.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Helpers.WebPanel;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interaction;
using Jalnora.SELDAZO.Common.Parsers.ObjectNames;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template replaces {InternalName} with the node's InternalName. The Label,
    // RequiredTextBlock, LeftText and RightText templates produce the same control names that
    // GenerateWebDescription and GetWebForm build by hand, so any change to a template has to be
    // matched in those methods.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "GridKey_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "Table_Container_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "{InternalName}_GridSettingsContainer", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "{InternalName}_ColumnsFilterSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "TextBlock_var_Required_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_DynamicComboValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboCategoryValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_DynamicComboCategoryValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_DynamicComboValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "S_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "SelectionSummary_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZODynamicComboSourceDPItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_SourceDPItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "TextBlock_var_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "{InternalName}_var_LeftText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "IsVisibleSDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "SDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Iterator", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_Iterator", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MatchCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public_Variable, "{InternalName}_MatchCount", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "{InternalName}_var_ContextHelpImage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LanviRa_Web_Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public_Control, "{InternalName}_var_RightText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameDescription = "Name")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Public_Method, "'{InternalName}_SetValues'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public_Method, "&{InternalName}.CreateItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Reads the SDT reference and the "FieldSpecifier" path from the given property bag, not
        // from this node's own properties. It returns null when the SDT cannot be resolved or the
        // specifier is missing; otherwise it returns whatever GetItemInDescendency finds for that
        // path.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                return sdt.GetItemInDescendency(properties.GetPropertyValue<string>("FieldSpecifier"));
            return null;
        }

        // Looks up the based-on object in the model by its GUID. The result is true only when that
        // object is a Domain or an Attribute whose type is IMAGE. A null reference, or a GUID that
        // matches no object, gives false.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;
            KBObject controlObject = model.Objects.Get(basedOnRef.KBObjectReference.Guid);
            return controlObject != null && (controlObject is Domain && (controlObject as Domain).Type == eDBType.IMAGE ||
                controlObject is Jalnora.Genexus.Common.Objects.Attribute && (controlObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE);
        }

        // Same lookup as IsImageVariable, but it accepts DATE or DATETIME on a Domain or an
        // Attribute. A null reference or a missing object gives false.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;
            KBObject controlObject = model.Objects.Get(basedOnRef.KBObjectReference.Guid);
            return controlObject != null && (controlObject is Domain && ((controlObject as Domain).Type == eDBType.DATE || (controlObject as Domain).Type == eDBType.DATETIME) ||
                controlObject is Jalnora.Genexus.Common.Objects.Attribute && ((controlObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATE || (controlObject as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.DATETIME));
        }

        // The return type is object because the specialised cases return a ClassType while the
        // fallback returns the defaultTheme string unchanged. The order of the checks matters: the
        // item's data type is tested before the control type, so a DATE item shown as a check box
        // still gets dateTheme. For example, a DATETIME item gives new ClassType(model,
        // dateTimeTheme). A RadioButton or CheckBox control on a non-date item gives
        // checkBoxTheme.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = this.GetSDTFromReference(SDT).GetItemInDescendency(this.FieldSpecifier);
            if (sdtItem.Type == eDBType.DATE)
                return new ClassType(model, dateTheme);
            else if (sdtItem.Type == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);
            else if (IsControlInfo(LanviRaControlType_Enum.RadioButton) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);
            return defaultTheme;
        }

        // The checks run in priority order and the first match wins. The Klever generator always
        // gives "Label". Otherwise a node inside a FiltersNode gets TextBlock_FilterDesc, a node
        // whose AttributesNode hangs under a grid or multiple selection gets TextBlock_BoxTitle,
        // and any other node gets TextBlock_TrnAttDesc. The "_Block" suffix is added only when
        // DescriptionLayout is "Top". For example, Top inside filters gives
        // "TextBlock_FilterDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if ((this.Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Klever)
                return new ClassType(Model, "Label");
            else if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout.Equals("Top") ? "_Block" : ""));
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout.Equals("Top") ? "_Block" : ""));
            return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout.Equals("Top") ? "_Block" : ""));
        }

        // Renders the description text block and then, only for an editable and required variable,
        // a second block with the required symbol. For InternalName "Customer" the control names
        // are "TextBlock_var_Customer" and "TextBlock_var_Required_Customer". A null theme is
        // passed as an empty string.
        public string GenerateWebDescription
        {
            get
            {
                return
                  string.Concat(WebForm.TextBlock("TextBlock_var_{InternalName}".Replace("{InternalName}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description), !Readonly && Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;
            // The `is` test is false when GetParent finds no BaseGridNode, because the result is
            // then null, so such nodes take the attributes-section path below.
            if (this.GetParent<BaseGridNode>() is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);
                // The column title is the description followed by " *" when the variable is
                // editable and required. For example, "Name" becomes "Name *". A read-only column
                // never gets the marker.
                return WebForm.GridVariable(this.GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), this.Visible, null, properties);
            }

            StringBuilder webForm = new StringBuilder();
            // The base properties are built first so that AppendWebFormSpecificProperties can
            // overwrite "invitemsg" and "MaxTextNumberLines" with the indexer. "title" is added
            // with Add, so it must not already be in the dictionary.
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);
            // A left text block is emitted before the variable and a right text block after it,
            // each only when its text is non-empty. The final order is therefore left text,
            // variable, right text.
            if (!string.IsNullOrEmpty(LeftText))
                webForm.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            webForm.Append(WebForm.Variable(this.GetVariableSDT(), themeStr, null, properties));
            if (!string.IsNullOrEmpty(RightText))
                webForm.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            return webForm.ToString();
        }

        // The invite message and the line limit apply only to editable controls, and they are set
        // through the indexer, so they replace any value that ControlInfo already supplied. A
        // MaxNumbersOfLines of zero or less is left out. The tooltip is added even for read-only
        // controls, with its quotes processed by ParseQuotesInText.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!(this.Readonly) && !(string.IsNullOrEmpty(InviteMessage)))
                properties["invitemsg"] = InviteMessage.ParseQuotesInText();

            if (!(this.Readonly) && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
                        
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip.ParseQuotesInText());

        }

        // Produces the attributes-section keys, such as "ReadOnly", "GxWidth" and "GxFormat",
        // together with the theme string. The grid variant uses different key names for the same
        // settings.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            ControlInfoNode controlInfo;
            properties.Add("ReadOnly", this.Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.GetControlName("Variable"));

            // With AutoResize on, any Width and Height values are ignored. With it off, each one
            // is added only when it is non-empty.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", Height);
            }

            // The TypeDescriptor converter for Format_Enum turns the current format into its text
            // form for "GxFormat".
            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

            // The ControlInfo child is found and assigned in one step. When present, it
            // contributes control-type-specific properties, and it receives the node's theme as a
            // string, which is empty when no theme is set.
            if ((controlInfo = this.GetChildNode("ControlInfo") as ControlInfoNode) != null)
            {
                Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
        }

        // Mirrors the attributes-section builder but uses column keys ("ColReadOnly",
        // "ColAutoResize", "ColWidth" and a plain "Height"). It takes FieldSpecifier from
        // GetFieldSpecifier() rather than the property and also adds "ReturnOnClick". Here the
        // theme string is computed before ControlInfo is applied, which does not change its value.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            ControlInfoNode controlInfo;
            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.GetFieldSpecifier());
            properties.Add("ControlName", this.GetControlName("Variable"));

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            themeStr = this.Theme != null ? this.Theme.ToString() : string.Empty;
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            // ControlInfo is applied last, so its helper sees all the column keys set above.
            if ((controlInfo = this.GetChildNode("ControlInfo") as ControlInfoNode) != null)
            {
               Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme != null ? this.Theme.ToString() : string.Empty);
            }
        }

        // Uses the same GridColumnsNode test as GetWebForm to choose between the grid and
        // attributes-section abstract forms. labelPosition and labelWidth reach only the
        // attributes-section path.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.GetParent<BaseGridNode>() is GridColumnsNode)
                return GetAbstractWebFormForGrid();

            return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }
    }
}
