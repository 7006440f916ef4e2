/*
 * Supplies default values for the properties of a designer node that binds a variable to a field
 * of a structured data type (SDT). GetDefaultValue switches on the property name. Defaults come
 * from the web panel designer settings, from the parent SDT and its level found by
 * GetParentSDTAndLevel, from the object named in BasedOn, from the node's parent and siblings, or
 * from other properties of the same bag. Several defaults chain through the bag: ShowInSmall
 * copies ShowInMedium, ShowInMedium copies ShowInLarge, and AlternateText copies Description.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
// The attributes declare the generated variables, controls, subroutines and icons that belong to
// this node, each under a logical name with a name pattern built around {InternalName}.
[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
[ControlDef("ContextHelpImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
[ControlDef("TableContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
[ControlDef("GridSettingsContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
[ControlDef("ColumnsFilterSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
[ControlDef("RequiredTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
[ControlDef("Label", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
[ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
[ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
[ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
{
	// A true return means value holds a usable default, and false means there is none. Any
	// property name not handled here throws, so a new defaultable property needs its own case.
	public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	{
        switch (propertyName)
        {
            case "RequiredSymbol":
                {
                    // Casts Part to FormDesignerPart, so this case expects the node to live in a
                    // form designer part; a null symbol in the settings gives false.
                    WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbol;
                    return value != null;
                }
            case "RequiredSymbolTheme":
                {
                    WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbolTheme;
                    return value != null;
                }
            case "SDT":
                {
                    string level;
                    // GetParentSDTAndLevel returns the enclosing SDT and gives back the level path
                    // through its out argument.
                    value = GetParentSDTAndLevel(this, out level);
                    return value != null;
                }
            case "FieldSpecifier":
                {
                    string level;
                    // Only the level is used here; the returned SDT is ignored.
                    GetParentSDTAndLevel(this, out level);
                    // With level "Items" and Field "Code" the result is "Items.Code"; with an
                    // empty level it is just "Code". Because Concat turns a null Field into an
                    // empty string, false comes back only when both the level is empty and Field
                    // is null.
                    if (string.IsNullOrEmpty(level))
                        value = properties.GetPropertyValue<string>("Field");
                    else
                        value = string.Concat(level, ".", properties.GetPropertyValue<string>("Field"));
                    return value != null;
                }
            case "Width":
            case "Height":
                {
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // With no BasedOn reference, or when the node is a grid column (the is test
                    // also matches subclasses), the size is an empty string, and the empty string
                    // still counts as a default here.
                    if (basedOn == null || this.GetParent() is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.ObjectKey);
                    // Width reads the referenced object's GxWidth and Height reads its GxHeight.
                    value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;
                }
            case "AutoResize":
                {
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // With nothing to inherit from, AutoResize defaults to true; otherwise the
                    // referenced object's own AutoResize value is copied.
                    if (basedOn == null)
                    {
                        value = true;
                        return true;
                    }
                    KBObject basedOnObject = KBObject.Get(Part.Model, basedOn.ObjectKey);
                    value = basedOnObject.GetPropertyValue<bool>("AutoResize");
                    return true;
                }
            case "DescriptionTheme":
                value = this.GetDefaultDescriptionThemeValue();
                return true;
            case "Description":
                {
                    // Starts empty, so a missing SDT, a missing FieldSpecifier or an item without
                    // a description all end in false at the final check.
                    value = "";
                    SDT sdt = this.GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            // FieldSpecifier is read through the property bag, so it may itself be
                            // the default built by the FieldSpecifier case. If the path lookup or
                            // the cast to SDTItem throws, the method returns false with a null
                            // value.
                            SDTItem sdtItem = (SDTItem)sdt.GetItemFromPath(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // An empty description is treated as no default.
                    return !string.IsNullOrEmpty((string)value);
                }
            case "DatePicker":
                // The date picker is on unless the KB property is exactly "No", so a missing
                // property value also gives true.
                value = Part.KBProperties.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
                return true;
            case "Theme":
                {
                    // An exact type comparison, so unlike the Width and Height test, a subclass of
                    // GridColumnsNode does not take this branch.
                    if (this.GetParent().GetType() == typeof(GridColumnsNode))
                    {
                        SDT sdt = this.GetSDTFromReference(this.SDT);
                        SDTItem sdtItem = sdt != null ? (SDTItem)sdt.GetItemFromPath(FieldSpecifier) : null;
                        // Bitmap fields in a grid get the image grid class, and every other field
                        // gets the plain grid class.
                        if (sdtItem != null && sdtItem.Type == eDBType.BITMAP)
                            value = new ClassType(Part.Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(Part.Model, "Attribute_Grid");
                        return true;
                    }
                    AttributesNode attributesNode = this.GetParent<AttributesNode>();
                    // Fields inside an attributes group whose parent is a grid or a multiple
                    // selection node use the box class.
                    if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
                    {
                        value = new ClassType(Part.Model, "Attribute_Box");
                        return true;
                    }
                    // Otherwise GetDefaultThemeForItem receives the transaction, date, date-time
                    // and check box class names and chooses among them.
                    value = this.GetDefaultThemeForItem(
                        Part.Model, 
                        "Attribute_Trn", 
                        "Attribute_TrnDate",
                        "Attribute_TrnDateTime",
                        "CheckBoxAttribute");
                    return true;
                }
            case "LeftTextTheme":
                // The abstract web form generator uses SideLabel for side texts, and the other
                // generators use the left text block class.
                if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                    value = new ClassType(Part.Model, "TextBlock_LeftText");
                else
                    value = new ClassType(Part.Model, "SideLabel");
                return true;
            case "RightTextTheme":
                // Same rule as LeftTextTheme, but with the right text block class for the
                // non-abstract generators.
                if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                    value = new ClassType(Part.Model, "TextBlock_RightText");
                else
                    value = new ClassType(Part.Model, "SideLabel");
                return true;
            case "ShowInExtraSmall":
                // True only for the first child of the parent, so on extra small screens only the
                // leading sibling shows by default.
                value = this.GetParent().GetChildren().First() == this;
                return true;
            case "ShowInSmall":
                // Cascades downward: when ShowInSmall is not set it follows ShowInMedium, which in
                // turn follows ShowInLarge.
                value = properties.GetPropertyValue<bool>("ShowInMedium");
                return true;
            case "ShowInMedium":
                value = properties.GetPropertyValue<bool>("ShowInLarge");
                return true;
            case "Readonly":
                // SDT variables default to read-only.
                value = true;
                return true;
            case "AlternateText":
                {
                    // Alternate text is offered only for fields whose BasedOn is an image. It
                    // copies the Description, which may be the SDT item's description default, and
                    // it returns false when that is null.
                    value = null;
                    SDTItem sdtItem = PropertyToSDTITem(properties);
                    if (sdtItem != null && this.IsImageVariable(sdtItem.BasedOn, Part.Model))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;
                }
        }
        // Reached only for property names that no case handles; the message names both the
        // property and this node.
        throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, this.Name));
    }
}
}
