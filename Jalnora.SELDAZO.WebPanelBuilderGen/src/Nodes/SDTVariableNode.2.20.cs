/*
 * Builds the web form markup for a designer node that shows one field of an SDT as a variable. The
 * class attributes declare the controls, variables and methods that belong to each instance of the
 * node. GetWebForm and GetAbstractWebForm both check whether the parent is a GridColumnsNode and
 * then take either a grid path or an attributes-section path. On the concrete path, a property
 * dictionary is built first, form-specific entries are added next, and the result is passed to a
 * WebForm helper. The remaining private helpers resolve the SDT item and its based-on type, and
 * choose default theme classes from the field's type, control info and where the node sits in the
 * tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name pattern below contains {InternalName}, so each generated control, variable or
    // method name is tied to this node's internal name, and two nodes with different internal
    // names get different names.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]  // For required stile
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.FORM_OnLoadControls, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.VARIABLE_RULE, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Private methods

        // Resolves the SDT from the "SDT" property and looks up the item at the "FieldSpecifier"
        // path. Returns null when the SDT cannot be resolved or no field specifier is set.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                return (SDTItem)sdt.GetItemByPath(properties.GetPropertyValue<string>("FieldSpecifier"));

            return null;
        }

        // Returns true only when the based-on object is a Domain or an Attribute whose type is
        // BLOB_EXTENSION. A null reference, an unresolved key or any other kind of object gives
        // false.
        private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;
            KBObject kbobject = model.Objects.Get(basedOnRef.Key);

            if (kbobject == null)
                return false;

            if (kbobject is Domain)
            {
                if (((Domain)kbobject).Type == eDBType.BLOB_EXTENSION)
                    return true;
            }

            if (kbobject is Attribute)
            {
                if (((Attribute)kbobject).Type == eDBType.BLOB_EXTENSION)
                    return true;
            }

            return false;
        }

        // Works like IsImageVariable, but the test is for DATE or DATETIME, so a DATETIME domain
        // counts as a date variable.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
                return false;
            KBObject kbobject = model.Objects.Get(basedOnRef.Key);

            if (kbobject == null)
                return false;

            if (kbobject is Domain)
            {
                if (((Domain)kbobject).Type == eDBType.DATE || ((Domain)kbobject).Type == eDBType.DATETIME)
                    return true;
            }

            if (kbobject is Attribute)
            {
                if (((Attribute)kbobject).Type == eDBType.DATE || ((Attribute)kbobject).Type == eDBType.DATETIME)
                    return true;
            }

            return false;
        }

        #endregion

        #region Internal methods

        // The date and datetime checks come before the control-info check. A DATE field shown as a
        // check box therefore gets dateTheme, not checkBoxTheme. The themed branches return a
        // ClassType, while the fallback returns defaultTheme as a plain string, which is why the
        // return type is Object.
        internal Object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetItemByPath(this.FieldSpecifier);

            if (sdtItem.Type == Jalnora.Genexus.Common.eDBType.DATE)
                return new ClassType(model, dateTheme);

            if (sdtItem.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);

            if (this.IsControlInfo(LanviRaControlType_Enum.RADIOBUTTON) || this.IsControlInfo(LanviRaControlType_Enum.CHECKBOX))
                return new ClassType(model, checkBoxTheme);

            return defaultTheme;
        }

        #endregion

        #region Private methods
        // The checks run in a fixed order. A grid-column web form always gives "Label", even
        // inside filters. Filters come next, then attribute sections whose parent is a grid or a
        // multiple selection, and the rest get the transaction style. The "_Block" suffix is added
        // only when DescriptionLayout is exactly "Top". For example, a "Top" description in a
        // plain attributes section gives "TextBlock_TrnAttDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            KBModel model = Services.Language.KBModel;
            if (base.GetParent<WebFormNode>().KnowledgebasePartTypeId == WebFormGenerators_Enum.GridColumn)
            {
                return new ClassType(model, "Label");
            }
            if (base.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            AttributesNode parent = base.GetParent<AttributesNode>();
            if ((parent != null) && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
            {
                return new ClassType(model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            return new ClassType(model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
        }
        #endregion

        #region IWebFormGenerator Members

        public string GenerateWebDescription
        {
            get
            {
                // A missing DescriptionTheme becomes an empty class string, not null.
                string inlineTheme = (this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty;
                // The required-symbol tag is nested inside the description only when the field is
                // editable and required. A read-only required field shows no marker.
                return Layout.Tags.Tag.CreateInline(string.Format(LanviRa.Templates.CommonTemplateResources.TextBlockDescriptionTag, this.InternalName), inlineTheme, this.Description, (!this.Readonly && this.Required ? String.Format(LanviRa.Templates.CommonTemplateResources.TextBlockRequiredTag, this.InternalName, this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol) : String.Empty));
            }
        }


        // A grid column is rendered as one GridVariable tag whose title gets " *" when the field
        // is editable and required. Everywhere else the output is the optional left text, then the
        // variable, then the optional right text, joined in that order.
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string theme;

            StringBuilder tagGenerated = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out theme);
                // Runs after the base properties are built, so its indexer assignments overwrite
                // any entries of the same name set earlier by control info.
                AppendWebFormSpecificProperties(properties);
                tagGenerated.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableSDT(), theme, this.Description + (!this.Readonly && this.Required ? " *" : ""), this.Visible, null, properties));
                return tagGenerated.ToString();
            }

            GetPropertiesForAttributesSectionVariable(out properties, out theme);
            AppendWebFormSpecificProperties(properties);

            // Left and right texts are emitted only when non-empty. A missing theme becomes an
            // empty class string.
            if (!string.IsNullOrEmpty(this.LeftText))
            {
                string themeLeftText = (this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty;
                tagGenerated.Append(string.Format(LanviRa.Templates.CommonTemplateResources.TextBlockLeftTextTag, this.InternalName, themeLeftText, this.LeftText));
            }

            tagGenerated.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableSDT(), theme, null, properties));

            if (!string.IsNullOrEmpty(this.RightText))
            {
                string themeRightText = (this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty;
                tagGenerated.Append(string.Format(LanviRa.Templates.CommonTemplateResources.TextBlockRightTextTag, this.InternalName, themeRightText, this.RightText));
            }
            return tagGenerated.ToString();
        }

        // The invite message and the line limit apply only to editable controls, while the tooltip
        // is added even when the control is read-only. For example, MaxNumbersOfLines = 0 adds no
        // line-limit entry. "title" uses Add, which throws on a duplicate key, so no earlier step
        // may have set it.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // Quotes in the message are passed through ParseQuotesInText before the text goes into
            // the markup property.
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            if (!this.Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
        }
        // Builds the property set for a variable outside a grid. Width and height are sent only
        // when AutoResize is off and each value is non-empty. Control-info properties are merged
        // last, after all the fixed keys.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();

            properties.Add("ReadOnly", this.Readonly);

            properties.Add("AutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", this.FieldSpecifier);

            properties.Add("ControlName", this.GetVariableSDT());

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }

            // Stores the format as its enum member name. Enum.GetName gives null for a value that
            // is not a defined member.
            properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), Format));

            // ControlInfo is an optional child. Without it, no control-type properties are added.
            ControlInfoNode controlInfoNode = base.GetChild("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            themeStr = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
        }

        // Same shape as the attributes-section builder, but uses the column-specific keys
        // ColReadOnly, ColAutoResize and ColWidth. It also takes the field path from
        // GetFieldSpecifier() instead of the FieldSpecifier property, and adds ReturnOnClick.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode controlInfoNode;
            properties = new Dictionary<string, object>();

            properties.Add("ColReadOnly", this.Readonly);
            properties.Add("ColAutoResize", this.AutoResize);

            properties.Add("FieldSpecifier", this.GetFieldSpecifier());

            properties.Add("ControlName", this.GetVariableSDT());

            // Height keeps the plain "Height" key here, unlike width, and like width it is skipped
            // when AutoResize is on.
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            // Theme
            themeStr = (this.Theme != null) ? this.Theme.ToString() : string.Empty;

            properties.Add("ReturnOnClick", ReturnOnClick);

            // Control-info properties are added after ReturnOnClick.
            if ((controlInfoNode = base.GetChild("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // Uses the same parent test as GetWebForm. labelPosition and labelWidth are used only on
        // the attributes-section path, and the grid form ignores them.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.Parent is GridColumnsNode)
                return this.GetAbstractWebFormForGrid();

            return this.GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }

        // Forwards null for both the label position and the label width, so the attributes-section
        // form gets no explicit label settings.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return this.GetAbstractWebForm(webFormPart, null, null);
        }

        #endregion
    }
}
