/*
 * Supplies default values for the properties of a designer node that binds one field of a
 * structured variable to a web form. GetDefaultValue switches on the property name and builds each
 * default from sibling values in the property bag, from model objects reached through BasedOn and
 * SDT references, from the designer's settings, or from the node's place in the tree. Some
 * defaults depend on others: FieldSpecifier is built from Field, Description and AlternateText
 * look up FieldSpecifier, and the ShowIn flags cascade from larger to smaller sizes.
 * PropertyToSDTITem and IsImageVariable serve the AlternateText case.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SystemInformation;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.GlobalSettings.Types;
using LanviRa.Resources;
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.UDMHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control and variable definitions declare DOM elements and variables that exist only in
    // compilation, each named from a pattern containing the {InternalName} placeholder.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.OnlyInCompilation, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyInCompilation, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.OnlyInCompilation, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyInCompilation, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.DOMElement, ControlVisibilityType_Enum.OnlyInCompilation, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns true when a default was produced into value and false when there is none; a
        // property name not listed below raises an exception instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "FieldSpecifier":
                    {
                        // Joins the parent structure level and the field with a dot: level "Items"
                        // and Field "Code" give "Items.Code", while an empty level gives just
                        // "Code".
                        string sdtLevel = string.Empty;
                        GetParentSDTAndLevel(this, out sdtLevel);
                        if (!string.IsNullOrEmpty(sdtLevel))
                            value = sdtLevel + "." + properties.GetPropertyValue<string>("Field");
                        else
                            value = properties.GetPropertyValue<string>("Field");
                        // With a non-empty level the concatenation is never null, so this returns
                        // true even when Field is unset; without a level it is false only when
                        // Field is null.
                        return value != null;
                    }
                case "SDT":
                    {
                        string sdtLevel;
                        // The same helper that supplies the level in the FieldSpecifier case gives
                        // the structure reference here, and the level is discarded.
                        value = GetParentSDTAndLevel(this, out sdtLevel);
                        return value != null;
                    }
                case "AlternateText":
                    {
                        value = null;
                        // Alternate text defaults to the Description only when the referenced
                        // field is based on a bitmap domain or attribute; otherwise value stays
                        // null and the method returns false.
                        SDTItem item = PropertyToSDTITem(properties);
                        if (item != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)item.BasedOn, Part.Model))
                        {
                            value = properties.GetPropertyValue<string>("Description");
                        }
                        return value != null;
                    }
                case "Width":
                case "Height":
                    {
                        Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                        if (basedOn == null || this.Parent is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }
                        // A missing BasedOn, a grid-column parent or a key the model cannot resolve
                        // yields an empty size; otherwise the size is read from the referenced
                        // object's GxWidth or GxHeight property.
                        KBObject basedOnObj = Part.Model.Get(basedOn.GetReferenceKey());
                        value = basedOnObj == null ? "" : basedOnObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                case "AutoResize":
                    {
                        Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                        // AutoResize defaults to true when there is no BasedOn reference or the
                        // key does not resolve in the model; otherwise it copies the referenced
                        // object's AutoResize value.
                        if (basedOn == null)
                        {
                            value = true;
                            return true;
                        }
                        KBObject basedOnObj = Part.Model.Get(basedOn.GetReferenceKey());
                        value = basedOnObj == null ? true : basedOnObj.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                case "Description":
                    {
                        value = "";
                        Jalnora.Genexus.Common.Objects.SDT sourceSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        // Without a structure or a FieldSpecifier the description stays empty, and
                        // the method returns false.
                        if (sourceSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            try
                            {
                                // Any exception while resolving the nested field path is swallowed
                                // here and reported as "no default" rather than propagated.
                                SDTItem item = sourceSDT.RootLevel.GetNestedLevelItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (item != null)
                                    value = item.Description;
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // An item whose description is empty also yields false, so an empty string
                        // is never offered as a default.
                        return !string.IsNullOrEmpty((string)value);
                    }
                case "DescriptionTheme":
                    {
                        value = GetDefaultDescriptionThemeValue();
                        return true;
                    }
                case "LeftTextTheme":
                    {
                        // Side text classes depend on the root form's generator: any generator
                        // other than None gets the TextBlock_LeftText class, and None falls back
                        // to SideLabel.
                        WebFormGenerators_Enum webFormGenerator = (Part.RootNode as WebFormNode).WebFormGenerator;
                        if (webFormGenerator != WebFormGenerators_Enum.None)
                            value = new ClassType(Part.Model, "TextBlock_LeftText");
                        else
                            value = new ClassType(Part.Model, "SideLabel");
                        return value != null;
                    }
                case "RightTextTheme":
                    {
                        WebFormGenerators_Enum webFormGenerator = (Part.RootNode as WebFormNode).WebFormGenerator;
                        if (webFormGenerator != WebFormGenerators_Enum.None)
                            value = new ClassType(Part.Model, "TextBlock_RightText");
                        else
                            value = new ClassType(Part.Model, "SideLabel");
                        return value != null;
                    }
                case "RequiredSymbol":
                    {
                        // Both required-symbol defaults come from the WebPanelDesignerSettings of
                        // the owning part, so Part must be a FormDesignerPart or this cast throws.
                        WebPanelDesignerSettings gridDesignerSettingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = gridDesignerSettingsProperties.RequiredSymbol;
                        return value != null;
                    }
                case "RequiredSymbolTheme":
                    {
                        WebPanelDesignerSettings gridDesignerSettingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = gridDesignerSettingsProperties.RequiredSymbolTheme;
                        return value != null;
                    }
                case "ShowInMedium":
                    {
                        // Visibility cascades downward: ShowInMedium copies ShowInLarge and
                        // ShowInSmall copies ShowInMedium, so with no explicit values a false
                        // ShowInLarge makes medium and small false as well.
                        value = properties.GetPropertyValue<bool>("ShowInLarge");
                        return true;
                    }
                case "ShowInSmall":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInMedium");
                        return true;
                    }
                case "ShowInExtraSmall":
                    {
                        // Only the first child of the parent is shown at the extra small size by
                        // default; every later sibling defaults to hidden.
                        value = this.Parent.Children.First() == this;
                        return true;
                    }
                case "Theme":
                    {
                        // The check compares the exact type, so a subclass of GridColumnsNode does
                        // not take this branch, unlike the "is" test in the Width/Height case.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            // Unlike the other cases, this reads the node's own SDT and
                            // FieldSpecifier members rather than values from the property bag.
                            SDTItem item = GetSDTFromReference(SDT).RootLevel.GetNestedLevelItem(FieldSpecifier);
                            // A bitmap field in a grid column gets the image grid class; any other
                            // field, or an unresolved path, gets the plain grid class.
                            if (item != null && item.DBType == eDBType.BITMAP)
                                value = new ClassType(Part.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(Part.Model, "Attribute_Grid");
                            return true;
                        }
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        // Fields inside an attributes container whose parent is a grid or a
                        // multiple-selection node use the box class; elsewhere the class is chosen
                        // by the item's type from the transaction, date, datetime and checkbox
                        // variants.
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(Part.Model, "Attribute_Box");
                        else
                            value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                        return true;
                    }
                case "Readonly":
                    {
                        // These structure fields default to read-only.
                        value = true;
                        return true;
                    }
                default:
                    // The message names both the unknown property and the concrete node type.
                    throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Strings.InvalidProperty, propertyName, this.GetType().Name));
            }
        }

        /// <summary>
        /// Get the SDTItem property value
        /// </summary>
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            // Resolves the field that the bag's SDT and FieldSpecifier values point at, for use by
            // the AlternateText default.
            Jalnora.Genexus.Common.Objects.SDT sourceSDT;
            sourceSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            // A null result is returned when the structure reference does not resolve or
            // FieldSpecifier is unset; unlike the Description case, exceptions from the nested
            // lookup are not caught here.
            if (sourceSDT != null)
            {
                if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    return sourceSDT.RootLevel.GetNestedLevelItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                }
            }
            return null;
        }

        // Decides whether the field's BasedOn reference points at image data by resolving its key
        // in the given model.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                KBObject basedOnObj = model.Get(basedOnRef.GetReferenceKey());
                if (basedOnObj != null)
                {
                    // Both a Domain and an Attribute count as images when their DBType is BITMAP;
                    // these are the only two object kinds checked.
                    if (basedOnObj is Domain && ((Domain)basedOnObj).DBType == eDBType.BITMAP)
                    {
                        return true;
                    }
                    if (basedOnObj is Jalnora.Genexus.Common.Objects.Attribute && ((Jalnora.Genexus.Common.Objects.Attribute)basedOnObj).DBType == eDBType.BITMAP)
                    {
                        return true;
                    }
                }
            }
            // A null reference, an unresolved key or any other object type counts as not an image.
            return false;
        }
    }
}
