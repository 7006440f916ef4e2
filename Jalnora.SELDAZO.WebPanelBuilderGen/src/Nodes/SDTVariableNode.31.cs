/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer.
 * The defaults come from the node's place in the node tree, the designer settings, the referenced
 * SDT and its fields, and the object a field is based on. GetDefaultValue switches on the property
 * name, fills the out value and returns whether a default was produced; any name it does not
 * handle throws. Several cases read other properties through the passed property bag, so defaults
 * can chain from one property to another. The class attributes declare the internal controls,
 * variables and methods the node owns, each named from a pattern on its internal name.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Theming;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Theming.Definitions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Theming.DesignerHelpers;
using Jalnora.SELDAZO.Common.Extensibility;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.FullMasterPage;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Languages;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ViewDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensibility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.TemplateManager;
using AttributesNode = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributesNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each pattern is expanded with the node's internal name; for a node named Qty the label
    // control becomes TextBlock_var_Qty and the row selection variable S_Qty.
    [ControlDef("Variable", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Variable, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]
    [ControlDef("RightText", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
        IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
        IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns true when value holds a default to use and false when the property has no
        // default here; the value is read from properties or from this node, depending on the
        // case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    // The check compares the exact runtime type, so a subclass of GridColumnsNode
                    // does not take this branch.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        // Resolves the field through the node's SDT reference and its
                        // FieldSpecifier path; only a field typed BITMAP gets the image grid
                        // class, and a null lookup falls back to Attribute_Grid.
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem std = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetItemByInternalPathName(FieldSpecifier);
                        if (std != null && std.Type == Jalnora.Genexus.Common.eDBType.BITMAP)
                            value = new ClassType(Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(Model, "Attribute_Grid");
                        return true;
                    }
                    // Outside a grid column list, an AttributesNode ancestor that sits directly
                    // under a grid or a multiple selection node makes the field use the boxed
                    // attribute class.
                    AttributesNode parentNode = base.GetParent<AttributesNode>();
                    if (parentNode != null &&
                        (parentNode.Parent is BaseGridNode || parentNode.Parent is MultipleSelectionNode))
                    {
                        value = new ClassType(Model, "Attribute_Box");
                        return true;
                    }
                    // In every other position the theme is chosen by GetDefaultThemeForItem from
                    // the four candidate classes passed.
                    value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;
                case "RequiredSymbol":
                    // The required symbol and its theme come from the designer's
                    // WebPanelDesignerSettings; a null setting reports no default.
                    WebPanelDesignerSettings settings_symbol = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings_symbol.RequiredSymbol;
                    return value != null;
                case "RequiredSymbolTheme":
                    WebPanelDesignerSettings settings_reqSymbol = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings_reqSymbol.RequiredSymbolDefaultTheme;
                    return value != null;
                case "LeftTextTheme":
                    // When the root generator is not WebForm, left and right texts get their own
                    // classes; under WebForm both use SideLabel.
                    if ((FormDesignerPart.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WebForm)
                        value = new ClassType(Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(Model, "SideLabel");
                    return value != null;
                case "RightTextTheme":
                    if ((FormDesignerPart.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WebForm)
                        value = new ClassType(Model, "TextBlock_RightText");
                    else
                        value = new ClassType(Model, "SideLabel");
                    return value != null;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "DatePicker":
                    // The date picker is on unless the KB object property is exactly "No", so a
                    // null or any other value turns it on.
                    value = FormDesignerPart.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
                    return true;
                case "ShowInExtraSmall":
                    // By reference comparison, only the parent's first child is shown on extra
                    // small screens by default.
                    value = (object)Parent.Children.First() == (object)this;
                    return true;
                case "ShowInSmall":
                    // ShowInSmall follows ShowInMedium, which in turn follows ShowInLarge, so
                    // setting only ShowInLarge to false makes medium and small default to false
                    // too.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "Description":
                    // The description starts empty; the SDT and field path are read from the
                    // property bag, not from this node's own properties.
                    value = "";
                    SDT b = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (b != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem fieldSDT;
                        try
                        {
                            fieldSDT = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)b.GetItemByInternalPathName(properties.GetPropertyValue<string>("FieldSpecifier"));

                            if (fieldSDT != null)
                                value = fieldSDT.Description;
                        }
                        catch (System.Exception)
                        {
                            // A failing field lookup reports no default with a null value instead
                            // of letting the exception escape.
                            value = null;
                            return false;
                        }
                    }
                    // An empty description, including the case where the field is not found,
                    // reports no default.
                    return !string.IsNullOrEmpty((string)value);
                case "Width":
                case "Height":
                    BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Size defaults to empty when nothing is based on another object or when the
                    // node is in a grid column list.
                    if (sizeBasedOn == null || Parent is GridColumnsNode)
                    {
                        value = string.Empty;
                        return true;
                    }
                    KBObject sizeObject = KBObject.Get(Model, sizeBasedOn.Key);
                    // The size is otherwise taken from the based-on object's GxWidth or GxHeight
                    // property, matching the requested name.
                    value = sizeObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;
                case "AlternateText":
                    value = null;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem fieldSDTi = PropertyToSDTITem(properties);
                    // Alternate text copies the Description only for fields whose based-on type is
                    // an image; any other field reports no default.
                    if (fieldSDTi != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)fieldSDTi.BasedOn, Model))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;
                case "FieldSpecifier":
                    string idx = string.Empty;
                    // GetParentSDTAndLevel gives the level path above this node; with a path of
                    // Items and a Field of Name the specifier becomes Items.Name, and with an
                    // empty path it is just Name.
                    GetParentSDTAndLevel(this, out idx);
                    value = !string.IsNullOrEmpty(idx) ? idx + "." + properties.GetPropertyValue<string>("Field") : properties.GetPropertyValue<string>("Field");
                    return value != null;
                case "AutoResize":
                    BasedOnReference basedon = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedon == null)
                    {
                        // With no based-on object, auto resize defaults to true; otherwise it is
                        // inherited from that object's AutoResize property.
                        value = (object)true;
                        return true;
                    }
                    KBObject basedOnObject = KBObject.Get(Model, basedon.Key);
                    value = basedOnObject.GetPropertyValue<bool>("AutoResize");
                    return true;
                case "Readonly":
                    // SDT variable fields default to read only.
                    value = (object)true;
                    return true;
                case "SDT":
                    // The SDT defaults to the one returned by GetParentSDTAndLevel; the level path
                    // is not used here.
                    value = GetParentSDTAndLevel(this, out idx);
                    return value != null;
            }
            // Any property name not handled above throws, with a localized message naming the
            // property and the KB object.
            throw new WebPanelDesignerException(string.Format(ResourceAccessor.GetString("Common.EvaluatingProperty_Error_Message"), propertyName, KBObject));
        }
    }
}
