/*
 * Supplies default property values for a designer node that shows one field of a structured data
 * type (SDT) in a generated web form. GetDefaultValue is the single entry point: it switches on
 * the property name, fills the out value and returns whether a usable default was produced.
 * Several cases read other values from the same property bag, such as SDT, FieldSpecifier, BasedOn
 * and Description, so the result depends on what that bag already holds. The two private helpers
 * resolve the bag's SDT and FieldSpecifier to an SDT item and test whether a based-on domain or
 * attribute holds an image.
 */
using System;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using WFGenerator = Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGenerator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using StructuresHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below declare the named controls and variables this node owns, each with a
    // name template built around {InternalName}; all are hidden in the layout.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HideInLayout, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HideInLayout, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.HideInLayout, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HideInLayout, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.variable, ControlVisibilityType_Enum.HideInLayout, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Any name not handled below throws a WebPanelDesignerException instead of returning
            // false.
            switch (propertyName)
            {
                case "SDT":
                    string fullSdtString;
                    // Only the returned SDT reference is used here; the level string from the out
                    // parameter is ignored.
                    value = GetParentSDTAndLevel(this, out fullSdtString);
                    return value != null;

                case "FieldSpecifier":
                    string parentSdtLevel = string.Empty;
                    GetParentSDTAndLevel(this, out parentSdtLevel);
                    // A nested field is qualified by its parent level, so a level of "Items" and a
                    // Field of "Price" give "Items.Price"; a top-level field uses Field alone.
                    if (!string.IsNullOrEmpty(parentSdtLevel))
                        value = parentSdtLevel + "." + properties.GetPropertyValue<string>("Field");
                    else
                        value = properties.GetPropertyValue<string>("Field");
                    return value != null;

                case "Description":
                    value = "";
                    Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    // The description is read from the SDT item that FieldSpecifier names, so both
                    // the SDT reference and FieldSpecifier must be set first, or the value stays
                    // empty.
                    if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.SDTItems.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtItem != null)
                                value = sdtItem.Description;
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // An empty description counts as no default, even when the item was found.
                    return !string.IsNullOrEmpty((string)value);

                case "LeftTextTheme":
                case "RightTextTheme":
                    // For any generator other than the enum's default value, the class name comes
                    // from the text before the first capital 'T': "LeftTextTheme" gives
                    // "TextBlock_LeftText" and "RightTextTheme" gives "TextBlock_RightText".
                    if ((FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
                        value = new ClassType(Model, "TextBlock_" + propertyName.Split(new char[] { 'T' })[0] + "Text");
                    else
                        value = new ClassType(Model, "SideLabel");
                    return value != null;

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                // The visibility flags cascade downward: Medium copies Large and Small copies
                // Medium, so turning off a larger size also turns off the smaller sizes that are
                // still at their defaults.
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInExtraSmall":
                    // Only the parent's first child is shown at extra-small size by default.
                    value = Parent.Children.First() == this;
                    return true;

                case "Readonly":
                    value = true;
                    return true;

                case "RequiredSymbol":
                    // The required symbol and its theme come from the designer-wide settings, not
                    // from this node.
                    WebPanelDesignerSettings requiredSymbolSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = requiredSymbolSettings.RequiredSymbol;
                    return value != null;

                case "RequiredSymbolTheme":
                    WebPanelDesignerSettings requiredSymbolThemeSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = requiredSymbolThemeSettings.RequiredSymbolTheme;
                    return value != null;

                case "Theme":
                    // This check matches GridColumnsNode exactly, so a subclass of it falls
                    // through to the branches below.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        // Unlike the other cases, this branch reads the node's own SDT and
                        // FieldSpecifier properties instead of the property bag.
                        Jalnora.Genexus.Common.Objects.SDT gridSdt = GetSDTFromReference(SDT);
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem gridItem = gridSdt != null ? (Jalnora.Genexus.Common.Parts.SDT.SDTItem)gridSdt.SDTItems.Get(FieldSpecifier) : null;
                        if (gridItem != null && gridItem.Type == eDBType.BITMAP)
                            value = new ClassType(Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(Model, "Attribute_Grid");
                        return true;
                    }
                    AttributesNode attributesNode = this.GetParent<AttributesNode>();
                    // Fields inside an attributes group whose parent is a grid or a
                    // multiple-selection node all get the box style.
                    if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                        value = new ClassType(Model, "Attribute_Box");
                    else
                        value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;

                case "AutoResize":
                    BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // With a BasedOn reference, the flag is copied from the referenced object;
                    // without one it defaults to true.
                    if (basedOnRef != null)
                    {
                        KBObject basedOnKBObject = Model.Objects.Get(basedOnRef.GetKBObjectReference());
                        value = basedOnKBObject.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                    value = true;
                    return true;

                case "AlternateText":
                    value = null;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem alternateTextItem = PropertyToSDTITem(properties);
                    // Alternate text is offered only for image fields and reuses the Description
                    // property; any other field gets no default.
                    if (alternateTextItem != null && IsImageVariable(alternateTextItem.BasedOn, Model))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;

                case "Width":
                case "Height":
                    // Grid columns and fields with no BasedOn reference get an empty size rather
                    // than false, which keeps the property's default from being undefined.
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    BasedOnReference sizeBasedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    KBObject basedOn = Model.Objects.Get(sizeBasedOnRef.GetKBObjectReference());
                    // Width maps to GxWidth and Height maps to GxHeight on the referenced object.
                    value = basedOn.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;

                default:
                    throw new WebPanelDesignerException(string.Format(WebFormGenerator.Messages.Format_InvalidPropertyNameForComponent, propertyName, this.GetType().ToString()));
            }
        }

        // Resolves the bag's SDT and FieldSpecifier to an item; it returns null when either value
        // is missing. Unlike the Description case, it does not catch errors from the lookup.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(Jalnora.Common.Properties.IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.SDTItems.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
            return null;
        }

        // Returns true only when the reference resolves to a Domain or an Attribute whose type is
        // BITMAP; a null reference or any other object kind returns false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject basedOnParent = model.Objects.Get(basedOnRef.GetKBObjectReference());
                // Domains and attributes are separate types, so each needs its own cast to reach
                // its Type.
                if (basedOnParent is Domain)
                {
                    Domain tp = (Domain)basedOnParent;
                    if (tp.Type == eDBType.BITMAP)
                        return true;     
                }
                else if (basedOnParent is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    Jalnora.Genexus.Common.Objects.Attribute at = (Jalnora.Genexus.Common.Objects.Attribute)basedOnParent;
                    if (at.Type == eDBType.BITMAP)
                        return true;
                }
            }
            return false;
        }
    }
}
