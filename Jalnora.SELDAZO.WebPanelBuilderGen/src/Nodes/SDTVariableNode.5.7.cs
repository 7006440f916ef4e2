/*
 * Builds the web form markup and default theme classes for a designer node that shows one field of
 * an SDT as a variable on a web panel. The class attributes declare the names of the controls,
 * variables, methods and icons the node produces, each built from a template around InternalName.
 * GetWebForm chooses between two outputs: a grid column when the node sits under GridColumnsNode,
 * or else optional left text, the variable control and optional right text. Both outputs first
 * fill a property dictionary, then pass it through AppendWebFormSpecificProperties. Private
 * helpers resolve the SDT item or a based-on reference to its base data type, which picks the
 * theme class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Core.UI;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;

using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebPanel;

using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Framework.TypesProviders;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types;
using SELDAZO.Packages.Editors.UI.Dialogs;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.ControlInfoHelpers;


using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template replaces {InternalName} with the node's internal name. For example, "Customer"
    // gives the control "SDTVar_Customer" and the label "TextBlock_var_Customer".
    // GenerateWebDescription and GetWebForm hard-code some of these same patterns in string.Format
    // calls, so a change to a template here must be matched there.
    [ControlDef("Variable", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.BE, ControlVisibilityType_Enum.ANY, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ANY, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.ANY, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.ANY, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ANY, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ANY, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ANY, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.ANY, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.ANY, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.ANY, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.ANY, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ANY, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ACTION_OR_FUNCTION, MethodVisibilityType_Enum.ANY, "&{InternalName}.CreateItem", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
    {
        // Reads the SDT reference and FieldSpecifier from the given property bag, not from this
        // node's own properties. It returns null when the reference does not resolve to an SDT or
        // when FieldSpecifier is null.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
            {
                return sdt.GetItemByName(properties.GetPropertyValue<string>("FieldSpecifier"));
            }

            return null;
        }

        // The based-on reference's XML value is parsed as a GUID and looked up in the model;
        // Guid.Parse throws FormatException if that value is not a GUID. A null reference, a null
        // lookup result, or an object that is neither a Domain nor an Attribute all give false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            bool isImage;
            KBObject obj;

            if (basedOnRef != null)
            {
                obj = model.GetObject(Guid.Parse(basedOnRef.GetReferenceXmlValue()));

                if (obj is Jalnora.Genexus.Common.Objects.Domain)
                {
                    isImage = (obj as Jalnora.Genexus.Common.Objects.Domain).GetBaseDataType() == eDBType.IMAGE;
                }
                else if (obj is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    isImage = (obj as Jalnora.Genexus.Common.Objects.Attribute).GetBaseDataType() == eDBType.IMAGE;
                }
                else
                {
                    return false;
                }

                return isImage;
            }

            return false;
        }

        // Works like IsImageVariable, but both DATE and DATETIME base types count as a date.
        private bool IsDateVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            bool isDate;
            KBObject obj;

            if (basedOnRef != null)
            {
                obj = model.GetObject(Guid.Parse(basedOnRef.GetReferenceXmlValue()));

                if (obj is Jalnora.Genexus.Common.Objects.Domain)
                {
                    isDate = (obj as Jalnora.Genexus.Common.Objects.Domain).GetBaseDataType() == eDBType.DATE || (obj as Jalnora.Genexus.Common.Objects.Domain).GetBaseDataType() == eDBType.DATETIME;
                }
                else if (obj is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    isDate = (obj as Jalnora.Genexus.Common.Objects.Attribute).GetBaseDataType() == eDBType.DATE || (obj as Jalnora.Genexus.Common.Objects.Attribute).GetBaseDataType() == eDBType.DATETIME;
                }
                else
                {
                    return false;
                }

                return isDate;
            }

            return false;
        }

        // The result is a ClassType in the date, datetime and radio/checkbox cases, but the plain
        // defaultTheme string otherwise, so callers must accept either type. The checks run in
        // order, so a DATE item shown as a checkbox still gets dateTheme.
        internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
        {
            // Assumes the node's SDT reference resolves and FieldSpecifier names an existing item;
            // neither lookup result is checked for null before use.
            SDTItem sdtItem = GetSDTFromReference(SDT).GetItemByName(FieldSpecifier);
            if (sdtItem.GetBaseDataType() == eDBType.DATE)
                return new ClassType(model, dateTheme);

            if (sdtItem.GetBaseDataType() == eDBType.DATETIME)
                return new ClassType(model, dateTimeTheme);

            if (IsControlInfo(LanviRaControlType_Enum.RadioButton) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
                return new ClassType(model, checkBoxTheme);

            return defaultTheme;
        }

        // Picks the description class by placement. Abstract generation gives "Label". Inside a
        // FiltersNode it is "TextBlock_FilterDesc". Under an AttributesNode whose parent is a grid
        // or a multiple selection it is "TextBlock_BoxTitle". Anything else gets
        // "TextBlock_TrnAttDesc". A Top DescriptionLayout adds "_Block", so a filter with a Top
        // layout gets "TextBlock_FilterDesc_Block".
        private ClassType GetDefaultDescriptionThemeValue()
        {
            // The designed object is cast directly to WebFormNode, so this throws
            // InvalidCastException if the designer holds any other object type.
            if (((WebFormNode)GetDesigner().DesignedObject).GenerationType == WebFormGenerators_Enum.Abstract)
            {
                return new ClassType(Model, "Label");
            }
            else if (IsInsideParentType<FiltersNode>())
            {
                return new ClassType(Model, "TextBlock_FilterDesc" + (this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
            }
            else
            {
                AttributesNode nodeAttributesSectionParent = GetParent<AttributesNode>();
                // Only the direct parent of the nearest AttributesNode ancestor is checked. A grid
                // further up the tree does not select the box title class.
                if (nodeAttributesSectionParent != null && (nodeAttributesSectionParent.Parent is BaseGridNode || nodeAttributesSectionParent.Parent is MultipleSelectionNode))
                {
                    return new ClassType(Model, "TextBlock_BoxTitle" + (this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
                }
            }
            return new ClassType(Model, "TextBlock_TrnAttDesc" + (this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
        }

        public string GenerateWebDescription
        {
            get
            {
                // The required symbol gets its own text block, emitted only when the field is
                // editable and required. Otherwise an empty string is appended after the
                // description block.
                string useRequiredStar = !this.Readonly && Required ? WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), (this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty), RequiredSymbol) : string.Empty;
                return WebForm.TextBlock(string.Format("TextBlock_var_{0}", InternalName), (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty), Description) + useRequiredStar;
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> properties;
            string themeStr;
            // In a grid column, the required mark is not a separate text block. It is appended to
            // the column title as " *", so Description "Name" on a required, editable field gives
            // the title "Name *".
            if (Parent is GridColumnsNode)
            {
                GetPropertiesForGridVariable(out properties, out themeStr);
                AppendWebFormSpecificProperties(properties);

                return WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !this.Readonly && this.Required ? " *" : string.Empty), Visible, null, properties);
            }

            StringBuilder strBuilder = new StringBuilder();

            // The order of the appends below sets the rendered order. Left text comes first, then
            // the variable, then right text, and each text block is skipped when its text is null
            // or empty.
            GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
            AppendWebFormSpecificProperties(properties);

            if (!string.IsNullOrEmpty(LeftText))
            {
                strBuilder.Append(WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty), LeftText));
            }

            strBuilder.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

            if (!string.IsNullOrEmpty(RightText))
            {
                strBuilder.Append(WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty), RightText));
            }

            return strBuilder.ToString();
        }

        // Runs after the base properties are built, so invitemsg and MaxTextNumberLines are set
        // through the indexer and replace any value already present. "title" uses Add, which
        // throws ArgumentException if the key already exists, so nothing earlier in the chain may
        // set it.
        private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
        {
            // Read-only fields skip both the invite message and the line limit. The tooltip below
            // applies whether or not the field is read-only.
            if (!this.Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }

            // A MaxNumbersOfLines of zero or less leaves the line limit out entirely.
            if (!this.Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
        }

        // Builds the base dictionary shared with the grid path's AppendWebFormSpecificProperties
        // step. The keys ReadOnly, AutoResize, FieldSpecifier, ControlName and GxFormat are always
        // present. themeStr is the node's Theme as text, or empty when it is null.
        private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            properties = new Dictionary<string, object>();
            properties.Add("ReadOnly", Readonly);
            properties.Add("AutoResize", AutoResize);
            properties.Add("FieldSpecifier", FieldSpecifier);
            properties.Add("ControlName", GetControlName("Variable"));
            // Explicit sizes are written only when AutoResize is off, and an empty Width or Height
            // is left out rather than written as an empty value.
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

            // Format is turned into text through the type converter registered for Format_Enum, so
            // the web form gets the converter's string form rather than the raw enum value.
            properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));
            themeStr = (this.Theme != null ? this.Theme.ToString() : string.Empty);
            // A ControlInfo child, when present, lets ControlInfoPropertiesHelper extend the
            // dictionary using the theme string. It runs after all base keys are set, so any key
            // it adds must not clash with those already added through Add.
            ControlInfoNode ctrlInfo = FindChild("ControlInfo") as ControlInfoNode;

            if (ctrlInfo != null)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(ctrlInfo, properties, themeStr);
            }
        }
    }
}
