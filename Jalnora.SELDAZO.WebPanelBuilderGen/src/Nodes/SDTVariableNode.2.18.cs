/*
 * Supplies the default value of each property of a designer node that shows one structured data
 * type field as a form or grid variable. GetDefaultValue switches on the property name, writes the
 * default into the out value and reports whether one exists. Any name it does not handle raises an
 * exception. Defaults depend on where the node sits (its parent node, its enclosing attributes
 * node), on the kind of root web form, on the object named by a BasedOn reference, on the part's
 * designer settings, and on the field definition found through the parent data type and field
 * specifier.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Themes;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Columns.RowSelection.ColumnsFilter;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Columns;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("Variable", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "SDTVar_{InternalName}", true), VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Global, "{InternalName}_SourceDPItem", true), VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboCategoryValue", true), ControlDef("RequiredTextBlock", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "TextBlock_var_Required_{InternalName}", true), VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true), ControlDef("Label", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "TextBlock_var_{InternalName}", true), ControlDef("LeftText", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "{InternalName}_var_LeftText", true), VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValues", true), MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.TemplateProperty, MethodVisibilityType_Enum.Global, "&{InternalName}.CreateItem", true), VariableDef("GridKeySDT", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true), MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.TemplateMethod, MethodVisibilityType_Enum.Global, "'{InternalName}_SetValues'", true), VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValue", true), VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Global, "IsVisibleSDTVar_{InternalName}", true), VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Global, "S_{InternalName}", true), ControlDef("ContextHelpImage", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "{InternalName}_var_ContextHelpImage", true), ControlDef("GridSettingsContainer", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "{InternalName}_GridSettingsContainer", true), NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"), ControlDef("RightText", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "{InternalName}_var_RightText", true), ControlDef("TableContainer", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "Table_Container_{InternalName}", true), ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "RunTimeSelector_TextBlock_{InternalName}", true), ControlDef("ColumnsFilterSection", ControlType_Enum.HTMLTag, ControlVisibilityType_Enum.Global, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns true when value holds a usable default. Most cases return true outright.
        // FieldSpecifier, SDT, AlternateText, Description, RequiredSymbol and RequiredSymbolTheme
        // return false when they find nothing, so a caller must check the result and not only the
        // value.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starts as null so that a case which assigns nothing, such as AlternateText for a
            // non-image field, reaches its null check and returns false.
            value = null;
            // Shared out target for GetParentSDTAndLevel in the FieldSpecifier and SDT cases; only
            // FieldSpecifier reads it.
            string text;
            switch (propertyName)
            {
                case "LeftTextTheme":
                    // Grid forms use the side label class and other forms use the left text class.
                    // The null check below always passes because a new ClassType was just
                    // assigned.
                    if ((Part.RootNode as WebFormNode).WebFormGenerators != WebFormGenerators_Enum.Grid)
                    {
                        value = new ClassType(Part.Model, "TextBlock_LeftText");
                    }
                    else
                    {
                        value = new ClassType(Part.Model, "SideLabel");
                    }
                    return value != null;
                case "Width":
                case "Height":
                    // Outside a grid column, with a BasedOn reference set, the size is copied from
                    // the referenced object; otherwise it is an empty string. Both paths return
                    // true, even when the copied property is null.
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && !(Parent is GridColumnsNode))
                    {
                        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
                        // Width reads GxWidth and Height reads GxHeight from the referenced
                        // object, through a cast to PropertiesObject.
                        value = ((PropertiesObject)basedOnObject).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    }
                    else
                    {
                        value = "";
                    }
                    return true;
                case "FieldSpecifier":
                    text = string.Empty;
                    // Only the level path written to text is used here; the returned data type
                    // reference is discarded.
                    GetParentSDTAndLevel(this, out text);
                    // The level path and the field name are joined with a dot. For example, level
                    // "Items" and Field "Price" give "Items.Price", while an empty level gives
                    // just "Price".
                    if (!string.IsNullOrEmpty(text))
                    {
                        value = text + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;
                case "SDT":
                    // Here the returned data type reference is the value, and the level path is
                    // ignored.
                    value = GetParentSDTAndLevel(this, out text);
                    return value != null;
                case "Theme":
                    {
                        // This is an exact type match, so a subclass of GridColumnsNode falls
                        // through to the checks below. This branch reads the node's own SDT and
                        // FieldSpecifier, not the passed property bag.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            SDTItem sDTItem = GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
                            // A bitmap field in a grid column gets the image grid class; every
                            // other field type gets the plain grid class.
                            if (sDTItem != null && sDTItem.Type == eDBType.BITMAP)
                            {
                                value = new ClassType(Part.Model, "Attribute_Image_Grid");
                            }
                            else
                            {
                                value = new ClassType(Part.Model, "Attribute_Grid");
                            }
                            return true;
                        }
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        // A variable inside an attributes node whose parent is a grid or a
                        // multiple selection node gets the box class.
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                        {
                            value = new ClassType(Part.Model, "Attribute_Box");
                            return true;
                        }
                        // Fallback for all other placements, choosing among the four listed class
                        // names.
                        value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                        return true;
                    }
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown at the extra small size by
                    // default; the comparison is by reference.
                    value = (object)Parent.Children.First() == (object)this;
                    return true;
                case "ShowInSmall":
                    // Each size defaults to the value of the next larger one, so Small copies
                    // Medium and Medium copies Large.
                    value = (object)(properties.GetPropertyValue<bool>("ShowInMedium"));
                    return true;
                case "ShowInMedium":
                    value = (object)(properties.GetPropertyValue<bool>("ShowInLarge"));
                    return true;
                case "Readonly":
                    // Variables are read-only unless set otherwise.
                    value = true;
                    return true;
                case "AutoResize":
                    // Without a BasedOn reference, auto resize defaults to true. With one, the
                    // flag is copied from the referenced object.
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                    }
                    else
                    {
                        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.Key);
                        value = (object)(((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize"));
                    }
                    return true;
                case "AlternateText":
                    {
                        SDTItem field = PropertyToSDTITem(properties);
                        // Only image-typed fields take the description as alternate text. Other
                        // fields leave value null, so the case returns false.
                        if (field != null && IsImageVariable(field.BasedOn, Part.Model))
                        {
                            value = properties.GetPropertyValue<string>("Description");
                        }
                        return value != null;
                    }
                case "Description":
                    {
                        // Starts empty so the final check returns false when there is no data
                        // type, no field specifier or no matching item.
                        value = "";
                        Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            try
                            {
                                // A lookup that throws yields a null value and false rather than
                                // letting the exception escape.
                                SDTItem sDTItem = sdt.GetSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (sDTItem != null)
                                {
                                    value = sDTItem.Description;
                                }
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // A default exists only when the item's description is non-empty.
                        return !string.IsNullOrEmpty((string)(value));
                    }
                case "DescriptionTheme":
                    // The helper's result is accepted as is, and the case always returns true.
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "RequiredSymbol":
                {
                    // The required symbol comes from the part's designer settings, which requires
                    // Part to be a FormDesignerPart.
                    WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsProperties.RequiredSymbol;
                    return value != null;
                }
                case "RequiredSymbolTheme":
                {
                    WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsProperties.RequiredSymbolTheme;
                    return value != null;
                }
                case "RightTextTheme":
                    // Mirrors LeftTextTheme, with the right text class outside grids.
                    if ((Part.RootNode as WebFormNode).WebFormGenerators != WebFormGenerators_Enum.Grid)
                    {
                        value = new ClassType(Part.Model, "TextBlock_RightText");
                    }
                    else
                    {
                        value = new ClassType(Part.Model, "SideLabel");
                    }
                    return value != null;
                case "DatePicker":
                    // The date picker is on unless the environment setting equals exactly "No";
                    // any other value, including null, turns it on.
                    if (!(((PropertiesObject)(Part.Model.Environment.TrnContext)).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") == "No"))
                    {
                        value = (object)(true);
                    }
                    else
                    {
                        value = (object)(false);
                    }
                    return true;
            }
            // Every property name not handled above ends here, and the error names both the
            // property and this node.
            throw new WebPanelDesignerException(EventsHelper.PropertyNotSupported_Error(propertyName, NodeNamedDescription()));
        }
    }
}
