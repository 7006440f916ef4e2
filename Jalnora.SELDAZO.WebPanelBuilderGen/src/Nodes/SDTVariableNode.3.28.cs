/*
 * Builds the web form markup for a node bound to one field of an SDT variable, in a concrete form
 * (GetWebForm) and an abstract layout form (GetAbstractWebForm). Both entry points first test
 * whether the node sits under a GridColumnsNode and pick a grid or attribute-section property
 * builder. The builder fills a new dictionary and returns the theme class as a string, with null
 * giving an empty string. An append helper then adds invite message, line count, tooltip, alt text
 * and date-picker keys before WebForm or WebLayoutHelper renders the control. The field is found
 * in the SDT by matching its item Name to FieldSpecifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Sections;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Helpers.Modules;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNodes;
using Jalnora.SELDAZO.ObjectDesigner.QuickAccess;
using Artech.Genexus.Common.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributesLayoutHelpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes declare the controls and variables the node owns,
	// each named from a pattern holding {InternalName}. The same prefixes appear in names
	// formatted below, such as TextBlock_var_ and TextBlock_var_Required_, so renaming one side
	// alone would make the two disagree.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible,
        "TextBlock_var_Required_{InternalName}",
        true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible,
        "RunTimeSelector_TextBlock_{InternalName}",
        true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible,"{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
        ICustomizableColumn
    {
        // Returns true only when the reference resolves to a Domain whose BaseType is DATETIME or
        // DATE, or to an Attribute whose Type is DATETIME or DATE. A null reference, or any other
        // kind of object, gives false.
        private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
        {
            KBObject dataTypeObject = null;
            if(basedOnRef != null)
            {
                // If the lookup yields null, every is test below fails and the method returns
                // false.
                dataTypeObject = model.Objects.Get(basedOnRef.Reference);
                if(dataTypeObject is Domain && ((Domain)dataTypeObject).BaseType == eDBType.DATETIME)
                    return true;
                if(dataTypeObject is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)dataTypeObject).Type == eDBType.DATETIME)
                    return true;
                if(dataTypeObject is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)dataTypeObject).Type == eDBType.DATE)
                    return true;
                if(dataTypeObject is Domain && ((Domain)dataTypeObject).BaseType == eDBType.DATE)
                    return true;
            }
            return false;
        }

        // Precedence runs from the SDT field's data type to the control type to the default. A
        // DATETIME field gives dateTimeTheme and a DATE field gives dateTheme. Otherwise a
        // CheckBox or WizBoolean control gives checkBoxTheme. The result is either a ClassType or
        // the raw defaultTheme string, so callers must accept both.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            if (this.SDT != null)
            {
                // A field that is not found, or whose type is neither DATE nor DATETIME, falls
                // through to the control-type checks.
                SDTItem item = this.GetSDTFromReference(this.SDT).Get<SDTItem>(p => p.Name == this.FieldSpecifier);
                if (item != null)
                {
                    if (item.BasedOnDataType == eDBType.DATETIME)
                        return new ClassType(model, dateTimeTheme);
                    else if (item.BasedOnDataType == eDBType.DATE)
                        return new ClassType(model, dateTheme);
                }
            }
            if(IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);
            if (IsControlInfo(LanviRaControlType_Enum.WizBoolean))
                return new ClassType(model, checkBoxTheme);
            

            return defaultTheme;
        }

        // Picks the description class from where the node sits. Under a FiltersNode it is
        // TextBlock_FilterDesc; in a MetadataTable layout it is Label. Under a
        // MultipleSelectionNode, or a BaseGridNode with no Theme, it is TextBlock_BoxTitle;
        // anything else gets TextBlock_TrnAttDesc. Every case except Label gets the suffix _Block
        // when DescriptionLayout is "Top", compared ignoring case, so "top" gives
        // TextBlock_TrnAttDesc_Block.
        private ClassType GetDefaultDescriptionThemeValue()
        {
            if (!IsInsideParentType<FiltersNode>())
            {
                AttributesNode parentNode = GetParent<AttributesNode>();
                // Requires a LayoutSectionNode ancestor, since the result is dereferenced.
                if (GetParent<LayoutSectionNode>().LayoutType == WebFormNodes.LayoutType_Enum.MetadataTable)
                    return new ClassType(QuickAccessHelper.Model(this), "Label");

                // A null parentNode fails both type tests and falls to TextBlock_TrnAttDesc.
                if (parentNode is MultipleSelectionNode || (parentNode is BaseGridNode
                    && parentNode.Theme == null))
                    return new ClassType(QuickAccessHelper.Model(this), string.Format("TextBlock_BoxTitle{0}",
                        DescriptionLayout.EqualsIC("Top") ? "_Block" : ""));
                else
                    return new ClassType(QuickAccessHelper.Model(this), string.Format("TextBlock_TrnAttDesc{0}",
                        DescriptionLayout.EqualsIC("Top") ? "_Block" : ""));
            }
            else
                return new ClassType(QuickAccessHelper.Model(this), string.Format("TextBlock_FilterDesc{0}",
                    DescriptionLayout.EqualsIC("Top") ? "_Block" : ""));
        }

        public string GenerateWebDescription
        {
            get
            {
                // Emits the label text block, then a second block with RequiredSymbol only when
                // the field is editable and required. A read-only required field shows no symbol.
                return WebForm.TextBlock(string.Format("TextBlock_var_{0}", this.GetControlName()), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description) +
                    ((!Readonly && Required) ?
                        WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", GetControlName()), RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty, RequiredSymbol) : string.Empty);
            }
        }

        // Inside grid columns, it returns a single GridVariable whose title gets " *" when the
        // field is editable and required, so Description "Name" becomes "Name *". Elsewhere it
        // concatenates the left text, the variable and the right text in that order, and skips a
        // side text when it is empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;

            if (IsInsideParentType<GridColumnsNode>())
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                // The extra keys are added after the builder runs. Indexer writes replace any
                // value already stored, but "title" is inserted with Add, which throws if
                // ControlInfo already put that key in.
                AppendWebFormSpecificProperties(properties);
                return WebForm.GridVariable(GetVariableSDT(), themeStr,
                    string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
                    Visible, null, properties);
            }

            StringBuilder webForm = new StringBuilder();

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);

            if (!string.IsNullOrEmpty(LeftText))
                webForm.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", GetControlName()), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

            webForm.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

            if (!string.IsNullOrEmpty(RightText))
                webForm.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", GetControlName()), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

            return webForm.ToString();
        }

        // The invite message and the line limit apply only to editable fields. A MaxNumbersOfLines
        // of zero or less leaves the key unset. Quotes in the invite message and tooltip go
        // through ParseQuotesInText before they are stored.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        }

        // Builds the attribute-section keys ReadOnly, AutoResize, FieldSpecifier and ControlName.
        // GxWidth and GxHeight are added only when AutoResize is off and the value is non-empty.
        // GxFormat is the Format enum member name passed through L10N.StrFormat.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode ControlInfo;

            properties = new Dictionary<string,object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.FieldSpecifier);
            properties.Add("ControlName", this.GetControlName("Variable"));
            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }
            properties.Add("GxFormat", L10N.StrFormat(Enum.GetName(typeof(Format_Enum), Format)));

            // A ControlInfo child, when present, receives the same dictionary after the base keys
            // are in place.
            if ((ControlInfo = GetNode("ControlInfo") as ControlInfoNode) != null)
            {
                ControlInfo.GetControlInfoProperties(properties);

            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // Differs from the attribute-section builder in several ways: keys carry a Col prefix, the
        // field comes from GetFieldSpecifier(), and the height key is plain "Height". It also adds
        // ReturnOnClick and adds no GxFormat.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            ControlInfoNode ControlInfo;

            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", this.AutoResize);
            properties.Add("FieldSpecifier", this.GetFieldSpecifier());
            properties.Add("ControlName", this.GetControlName("Variable"));

            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            if ((ControlInfo = GetNode("ControlInfo") as ControlInfoNode) != null)
            {
                ControlInfo.GetControlInfoProperties(properties);                
            }

            themeStr = Theme != null ? Theme.ToString() : string.Empty;
        }

        // Uses the same GridColumnsNode test as GetWebForm, so the two outputs always agree on
        // grid versus section layout.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (IsInsideParentType<GridColumnsNode>())
                return GetAbstractWebFormForGrid();
            else
                return GetAbstractWebFormForAttributesSection();
        }

        private string GetAbstractWebFormForAttributesSection()
        {
            Dictionary<string, object> properties;
            String themeStr;
            String name;
            String description;

            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendAbstractSpecificProperties(properties);


            // Required adds the Attribute_Required class without checking Readonly. For example,
            // theme "Attribute" gives "Attribute Attribute_Required".
            name = themeStr + (Required ? " Attribute_Required" : "");
            description = Description;

            return WebLayoutHelper.Variable(GetVariableSDT(), name, description, null, properties);
        }

        // Unlike the web form variant, the invite message is stored under "inviteMessage" without
        // quote parsing.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            // The inline label is suppressed when there is no description or when WebFormHelper
            // reports that a separate description control is generated.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));


            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            this.AppendDatePickerProperties(properties);
        }

        // Builds the grid cell from the grid property builder, but does not call
        // AppendAbstractSpecificProperties, so it sets no labelPosition or MaxTextNumberLines.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            String themeStr;
            String description;

            GetPropertiesForGridVariable(out properties, out themeStr);

            // Requires a GridNode ancestor. The responsive classes are computed from that grid's
            // visible children and the four Show flags, with a leading space so they can be
            // appended to other classes.
            properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetVisibleChildren(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            properties["ColVisible"] = Visible;

            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title",WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            AppendDatePickerProperties(properties);
            // As in the concrete grid title, " *" is added only when the field is editable and
            // required.
            description = Description + ((!Readonly && Required) ? " *" : "");

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, description, null, properties);
        }

        // When the SDT field is based on a date or datetime domain or attribute and DatePicker is
        // off, it stores USE_DATEPICKER false. Otherwise it stores FLAT_DATEPICKER with
        // DisplayFlat. The date test reads the item's BasedOn reference, not its BasedOnDataType
        // as GetDefaultThemeForItem does.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The item is dereferenced, so FieldSpecifier must name an existing field of the SDT.
            SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            if (item.BasedOn != null && IsDateVariable(item.BasedOn, this.FormDesignerPart.Model) && !DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
                    properties.Add("USE_DATEPICKER", false);
                else
                    properties.Add("USE_DATEPICKER", false);
            }
            else
            {
                if(!IsInsideParentType<GridColumnsNode>())
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                else
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);

            }
        }

        // Finds the field with the same Name match used for the default theme and types the given
        // variable from that SDT item.
        public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            SDTItem item = this.GetSDTFromReference(this.SDT).Get<SDTItem>(p => p.Name == this.FieldSpecifier);

            var.DefineBasedOnSDT(item);
        }
    }
}
